/// <summary>
/// What a CropTile holds. Empty is the unset value, so it comes first.
/// </summary>
public enum CropTileType
{
	Empty,
	Crop,
	Debris,
	RougeSprout
}
