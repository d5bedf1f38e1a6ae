/*
 * Builds a random AvatarOutfit by asking ClothingPool for one pick per slot, passing the same
 * gender and pool list to every lookup. The three color slots are filled first, then the twelve
 * sprite slots. Each call is independent, so no pick depends on another. The result is the data
 * that AvatarOutfitRenderer later applies to its sprite renderers.
 */
using System.Collections.Generic;

using UnityEngine;


public class AvatarOutfitGenerator : MonoBehaviour 
{
	/// <summary>
	/// Returns a new outfit on every call, so repeated calls can give different results for the
	/// same inputs.
	/// </summary>
	public AvatarOutfit Generate(Gender gender, List<ClothingPool> clothingPools)
	{
        AvatarOutfit	outfit = new AvatarOutfit();
        // Color slots go through GetRandomColorSlot; the renderer uses SkinColor on head, body and
        // arms, HairColor on hair and facial hair, and ShirtColor on the shirt.
        outfit.SkinColor = ClothingPool.GetRandomColorSlot(gender, ClothingSlot.SkinColor, clothingPools);
        outfit.HairColor = ClothingPool.GetRandomColorSlot(gender, ClothingSlot.HairColor, clothingPools);
        outfit.ShirtColor = ClothingPool.GetRandomColorSlot(gender, ClothingSlot.ShirtColor, clothingPools);

        outfit.Head = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.Head, clothingPools);
        outfit.Body = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.Body, clothingPools);
        outfit.Arms = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.Arms, clothingPools);
        outfit.Eyes = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.Eyes, clothingPools);
        outfit.Nose = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.Nose, clothingPools);
        outfit.Mouth = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.Mouth, clothingPools);
        outfit.HeadTop = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.HeadTop, clothingPools);
        outfit.Hair = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.Hair, clothingPools);
        outfit.EyesOverlay = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.EyesOverlay, clothingPools);
        outfit.FacialHair = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.FacialHair, clothingPools);
        outfit.Shirt = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.Shirt, clothingPools);
        outfit.ShirtOverlay = ClothingPool.GetRandomSpriteSlot(gender, ClothingSlot.ShirtOverlay, clothingPools);

		return	outfit;
	}
}
