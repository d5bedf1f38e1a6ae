using System;

using UnityEngine;

using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Compares values by inequality.
/// </summary>
[AddComponentMenu("Data Bind/Foundation/Checks/[DB] InEquality Check")]
public class InequalityCheck : DataProvider
{
  #region Fields

  public DataBinding First;
  public DataBinding Second;

  #endregion

  #region Properties

  public override object Value
  {
    get
    {
        Debug.Log("Run inequality");
        // The values are compared with Equals; two null values are equal.
        bool rval = !object.Equals(this.First.Value, this.Second.Value);
        Debug.Log("Compare values ineq: " + rval);
        return rval;
    }
  }

  #endregion

  #region Methods

  protected void Awake()
  {
    this.AddBinding(this.First);
    this.AddBinding(this.Second);
  }

  protected override void UpdateValue()
  {
    this.OnValueChanged(this.Value);
  }
  #endregion
}
