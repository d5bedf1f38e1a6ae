/*
 * Runs the tool-use game state. While the state is active, tile clicks from the current world's
 * simulation go through the state to its data-binding context, which tracks the chosen control,
 * the tile selection and its cost. There are two selection modes: Selection toggles single tiles,
 * while Radius places marker objects and re-selects the disc around each one after every change.
 * Every edit ends in OnSelectionUpdated, which recomputes the bound cost and whether Apply is
 * allowed. Apply, Remove and Cancel clear the selection and switch to MainGameState; OnEnter
 * subscribes to tile clicks and OnExit unsubscribes.
 */
using Slash.Unity.DataBind.Core.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UseToolState : GameStateBase
{
	/// <summary>
	/// Created once in the constructor, so the selected control, radius markers and edit target
	/// persist from one visit of this state to the next.
	/// </summary>
	private UseToolStateContext bindingContext;

	public UseToolState()
	{
		bindingContext = new UseToolStateContext(this);
	}

	public override Context Context
	{
		get
		{
			return bindingContext;
		}
	}

	//======================================================================
	// COROUTINES
	//======================================================================

	/// <summary>
	/// State Entering:
	/// - Refresh the tile highlights and listen for tile clicks.
	/// - Transition the camera to top view.
	/// </summary>
	/// <returns>coroutine</returns>
	public override IEnumerator OnEnter (string prevState)
	{

		CropSimulation sim = WorldsManager.Instance.CurrentWorld.Simulation;
		sim.RefreshHighlightedTiles ();
		sim.FullRefreshSelectedTiles ();

		// Removed again in OnExit. Entering twice without exiting would register TileClicked
		// twice.
		sim.TileClicked.AddListener (TileClicked);

		//Camera shifting
		if (Camera.main != null) {
			CameraController cameraController = Camera.main.GetComponent<CameraController> ();
			cameraController.TweenToTopView ();
		}
		yield break;
	}


	/// <summary>
	/// State Exiting:
	/// - Stop listening for tile clicks.
	/// - Transition the camera back to angle view and refresh the tile highlights.
	/// </summary>
	/// <returns>coroutine</returns>
	public override IEnumerator OnExit (string nextState)
	{
		// Both world-dependent steps on exit check for a null current world, while OnEnter uses
		// the world without a check.
		if (WorldsManager.Instance.CurrentWorld != null) {
			WorldsManager.Instance.CurrentWorld.Simulation.TileClicked.RemoveListener (TileClicked);
		}
		//Camera shifting
		if (Camera.main != null) {
			CameraController cameraController = Camera.main.GetComponent<CameraController> ();
			cameraController.TweenToAngleView ();
		}

		//WE NEED TO REDO THE COLORING BECAUSE THIS THE ONLY WAY TO HIDE THE HIGHLIGHTS FOR THIS STATE			
		if (WorldsManager.Instance.CurrentWorld != null) {

			//refresh only the current world's simulation
			CropSimulation sim = WorldsManager.Instance.CurrentWorld.Simulation;
			if (sim != null) {
				sim.RefreshHighlightedTiles ();
				sim.FullRefreshSelectedTiles ();
			}
		}
		yield break;
	}

	//======================================================================
	// EVENTS
	//======================================================================

	private void TileClicked (Vector2i pos)
	{
		// Clicks are only forwarded here; all selection logic lives in the context.
		bindingContext.OnTileClicked (pos);
	}
}

/// <summary>
/// Bindable model for the tool screen. Each public property writes through a Property&lt;T&gt; so
/// that bound UI sees the change. SelectedControl's setter also copies the display fields from the
/// chosen CropControlInfo.
/// </summary>
public class UseToolStateContext : Context
{
	private UseToolState state;

	/// <summary>
	/// Non-null only while a placed control is being edited. In that case Apply updates this
	/// instance instead of adding a new one, and Remove deletes it.
	/// </summary>
	private ControlInstance editingControlCard;

