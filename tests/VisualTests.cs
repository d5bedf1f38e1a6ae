/*
 * Tests that boot a test scene, start a region through one shared helper, step frames until
 * states, tweens or transitions settle, and then check what is drawn or heard against values
 * worked out in the test. The areas covered are world and tile layout, camera poses, crop, fog,
 * selection and outline meshes, edge stitching, day-night lighting, weather, the menu farm, flick
 * switching, particle emission, avatars and audio. Near compares vectors and colours within a
 * tolerance. BaseName strips Unity's clone suffix so that instances can be matched to asset names.
 * Most tests go through StartRiverFlats, which seeds Random so that tile and outfit choices repeat
 * from run to run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalnoNor.Framework;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>The farm worlds' visuals, the camera, weather and day, avatars and audio.</summary>
public class VisualTests
{
	/// <summary>Starts RiverFlats (two farms, no tutorial) as the region list does and waits until the first world is current.</summary>
	static WorldsManager StartRiverFlats(bool boot = true)
	{
		// Passing false lets a test that has already booted and moved through the menus reuse its
		// scene instead of booting again.
		if (boot)
			TestScene.Boot();
		// The fixed seed makes the random tile art and the generated outfit the same on every run,
		// and the layout and avatar checks depend on that.
		Random.InitState(11);
		GameManager.Instance.StartRegion(GameManager.Instance.Levels[0].Regions[1]);
		TestScene.WaitFor("FarmSelectState");
		WorldsManager wm = WorldsManager.Instance;
		// Waits at most 300 frames for a current world with no transition running, so a stuck
		// start fails the assert instead of hanging the test.
		Assert.True(Frames.RunUntil(() => wm.CurrentWorld != null && !wm.IsTransitioning, 300));
		return wm;
	}

	/// <summary>
	/// Vectors are compared by the length of their difference, with a default tolerance of 1e-3.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tol = 1e-3f)
	{
		Assert.True((expected - actual).magnitude < tol, "expected " + expected + ", got " + actual);
	}

	static void Near(Color expected, Color actual, float tol = 1e-3f)
	{
		// Colours are compared by the sum of the absolute channel differences, alpha included, so
		// a tolerance of 0.02 allows about 0.005 of error in each of the four channels.
		Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) + Mathf.Abs(expected.a - actual.a) < tol,
			"expected " + expected + ", got " + actual);
	}

	static string BaseName(Object o)
	{
		// Instantiated objects carry a "(Clone)" suffix; removing it lets instances be compared to
		// the names of the assets they came from.
		return o.name.Replace("(Clone)", "");
	}

	[Fact]
	public void WorldsLayOutTheirMapsSideBySideAndStayWhenSwitching()
	{
		WorldsManager wm = StartRiverFlats();
		Assert.Equal(2, wm.Worlds.Count);
		Assert.Equal(2, wm.Farms.Count);
		RegionTileSet set = wm.Worlds[0].RegionInfo.TileSet;
		Vector3[] panelSpots = { new Vector3(15, 0, 0), new Vector3(0, 0, 15), new Vector3(15, 0, 30), new Vector3(30, 0, 15) };
		for (int i = 0; i < 2; i++)
		{
			WorldMap w = wm.Worlds[i];
			// World i sits at (45i, 0, -45i), so the second world is at (45, 0, -45).
			Near(new Vector3(45 * i, 0, -45 * i), w.transform.position);
			var names = new List<string>();
			for (int x = 0; x < 3; x++)
				for (int y = 0; y < 3; y++)
				{
					// The 3x3 tiles are 10 units wide, and each sits at its centre: tile (2,1) is
					// at (25, 0, 15).
					Near(new Vector3(5 + 10 * x, 0, 5 + 10 * y), w.WorldTileMap[x, y].transform.localPosition);
					GameObject art = w.WorldTileMapGOs[x, y];
					// Tile art may only turn by whole quarter turns; rounding first absorbs float
					// noise such as 89.9999.
					Assert.Equal(0, (int)System.Math.Round(art.transform.localEulerAngles.y) % 90);
					// The centre slot must hold the tile set's crop tile, while the eight outer
					// tiles are collected for the name check below.
					if (x == 1 && y == 1)
						Assert.Equal(set.CropTile.name, BaseName(art));
					else
						names.Add(BaseName(art));
				}
			// Each region tile is used once before any repeats.
			Assert.Equal(set.Tiles.Select(t => t.name).OrderBy(n => n), names.Distinct().OrderBy(n => n));
			// Panels are picked from the world's direct children by base name and kept in child
			// order, so panelSpots also fixes the order the children must come in.
			Transform[] panels = w.transform.Cast<Transform>().Where(t => set.SidePanels.Any(p => p.name == BaseName(t))).ToArray();
			Assert.Equal(4, panels.Length);
			for (int p = 0; p < 4; p++)
			{
				Near(panelSpots[p], panels[p].localPosition);
				// Panel p must face (90p + 180) mod 360, which is 180, 270, 0 and 90 for p = 0 to
				// 3.
				Assert.Equal((p * 90 + 180) % 360, (int)System.Math.Round(panels[p].localEulerAngles.y) % 360);
			}
			Near(new Vector3(10.5f, 0, 10.5f), w.Simulation.transform.localPosition);
			Assert.Equal(10, w.Crop.Width);
			Assert.Same(w.Crop, wm.Farms[i]);
			Transform clouds = w.transform.Find("CloudShadows(Clone)");
			Projector projector = clouds.GetComponentInChildren<Projector>();
			// The cloud shadow object sits above the world centre at half the projector's far clip
			// distance; for example, a far clip of 40 would place it 20 up.
			Near(w.CenterPos + Vector3.up * projector.farClipPlane * 0.5f, clouds.position);
			Assert.Equal(20f, projector.orthographicSize);
		}
		// The first world's centre, (15, 0, 15), is the middle of its 30 by 30 tile map.
		Near(new Vector3(15, 0, 15), wm.Worlds[0].CenterPos);

		wm.GotoNextWorld();
		Assert.True(Frames.RunUntil(() => !wm.IsTransitioning, 100));
		Assert.Same(wm.Worlds[1], wm.CurrentWorld);
		// WorldIndex reads 2 while Worlds[1] is current, one above its list index.
		Assert.Equal(2, GameStateMachine.Instance.WorldIndex);
		Assert.Same(wm.Worlds[1].Crop, GameStateMachine.Instance.CurrentCrop);
		// The world that was left must still exist, and it keeps its place at the origin.
		Assert.True(wm.Worlds[0] != null);
		Near(Vector3.zero, wm.Worlds[0].transform.position);
	}

	[Fact]
	public void CameraTweensToTheWorldThenTopViewForMonitoringAndBack()
	{
		WorldsManager wm = StartRiverFlats();
		CameraController cam = Camera.main.GetComponent<CameraController>();
		Vector3 focus = wm.Worlds[0].CenterPos + wm.TweenToWorldCenterOffset;
		Quaternion angle = Quaternion.Euler(40, 45, 0);
		Assert.False(cam.IsTweening);
		// Before any tween, the camera sits 110 units back from the focus along a view pitched 40
		// degrees and turned 45 degrees.
		Near(focus - angle * Vector3.forward * 110, cam.transform.position);

		GameStateMachine gsm = GameStateMachine.Instance;
		gsm.FarmSelectState.SelectFarm();
		TestScene.WaitFor("FarmIntroState");
		gsm.FarmIntroState.Close();
		TestScene.WaitFor("MainGameState");
		gsm.ControlSelector.GotoMonitor();
		TestScene.WaitFor("MonitorState");
		Assert.True(Frames.RunUntil(() => !cam.IsTweening, 60));
		Near(Vector3.down, cam.transform.forward);
		// In the monitor view the camera looks straight down from 110 units above the same focus
		// point.
		Near(focus + Vector3.up * 110, cam.transform.position, 0.01f);

		gsm.MonitorState.Done();
		TestScene.WaitFor("MainGameState");
		Assert.True(Frames.RunUntil(() => !cam.IsTweening, 60));
		Near(angle * Vector3.forward, cam.transform.forward);
		// Leaving the monitor view restores the angled direction and distance.
		Near(focus - angle * Vector3.forward * 110, cam.transform.position, 0.01f);
	}

	[Fact]
	public void CropIsDrawnAsOneMeshPerColumnWithStateColoursUnderFog()
	{
		WorldsManager wm = StartRiverFlats();
		CropSimulation sim = wm.CurrentWorld.Simulation;
		CropGrid crop = sim.Crop;
		Transform cropRenderer = sim.transform.Find("CropRenderer"), fog = sim.transform.Find("Fog");
		// Each crop column x is a child named "Row x" with its own mesh.
		Mesh Row(Transform parent, int x) => parent.Find("Row " + x).GetComponent<MeshFilter>().sharedMesh;
		// Builds the expected column from scratch: the cached mesh of each drawn tile's stage is
		// shifted by (x, 0, y), and every vertex is coloured with r = clamped visible severity, g
		// = 1 when selected, and b = 1 when monitored or 0.5 when not.
		void CheckColumn(int x)
		{
			var verts = new List<Vector3>();
			var colors = new List<Color>();
			int fogTiles = 0;
			for (int y = 0; y < crop.Height; y++)
			{
				CropTile tile = crop.GridTiles[x, y];
				// Fog is counted before the skip below, so an unmonitored tile counts as fog even
				// when it is not drawn.
				if (!tile.IsMonitored)
					fogTiles++;
				if (tile.TileInfo == null || tile.IsRemoved || (tile.GrowthStage == -1 && !tile.IsMonitored))
					continue;
				// RougeSprout tiles always use the stage 0 prefab, whatever their growth stage.
				CachedMeshInfo stageMesh = MeshDataCache.GetMesh(tile.TileInfo.GetPrefab(tile.TileType == CropTileType.RougeSprout ? 0 : tile.GrowthStage));
				verts.AddRange(stageMesh.vertices.Select(v => v + new Vector3(x, 0, y)));
				colors.AddRange(stageMesh.vertices.Select(v => new Color(Mathf.Clamp01(tile.VisibleSeverity), tile.IsSelected ? 1 : 0, tile.IsMonitored ? 1 : 0.5f)));
			}
			Assert.Equal(verts, Row(cropRenderer, x).vertices);
			Assert.Equal(colors, Row(cropRenderer, x).colors);
			Mesh fogMesh = Row(fog, x);
			// Each fogged tile adds one quad of four vertices, so three unmonitored tiles give 12
			// vertices.
			Assert.Equal(4 * fogTiles, fogMesh.vertexCount);
			if (fogTiles > 0)
			{
				Assert.All(fogMesh.vertices, v => Assert.Equal(0f, v.y, 4));
				// The first fog quad is 1.45 wide in x, which is wider than the one-unit spacing
				// used for crop tiles.
				Assert.Equal(1.45f, fogMesh.vertices.Take(4).Max(v => v.x) - fogMesh.vertices.Take(4).Min(v => v.x), 4);
			}
		}

		Assert.Equal(crop.Width, cropRenderer.childCount);
		for (int x = 0; x < crop.Width; x++)
			CheckColumn(x);

		// Monitoring a debris or sprout tile lifts its fog and draws it; selecting it rebuilds its column alone.
		Vector2i pos = crop.AllTiles.First(t => t.TileInfo != null).Position;
		// ExploreArea is a coroutine; the 120 frames that follow let it finish.
		CoroutineHelper.Instance.StartCoroutine(sim.ExploreArea(pos));
		TestScene.Run(120);
		Assert.True(crop.GridTiles[pos.x, pos.y].IsMonitored);
		for (int x = 0; x < crop.Width; x++)
			CheckColumn(x);
		// After exploring, this column holds fewer than ten fog quads.
		Assert.True(Row(fog, pos.x).vertexCount < 40);

		// With a width of 10, adding 5 always lands on another column. Clearing that column's fog
		// by hand and finding it still empty after the selection shows that only the selected
		// tile's column was rebuilt.
		int other = (pos.x + 5) % crop.Width;
		Row(fog, other).Clear();
		sim.SelectTile(pos, true);
		Frames.Step();
		CheckColumn(pos.x);
		Assert.Contains(Row(cropRenderer, pos.x).colors, c => c.g == 1);
		Assert.Equal(0, Row(fog, other).vertexCount);

		// The fog override reaches the material the columns are drawn with.
		cropRenderer.GetComponent<CropMaterial>().FogOverride = 1;
		// Each row's shared material must pick up the override value through its _ShowInfo float.
		for (int x = 0; x < crop.Width; x++)
			Assert.Equal(1f, cropRenderer.Find("Row " + x).GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_ShowInfo"));
	}

	[Fact]
	public void SelectedTilesAreDrawnAsOneQuadEach()
	{
		WorldsManager wm = StartRiverFlats();
		CropSimulation sim = wm.CurrentWorld.Simulation;
		Mesh mesh = sim.transform.Find("SelectedTiles").GetComponent<MeshFilter>().sharedMesh;
		// Two selected tiles give two quads of four vertices each.
		sim.ToggleTileSelected(new Vector2i(1, 1));
		sim.ToggleTileSelected(new Vector2i(1, 2));
		// Every quad uses the triangles (0,2,1) and (2,0,3), offset by 4 for each further quad.
		Assert.Equal(new[] { 0, 2, 1, 2, 0, 3, 4, 6, 5, 6, 4, 7 }, mesh.triangles);
		// A quad spans its tile's coordinates plus or minus half a unit: tile (1,1) starts at
		// (0.5, 0, 0.5), and vertex 6, the third corner of tile (1,2), is at (1.5, 0, 2.5).
		Near(new Vector3(0.5f, 0, 0.5f), mesh.vertices[0]);
		Near(new Vector3(1.5f, 0, 2.5f), mesh.vertices[6]);
		Assert.All(mesh.normals, n => Near(Vector3.up, n));
		Assert.All(mesh.colors, c => Assert.Equal(sim.SelectedTilesColor, c));

		// A second toggle deselects (1,1), so the rebuilt mesh holds only (1,2), whose first
		// corner is (0.5, 0, 1.5).
		sim.ToggleTileSelected(new Vector2i(1, 1));
		Assert.Equal(4, mesh.vertexCount);
		Near(new Vector3(0.5f, 0, 1.5f), mesh.vertices[0]);
	}

	[Fact]
	public void OutlineMarksTheBorderOfTheSelectionAndCoversItFacingUp()
	{
		WorldsManager wm = StartRiverFlats();
		CropGrid crop = wm.CurrentCrop;
		GameObject go = new GameObject("Outline");
		go.AddComponent<MeshFilter>();
		OutlineMeshRenderer outline = go.AddComponent<OutlineMeshRenderer>();
		outline.SetCrop(crop);
		// The tiles are marked selected on the grid first, and then the outline is told which
		// tiles changed; one frame is stepped before the mesh is read.
		crop.GridTiles[1, 1].IsSelected = true;
		crop.GridTiles[2, 1].IsSelected = true;
		outline.UpdateTile(new Vector2i(1, 1));
		outline.UpdateTile(new Vector2i(2, 1));
		Frames.Step();

		Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
		// Two neighbouring tiles give 8 vertices, spanning x from 0.5 to 2.5 and raised 0.1 above
		// the ground.
		Assert.Equal(8, mesh.vertexCount);
		Assert.All(mesh.vertices, v => Assert.Equal(0.1f, v.y, 4));
		Assert.Equal(0.5f, mesh.vertices.Min(v => v.x), 4);
		Assert.Equal(2.5f, mesh.vertices.Max(v => v.x), 4);
		Assert.All(mesh.normals, n => Near(Vector3.up, n));

		// The private edgeMap field is read by reflection to see which borders were recorded for
		// each tile.
		EdgeMap edges = (EdgeMap)typeof(OutlineMeshRenderer).GetField("edgeMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(outline);
		// Tile (1,1) has a selected neighbour to its right, so Right is not a border there. Tile
		// (1,0), which is unselected, records no edges.
		Assert.Equal((byte)(Edges.Up | Edges.Down | Edges.Left), edges.GetValue(new Vector2i(1, 1)));
		Assert.Equal((byte)(Edges.Up | Edges.Down | Edges.Right), edges.GetValue(new Vector2i(2, 1)));
		Assert.Equal(0, edges.GetValue(new Vector2i(1, 0)));
	}

	[Fact]
	public void EdgeStitcherAveragesColoursAndNormalsOnTheSharedBorder()
	{
		// Each piece has two vertices. Vertex 0 is at local x = edgeX, so the left piece at
		// (5,0,1) and the right piece at 10 - 5 meet at the same world point. Vertex 1 sits at
		// each piece's own origin and is not shared.
		GameObject Piece(Vector3 position, float edgeX, Color color, Vector3 normal)
		{
			GameObject go = new GameObject("Piece");
			go.transform.position = position;
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh
			{
				vertices = new[] { new Vector3(edgeX, 0, 1), new Vector3(0, 0, 1) },
				colors = new[] { color, color },
				normals = new[] { normal, normal },
			};
			return go;
		}
		GameObject left = Piece(Vector3.zero, 5, Color.red, Vector3.up);
		GameObject right = Piece(new Vector3(10, 0, 0), -5, Color.blue, Vector3.right);
		EdgeStitcher.StitchObjects(left, right);

		foreach (GameObject go in new[] { left, right })
		{
			Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
			// The shared vertex gets the average of red and blue, (0.5, 0, 0.5) with alpha 1, on
			// both pieces.
			Near(new Color(0.5f, 0, 0.5f), mesh.colors[0]);
			// Normals are averaged but not renormalised: (up + right) / 2 is (0.5, 0.5, 0).
			Near((Vector3.up + Vector3.right) * 0.5f, mesh.normals[0]);
		}
		// The vertices away from the border keep their own colour and normal.
		Assert.Equal(Color.red, left.GetComponent<MeshFilter>().sharedMesh.colors[1]);
		Assert.Equal(Vector3.right, right.GetComponent<MeshFilter>().sharedMesh.normals[1]);
	}

	[Fact]
	public void EndOfTurnDayMovesSunAndAmbientByTheKeyFramesAndBackgroundFollowsTheTileSet()
	{
		WorldsManager wm = StartRiverFlats();
		Bot.IsPlaying = false;
		DayNightCycle day = GameObject.Find("Sun").GetComponent<DayNightCycle>();
		TimeOfDayData.KeyFrame[] keys = Resources.Load<TimeOfDayData>("Lighting/SunTimeOfDay").KeyFrames;
		GameStateMachine.Instance.FarmSelectState.EndStage();
		// Runs until the clock passes 1900, which is then expected during the end of turn.
		Assert.True(Frames.RunUntil(() => day.CurrentTime > 1900, 100));
		Assert.Equal("EndTurnState", GameStateMachine.Instance.StateName);

		// Between the 1800 and the (wrapped) 0 key frames.
		float time = day.CurrentTime, f = (time - 1800) / 600;
		Assert.Equal(Mathf.Lerp(keys[3].AmbientIntensity, keys[0].AmbientIntensity, f), RenderSettings.ambientIntensity, 3);
		Near(Color.Lerp(keys[3].AmbientTint, keys[0].AmbientTint, f), RenderSettings.ambientLight);
		Assert.Equal(Mathf.Lerp(keys[3].SunIntensity, keys[0].SunIntensity, f), day.GetComponent<Light>().intensity, 3);
		// The sun's pitch falls as time goes on and is clamped. At 1900, (1300/1200)*150 + 15 =
		// 177.5, giving a pitch of 2.5; from 1920 on the clamp gives a pitch of 0.
		float pitch = 180 - Mathf.Min(180, (time - 600) / 1200 * 150 + 15);
		Near(Quaternion.Euler(pitch, 315, 0) * Vector3.forward, day.transform.forward);

		TestScene.WaitFor("FarmSelectState", 2000);
		TestScene.Run(200);
		// Once the turn is over, the clock rests at 1200. There the key frame 2 ambient applies,
		// and (600/1200)*150 + 15 = 90 gives a pitch of 90.
		Assert.Equal(1200f, day.CurrentTime);
		Assert.Equal(keys[2].AmbientIntensity, RenderSettings.ambientIntensity, 3);
		Near(Quaternion.Euler(90, 315, 0) * Vector3.forward, day.transform.forward);

		RegionTileSet set = wm.CurrentWorld.RegionInfo.TileSet;
		Material gradient = BackgroundGradient.Instance.GetComponent<MeshRenderer>().sharedMaterial;
		// The background gradient's two colours come from the current world's tile set, checked
		// within 0.01.
		Near(set.BackgroundGradientTop, gradient.GetColor("_Color0"), 0.01f);
		Near(set.BackgroundGradientBottom, gradient.GetColor("_Color1"), 0.01f);

		// A pair across midnight, 2100 (ambient 0) to 300 (ambient 1), spans 600 on both sides of it.
		Resources.Load<TimeOfDayData>("Lighting/SunTimeOfDay").KeyFrames = new[] { new TimeOfDayData.KeyFrame { Time = 300 },
			new TimeOfDayData.KeyFrame { Time = 1200 }, new TimeOfDayData.KeyFrame { Time = 2100, AmbientIntensity = 0 } };
		// Ambient runs from 0 at 2100 to 1 at 300. At 2300 it is (2600 mod 2400)/600 = 1/3, and at
		// 100 it is 400/600 = 2/3.
		foreach (float clock in new[] { 2300f, 100f })
		{
			day.CurrentTime = clock;
			// One frame is enough for a clock set by hand to reach the render settings.
			TestScene.Run(1);
			Assert.Equal((clock + 300) % 2400 / 600, RenderSettings.ambientIntensity, 3);
		}
	}

	[Fact]
	public void WeatherPlaysAndClearsRainAndItsTint()
	{
		WorldsManager wm = StartRiverFlats();
		WeatherSystem weather = wm.CurrentWorld.Weather;
		RainPlane plane = weather.RainSystem;
		// The rain plane mesh holds 18 quads of four vertices.
		Assert.Equal(18 * 4, plane.GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Material material = plane.GetComponent<MeshRenderer>().sharedMaterial;
		ParticleSystem splashes = weather.RainSplashes.SplashParticles;
		DayNightCycle day = GameObject.Find("Sun").GetComponent<DayNightCycle>();
		WeatherData rain = Resources.Load<WeatherData>("WeatherData/Rain");

		weather.PlayWeatherEffect(rain);
		// A baseline count is taken so that only the splashes emitted during this run are counted.
		int splashed = splashes.EmittedCount;
		TestScene.Run(150);
		Assert.True(weather.Rain > 0.9f);
		// The alpha clip and the colour both follow the current Rain amount between the plane's
		// minimum and maximum.
		Assert.Equal(Mathf.Lerp(plane.MinAlphaClip, plane.MaxAlphaClip, weather.Rain), material.GetFloat("_AlphaClip"), 3);
		Near(Color.Lerp(plane.ColorMin, plane.ColorMax, weather.Rain), material.GetColor("_Color"));
		// More than 150 splashes over 150 frames means more than one per frame on average.
		Assert.True(splashes.EmittedCount - splashed > 5 * 30);
		Assert.Contains("Rain", AudioManager.Instance.GetComponent<AudioSource>().Played);
		Near(rain.AmbientTint, day.WeatherAmbientTint, 0.05f);
		Assert.Equal(rain.AmbientTintAmount, day.WeatherAmbientTintAmount, 1);
		Assert.Equal(day.WeatherAmbientTint, BackgroundGradient.Instance.Tint);

		weather.ClearWeatherEffect();
		TestScene.Run(300);
		Assert.True(weather.Rain < 0.01f);
		// After clearing, the splashes component is disabled, and ten more frames add no
		// emissions.
		Assert.False(weather.RainSplashes.enabled);
		splashed = splashes.EmittedCount;
		TestScene.Run(10);
		Assert.Equal(splashed, splashes.EmittedCount);
		Assert.Equal(0f, day.WeatherAmbientTintAmount, 2);
	}

	[Fact]
	public void MenuFarmTweensInOnTheMenusAndOutOfTheWay()
	{
		TestScene.Boot();
		BackgroundMenuFarm farm = GameManager.Instance.BackgroundFarm;
		// Before the menus, the menu farm is parked 20 units below the origin.
		Near(new Vector3(0, -20, 0), farm.transform.position);
		GameStateMachine.Instance.TransitionTo("MainMenuState");
		TestScene.WaitFor("MainMenuState");
		GameStateMachine.Instance.MainMenuState.Play();
		TestScene.WaitFor("LevelSelectState");
		TestScene.Run(100);
		Near(Vector3.zero, farm.transform.position);

		// Starting a region hides the menu farm, and going back to region select shows it again.
		StartRiverFlats(false);
		Assert.False(farm.gameObject.activeSelf);
		GameStateMachine.Instance.FarmSelectState.BackToRegionSelect();
		TestScene.WaitFor("RegionSelectState");
		Assert.True(farm.gameObject.activeSelf);

		// TweenOut moves the farm back to its parked spot and then deactivates it.
		farm.TweenOut();
		TestScene.Run(100);
		Assert.False(farm.gameObject.activeSelf);
		Near(new Vector3(0, -20, 0), farm.transform.position);
	}

	[Fact]
	public void FlickingSwitchesToTheNextOrPreviousFarm()
	{
		WorldsManager wm = StartRiverFlats();
		GameObject go = new GameObject("FarmSelectCamera");
		// The object stays inactive until the private gesture field is set by reflection, so the
		// component's Awake and OnEnable run only once the gesture is in place.
		go.SetActive(false);
		FlickGesture flick = go.AddComponent<FlickGesture>();
		FarmSelectCamera farmSelect = go.AddComponent<FarmSelectCamera>();
		typeof(FarmSelectCamera).GetField("flickGesture", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(farmSelect, flick);
		go.SetActive(true);

		// A leftward flick moves to the next world and a rightward one moves back; the small y
		// parts of the flicks do not change that.
		flick.Flick(new Vector2(-300, 10));
		Assert.True(Frames.RunUntil(() => !wm.IsTransitioning, 100));
		Assert.Same(wm.Worlds[1], wm.CurrentWorld);
		flick.Flick(new Vector2(300, -10));
		Assert.True(Frames.RunUntil(() => !wm.IsTransitioning, 100));
		Assert.Same(wm.Worlds[0], wm.CurrentWorld);
	}

	[Fact]
	public void ApplyingAControlEmitsItsEffectOrCropSpray()
	{
		WorldsManager wm = StartRiverFlats();
		CropGrid crop = wm.CurrentCrop;
		var tiles = new List<CropTile> { crop.GridTiles[2, 3], crop.GridTiles[5, 6] };
		// Index i pairs each control with the particle system checked below: ClearDebris with
		// DustPuff, and BtSpray with CropSpray.
		var infos = new[] { "ClearDebris", "BtSpray" }.Select(n => Resources.Load<CropControlInfo>("CropIssueControls/" + n)).ToArray();
		foreach (CropControlInfo info in infos)
			CoroutineHelper.Instance.StartCoroutine(new ControlInstance(crop, info) { Tiles = tiles }.ApplyControl(false));
		TestScene.Run(30);

		// Each system must emit once per tile, at that tile's world position, in the control's
		// effect colour.
		ParticleSystem[] systems = { ParticleManager.Instance.GetSystem("DustPuff"), ParticleManager.Instance.GetSystem("CropSpray") };
		for (int i = 0; i < 2; i++)
		{
			Assert.Equal(2, systems[i].EmittedCount);
			for (int t = 0; t < 2; t++)
			{
				Near(tiles[t].WorldPosition, systems[i].EmittedParams[t].position);
				Near(infos[i].ParticleEffectColor, systems[i].EmittedParams[t].startColor, 0.02f);
			}
		}
		// Neither control may trigger the seed sparkle.
		Assert.Equal(0, ParticleManager.Instance.GetSystem("SeedSparkle").EmittedCount);
	}

	[Fact]
	public void FarmersGetAndShowAnOutfitAndTheGeneratorDressesAndNamesAvatars()
	{
		WorldsManager wm = StartRiverFlats();
		// RiverFlats North's farmer has no outfit asset: one is generated with his world.
		AvatarOutfit outfit = wm.Worlds[0].FarmInfo.Farmer.Outfit;
		// The array follows the ClothingSlot values 0 to 11, since the loop casts i to the slot.
		Sprite[] sprites = { outfit.Head, outfit.Body, outfit.Arms, outfit.Eyes, outfit.Nose, outfit.Mouth, outfit.HeadTop, outfit.Hair, outfit.EyesOverlay, outfit.FacialHair, outfit.Shirt, outfit.ShirtOverlay };
		AvatarArchetype archetype = Resources.Load<AvatarArchetype>("AvatarArchetypes/Default");
		for (int i = 0; i < sprites.Length; i++)
			Assert.Contains(sprites[i], archetype.Clothing.Male.GetSlotList((ClothingSlot)i));
		AvatarOutfitRenderer shown = wm.CharRenderer;
		Assert.Same(outfit.Head, shown.Head.sprite);
		Assert.Same(outfit.FacialHair, shown.FacialHair.sprite);
		Assert.Equal(outfit.SkinColor.Color, shown.Arms.color);
		Assert.Equal(outfit.HairColor.Color, shown.Hair.color);
		Assert.Equal(outfit.ShirtColor.Color, shown.Shirt.color);
		wm.GotoNextWorld();
		Assert.True(Frames.RunUntil(() => !wm.IsTransitioning, 100));
		// Switching worlds changes the shown outfit to the second farmer's.
		Assert.Same(wm.Worlds[1].FarmInfo.Farmer.Outfit.Head, shown.Head.sprite);

		GameObject go = new GameObject("CharacterGenerator");
		// Uses the same inactive wiring as the flick test, so the generator's fields are set
		// before it activates.
		go.SetActive(false);
		CharacterGenerator generator = go.AddComponent<CharacterGenerator>();
		generator.Archetypes = new[] { archetype };
		generator.OutfitRenderer = shown;
		generator.LblName = go.AddComponent<Text>();
		go.SetActive(true);
		Random.InitState(7);
		generator.Randomize();
		// The gender is inferred from whether the shown head is in the female list.
		bool female = archetype.Clothing.Female.Head.Contains(shown.Head.sprite);
		// The label holds the first and last name separated by one space.
		string[] name = generator.LblName.text.Split(' ');
		Assert.Contains(name[0], female ? archetype.Names.FemaleNames : archetype.Names.MaleNames);
		Assert.Contains(name[1], archetype.Names.LastNames);
		Assert.NotNull(shown.ShirtOverlay.sprite);

		Sprite head = shown.Head.sprite;
		// Next and then Prev return to the same head, as do the skin colour steps below.
		generator.NextHead();
		Assert.NotSame(head, shown.Head.sprite);
		generator.PrevHead();
		Assert.Same(head, shown.Head.sprite);
		Color skin = shown.Body.color;
		generator.NextSkinColor();
		Assert.NotEqual(skin, shown.Body.color);
		generator.PrevSkinColor();
		Assert.Equal(skin, shown.Body.color);
		// NextGender flips the gender, which shows up in which list the head comes from.
		generator.NextGender();
		Assert.Equal(!female, archetype.Clothing.Female.Head.Contains(shown.Head.sprite));

		generator.GenerateName(Gender.Female, out string first, out string last);
		Assert.Contains(first, archetype.Names.FemaleNames);
		Assert.Contains(last, archetype.Names.LastNames);
	}

	[Fact]
	public void MusicFollowsTheStateSoundsPlayWithinTheirIntervalAndSettingsReachTheMixer()
	{
		TestScene.Boot();
		// The sources are used by index: 0 plays effects, 1 the game music and 2 the menu music.
		AudioSource[] sources = AudioManager.Instance.GetComponents<AudioSource>();
		Assert.Equal("MenuMusic", sources[2].clip.name);
		TestScene.Run(30);
		Assert.Equal(1f, sources[2].volume, 2);

		WorldsManager wm = StartRiverFlats(false);
		Assert.Equal("GameMusic", sources[1].clip.name);
		Assert.True(sources[1].isPlaying && sources[2].isPlaying);
		// Right after the region starts, both tracks play and the game music is still part way
		// through its fade in.
		Assert.InRange(sources[1].volume, 0.05f, 0.95f);
		TestScene.Run(300);
		// After 300 frames the crossfade is complete, with the game music at full volume and the
		// menu music silent.
		Assert.Equal(1f, sources[1].volume, 2);
		Assert.Equal(0f, sources[2].volume, 2);

		AudioSource sfx = sources[0];
		CropSimulation sim = wm.CurrentWorld.Simulation;
		int played = sfx.Played.Count;
		sim.ToggleTileSelected(new Vector2i(1, 1));
		sim.ToggleTileSelected(new Vector2i(1, 1));
		sim.ToggleTileSelected(new Vector2i(1, 1));
		sim.Crop.AddMoney(1);
		// StartCoroutine runs ExploreArea up to its first yield at once, so Monitor and SpendMoney
		// are recorded without stepping any frames.
		CoroutineHelper.Instance.StartCoroutine(sim.ExploreArea(new Vector2i(4, 4)));
		Assert.Equal(new[] { "SpotSelect", "SpotDeselect", "AddMoney", "Monitor", "SpendMoney" }, sfx.Played.Skip(played));

		played = sfx.Played.Count;
		sim.Crop.HarvestReveal();
		TestScene.Run(60);
		// Over 60 frames the harvest reveal sound must play between 10 and 21 times.
		int reveals = sfx.Played.Skip(played).Count(n => n == "HarvestReveal");
		Assert.InRange(reveals, 10, 21);

		SettingsContext settings = (SettingsContext)TestScene.Get("Settings");
		AudioMixer mixer = Resources.Load<AudioMixer>("Audio/MixMaster");
		settings.ToggleSound();
		settings.ToggleMusic();
		mixer.GetFloat("SFXVolume", out float sfxVolume);
		mixer.GetFloat("MusicVolume", out float musicVolume);
		// Turning sound and music off sets both mixer volumes to -80; turning sound back on
		// restores the effects volume to 0.
		Assert.Equal((-80f, -80f), (sfxVolume, musicVolume));
		settings.ToggleSound();
		mixer.GetFloat("SFXVolume", out sfxVolume);
		Assert.Equal(0f, sfxVolume);
	}
}
