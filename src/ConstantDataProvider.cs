/*
 * Exposes a fixed serialized value as a data provider. UpdateValue does nothing, so listeners only
 * see what they read, and changing ConstantValue at run time is not announced.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Provides a constant property value.
/// </summary>
public class ConstantDataProvider<T> : DataProvider
{
    #region Fields

    public T ConstantValue;
    #endregion

    #region Properties

    public override object Value
    {
        get
        {
            return this.ConstantValue;
        }
    }

    #endregion

    #region Methods

    protected override void UpdateValue() {}
    #endregion
}

public class ConstantIntProvider : ConstantDataProvider<int> {}
public class ConstantFloatProvider : ConstantDataProvider<float> { }
public class ConstantStringProvider : ConstantDataProvider<string> { }
