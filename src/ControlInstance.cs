/*
 * Tracks one crop control placed on a crop grid: its selection and editing flags, turn countdown,
 * effectiveness and the tiles it covers, each exposed as a bound property for the UI. The
 * constructor records the grid's growth stage as the start turn. Effectiveness is then computed
 * from the turns elapsed since that stage and drops to zero once the crop is grown. ApplyControl
 * is a coroutine that charges costs, spawns pooled markers in Radius mode, emits particles and
 * attaches the control to each affected tile. NextTurn counts the control's lifetime down, and
 * OnDestroy returns the Radius markers to the pool.
 */
using Slash.Unity.DataBind.Core.Data;
using System.Collections.Generic;
using UnityEngine;

public class ControlInstance : Slash.Unity.DataBind.Core.Data.Context
{

	ControlCategoryInfoItem category;
	CropControlInfo controlInfo;

	public CropGrid Crop;

	// Human readable name
	public string Name { get { return controlInfo.ControlName; } }

	Property<float> costProperty = new Property<float>();
	public float Cost { get { return costProperty.Value; } set { costProperty.Value = value; } }

	Property<bool> isAppliedProperty = new Property<bool>();
	// Whether it's taken effect on the field, not whether it's been cast yet
	public bool IsApplied { get { return isAppliedProperty.Value; } set { isAppliedProperty.Value = value; UpdateIsEditable(); } }

	/// <summary>
	/// Starts true, so a new instance counts as effective until CheckEffectiveness runs.
	/// </summary>
	Property<bool> isEffectiveProperty = new Property<bool>(true);
	// Whether or not it's currently effective. This may change depending on adverse growing circumstances.
	public bool IsEffective { get { return isEffectiveProperty.Value; } set { isEffectiveProperty.Value = value; } }
	public bool IsRedList { get { return controlInfo.IsRedList; } }

	// What to show to the user that should definitely not be effected by animators etc. Updates depending on how long we've been waiting on pending controls
	Property<float> visibleEffectivenessProperty = new Property<float>();
	public float VisibleEffectiveness { get { return visibleEffectivenessProperty.Value; } set { visibleEffectivenessProperty.Value = value; } }
	Property<float> visibleSpreadReductionProperty = new Property<float>();
	public float VisibleSpreadReduction { get { return visibleSpreadReductionProperty.Value; } set { visibleSpreadReductionProperty.Value = value; } }
	Property<float> visibleDamageReductionProperty = new Property<float>();
	public float VisibleDamageReduction { get { return visibleDamageReductionProperty.Value; } set { visibleDamageReductionProperty.Value = value; } }

	public float DamageReduction { get { return Info.DamageReduction; } }

	/// <summary>
	/// Scales the base damage reduction by the current effectiveness, so it is zero once the crop
	/// is grown.
	/// </summary>
	public float GetDamageReduction()
	{
		return Info.DamageReduction * GetEffectiveness();
	}

	public float GetSpreadReduction()
	{
		return Info.SpreadReduction * GetEffectiveness();
	}

	/// <summary>
	/// Returns zero at the Grown stage; otherwise the control info maps the start turn and the
	/// elapsed turns to a factor.
	/// </summary>
	public float GetEffectiveness()
	{
		if (Crop.GrowthStage == (int)CropFarm.Stages.Grown)
			return 0;

		return Info.GetEffectiveness(startTurn, ElapsedTurns);
	}
	/// <summary>
	/// Computed the same way as GetEffectiveness; UpdateVisibleEffectiveness reads this one.
	/// </summary>
	public float GetNextEffectiveness()
	{
		if (Crop.GrowthStage == (int)CropFarm.Stages.Grown)
			return 0;

		return Info.GetEffectiveness(startTurn, ElapsedTurns);
	}

