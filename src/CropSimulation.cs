/*
 * Runs a turn-based growing season for one crop grid and handles the player's actions on it. Setup
 * binds a CropGrid and region, seeds the crop history and picks the crop type. EndStageWorker then
 * records a snapshot, adds this stage's issues, grows tiles, activates issues, applies damage,
 * spread and new infections, adjusts predators and environment, and advances the stage. Tile
 * selection, paid monitoring, applying advice, weather and crop rotation all act on the same grid.
 * The selectedTiles list mirrors each tile's IsSelected flag, and each issue's tile lists are
 * rebuilt from tile state by UpdateIssueTiles. Setup must run before anything that reads crop or
 * region, since both are unset until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class CropSimulation : MonoBehaviour
{
    /// <summary>
    /// Marked serializable so Unity can show and keep the event's listeners in the inspector; the
    /// event carries the clicked grid position.
    /// </summary>
    [System.Serializable]
    public class TileClickedEvent : UnityEvent<Vector2i> { }

    public SimulationSettings Settings;
    public CameraController CameraController;

    public TileClickedEvent TileClicked = new TileClickedEvent();

    /// <summary>
    /// The grid being simulated; it stays null until Setup assigns it, and nearly every method
    /// dereferences it.
    /// </summary>
    private CropGrid crop;

    [SerializeField]
    private CropRendererCombined cropRenderer;
    [SerializeField]
    private SelectedTilesRenderer selectedTilesRenderer;
    [SerializeField]
    private SelectedTilesRenderer issueTilesRenderer;
    [SerializeField]
    private SelectedTilesRenderer highlightedTilesRenderer;

    /// <summary>
    /// Mirrors the tiles whose IsSelected flag is true and feeds the selection renderer; SelectTile
    /// keeps it in step and FullRefreshSelectedTiles rebuilds it from the flags.
    /// </summary>
    private List<CropTile> selectedTiles = new List<CropTile>();
    /// <summary>
    /// Written only by OnTileClicked.
    /// </summary>
    private Vector2i lastSelectedTile;

    private RegionInfo region;

    /// <summary>
    /// RecordStageData appends one snapshot to this at the start of every EndStageWorker run.
    /// </summary>
    public LevelDataRecord RecordData = new LevelDataRecord(6);

    public Color SelectedTilesColor = Color.white;

    /// <summary>
    /// When set, EndStageWorker swaps the crop type for this one at planting (stage 0), just before
    /// PlantCropType.
    /// </summary>
    public CropTileInfo CropTypeOverride;

    /// <summary>
    /// When set, SpawnRandomIssue adds this issue every time instead of asking the region for a
    /// random one.
    /// </summary>
    public IssueInfo CropIssueOverride;

    /// <summary>
    /// Static, so it is shared by every instance; the first Setup loads it from Resources and
    /// SpawnPreplantingTiles reads it for debris tiles.
    /// </summary>
    public static CropTileInfo DebrisTileInfo;

    public RegionInfo Region { get { return region; } }
    public int GrowthStage { get { return crop.GrowthStage; } }
    public Vector2i LastSelectedTile { get { return lastSelectedTile; } }
    public CropGrid Crop { get { return crop; } }

    /// <summary>
    /// Binds the grid and region, points the crop renderer at the grid, and clears old highlights.
    /// It then builds the starting crop history, begins the cycle, and picks the crop type. The
    /// farm's override wins; otherwise the type comes from the first history entry.
    /// </summary>
    public void Setup(CropGrid crop, RegionInfo region)
    {
        if (DebrisTileInfo == null)
        {
            DebrisTileInfo = Resources.Load<CropTileInfo>("CropTileInfos/Debris");
        }

        this.crop = crop;
        this.region = region;

        cropRenderer.SetCrop(crop);
        highlightedTilesRenderer.ClearTiles();

        // History has to exist before the else branch below reads CropHistory[0].
        crop.GenerateInitialCropHistory();
        crop.BeginCycle();

        if (crop.FarmInfo.Farm.CropTypeOverride != null)
        {
            crop.CropTypeInfo = crop.FarmInfo.Farm.CropTypeOverride;
        }
        else
        {
            crop.CropTypeInfo = crop.CropHistory[0].CropType;
        }
    }

    /// <summary>
    /// Flips the tile's current selection, plays the select or deselect sound if one is assigned,
    /// and leaves the rest to SelectTile.
    /// </summary>
    public void ToggleTileSelected(Vector2i pos)
    {
        bool isSelecting = !crop.GridTiles[pos.x, pos.y].IsSelected;

        if (isSelecting)
        {
            if (GameSoundsData.Instance.SpotSelect_OnSelect != null)
            {
                GameSoundsData.Instance.SpotSelect_OnSelect.Play();
            }
        }
        else
        {
            if (GameSoundsData.Instance.SpotSelect_OnDeselect != null)
            {
                GameSoundsData.Instance.SpotSelect_OnDeselect.Play();
            }
        }

        SelectTile(pos, isSelecting);
    }

    public void SelectTile(Vector2i pos, bool selected)
    {
        CropTile tile = crop.GridTiles[pos.x, pos.y];

        // The flag is compared before it is written, so selecting an already selected tile adds no
        // duplicate to selectedTiles, and deselecting an unselected one removes nothing.
        bool selectionChanged = tile.IsSelected != selected;
        tile.IsSelected = selected;

        if (selectionChanged)
        {
            if (selected)
            {
                selectedTiles.Add(tile);
            }
            else
            {
                selectedTiles.Remove(tile);
            }
        }

        // The redraw and the dirty flag run even when the selection did not change.
        RefreshSelectedTiles();
        crop.bIsDirty = true;
    }

    /// <summary>
    /// Stage 0 acts as a reset. It scatters debris and stray sprouts using the previous crop's
    /// type, then dirties every tile. Every stage, including 0, ends with BeginNewStage.
    /// </summary>
    private void SetStage(int stage)
    {
        crop.GrowthStage = stage;

        if (stage == 0)
        {
            SpawnPreplantingTiles(crop, crop.PrevCropHistory.CropType);
            crop.DirtyAll();
        }
        crop.BeginNewStage();
    }

    private void SpawnRandomIssue()
    {
        IssueInfo issue = null;

        if (CropIssueOverride != null)
        {
            issue = CropIssueOverride;
        }
        else
        {
            // The region gets the crop type, the stage and the issues already present, so it can
            // skip issues that cannot appear now or already exist.
            issue = region.PickRandomIssue(crop.CropTypeInfo, crop.GrowthStage, crop.GetCropIssueInfos());
        }

        // No issue left to pick (all present or none can spawn at this stage) adds none.
        if (issue != null)
        {
            crop.AddIssue(new CropIssueInstance(crop, issue));
        }
    }

    /// <summary>
    /// For each activated issue, works out how many new infections to place and then places them.
    /// The first pass uses StartingIncidences, scaled up when bonus instances are flagged; later
    /// passes use GetNewIncidences. Insect issues are cut by predator effectiveness. An issue with
    /// a parent only infects tiles its parent already infects; any other issue lands on random grid
    /// tiles.
    /// </summary>
    public static void InfectRandomTiles(CropGrid crop)
    {
        for (int i = 0; i < crop.CropIssues.Count; i++)
        {
            CropIssueInstance issue = crop.CropIssues[i];
            if (!issue.HasActivated)
            {
                continue;
            }

            int spawnAmount = 0;

            if (!issue.HasSpawnedStartingInstances)
            {
                spawnAmount = issue.Info.StartingIncidences;
                // The flag is set here, so the starting amount is used once per issue; every later
                // call takes the else branch.
                issue.HasSpawnedStartingInstances = true;

                if (issue.SpawnBonusStartingInstances)
                {
                    // The cast drops the fraction: 3 starting incidences with a multiplier of 1.5
                    // gives 4.5, which becomes 4.
                    spawnAmount = (int)(spawnAmount * issue.Info.BonusStartingInstancesMult);
                }
            }
            else
            {
                spawnAmount = issue.GetNewIncidences(crop.GrowthStage);
            }

            if (issue.Info.IsInsectProblem())
            {
                // Effectiveness is clamped to 0..1 first. For example, 10 incidences at 0.3
                // effectiveness gives 10 * 0.7 = 7. At 1 or more nothing spawns, and below 0 the
                // full amount spawns.
                spawnAmount = (int)(spawnAmount * Mathf.Clamp01(1 - crop.PreditorEffectiveness));
            }

            if (issue.ParentIssue != null)
            {
                // Candidates are the parent's infected tiles that do not yet carry this issue.
                List<CropTile> spots = new List<CropTile>();

                for (int k = 0; k < issue.ParentIssue.InfectedTiles.Count; k++)
                {
                    if (!issue.ParentIssue.InfectedTiles[k].HasIssue(issue))
                    {
                        spots.Add(issue.ParentIssue.InfectedTiles[k]);
                    }
                }

                // Capped at the candidate count so no tile is picked twice: 3 candidates and 5
                // wanted gives 3.
                spawnAmount = Mathf.Min(spots.Count, spawnAmount);

                for (int k = 0; k < spawnAmount; k++)
                {
                    int index = UnityEngine.Random.Range(0, spots.Count);
                    CropTile spot = spots[index];
                    // Removing the picked spot keeps the remaining picks distinct.
                    spots.RemoveAt(index);
                    spot.TryAddIssue(issue);
                }
            }
            else
            {
                for (int k = 0; k < spawnAmount; k++)
                {
                    // Random picks may repeat or hit tiles that already carry the issue, and
                    // TryAddIssue's result is not checked. The real number of new infections can
                    // therefore be below spawnAmount.
                    Vector2i s = crop.SelectRandomTile();
                    CropTile tile = crop.GridTiles[s.x, s.y];
                    tile.TryAddIssue(issue);
                }
            }

            // Refreshed after each issue, inside the loop, so a later issue that reads this one's
            // InfectedTiles as its parent sees the infections just added.
            crop.Sim.UpdateIssueTiles();
        }
    }

    public static void SpawnPreplantingTiles(CropGrid crop, CropTileInfo cropType)
    {
        // The int overload of Random.Range excludes the maximum: a min of 2 and a max of 5 spawns
        // 2, 3 or 4. Equal bounds spawn exactly the minimum.
        int debrisToSpawn = UnityEngine.Random.Range(cropType.MinDebrisToSpawn, cropType.MaxDebrisToSpawn);

        for (int i = 0; i < debrisToSpawn; i++)
        {
            // Tiles are picked at random and may repeat. A repeat overwrites the earlier SetTile,
            // and sprouts placed later can replace debris.
            Vector2i tile = crop.SelectRandomTile();
            crop.SetTile(tile, DebrisTileInfo, CropTileType.Debris);
        }

        int sproutsToSpawn = UnityEngine.Random.Range(cropType.MinSproutsToSpawn, cropType.MaxSproutsToSpawn);

        for (int i = 0; i < sproutsToSpawn; i++)
        {
            Vector2i tile = crop.SelectRandomTile();
            crop.SetTile(tile, cropType, CropTileType.RougeSprout);
        }
    }

    public void EndStage()
    {
        // Starts the worker as a coroutine on this component and returns at once, so callers
        // cannot wait on the stage end through this method.
        StartCoroutine(EndStageWorker());
    }

    /// <summary>
    /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
    /// added or reset from the inspector.
    /// </summary>
    public void Reset()
    {
        SetStage(0);
    }

    public IEnumerator EndStageWorker()
    {
        // Deselecting every issue empties the red issue highlight when UpdateIssueTiles redraws it
        // at the end of this worker.
        foreach (var issue in crop.CropIssues)
        {
            issue.IsSelected = false;
        }

        // The snapshot is taken first, so it holds the state of the stage being ended, before any
        // of the changes below.
        RecordStageData();

        if (crop.GrowthStage == 0)
        {
            //Initialize
            if (CropTypeOverride != null)
            {
                crop.CropTypeInfo = CropTypeOverride;
            }

            // Planting happens after the override above, so the overriding type is the one that
            // gets planted.
            crop.PlantCropType(crop.CropTypeInfo);

            if (crop.FarmInfo.Farm.IssueOverrides.Length > 0)
            {
                // With farm overrides, only the first entry for stage 0 is used, and none of the
                // survival or random logic runs.
                FarmInfoConfig.IssueSpawnData data = crop.FarmInfo.Farm.IssueOverrides.FirstOrDefault(d => d.Stage == 0);

                if (data != null)
                {
                    CropIssueInstance instance = new CropIssueInstance(crop, data.Issue);
                    crop.AddIssue(instance);
                }
                else
                {
                    Debug.LogError("If overriding issues, you should have a stage 0 issue");
                }
            }
            else
            {
                // Each carried-over survival issue is added if the crop type can get it, it is not
                // already present and the region cap still has room; the count is rechecked each
                // pass, so earlier additions count. Only if none were added does a random issue
                // spawn instead.
                bool spawnedSurvivalIssue = false;
                foreach (var survival in crop.SurvivalIssues)
                {
                    if (crop.CropTypeInfo.PossibleIssues.Contains(survival.Info) && (!crop.HasIssue(survival.Info) && crop.CropIssues.Count < region.MaxIssues))
                    {
                        CropIssueInstance instance = new CropIssueInstance(crop, survival.Info);
                        instance.SpawnBonusStartingInstances = true;
                        crop.AddIssue(instance);
                        spawnedSurvivalIssue = true;
                    }
                }

                if (!spawnedSurvivalIssue)
                {
                    SpawnRandomIssue();
                }
            }
        }
        else if (crop.GrowthStage < 6)
        {
            if (crop.FarmInfo.Farm.IssueOverrides.Length > 0)
            {
                // Stages 1 to 5 add at most one issue each. It comes from the farm override for
                // that stage when overrides exist, otherwise from a random pick while under the
                // region's cap. From stage 6 on, no issues are added.
                FarmInfoConfig.IssueSpawnData data = crop.FarmInfo.Farm.IssueOverrides.FirstOrDefault(d => d.Stage == crop.GrowthStage);

                if (data != null)
                {
                    CropIssueInstance instance = new CropIssueInstance(crop, data.Issue);
                    crop.AddIssue(instance);
                }
            }
            else
            {
                if (crop.CropIssues.Count < region.MaxIssues)
                {
                    SpawnRandomIssue();
                }
            }
        }

        for (int i = 0; i < crop.SurvivalIssues.Count; i++)
        {
            // Survival issues whose NextTurn returns false are dropped; stepping i back keeps the
            // next entry, which has shifted into this slot, from being skipped.
            if (!crop.SurvivalIssues[i].NextTurn())
            {
                crop.SurvivalIssues.RemoveAt(i);
                i--;
            }
        }

        // The growth iterator is stepped by hand. Whatever it yields, including its
        // WaitForSeconds, is discarded, and this coroutine waits one frame per step instead, so
        // growth advances one column per frame.
        IEnumerator it = TickGrowthOnTiles();

        while (it.MoveNext())
        {
            yield return null;
        }

        // Activation comes after growth and before infection, so an issue that activates this turn
        // already spreads and infects in this same turn.
        for (int i = 0; i < crop.CropIssues.Count; i++)
        {
            crop.TryActivateIssue(crop.CropIssues[i]);
        }

        // Damage and spread act on the existing infections first; tiles that InfectRandomTiles
        // infects afterwards take no damage and do not spread until the next stage.
        TakeDamageFromIssues(crop);
        TickSpreadOnTiles(crop);
        InfectRandomTiles(crop);

        crop.HasInsectProblem = false;

        // This flag only sees discovered insect tiles, because issue Tiles holds just those.
        // CheckForInsectProblem below scans every tile issue, so predators also respond to
        // infestations the player has not found.
        for (int i = 0; i < crop.CropIssues.Count; i++)
        {
            CropIssueInstance issue = crop.CropIssues[i];
            if (issue.Info.IsInsectProblem() && issue.Tiles.Count > 0)
            {
                crop.HasInsectProblem = true;
                break;
            }
        }

        if (CheckForInsectProblem())
        {
            // Predators grow by the region's rate, halved after a red list, and stop at the
            // maximum: rate 10 with a red list adds 5, and 97 + 5 against a maximum of 100 gives
            // 100.
            float preditorsToAdd = region.PreditorsIncreaseRate;

            if (crop.HadRedList)
            {
                preditorsToAdd *= 0.5f;
            }

            crop.PestPreditors = Mathf.Min(crop.MaxPestPreditors, crop.PestPreditors + preditorsToAdd);
        }
        else
        {
            // Without insects, predators fall by the region's rate. After a red list they stop at
            // 0. Otherwise they stop at the region's starting share of the maximum, for example
            // 0.2 * 100 = 20.
            crop.PestPreditors -= region.PreditorsDecreaseRate;

            if (crop.HadRedList)
            {
                if(crop.PestPreditors < 0)
                {
                    crop.PestPreditors = 0;
                }
            }
            else if (crop.PestPreditors < region.InitialPreditorsPercent * crop.MaxPestPreditors)
            {
                crop.PestPreditors = region.InitialPreditorsPercent * crop.MaxPestPreditors;
            }
        }

        // Environment recovers a fixed amount each stage, capped at MaxEnvironment.
        crop.Environment = Mathf.Min(crop.MaxEnvironment, crop.Environment + Settings.EnvironmentToAddEachStage);

        crop.EndStage();

        // Once stage 6 is reached the stage stops advancing, so SetStage and BeginNewStage are not
        // called again.
        if (crop.GrowthStage < 6)
        {
            SetStage(crop.GrowthStage + 1);
        }

        // After the stage advances, controls age and expired ones are removed, spreading controls
        // grow, issue tile lists are rebuilt and redrawn, and the yield is recalculated.
        UpdateControls();
        SpreadControls();
        UpdateIssues();
        UpdateIssueTiles();
        crop.UpdateYield();
        crop.AdviceApplied = false;

        crop.IsHarvested = false;
    }

    public IEnumerator ApplyAdvice()
    {
        // The flag is set and the turn check runs before any control is applied, so that check
        // already sees advice as applied.
        crop.AdviceApplied = true;
        WorldsManager.Instance.CheckTurnComplete();

        // Only controls that are not yet applied or that need a refill are chosen. They are
        // applied one at a time in ascending ActivatePriority, with 1.5 seconds between them;
        // List.Sort is not stable, so equal priorities may come out in any order.
        List<ControlInstance> controlsToApply = new List<ControlInstance>();

        for (int i = 0; i < crop.Controls.Count; i++)
        {
            ControlInstance control = crop.Controls[i];
            if (!control.IsApplied || control.NeedsRefill)
            {
                controlsToApply.Add(control);
            }
        }

        controlsToApply.Sort((x, y) => x.Info.ActivatePriority.CompareTo(y.Info.ActivatePriority));

        foreach (var control in controlsToApply)
        {
            UnlockAchievementsForControlCategory(control.Info.GetCategory());
            
            yield return control.ApplyControl(true);
            yield return new WaitForSeconds(1.5f);
        }

        crop.UpdateTurnCost();
        crop.AddNotification(new Notification_AppliedAdvice());

        // The extra pause is skipped when there was nothing to apply.
        if (controlsToApply.Count > 0)
        {
            yield return new WaitForSeconds(Settings.DelayAfterApplyAdvice);
        }
    }

    private void UnlockAchievementsForControlCategory(ControlCategoryInfoItem category)
    {
        // Categories without an achievement are skipped, and nothing unlocks while the tutorial is
        // active.
        if (category.Achievement != null && !GameStateMachine.Instance.Tutorial.IsActive)
        {
            category.Achievement.Unlock();
        }
    }

    /// <summary>
    /// For each control, its apply sound is played and its weather modifiers are checked against
    /// the active weather. In wind, a control may deal bonus environment damage. In rain, it may
    /// wash off or else lose effectiveness. Each kind of event notice is posted at most once per
    /// call, tracked by the flags below. Every matching modifier costs one second, and if none
    /// matched the coroutine waits two seconds instead.
    /// </summary>
    public IEnumerator ApplyWeatherEffects()
    {
        WeatherData weather = GameStateMachine.Instance.CurrentCrop.ActiveWeather;

        bool didWait = false;

        bool windImpactedEnvironment = false;
        bool rainReducedEffectiveness = false;
        bool rainWashedControls = false;
        bool issueSeverityIncrease = false;

        for (int i = 0; i < crop.Controls.Count; i++)
        {
            ControlInstance control = crop.Controls[i];

            if (control.Info.ApplySound != null)
            {
                control.Info.ApplySound.Play();
            }

            for (int j = 0; j < control.Info.WeatherStates.Length; j++)
            {
                ControlWeatherModifier weatherState = control.Info.WeatherStates[j];
                if (weatherState.Check(weather))
                {
                    if (weatherState.Type == WeatherType.Wind)
                    {
                        crop.AddNotification(new Notification_WindOnControl(control.Info));
                        // Random.value is compared against the control's chance, so a chance of
                        // 0.3 triggers on about 30% of windy checks.
                        if (Random.value < control.Info.ChanceToImpactWhenWindy)
                        {
                            control.ApplyBonusEnvironmentDamage(0.5f);

                            if (!windImpactedEnvironment)
                            {
                                WorldsManager.Instance.CurrentCrop.AddEventNotification(new NotificationEvent_Generic("NOTIFICATION_EVENT_ENV_IMPACT_WIND", true));
                                windImpactedEnvironment = true;
                            }
                        }
                    }

                    if (weatherState.Moisture == WeatherMoisture.Wet)
                    {
                        crop.AddNotification(new Notification_RainOnControl(control.Info));
                        if (Random.value < control.Info.ChanceToWashOffWhenWet)
                        {
                            crop.RemoveControl(control);

                            if (!rainWashedControls)
                            {
                                WorldsManager.Instance.CurrentCrop.AddEventNotification(new NotificationEvent_Generic("NOTIFICATION_EVENT_WASH_OFF_RAIN", true));
                                rainWashedControls = true;
                            }
                        }
                        else
                        {
                            if (!rainReducedEffectiveness)
                            {
                                WorldsManager.Instance.CurrentCrop.AddEventNotification(new NotificationEvent_Generic("NOTIFICATION_EVENT_REDUCE_EFF_RAIN", true));
                                rainReducedEffectiveness = true;
                            }
                        }
                    }

                    didWait = true;
                    yield return new WaitForSeconds(1);
                }
            }

            // A control washed off has left the list, so the next one now sits at i.
            if (!crop.Controls.Contains(control))
            {
                i--;
            }
        }

        // Only discovered issues count. The scan stops at the first issue that gets bonus spread
        // or bonus damage from the weather, so a single severity notice covers them all.
        for (int i = 0; i < crop.CropIssues.Count; i++)
        {
            CropIssueInstance issue = crop.CropIssues[i];
            if (!issue.IsDiscovered)
            {
                continue;
            }

            int additionalSpread = issue.Info.GetWeatherBonusSpread(crop.ActiveWeather);

            if (additionalSpread > 0)
            {
                issueSeverityIncrease = true;
                break;
            }

            float bonusDamage = issue.Info.GetWeatherBonusDamage(crop.ActiveWeather);

            if (bonusDamage > 0)
            {
                issueSeverityIncrease = true;
                break;
            }
        }

        if (issueSeverityIncrease)
        {
            WorldsManager.Instance.CurrentCrop.AddEventNotification(new NotificationEvent_Generic("NOTIFICATION_EVENT_ISSUES_INCREASE_SEVERITY", true));
        }

        if (!didWait)
        {
            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Returns true as soon as any tile carries any insect issue, whether or not it has been
    /// discovered.
    /// </summary>
    bool CheckForInsectProblem()
    {
        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                CropTile tile = crop.GridTiles[x, y];
                for (int i = 0; i < tile.Issues.Count; i++)
                {
                    if (tile.Issues[i].Issue.Info.IsInsectProblem())
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void RecordStageData()
    {
        // Each array is indexed [x, y] at the grid's size; a tile with no TileInfo is recorded
        // with id 0.
        StageDataRecord record = new StageDataRecord();
        record.TileHealth = new float[crop.Width, crop.Height];
        record.TileTypes = new int[crop.Width, crop.Height];
        record.TileVisible = new bool[crop.Width, crop.Height];

        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                var tileInfo = crop.GridTiles[x, y].TileInfo;
                record.TileTypes[x, y] = tileInfo != null ? tileInfo.Id : 0;
                record.TileHealth[x, y] = crop.GridTiles[x, y].Severity;
                record.TileVisible[x, y] = crop.GridTiles[x, y].IsMonitored;
            }
        }

        // Because EndStageWorker records before advancing, Stage is the stage that is ending.
        record.Stage = crop.GrowthStage;
        record.Yield = crop.Yield;
        record.Money = crop.Money;
        record.Environment = crop.Environment;

        RecordData.Stages.Add(record);
    }

    IEnumerator TickGrowthOnTiles()
    {
        // Nothing happens once the crop is Grown, so monitoring flags are kept from then on.
        if (crop.GrowthStage >= (int)CropFarm.Stages.Grown)
        {
            yield break;
        }

        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                // Monitoring is cleared on every tile, removed ones included, so the player has to
                // monitor again each stage; removed tiles keep their old growth stage.
                crop.GridTiles[x, y].IsMonitored = false;
                if (crop.GridTiles[x, y].IsRemoved)
                {
                    continue;
                }
                crop.GridTiles[x, y].GrowthStage = crop.GrowthStage;
            }

            // Waits once per column, not once per tile.
            yield return new WaitForSeconds(Settings.Growth_DelayBetweenTiles);
        }
    }

    /// <summary>
    /// Same work as TickGrowthOnTiles but done in a single call, for callers outside a coroutine.
    /// </summary>
    public static void TickGrowthOnTilesImmediate(CropGrid crop)
    {
        if (crop.GrowthStage >= (int)CropFarm.Stages.Grown)
        {
            return;
        }

        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                crop.GridTiles[x, y].IsMonitored = false;
                if (crop.GridTiles[x, y].IsRemoved)
                {
                    continue;
                }
                crop.GridTiles[x, y].GrowthStage = crop.GrowthStage;
            }
        }
    }

    /// <summary>
    /// Each tile that is not removed takes one damage tick per stage; nothing happens once the crop
    /// is Grown.
    /// </summary>
    public static void TakeDamageFromIssues(CropGrid crop)
    {
        if (crop.GrowthStage >= (int)CropFarm.Stages.Grown)
        {
            return;
        }

        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                if (crop.GridTiles[x, y].IsRemoved)
                {
                    continue;
                }
                crop.GridTiles[x, y].TickDamage();
            }
        }
    }

    /// <summary>
    /// Spreads each issue for as many steps as GetSpreadDistance gives for the current stage. Each
    /// step takes a snapshot of the tiles that already carry the issue, so tiles first reached
    /// during a step do not spread until the following step.
    /// </summary>
    public static void TickSpreadOnTiles(CropGrid crop)
    {
        if (crop.GrowthStage >= (int)CropFarm.Stages.Grown)
        {
            return;
        }

        List<CropTile> tiles = new List<CropTile>();

        for (int i = 0; i < crop.CropIssues.Count; i++)
        {
            CropIssueInstance issue = crop.CropIssues[i];

            int spreadDist = issue.Info.GetSpreadDistance(crop.GrowthStage);

            for (int n = 0; n < spreadDist; n++)
            {
                // Collecting before spreading keeps a single step from chaining across the grid
                // through tiles infected moments earlier.
                tiles.Clear();

                for (int x = 0; x < crop.Width; x++)
                {
                    for (int y = 0; y < crop.Height; y++)
                    {
                        if (crop.GridTiles[x, y].IsRemoved)
                        {
                            continue;
                        }

                        if (crop.GridTiles[x, y].HasIssue(issue))
                        {
                            tiles.Add(crop.GridTiles[x, y]);
                        }
                    }
                }

                for (int j = 0; j < tiles.Count; j++)
                {
                    CropTile tile = tiles[j];
                    tile.TickSpread(issue);
                }
            }

            crop.Sim.UpdateIssueTiles();
        }
    }

    void UpdateIssues()
    {
    }

    /// <summary>
    /// Advances every control by a turn. Expired ones are destroyed and removed from both Controls
    /// and SelectedControls, with the index stepped back so the next entry is not skipped.
    /// Highlights are redrawn only when something expired.
    /// </summary>
    void UpdateControls()
    {
        bool needsHighlightRefresh = false;

        for (int i = 0; i < crop.Controls.Count; i++)
        {
            ControlInstance instance = crop.Controls[i];
            instance.NextTurn();
            if (instance.HasExpired)
            {
                instance.OnDestroy();
                crop.Controls.RemoveAt(i);

                if (crop.SelectedControls.Contains(instance))
                {
                    crop.SelectedControls.Remove(instance);
                }

                i--;
                needsHighlightRefresh = true;
            }
        }

        if (needsHighlightRefresh)
        {
            RefreshHighlightedTiles();
        }

        crop.Controls.Invalidate();
    }

    /// <summary>
    /// Controls that can spread grow outward across the four direct neighbours, one ring per step,
    /// SpreadDistance times. The tile list is copied each step, so tiles added during a step spread
    /// only on the next one: a single tile with distance 1 becomes a plus shape of up to 5 tiles.
    /// </summary>
    void SpreadControls()
    {
        List<CropTile> tiles = new List<CropTile>();

        for (int i = 0; i < crop.Controls.Count; i++)
        {
            ControlInstance instance = crop.Controls[i];
            if (instance.Info.CanSpread)
            {
                for (int n = 0; n < instance.Info.SpreadDistance; n++)
                {
                    tiles.Clear();

                    for (int j = 0; j < instance.Tiles.Count; j++)
                    {
                        tiles.Add(instance.Tiles[j]);
                    }

                    for (int k = 0; k < tiles.Count; k++)
                    {
                        var position = tiles[k].Position;

                        for (int j = 0; j < Vector2i.Dirs4.Length; j++)
                        {
                            Vector2i adjacentPos = position + Vector2i.Dirs4[j];

                            if (crop.IsInGrid(adjacentPos))
                            {
                                CropTile adjacentTile = crop.GridTiles[adjacentPos.x, adjacentPos.y];

                                // The HasControl check stops a tile from being added twice to the
                                // same control.
                                if (!adjacentTile.HasControl(instance))
                                {
                                    adjacentTile.AddControl(instance);
                                    instance.Tiles.Add(adjacentTile);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gathers unmonitored tiles within the monitor radius and sorts them nearest first. Each one
    /// is charged MonitorCostPerTile; when money runs out, a notice is posted and the loop stops.
    /// Does nothing once the crop is Grown.
    /// </summary>
    public IEnumerator ExploreArea(Vector2i pos)
    {
        List<KeyValuePair<float, CropTile>> tiles = new List<KeyValuePair<float, CropTile>>();

        if (Crop.GrowthStage == (int)CropFarm.Stages.Grown)
        {
            yield break;
        }

        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                CropTile tile = crop.GridTiles[x, y];

                if (tile.IsMonitored)
                {
                    continue;
                }

                Vector2i offset = new Vector2i(x, y) - pos;
                // Straight-line distance with a strict bound: a radius of 2 takes offset (1,1) at
                // about 1.41 but not (2,0).
                float dist = Mathf.Sqrt(offset.x * offset.x + offset.y * offset.y);

                if (dist < Settings.Monitor_SpotMonitorRadius)
                {
                    tiles.Add(new KeyValuePair<float, CropTile>(dist, tile));
                }
            }
        }

        if (tiles.Count > 0)
        {
            if (GameSoundsData.Instance.Monitor != null)
            {
                // The sound only plays if at least one tile can be paid for.
                if (crop.Money >= crop.CropTypeInfo.MonitorCostPerTile)
                {
                    GameSoundsData.Instance.Monitor.Play();
                }
            }

            tiles.Sort(delegate(KeyValuePair<float, CropTile> left, KeyValuePair<float, CropTile> right) 
            { 
                if (left.Key == right.Key)
                {
                    return 0;
                }
                else if (left.Key < right.Key)
                {
                    return -1;
                }

                return 1;
            });

            for (int k = 0; k < tiles.Count; k++)
            {
                var tile = tiles[k];
                // Checked again when its turn comes, so a tile already monitored by then is not
                // charged.
                if (tile.Value.IsMonitored)
                {
                    continue;
                }
                if (crop.Money < crop.CropTypeInfo.MonitorCostPerTile)
                {
                    crop.AddNotification(new Notification_NotEnoughMoney());
                    break;
                }

                crop.SpendMoney(crop.CropTypeInfo.MonitorCostPerTile);
                crop.AddNotification(new Notification_Monitor(1, crop.CropTypeInfo.MonitorCostPerTile));

                IEnumerator it = tiles[k].Value.Monitor();
                while (it.MoveNext())
                {
                    yield return null;
                }

                // Since k starts at 0, the first tile always pauses; with a value of 3, pauses
                // follow tiles 0, 3, 6 and so on. The setting must be nonzero, because % by zero
                // throws.
                if (k % Settings.Monitor_DelayEveryXTiles == 0)
                {
                    yield return new WaitForSeconds(Settings.Monitor_DelayBetweenTiles);
                }
            }

            crop.UpdateYield();
        }
    }

    /// <summary>
    /// Monitors every tile, already monitored ones included, at no cost; animate only controls
    /// whether the periodic pauses happen.
    /// </summary>
    public IEnumerator ExploreAll(bool animate = true)
    {
        int counter = 0;
        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                CropTile tile = crop.GridTiles[x, y];

                IEnumerator it = tile.Monitor();
                while (it.MoveNext())
                {
                    yield return null;
                }

                if (counter % Settings.Monitor_DelayEveryXTiles == 0)
                {
                    if (animate)
                    {
                        yield return new WaitForSeconds(Settings.Monitor_DelayBetweenTiles);
                    }
                }

                counter++;
            }
        }

        crop.UpdateYield();
    }

    public void OnTileClicked(Vector2i pos)
    {
        // Stored before the event fires, so listeners reading LastSelectedTile get this position.
        lastSelectedTile = pos;
        TileClicked.Invoke(pos);
    }

    public void SelectTiles(List<CropTile> tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            // Only the flags are set here; selectedTiles and the renderer stay stale until
            // FullRefreshSelectedTiles runs.
            tiles[i].IsSelected = true;
        }
    }

    public void ClearAllSelectedTiles()
    {
        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                // Going through SelectTile redraws the selection and marks the grid dirty once per
                // tile, Width * Height times.
                SelectTile(new Vector2i(x, y), false);
            }
        }
    }

    public void SelectAllTiles()
    {
        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                SelectTile(new Vector2i(x, y), true);
            }
        }
    }

    /// <summary>
    /// Builds a new list from the tile flags, so it also sees tiles flagged by SelectTiles; order
    /// is by x, then by y.
    /// </summary>
    public List<CropTile> GetSelectedTiles()
    {
        List<CropTile> selected = new List<CropTile>();

        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                CropTile tile = crop.GridTiles[x, y];

                if (!tile.IsSelected)
                {
                    continue;
                }

                selected.Add(tile);
            }
        }

        return selected;
    }

    public void ForceRebuildCrop()
    {
        cropRenderer.RebuildMesh();
    }

    public void RefreshHighlightedTiles()
    {
        // The Unity object test is false for a missing type, and 0.15 is used instead. The
        // selection layer sits 0.18 above the highlight layer.
        float y = crop.CropTypeInfo ? crop.CropTypeInfo.GetHeight(crop.GrowthStage) : 0.15f;

        if (highlightedTilesRenderer == null)
        {
            return;
        }

        highlightedTilesRenderer.transform.localPosition = Vector3.up * y;
        selectedTilesRenderer.transform.localPosition = Vector3.up * (y + 0.18f);

        var controlCategory = Resources.Load<ControlCategoryInfo>("ControlCategoryInfo");

        highlightedTilesRenderer.ClearTiles();
        foreach (var c in crop.SelectedControls)
        {            
            // Controls being edited are left out; each other selected control is drawn in its
            // category's colour.
            if (!c.IsEditing)
            {
                ControlCategoryInfoItem item = controlCategory.GetCategory(c.Info.Type);
                highlightedTilesRenderer.AddTiles(c.Tiles, item.Color, 0f);
            }
        }
    }

    public void FullRefreshSelectedTiles()
    {
        // Rebuilds the list from the flags, bringing it back in step after changes that bypassed
        // SelectTile.
        selectedTiles.Clear();

        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                if (crop.GridTiles[x, y].IsSelected)
                {
                    selectedTiles.Add(crop.GridTiles[x, y]);
                }
            }
        }

        RefreshSelectedTiles();
    }

    public void UpdateIssueTiles()
    {
        // Both lists are cleared, then refilled from the tiles. InfectedTiles gets every tile that
        // carries the issue, while Tiles gets only the tiles where it is discovered.
        foreach (var issue in crop.CropIssues)
        {
            issue.Tiles.Clear();
            issue.InfectedTiles.Clear();
        }

        for (int x = 0; x < crop.Width; x++)
        {
            for (int y = 0; y < crop.Height; y++)
            {
                for (int i = 0; i < crop.GridTiles[x, y].Issues.Count; i++)
                {
                    CropTileIssueInstance issue = crop.GridTiles[x, y].Issues[i];
                    issue.Issue.InfectedTiles.Add(crop.GridTiles[x, y]);
                    if (issue.Discovered)
                    {
                        issue.Issue.Tiles.Add(crop.GridTiles[x, y]);
                    }
                }
            }
        }

        RefreshSelectedIssueTiles();
    }

    public void RefreshSelectedIssueTiles()
    {
        issueTilesRenderer.ClearTiles();

        foreach (var issue in crop.CropIssues)
        {
            // Only selected issues are drawn, in red, and only on their discovered tiles.
            if (issue.IsSelected)
            {
                issueTilesRenderer.AddTiles(issue.Tiles, Color.red, 0f);
            }
        }
    }

    public void RefreshSelectedTiles()
    {
        selectedTilesRenderer.ClearTiles();
        selectedTilesRenderer.AddTiles(selectedTiles, SelectedTilesColor, 0f);
    }

    /// <summary>
    /// True when at least one available crop belongs to the family; it uses the same filter as
    /// RotateCrop.
    /// </summary>
    public bool CanRotateToFamily(CropFamilies family)
    {
        List<CropTileInfo> possible = new List<CropTileInfo>();

        foreach (var cropInfo in crop.AvailableCrops)
        {
            if (cropInfo.Family == family)
            {
                possible.Add(cropInfo);
            }
        }

        return possible.Count > 0;
    }

    public void RotateCrop(CropFamilies family)
    {
        List<CropTileInfo> possible = new List<CropTileInfo>();

        foreach (var cropInfo in crop.AvailableCrops)
        {
            if (cropInfo.Family == family)
            {
                possible.Add(cropInfo);
            }
        }

        // With no match, the error is logged and the crop type and rotation flag stay as they
        // were.
        if (possible.Count == 0)
        {
            Debug.LogError("Could not crop rotate, no crops with family: " + family + " in region");
            return;
        }

        // The int overload excludes the upper bound, so every index from 0 to Count - 1 is equally
        // likely.
        int index = UnityEngine.Random.Range(0, possible.Count);

        crop.CropTypeInfo = possible[index];

        crop.HasCropRotated = true;

        if (GameSoundsData.Instance.CropRotate != null)
        {
            GameSoundsData.Instance.CropRotate.Play();
        }
    }
}
