/*
 * Fills one stage group in the post-harvest control list: the stage number, and a marker shown
 * only when the group has no controls.
 */
using TMPro;
using UnityEngine;

public class PostHarvestControlGroup : MonoBehaviour
{
    [SerializeField] private GameObject noControlsObject;
    [SerializeField] private TextMeshProUGUI txtStage;

    public void SetStage(int stage)
    {
        this.txtStage.text = stage.ToString();
    }

    public void SetHasControls(bool hasControls)
    {
        this.noControlsObject.SetActive(!hasControls);
    }
}
