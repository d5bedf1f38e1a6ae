/*
 * Describes a crop control as an editor-authored asset: its costs, reductions, stage window,
 * weather tweaks and the issues it works against. Static lookups group all such assets.
 * BuildLookup loads every asset under the CropIssueControls resources folder. It files
 * sub-category controls by control type and files other controls under their sub-category, which
 * gives a two-level grouping. The type and sub-category queries build the lookups on first use,
 * but GetControlById only reads them. Weather modifiers are matched on the first hit, and
 * effectiveness is read from a table indexed by start stage and then by elapsed turn.
 */
using System.Collections.Generic;
using System.Linq;
using DalnoNor.Framework.Localization;
using UnityEngine;

/// <summary>
/// Weather rule for a control. Type, Moisture and Temp each either match any value through their
/// wildcard or must equal the weather's value.
/// </summary>
[System.Serializable]
public class ControlWeatherModifier {
    public WeatherType Type;
    public WeatherMoisture Moisture;
    public WeatherTemp Temp;
    /// <summary>
    /// Returned by GetWeatherSpreadReductionModifier when this rule is the first match, and limited
    /// to 0..1 in the inspector.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float SpreadReductionModifier;
    [Range(0.0f, 1.0f)]
    public float DamageReductionModifier;

    /// <summary>
    /// All three conditions must pass. For example, Type Any with one fixed Moisture and Temp Any
    /// matches any weather with that moisture, whatever its type or temperature.
    /// </summary>
    public bool Check(WeatherData weather) {
        if (Type != WeatherType.Any && Type != weather.WeatherType) {
            return false;
        }
        if (Moisture != WeatherMoisture.Anywhere && Moisture != weather.Moisture) {
            return false;
        }
        if (Temp != WeatherTemp.Any && Temp != weather.Temp) {
            return false;
        }
        return true;
    }
}

public class CropControlInfo : ScriptableObject {
    /// <summary>
    /// Filled only by BuildLookup and only with controls that have a sub-category. When ids are
    /// duplicated, the first asset is kept.
    /// </summary>
    private static Dictionary<int, CropControlInfo> controlsByIdLookup;
    /// <summary>
    /// Keys are control types. Values hold only assets flagged isSubCategory, so a type query
    /// returns categories rather than leaf controls.
    /// </summary>
    private static Dictionary<CropControlType, List<CropControlInfo>> controlLookup;
    /// <summary>
    /// Maps each sub-category asset to the controls that point at it through their subCategory
    /// field.
    /// </summary>
    private static Dictionary<CropControlInfo, List<CropControlInfo>> subCategoryLookup;

    /// <summary>
    /// Key for GetControlById. It must be unique among loaded controls, or later duplicates are
    /// left out of the id table with a warning.
    /// </summary>
    [SerializeField]
    private int id;
    [SerializeField]
    private string nameLocKey = string.Empty;
    [SerializeField]
    private string shortName = string.Empty;
    [SerializeField]
    private CropControlSelectionMode selectionMode = CropControlSelectionMode.Selection;
    [SerializeField]
    private ControlStackMode stackMode = ControlStackMode.AllowMultiple;
    [SerializeField]
    private string modeOfActionLocKey;
    [SerializeField]
    private string gameApplicationLocKey;
    [SerializeField]
    private string hintLocKey;
    [SerializeField]
    private Sprite icon;

    [Space(20.0f)]
    [SerializeField]
    private bool isRedList;
    [SerializeField]
    private bool alwaysValid = false;
    [SerializeField, Tooltip("Only relevant for CropRotation action")]
    private CropFamilies relatedFamily;
    [SerializeField, Tooltip("Used for tolerant seeds")]
    private CropTileInfo relatedCropTileInfo;

    [SerializeField]
    private CropControlType controlType;
    [SerializeField]
    private CropControlGroupType groupType;
    [SerializeField]
    private bool isSubCategory;
    [SerializeField]
    private CropControlInfo subCategory;

    [SerializeField]
    private float costPerTile = 10.0f;
    [SerializeField]
    private float environmentCostPerTile = 1.0f;
    [SerializeField, Range(0.0f, 1.0f)]
    private float spreadReduction = 1.0f;
    [SerializeField, Range(0.0f, 1.0f)]
    private float damageReduction = 1.0f;
    [SerializeField, Range(0.0f, 1.0f)]
    private float harvestReduction = 0.25f;
    [SerializeField]
    private string harvestReductionLoc;
    [SerializeField]
    private int numTurns = 1;

