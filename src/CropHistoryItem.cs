/*
 * Wraps one crop grid and one crop type as a bindable context. Each IssueInfo passed to the
 * constructor becomes a CropHistoryItemIssue in the Issues collection, and CropName reads the name
 * straight from the crop type.
 */
using System.Collections.Generic;
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using DalnoNor.Framework.Localization;

public class CropHistoryItem : Context {
	CropGrid crop;

	CropTileInfo cropType;

	readonly Property<int> remainingTurnsProperty = new Property<int>();

	Collection<CropHistoryItemIssue> issues = new Collection<CropHistoryItemIssue>();

	public CropHistoryItem(CropGrid crop, CropTileInfo cropType, List<IssueInfo> issues) {
		this.cropType = cropType;
		this.crop = crop;
		// An empty issues list leaves Issues empty.
		foreach (IssueInfo issue in issues) {
			this.issues.Add(new CropHistoryItemIssue(issue));
		}
	}

	public Collection<CropHistoryItemIssue> Issues {
		get { return issues; }
	}

	public CropTileInfo CropType {
		get { return cropType; }
	}

	public string CropName {
		get { return cropType.Name; }
	}
}
