/*
 * Defines a crop issue asset: how it spreads, the damage it does by infection stage, weather
 * bonuses, the controls that work on it and the issues it can spawn. BuildLookup fills a static id
 * table from the CropIssues resources folder, and that table must be built before GetIssueById is
 * used. The stage-based getters accept growth stages 0 to NUM_INFECTION_STAGES - 1 and return
 * fixed defaults outside that range. Host crops come from CropRotationLookup, looked up by
 * scientific name.
 */
using DalnoNor.Framework.Localization;
using System.Collections.Generic;
using UnityEngine;

public class IssueInfo : ScriptableObject {
    /// <summary>
    /// Valid growth stages run from 0 to 4, and the stage getters below use this constant as their
    /// upper bound.
    /// </summary>
    public const int NUM_INFECTION_STAGES = 5;
    private static Dictionary<int, IssueInfo> issueLookupById;
    /// <summary>
    /// IsTypeInsectIssue checks against this array, and any type not in it counts as not an insect
    /// problem.
    /// </summary>
    public static CropIssueType[] AllInsectProblems = { CropIssueType.Insects, CropIssueType.Mites, CropIssueType.Thrips, CropIssueType.Aphids, CropIssueType.AccessibleCaterpillars, CropIssueType.SoftBodiedAccessibleSucker, CropIssueType.Grasshoppers, CropIssueType.MobileHemipteran, CropIssueType.Whiteflies, CropIssueType.HiddenInsect, CropIssueType.LeafMiner};

    public int Id;
    public string NameLocKey;
    public string Name {
        get {
            return LocalizationManager.Get().GetString(NameLocKey, null);
        }
    }

    public string ScientificName;
    public string InfoLocKey;
    public string PreventionHintLocKey;
    public string GrowthStageHintLocKey;
    [HideInInspector]
    public IssueWeatherModifier[] WeatherStates = new IssueWeatherModifier[0];
    [HideInInspector]
    public IssueInfectionStage[] InfectionStages = new IssueInfectionStage[0];
    public Sprite Icon;
    public CropIssueType IssueType;
    public TransmissionMethods TransmissionMethod;
    public int SurvivalTurns;
    [HideInInspector]
    public SurvivalMethods[] SurvivalMethods = new SurvivalMethods[0];
    [HideInInspector]
    public CropControlInfo[] EffectiveControls = new CropControlInfo[0];
    [HideInInspector]
    public CropControlInfo[] BestPracticeControls = new CropControlInfo[0];
    public bool IsSubIssueOnly;
    [HideInInspector]
    public SubIssue[] SubIssues = new SubIssue[0];
    public int SpreadSpeed;
    public int SpreadDistance;
    [Range(1.0f, 2.0f)]
    public float BonusStartingInstancesMult = 2.0f;
    public int StartingIncidences;
    public int NewIncidences;
    public float ChanceOfSubIssue;

    /// <summary>
    /// Cached from IssueType in OnEnable. Changing IssueType later does not update it until the
    /// asset is enabled again.
    /// </summary>
    private bool isInsectProblem = false;

    private void OnEnable() {
        isInsectProblem = IsTypeInsectIssue(IssueType);
    }

    [System.Serializable]
    public class SubIssue {
        public IssueInfo IssueToSpawn;
    }

    /// <summary>
    /// Replaces the table on each call. The first issue with a given id is kept, and later ones are
    /// only logged.
    /// </summary>
    public static void BuildLookup() {
        issueLookupById = new Dictionary<int, IssueInfo>();
        IssueInfo[] issues = Resources.LoadAll<IssueInfo>("CropIssues");
        foreach (IssueInfo issue in issues) {
            if (!issueLookupById.ContainsKey(issue.Id)) {
                issueLookupById.Add(issue.Id, issue);
            }
            else {
                Debug.Log("Issue - Duplicate key: " + issue.Id + " on " + issue.Name, issue);
            }
        }
    }

    /// <summary>
    /// Does not build the table itself. An unknown id returns null.
    /// </summary>
    public static IssueInfo GetIssueById(int id) {
        IssueInfo value;
        issueLookupById.TryGetValue(id, out value);
        return value;
    }

    /// <summary>
    /// Only the upper bound of startStage is checked. For example, startStage 2 with
    /// stagesWithIssue 1 reads InfectionStages[2].FollowingStages[1].Damage, and stagesWithIssue
    /// must fall within that row.
    /// </summary>
    public float GetDamageAtStage(int startStage, int stagesWithIssue) {
        if (startStage > NUM_INFECTION_STAGES - 1) {
            return 0.0f;
        }
        IssueInfectionStage infStage = InfectionStages[startStage];
					
        return infStage.FollowingStages[stagesWithIssue].Damage;
    }

