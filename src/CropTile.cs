using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of a CropGrid: what grows there, its real and last-seen damage, the issues on it and
/// the controls covering it. Every change that shows on screen marks the tile's column dirty.
/// </summary>
public class CropTile
{
	private CropGrid crop;
	private Vector2i position;

	private CropTileInfo tileInfo;
	private CropTileType tileType = CropTileType.Empty;
	private int growthStage = -1;
	private bool isRemoved;
	private bool isSelected;
	private bool isMonitored;
	private float severity;
	private float visibleSeverity;

	private List<CropTileIssueInstance> issues = new List<CropTileIssueInstance>();
	private List<ControlInstance> controls = new List<ControlInstance>();

	public CropTile(CropGrid crop, int x, int y)
	{
		this.crop = crop;
		this.position = new Vector2i(x, y);
	}

	public Vector2i Position { get { return position; } }

	// Tile (x, y) sits at the simulation's local (x, 0, y).
	public Vector3 WorldPosition { get { return crop.Sim.transform.TransformPoint(new Vector3(position.x, 0, position.y)); } }

	public CropTileInfo TileInfo { get { return tileInfo; } }

	public CropTileType TileType { get { return tileType; } }

	public void SetTileInfo(CropTileInfo info, CropTileType type)
	{
		tileInfo = info;
		tileType = type;
		crop.TileUpdated(position);
	}

	// -1 means nothing planted yet; such a tile is drawn only once monitored.
	public int GrowthStage
	{
		get { return growthStage; }
		set { growthStage = value; crop.TileUpdated(position); }
	}

	public bool IsRemoved
	{
		get { return isRemoved; }
		set { isRemoved = value; crop.TileUpdated(position); }
	}

	public bool IsSelected
	{
		get { return isSelected; }
		set { isSelected = value; crop.TileUpdated(position); }
	}

	public bool IsMonitored
	{
		get { return isMonitored; }
		set { isMonitored = value; crop.TileUpdated(position); }
	}

	/// <summary>
	/// Real damage, 0..1. While the tile is monitored the player sees it change too.
	/// </summary>
	public float Severity
	{
		get { return severity; }
		set
		{
			severity = value;
			if (isMonitored)
			{
				visibleSeverity = value;
			}
			crop.TileUpdated(position);
		}
	}

	// The damage as last seen by monitoring.
	public float VisibleSeverity
	{
		get { return visibleSeverity; }
		private set { visibleSeverity = value; crop.TileUpdated(position); }
	}

	public float RealYield { get { return 1f - severity; } }

	public float VisibleYield { get { return 1f - visibleSeverity; } }

	public List<CropTileIssueInstance> Issues { get { return issues; } }

	public GameObject TileControlObject { get; set; }