    [Space(20.0f)]
    [SerializeField, Range(0.0f, 1.0f)]
    private float naturalEnemyReduction;
    [SerializeField, Range(0.0f, 1.0f)]
    private float chanceToWashOffWhenWet;
    [SerializeField, Range(0.0f, 1.0f)]
    private float chanceToImpactWhenWindy;
    [SerializeField]
    private int radius = 2;
    [SerializeField]
    private int activatePriority;
    [SerializeField]
    private GameObject radiusObjectPrefab;
    [SerializeField]
    private bool canSpread;
    [SerializeField]
    private int spreadDistance = 1;
    [SerializeField]
    private SoundResource applySound;

    public List<CropTileInfo> OnlyShowForCrops = new List<CropTileInfo>();

    /// <summary>
    /// Together with maxStage this forms an inclusive stage window, which the stage-filtered
    /// queries test against.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private int minStage;
    [HideInInspector]
    [SerializeField]
    private int maxStage = 5;
    [HideInInspector]
    [SerializeField]
    private ControlFilterGroups[] filterGroups;
    [HideInInspector]
    [SerializeField]
    private CropTileActionType[] perTileActions;
    [HideInInspector]
    [SerializeField]
    private CropActionType[] cropActions;
    /// <summary>
    /// GetEffectiveness indexes this first by the turn the control started and then by the number
    /// of turns elapsed.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private ControlStartStage[] startStages;
    [HideInInspector]
    [SerializeField]
    private CropIssueType[] effectiveAgainst;
    /// <summary>
    /// Per-issue overrides. The not-effective list wins over this one, and both lists win over the
    /// effectiveAgainst types.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private List<IssueInfo> effectiveAgainstIssues;
    [HideInInspector]
    [SerializeField]
    private List<IssueInfo> notEffectiveAgainstIssues;
    [HideInInspector]
    [SerializeField]
    private List<CropControlInfo> cancelControls;

    [Space(20.0f)]
    public bool DisableParticles;
    public string ParticleEffect = string.Empty;
    public int ParticleEffectCount = 1;
    public Color ParticleEffectColor = Color.white;
    public float ParticleEffectOffset = 0f;

    /// <summary>
    /// Order matters here, because the weather getters return the first entry whose Check passes.
    /// </summary>
    [SerializeField]
    private ControlWeatherModifier[] weatherStates = new ControlWeatherModifier[0];

    /// <summary>
    /// Reads the id table without building it, so BuildLookup must have run first. An absent id
    /// returns null.
    /// </summary>
    public static CropControlInfo GetControlById(int id) {
        CropControlInfo value;
        controlsByIdLookup.TryGetValue(id, out value);
        return value;
    }

    /// <summary>
    /// One row per start turn. FollowingStages holds the effectiveness for each turn elapsed since
    /// that start.
    /// </summary>
    [System.Serializable]
    public class ControlStartStage {
        public ControlStageInfo[] FollowingStages;
    }

    [System.Serializable]
    public class ControlStageInfo {
        [Range(0.0f, 1.0f)]
        public float Effectiveness = 1.0f;
    }

    public string NameLocKey {
        get { return nameLocKey; }
    }

    public CropControlInfo SubCategory {
        get { return subCategory; }
    }

    /// <summary>
    /// Unlike most properties here, Id can be set. Setting it does not re-key a lookup that has
    /// already been built.
    /// </summary>
    public int Id {
        get { return id; }
        set { id = value; }
    }

    public CropControlType Type {
        get { return controlType; }
    }

    public CropControlGroupType GroupType {
        get { return groupType; }
    }

    public bool IsSubCategory {
        get { return isSubCategory; }
    }

    /// <summary>
    /// The string is fetched from the localization manager on each read rather than cached.
    /// </summary>
    public string ControlName {
        get {
            return LocalizationManager.Get().GetString(nameLocKey, null);
        }
    }

    public string ControlShortName {
        get {
            return shortName;
        }
    }

    public string ModeOfActionText {
        get {
            return LocalizationManager.Get().GetString(modeOfActionLocKey, null);
        }
    }

    public string GameApplicationText {
        get {
            return LocalizationManager.Get().GetString(gameApplicationLocKey, null);
        }
    }

    public string HintText {
        get {
            return LocalizationManager.Get().GetString(hintLocKey, null);
        }
    }

    public bool IsRedList {
        get {
            return isRedList;
        }
    }

    public bool AlwaysValid {
        get {
            return alwaysValid;
        }
    }

    public CropFamilies RelatedFamily {
        get {
            return relatedFamily;
        }
    }

    public CropTileInfo RelatedCropTileInfo {
        get {
            return relatedCropTileInfo;
        }
    }

    public float ChanceToWashOffWhenWet {
        get {
            return chanceToWashOffWhenWet;
        }
    }

    public float ChanceToImpactWhenWindy {
        get {
            return chanceToImpactWhenWindy;
        }
    }

    public float CostPerTile {
        get { return costPerTile; }
    }

    public float EnvironmentCostPerTile {
        get { return environmentCostPerTile; }
    }

    public float NaturalEnemyReduction {
        get { return naturalEnemyReduction; }
    }

