/*
 * Wraps one level's static RegionInfoCollection as a context for the level-selection UI. The
 * constructor builds one RegionInfoContext per region, links each region to the one before it, and
 * sums the crop types the level can unlock; those totals never change afterwards. UpdateState then
 * recomputes progress from the regions' IsComplete flags: completed counts, region locks, level
 * completion and level lock, and, for the free-play level, the crops unlocked across every other
 * level. GameManager.ForceUnlockAll overrides the IsLocked and IsComplete getters without changing
 * the stored values.
 */
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;
using DalnoNor.Framework.Localization;

public class LevelInfoContext : Context {
    private readonly Property<bool> isLockedProperty = new Property<bool>(false);
    private readonly Property<bool> isCompleteProperty = new Property<bool>(false);
    private readonly Property<int> numUnlockedCropTypesProperty = new Property<int>();
    private readonly Property<int> numCompletedRegionsProperty = new Property<int>();

    /// <summary>
    /// Built once in the constructor, in the same order as LevelInfo.Regions; UpdateState relies on
    /// that order for its chain of region locks.
    /// </summary>
    private Collection<RegionInfoContext> regions = new Collection<RegionInfoContext>();

    private RegionInfoCollection levelInfo;
    /// <summary>
    /// Computed once in the constructor from the static region data; unlike the progress values,
    /// these are plain fields rather than data-bind properties.
    /// </summary>
    private int totalCropTypesToUnlock = 0;
    private int totalRegions = 0;
    public int PreviousLevelId = 0;

    public LevelInfoContext(RegionInfoCollection info)
    {
        this.levelInfo = info;
        this.totalRegions = this.levelInfo.Regions.Length;

        // The first region gets -1 as its previous id because nothing precedes it; each later
        // region gets the id of the region just before it.
        int prevRegionId = -1;
        foreach(RegionInfo regionInfo in this.levelInfo.Regions)
        {
            this.totalCropTypesToUnlock += regionInfo.UnlockableCropTypes.Length;

            RegionInfoContext regionContext = new RegionInfoContext(regionInfo);
            regionContext.Level = this;
            regionContext.PreviousRegionId = prevRegionId;
            prevRegionId = regionInfo.Id;

            this.regions.Add(regionContext);
        }
    }

    public RegionInfoCollection LevelInfo
    {
        get
        {
            return levelInfo;
        }
    }

    public Collection<RegionInfoContext> Regions
    {
        get
        {
            return this.regions;
        }
    }

    public string Name
    {
        get
        {
            return LocalizationManager.Get().GetString(this.levelInfo.LevelNameKey);
        }
    }

    public Sprite Icon
    {
        get
        {
            return this.levelInfo.Icon;
        }
    }

    public bool IsLocked
    {
        get
        {
            // The override affects only reads; the stored value stays as UpdateState last set it,
            // so clearing ForceUnlockAll shows the real state again.
            if (GameManager.Instance.ForceUnlockAll)
            {
                return false;
            }

            return this.isLockedProperty.Value;
        }

        set
        {
            this.isLockedProperty.Value = value;
        }
    }

    public bool IsComplete
    {
        get
        {
            if (GameManager.Instance.ForceUnlockAll)
            {
                return true;
            }

            return this.isCompleteProperty.Value;
        }

        set
        {
            this.isCompleteProperty.Value = value;
        }
    }

    public int NumCompletedRegions
    {
        get
        {
            return this.numCompletedRegionsProperty.Value;
        }

        set
        {
            this.numCompletedRegionsProperty.Value = value;
        }
    }

    public int NumUnlockedCropTypes
    {
        get
        {
            return this.numUnlockedCropTypesProperty.Value;
        }

        set
        {
            this.numUnlockedCropTypesProperty.Value = value;
        }
    }

    public int TotalCropTypesToUnlock
    {
        get
        {
            return this.totalCropTypesToUnlock;
        }
    }

    public int TotalRegions
    {
        get
        {
            return this.totalRegions;
        }
    }

    /// <summary>
    /// Recomputes progress from scratch, so it can be called repeatedly. Example with region
    /// completion [true, false, true] and crop counts [2, 3, 1]: NumCompletedRegions ends at 2,
    /// NumUnlockedCropTypes at 3 and IsComplete at false. The locks come out [false, false, true],
    /// because region 2 waits on region 1.
    /// </summary>
    public void UpdateState()
    {
        this.NumCompletedRegions = 0;
        this.NumUnlockedCropTypes = 0;
        // Starts true and is cleared by any incomplete region, so a level with no regions counts
        // as complete.
        this.IsComplete = true;

        for(int i = 0; i < this.regions.Count; i++)
        {
            RegionInfoContext regionCtx = this.regions[i];
            if(regionCtx.IsComplete)
            {
                this.NumCompletedRegions += 1;
                this.NumUnlockedCropTypes += regionCtx.RegionInfo.UnlockableCropTypes.Length;
            }
            else
            {
                this.IsComplete = false;
            }

            // The first region is always open; every other region unlocks only once the region
            // before it is complete.
            if(i == 0)
            {
                regionCtx.IsLocked = false;
            }
            else if(i > 0)
            {
                regionCtx.IsLocked = !this.regions[i-1].IsComplete;
            }
        }

        // Read through the getter, so while ForceUnlockAll is set the achievement is unlocked here
        // whatever the regions' progress.
        if (this.IsComplete && this.LevelInfo.Achievement != null)
        {
            this.LevelInfo.Achievement.Unlock();
        }

        if (this.levelInfo.Dependency != null)
        {
            // Reads the dependency level's stored IsComplete, which reflects that level's most
            // recent UpdateState call; it is not recomputed here.
            LevelInfoContext dependantLevelInfo = GameManager.Instance.GetLevelByInfo(this.levelInfo.Dependency);
            this.IsLocked = !dependantLevelInfo.IsComplete;
        }
        else
        {
            this.IsLocked = false;
        }
        
        // If this is the free play level then count the crops unlocked in all other levels
        if(this.levelInfo.IsFreePlay)
        {
            int numFreePlayCropsUnlocked = 0;
            foreach (LevelInfoContext level in GameManager.Instance.Levels)
            {
                if(level.levelInfo.IsFreePlay == true)
                {
                    continue;
                }

                foreach (RegionInfoContext region in level.regions)
                {
                    if(region.IsComplete)
                    {
                        numFreePlayCropsUnlocked += region.RegionInfo.UnlockableCropTypes.Length;
                    }
                }
            }
            // Replaces the per-region count computed above; the free-play level's own regions do
            // not add to this total.
            this.NumUnlockedCropTypes = numFreePlayCropsUnlocked;
        }
    }
}
