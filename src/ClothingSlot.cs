/*
 * Names fifteen clothing slots: body parts, hair, shirt layers and three color entries.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Foundation.Providers;

public enum ClothingSlot
{
	Head,
	Body,
	Arms,
	Eyes,
	Nose,
	Mouth,
	HeadTop,
	Hair,
	EyesOverlay,
	FacialHair,
	Shirt,
	ShirtOverlay,
	SkinColor,
	HairColor,
	ShirtColor
}
