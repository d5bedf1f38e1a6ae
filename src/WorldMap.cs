/*
 * Builds one playable farm world. Awake fixes a 3×3 layout and creates the data-bound context.
 * Start then lays out tile art from RegionInfo's tile set, with the crop tile at the centre,
 * random quarter turns and optional side panels. It then spawns the crop simulation, builds the
 * CropGrid that ties simulation and farm info together, and registers that grid in
 * WorldsManager.Farms until OnDestroy removes it. RegionInfo and FarmInfo must be assigned before
 * Start runs, as WorldsManager.SpawnWorld does right after instantiating.
 */
using System.Collections.Generic;
using DG.Tweening;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;
using Random = UnityEngine.Random;

public class WorldMapContext : Context
{
	/// <summary>
	/// A bindable Property rather than a plain field, so bound UI is notified when Start assigns
	/// the crop.
	/// </summary>
	private readonly Property<CropGrid> cropProperty = new Property<CropGrid>();

	public CropGrid Crop
	{
		get
		{
			return this.cropProperty.Value;
		}

		set
		{
			this.cropProperty.Value = value;
		}
	}
}

public class WorldMapTile : MonoBehaviour
{
    public Vector2i WorldGridPosition;
}

public class WorldMap : MonoBehaviour
{
    public int Index;
    public AvatarOutfit AvatarOutfit;

    private WorldMapContext worldMapContext;
    public WorldMapContext Context
    {
        get { return worldMapContext; }
    }

    public FarmInfoConfig FarmInfo;
    public RegionInfo RegionInfo;

	private WeatherSystem weatherSystem;
    public WeatherSystem Weather
    {
	    get { return weatherSystem; }
    }

	/// <summary>
	/// World units per tile, used for tile placement, CenterPos, the simulation offset and the
	/// shadow projector size.
	/// </summary>
	public float WorldTileSize = 10.0f;

	/// <summary>
	/// Read only for the cloud-shadow projector size; the tile layout itself uses MapWidth and
	/// MapHeight.
	/// </summary>
	public int GeneratedMapSize = 3;
	public bool SpawnMapEdges = true;

	/// <summary>
	/// Also indexed in step with TileOffsets, so side panel i gets angle i.
	/// </summary>
	private static float[] TileAngles = new float[] { 0.0f, 90.0f, 180.0f, 270.0f };
	/// <summary>
	/// With the default 10-unit tiles the 3×3 map spans 0–30 on x and z, so these points are the
	/// midpoints of its four edges: (15,0,0), (0,0,15), (15,0,30) and (30,0,15).
	/// </summary>
	private static Vector3[] TileOffsets = new Vector3[]
	{
		new Vector3(1.0f, 0.0f, 0.0f) * 15.0f,
		new Vector3(0.0f, 0.0f, 1.0f) * 15.0f,
		new Vector3(1.0f, 0.0f, 2.0f) * 15.0f,
		new Vector3(2.0f, 0.0f, 1.0f) * 15.0f
	};

	/// <summary>
	/// Null until Start assigns Context.Crop; Context itself exists only after Awake.
	/// </summary>
	public CropGrid Crop
	{
		get { return Context.Crop; }
	}

    public Vector3 CenterPos
    {
        // For a 3×3 map of 10-unit tiles: 3 × 10 × 0.5 = 15, giving position + (15, 0, 15).
        get { return transform.position + new Vector3(MapWidth * WorldTileSize * 0.5f, 0.0f, MapHeight * WorldTileSize * 0.5f); }
    }

    /// <summary>
    /// Both arrays are indexed [x, y]; the first holds the wrapper components, the second the
    /// rotated art child inside each wrapper.
    /// </summary>
    public WorldMapTile[,] WorldTileMap;
    public GameObject[,] WorldTileMapGOs;

    public int MapWidth;
    public int MapHeight;

    private GameObject worldMapTilePrefab;
    public GameObject CropSimPrefab;
    public GameObject CloudShadowsPrefab;
    private GameObject cloudShadowsGO;

    private CropSimulation simulation;

