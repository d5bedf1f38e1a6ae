/*
 * Copies a bound float into the Saturation of the targeted ImageColorTransform component, and does
 * nothing while no target is set.
 */
using UnityEngine;

using DalnoNor.Framework.UI;

using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Foundation.Setters;

[AddComponentMenu("Data Bind/Custom/Setters/[DB] ImageCT Saturation Setter")]
public class ImageCTSaturationSetter : ComponentSingleSetter<ImageColorTransform, float>
{
    protected override void OnValueChanged(float newValue)
    {
        if (this.Target != null)
        {
            this.Target.Saturation = newValue;
        }
    }
}
