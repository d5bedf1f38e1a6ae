/*
 * Holds the play state of one farm field: a Width by Height array of tiles, plus money,
 * environment, natural-enemy level, yield, and the issues and controls active in the current crop
 * cycle, most of it exposed through data-bound properties. A cycle starts with BeginCycle, which
 * resets the field and opens a DBCropCycle record. Each growth stage is bracketed by BeginNewStage
 * and EndStage, and the harvest coroutine closes the cycle through EndCycle. Issues added through
 * AddIssue can chain random sub-issues, controls added through AddControl change the pending turn
 * cost, and survival issues carry over between cycles until their tiles are cleared. Harvest and
 * harvest reveal run as coroutines that walk the tiles column by column, then pay out money scaled
 * by real yield minus any harvest reduction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

/// <summary>
/// Derives from the data-binding Context so the Property-backed members below can be bound to
/// views. The tile array is built once in the constructor and reused for every cycle through Reset.
/// </summary>
public class CropGrid : Context
{
    
    /// <summary>
    /// BeginCycle appends each new DBCropCycle both here and to the level session's list, so both
    /// lists hold the same record objects.
    /// </summary>
    public List<DBCropCycle> RecordedCycles = new List<DBCropCycle>();
    
    // index in the farm list
    public int Index;
    
    /// <summary>
    /// Null until BeginCycle runs. Setting a non-null CropTypeInfo, AddIssue and EndStage all write
    /// into this record, so they need a cycle to have begun.
    /// </summary>
    public DBCropCycle CurrentCycleState;
    
    public WeatherData ActiveWeather;

    /// <summary>
    /// Set to true by SetRowDirty whenever any column is flagged, and it starts out true. Nothing
    /// in this class sets it back to false.
    /// </summary>
    public bool bIsDirty = true;

    public CropSimulation Sim;

    private FarmInfoContext farmInfoContext;

    private FarmerInfoContext farmerInfoContext;

    /// <summary>
    /// farmContext may be null, and then FarmerInfo stays null. region and sim are read directly
    /// for the money, environment and predator starting values, and every column starts out flagged
    /// dirty.
    /// </summary>
    public CropGrid(CropSimulation sim, RegionInfo region, FarmInfoContext farmContext, int width, int height)
    {
        farmInfoContext = farmContext;
        if (farmContext != null)
        {
            farmerInfoContext = new FarmerInfoContext(farmContext.Farm.Farmer);
        }

        Sim = sim;
        Width = width;
        Height = height;
        GridTiles = new CropTile[width, height];

        // Despite the name, this holds one flag per column: it is sized by Width, and TileUpdated
        // flags pos.x.
        dirtyRows = new bool[Width];
        for (int x = 0; x < Width; x++)
        {
            dirtyRows[x] = true;
            for (int y = 0; y < Height; y++)
            {
                this.GridTiles[x, y] = new CropTile(this, x, y);
            }
        }

        // Overwrites the field's initial 100. For example, a TargetMoney of 500 with a buffer
        // percent of 1.5 gives 750.
        maxMoney = region.TargetMoney * sim.Settings.MaxMoneyBufferPercent;
        Money = StartingMoney;
        // MaxEnvironment is 100 at this point, so an InitialEnvironmentPercent of 0.6 gives 60.
        // Going through the property also checks the full-environment achievement.
        Environment = this.MaxEnvironment * sim.Settings.InitialEnvironmentPercent;
        if (region != null)
        {
            // Going through the property also sets PreditorEffectiveness, so the effectiveness
            // value is consistent from construction onward.
            PestPreditors = MaxPestPreditors * region.InitialPreditorsPercent;
        }

        // Chooses the pool that PickRandomCrop and GenerateInitialCropHistory draw from: either
        // every crop unlocked in the game, or the region's own list.
        if (region.UnlockedCropsOnly)
        {
            availableCrops = GameManager.Instance.GetAllUnlockedCrops();
        }
        else
        {
            availableCrops = region.AvailableCropTypes.ToList();
        }
    }

    public CropTile[,] GridTiles { get; private set; }

    public int Width { get; private set; }

    public int Height { get; private set; }

    private bool[] dirtyRows;


    private Collection<CropIssueInstance> cropIssueHistory = new Collection<CropIssueInstance>();

    public const float StartingMoney = 100f;

    /// <summary>
    /// Created by BeginNewStage. AddControl, RemoveControl and EndStage use its Controls list, so a
    /// stage must have begun before any of them run.
    /// </summary>
    private PostHarvestGrowthStage currentStageData;

    private Collection<CropIssueInstance> cropIssues = new Collection<CropIssueInstance>();

    private Collection<ControlInstance> controls = new Collection<ControlInstance>();

    private Collection<ControlInstance> selectedControls = new Collection<ControlInstance>();

    public bool HasCropRotated;

    private Collection<CropHistoryItem> cropHistory = new Collection<CropHistoryItem>();

    private Collection<CropSurvivalIssue> survivalIssues = new Collection<CropSurvivalIssue>();

    private Collection<NotificationMessageContext> latestNotifications = new Collection<NotificationMessageContext>();

    /// <summary>
    /// Each Property below backs a public property of matching meaning. The public setters write
    /// through Value so that bound views are notified of the change.
    /// </summary>
    private readonly Property<CropTileInfo> cropTypeInfoProperty = new Property<CropTileInfo>();

    /// <summary>
    /// Starts at 50 until the constructor replaces it with the region's share of MaxPestPreditors.
    /// </summary>
    private readonly Property<float> pestPreditorsProperty = new Property<float>(50);

    private readonly Property<float> moneyProperty = new Property<float>();

    private readonly Property<float> turnCostProperty = new Property<float>();

    private readonly Property<float> environmentProperty = new Property<float>();

    private readonly Property<float> yieldProperty = new Property<float>();

    private readonly Property<float> preditorEffectivenessProperty = new Property<float>();

    private readonly Property<int> growthStageProperty = new Property<int>();

    private readonly Property<int> cropCycleProperty = new Property<int>();

    private readonly Property<string> growthStageNameProperty = new Property<string>();

    private readonly Property<bool> showTileHighlightsProperty = new Property<bool>();

    private readonly Property<bool> adviceAppliedProperty = new Property<bool>();

    private readonly Property<bool> isCompleteProperty = new Property<bool>();

    private readonly Property<bool> isHarvestedProperty = new Property<bool>();

    /// <summary>
    /// The intro flag starts true, unlike the other flags, and Reset leaves it unchanged.
    /// </summary>
    private readonly Property<bool> showIntroProperty = new Property<bool>(true);

    private readonly Property<bool> hasInsectProblemProperty = new Property<bool>();

    private readonly Property<bool> cropHistoryOpenProperty = new Property<bool>();

    private readonly Property<bool> hasHarvestRevealProperty = new Property<bool>();

    /// <summary>
    /// The fraction of sale money withheld at harvest. HarvestCropWorker caps it at 1 and forces it
    /// to 1 when HadRedList is set, and Reset returns it to 0.
    /// </summary>
    public float HarvestReductionAccum = 0f;

    /// <summary>
    /// When set, the harvest withholds the entire sale and skips the per-control reduction dialogs.
    /// </summary>
    public bool HadRedList;

    private float maxMoney = 100;

    private float maxPestPreditors = 100f;

    private float maxEnvironment = 100;

    /// <summary>
    /// Messages marked LogInGame wait here for PumpNotificationQueue. Other messages, and each
    /// pumped message that is not merged, are recorded in the notifications list below.
    /// </summary>
    private Queue<NotificationMessage> notificationQueue = new Queue<NotificationMessage>();

    private List<NotificationMessage> notifications = new List<NotificationMessage>();

    private Collection<NotificationMessageContext> eventNotifications = new Collection<NotificationMessageContext>();

    /// <summary>
    /// Gets one entry per BeginNewStage and is cleared by Reset. The harvest writes its final money
    /// percentage into the last entry.
    /// </summary>
    private Collection<PostHarvestGrowthStage> growthStagesData = new Collection<PostHarvestGrowthStage>();

    /// <summary>
    /// Log keeps this list to at most 100 lines by dropping the oldest.
    /// </summary>
    public List<string> LogLines = new List<string>();

    private List<CropTileInfo> availableCrops = new List<CropTileInfo>();

    /// <summary>
    /// A latch that lets GameManager.OnMonitoredSomeTiles fire only once per stage; EndStage and
    /// Reset clear it.
    /// </summary>
    private bool hasMonitoredSomeTiles;

    private int amountOfMonitoredTiles;

    public Collection<PostHarvestGrowthStage> GrowthStagesData => growthStagesData;

    /// <summary>
    /// Assigning a count reruns the threshold check in MonitoredTilesUpdated.
    /// </summary>
    public int TilesMonitored
    {
        get => amountOfMonitoredTiles;
        set
        {
            amountOfMonitoredTiles = value;
            MonitoredTilesUpdated();
        }
    }

    /// <summary>
    /// A non-null assignment also stores the crop id in CurrentCycleState, so that record must
    /// already exist.
    /// </summary>
    public CropTileInfo CropTypeInfo
    {
        get => this.cropTypeInfoProperty.Value;
        set
        {
            this.cropTypeInfoProperty.Value = value;
            if (value != null)
            {
                CurrentCycleState.PlantedCropId = value.Id;
            }
        }
    }

    public bool CropHistoryOpen
    {
        get => this.cropHistoryOpenProperty.Value;
        set => this.cropHistoryOpenProperty.Value = value;
    }

    public void OpenCropHistory()
    {
        CropHistoryOpen = true;
    }

    public void CloseCropHistory()
    {
        CropHistoryOpen = false;
    }

    public void SetCropHistoryOpen(bool open)
    {
        CropHistoryOpen = open;
    }

    public FarmInfoContext FarmInfo
    {
        get
        {
            return farmInfoContext;
        }
    }

    public FarmerInfoContext FarmerInfo
    {
        get
        {
            return farmerInfoContext;
        }
    }


    /// <summary>
    /// The display name is looked up from the stage number; stage 2 reads the key "GROWTH_STAGE_2".
    /// Without a Sim, only the number is stored.
    /// </summary>
    public int GrowthStage
    {
        get => this.growthStageProperty.Value;
        set
        {
            this.growthStageProperty.Value = value;
            if (Sim != null)
            {
                GrowthStageName = LocalizationManager.Get().GetString("GROWTH_STAGE_" + GrowthStage);
            }
        }
    }

    public int CropCycle
    {
        get => this.cropCycleProperty.Value;
        set => this.cropCycleProperty.Value = value;
    }

    /// <summary>
    /// Returns null when there are no issues instead of throwing.
    /// </summary>
    public CropIssueInstance FirstIssue
    {
        get
        {
            if (CropIssues.Count > 0)
            {
                return this.CropIssues[0];
            }
            else
            {
                return null;
            }
        }
    }

    public List<IssueInfo> GetCropIssueInfos()
    {
        return CropIssues.Select(item => item.Info).ToList();
    }

    public bool HasHarvestReveal
    {
        get => this.hasHarvestRevealProperty.Value;
        set => this.hasHarvestRevealProperty.Value = value;
    }

    public bool ShowIntro
    {
        get => this.showIntroProperty.Value;
        set => this.showIntroProperty.Value = value;
    }

    /// <summary>
    /// Reads as true whenever the crop is complete, whatever value was last stored. The stored
    /// value is kept and shows again once IsComplete is false.
    /// </summary>
    public bool AdviceApplied
    {
        get
        {
            if (IsComplete)
            {
                return true;
            }

            return this.adviceAppliedProperty.Value;
        }
        set => this.adviceAppliedProperty.Value = value;
    }

    public bool IsComplete
    {
        get => this.isCompleteProperty.Value;
        set => this.isCompleteProperty.Value = value;
    }

    public bool IsHarvested
    {
        get => this.isHarvestedProperty.Value;
        set => this.isHarvestedProperty.Value = value;
    }

    public bool ShowTileHighlights
    {
        get => this.showTileHighlightsProperty.Value;
        set => this.showTileHighlightsProperty.Value = value;
    }

    public string GrowthStageName
    {
        get => this.growthStageNameProperty.Value;
        set => this.growthStageNameProperty.Value = value;
    }

    public bool HasInsectProblem
    {
        get => this.hasInsectProblemProperty.Value;
        set => this.hasInsectProblemProperty.Value = value;
    }

    public float MaxMoney
    {
        get => maxMoney;
    }

    public float Money
    {
        get => this.moneyProperty.Value;
        set => this.moneyProperty.Value = value;
    }

    /// <summary>
    /// Effectiveness scales linearly with the predator level. For example, 50 of a 100 maximum with
    /// a PreditorsEffectiveness of 0.8 gives 0.4. The full-natural-enemies achievement unlocks at
    /// or above the maximum, but not during the tutorial.
    /// </summary>
    public float PestPreditors
    {
        get => pestPreditorsProperty.Value;
        set
        {
            pestPreditorsProperty.Value = value;
            PreditorEffectiveness = pestPreditorsProperty.Value / maxPestPreditors * MaxPreditorEffectiveness;
            if (!GameStateMachine.Instance.Tutorial.IsActive)
            {
                if (value >= MaxPestPreditors)
                {
                    AchievementLookup.Instance.FullNaturalEnemies.Unlock();
                }
            }
        }
    }

    public float MaxPestPreditors
    {
        get => maxPestPreditors;
    }

    /// <summary>
    /// Read live from the simulation settings, so a Sim is needed whenever PestPreditors is set.
    /// </summary>
    public float MaxPreditorEffectiveness
    {
        get => Sim.Settings.PreditorsEffectiveness;
    }

    public float PreditorEffectiveness
    {
        get => this.preditorEffectivenessProperty.Value;
        set => this.preditorEffectivenessProperty.Value = value;
    }

    public float MaxEnvironment
    {
        get => maxEnvironment;
    }

    /// <summary>
    /// Holds the sum of pending control costs, recomputed by UpdateTurnCost. CanSpend holds this
    /// amount back from Money.
    /// </summary>
    public float TurnCost
    {
        get => this.turnCostProperty.Value;
        set => this.turnCostProperty.Value = value;
    }

    /// <summary>
    /// The full-environment achievement unlocks at or above 100, but not during the tutorial.
    /// </summary>
    public float Environment
    {
        get => this.environmentProperty.Value;
        set
        {
            this.environmentProperty.Value = value;
            if (!GameStateMachine.Instance.Tutorial.IsActive && value >= MaxEnvironment)
            {
                AchievementLookup.Instance.FullEnvironment.Unlock();
            }
        }
    }

    public float Yield
    {
        get => this.yieldProperty.Value;
        set => this.yieldProperty.Value = value;
    }

    public Collection<NotificationMessageContext> LatestNotifications
    {
        get => this.latestNotifications;
        set => this.latestNotifications = value;
    }

    public Collection<NotificationMessageContext> EventNotifications
    {
        get => this.eventNotifications;
        set => this.eventNotifications = value;
    }

    public Collection<CropSurvivalIssue> SurvivalIssues
    {
        get => survivalIssues;
        set => survivalIssues = value;
    }

    public Collection<CropHistoryItem> CropHistory
    {
        get => cropHistory;
        set => cropHistory = value;
    }

    /// <summary>
    /// Returns the newest history entry. The list must have at least one entry, otherwise the
    /// indexer throws.
    /// </summary>
    public CropHistoryItem PrevCropHistory
    {
        get => cropHistory[cropHistory.Count - 1];
    }

    public Collection<CropIssueInstance> CropIssues
    {
        get => this.cropIssues;
        set => this.cropIssues = value;
    }

    public Collection<ControlInstance> Controls
    {
        get => this.controls;
        set => this.controls = value;
    }

    public Collection<ControlInstance> SelectedControls
    {
        get => this.selectedControls;
        set => this.selectedControls = value;
    }


    public bool CanSpend(float amount)
    {
        // The money already committed to this turn's pending controls is held back, so with 100
        // money and a 30 turn cost only 70 can be spent.
        return (this.Money - this.TurnCost) >= amount;
    }

    /// <summary>
    /// Nothing here checks the balance, so Money can fall below zero; CanSpend is the separate
    /// test. The spend sound plays only for positive amounts.
    /// </summary>
    public void SpendMoney(float amount)
    {
        this.Money -= amount;
        if (amount > 0 && GameSoundsData.Instance.SpendMoney != null)
        {
            GameSoundsData.Instance.SpendMoney.Play();
        }
    }

    /// <summary>
    /// The big-money achievement needs the total to reach twice the region target. With a target of
    /// 500, that means 1000 or more, and it never unlocks during the tutorial.
    /// </summary>
    public void AddMoney(float amount)
    {
        Money += amount;
        if (amount > 0 && GameSoundsData.Instance.AddMoney != null)
        {
            GameSoundsData.Instance.AddMoney.Play();
        }


        if (!GameStateMachine.Instance.Tutorial.IsActive)
        {
            if (Money >= (Sim.Region.TargetMoney * 2f))
            {
                AchievementLookup.Instance.LotsOfMoney.Unlock();
            }
        }
    }

    public List<CropTileInfo> AvailableCrops => availableCrops;

    /// <summary>
    /// Works as a rolling log: once a 101st line is added, the oldest line is removed.
    /// </summary>
    public void Log(string text)
    {
        this.LogLines.Add(text);
        if (this.LogLines.Count > 100)
        {
            this.LogLines.RemoveAt(0);
        }
    }

    /// <summary>
    /// Fires the game-wide event once the monitored count reaches the settings threshold. The latch
    /// then suppresses it until the next stage or reset.
    /// </summary>
    public void MonitoredTilesUpdated()
    {
        if (!hasMonitoredSomeTiles)
        {
            if (amountOfMonitoredTiles >= Sim.Settings.AmountOfMonitorToTriggerEvent)
            {
                GameManager.Instance.OnMonitoredSomeTiles();
                hasMonitoredSomeTiles = true;
            }
        }
    }

    /// <summary>
    /// Failure needs both low money and a finished harvest, so a shortfall in the middle of a cycle
    /// does not end the game.
    /// </summary>
    public bool CheckHasFailed()
    {
        if (Money < Sim.Settings.MinimumMoney)
        {
            if (IsHarvested)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Event notifications skip the queue and the merge logic, and FlushNotificationQueue clears
    /// them.
    /// </summary>
    public void AddEventNotification(NotificationMessage message)
    {
        EventNotifications.Add(new NotificationMessageContext(message));
    }

    public void AddNotification(NotificationMessage message)
    {
        if (message.LogInGame)
        {
            AddNotificationToQueue(message);
        }
        else
        {
            notifications.Add(message);
        }
    }

    /// <summary>
    /// Drops a message that Contains already finds in the queue. A mergeable message is folded into
    /// the last queued message when both have the same Type, and then it is not queued itself.
    /// </summary>
    private void AddNotificationToQueue(NotificationMessage message)
    {
        if (this.notificationQueue.Contains(message))
        {
            return;
        }

        if (message.CanMerge && this.notificationQueue.Count > 0)
        {
            NotificationMessage lastNotification = this.notificationQueue.Last<NotificationMessage>();
            if (lastNotification.Type == message.Type)
            {
                lastNotification.Merge(message);
                return;
            }
        }

        this.notificationQueue.Enqueue(message);
    }

    /// <summary>
    /// Clears the displayed, pending and event notifications. The notifications history list is
    /// kept.
    /// </summary>
    public void FlushNotificationQueue()
    {
        Debug.Log("FlushNotificationQueue");
        this.latestNotifications.Clear();
        this.notificationQueue.Clear();
        this.eventNotifications.Clear();
    }

    /// <summary>
    /// Handles at most one queued message per call and returns false only when the queue is empty,
    /// so callers can pump until false. A merged message refreshes the displayed entry's timer and
    /// is not added to the history list.
    /// </summary>
    public bool PumpNotificationQueue()
    {
        if(notificationQueue.Count == 0)
        {
            return false;
        }

        NotificationMessage notification = this.notificationQueue.Dequeue();
        Debug.Log("PumpNotificationQueue: " + notification.Type);
        if (notification.CanMerge && latestNotifications.Count > 0)
        {
            NotificationMessageContext lastNotification =
                latestNotifications.Last<NotificationMessageContext>();
            if (lastNotification.Data.Type == notification.Type)
            {
                lastNotification.Data.Merge(notification);
                lastNotification.ResetDestroyTime();
                return true;
            }
        }

        notifications.Add(notification);
        latestNotifications.Add(new NotificationMessageContext(notification));

        return true;
    }

    /// <summary>
    /// Reads FarmInfo.Farm, so the grid must have been built with a farm context. The override
    /// branch builds a single history item from the farm's crop-type and issue overrides.
    /// </summary>
    public void GenerateInitialCropHistory()
    {
        if (FarmInfo.Farm.CropHistoryOverride != null)
        {
            if (FarmInfo.Farm.CropTypeOverride == null)
            {
                Debug.LogError("Crop history override requires a cropTypeOverride");
            }
            var cropHistory = new CropHistoryItem(this, FarmInfo.Farm.CropTypeOverride,
                new List<IssueInfo> { FarmInfo.Farm.CropHistoryOverride });
            CropHistory.Add(cropHistory);
        }
        else
        {
            // The random branch picks a crop from AvailableCrops, then one of its possible issues,
            // to act as the previous crop's problem.
            CropTileInfo cropType = PickRandomCrop();

            // The int overload of Range excludes its upper bound, so PossibleIssues must be
            // non-empty. With 3 issues, the index is 0, 1 or 2.
            int issueIndex = UnityEngine.Random.Range(0, cropType.PossibleIssues.Length);
            IssueInfo prevCropIssue = cropType.PossibleIssues[issueIndex];

            Debug.Log("CropHis: " + prevCropIssue.name);

            // An issue with survival methods and a positive turn count becomes a survival issue,
            // advanced one turn at once because it comes from a crop that was already grown.
            if (prevCropIssue.SurvivalMethods != null &&
                prevCropIssue.SurvivalMethods.Length > 0 &&
                prevCropIssue.SurvivalTurns > 0)
            {
                CropSurvivalIssue survivalIssue = AddSurvivalIssue(prevCropIssue);
                survivalIssue.NextTurn();
            }

            CropHistoryItem item = new CropHistoryItem(this, cropType, new List<IssueInfo> { prevCropIssue });
            CropHistory.Add(item);
        }
    }

    /// <summary>
    /// AvailableCrops must be non-empty. With 4 crops, the index falls in 0 to 3.
    /// </summary>
    public CropTileInfo PickRandomCrop()
    {
        var index = UnityEngine.Random.Range(0, AvailableCrops.Count);
        return AvailableCrops[index];
    }
    /// <summary>
    /// Both this method and AllTiles go column by column, with x outer. For a 2 by 2 grid the order
    /// is (0,0), (0,1), (1,0), (1,1). This method returns a list snapshot, while AllTiles yields
    /// lazily.
    /// </summary>
    public List<CropTile> GetAllTiles()
    {
        var allTiles = new List<CropTile>(this.Width * this.Height);
        for (int x = 0; x < this.Width; ++x)
        {
            for (int y = 0; y < this.Height; ++y)
            {
                allTiles.Add(this.GridTiles[x, y]);
            }
        }
        return allTiles;
    }

    public IEnumerable<CropTile> AllTiles
    {
        get
        {
            for (int x = 0; x < this.Width; ++x)
            {
                for (int y = 0; y < this.Height; ++y)
                {
                    yield return this.GridTiles[x, y];
                }
            }
        }
    }

    /// <summary>
    /// The tile type is read before SetTileInfo changes it to Empty, because the survival check
    /// below depends on what the tile used to be.
    /// </summary>
    public void RemoveTile(CropTile tile)
    {
        CropTileType previousType = tile.TileType;
        tile.IsRemoved = true;
        tile.Severity = 0f;
        tile.SetTileInfo(null, CropTileType.Empty);
        tile.ClearControls();
        tile.Issues.Clear();

        // Removed tiles add nothing to the yield sum but still count in the divisor, so the
        // visible yield drops.
        UpdateYield();
        // Prevent error when removing a tile. The next step would be
        // that all highlights would be calculated again.
        Sim.UpdateIssueTiles();

        // Only clearing debris or rogue sprouts can end the matching survival method, so other
        // tile types skip the full-grid scan.
        if (previousType == CropTileType.Debris || previousType == CropTileType.RougeSprout)
        {
            CheckRemoveSurvivalIssues();
        }
    }

    // Remove issue if no tiles with issue left
    private void CheckRemoveSurvivalIssues()
    {
        // Scans every tile once. Any survival method whose tile type no longer appears anywhere on
        // the grid is removed.
        bool hasRougeSprouts = false;
        bool hasDebris = false;
        foreach (var tile in AllTiles)
        {
            if (tile.TileType == CropTileType.Debris)
            {
                hasDebris = true;
            }
            else if (tile.TileType == CropTileType.RougeSprout)
            {
                hasRougeSprouts = true;
            }
        }

        if (!hasRougeSprouts)
        {
            RemoveActiveSurvivalMethod(SurvivalMethods.RougeSprouts);
        }
        if (!hasDebris)
        {
            RemoveActiveSurvivalMethod(SurvivalMethods.Debris);
        }
    }

    /// <summary>
    /// Compares IssueInfo references, so only the same info object counts as a match.
    /// </summary>
    public bool HasIssue(IssueInfo issue)
    {
        foreach (CropIssueInstance crIssue in cropIssues)
        {
            if (crIssue.Info == issue)
            {
                return true;
            }
        }
        return false;
    }

    public CropIssueInstance GetIssueInstance(IssueInfo issue)
    {
        foreach (CropIssueInstance crIssue in cropIssues)
        {
            if (crIssue.Info == issue)
            {
                return crIssue;
            }
        }
        return null;
    }

    public bool HasSubIssue()
    {
        foreach (CropIssueInstance crIssue in cropIssues)
        {
            if (crIssue.IsSubIssue)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Reaching MaxIssues only logs a warning; the issue is still recorded in the cycle record and
    /// the active list.
    /// </summary>
    public void AddIssue(CropIssueInstance issue)
    {
        Log("Add issue: " + issue.Name);
        if (CropIssues.Count >= Sim.Region.MaxIssues)
        {
            Debug.LogWarning("Too many issues!! while adding: " + issue.Name);
        }

        this.CurrentCycleState.Issues.Add(new DBCropCycleIssue()
        {
            IssueId = issue.Info.Id,
        });

        CropIssues.Add(issue);
        TryActivateIssue(issue);

        // Possibilty to spawn a subIssue
        if (CropIssues.Count < Sim.Region.MaxIssues)
        {
            if (issue.Info.SubIssues.Length > 0)
            {
                if (UnityEngine.Random.value <= issue.Info.ChanceOfSubIssue)
                {
                    AddRandomSubIssue(issue);
                }
            }
        }

        // This runs after any nested sub-issues have been added, so each control rechecks its
        // effectiveness against the complete list.
        foreach (ControlInstance control in controls)
        {
            control.CheckEffectiveness();
        }
    }

    /// <summary>
    /// Activation happens only once per issue, as soon as the current growth stage allows it.
    /// Clearing HasSpawnedStartingInstances marks the issue's starting tiles as not yet spawned.
    /// </summary>
    public void TryActivateIssue(CropIssueInstance issue)
    {
        // Check if issue needs to be activated
        if (!issue.HasActivated && issue.Info.CanActivate(GrowthStage))
        {
            issue.HasActivated = true;
            issue.HasSpawnedStartingInstances = false;
        }
    }

    /// <summary>
    /// The candidates leave out issues already present on the grid. The chosen sub-issue is added
    /// to the grid before it is linked to its parent.
    /// </summary>
    private void AddRandomSubIssue(CropIssueInstance issue)
    {
        List<IssueInfo> possibleSubIssues = new List<IssueInfo>();
        for (int i = 0; i < issue.Info.SubIssues.Length; i++)
        {
            IssueInfo possibleIssue = issue.Info.SubIssues[i].IssueToSpawn;

            if (!HasIssue(possibleIssue))
            {
                possibleSubIssues.Add(possibleIssue);
            }
        }

        if (possibleSubIssues.Count == 0)
        {
            return;
        }

        int randomIndex = UnityEngine.Random.Range(0, possibleSubIssues.Count);
        CropIssueInstance subIssueInst = new CropIssueInstance(this, possibleSubIssues[randomIndex]);
        AddIssue(subIssueInst);
        issue.AddSubIssue(subIssueInst);
    }

    public void AddControl(ControlInstance control)
    {
        Log("Add control: " + control.Name);
        // The control info is recorded for the stage before the stack mode is handled, so a Refill
        // that drops the new object is still logged for this stage.
        this.currentStageData.Controls.Add(control.Info);
 
        control.CheckEffectiveness();

       
        switch (control.Info.StackMode)
        {
            case ControlStackMode.Refill:
                {
                    AddNotification(new Notification_AddedControl(control.Info));
                    // Refill does not add a second instance; the existing one is marked for
                    // refill once applied, and the new control object is dropped.
                    ControlInstance cInst = GetControlInstance(control.Info);
                    if (cInst != null)
                    {
                        // An already applied control is flagged for refill and counts toward the
                        // turn cost again. One that is still unapplied gets the flag set to false.
                        cInst.NeedsRefill = cInst.IsApplied;
                    }
                    else
                    {
                        controls.Add(control);
                    }
                    break;
                }
            case ControlStackMode.AllowMultiple:
                {
                    AddNotification(new Notification_AddedControl(control.Info));
                    controls.Add(control);
                    break;
                }
            // Handled the same way as AllowMultiple here; this method adds no duplicate check.
            case ControlStackMode.SingleInstance:
                {
                    AddNotification(new Notification_AddedControl(control.Info));
                    controls.Add(control);
                    break;
                }
            default:
                {
                    Debug.LogError("Not implemented");
                    break;
                }
        }

        // Recomputed after the list changes, so an added pending control raises TurnCost and
        // reduces what CanSpend allows.
        UpdateTurnCost();
    }

    /// <summary>
    /// The control is destroyed before it leaves the lists, and it is also dropped from
    /// SelectedControls when selected. The turn cost is then recomputed without it.
    /// </summary>
    public void RemoveControl(ControlInstance control)
    {
        Log("Remove control: " + control.Name);
        this.currentStageData.Controls.Remove(control.Info);

        control.OnDestroy();

        AddNotification(new Notification_RemovedControl(control.Info));
        controls.Remove(control);

        if (control.IsSelected)
        {
            SelectedControls.Remove(control);
        }

        UpdateTurnCost();
    }

    public bool HasControl(CropControlInfo controlInfo)
    {
        foreach (ControlInstance control in Controls)
        {
            if (control.Info == controlInfo)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first control whose info matches by reference, or null. AddControl uses this to
    /// find the control that a Refill updates.
    /// </summary>
    public ControlInstance GetControlInstance(CropControlInfo controlInfo)
    {
        foreach (ControlInstance control in Controls)
        {
            if (control.Info == controlInfo)
            {
                return control;
            }
        }
        return null;
    }

    public CropSurvivalIssue GetSurvivalIssue(IssueInfo issue)
    {
        for (int i = 0; i < this.survivalIssues.Count; i++)
        {
            if (this.survivalIssues[i].Info == issue)
            {
                return this.survivalIssues[i];
            }
        }

        return null;
    }

    /// <summary>
    /// No duplicate check is made here. EndCycle looks for an existing instance with
    /// GetSurvivalIssue before calling this.
    /// </summary>
    public CropSurvivalIssue AddSurvivalIssue(IssueInfo issue)
    {
        Log("Add suvival issue: " + issue.Name);
        CropSurvivalIssue surv = new CropSurvivalIssue(issue);
        survivalIssues.Add(surv);
        return surv;
    }

    /// <summary>
    /// Removes the method from every survival issue that has it active, and drops any issue left
    /// with no active methods.
    /// </summary>
    public void RemoveActiveSurvivalMethod(SurvivalMethods method)
    {
        bool removedActive = false;
        Log("Remove active survival method: " + method);

        for (int i = 0; i < this.survivalIssues.Count; i++)
        {
            CropSurvivalIssue survivalIssue = this.survivalIssues[i];

            if (survivalIssue.HasActiveSurvivalMethod(method))
            {
                removedActive = true;

                survivalIssue.RemoveActiveSurvivalMethod(method);

                if (survivalIssue.ActiveSurvivalMethods.Count == 0)
                {
                    Log(" - Remove suvival issues: " + survivalIssue.Info.Name);
                    this.SurvivalIssues.RemoveAt(i);
                    // Steps back after RemoveAt so the element that moved into slot i is not
                    // skipped. For example, removing index 1 of [a, b, c] puts c at index 1, which
                    // is checked next.
                    i--;
                }
            }
        }

        if (removedActive)
        {
            // The notification goes to the game state's current crop, not necessarily to this
            // grid.
            GameStateMachine.Instance.CurrentCrop.AddEventNotification(new NotificationEvent_SurvivalMethodRemoved(method));
        }
    }

    public bool IsInGrid(Vector2i v)
    {
        return IsInGrid(v.x, v.y);
    }

    /// <summary>
    /// Valid cells are 0 to Width-1 and 0 to Height-1. A 5 by 3 grid accepts (4,2) but rejects
    /// (5,0) and (0,-1).
    /// </summary>
    public bool IsInGrid(int x, int y)
    {
        if (x < 0 || y < 0)
        {
            return false;
        }

        if (x >= this.Width || y >= this.Height)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each coordinate is drawn uniformly, and the upper bounds are exclusive, so the result is
    /// always inside the grid.
    /// </summary>
    public Vector2i SelectRandomTile()
    {
        int tX = UnityEngine.Random.Range(0, this.Width);
        int tY = UnityEngine.Random.Range(0, this.Height);
        return new Vector2i(tX, tY);
    }

    /// <summary>
    /// Indexes the array directly, so an out-of-range position throws; IsInGrid is the bounds test.
    /// </summary>
    public void SetTile(Vector2i pos, CropTileInfo tileInfo, CropTileType type)
    {
        this.GridTiles[pos.x, pos.y].SetTileInfo(tileInfo, type);
    }


    /// <summary>
    /// Brings previously removed tiles back and gives every tile the grid's current growth stage
    /// before setting its info.
    /// </summary>
    public void FillGrid(CropTileInfo tileInfo, CropTileType type)
    {
        for (int x = 0; x < this.Width; x++)
        {
            for (int y = 0; y < this.Height; y++)
            {
                this.GridTiles[x, y].GrowthStage = GrowthStage;
                this.GridTiles[x, y].IsRemoved = false;
                this.GridTiles[x, y].SetTileInfo(tileInfo, type);
            }
        }
    }
    
    /// <summary>
    /// Switching to the tool state opens the card for editing. A control that is already applied is
    /// ignored.
    /// </summary>
    public void SelectControlCard(ControlInstance inst)
    {
        // Check for double applying
        if (inst.IsApplied)
        {
            return;
        }

        GameStateMachine.Instance.UseToolState.SetEditControlCard(inst);
        GameStateMachine.Instance.TransitionTo("UseToolState");
    }

    public void SelectIssueCard(CropIssueInstance inst)
    {
        Debug.Log("SelectedIssueCard: " + inst.Info.Name);
        inst.ToggleSelected();
    }

    /// <summary>
    /// Stored as a whole percent, truncated: a visible yield of 0.456 becomes 45.
    /// </summary>
    public void UpdateYield()
    {
        this.Yield = (int) (CalculateVisibleYield() * 100f);
    }

    public void UpdateTurnCost()
    {
        float cost = 0;
        foreach (ControlInstance control in controls)
        {
            // Only controls that are still pending (unapplied or awaiting a refill) count toward
            // the turn cost; applied ones are paid and ones being edited are left out.
            if ((!control.IsApplied || control.NeedsRefill) && !control.IsEditing)
            {
                cost += control.Cost;
            }
        }

        this.TurnCost = cost;
    }

    /// <summary>
    /// Averages over every cell, removed ones included. With 4 tiles, one removed and three at 0.8,
    /// the result is 2.4 / 4 = 0.6.
    /// </summary>
    public float CalculateVisibleYield()
    {
        float yield = 0;
        for (int x = 0; x < this.Width; x++)
        {
            for (int y = 0; y < this.Height; y++)
            {
                CropTile tile = this.GridTiles[x, y];
                if (tile.IsRemoved)
                {
                    continue;
                }

                yield += tile.VisibleYield;
            }
        }
        return yield / (this.Width * this.Height);
    }

    /// <summary>
    /// Has the same shape as the visible yield but uses RealYield. The harvest payout and stage
    /// snapshots use this value, while the Yield display uses the visible one.
    /// </summary>
    public float CalculateRealYield()
    {
        float yield = 0;
        for (int x = 0; x < this.Width; x++)
        {
            for (int y = 0; y < this.Height; y++)
            {
                CropTile tile = this.GridTiles[x, y];
                if (tile.IsRemoved)
                {
                    continue;
                }

                yield += tile.RealYield;
            }
        }
        return yield / (this.Width * this.Height);
    }

    /// <summary>
    /// Flags the whole column containing the tile, because dirty flags are kept per x.
    /// </summary>
    public void TileUpdated(Vector2i pos)
    {
        SetRowDirty(pos.x, true);
    }

    public bool IsRowDirty(int index)
    {
        return this.dirtyRows[index];
    }

    public void SetRowDirty(int index, bool dirty)
    {
        this.bIsDirty = true;
        this.dirtyRows[index] = dirty;
    }

    /// <summary>
    /// Clears per-cycle state such as issues, controls, stage data, flags and tiles. Money,
    /// environment, predators, crop history and survival issues are left alone, so they carry into
    /// the next cycle.
    /// </summary>
    public void Reset()
    {
        hasMonitoredSomeTiles = false;
        HasHarvestReveal = false;
        Log("Reset crop");
        this.growthStagesData.Clear();

        this.HarvestReductionAccum = 0;
        this.HadRedList = false;
        this.HasCropRotated = false;
        this.IsHarvested = false;
        AdviceApplied = false;
        this.HasInsectProblem = false;

        cropIssues.Clear();
        // Each control is destroyed before the list is cleared so that it can undo its own effects
        // first.
        foreach (ControlInstance c in controls)
        {
            c.OnDestroy();
        }

        controls.Clear();
        selectedControls.Clear();

        for (int x = 0; x < this.Width; x++)
        {
            for (int y = 0; y < this.Height; y++)
            {
                CropTile tile = this.GridTiles[x, y];
                tile.Reset();
            }
        }

        // The growth stage goes back to 0 before the simulation resets and before yield and the
        // tile highlights are refreshed.
        GrowthStage = 0;

        if (Sim != null)
        {
            Sim.Reset();
        }

        UpdateYield();
        ClearSelectedControls();
        Sim.RefreshSelectedIssueTiles();
        Sim.RefreshHighlightedTiles();
        Sim.RefreshSelectedTiles();
    }

    public void ClearSelectedControls()
    {
        foreach (ControlInstance control in Controls)
        {
            control.IsSelected = false;
        }
    }


    /// <summary>
    /// Matching controls are collected first because RemoveControl changes Controls, which would
    /// disturb an index loop over the same list.
    /// </summary>
    public void RemoveAllTolerentSeedControls()
    {
        List<ControlInstance> remove = new List<ControlInstance>();
        for (int i = 0; i < this.Controls.Count; i++)
        {
            if (this.Controls[i].Info.GroupType == CropControlGroupType.TolerantSeed)
            {
                remove.Add(this.Controls[i]);
            }
        }

        for (int i = 0; i < remove.Count; i++)
        {
            this.RemoveControl(remove[i]);
        }
    }

    /// <summary>
    /// The planting cost is charged per tile: a cost of 2 on a 10 by 10 grid takes 200. It is taken
    /// straight from Money, with no CanSpend check and no spend sound.
    /// </summary>
    public void PlantCropType(CropTileInfo tileInfo)
    {
        CropTypeInfo = tileInfo;
        this.Money -= tileInfo.Cost * (this.Width * this.Height);
        FillGrid(tileInfo, CropTileType.Crop);
        UpdateYield();
        AddNotification(new Notification_CropPlanted(tileInfo));
    }

    /// <summary>
    /// Marks every column dirty, which also sets bIsDirty.
    /// </summary>
    public void DirtyAll()
    {
        for (int i = 0; i < this.dirtyRows.Length; i++)
        {
            SetRowDirty(i, true);
        }
    }

    /// <summary>
    /// Only a completed reveal blocks a new one, because HasHarvestReveal is set at the end of the
    /// coroutine.
    /// </summary>
    public void HarvestReveal()
    {
        if (HasHarvestReveal)
        {
            return;
        }

        CoroutineHelper.Instance.StartCoroutine(HarvestRevealWorker());
    }

    /// <summary>
    /// Runs each tile's Monitor enumerator to completion, yielding one frame per step. While a hint
    /// is open, the reveal waits for it to close and then pauses another 0.6 seconds.
    /// </summary>
    IEnumerator HarvestRevealWorker()
    {
        int counter = 0;
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
               
                CropTile tile = this.GridTiles[x, y];
                if (GameSoundsData.Instance.HarvestRevealTile != null)
                {
                    GameSoundsData.Instance.HarvestRevealTile.Play();
                }
                IEnumerator itMonitor = tile.Monitor();
                while (itMonitor.MoveNext())
                {
                    yield return null;
                }
                if (GameStateMachine.Instance.HintState.IsOpen)
                {
                    while (GameStateMachine.Instance.HintState.IsOpen)
                    {
                        yield return null;
                    }
                    yield return new WaitForSeconds(0.6f);
                }

                // Adds a short pause on every fourth tile, starting with the first because counter
                // begins at 0, so the tiles appear in small batches.
                if (counter % 4 == 0)
                {
                    yield return new WaitForSeconds(0.02f);
                }

                counter++;
            }
        }

        UpdateYield();
        HasHarvestReveal = true;
    }

    /// <summary>
    /// Runs only once per cycle. The post-harvest state is pointed at this crop and a dialog is
    /// marked open before the coroutine starts.
    /// </summary>
    public void HarvestCrop()
    {
        // Do nothing
        if (IsHarvested)
        {
            return;
        }
        GameStateMachine.Instance.PostHarvestState.SelectCrop(this);
        GameStateMachine.Instance.SetDialogOpen(true);
        CoroutineHelper.Instance.StartCoroutine(HarvestCropWorker());
    }

    IEnumerator HarvestCropWorker()
    {
        int counter = 0;
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                // Monitor these tiles. 
                CropTile tile = this.GridTiles[x, y];
                // Each tile is given the grid's current growth stage before it is monitored, so
                // the harvest reads yield at that stage.
                tile.GrowthStage = GrowthStage;
                IEnumerator itMonitor = tile.Monitor();
                if (GameSoundsData.Instance.HarvestTile != null)
                {
                    GameSoundsData.Instance.HarvestTile.Play();
                }
                while (itMonitor.MoveNext())
                {
                    yield return null;
                }
                if (counter % 4 == 0)
                {
                    yield return new WaitForSeconds(0.02f);
                }

                counter++;
            }
        }

        UpdateYield();


        int numTiles = Width * Height;

        // Truncated to whole money. For example, a real yield of 0.75, a SaleValue of 4 and 100
        // tiles give 300.
        int saleMoney = (int) (this.CalculateRealYield() * CropTypeInfo.SaleValue * numTiles);
        Debug.Log("Total yield money: " + saleMoney);

        // A red-list crop loses the whole sale, and only this one dialog is shown.
        if (HadRedList)
        {
            HarvestReductionAccum = 1f;
            GameStateMachine.Instance.GenericDialogState.Clear().SetContent(
                LocalizationManager.Get().GetFormatted("DIALOG_CONTENT_HARVEST_REDUCTION_RED_LIST", "100"),
                LocalizationManager.Get().GetString("DIALOG_TITLE_HARVEST_REDUCTION")
            ).AddButton("OK").Show();

            while (GameStateMachine.Instance.GenericDialogState.IsOpen)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }
        else
        {
            // Each control with a HarvestReduction shows its own dialog (the reduction was added
            // to the accumulator when the control was applied); the loop waits for each dialog to
            // close before moving on, so dialogs appear one at a time.
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i].Info.HarvestReduction > 0)
                {
                    string percentText = ((int) (Controls[i].Info.HarvestReduction * 100f)).ToString();

                    GameStateMachine.Instance.GenericDialogState.Clear().SetContent(
                        LocalizationManager.Get().GetFormatted(Controls[i].Info.HarvestReductionLoc, percentText),
                        LocalizationManager.Get().GetString("DIALOG_TITLE_HARVEST_REDUCTION")
                    ).AddButton("OK").Show();
                    while (GameStateMachine.Instance.GenericDialogState.IsOpen)
                    {
                        yield return new WaitForSeconds(0.2f);
                    }
                }
            }

            // Capped at 1 so that the reduction can never withhold more than the full sale.
            if (HarvestReductionAccum > 1)
            {
                HarvestReductionAccum = 1f;
            }
        }

        Debug.Log("Harvest reduction: " + HarvestReductionAccum);
        // With an accumulator of 0.25 and a sale of 300, 75 is withheld and 225 is paid. A result
        // of 0 pays nothing and adds no score.
        saleMoney -= (int) (HarvestReductionAccum * saleMoney);
        Debug.Log("Earned money: " + saleMoney);
        if (saleMoney > 0)
        {
            AddMoney(saleMoney);
            GameStateMachine.Instance.Social.AddScore(saleMoney);
        }

        // Writes into the last stage snapshot, so BeginNewStage must have run during this cycle.
        // The money is stored as a percent of the region target.
        GrowthStagesData[(GrowthStagesData.Count - 1)].Money = (Money / Sim.Region.TargetMoney) * 100f;
        IsHarvested = true;
        // The cycle is closed before the state transition, so the post-harvest state sees the
        // finished record and the updated history.
        EndCycle();
        yield return new WaitForSeconds(0.3f);
        GameStateMachine.Instance.SetDialogOpen(false);
        GameStateMachine.Instance.TransitionTo("PostHarvestState");

        yield break;
    }


    /// <summary>
    /// Reset runs first, then the new record takes the current CropCycle number; EndCycle then
    /// increments it for the next cycle.
    /// </summary>
    public void BeginCycle()
    {
        Log("Begin cycle");
        Reset();
        this.CurrentCycleState = new DBCropCycle();
        this.CurrentCycleState.FarmIndex = this.Index;
        this.CurrentCycleState.CycleNum = this.CropCycle;
        this.RecordedCycles.Add(this.CurrentCycleState);
        GameManager.Instance.CurrentLevelSession.CropCycles.Add(this.CurrentCycleState);
    }

    public void EndCycle()
    {
        // The last stage is closed first so that its controls are in the cycle record before the
        // scores below are computed.
        EndStage();

        Log("End cycle");

        List<IssueInfo> issues = new List<IssueInfo>();
        foreach (CropIssueInstance issue in this.cropIssues)
        {
            issues.Add(issue.Info);
            // Each ending issue that has survival methods and a non-zero turn count either
            // restarts the turns of its existing survival issue or becomes a new one.
            if (issue.Info.SurvivalMethods.Length > 0)
            {
                if (issue.Info.SurvivalTurns != 0)
                {
                    CropSurvivalIssue survInstance = GetSurvivalIssue(issue.Info);
                    if (survInstance != null)
                    {
                        survInstance.ResetTurns();
                    }
                    else
                    {
                        AddSurvivalIssue(issue.Info);
                    }
                }
            }
        }

        CropHistory.Add(new CropHistoryItem(this, CropTypeInfo, issues));
        // At most 10 entries are kept, and the oldest one is dropped first.
        if (CropHistory.Count > 10)
        {
            CropHistory.RemoveAt(0);
        }

        CurrentCycleState.Environment = (int) this.Environment;
        CurrentCycleState.Yield =
            (int)(CalculateVisibleYield() * 100f);
        // The three scores are stored as whole percents: 0.667 becomes 66.
        CurrentCycleState.ControlScore = (int) (GetControlScorePercentage() * 100f);
        CurrentCycleState.MonitoringScore = (int) (GetMonitoredProblemPercentage() * 100f);
        CurrentCycleState.PreventionScore = (int) (GetPreventionScorePercentage() * 100f);

        CropCycle += 1;
    }

    /// <summary>
    /// Takes a snapshot of the field's values at the start of the stage. Control efficacy always
    /// starts at 50.
    /// </summary>
    public void BeginNewStage()
    {
        Log("Begin stage");
        this.currentStageData = new PostHarvestGrowthStage();
        this.currentStageData.Stage = GrowthStage;
        this.currentStageData.Money = (Money / Sim.Region.TargetMoney) * 100f;
        this.currentStageData.NaturalEnemies = PestPreditors;
        this.currentStageData.Yield = CalculateRealYield() * 100f;
        this.currentStageData.Environment = Environment;
        currentStageData.ControlEfficacy = 50f;
        this.growthStagesData.Add(currentStageData);
    }

    /// <summary>
    /// Clears the monitoring latch, then copies each control used in the stage into the cycle
    /// record. Validity is judged against the issues present at the end of the stage.
    /// </summary>
    public void EndStage()
    {
        hasMonitoredSomeTiles = false;
        Log("End stage");
        foreach (CropControlInfo con in this.currentStageData.Controls)
        {
            DBCropCycleControl c = new DBCropCycleControl();
            c.ControlId = con.Id;
            c.Stage = currentStageData.Stage;
            c.Valid = IsControlValid(con);
            this.CurrentCycleState.Controls.Add(c);
        }
    }

    /// <summary>
    /// A control counts as valid if it is marked AlwaysValid or is effective against any issue
    /// currently on the grid.
    /// </summary>
    public bool IsControlValid(CropControlInfo control)
    {
        if (control.AlwaysValid)
        {
            return true;
        }

        foreach (CropIssueInstance issue in CropIssues)
        {
            if (control.IsEffectiveAgainst(issue.Info))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only counts controls from stages after the first. For example, 3 valid out of 4 gives 0.75,
    /// and no such controls gives 0.
    /// </summary>
    public float GetControlScorePercentage()
    {
        int totalControls = 0;
        int validControls = 0;
        for (int i = 0; i < this.CurrentCycleState.Controls.Count; i++)
        {
            DBCropCycleControl cont = this.CurrentCycleState.Controls[i];
            if (cont.Stage > 0)
            {
                totalControls++;
                if (cont.Valid)
                {
                    validControls++;
                }
            }
        }

        if (totalControls == 0)
        {
            return 0f;
        }

        return (float) validControls / (float) totalControls;
    }

    /// <summary>
    /// The stage 0 counterpart of the control score. Controls used before any growth count as
    /// prevention, with 0 returned when there are none.
    /// </summary>
    public float GetPreventionScorePercentage()
    {
        int totalControls = 0;
        int validControls = 0;
        for (int i = 0; i < this.CurrentCycleState.Controls.Count; i++)
        {
            DBCropCycleControl cont = this.CurrentCycleState.Controls[i];
            if (cont.Stage == 0)
            {
                totalControls++;
                if (cont.Valid)
                {
                    validControls++;
                }
            }
        }

        if (totalControls == 0)
        {
            return 0f;
        }

        return (float)validControls / (float)totalControls;
    }

    /// <summary>
    /// Divides by every tile, not only the monitored ones. If 12 of 100 tiles are both monitored
    /// and have an issue, the result is 0.12.
    /// </summary>
    public float GetMonitoredProblemPercentage()
    {
        int totalMonitoredIssues = 0;

        foreach (CropTile tile in AllTiles)
        {
            if (tile.IsMonitored && tile.Issues.Count > 0)
            {
                totalMonitoredIssues++;
            }
        }
        return (float) totalMonitoredIssues / (float) (Width * Height);
    }
}