    public CropSimulation Simulation
    {
	    get { return simulation; }
	    set
	    {
		    simulation = value;
	    }
    }

    private void Awake()
	{
        // Overrides any inspector values, so every world is 3×3.
        MapWidth = 3;
        MapHeight = 3;
		
        // The wrapper prefab must carry a WorldMapTile component, because AddWorldTile reads it
        // without a null check.
        worldMapTilePrefab = Resources.Load<GameObject>("WorldTile");

	    weatherSystem = GetComponent<WeatherSystem>();

	    // Created here so Context is ready before Start or any other object reads Crop.
	    worldMapContext = new WorldMapContext();
	}
	
	private void Start ()
	{
		GenerateMap();

	    GameObject go = Instantiate(CropSimPrefab);
	    go.transform.SetParent(transform);
	    // With 10-unit tiles this is (10.5, 0, 10.5), just inside the corner of the centre tile,
	    // which spans 10–20.
	    go.transform.localPosition = new Vector3(WorldTileSize + 0.5f, 0.0f, WorldTileSize + 0.5f);
	    Simulation = go.GetComponent<CropSimulation>();

	    // The simulation must exist first because the grid takes it, and Setup then receives the
	    // finished grid.
	    Context.Crop = new CropGrid(Simulation, RegionInfo, new FarmInfoContext(FarmInfo), 10, 10);
	    Context.Crop.Index = Index;
	    Simulation.Setup(Crop, RegionInfo);
		// The shared Farms list feeds the region win and fail checks.
		WorldsManager.Instance.Farms.Add(Crop);

	    cloudShadowsGO = Instantiate(CloudShadowsPrefab);
	    cloudShadowsGO.transform.SetParent(transform);

	    Projector proj = cloudShadowsGO.GetComponentInChildren<Projector>();

	    // Raises the projector by half its far clip distance above the map centre.
	    cloudShadowsGO.transform.position = CenterPos + Vector3.up * proj.farClipPlane * 0.5f;

		// 3 × 10 × 0.5 + 5 = 20, which covers the 15-unit half-extent with a 5-unit margin.
		proj.orthographicSize = (GeneratedMapSize * WorldTileSize * 0.5f) + 5.0f;

		ActiveSetter actSetter = cloudShadowsGO.GetComponent<ActiveSetter>();
	    // Bindings are refreshed by hand now that the crop exists.
	    actSetter.OnContextChanged();

		ActiveSetter actSetter2 = GetComponent<ActiveSetter>();
	    actSetter2.OnContextChanged();

	    // SpawnWorld switches to the first world before its Start runs, so the transition may have
	    // committed a null crop. Replaying the switch pushes the real crop; if a transition is
	    // still running, SwitchWorld only logs and returns.
	    if (WorldsManager.Instance.CurrentWorld == this)
			WorldsManager.Instance.SwitchWorld(WorldsManager.Instance.CurrentWorldIndex);
	}

    private void OnDestroy()
    {
	    WorldsManager.Instance.Farms.Remove(Crop);
    }