	private Property<CropControlInfo> selectedControlProperty = new Property<CropControlInfo> ();

	private Property<float> currentCostProperty = new Property<float> ();
	private Property<bool> canRemoveProperty = new Property<bool> ();
	private Property<bool> canApplyProperty = new Property<bool> ();
	private Property<bool> showFullFieldProperty = new Property<bool> (); //display the whole field and no highlights

	private Property<string> selectionModeTextProperty = new Property<string> ();
	private Property<string> controlNameProperty = new Property<string> ();
	private Property<string> categoryNameProperty = new Property<string> ();

	private Property<Sprite> categoryIconProperty = new Property<Sprite> ();
	private Property<Color> categoryColorProperty = new Property<Color> ();

	private Property<float> costProperty = new Property<float> ();

	/// <summary>
	/// Radius-mode markers keyed by their origin tile. The keys become the RadiusOrigins saved on
	/// Apply, and their count drives both the cost and CanApply in that mode.
	/// </summary>
	private Dictionary<Vector2i, GameObject> tileObjects = new Dictionary<Vector2i, GameObject> ();

	public UseToolStateContext (UseToolState state)
	{
		this.state = state;
	}

	public string SelectionModeText {
		get {
			return selectionModeTextProperty.Value;
		}
		set {
			selectionModeTextProperty.Value = value;
		}
	}

	public string ControlName {
		get {
			return controlNameProperty.Value;
		}
		set {
			controlNameProperty.Value = value;
		}
	}

	public string CategoryName {
		get {
			return categoryNameProperty.Value;
		}
		set {
			categoryNameProperty.Value = value;
		}
	}

	public Color CategoryColor {
		get {
			return categoryColorProperty.Value;
		}
		set {
			categoryColorProperty.Value = value;
		}
	}

	public Sprite CategoryIcon {
		get {
			return categoryIconProperty.Value;
		}
		set {
			categoryIconProperty.Value = value;
		}
	}

	public float Cost {
		get {
			return costProperty.Value;
		}
		set {
			costProperty.Value = value;
		}
	}

	public CropControlInfo SelectedControl {
		get {
			return selectedControlProperty.Value;
		}
		// Setting a control refreshes every display field from it and recomputes cost and
		// CanApply. Setting null blanks the name, icon, category text, cost, mode text and the
		// full-field flag.
		set {
			selectedControlProperty.Value = value;

			if (selectedControlProperty.Value != null) {
				ControlName = selectedControlProperty.Value.ControlName;
				CategoryColor = selectedControlProperty.Value.GetCategory ().Color;
				CategoryIcon = selectedControlProperty.Value.GetCategory ().Icon;
				CategoryName = DalnoNor.Framework.Localization.LocalizationManager.Get ().GetString (selectedControlProperty.Value.GetCategory ().LocName);
				Cost = selectedControlProperty.Value.CostPerTile;
				SelectionModeText = selectedControlProperty.Value.SelectionModeLocString;
				ShowFullField = selectedControlProperty.Value.SelectionMode != CropControlSelectionMode.Radius; //radius does not require a full field view since it is just a highlighted area
				// The cost and the apply button follow the new tool, not the previous one.
				OnSelectionUpdated ();
			} else {
				ControlName = string.Empty;
				CategoryIcon = null;
				CategoryName = string.Empty;
				Cost = 0f;
				SelectionModeText = string.Empty;
				ShowFullField = false;
			}
		}
	}

	public bool ShowFullField {
		get {
			return showFullFieldProperty.Value;
		}
		set {
			showFullFieldProperty.Value = value;
		}
	}

	public bool CanRemove {
		get {
			return canRemoveProperty.Value;
		}
		set {
			canRemoveProperty.Value = value;
		}
	}

	public bool CanApply {
		get {
			return canApplyProperty.Value;
		}
		set {
			canApplyProperty.Value = value;
		}
	}

	public float CurrentCost {
		get {
			return currentCostProperty.Value;
		}
		set {
			currentCostProperty.Value = value;
		}
	}

