/*
 * Lists the region collections that make up the levels.
 */
using UnityEngine;

public class LevelCollection : ScriptableObject {
    public RegionInfoCollection[] Levels;
}
