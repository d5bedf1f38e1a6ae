/*
 * Drives the control selector panel through four bound flags: the category list, the control list,
 * the open state and the button that opens the selector. OpenCategoryList rebuilds the categories
 * and enables them for the tutorial step. Picking a category fills ControlItems and switches to
 * the control list. Picking a control then opens the selection dialog for a sub-category or goes
 * straight to the tool state. The Open and Close methods only set flags, so they can be called in
 * any order.
 */
using System;
using System.Linq;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;
using UnityEngine.UI;

public class ControlSelectorContext : Context {
	private readonly Property<bool> isOpenProperty = new Property<bool>();

	private readonly Property<bool> showCategoryListProperty;
	private readonly Property<bool> showControlListProperty;
	private readonly Property<bool> showControlsButtonProperty;
	private readonly Property<ControlCategoryItemContext> selectedCategoryProperty;
	private readonly Property<ControlItemContext> selectedControlProperty;
	private readonly Collection<ControlCategoryItemContext> categoryItems;
	private readonly Collection<ControlItemContext> controlItems;

	public ControlSelectorContext() {
		// Only the button that opens the selector starts visible.
		this.showCategoryListProperty = new Property<bool>(false);
		this.showControlListProperty = new Property<bool>(false);
		this.showControlsButtonProperty = new Property<bool>(true);
		this.selectedCategoryProperty = new Property<ControlCategoryItemContext>();
		this.selectedControlProperty = new Property<ControlItemContext>();
		this.categoryItems = new Collection<ControlCategoryItemContext>();
		this.controlItems = new Collection<ControlItemContext>();
	}

	/// <summary>
	/// Reloads category data from Resources on each call and adds one category per CropControlType
	/// value. At GrowthStage 0 every category is listed; later stages drop those marked
	/// PrePlantingOnly.
	/// </summary>
	void RefreshCategories() {
		var categoryInfo = Resources.Load<ControlCategoryInfo>("ControlCategoryInfo");
		categoryItems.Clear();
		foreach (var thiscat in Enum.GetValues(typeof(CropControlType))) {
			var category = categoryInfo.GetCategory((CropControlType)thiscat);
			// hide pre-planting categories once the crop is growing
			if (GameStateMachine.Instance.CurrentCrop.GrowthStage > 0 && category.PrePlantingOnly)
				continue;
			categoryItems.Add(new ControlCategoryItemContext(category));
		}
		
	}

    public bool IsOpen {
        get {
            return this.isOpenProperty.Value;
        }
        set {
            this.isOpenProperty.Value = value;
        }
    }

	public bool ShowCategoryList {
		get {
			return this.showCategoryListProperty.Value;
		}
		set {
			this.showCategoryListProperty.Value = value;
		}
	}

	public bool ShowControlList {
		get {
			return this.showControlListProperty.Value;
		}
		set {
			this.showControlListProperty.Value = value;
		}
	}

	public bool ShowControlsButton {
		get {
			return this.showControlsButtonProperty.Value;
		}
		set {
			this.showControlsButtonProperty.Value = value;
		}
	}

	public ControlCategoryItemContext SelectedCategory {
		get {
			return this.selectedCategoryProperty.Value;
		}
		set {
			this.selectedCategoryProperty.Value = value;
		}
	}

    public ControlItemContext SelectedControl
    {
        get
        {
            return this.selectedControlProperty.Value;
        }
        set
        {
            this.selectedControlProperty.Value = value;
        }
    }

    public Collection<ControlCategoryItemContext> CategoryItems {
		get {
			return this.categoryItems;
		}
	}

	public Collection<ControlItemContext> ControlItems {
		get {
			return this.controlItems;
		}
	}

