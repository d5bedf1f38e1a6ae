/*
 * Shows one control in a stage group, with its name and an icon tinted in its category's color. A
 * click opens that control's card.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostHarvestControlListItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI txtControlName;
    [SerializeField] private Image imgIcon;

    public CropControlInfo Control { get; private set; }

    public void SetControl(CropControlInfo control)
    {
        Control = control;
        var category = control.GetCategory();
        // With no category, the icon keeps whatever color it already had, which may be left over
        // from the pooled object's earlier use.
        if (category != null)
        {
            this.imgIcon.color = category.Color;
        }
        this.txtControlName.text = control.ControlName;
    }

    public void OnClick()
    {
        GameStateMachine.Instance.ShowControlCardForInfo(Control);
    }
}