    public float SpreadReduction {
        get { return spreadReduction; }
    }

    public float DamageReduction {
        get { return damageReduction; }
    }

    public float HarvestReduction {
        get { return harvestReduction; }
    }

    public string HarvestReductionLoc {
        get { return harvestReductionLoc; }
    }

    public Sprite Icon {
        get { return icon; }
    }

    public CropTileActionType[] PerTileActions {
        get { return perTileActions; }
    }

    public CropActionType[] CropActions {
        get { return cropActions; }
    }

    public int MinStage {
        get { return minStage; }
    }

    public int MaxStage {
        get { return maxStage; }
    }

    public int NumTurns {
        get { return numTurns; }
    }

    public ControlFilterGroups[] FilterGroups {
        get { return filterGroups; }
    }

    public ControlStackMode StackMode {
        get { return stackMode; }
    }

    public CropControlSelectionMode SelectionMode {
        get { return selectionMode; }
    }

    public string SelectionModeLocString {
        get { return selectionMode.ToLocString(); }
    }

    public SoundResource ApplySound {
        get { return applySound; }
    }

    public GameObject RadiusObjectPrefab {
        get { return radiusObjectPrefab; }
    }

    public int Radius {
        get { return radius; }
    }

    public CropIssueType[] EffectiveAgainst {
        get { return effectiveAgainst; }
    }

    public List<IssueInfo> EffectiveAgainstIssues {
        get { return effectiveAgainstIssues; }
    }

    public List<IssueInfo> NotEffectiveAgainstIssues {
        get { return notEffectiveAgainstIssues; }
    }

    public List<CropControlInfo> CancelControls {
        get { return cancelControls; }
    }

    public int ActivatePriority {
        get { return activatePriority; }
    }

    public bool CanSpread {
        get { return canSpread; }
    }

    public int SpreadDistance {
        get { return spreadDistance; }
    }


    public ControlWeatherModifier[] WeatherStates {
        get { return weatherStates; }
    }

