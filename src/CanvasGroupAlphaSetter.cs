/*
 * Copies a bound float into a CanvasGroup's alpha, falling back in Awake to the CanvasGroup on the
 * same GameObject when none is assigned.
 */
using UnityEngine;

using UnityEngine.UI;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Foundation.Setters;

[AddComponentMenu("Data Bind/Foundation/Setters/[DB] Canvas Group Alpha Setter")]
public class CanvasGroupAlphaSetter : SingleSetter<float> {
  public CanvasGroup Target;

  protected override void Awake()
  {
    base.Awake();

    if(Target == null)
    {
      Target = this.gameObject.GetComponent<CanvasGroup>();
    }
  }

  protected override void OnValueChanged(float newValue)
  {
    Target.alpha = newValue;
  }
}
