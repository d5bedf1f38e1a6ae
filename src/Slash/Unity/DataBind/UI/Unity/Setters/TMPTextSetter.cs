/*
 * Writes the bound string into a TextMeshProUGUI text as given, null included, whenever a target
 * is assigned.
 */
using DalnoNor;
using Slash.Unity.DataBind.Foundation.Setters;
using TMPro;
using UnityEngine;

namespace Slash.Unity.DataBind.UI.Unity.Setters
{
    [AddComponentMenu("Data Bind/TMPro/Setters/[DB] Text Setter (TMPro)")]
    public class TMPTextSetter : ComponentSingleSetter<TextMeshProUGUI, string>
    {
        protected override void OnValueChanged( string newValue )
        {
            if (this.Target != null)
            {
                this.Target.text = newValue;
            }
        }
    }
}