    public void OpenCategoryList()
    {
		RefreshCategories();

		// A tutorial step that filters categories keeps every category listed but enables only the
		// type it allows; otherwise all are enabled.
		if (GameStateMachine.Instance.Tutorial.IsActive
		    && GameStateMachine.Instance.Tutorial.CurrentStep.FilterControlCategory) {
			for (int i = 0; i < categoryItems.Count; ++i) {
				categoryItems[i].IsEnabled = GameStateMachine.Instance.Tutorial.CurrentStep.AllowedControlCategory ==
				                             categoryItems[i].CategoryInfo.ControlType;
            }
		} else {
			for (int i = 0; i < categoryItems.Count; ++i) {
				categoryItems[i].IsEnabled = true;
			}
		}

		this.IsOpen = true;
		this.ShowCategoryList = true;
		this.ShowControlList = false;
		this.ShowControlsButton = false;
	}

	public void CloseCategoryList() {
		this.IsOpen = false;
		this.ShowCategoryList = false;
		this.ShowControlList = false;
		this.ShowControlsButton = true;
	}

	public void OpenControlList() {
		this.IsOpen = true;
		this.ShowControlList = true;
		this.ShowCategoryList = false;
	}

	/// <summary>
	/// Goes back from the control list to the category list while the panel stays open.
	/// </summary>
	public void CloseControlList() {
		this.IsOpen = true;
		this.ShowControlList = false;
		this.ShowCategoryList = true;
	}

	/// <summary>
	/// Leaves the same four flag values as CloseCategoryList.
	/// </summary>
	public void CloseAll() {
		this.IsOpen = false;
		this.ShowControlList = false;
		this.ShowCategoryList = false;
		this.ShowControlsButton = true;
	}

    public void GotoMonitor()
    {
        GameStateMachine.Instance.TransitionTo("MonitorState");
    }

    /// <summary>
    /// The item must be a ControlCategoryItemContext or the cast throws. SelectedCategory changes
    /// even for a disabled item, but then the control list and panels stay as they were.
    /// </summary>
    public void OnCategorySelected(Context item) {
		this.SelectedCategory = (ControlCategoryItemContext) item;
		if (!SelectedCategory.IsEnabled) {
			return;
		}
		ControlItems.Clear();

		var controlsInCat = CropControlInfo.GetControlsOfType(this.SelectedCategory.CategoryInfo.ControlType, GameStateMachine.Instance.CurrentCrop.GrowthStage);
		if (controlsInCat != null) {
			for (int i = 0; i < controlsInCat.Count; i++) {
				var control = controlsInCat[i]; 
				// exlude controls that are not allowed in the tutorial
				if (GameStateMachine.Instance.Tutorial.IsActive 
				    && GameStateMachine.Instance.Tutorial.CurrentStep.FilterControls
				    && !GameStateMachine.Instance.Tutorial.CurrentStep.AllowedControls.Contains(control)) {
					continue;
				}

				// A control is listed only if its sub-category has at least one entry at the
				// crop's current growth stage.
				if (CropControlInfo.GetControlsInSubCategory(control, GameStateMachine.Instance.CurrentCrop.GrowthStage).Count > 0)
					ControlItems.Add(new ControlItemContext(control));
			} 
		} else {
			Debug.Log("Conrols are null");
		}
		this.OpenControlList();
	}

    /// <summary>
    /// Hands this selector to the dialog state before either transition. Sub-categories open the
    /// selection dialog; single controls go straight to UseToolState.
    /// </summary>
    public void OnControlSelected(Context item)
    {
		this.SelectedControl = (ControlItemContext) item;
		GameStateMachine.Instance.ControlSelectionDialogState.ControlSelector = this;
        if (this.SelectedControl.Control.IsSubCategory)
        {
			GameStateMachine.Instance.ControlSelectionDialogState.SelectedCategory = this.SelectedControl.Control;
			GameStateMachine.Instance.TransitionTo("ControlSelectionDialogState");
        }
        else
        {
            GameStateMachine.Instance.UseToolState.SelectedControl = this.SelectedControl.Control;
            GameStateMachine.Instance.TransitionTo("UseToolState");
        }
	}
}