    /// <summary>
    /// The stage only gates the range: for any stage from 0 to 4, the same NewIncidences value is
    /// returned.
    /// </summary>
    public int GetNewIncidences(int growthStage) {
        if (growthStage < 0 || growthStage > IssueInfo.NUM_INFECTION_STAGES - 1) {
            return 0;
        }

        return NewIncidences;
    }

    public bool CanSpawnOnStage(int growthStage) {
        if (growthStage < 0 || growthStage > IssueInfo.NUM_INFECTION_STAGES - 1) {
            return false;
        }

        return InfectionStages[growthStage].CanSpawn;
    }

    /// <summary>
    /// Unlike the other stage getters, this one defaults to true for an out-of-range stage.
    /// </summary>
    public bool CanBeInfected(int growthStage) {
        if (growthStage < 0 || growthStage > IssueInfo.NUM_INFECTION_STAGES - 1) {
            return true; // default can be infected
        }

        return InfectionStages[growthStage].CanBeInfected;
    }

    public bool CanActivate(int growthStage) {
        if (growthStage < 0 || growthStage > IssueInfo.NUM_INFECTION_STAGES - 1) {
            return false;
        }

        return InfectionStages[growthStage].CanActivate;
    }

    /// <summary>
    /// An out-of-range stage gives 1 rather than 0. Within range, it returns the single
    /// SpreadDistance value.
    /// </summary>
    public int GetSpreadDistance(int growthStage) {
        if (growthStage < 0 || growthStage > IssueInfo.NUM_INFECTION_STAGES - 1) {
            return 1; // default spread distance is 1
        }

        return SpreadDistance;
    }

    public int GetSpeedOfSpread(int growthStage) {
        if (growthStage < 0 || growthStage > IssueInfo.NUM_INFECTION_STAGES - 1) {
            return 0;
        }

        return SpreadSpeed;
    }

    /// <summary>
    /// Linear search through the host list that CropRotationLookup returns for ScientificName.
    /// </summary>
    public bool CanTransferTo(CropTileInfo crop) {
        List<CropTileInfo> validCrops = CropRotationLookup.GetCropsForIssue(ScientificName);
        for (int i = 0; i < validCrops.Count; i++) {
            if (validCrops[i] == crop) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The first matching weather rule wins, and 0 is returned when no rule matches.
    /// </summary>
    public float GetWeatherBonusDamage(WeatherData weather) {
        for (int i = 0; i < WeatherStates.Length; i++) {
            if (WeatherStates[i].Check(weather)) {
                return WeatherStates[i].ExtraDamage;
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// Integer counterpart of GetWeatherBonusDamage, with the same first-match rule.
    /// </summary>
    public int GetWeatherBonusSpread(WeatherData weather) {
        for (int i = 0; i < WeatherStates.Length; i++) {
            if (WeatherStates[i].Check(weather)) {
                return WeatherStates[i].ExtraSpread;
            }
        }

        return 0;
    }

    public static bool IsTypeInsectIssue(CropIssueType type) {
        for (int i = 0; i < AllInsectProblems.Length; i++) {
            if (AllInsectProblems[i] == type) {
                return true;
            }
        }

        return false;
    }

    public bool IsInsectProblem() {
        return isInsectProblem;
    }

    public List<CropTileInfo> GetAllHosts() {
        return CropRotationLookup.GetCropsForIssue(ScientificName);
    }
}

[System.Serializable]
public class IssueInfoStage {
    [Range(0.0f, 1.0f)]
    public float Damage = 0.2f;
}

/// <summary>
/// Row for one start stage: the damage for each following stage, plus flags that the stage getters
/// read.
/// </summary>
[System.Serializable]
public class IssueInfectionStage {
    public IssueInfoStage[] FollowingStages;

    public bool CanBeInfected = true;
    public bool CanSpawn = true;
    public bool CanActivate = true;
}

[System.Serializable]
public class IssueWeatherModifier {
    public WeatherType WeatherType;
    public WeatherTemp Temp;
    public WeatherMoisture Moisture;
    public int ExtraSpread;
    [Range(0.0f, 1.0f)]
    public float ExtraDamage;

    /// <summary>
    /// Uses the same wildcard matching as ControlWeatherModifier.Check, testing type, temperature
    /// and moisture.
    /// </summary>
    public bool Check(WeatherData weather) {
        if (WeatherType != WeatherType.Any && weather.WeatherType != WeatherType) {
            return false;
        }
        if (Temp != WeatherTemp.Any && weather.Temp != Temp) {
            return false;
        }
        if (Moisture != WeatherMoisture.Anywhere && weather.Moisture != Moisture) {
            return false;
        }
        return true;
    }
}
