/*
 * Describes a crop type asset: its cost and sale value, a base prefab, per-stage prefabs and
 * heights, and the issues it can catch. Stage lookups clamp high stages to the last entry and fall
 * back to defaults for negative stages or crops without stages.
 */
using System.Collections.Generic;
using UnityEngine;

public class CropTileInfo : ScriptableObject {
    public int Id;
    public string Name;
    public float Cost = 1.0f;
    public float SaleValue = 5.0f;
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private GrowthStage[] growthStages;
    [SerializeField]
    private IssueInfo[] possibleIssues;
    public CropFamilies Family;
    public bool UsesStages = true;
    public float MonitorCostPerTile = 0.05f;
    public int MinDebrisToSpawn = 4;
    public int MaxDebrisToSpawn = 6;
    public int MinSproutsToSpawn = 4;
    public int MaxSproutsToSpawn = 6;

    public GameObject TilePrefab {
        get { return prefab; }
    }

    public GrowthStage[] GrowthStages {
        get { return growthStages; }
    }

    public IssueInfo[] PossibleIssues {
        get { return possibleIssues; }
    }

    [System.Serializable]
    public class GrowthStage {
        public GameObject Prefab;
        public float Height = 1.0f;
    }

    /// <summary>
    /// With three stages, stage 7 clamps to index 2. With an empty array any stage becomes -1 and
    /// returns 1.0, as does a negative stage or UsesStages being false.
    /// </summary>
    public float GetHeight(int stage) {
        if (!UsesStages) {
            return 1.0f;
        }

        if (stage >= growthStages.Length) {
            stage = growthStages.Length - 1;
        }

        if (stage < 0) {
            return 1.0f;
        }

        return growthStages[stage].Height;
    }

    /// <summary>
    /// Uses the same clamping as GetHeight but different fallbacks: the base prefab when stages are
    /// off, and null for a negative stage or an empty stage list.
    /// </summary>
    public GameObject GetPrefab(int stage) {
        if (!UsesStages) {
            return prefab;
        }

        if (stage >= growthStages.Length) {
            stage = growthStages.Length - 1;
        }

        if (stage < 0) {
            return null;
        }

        return growthStages[stage].Prefab;
    }
		
    /// <summary>
    /// Returns every crop in CropRotationLookup.AllCrops, other than this one, that the issue
    /// cannot transfer to, with no duplicates.
    /// </summary>
    public List<CropTileInfo> GetCropRotationFromIssue(IssueInfo issue) {
        List <CropTileInfo> cropTileInfos = new List<CropTileInfo>();
        Dictionary<string, List<CropTileInfo>> cropRotationLookup = CropRotationLookup.CreateLookup();

        cropTileInfos.Clear();
        foreach (CropTileInfo crop in CropRotationLookup.AllCrops) {
            if (crop == this) {
                continue;
            }
					
            if (!issue.CanTransferTo(crop) && !cropTileInfos.Contains(crop)) {
                cropTileInfos.Add(crop);
            }
        }		        
        return cropTileInfos;
    }
}
