/*
 * Opens one shared popup for any UI element that carries this component. Every trigger uses the
 * same static popup object, so only one popup is shown at a time. A full-screen blocker is opened
 * with Close as its callback, so the popup is dismissed through Close.
 */
using UnityEngine;
using TMPro;
using DalnoNor.Framework.Localization;

public class PopupTrigger : MonoBehaviour 
{
	/// <summary>
	/// Created once by the first trigger to wake, from that trigger's prefab. Later triggers reuse
	/// it and their own PopupPrefab is not used.
	/// </summary>
	public static GameObject popupGO;
	private static bool popupOpen;
	
	public GameObject PopupPrefab;
	public RectTransform Target;
	public PopupAnchor Anchor;
	public string TextLocKey;

	void Awake()
	{
		if (this.Target == null)
		{
			this.Target = this.GetComponent<RectTransform>();
		}

		if (popupGO == null)
		{
			popupGO = GameObject.Instantiate(this.PopupPrefab);
			popupGO.SetActive(false);
		}
	}

	public void Trigger()
	{
		// While a popup is open, further triggers are ignored until Close runs.
		if (popupOpen)
		{
			return;
		}
		
		GameStateMachine.Instance.OpenFullScreenBlocker(Close);

		var popup = popupGO.GetComponent<Popup>();
		popup.SetAnchor(this.Target, this.Anchor);
		popup.SetTextLocKey(this.TextLocKey);

		popupGO.SetActive(true);
		popupOpen = true;
	}

	public void Close()
	{
		if (!popupOpen)
		{
			return;
		}

		popupGO.SetActive(false);
		popupOpen = false;
	}
}
