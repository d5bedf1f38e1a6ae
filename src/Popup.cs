/*
 * Shows a tooltip-style box next to a target UI element. At Awake it builds a lookup from each
 * anchor side to the pivot and arrow configured for it. When enabled it reparents itself under the
 * object tagged "UI". SetAnchor then aligns it to a target and SetTextLocKey fills in localized
 * text.
 */
using TMPro;
using DalnoNor.Framework.Localization;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Popup : MonoBehaviour 
{
	[Serializable]
	public class PopupAnchorInfo
	{
		public PopupAnchor Anchor;
		public Vector2 Pivot;
		public GameObject Arrow;
	}

	/// <summary>
	/// Built from anchorInfos in Awake; for a repeated anchor only the first entry is kept, and the
	/// rest are logged and skipped.
	/// </summary>
	private Dictionary<PopupAnchor, PopupAnchorInfo> anchorLookup;
	[SerializeField] private PopupAnchorInfo[] anchorInfos = new PopupAnchorInfo[0];

	public TextMeshProUGUI lblText;

	void Awake()
	{
		this.anchorLookup = new Dictionary<PopupAnchor, PopupAnchorInfo>();
		for (var i = 0; i < this.anchorInfos.Length; i++)
		{
			if (this.anchorLookup.ContainsKey(this.anchorInfos[i].Anchor))
			{
				Debug.LogError("Duplicate anchor info: " + this.anchorInfos[i].Anchor);
				continue;
			}

			this.anchorLookup.Add(this.anchorInfos[i].Anchor, this.anchorInfos[i]);
		}
	}

	void OnEnable()
	{
		var root = GameObject.FindWithTag("UI");
		// Reparenting can change local scale, so scale is reset to one to keep the prefab's size.
		this.transform.SetParent(root.transform);
		this.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// The pivot is set before the position, so the chosen pivot point lands on the target's world
	/// position. The arrow of the chosen anchor is shown and every other configured arrow is
	/// hidden.
	/// </summary>
	public void SetAnchor(RectTransform obj, PopupAnchor anchor)
	{
		if (!this.anchorLookup.ContainsKey(anchor))
		{
			Debug.LogError("No info for anchor: " + anchor);
		}

		var anchorInfo = this.anchorLookup[anchor];
		var rt = this.transform as RectTransform;
		rt.pivot = anchorInfo.Pivot;

		foreach(var info in this.anchorInfos)
		{
			if (info.Arrow != null)
			{
				info.Arrow.SetActive(info == anchorInfo);
			}
		}

		rt.position = obj.position;
	}

	public void SetTextLocKey(string locKey)
	{
		this.lblText.text = LocalizationManager.Get().GetString(locKey);
	}

	
}