	/// <summary>
	/// Enters edit mode for a placed control, or leaves it when given null. For a control, its
	/// stored tiles or radius origins are loaded back into the live selection, so the player starts
	/// from what was placed.
	/// </summary>
	public void SetEditControlCard (ControlInstance controlInst)
	{
		CropGrid crop = WorldsManager.Instance.CurrentWorld.Simulation.Crop;
		editingControlCard = controlInst;

		//Basically load in the tiles that are already set if we wish to edit them
		if (editingControlCard != null) {
			SelectedControl = editingControlCard.Info;
			editingControlCard.IsEditing = true;
			CanRemove = true;
			// The old selection is cleared first, so only the edited control's tiles end up
			// selected.
			crop.Sim.ClearAllSelectedTiles ();

			// Existing markers must be released before reloading. SetRadiusTile adds to a
			// Dictionary, and Dictionary.Add throws on an origin that is already a key.
			ClearRadiusTiles ();
			if (editingControlCard.Info.SelectionMode == CropControlSelectionMode.Selection) {
				crop.Sim.SelectTiles (controlInst.Tiles);
			} else if (editingControlCard.Info.SelectionMode == CropControlSelectionMode.Radius) {
				// Each stored origin gets a fresh pooled marker. RebuildRadiusTiles then selects
				// the disc around every origin.
				for (int i = 0; i < controlInst.RadiusOrigins.Count; i++) {
					SetRadiusTile (controlInst.RadiusOrigins [i], true);
				}
				RebuildRadiusTiles ();
			}
		} else {
			// With null, radius markers are not touched here; Apply and Remove clear them
			// themselves.
			CanRemove = false;
			crop.Sim.ClearAllSelectedTiles ();
		}
		OnSelectionUpdated ();
	}

	//MUST HAVE A WORKING CONTROL INSTANCE BEFORE YOU CAN EDIT IT.
	public void Remove ()
	{
		// Only an edited control can be removed. With nothing being edited, an error is logged and
		// only the selection is cleared.
		if (editingControlCard != null) {
			WorldsManager.Instance.CurrentCrop.RemoveControl (editingControlCard);
			WorldsManager.Instance.CurrentCrop.UpdateTurnCost ();
			SetEditControlCard (null);
			state.StateMachine.TransitionTo ("MainGameState");
		} else {
			Debug.LogError ("Should not be able to remove here");
		}
		// Runs on both paths, after the transition, so markers and selected tiles are gone either
		// way.
		ClearSelection ();
	}

	public void OnTileClicked (Vector2i pos)
	{
		// Selection mode toggles one tile in the simulation and Radius mode toggles a marker
		// origin. Any other mode ignores the click except for the refresh below.
		switch (SelectedControl.SelectionMode) {
		case CropControlSelectionMode.Selection:
			WorldsManager.Instance.CurrentWorld.Simulation.ToggleTileSelected (pos);
			break;
		case CropControlSelectionMode.Radius:
			ToggleRadiusTile (pos);
			break;
		}

		OnSelectionUpdated ();
	}

	//======================================================================
	// RADSUS PLACEMENT
	//======================================================================

	//selects or deslect
	private void ToggleRadiusTile (Vector2i pos)
	{
		// Clicking an existing origin removes its marker. Clicking a free tile adds one, unless
		// that grid tile already holds a control object. The disc selection is rebuilt in every
		// case, even when nothing changed.
		if (tileObjects.ContainsKey (pos)) {
			SetRadiusTile (pos, false);
			if (GameSoundsData.Instance.Radius_OnDeselect != null) {
				GameSoundsData.Instance.Radius_OnDeselect.Play ();
			}
		} else {
			//we do not allow placing if there is already a control card there. controlcard exclusion
			if (WorldsManager.Instance.CurrentCrop.GridTiles [pos.x, pos.y].TileControlObject == null) {
				SetRadiusTile (pos, true);
				if (GameSoundsData.Instance.Radius_OnSelect != null) {
					GameSoundsData.Instance.Radius_OnSelect.Play ();
				}
			}
		}


		RebuildRadiusTiles ();
	}

