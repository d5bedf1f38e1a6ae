/*
 * Builds the view model for one control card in the selection dialog. The constructor works out
 * four stat bars and styled lists of the issues the control targets and the ones it excludes. It
 * also decides which button or reason message to show for the current crop. Afterwards the card
 * changes only through its bound properties. OnSelected hands the card to the dialog state.
 */
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using System.Collections.Generic;
using UnityEngine;

public class ControlSelectionDialogCardBase : Slash.Unity.DataBind.Core.Data.Context, ISelectableContext
{
	CropControlInfo control;
	public CropControlInfo Control { get { return control; } }

	string targetsText;
	string exclusionsText;

	ControlCategoryInfoItem category;
	public string CategoryName { get { return LocalizationManager.Get().GetString(category.LocName); } }
	Property<Color> categoryColorProperty = new Property<Color>(Color.black);
	public Color CategoryColor { get { return categoryColorProperty.Value; } set { categoryColorProperty.Value = value; } }
	public Sprite CategoryIcon { get { return category.Icon; } }

	public string ControlName { get { return control.ControlName; } }

	public string ControlShortName { get { return control.ControlShortName; } }
	public string ModeOfAction { get { return control.ModeOfActionText; } }
	public float CostPerTile { get { return control.CostPerTile; } }
	public string Targets { get { return targetsText; } }
	public string ExclusionsText { get { return exclusionsText; } }
	public string GameApplication { get { return control.GameApplicationText; } }

	public Collection<NamedValue> ControlProperties { get { return controlProperties; } }

	/// <summary>
	/// Label, value and color for one stat bar on the card, fixed at construction.
	/// </summary>
	public class NamedValue : Context
	{
		string name;
		public string Name { get { return name; } }
		float value;
		public float Value { get { return value; } }

		Color color;
		public Color Color { get { return color; } }

		public NamedValue(string name, float value, Color color)
		{
			this.name = name;
			this.value = value;
			this.color = color;
		}
	}
	Collection<NamedValue> controlProperties = new Collection<NamedValue>();

	Property<bool> selectedProperty = new Property<bool>();
	public bool Selected { get { return selectedProperty.Value; } set { selectedProperty.Value = value; } }

	public string SelectionMode { get; set; }

	public bool ShowSelectButton { get; set; }
	public bool ShowEditButton { get; set; }
	public bool ShowReasonMessage { get; set; }
	public string ReasonMessage { get; set; }
	/// <summary>
	/// A card that shows neither button counts as disabled.
	/// </summary>
	public bool IsDisabled { get { return !(ShowEditButton || ShowSelectButton); } }

	Property<bool> tutorialBlockedProperty = new Property<bool>();
	public bool TutorialBlocked { get { return tutorialBlockedProperty.Value; } set { tutorialBlockedProperty.Value = value; } }

	Property<bool> isModeOfActionOpenProperty = new Property<bool>();
	public bool IsModeOfActionOpen { get { return isModeOfActionOpenProperty.Value; } set { isModeOfActionOpenProperty.Value = value; } }

