/*
 * Configures a region: its farms, tiles, crop choices, issue and predator tuning, goals and
 * tutorial. It also picks random issues for a crop.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegionInfo : ScriptableObject {
    public int Id;
    public string Name;
    public Sprite Icon;
    public bool EnableHints = true;
    public bool CanToggleHints = false;
    public RegionTileSet TileSet;
    public FarmInfo[] Farms;
    public float MaxIssues = 2.0f;
    public float ChanceOfNewIssueEachStage = 0.33f;
    public float InitialPreditorsPercent = 0.25f;
    public float PreditorsIncreaseRate = 10.0f;
    public float PreditorsDecreaseRate = 10.0f;
    public CropTileInfo[] AvailableCropTypes = new CropTileInfo[0];
    public CropTileInfo[] UnlockableCropTypes = new CropTileInfo[0];
    public bool UnlockedCropsOnly = false;
    public AvatarArchetype AvatarArchetype;
    public TutorialStepCollection Tutorial;
    public AchievementResource Achievement;
    public bool AllowWeather = false;
    public float TargetMoney = 0f;
    public float TargetEnvironment = 0f;
    public float TargetYield;
        
    /// <summary>
    /// Candidates are the crop's possible issues that are not in excludeIssues and can spawn at the
    /// given stage. One is chosen uniformly, because the integer Random.Range excludes its upper
    /// bound. For example, with three possible issues, one excluded and one unable to spawn, the
    /// remaining issue is always returned. Returns null when no candidate remains.
    /// </summary>
    public IssueInfo PickRandomIssue(CropTileInfo crop, int stage, List<IssueInfo> excludeIssues) {		
        if (crop.PossibleIssues.Length == 0) {
            return null;
        }
        List <IssueInfo> possibleIssues = new List<IssueInfo>();
        for (int i = 0; i < crop.PossibleIssues.Length; i++) {
            if (excludeIssues.Contains(crop.PossibleIssues[i])) {
                continue;
            }
            if (!crop.PossibleIssues[i].CanSpawnOnStage(stage)) {
                continue;
            }

            possibleIssues.Add(crop.PossibleIssues[i]);
        }
        if (possibleIssues.Count == 0) { return null; }
        int index = Random.Range(0, possibleIssues.Count);
            
        return possibleIssues[index];
    }
}