	/// <summary>
	/// With active true, a pooled marker is always added, so pos must not already be a key. With
	/// active false, a marker is released back to the pool only if one exists.
	/// </summary>
	private void SetRadiusTile (Vector2i pos, bool active)
	{
		Debug.Log ("SetRadiusTile: " + pos + " active: " + active);
		if (active) {
			GameObject prefab = SelectedControl.RadiusObjectPrefab;
			GameObject go = GameObjectPool.Instance.Get (prefab);
			go.transform.SetParent (WorldsManager.Instance.CurrentCrop.Sim.transform);
			// The marker sits half a unit back on X and Z from the tile's world position.
			go.transform.position = WorldsManager.Instance.CurrentCrop.GridTiles [pos.x, pos.y].WorldPosition - new Vector3 (0.5f, 0, 0.5f);
			tileObjects.Add (pos, go);
		} else if (tileObjects.ContainsKey (pos)) {
			tileObjects [pos].GetComponent<GameObjectPooledInstance> ().Release ();
			tileObjects.Remove (pos);
		}
	}

	/// <summary>
	/// Delegates to ClearSelection, so it also clears selected tiles and refreshes the cost.
	/// Markers are released only when the selected control is in Radius mode.
	/// </summary>
	private void ClearRadiusTiles ()
	{
		ClearSelection ();
	}

	/// <summary>
	/// The selection is rebuilt from nothing because discs can overlap. After one origin is
	/// removed, only a full rebuild keeps the tiles that another disc still covers.
	/// </summary>
	private void RebuildRadiusTiles ()
	{
		WorldsManager.Instance.CurrentWorld.Simulation.ClearAllSelectedTiles ();
		foreach (Vector2i pos in tileObjects.Keys) {
			SetTilesInRadius (pos, SelectedControl.Radius);
		}
		OnSelectionUpdated ();
	}

