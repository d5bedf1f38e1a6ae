/*
 * Maps each issue's scientific name to the crop types that list that issue among their possible
 * issues. The map is built on the first query from the CropTileInfo assets in the CropTileInfos
 * resources folder, and those assets are also loaded once and cached.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helper to cache list of which issues each crop has, so can quickly query all crops on a rotation that can produce an issue
/// </summary>
public class CropRotationLookup {
    static Dictionary<string, List<CropTileInfo>> lookup;

    static CropTileInfo[] allCrops;
    
    public static List<CropTileInfo> GetCropsForIssue(string issueScientificName) {
        if (lookup == null) {
            lookup = CreateLookup ();
        }
        List<CropTileInfo> crops = new List<CropTileInfo>();
        // A missing key leaves crops null, so an unknown name returns a fresh empty list. A known
        // name returns the cached list itself, so a caller that changes it also changes the
        // lookup.
        lookup.TryGetValue(issueScientificName, out crops);
        if (crops == null) {
            return new List<CropTileInfo>();
        } else {
            return crops;
        }
    }

    public static CropTileInfo[] AllCrops {
        get {
            if (allCrops == null) {
                allCrops = Resources.LoadAll<CropTileInfo>("CropTileInfos");
            }
            return allCrops;
        }
    }

    public static Dictionary<string, List<CropTileInfo>> CreateLookup() {
        Dictionary<string, List<CropTileInfo>> lookup = new Dictionary<string, List<CropTileInfo>>();

        foreach (CropTileInfo crop in AllCrops) {
            if (crop.PossibleIssues == null) {
                continue;
            }
            foreach (IssueInfo issue in crop.PossibleIssues) {
                List<CropTileInfo> crops;
                if (!lookup.TryGetValue(issue.ScientificName, out crops)) {
                    crops = new List<CropTileInfo>();
                    lookup.Add(issue.ScientificName, crops);
                }
                // A crop that lists the same issue twice is added twice.
                crops.Add(crop);
            }
        }

        return lookup;
    }
}
