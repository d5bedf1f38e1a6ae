/*
 * Acts as the data-bound hub for all farm worlds. The constructor registers the static Instance
 * and looks up scene objects. SpawnWorld adds worlds along a diagonal and switches to the first
 * one. A switch runs in stages: SwitchWorld records the target and dresses the character.
 * TweenToWorld starts a camera tween plus a coroutine that polls each frame until the tween ends.
 * OnWorldTransitionComplete then commits CurrentWorld, hands its crop to GameStateMachine and
 * retints the background. IsTransitioning blocks overlapping switches, and the turn, cycle, win
 * and fail checks scan the worlds' crops.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;

public class WorldsManager : Context
{
    /// <summary>
    /// Kept in spawn order; indices here drive placement, prev/next wrapping and SwitchWorld.
    /// </summary>
    public List<WorldMap> Worlds = new List<WorldMap>();

    /// <summary>
    /// Assigned in the constructor, so the most recently constructed manager is the one returned.
    /// </summary>
    private static WorldsManager instance;

    public static WorldsManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Set when a switch starts; CurrentWorld and CurrentWorldIndex follow only after the camera
    /// tween ends.
    /// </summary>
    public WorldMap TargetWorld;
    public int TargetWorldIndex;

    private GameObject worldPrefab;
    private GameObject worldsRoot;

    public int CurrentWorldIndex;

    public AvatarOutfitGenerator CharGen;
    public AvatarOutfitRenderer CharRenderer;

    /// <summary>
    /// Kept so DestroyAllWorlds can stop a switch that is still under way.
    /// </summary>
    private Coroutine waitForTweenEndCoroutine;

    // Databinding

    public WorldsManager()
    {
        instance = this;

        // Objects named "CharacterOutfitGenerator", "CharacterRenderer" and "Root" must already
        // exist when this is constructed.
        CharGen = GameObject.Find("CharacterOutfitGenerator").GetComponent<AvatarOutfitGenerator>();
        CharRenderer = GameObject.Find("CharacterRenderer").GetComponentInChildren<AvatarOutfitRenderer>();

        worldPrefab = Resources.Load<GameObject>("World");

        GameObject root = GameObject.Find("Root");
        worldsRoot = new GameObject("Worlds");
        worldsRoot.transform.SetParent(root.transform);
        worldsRoot.transform.position = Vector3.zero;
    }

    /// <summary>
    /// Filled and emptied by WorldMap.Start and OnDestroy rather than by SpawnWorld, so a world
    /// appears here only after its Start has run.
    /// </summary>
    private Collection<CropGrid> farms = new Collection<CropGrid>();
    public Collection<CropGrid> Farms
    {
        get { return farms; }
    }

    private readonly Property<WorldMap> currentWorldProperty = new Property<WorldMap>();
    public WorldMap CurrentWorld
    {
        get
        {
            return this.currentWorldProperty.Value;
        }

        set
        {
            this.currentWorldProperty.Value = value;
        }
    }

    private readonly Property<bool> isTransitioningProperty = new Property<bool>();
    public bool IsTransitioning
    {
        get
        {
            return this.isTransitioningProperty.Value;
        }

        set
        {
            this.isTransitioningProperty.Value = value;
        }
    }

    private readonly Property<bool> isTurnCompleteProperty = new Property<bool>();
    public bool IsTurnComplete
    {
        get
        {
            return this.isTurnCompleteProperty.Value;
        }

        set
        {
            this.isTurnCompleteProperty.Value = value;
        }
    }

    private readonly Property<bool> isCycleCompleteProperty = new Property<bool>();
    public bool IsCycleComplete
    {
        get
        {
            return this.isCycleCompleteProperty.Value;
        }

        set
        {
            this.isCycleCompleteProperty.Value = value;
        }
    }

    public CropGrid CurrentCrop
    {
        get
        {
            // Null until the first switch completes.
            if (CurrentWorld == null)
                return null;

            return CurrentWorld.Crop;
        }
    }


    /// <summary>
    /// Added to a world's CenterPos to form the camera target.
    /// </summary>
    public Vector3 TweenToWorldCenterOffset = new Vector3(-3.0f, 0.0f, -3.0f);

    public void UpdateWorldPositions()
    {
        // Places world i at (45i, 0, −45i): world 1 at (45, 0, −45), world 2 at (90, 0, −90), well
        // clear of each 30-unit map.
        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldMap w = Worlds[i];

            float xpos = i * 45;
            float zpos = i * -45;
            w.transform.position = new Vector3(xpos, 0.0f, zpos);
        }
    }

    public void GotoPrevWorld()
    {
        // Wraps from index 0 to the last world, and is skipped when that world is already the
        // target.
        int nextId = CurrentWorldIndex - 1;
        if (nextId < 0)
            nextId = Worlds.Count - 1;

        if (TargetWorldIndex == nextId)
            return;

        SwitchWorld(nextId);
    }

    public void GotoNextWorld()
    {
        int nextId = CurrentWorldIndex + 1;
        if (nextId >= Worlds.Count)
            nextId = 0;

        if (TargetWorldIndex == nextId)
            return;

        SwitchWorld(nextId);
    }

    public void SwitchWorld(WorldMap world)
    {
        // The world must be in Worlds, since IndexOf returns −1 otherwise.
        SwitchWorld(Worlds.IndexOf(world));
    }

    public void SwitchWorld(int index)
    {
        // Rejected before TargetWorld changes, so an in-progress switch keeps its target.
        if (IsTransitioning)
        {
            Debug.Log("Already transitioning");
            return;
        }

        TargetWorldIndex = index;
        TargetWorld = Worlds[index];

        // Update outfit to target fram farmer
        CharRenderer.SetOutfit(TargetWorld.FarmInfo.Farmer.Outfit);

        // With no main camera, TweenToWorld returns early, leaving TargetWorld set while
        // CurrentWorld stays unchanged.
        TweenToWorld(TargetWorld);
    }

    public void TweenToWorld(WorldMap world)
    {
        if (IsTransitioning)
            return;

        if (Camera.main == null || world == null)
            return;

        CameraController cam = Camera.main.GetComponent<CameraController>();
        
        if (world == null)
            return;

        IsTransitioning = true;

        cam.TweenTo(world.CenterPos + TweenToWorldCenterOffset, 110, 0.5f);

        // Coroutines run through CoroutineHelper because this class derives from Context rather
        // than MonoBehaviour.
        waitForTweenEndCoroutine = CoroutineHelper.Instance.StartCoroutine(WaitForTweenEnd());
    }

    private IEnumerator WaitForTweenEnd()
    {
        IsTransitioning = true;

        while (true)
        {
            // The camera is fetched again on every frame of the poll.
            CameraController cam = Camera.main.GetComponent<CameraController>();

            // If rotating, wait until rotation is complete
            if (!cam.IsTweening)
            {
                OnWorldTransitionComplete();
                yield break;
            }

            yield return null;
        }
    }

    private void OnWorldTransitionComplete()
    {
        // GameStateMachine's index is one-based: target index 0 becomes 1.
        GameStateMachine.Instance.WorldIndex = TargetWorldIndex + 1;

        CurrentWorldIndex = TargetWorldIndex;
        // Must precede the next line, because CurrentCrop reads through CurrentWorld.
        CurrentWorld = TargetWorld;

        GameStateMachine.Instance.CurrentCrop = CurrentCrop;

        if (CurrentWorld.Simulation == null)
        {
            // Only logged; the commit continues.
            Debug.Log("World has no simulation");
        }

        // Change scene tint
        BackgroundGradient.Instance.TargetColor0 = CurrentWorld.RegionInfo.TileSet.BackgroundGradientTop;
        BackgroundGradient.Instance.TargetColor1 = CurrentWorld.RegionInfo.TileSet.BackgroundGradientBottom;

        // Cleared last, which reopens SwitchWorld and TappedWorld.
        IsTransitioning = false;
    }

    public void SpawnWorld(int index, RegionInfo regionInfo, FarmInfoConfig farmInfo)
    {
        // A farmer without an outfit gets one generated from the region's clothing.
        if (farmInfo.Farmer.Outfit == null)
            farmInfo.Farmer.Outfit = CharGen.Generate(farmInfo.Farmer.Gender, new List<ClothingPool> { regionInfo.AvatarArchetype.Clothing });

        GameObject go = GameObject.Instantiate(worldPrefab);

        // RegionInfo and FarmInfo are set here, before this world's Start builds its map.
        WorldMap world = go.GetComponent<WorldMap>();
        world.Index = index;
        world.RegionInfo = regionInfo;
        world.FarmInfo = farmInfo;

        go.transform.SetParent(worldsRoot.transform);

        Worlds.Add(world);

        UpdateWorldPositions();

        // Only the first spawned world triggers a switch; its crop does not exist yet, so
        // WorldMap.Start replays the switch.
        if (Worlds.Count == 1)
            SwitchWorld(0);
    }

    public void DestroyAllWorlds()
    {
        // Cleared up front, because the destroyed worlds' OnDestroy calls happen later.
        Farms.Clear();

        // A switch still under way ends with the worlds, so the next region's first switch runs.
        if (waitForTweenEndCoroutine != null)
            CoroutineHelper.Instance.StopCoroutine(waitForTweenEndCoroutine);
        IsTransitioning = false;
        // Nulling these keeps a new world's Start from matching a stale CurrentWorld.
        CurrentWorld = TargetWorld = null;

        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldMap world = Worlds[i];
            GameObject.Destroy(world.gameObject);
        }

        Worlds.Clear();
    }

    public void TappedWorld(WorldMap world)
    {
        if (IsTransitioning)
            return;

        // If new world selected, transition to that
        if (Instance.CurrentWorld != world)
        {
            // Switches to a world that is not current; tapping the current world opens farm
            // selection only when its crop has no advice applied and is neither complete nor
            // harvested.
            Instance.SwitchWorld(world);
        }
        else // If current world selected, tell cropping system to show
        {
            if (!world.Crop.AdviceApplied && !world.Crop.IsComplete && !world.Crop.IsHarvested)
                GameStateMachine.Instance.FarmSelectState.SelectFarm();
        }
    }

    public void CheckTurnComplete()
    {
        bool turnComplete = true;
        // Requires at least one world. The cycle is complete only if world 0's crop is Grown and
        // every crop is harvested or complete; for example, world 0 grown and harvested plus world
        // 1 complete gives true.
        bool cycleComplete = Worlds[0].Crop.GrowthStage == (int)CropFarm.Stages.Grown;

        foreach (var world in Worlds)
        {
            // The turn is complete once every crop has advice applied or is complete.
            if (!world.Crop.AdviceApplied && !world.Crop.IsComplete)
                turnComplete = false;
            if (!world.Crop.IsHarvested && !world.Crop.IsComplete)
                cycleComplete = false;
        }

        IsTurnComplete = turnComplete;
        IsCycleComplete = cycleComplete;
    }

    public bool CheckRegionWinState()
    {
        // Every farm must be complete; an empty Farms returns true.
        foreach (var farm in Farms)
        {
            if (!farm.IsComplete)
                return false;
        }
        return true;
    }

    public bool CheckRegionFailState()
    {
        // Any single failed farm fails the region; an empty Farms returns false.
        foreach (var farm in Instance.Farms)
        {
            if (farm.CheckHasFailed())
                return true;
        }

        return false;
    }

    public WorldMap GetNextPendingWorld()
    {
        // Returns the first world, in spawn order, whose crop lacks advice, or null when all have
        // it.
        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldMap world = Worlds[i];

            if (!world.Crop.AdviceApplied)
                return world;
        }

        return null;
    }

}
