/*
 * Asset pairing a clothing pool with a name pool.
 */
using UnityEngine;

public class AvatarArchetype : ScriptableObject
{
    public ClothingPool Clothing;
    public NamePool Names;
}
