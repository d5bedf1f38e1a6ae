using UnityEngine;

/// <summary>
/// Look and name of each control category, loaded from Resources "ControlCategoryInfo". It needs
/// one item per CropControlType.
/// </summary>
public class ControlCategoryInfo : ScriptableObject
{
	public ControlCategoryInfoItem[] Items = new ControlCategoryInfoItem[0];

	/// <summary>
	/// The first item of that type; null when there is none.
	/// </summary>
	public ControlCategoryInfoItem GetCategory(CropControlType type)
	{
		for (int i = 0; i < Items.Length; i++)
		{
			if (Items[i].ControlType == type)
			{
				return Items[i];
			}
		}

		return null;
	}
}

[System.Serializable]
public class ControlCategoryInfoItem
{
	public CropControlType ControlType;
	// Localization key of the category name.
	public string LocName;
	public Color Color = Color.white;
	public Sprite Icon;
	// Unlocked the first time a control of this category is applied; may be null.
	public AchievementResource Achievement;
	// Offered only before planting (growth stage 0).
	public bool PrePlantingOnly;
}