	public ControlSelectionDialogCardBase(CropControlInfo control)
	{
		this.control = control;

		var catInfo = Resources.Load<ControlCategoryInfo>("ControlCategoryInfo");
		category = catInfo.GetCategory(control.Type);

		CategoryColor = category.Color;
		// Effectiveness is the mean of the two reductions, e.g. 0.6 and 0.4 give 0.5; longevity
		// below divides turns by five, so 3 turns give 0.6.
		var effective = (control.DamageReduction + control.SpreadReduction) * 0.5f;
		controlProperties.Add(new NamedValue(LocalizationManager.Get().GetString("CONTROL_CARD_EFFECTIVNESS"), effective, category.Color));
		controlProperties.Add(new NamedValue(LocalizationManager.Get().GetString("CONTROL_CARD_LONGEVITY"), control.NumTurns / 5f, category.Color));
		controlProperties.Add(new NamedValue(LocalizationManager.Get().GetString("CONTROL_CARD_TOXICITY"), control.EnvironmentCostPerTile, category.Color));
		controlProperties.Add(new NamedValue(LocalizationManager.Get().GetString("CONTROL_CARD_NENEMY_DAMAGE"), control.NaturalEnemyReduction, category.Color));

		List<string> targets = new List<string>();

		// Targets come from localized names first, then named issues, with no duplicates; null
		// issue entries are logged and skipped.
		for (int i = 0; i < control.EffectiveAgainst.Length; i++)
		{
			string s = control.EffectiveAgainst[i].ToLocString();
			if (!targets.Contains(s))
				targets.Add(s);
		}

		for (int i = 0; i < control.EffectiveAgainstIssues.Count; i++)
		{
			var issue = control.EffectiveAgainstIssues[i];
			if (issue == null)
			{
				Debug.LogError("Found missing item in EffectiveAgainstIssues at index: " + i + " in control: " + control.ControlName, control);
				continue;
			}
			string s = issue.Name;
			if (!targets.Contains(s))
				targets.Add(s);
		}


		List<string> exclusions = new List<string>();

		for (int i = 0; i < control.NotEffectiveAgainstIssues.Count; i++)
		{
			var issue = control.NotEffectiveAgainstIssues[i];
			if (issue == null)
			{
				Debug.LogError("Found missing item in NotEffectiveAgainstIssues at index: " + i + " in control: " + control.ControlName, control);
				continue;
			}
			string s = issue.Name;
			// An issue marked as not effective removes any target with the same name, so it
			// appears only among the exclusions.
			if (targets.Contains(s))
				targets.Remove(s);
			if (!exclusions.Contains(s))
				exclusions.Add(s);
		}

		targetsText = string.Empty;
		for (int i = 0; i < targets.Count; i++)
		{
			// Every second entry is wrapped in the alternate style, with commas between entries,
			// e.g. A, B, C becomes A, <style=...>B</style>, C; an empty list gives an empty
			// string.
			if ((i % 2) == 0)
				targetsText += targets[i];
			else
				targetsText += "<style=\"CONTROL_TARGET_ALT\">" + targets[i] + "</style>";
			if (i < targets.Count - 1)
				targetsText += ", ";
		}

		exclusionsText = string.Empty;
		for (int i = 0; i < exclusions.Count; i++)
		{
			if ((i % 2) == 0)
				exclusionsText += exclusions[i];
			else
				exclusionsText += "<style=\"CONTROL_TARGET_ALT\">" + exclusions[i] + "</style>";
			if (i < exclusions.Count - 1)
				exclusionsText += ", ";
		}

		SelectionMode = control.SelectionMode.ToLocString();

		// The checks run in order and stop at the first match. An existing unapplied editable
		// instance shows only Edit, and an existing single-instance control shows a reason. Lack
		// of money for one tile and a repeated crop rotation also show reasons. With no current
		// crop, or no match, only Select is shown.
		var crop = GameStateMachine.Instance.CurrentCrop;
		if (crop != null)
		{
			var instance = crop.GetControlInstance(control);
			if (instance != null)
			{
				if (!instance.IsApplied && instance.HasEditMode)
				{
					ShowEditButton = true;
					ShowSelectButton = false;
					return;
				}
				if (control.StackMode == ControlStackMode.SingleInstance)
				{
					ShowSelectButton = false;
					ShowEditButton = false;
					ShowReasonMessage = true;
					ReasonMessage = LocalizationManager.Get().GetString("SINGLE_INSTANCE_ONLY");
					return;
				}
			}

			if (!crop.CanSpend(control.CostPerTile))
			{
				ShowEditButton = false;
				ShowSelectButton = false;
				ShowReasonMessage = true;
				ReasonMessage = LocalizationManager.Get().GetString("NOT_ENOUGH_MONEY");
				return;
			}
			if (crop.HasCropRotated && control.CropActions.Length > 0)
			{
				for (int i = 0; i < control.CropActions.Length; i++)
				{
					if (control.CropActions[i] == CropActionType.CropRotate)
					{
						ShowSelectButton = false;
						ShowEditButton = false;
						ShowReasonMessage = true;
						ReasonMessage = LocalizationManager.Get().GetString("ALREADY_CROP_ROTATED");
						return;
					}
				}
			}

		}

		ShowSelectButton = true;
		ShowReasonMessage = false;
		ShowEditButton = false;
	}

	public void OnSelected()
	{
		// The dialog state's SetSelectedCard runs as a coroutine on the shared helper.
		CoroutineHelper.Instance.StartCoroutine(GameStateMachine.Instance.ControlSelectionDialogState.SetSelectedCard(this));
	}

	public void OpenModeOfAction()
	{
		IsModeOfActionOpen = true;
	}

	public void CloseModeOfAction()
	{
		IsModeOfActionOpen = false;
	}
}
