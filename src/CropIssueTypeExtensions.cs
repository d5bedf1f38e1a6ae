/*
 * Builds a localization key from an issue type's enum name and looks it up. For example, a member
 * named Weed gives the key CROP_ISSUE_TYPE.WEED.
 */
using UnityEngine;
using DalnoNor.Framework.Localization;

public static class CropIssueTypeExtensions {
	public static string ToLocString(this CropIssueType issueType) {
		return LocalizationManager.Get().GetString(issueType.GetLocKey(), null);
	}
	
	public static string GetLocKey(this CropIssueType issueType) {
		return "CROP_ISSUE_TYPE." + issueType.ToString().ToUpperInvariant();
	}
}
