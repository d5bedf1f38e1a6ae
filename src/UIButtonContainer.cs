/*
 * Manages a runtime list of icon buttons. AddButton instantiates ButtonPrefab as a child, sets its
 * sprite and click callback and tracks it. ClearButtons destroys every tracked button and empties
 * the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIButtonContainer : MonoBehaviour {
    [SerializeField]
    private GameObject ButtonPrefab;

    private List<Button> buttons = new List<Button>();

    private void Awake() {

    }

    public void AddButton(Sprite icon, UnityEngine.Events.UnityAction callback) {
        // ButtonPrefab needs a Button component with an image, or the lines below fail.
        var button = GameObject.Instantiate(ButtonPrefab);
        button.transform.SetParent(this.transform);
        var bt = button.GetComponent<Button>();
        bt.image.sprite = icon;
        bt.onClick.AddListener(callback);
        buttons.Add(bt);
    }

    public void ClearButtons() {
        foreach (var button in buttons) {
            Destroy(button.gameObject);
        }
        // Destroy takes effect at the end of the frame, so cleared buttons remain until then.
        buttons.Clear();
    }
}