    /// <summary>
    /// Linear scan over the assigned filter groups.
    /// </summary>
    public bool HasFilterGroup(ControlFilterGroups group) {
        for (int i = 0; i < filterGroups.Length; i++) {
            if (filterGroups[i] == group) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True only if every requested group is present, so an empty groups array returns true. The
    /// cost is the length of groups times the length of filterGroups.
    /// </summary>
    public bool HasFilterGroups(ControlFilterGroups[] groups) {
        for (int i = 0; i < groups.Length; i++) {
            bool found = false;
            for (int j = 0; j < filterGroups.Length; j++) {
                if (filterGroups[j] == groups[i]) {
                    found = true;
                    break;
                }
            }

            if (!found) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Builds the lookups on first use. Returns the list stored in the lookup itself, not a copy,
    /// or null for a type with no sub-category controls.
    /// </summary>
    public static List<CropControlInfo> GetControlsOfType(CropControlType type) {
        if (controlLookup == null)
            BuildLookup();

        List<CropControlInfo> value;
        controlLookup.TryGetValue(type, out value);

        return value;
    }

    /// <summary>
    /// Returns a new list of the type's entries whose inclusive stage window contains currentStage.
    /// For example, MinStage 1 and MaxStage 3 keep stages 1 to 3 and drop 0 and 4.
    /// </summary>
    public static List<CropControlInfo> GetControlsOfType(CropControlType type, int currentStage) {
        if (controlLookup == null)
            BuildLookup();

        List<CropControlInfo> controls;
        controlLookup.TryGetValue(type, out controls);
        List<CropControlInfo> retval = new List<CropControlInfo>();

        foreach (CropControlInfo ctrl in controls) {
            if (currentStage < ctrl.MinStage || currentStage > ctrl.MaxStage) {
                continue;
            }
            retval.Add(ctrl);
        }

        return retval;
    }

    /// <summary>
    /// Builds the lookups on first use, like the type query. Returns the stored child list for that
    /// sub-category, or null if no control points at it.
    /// </summary>
    public static List<CropControlInfo> GetControlsInSubCategory(CropControlInfo subCategory) {
        if (subCategoryLookup == null)
            BuildLookup();

        List<CropControlInfo> value;
        subCategoryLookup.TryGetValue(subCategory, out value);

        return value;
    }

    /// <summary>
    /// Returns a stage-filtered copy of the sub-category's children, using the same inclusive
    /// window test as the type query.
    /// </summary>
    public static List<CropControlInfo> GetControlsInSubCategory(CropControlInfo subCategory, int currentStage) {
        if (subCategoryLookup == null)
            BuildLookup();

        List<CropControlInfo> controls;
        subCategoryLookup.TryGetValue(subCategory, out controls);
        List<CropControlInfo> retval = new List<CropControlInfo>();

        foreach (CropControlInfo ctrl in controls) {
            if (currentStage < ctrl.MinStage || currentStage > ctrl.MaxStage) {
                continue;
            }
            retval.Add(ctrl);
        }

        return retval;
    }

    /// <summary>
    /// Replaces all three tables, so a second call rebuilds them from scratch instead of adding to
    /// the old entries.
    /// </summary>
    public static void BuildLookup() {
        controlLookup = new Dictionary<CropControlType, List<CropControlInfo>>();
        subCategoryLookup = new Dictionary<CropControlInfo, List<CropControlInfo>>();
        controlsByIdLookup = new Dictionary<int, CropControlInfo>();
        CropControlInfo[] controls = Resources.LoadAll<CropControlInfo>("CropIssueControls");

        foreach (CropControlInfo control in controls) {
            // Only sub-category assets go into the type table. Leaf controls are reached through
            // their sub-category.
            if (control.isSubCategory) {
                List<CropControlInfo> list;

                if (!controlLookup.TryGetValue(control.controlType, out list)) {
                    list = new List<CropControlInfo>();
                    controlLookup.Add(control.controlType, list);
                }

                list.Add(control);
            }

            // Controls that have a sub-category are listed under it, and they are the only ones
            // given an id entry.
            if (control.subCategory != null) {
                // Need to error check this as it will cause all controls to not show if true
                if (!control.subCategory.isSubCategory) {
                    Debug.LogError("Control " + control.subCategory.name + " is not marked as a sub-category");
                }

                List<CropControlInfo> list;

                if (!subCategoryLookup.TryGetValue(control.subCategory, out list)) {
                    list = new List<CropControlInfo>();
                    subCategoryLookup.Add(control.subCategory, list);
                }

                // The first asset with a given id wins. A later duplicate is still listed under
                // its sub-category but cannot be reached by id.
                if (!controlsByIdLookup.ContainsKey(control.id)) {
                    controlsByIdLookup.Add(control.id, control);
                }
                else {
                    Debug.LogWarning("Controls - Duplicate key: " + control.id + " on " + control.shortName, control);
                }

                list.Add(control);
            }
        }
    }

    /// <summary>
    /// Loads the ControlCategoryInfo resource on every call and asks it for the entry that matches
    /// this control's type.
    /// </summary>
    public ControlCategoryInfoItem GetCategory() {
        ControlCategoryInfo cat = Resources.Load<ControlCategoryInfo>("ControlCategoryInfo");
        return cat.GetCategory(Type);
    }

    /// <summary>
    /// Returns the DamageReductionModifier of the first matching weather rule, or 0 when no rule
    /// matches or the array is empty.
    /// </summary>
    public float GetWeatherDamageReductionModifier(WeatherData weather) {
        for (int i = 0; i < weatherStates.Length; i++) {
            if (weatherStates[i].Check(weather)) {
                return weatherStates[i].DamageReductionModifier;
            }
        }

        return 0;
    }

    /// <summary>
    /// Spread counterpart of the damage getter, with the same first-match rule and the same 0
    /// fallback.
    /// </summary>
    public float GetWeatherSpreadReductionModifier(WeatherData weather) {
        for (int i = 0; i < weatherStates.Length; i++) {
            if (weatherStates[i].Check(weather)) {
                return weatherStates[i].SpreadReductionModifier;
            }
        }

        return 0;
    }

    /// <summary>
    /// Negative elapsed turns are treated as 0, and both indices must fall within their arrays. For
    /// example, startTurn 1 with elapsedTurns 2 reads
    /// startStages[1].FollowingStages[2].Effectiveness.
    /// </summary>
    public float GetEffectiveness(int startTurn, int elapsedTurns) {
        if (elapsedTurns < 0)
            elapsedTurns = 0;
        ControlStartStage sStage = startStages[startTurn];

        return sStage.FollowingStages[elapsedTurns].Effectiveness;
    }

    /// <summary>
    /// An issue in the not-effective list is rejected even if it is also listed as effective or its
    /// type is listed. Otherwise an explicit issue entry wins, and only then is the issue's type
    /// checked.
    /// </summary>
    public bool IsEffectiveAgainst(IssueInfo issue) {
        if (NotEffectiveAgainstIssues.Contains(issue)) {
            return false;
        }

        if (EffectiveAgainstIssues.Contains(issue)) {
            return true;
        }

        return EffectiveAgainst.Contains(issue.IssueType);
    }
}

public static class CropControlSelectionModeExtensions {
    /// <summary>
    /// Builds the key from the enum name in upper case, so a value named Selection reads the key
    /// CONTROL_SELECTION_MODE.SELECTION.
    /// </summary>
    public static string ToLocString(this CropControlSelectionMode value) {
        return LocalizationManager.Get().GetString("CONTROL_SELECTION_MODE." + value.ToString().ToUpperInvariant(), null);
    }
}