	/// <summary>
	/// Recomputed only by the IsApplied, IsEditing and IsSelected setters. It is true only for a
	/// selected, unapplied control in Selection or Radius mode that is not being edited.
	/// </summary>
	void UpdateIsEditable()
	{
		isEditableProperty.Value = !IsApplied && IsSelected && !IsEditing && HasEditMode;
	}
	public bool HasEditMode { get { return Info.SelectionMode == CropControlSelectionMode.Selection || Info.SelectionMode == CropControlSelectionMode.Radius; } }

	Property<bool> isEditableProperty = new Property<bool>();
	public bool IsEditable { get { return isEditableProperty.Value; } }

	Property<bool> isEditingProperty = new Property<bool>();
	public bool IsEditing { get { return isEditingProperty.Value; } set { isEditingProperty.Value = value; UpdateIsEditable(); } }

	Property<bool> isSelectedProperty = new Property<bool>();
	// Whether or not the player have selected to use this in their plan
	public bool IsSelected
	{
		get
		{
			return isSelectedProperty.Value;
		}
		set
		{
			isSelectedProperty.Value = value;
			// Removing before the conditional add means assigning true again does not add a second
			// copy of this instance, and assigning false drops it.
			Crop.SelectedControls.Remove(this);

			if (value == true)
				Crop.SelectedControls.Add(this);

			if (Crop.Sim != null)
				Crop.Sim.RefreshHighlightedTiles();

			UpdateIsEditable();
		}
	}

	Property<int> turnsRemainingProperty = new Property<int>();
	/// <summary>
	/// Setting the count also updates the fraction of lifetime left, e.g. 3 remaining of 5 turns
	/// gives TurnsPercent 0.6.
	/// </summary>
	public int TurnsRemaining { get { return turnsRemainingProperty.Value; } set { turnsRemainingProperty.Value = value; TurnsPercent = (float)value / (float)Info.NumTurns; } }
	Property<float> turnsPercentProperty = new Property<float>();
	public float TurnsPercent { get { return turnsPercentProperty.Value; } set { turnsPercentProperty.Value = value; } }
	public int TurnsMax { get { return Info.NumTurns; } }

	// All the tile the control is going to use. Note this may not be representative of what gets applied - situation could change. Use Apply functions.
	public List<CropTile> Tiles = new List<CropTile>();
	/// <summary>
	/// Grid coordinates for Radius-mode markers; ApplyControl charges once per origin and OnDestroy
	/// clears these tiles.
	/// </summary>
	public List<Vector2i> RadiusOrigins = new List<Vector2i>();

	List<GameObject> TileObjects = new List<GameObject>();

	public string ControlName { get { return Info.ControlName; } }

	public Sprite CategoryIcon { get { return category.Icon; } }
	public Color CategoryColor { get { return category.Color; } }

	public CropControlInfo Info { get { return controlInfo; } }

	public bool HasExpired { get { return TurnsRemaining <= 0; } }

	/// <summary>
	/// When set, the next ApplyControl on an applied instance charges cost again and resets the
	/// turn count instead of treating tiles; ApplyControl clears it.
	/// </summary>
	public bool NeedsRefill;
	int startTurn;
	/// <summary>
	/// Growth stages since creation, e.g. created at stage 2 and now at stage 4 gives 2.
	/// </summary>
	public int ElapsedTurns { get { return Crop.GrowthStage - startTurn; } }

	public ControlInstance(CropGrid crop, CropControlInfo controlInfo)
	{
		// TurnsRemaining is set after controlInfo because its setter divides by NumTurns.
		// UpdateVisibleEffectiveness runs last because it reads both Crop and Info.
		startTurn = crop.GrowthStage;
		Crop = crop;
		this.controlInfo = controlInfo;
		var catInfo = Resources.Load<ControlCategoryInfo>("ControlCategoryInfo");
		category = catInfo.GetCategory(controlInfo.Type);
		TurnsRemaining = controlInfo.NumTurns;

		UpdateVisibleEffectiveness();
	}

