/// <summary>
/// Farm-wide constants.
/// </summary>
public static class CropFarm
{
	/// <summary>
	/// Growth stages of a crop; at Grown the crop is ready for harvest.
	/// </summary>
	public enum Stages
	{
		Grown = 5
	}
}
