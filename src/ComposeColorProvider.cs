/*
 * Builds a Color from four bound floats for red, green, blue and alpha, and republishes it
 * whenever any of the four bindings changes.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Composes a color from four float values and outputs it.
/// </summary>
[AddComponentMenu("DalnoNor/Checks/[DB] InStringList Check")]
public class ComposeColorProvider : DataProvider
{
#region Fields

    public DataBinding R;
    public DataBinding G;
    public DataBinding B;
    public DataBinding A;

#endregion

#region Properties

    public override object Value
    {
        get
        {
            // Each channel is passed on without clamping, so sources are expected in Unity's 0 to
            // 1 color range; for example 1, 0.5, 0, 1 gives opaque orange.
            float r = R.GetValue<float>();
            float g = G.GetValue<float>();
            float b = B.GetValue<float>();
            float a = A.GetValue<float>();

            return new Color(r, g, b, a);
        }
    }

#endregion

#region Methods

    protected void Awake()
    {
        this.AddBinding(R);
        this.AddBinding(G);
        this.AddBinding(B);
        this.AddBinding(A);
    }

    protected override void UpdateValue()
    {
        this.OnValueChanged(this.Value);
    }
    #endregion
}
