/*
 * Backs the control selection dialog. Setting SelectedCategory rebuilds the Controls card list
 * from that sub-category, filtered for the current crop and tutorial step, while ShowSingleCard
 * shows one card with selection turned off. SetSelectedCard is a coroutine run when a card is
 * picked. It first uses the shared generic dialog to ask whether conflicting unapplied controls
 * should be removed, then applies the control at once, asks to confirm a crop rotation, or hands
 * the control to the tool state. Cancel and Apply return through the owning
 * ControlSelectionDialogState.
 */
using System.Collections;
using System.Linq;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class ControlSelectionDialogStateContext : Context {
	private ControlSelectionDialogState state;
	/// <summary>
	/// Must be set before Apply is called, because Apply dereferences it.
	/// </summary>
	public ControlSelectorContext ControlSelector;
	/// <summary>
	/// Card list bound to the view; OnCategoryUpdated and ShowSingleCard clear and refill it.
	/// </summary>
	private Collection<ControlSelectionDialogCardBase> controls = new Collection<ControlSelectionDialogCardBase>();
	private readonly Property<string> categoryNameProperty = new Property<string>();
	private readonly Property<bool> isSelectionProperty = new Property<bool>();
	private readonly Property<CropControlInfo> selectedCategoryProperty = new Property<CropControlInfo>();
	private readonly Property<ControlSelectionDialogCardBase> selectedCardProperty = new Property<ControlSelectionDialogCardBase>();

	public ControlSelectionDialogStateContext(ControlSelectionDialogState state) {
		this.state = state;
	}

	public Collection<ControlSelectionDialogCardBase> Controls {
		get {
			return this.controls;
		}
	}

	public string CategoryName {
		get {
			return this.categoryNameProperty.Value;
		}
		set {
			this.categoryNameProperty.Value = value;
		}
	}

	public bool IsSelection {
		get {
			return this.isSelectionProperty.Value;
		}
		set {
			this.isSelectionProperty.Value = value;
		}
	}

	public CropControlInfo SelectedCategory {
		get {
			return this.selectedCategoryProperty.Value;
		}
		set {
			selectedCategoryProperty.Value = value;
			// Keeps the bound title in step with the category; a null category clears it.
			CategoryName = value != null ? value.ControlName : null;
			// Rebuilds the card list on every assignment, even when the same category is set
			// again.
			OnCategoryUpdated();
		}
	}

	public ControlSelectionDialogCardBase SelectedCard {
		get {
			return this.selectedCardProperty.Value;
		}
		set {
			this.selectedCardProperty.Value = value;
		}
	}

	/// <summary>
	/// A null category empties the list and turns IsSelection off. Otherwise each control the
	/// sub-category returns for the crop's growth stage gets a card unless a filter below skips it.
	/// </summary>
	void OnCategoryUpdated() {
		Controls.Clear();
		if (SelectedCategory != null) {
			IsSelection = true;
			var controlsInSubCategory = CropControlInfo.GetControlsInSubCategory(selectedCategoryProperty.Value, GameStateMachine.Instance.CurrentCrop.GrowthStage);
			foreach (CropControlInfo info in controlsInSubCategory) {
				// Skips a rotation control when the simulation can't rotate to its related family;
				// only the first crop action is checked.
				if (info.CropActions.Length > 0 && info.CropActions[0] == CropActionType.CropRotate && !GameStateMachine.Instance.CurrentCrop.Sim.CanRotateToFamily(info.RelatedFamily)) {
					continue;
				}
				// Tolerant seed controls appear only for the crop type they relate to.
				if (info.GroupType == CropControlGroupType.TolerantSeed && GameStateMachine.Instance.CurrentCrop.CropTypeInfo != info.RelatedCropTileInfo) {
					continue;
				}
				// An empty OnlyShowForCrops list means no restriction; a non-empty one must
				// contain the current crop type.
				if (info.OnlyShowForCrops.Count > 0 && !info.OnlyShowForCrops.Contains(GameStateMachine.Instance.CurrentCrop.CropTypeInfo)) {
					continue;
				}
				if (GameStateMachine.Instance.Tutorial.IsActive 
				    && GameStateMachine.Instance.Tutorial.CurrentStep.FilterControls
				    && !GameStateMachine.Instance.Tutorial.CurrentStep.AllowedControls.Contains(info)) {
					continue;
				}
				ControlSelectionDialogCardBase card = new ControlSelectionDialogCardBase(info);
				Controls.Add(card);
			}
			Debug.Log("Found controls in sub category: " + selectedCategoryProperty.Value.ControlName + " : " + Controls.Count);
		} else {
			IsSelection = false;
		}
	}

	/// <summary>
	/// Shows one card with IsSelection off and leaves SelectedCategory unchanged.
	/// </summary>
	public void ShowSingleCard(CropControlInfo info) {
		IsSelection = false;
		Controls.Clear();
		controls.Add(new ControlSelectionDialogCardBase(info)); 
	}

	public void Cancel() {
		state.GotoPrevState();
	}

	/// <summary>
	/// Closes the selector's category list before going back.
	/// </summary>
	public void Apply() {
		ControlSelector.CloseCategoryList();
		state.GotoPrevState();
	}

	/// <summary>
	/// The caller must drive this coroutine. SelectedCard is set at once, so the hint shown at the
	/// end reads this card. The existing instance is looked up before any removal below.
	/// </summary>
	public IEnumerator SetSelectedCard(ControlSelectionDialogCardBase card) {
		// cancel other controls
		var crop = GameStateMachine.Instance.CurrentCrop;
		var existingControl = GameStateMachine.Instance.CurrentCrop.GetControlInstance(card.Control);
		SelectedCard = card;

		CropControlInfo control = card.Control;

		var locManager = DalnoNor.Framework.Localization.LocalizationManager.Get();

		if (control.CancelControls.Count > 0) {
			// Each listed cancel control that still has an unapplied instance gets its own
			// confirmation; declining any of them stops the whole selection.
			foreach (CropControlInfo cancelControl in control.CancelControls) {
				ControlInstance otherControlInst = crop.GetControlInstance(cancelControl);
				if (otherControlInst != null && !otherControlInst.IsApplied) {
					bool cancelled = false;

					GameStateMachine.Instance.GenericDialogState
						.Clear()
						.SetContent(locManager.GetFormatted("DIALOG_CONTENT_CANCEL_CONTROL", otherControlInst.Name), locManager.GetString("DIALOG_TITLE_CANCEL_CONTROL"), card.Control.Icon)
						.AddButton("OK", () => { crop.RemoveControl(otherControlInst); cancelled = false;},
							false)
						.AddCancelButton(() => { cancelled = true; }, false)
						.Show();

					// Polls every 0.1 s until the shared dialog closes, so a button callback has
					// set cancelled before it is read.
					while (GameStateMachine.Instance.GenericDialogState.IsOpen) {
						yield return new WaitForSeconds(0.1f);
					}

					if (cancelled) {
						yield break;
					}
				}
			}
		}

		// These three seed groups are exclusive. Only the first unapplied instance of the same
		// group is found and offered for removal.
		if (control.GroupType == CropControlGroupType.TolerantSeed
		    || control.GroupType == CropControlGroupType.SeedDressingsFungicide
		    || control.GroupType == CropControlGroupType.SeedDressingsInsecticide) {
			//cancel other seed controls of the same group
			ControlInstance otherControlInst = null;
			bool cancelled = false;
			foreach (ControlInstance inst in crop.Controls) {
				if (!inst.IsApplied && inst.Info.GroupType == control.GroupType) {
					otherControlInst = inst;
					break;
				}
			}

			if (otherControlInst != null) {
				GameStateMachine.Instance.GenericDialogState
					.Clear()
					.SetContent(locManager.GetFormatted("DIALOG_CONTENT_CANCEL_CONTROL", otherControlInst.Name), locManager.GetString("DIALOG_TITLE_CANCEL_CONTROL"), card.Control.Icon)
					.AddButton("OK", () => { crop.RemoveControl(otherControlInst); cancelled = false; },
						false)
					.AddCancelButton(() => { cancelled = true; }, false)
					.Show();

				while (GameStateMachine.Instance.GenericDialogState.IsOpen) {
					yield return new WaitForSeconds(0.1f);
				}

				if (cancelled) {
					yield break;
				}
			}
		}

		// Only the rotate path leaves through yield break. The other paths fall through to the
		// hint and the list closing below.
		switch (card.Control.SelectionMode) {
		case CropControlSelectionMode.Instant:
			// is this a rotate? Ask for confirmation
			bool shouldAsk = false;
			// Removing the seed survival method happens at once, before any rotation confirmation;
			// CropRotate only marks that confirmation is needed.
			foreach (CropActionType action in card.Control.CropActions) {
				switch (action) {
				case CropActionType.RemoveSurvivalMethod_Seed:
					crop.RemoveActiveSurvivalMethod(SurvivalMethods.Seed);
					break;

				case CropActionType.CropRotate:
					shouldAsk = true;
					break;
				}
			}

			// A rotation is applied only on OK. That callback does its own transition, hint and
			// list closing because the coroutine has already ended by then.
			if (shouldAsk) {
				GameStateMachine.Instance.GenericDialogState
					.Clear()
					.SetContentLoc("DIALOG_CONTENT_CROP_ROTATE", "DIALOG_TITLE_CROP_ROTATE", card.Control.Icon)
					.AddButton("OK", () => {
						crop.RemoveAllTolerentSeedControls();
						crop.SpendMoney(card.Control.CostPerTile);
						crop.Sim.RotateCrop(card.Control.RelatedFamily);
						GameStateMachine.Instance.TransitionTo("MainGameState");
						GameStateMachine.Instance.ControlSelector.CloseCategoryList();
						if (GameManager.Instance.CanShowHints) {
							GameStateMachine.Instance.ShowHint(SelectedCard.Control.HintText);
						}
					},
						false)
					.AddCancelButton(null, GameStateMachine.Instance.Tutorial.IsActive)
					.Show();
			} else {
				AddInstantControl(card.Control);
				GameStateMachine.Instance.TransitionTo("MainGameState");
				break;
			}

			yield break;
          
		case CropControlSelectionMode.Selection:
		case CropControlSelectionMode.Radius:
			//set the current control for editing
			if (existingControl != null && !existingControl.IsApplied) {
				GameStateMachine.Instance.UseToolState.SetEditControlCard(existingControl);
				GameStateMachine.Instance.TransitionTo("UseToolState");
			} else {
				GameStateMachine.Instance.UseToolState.SelectedControl = card.Control;
				GameStateMachine.Instance.TransitionTo("UseToolState");
			}
			break;

		// Any other selection mode is applied at once, like an instant control.
		default:
			AddInstantControl(card.Control);
			GameStateMachine.Instance.TransitionTo("MainGameState");
			break;
		}

		if (GameManager.Instance.CanShowHints) {
			GameStateMachine.Instance.ShowHint(SelectedCard.Control.HintText);
		}

		GameStateMachine.Instance.ControlSelector.CloseCategoryList();
	}

	/// <summary>
	/// Adds a new instance to the current crop, with its Cost set to the control's CostPerTile.
	/// </summary>
	void AddInstantControl(CropControlInfo control) {
		CropGrid crop = GameStateMachine.Instance.CurrentCrop;
		ControlInstance newCardInst = new ControlInstance(crop, control);
		newCardInst.Cost = control.CostPerTile;
		crop.AddControl(newCardInst);
	}
}
