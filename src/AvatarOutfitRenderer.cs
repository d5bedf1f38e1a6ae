/*
 * Displays an AvatarOutfit on a fixed set of SpriteRenderers, one per outfit sprite slot, assigned
 * in the inspector. If a serialized AvatarOutfitResource is set, Start applies its Data; otherwise
 * callers supply an outfit through SetOutfit. UpdateRenderers reads whatever outfit SetOutfit
 * stored last.
 */
using UnityEngine;

public class AvatarOutfitRenderer : MonoBehaviour 
{
	public SpriteRenderer	Head;
	public SpriteRenderer	Body;
	public SpriteRenderer	Arms;
	public SpriteRenderer	Eyes;
	public SpriteRenderer	Nose;
	public SpriteRenderer	Mouth;
	public SpriteRenderer	HeadTop;
	public SpriteRenderer	Hair;
	public SpriteRenderer	EyesOverlay;
	public SpriteRenderer	FacialHair;
	public SpriteRenderer	Shirt;
	public SpriteRenderer	ShirtOverlay;

	[SerializeField]
	private AvatarOutfitResource	outfitRes;

	private AvatarOutfit			currentOutfit;

	private	void	Start()
	{
		if (outfitRes != null)
		{
			SetOutfit(outfitRes.Data);
		}
	}

	/// <summary>
	/// Stores the outfit and pushes it to the renderers at once; call UpdateRenderers again after
	/// changing the stored outfit's fields.
	/// </summary>
	public	void	SetOutfit(AvatarOutfit outfit)
	{
		currentOutfit = outfit;

		UpdateRenderers();
	}
	
	/// <summary>
	/// Only Head, Body, Arms, Hair, FacialHair and Shirt get a tint; Eyes, Nose, Mouth, HeadTop,
	/// EyesOverlay and ShirtOverlay get just a sprite and keep their current color.
	/// </summary>
	public	void	UpdateRenderers()
	{
		Head.sprite			= currentOutfit.Head;
		Head.color			= currentOutfit.SkinColor.Color;
		
		Body.sprite			= currentOutfit.Body;
		Body.color			= currentOutfit.SkinColor.Color;
		
		Arms.sprite			= currentOutfit.Arms;
		Arms.color			= currentOutfit.SkinColor.Color;
		
		Eyes.sprite			= currentOutfit.Eyes;
		Nose.sprite			= currentOutfit.Nose;
		Mouth.sprite		= currentOutfit.Mouth;
		
		HeadTop.sprite		= currentOutfit.HeadTop;
		
		Hair.sprite			= currentOutfit.Hair;
		Hair.color			= currentOutfit.HairColor.Color;

		EyesOverlay.sprite	= currentOutfit.EyesOverlay;

		FacialHair.sprite	= currentOutfit.FacialHair;
		FacialHair.color	= currentOutfit.HairColor.Color;
		
		Shirt.sprite		= currentOutfit.Shirt;
		Shirt.color			= currentOutfit.ShirtColor.Color;
		
		ShirtOverlay.sprite	= currentOutfit.ShirtOverlay;
	}
}
