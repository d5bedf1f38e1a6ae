/*
 * Asset wrapping one AvatarOutfit, which AvatarOutfitRenderer can apply in Start.
 */
using UnityEngine;

public class AvatarOutfitResource : ScriptableObject
{
    public AvatarOutfit Data;
}
