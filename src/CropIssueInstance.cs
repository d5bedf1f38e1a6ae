/*
 * Tracks one live occurrence of an issue on a crop grid. It records the grid's growth stage at
 * creation so that ElapsedTurns can count the stages since then, and it holds bindable discovered
 * and selected flags. It also links a parent issue to the sub issues it caused. Selecting it asks
 * the grid's Sim, when one exists, to refresh its issue tiles. Until HasActivated is set, new
 * incidence counts come from the issue's starting incidences instead of its per-stage value.
 */
using UnityEngine;
using System.Collections.Generic;
using Slash.Unity.DataBind.Core.Data;

public class CropIssueInstance : Context {
	private IssueInfo info;
	public bool SpawnBonusStartingInstances = false;
	private CropGrid crop;
	public bool IsSubIssue = false;

	// This is the issue that activated this one and occurred as a sub issue. 
	[HideInInspector]
	public CropIssueInstance ParentIssue;

	private int startStage = 0;

	readonly Property<bool> isDiscoveredProperty = new Property<bool>();
	readonly Property<bool> isSelectedProperty = new Property<bool>();

	public List<CropTile> InfectedTiles = new List<CropTile>();
	public List<CropTile> Tiles = new List<CropTile>();
	public bool HasActivated = false;
	public bool HasSpawnedStartingInstances = false;

	// This is a bucket of issues that this issue has caused to occur (used for killed off stats)
	[HideInInspector]
	public List<CropIssueInstance> SubIssues = new List<CropIssueInstance>();

	public CropIssueInstance(CropGrid crop, IssueInfo issueInfo) {
		this.crop = crop;
		// Captured once, here. If the issue is created at stage 3 and the grid is now at stage 5,
		// ElapsedTurns gives 2.
		startStage = crop.GrowthStage;
		this.info = issueInfo;
	}


    public IssueInfo Info {
        get {
            return info;
        }
    }

    public bool IsDiscovered {
        get { return isDiscoveredProperty.Value; }
        set { isDiscoveredProperty.Value = value; }
    }
	
	public bool IsSelected {
        get { return isSelectedProperty.Value; }
        set { 
            isSelectedProperty.Value = value;
            // Sim may be null, so the refresh is skipped in that case and only the bound flag
            // changes.
            if (crop.Sim != null) {
                crop.Sim.UpdateIssueTiles();
            }
        }
    }
	
	public string Name {
		get { return info.Name; }
	}
	
	public Sprite Icon {
		get { return info.Icon; }
	}

	public void ToggleSelected() {
		IsSelected = !IsSelected;
	}
	
	public void OnSelected() {
		crop.SelectIssueCard(this);
	}

	public int ElapsedTurns {
		get {
			return crop.GrowthStage - startStage;
		}
	}

	public int GetNewIncidences(int stage) {
		if (HasActivated) {
			return info.GetNewIncidences(stage);
		} else {
			return info.StartingIncidences;
		}
	}

	/// <summary>
	/// Sets the back link before storing the issue, so every sub issue added here knows its parent.
	/// </summary>
	public void AddSubIssue (CropIssueInstance issue) {
		issue.ParentIssue = this;
		SubIssues.Add(issue);
	}
}
