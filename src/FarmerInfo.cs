/*
 * Holds a farmer's name, gender and outfit, plus a separate set of sprite and colour slots for a
 * farmer's look.
 */
using UnityEngine;

public class FarmerInfo : ScriptableObject {
    public FarmerInfoConfig Data;
}

[System.Serializable]
public class FarmerInfoConfig {
    public string Name = null;
    public Gender Gender;
    [SerializeField]
    private AvatarOutfitResource outfit = null;
    private AvatarOutfit outfitData = null;

    public AvatarOutfit Outfit {
        get {
            // Follows the same pattern as FarmInfoConfig.Farmer: an assigned outfit resource's
            // Data wins, otherwise the runtime-only value from the setter is returned.
            return outfit == null ? outfitData : outfit.Data;
        }
        set {
            outfitData = value;
        }
    }
}

[System.Serializable]
public class FarmerOutfit {
    public ColorResource SkinColor = null;
    public ColorResource HairColor = null;
    public Sprite Head = null;
    public Sprite Body = null;
    public Sprite Arms = null;
    public Sprite Eyes = null;
    public Sprite Nose = null;
    public Sprite Mouth = null;
    public Sprite HeadTop = null;
    public Sprite Hair = null;
    public Sprite EyesOverlay = null;
    public Sprite FacialHair = null;
    public Sprite Shirt = null;

    public FarmerOutfit() {
    }
}
