/*
 * Holds a serialized bool that bindings can read, and lets scripts or UI events change it through
 * SetValue or ToggleValue, each of which reports the new value to listeners at once.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Core.Utils;

/// <summary>
///   Provides a const bool value.
/// </summary>
[AddComponentMenu("DalnoNor/Checks/[DB] Bool Value Provider")]
public class BoolValueProvider : DataProvider
{
  #region Fields

  [SerializeField]
  private bool value;

  #endregion

  #region Properties

  public override object Value
  {
    get
    {
      return this.value;
    }
  }

  #endregion

  #region Methods

  public void SetValue(bool v)
  {
    this.value = v;
    OnValueChanged(this.Value);
  }

  public void ToggleValue()
  {
    this.SetValue(!this.value);
  }

  protected override void UpdateValue()
  {
    this.OnValueChanged(this.Value);
  }

  #endregion
}
