/// <summary>
/// Kind of crop problem. The insect kinds are listed in IssueInfo.AllInsectProblems; the
/// localization key is "CROP_ISSUE_TYPE." plus the upper-cased name.
/// </summary>
public enum CropIssueType
{
	None,
	Insects,
	Mites,
	Thrips,
	Aphids,
	AccessibleCaterpillars,
	SoftBodiedAccessibleSucker,
	Grasshoppers,
	MobileHemipteran,
	Whiteflies,
	HiddenInsect,
	LeafMiner,
	Fungus,
	Bacteria,
	Virus,
	Nematode,
	Weed
}