	public void CheckEffectiveness()
	{
		if (Crop.GrowthStage == (int)CropFarm.Stages.Grown)
			return;

		// Effective if at least one discovered issue on the crop is one this control acts against;
		// with no issues, or only undiscovered ones, it becomes false. At the Grown stage the flag
		// is left as it was.
		for (int i = 0; i < Crop.CropIssues.Count; i++)
		{
			var issue = Crop.CropIssues[i];
			if (issue.IsDiscovered && Info.IsEffectiveAgainst(issue.Info))
			{
				IsEffective = true;
				return;
			}
		}
		IsEffective = false;
	}

	public void RefillTurns()
	{
		TurnsRemaining = controlInfo.NumTurns;
	}

	public void ToggleSelected()
	{
		// Selection is locked while the control is being edited.
		if (this.IsEditing)
			return;

		IsSelected = !IsSelected;
	}

	public void NextTurn()
	{
		TurnsRemaining -= 1;

		// Clamped at zero so HasExpired stays true and TurnsPercent never goes negative.
		if (TurnsRemaining < 0)
			TurnsRemaining = 0;
		UpdateVisibleEffectiveness();
	}

	/// <summary>
	/// Only Radius mode spawns pooled objects, so only those are returned to the pool here, and
	/// their origin tiles are freed for new placements.
	/// </summary>
	public void OnDestroy()
	{
		if (Info.SelectionMode == CropControlSelectionMode.Radius)
		{
			// A tile's reference is cleared only if it still holds one of this instance's markers,
			// so a tile since taken by another control keeps its object.
			foreach (var origin in RadiusOrigins)
				if (TileObjects.Contains(Crop.GridTiles[origin.x, origin.y].TileControlObject))
					Crop.GridTiles[origin.x, origin.y].TileControlObject = null;
			foreach (var obj in TileObjects)
			{
				var instance = obj.GetComponent<GameObjectPooledInstance>();
				instance.Release();
			}
			TileObjects.Clear();
		}
	}

	public void UpdateVisibleEffectiveness()
	{
		// Display snapshot built from one effectiveness factor, e.g. 0.5 with a spread reduction
		// of 0.8 shows 0.4.
		VisibleEffectiveness = GetNextEffectiveness();
		VisibleSpreadReduction = VisibleEffectiveness * Info.SpreadReduction;
		VisibleDamageReduction = VisibleEffectiveness * Info.DamageReduction;
	}

	/// <summary>
	/// Charges one unit of cost: CostPerTile money plus the per-tile environment and natural-enemy
	/// losses, each floored at zero. Callers decide how many units to charge.
	/// </summary>
	void ApplyCost()
	{
		Crop.SpendMoney(controlInfo.CostPerTile);

		Crop.Environment = Mathf.Max(0, Crop.Environment - controlInfo.EnvironmentCostPerTile);
		Crop.PestPreditors = Mathf.Max(0, Crop.PestPreditors - controlInfo.NaturalEnemyReduction);
	}

	public void ApplyBonusEnvironmentDamage(float mult)
	{
		// Selection and Radius controls scale by their tile count, e.g. mult 0.5 over 4 tiles with
		// EnvironmentCostPerTile 2 removes 4 environment; other modes use mult as given.
		if (controlInfo.SelectionMode == CropControlSelectionMode.Selection || controlInfo.SelectionMode == CropControlSelectionMode.Radius)
			mult *= Tiles.Count;

		Crop.Environment = Mathf.Max(0, Crop.Environment - controlInfo.EnvironmentCostPerTile * mult);
		Crop.PestPreditors = Mathf.Max(0, Crop.PestPreditors - controlInfo.NaturalEnemyReduction * mult);
	}

	public void ShowControlCardDialog()
	{
		GameStateMachine.Instance.ShowControlCardForInstance(this);
	}

