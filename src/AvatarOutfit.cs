/*
 * Serializable set of colour resources and sprites for one avatar. The parts are grouped into base
 * face and body parts, plus overlay layers such as hair, eye overlay, facial hair and shirt
 * overlay.
 */
using System;
using UnityEngine;

[Serializable]
public class AvatarOutfit
{
    // Colors
    public ColorResource SkinColor;
    public ColorResource HairColor;
    public ColorResource ShirtColor;

    // Base face elements
    public Sprite Head;
    public Sprite Body;
    public Sprite Arms;
    public Sprite Eyes;
    public Sprite Nose;
    public Sprite Mouth;

    // Face enhacement
    public Sprite HeadTop;
    public Sprite Hair;
    public Sprite EyesOverlay;
    public Sprite FacialHair;

    // Base body elements
    public Sprite Shirt;

    // Body enhancement
    public Sprite ShirtOverlay;
}
