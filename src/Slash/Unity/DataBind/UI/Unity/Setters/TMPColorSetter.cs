/*
 * Applies the bound color to a TextMeshProUGUI text's color, doing nothing while no target is
 * assigned.
 */
using DalnoNor;
using Slash.Unity.DataBind.Foundation.Setters;
using TMPro;
using UnityEngine;

namespace Slash.Unity.DataBind.UI.Unity.Setters
{
    [AddComponentMenu("Data Bind/TMPro/Setters/[DB] Color Setter (TMPro)")]
    public class TMPColorSetter : ComponentSingleSetter<TextMeshProUGUI, Color>
    {
        protected override void OnValueChanged( Color newValue )
        {
            if (this.Target != null)
            {
                this.Target.color = newValue;
            }
        }
    }
}
