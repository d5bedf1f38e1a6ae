/*
 * Binding context for the post-harvest screen. It holds the selected crop and the list of growth
 * stages. UpdateValues marks the crop complete once it meets all three region targets. Continue
 * picks the next game state from the region's win or fail checks, and records the level session in
 * the local save first whenever the region is won or failed.
 */
using Slash.Unity.DataBind.Core.Data;

public class PostHarvestStateContext : Context
{
    private readonly Property<CropGrid> cropProperty = new Property<CropGrid>();
    private readonly Collection<PostHarvestGrowthStage> stages = new Collection<PostHarvestGrowthStage>();

    public PostHarvestStateContext(PostHarvestState state)
    {

    }

    public Collection<PostHarvestGrowthStage> Stages
    {
        get { return this.stages; }
    }

    public CropGrid Crop
    {
        get { return this.cropProperty.Value; }
    }

    /// <summary>
    /// When the region is won, the session is saved as passed and the worlds are destroyed. A first
    /// win that completes the level goes to level select with the level-complete dialog; any other
    /// win goes to region select with the win dialog. When it is not won, a failure is recorded,
    /// and the game returns to farm select with the next pending world.
    /// </summary>
    public void Continue()
    {
        if (WorldsManager.Instance.CheckRegionWinState())
        {
            var winRegion = GameManager.Instance.GetRegionById(GameManager.Instance.CurrentLevelSession.LevelId);
            // This must be read before IsComplete is set, or every win would look like a repeat.
            var isFirstWin = !winRegion.IsComplete;
            winRegion.IsComplete = true;
            winRegion.Level.UpdateState();

            var dependentUnlocked = false;
            // A level counts as newly unlocked when any level names the just-completed level as
            // its dependency; this tells the dialog whether to show an unlock.
            if (isFirstWin && winRegion.Level.IsComplete)
            {
                // check if we unlocked a new level
                foreach (LevelInfoContext level in GameManager.Instance.Levels)
                {
                    if (level.LevelInfo.Dependency == winRegion.Level.LevelInfo)
                    {
                        dependentUnlocked = true;
                        break;
                    }
                }
            }

            GameManager.Instance.CurrentLevelSession.Passed = true;
            GameManager.Instance.LocalSave.AddGameSession(GameManager.Instance.CurrentLevelSession);

            WorldsManager.Instance.DestroyAllWorlds();

            if (winRegion.Level.IsComplete && isFirstWin != false)
            {
                // The passed dialog is not shown on this path, so the region's achievement is unlocked here as it does.
                if (winRegion.RegionInfo.Achievement != null)
                {
                    winRegion.RegionInfo.Achievement.Unlock();
                }
                GameStateMachine.Instance.LevelSelectState.CompletedLevel = winRegion.Level;
                GameStateMachine.Instance.LevelSelectState.bShowLevelCompleteDialog = true;
                GameStateMachine.Instance.LevelCompleteDialog.IsUnlocked = dependentUnlocked;
                GameStateMachine.Instance.TransitionTo("LevelSelectState");
            }
            else
            {
                GameStateMachine.Instance.TransitionTo("RegionSelectState");
                // The state transition is requested before the win dialog is shown.
                GameStateMachine.Instance.RegionSelectState.ShowWinDialog(GameStateMachine.Instance.CurrentRegion,
                    isFirstWin);
            }
        }
        else
        {
            if (WorldsManager.Instance.CheckRegionFailState())
            {
                GameManager.Instance.CurrentLevelSession.Passed = false;
                GameManager.Instance.LocalSave.AddGameSession(GameManager.Instance.CurrentLevelSession);

                GameStateMachine.Instance.FarmSelectState.HasFailed = true;
            }

            // This runs on both the failed and the still-playing paths, so farm select always gets
            // a next world set.
            GameStateMachine.Instance.FarmSelectState.NextWorld = WorldsManager.Instance.GetNextPendingWorld();

            GameStateMachine.Instance.TransitionTo("FarmSelectState");
        }
    }

    public void SelectCrop(CropGrid crop)
    {
        this.cropProperty.Value = crop;
    }

    /// <summary>
    /// SelectCrop must have been called first. All three targets must be met: with a target yield
    /// of 100, a yield of 80 keeps the crop incomplete even if money and environment pass.
    /// </summary>
    public void UpdateValues()
    {
        var yieldIsComplete = this.Crop.Yield >= GameStateMachine.Instance.CurrentRegion.TargetYield;
        var moneyIsComplete = this.Crop.Money >= GameStateMachine.Instance.CurrentRegion.TargetMoney;
        var environmentIsComplete = this.Crop.Environment >= GameStateMachine.Instance.CurrentRegion.TargetEnvironment;
        if (yieldIsComplete && moneyIsComplete && environmentIsComplete)
        {
            this.Crop.IsComplete = true;
        }

        this.stages.Clear();
    }
}