	/// <summary>
	/// Does nothing when the control is already applied and NeedsRefill is not set. With animate
	/// false it never yields, so it completes in its first step.
	/// </summary>
	public System.Collections.IEnumerator ApplyControl(bool animate = true)
	{
		if (IsApplied && !NeedsRefill)
			yield break;

		IsApplied = true;

		// These steps also run on a refill, so a non-chemical control adds its harvest reduction
		// again each time it is refilled.
		if (controlInfo.Type != CropControlType.Chemical)
			Crop.HarvestReductionAccum += controlInfo.HarvestReduction;

		if (controlInfo.IsRedList)
			Crop.HadRedList = true;

		Crop.AddNotification(new Notification_ControlApplied(Info));

		// A refill charges one unit of cost and resets the lifetime without touching any tiles.
		if (NeedsRefill)
		{
			ApplyCost();
			RefillTurns();
			NeedsRefill = false;
			yield break;
		}

		IEnumerable<CropTile> tiles = null;
		bool chargePerTile = false;

		// Selection charges once per selected tile, Full covers every grid tile for a single
		// charge, and Radius charges once per origin below. Any other mode leaves tiles null and
		// pays a single charge.
		if (controlInfo.SelectionMode == CropControlSelectionMode.Selection)
		{
			tiles = Tiles;
			chargePerTile = true;
		}
		else if (controlInfo.SelectionMode == CropControlSelectionMode.Full)
		{
			tiles = Crop.AllTiles;
		}
		else if (controlInfo.SelectionMode == CropControlSelectionMode.Radius)
		{
			tiles = Tiles;
		}

		if (controlInfo.SelectionMode == CropControlSelectionMode.Radius)
		{
			var prefab = controlInfo.RadiusObjectPrefab;
			foreach (var origin in RadiusOrigins)
			{
				ApplyCost();
				var tile = Crop.GridTiles[origin.x, origin.y];
				tile.TileControlObject = GameObjectPool.Instance.Get(prefab);
				tile.TileControlObject.transform.SetParent(Crop.Sim.transform);
				// The marker is shifted half a tile back on x and z from the tile's world
				// position.
				tile.TileControlObject.transform.position = tile.WorldPosition - new Vector3(0.5f, 0, 0.5f);
				TileObjects.Add(tile.TileControlObject);
				if (animate)
					yield return new WaitForSeconds(0.2f);
			}
		}
		else if (!chargePerTile)
			ApplyCost();

		if (tiles != null)
		{
			var particleColor = controlInfo.GetCategory().Color;
			foreach (var tile in tiles)
			{
				if (chargePerTile)
					ApplyCost();

				if (controlInfo.PerTileActions != null)
					foreach (var action in controlInfo.PerTileActions)
						switch (action)
						{
							case CropTileActionType.FullWipe:
								Crop.RemoveTile(tile);
								break;
						}

				if (!controlInfo.DisableParticles)
				{
					// A configured effect is emitted raised by the offset; otherwise the default
					// spray effect plays at the tile position.
					if (!string.IsNullOrEmpty(controlInfo.ParticleEffect))
					{
						ParticleManager.Instance.Emit(controlInfo.ParticleEffect, tile.WorldPosition + Vector3.up * controlInfo.ParticleEffectOffset, controlInfo.ParticleEffectCount, controlInfo.ParticleEffectColor);
					}
					else
						ParticleManager.Instance.Emit("CropSpray", tile.WorldPosition, controlInfo.ParticleEffectCount, controlInfo.ParticleEffectColor);
				}

				if (animate)
					yield return new WaitForSeconds(0.025f);
				// Only controls with a lifetime are attached to tiles, and a tile never gets the
				// same instance twice; zero-turn controls act once and leave nothing attached.
				if (controlInfo.NumTurns > 0 && !tile.HasControl(this))
					tile.AddControl(this);
			}
		}

		// Crop-wide actions run for every mode except Selection, and they act on the state
		// machine's current crop rather than on the Crop field.
		if (controlInfo.SelectionMode != CropControlSelectionMode.Selection)
		{
			if (controlInfo.CropActions != null)
				foreach (var action in controlInfo.CropActions)
					switch (action)
					{
						case CropActionType.RemoveSurvivalMethod_Seed:
							GameStateMachine.Instance.CurrentCrop.RemoveActiveSurvivalMethod(SurvivalMethods.Seed);
							break;
					}

		}

	}
}