	void GenerateMap()
	{
	    WorldTileMap = new WorldMapTile[MapWidth, MapHeight];
	    WorldTileMapGOs = new GameObject[MapWidth, MapHeight];

		// Integer division puts the crop tile at the centre: 3 / 2 = 1, so (1, 1).
		Vector2i cropTileLoc = new Vector2i(MapWidth / 2, MapHeight / 2);

	    // A working copy, so each distinct tile prefab is used once before any repeats.
	    List<GameObject> uniqueTiles = new List<GameObject>();
		for (int i = 0; i < RegionInfo.TileSet.Tiles.Count; i++)
	    {
		    uniqueTiles.Add(RegionInfo.TileSet.Tiles[i]);
	    }

		for (int x = 0; x < MapWidth; x++)
		{
			for (int y = 0; y < MapHeight; y++)
			{
			    GameObject tilePrefab;

			    if (x == cropTileLoc.x && y == cropTileLoc.y)
			    {
			        tilePrefab = RegionInfo.TileSet.CropTile;
			    }
			    else
			    {
			        // With 8 non-crop cells and, for example, 5 tiles in the set, the first 5
			        // cells draw without replacement and the last 3 pick from the full list, so
			        // repeats are possible.
			        if (uniqueTiles.Count > 0)
			        {
			            int tileIndex = Random.Range(0, uniqueTiles.Count);

			            tilePrefab = uniqueTiles[tileIndex];

			            uniqueTiles.RemoveAt(tileIndex);
			        }
			        else
			        {
			            tilePrefab = RegionInfo.TileSet.Tiles[Random.Range(0, RegionInfo.TileSet.Tiles.Count)];
			        }
			    }

			    AddWorldTile(tilePrefab, new Vector2i(x, y), TileAngles[Random.Range(0, TileAngles.Length)]);
			}
		}

		// Side border levels
		if (SpawnMapEdges)
		{
		    // Each of the four placements removes one entry, so SidePanels must hold at least four
		    // prefabs.
		    List<GameObject> tempPanels = new List<GameObject>(RegionInfo.TileSet.SidePanels);

			for (var i = 0; i < TileOffsets.Length; i++)
			{
				float angle = TileAngles[i];
				Vector3 pos = TileOffsets[i];

			    int myTilePrefabIndex = Random.Range(0, tempPanels.Count);

			    var prefab = tempPanels[myTilePrefabIndex];
			    tempPanels.RemoveAt(myTilePrefabIndex);

			    GameObject go = Instantiate(prefab);
			    go.transform.SetParent(transform);
			    go.transform.localPosition = pos;
			    // Turned half a turn past its TileAngles entry, giving 180, 270, 360 and 450
			    // degrees.
			    go.transform.localRotation = Quaternion.Euler(0.0f, angle + 180.0f, 0.0f);

			    AudioSource src = go.GetComponentInChildren<AudioSource>();
			    if (src != null)
			    {
			        Vector3 srcPos = src.transform.localPosition;
			        // Drops the sound source to local height zero while keeping its x and z.
			        srcPos.y = 0.0f;
			        src.transform.localPosition = srcPos;
			    }
			}
		}
	}

	Vector3 GetWorldTilePos(Vector2i tilePos)
	{
		// Returns the cell centre: tile (2, 1) with size 10 gives (25, 0, 15).
		float hoffset = WorldTileSize * 0.5f;
		var pos = new Vector3(tilePos.x * WorldTileSize + hoffset, 0.0f,
			tilePos.y * WorldTileSize + hoffset);
		return pos;
	}

	void AddWorldTile(GameObject prefab, Vector2i worldPos, float angle)
	{
	    GameObject go = Instantiate(worldMapTilePrefab);

	    WorldMapTile tile = go.GetComponent<WorldMapTile>();
	    tile.WorldGridPosition = worldPos;
		WorldTileMap[worldPos.x, worldPos.y] = tile;

		GameObject child = Instantiate(prefab);
	    child.transform.SetParent(go.transform);
	    child.transform.localPosition = Vector3.zero;
		// The rotation goes on the art child, so the wrapper stays aligned to the grid.
		child.transform.localRotation = Quaternion.Euler(0.0f, angle, 0.0f);

	    // Assumes the art's first child has a MeshFilter. Assigning a copy of sharedMesh gives
	    // this tile its own mesh, so per-tile changes do not touch the shared asset.
	    MeshFilter childFilter = child.transform.GetChild(0).GetComponent<MeshFilter>();
	    childFilter.mesh = Instantiate(childFilter.sharedMesh);

	    AudioSource src = child.GetComponentInChildren<AudioSource>();
	    if (src != null)
	    {
	        Vector3 srcPos = src.transform.localPosition;
	        srcPos.y = 0.0f;
	        src.transform.localPosition = srcPos;
	    }

		WorldTileMapGOs[worldPos.x, worldPos.y] = child;

	    go.transform.SetParent(transform);
	    // Set after parenting, so the position is relative to this world.
	    go.transform.localPosition = GetWorldTilePos(worldPos);
    }

}
