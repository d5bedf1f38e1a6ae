/// <summary>
/// Plant family of a crop, used for crop rotation.
/// </summary>
public enum CropFamilies
{
	None,
	Solanaceae,
	Brassicaceae,
	Fabaceae,
	Poaceae,
	Cucurbitaceae
}