	/// <summary>
	/// Selects every in-grid tile whose offset satisfies x*x + y*y &lt;= radius*radius. Radius 0
	/// gives only the origin. Radius 1 gives 5 tiles, because the corners score 2. Radius 2 gives
	/// 13 tiles. Off-grid tiles are skipped, so a disc near an edge covers fewer tiles.
	/// </summary>
	private void SetTilesInRadius (Vector2i pos, int radius)
	{
		for (int x = -radius; x <= radius; x++) {
			for (int y = -radius; y <= radius; y++) {
				if (x * x + y * y <= radius * radius) {
					int tileX = pos.x + x;
					int tileY = pos.y + y;
					if (WorldsManager.Instance.CurrentCrop.IsInGrid (tileX, tileY)) {
						WorldsManager.Instance.CurrentCrop.Sim.SelectTile (new Vector2i (tileX, tileY), true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Drops the current selection and any edit. The edited control only has its IsEditing flag
	/// cleared; its tiles and cost stay as they were.
	/// </summary>
	public void Cancel ()
	{
		WorldsManager.Instance.CurrentWorld.Simulation.ClearAllSelectedTiles ();
		ClearRadiusTiles ();
		if (editingControlCard != null) {
			editingControlCard.IsEditing = false;
			editingControlCard = null;
		}
		WorldsManager.Instance.CurrentCrop.UpdateTurnCost ();
		state.StateMachine.TransitionTo ("MainGameState");
		OnSelectionUpdated ();
	}

	//======================================================================
	// TOOL BUTTONS
	//======================================================================

	public void Apply ()
	{
		// Tiles are read here, before ClearRadiusTiles and ClearAllSelectedTiles further down
		// empty the selection.
		CropSimulation sim = WorldsManager.Instance.CurrentWorld.Simulation;
		List<CropTile> selectedTiles = sim.GetSelectedTiles ();
		CropGrid crop = sim.Crop;
		crop.UpdateTurnCost ();

		// Cost comes from the current selection; for example, 4 radius origins at CostPerTile 2.5
		// give 10. If CanSpend refuses, only a not-enough-money notification is added, and the
		// selection and state stay as they are.
		float cost = CalculateCost ();
		if (crop.CanSpend (cost)) {
			ControlInstance controlCardInst;

			//Make a new control or edit existing one
			if (editingControlCard != null) {
				// An edited instance is already in the crop, so the check further down skips
				// AddControl for it.
				controlCardInst = editingControlCard;
				editingControlCard.IsEditing = false;
			} else {
				controlCardInst = new ControlInstance (crop, SelectedControl);
				controlCardInst.IsSelected = true; //we always have the control be selected right when it is placed.
			}

			controlCardInst.Cost = cost;
			controlCardInst.Tiles = selectedTiles;
			// Copied into a new list, so later changes to tileObjects do not alter the stored
			// origins.
			controlCardInst.RadiusOrigins = new List<Vector2i> (tileObjects.Keys);

			if (editingControlCard == null) {
				crop.AddControl (controlCardInst);
			}

			// Clearing and leaving edit mode happen before the state change, so the next visit
			// starts with an empty selection and no edit target.
			ClearRadiusTiles ();
			crop.Sim.ClearAllSelectedTiles ();
			crop.UpdateYield ();
			crop.UpdateTurnCost ();
			CurrentCost = 0;
			SetEditControlCard (null);
			OnSelectionUpdated ();
			state.StateMachine.TransitionTo ("MainGameState");

		} else {
			crop.AddNotification (new Notification_NotEnoughMoney ());
		}
	}

	public void SelectAll ()
	{
		WorldsManager.Instance.CurrentWorld.Simulation.SelectAllTiles ();
		OnSelectionUpdated ();
		//not applied until you hit apply
	}

	public void ClearSelection ()
	{
		// Markers go back to the pool only in Radius mode. The dictionary is then emptied so the
		// same origins can be added again later.
		if (SelectedControl.SelectionMode == CropControlSelectionMode.Radius) {
			foreach (KeyValuePair<Vector2i, GameObject> entry in tileObjects) {
				entry.Value.GetComponent<GameObjectPooledInstance> ().Release ();
			}
			tileObjects.Clear ();
		}
		WorldsManager.Instance.CurrentWorld.Simulation.ClearAllSelectedTiles ();
		OnSelectionUpdated ();
	}

	/// <summary>
	/// Radius mode charges per marker, not per tile covered; other modes charge per selected tile.
	/// For example, 3 origins of radius 2 at CostPerTile 5 cost 15, even though up to 39 tiles are
	/// selected.
	/// </summary>
	private float CalculateCost ()
	{

		if (SelectedControl.SelectionMode == CropControlSelectionMode.Radius) {
			return tileObjects.Count * SelectedControl.CostPerTile;
		} else {
			List<CropTile> selectedTiles = WorldsManager.Instance.CurrentWorld.Simulation.GetSelectedTiles ();
			return selectedTiles.Count * SelectedControl.CostPerTile;
		}
	}

	//we can apply depends if we have selected atleast 1 tile
	public void OnSelectionUpdated ()
	{
		// Called after every change to refresh the turn cost, the bound CurrentCost and CanApply.
		WorldsManager.Instance.CurrentCrop.UpdateTurnCost ();
		CurrentCost = CalculateCost ();
		// Selection mode needs one selected tile and Radius mode needs one marker.
		if (SelectedControl.SelectionMode == CropControlSelectionMode.Selection) {
			CanApply = WorldsManager.Instance.CurrentCrop.Sim.GetSelectedTiles ().Count > 0;
		} else if (SelectedControl.SelectionMode == CropControlSelectionMode.Radius) {
			CanApply = tileObjects.Count > 0;
		} else {
			CanApply = true; //Item Control Hand
		}
	}

}
