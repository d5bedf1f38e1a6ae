/*
 * Republishes a bound float limited to the serialized range, which defaults to 0 to 100.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Clamps the source value based on the min and max ones.
/// </summary>
[AddComponentMenu("DalnoNor/Checks/[DB] Clamp Provider")]
public class ClampProvider : DataProvider
{
    #region Fields
    public DataBinding Source;
    [SerializeField] private float minValue = 0;
    [SerializeField] private float maxValue = 100f;
    #endregion

    #region Properties

    public override object Value
    {
        get
        {
            // Example: with the default range, a source of 150 yields 100 and a source of -5
            // yields 0.
            return Mathf.Clamp(Source.GetValue<float>(), this.minValue, this.maxValue);
        }
    }

    #endregion

    #region Methods
    protected void Awake()
    {
      this.AddBinding(this.Source);
    }

    protected override void UpdateValue()
    {
        this.OnValueChanged(this.Value);
    }

    #endregion
}
