/*
 * ScriptableObject asset holding a single version string.
 */
using UnityEngine;

public class AndroidVersionData : ScriptableObject
{
    public string Version;
}
