/*
 * Data-binding context for one entry of the control category list. It holds the category's info
 * item and an enabled flag, each in a Property. Name, Icon and Color are read from the info item
 * on every get.
 */
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

/// <summary>
/// One entry of the control category list.
/// </summary>
public class ControlCategoryItemContext : Context
{
	/// <summary>
	/// Entries start enabled.
	/// </summary>
	private readonly Property<bool> isEnabledProperty = new Property<bool>(true);

	private readonly Property<ControlCategoryInfoItem> categoryInfoProperty = new Property<ControlCategoryInfoItem>();

	public ControlCategoryItemContext(ControlCategoryInfoItem categoryInfo)
	{
		CategoryInfo = categoryInfo;
	}

	public bool IsEnabled
	{
		get { return isEnabledProperty.Value; }
		set { isEnabledProperty.Value = value; }
	}

	public ControlCategoryInfoItem CategoryInfo
	{
		get { return categoryInfoProperty.Value; }
		set { categoryInfoProperty.Value = value; }
	}

	public string Name
	{
		// The name is looked up through LocName on each read and is not stored.
		get { return LocalizationManager.Get().GetString(CategoryInfo.LocName); }
	}

	public Sprite Icon
	{
		get { return CategoryInfo.Icon; }
	}

	public Color Color
	{
		get { return CategoryInfo.Color; }
	}
}
