/*
 * Writes the bound string into a TextMeshPro input field, showing null as an empty string; nothing
 * happens while no target is assigned.
 */
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Foundation.Setters;
using TMPro;
using UnityEngine;

namespace Slash.Unity.DataBind.UI.Unity.Setters
{
    [AddComponentMenu("Data Bind/TMPro/Setters/[DB] Input Field Text Setter (TMPro)")]
    public class TMPInputFieldTextSetter : ComponentSingleSetter<TMP_InputField, string>
    {
        protected override void OnValueChanged( string newValue )
        {
            if (this.Target != null)
            {
                this.Target.text = newValue ?? string.Empty;
            }
        }
        
    }
}