	public bool HasIssue(CropIssueInstance issue)
	{
		for (int i = 0; i < issues.Count; i++)
		{
			if (issues[i].Issue == issue)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Refused on a removed tile, a tile that already has the issue, a stage the issue cannot
	/// infect, or (for a sub issue) a tile its parent is not on. Controls on the tile that work
	/// against the issue block it with their spread reduction as the chance.
	/// </summary>
	public bool TryAddIssue(CropIssueInstance issue)
	{
		if (isRemoved || HasIssue(issue) || !issue.Info.CanBeInfected(growthStage))
		{
			return false;
		}

		if (issue.ParentIssue != null && !HasIssue(issue.ParentIssue))
		{
			return false;
		}

		if (Random.value < GetSpreadReduction(issue))
		{
			return false;
		}

		issues.Add(new CropTileIssueInstance(issue, crop.GrowthStage));
		crop.TileUpdated(position);
		return true;
	}

	/// <summary>
	/// Each issue deals the damage its infection table gives for the stage it started at and the
	/// stages since, plus any weather bonus, cut by the best control on the tile against it.
	/// </summary>
	public void TickDamage()
	{
		WeatherData weather = crop.ActiveWeather;
		float total = 0f;

		for (int i = 0; i < issues.Count; i++)
		{
			CropTileIssueInstance tileIssue = issues[i];
			IssueInfo info = tileIssue.Issue.Info;

			float damage = 0f;
			int startStage = Mathf.Max(0, tileIssue.StartStage);
			if (startStage < IssueInfo.NUM_INFECTION_STAGES && startStage < info.InfectionStages.Length)
			{
				int following = info.InfectionStages[startStage].FollowingStages.Length;
				if (following > 0)
				{
					int elapsed = Mathf.Clamp(crop.GrowthStage - startStage, 0, following - 1);
					damage = info.GetDamageAtStage(startStage, elapsed);
				}
			}

			if (weather != null)
			{
				damage += info.GetWeatherBonusDamage(weather);
			}

			total += damage * (1f - GetDamageReduction(tileIssue.Issue));
		}

		if (total != 0f)
		{
			Severity = Mathf.Clamp01(severity + total);
		}
	}

	/// <summary>
	/// The issue tries to reach its speed of spread (plus the weather bonus) random neighbours.
	/// Controls here that work against it hold back each try with their spread reduction as the
	/// chance.
	/// </summary>
	public void TickSpread(CropIssueInstance issue)
	{
		WeatherData weather = crop.ActiveWeather;

		int tries = issue.Info.GetSpeedOfSpread(crop.GrowthStage);
		if (weather != null)
		{
			tries += issue.Info.GetWeatherBonusSpread(weather);
		}

		float reduction = GetSpreadReduction(issue);

		for (int n = 0; n < tries; n++)
		{
			if (Random.value < reduction)
			{
				continue;
			}

			Vector2i next = position + Vector2i.Dirs4[Random.Range(0, Vector2i.Dirs4.Length)];
			if (crop.IsInGrid(next))
			{
				crop.GridTiles[next.x, next.y].TryAddIssue(issue);
			}
		}
	}

	/// <summary>
	/// Monitoring reveals the tile for this stage. A tile already monitored ends at once without
	/// yielding, so callers that start a fresh enumerator each time stop.
	/// </summary>
	public IEnumerator Monitor()
	{
		if (isMonitored)
		{
			yield break;
		}

		IsMonitored = true;
		crop.TilesMonitored++;
		VisibleSeverity = severity;

		List<IssueInfo> newProblems = new List<IssueInfo>();
		for (int i = 0; i < issues.Count; i++)
		{
			CropTileIssueInstance tileIssue = issues[i];
			if (!tileIssue.Issue.IsDiscovered && !newProblems.Contains(tileIssue.Issue.Info))
			{
				newProblems.Add(tileIssue.Issue.Info);
			}
			tileIssue.Discovered = true;
			tileIssue.Issue.IsDiscovered = true;
		}

		crop.Sim.UpdateIssueTiles();

		for (int i = 0; i < crop.Controls.Count; i++)
		{
			crop.Controls[i].CheckEffectiveness();
		}

		crop.TileUpdated(position);

		// A problem seen for the first time while monitoring opens its card; one found while the
		// cards are already open or opening (the monitoring sweep goes on) joins them.
		if (newProblems.Count > 0)
		{
			string state = GameStateMachine.Instance.StateName;
			bool opening = state == "MonitorState" && GameStateMachine.Instance.Fsm.IsTransitioning;
			if (state == "MonitorState" && !opening)
			{
				GameStateMachine.Instance.FoundProblemState.SetProblems(newProblems);
				GameStateMachine.Instance.TransitionTo("FoundProblemState");
			}
			else if (state == "FoundProblemState" || opening)
			{
				for (int i = 0; i < newProblems.Count; i++)
				{
					GameStateMachine.Instance.FoundProblemState.FoundProblems.Add(new FoundProblemStateItem(newProblems[i]));
				}
			}
		}

		yield return null;
	}

	public bool HasControl(ControlInstance control)
	{
		return controls.Contains(control);
	}

	public void AddControl(ControlInstance control)
	{
		// Controls that expired or were taken off the crop are dropped on the way.
		controls.RemoveAll(c => !IsActive(c));
		controls.Add(control);
	}

	public void ClearControls()
	{
		controls.Clear();
	}

	public void Reset()
	{
		issues.Clear();
		controls.Clear();
		TileControlObject = null;
		severity = 0f;
		visibleSeverity = 0f;
		isRemoved = false;
		isSelected = false;
		isMonitored = false;
		SetTileInfo(null, CropTileType.Empty);
		GrowthStage = -1;
	}

	private bool IsActive(ControlInstance control)
	{
		return !control.HasExpired && crop.Controls.Contains(control);
	}

	private float GetDamageReduction(CropIssueInstance issue)
	{
		return GetBestReduction(issue, false);
	}

	private float GetSpreadReduction(CropIssueInstance issue)
	{
		return GetBestReduction(issue, true);
	}

	/// <summary>
	/// The best damage or spread reduction among the tile's active controls that work against the
	/// issue, lowered by the active weather's modifier.
	/// </summary>
	private float GetBestReduction(CropIssueInstance issue, bool spread)
	{
		WeatherData weather = crop.ActiveWeather;
		float best = 0f;

		for (int i = 0; i < controls.Count; i++)
		{
			ControlInstance control = controls[i];
			if (!IsActive(control) || !control.Info.IsEffectiveAgainst(issue.Info))
			{
				continue;
			}

			float reduction = spread ? control.GetSpreadReduction() : control.GetDamageReduction();
			if (weather != null)
			{
				reduction *= 1f - (spread ? control.Info.GetWeatherSpreadReductionModifier(weather) : control.Info.GetWeatherDamageReductionModifier(weather));
			}
			best = Mathf.Max(best, reduction);
		}

		return Mathf.Clamp01(best);
	}
}

/// <summary>
/// An issue on one tile: the stage it arrived at sets its damage, and Discovered marks that
/// monitoring has seen it here.
/// </summary>
public class CropTileIssueInstance
{
	public CropTileIssueInstance(CropIssueInstance issue, int startStage)
	{
		Issue = issue;
		StartStage = startStage;
	}

	public CropIssueInstance Issue { get; private set; }

	public int StartStage { get; private set; }

	public bool Discovered { get; set; }
}
