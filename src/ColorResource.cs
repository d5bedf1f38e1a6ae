using UnityEngine;

/// <summary>
/// A named colour asset shared by outfits and clothing pools.
/// </summary>
public class ColorResource : ScriptableObject
{
	public Color Color = Color.white;
}
