/*
 * Turns the bound float into the target's z rotation, keeping its x and y angles.
 */
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;

[AddComponentMenu("Data Bind/Foundation/Setters/[DB] Rotation Dial Setter")]
public class RotationDialSetter: GameObjectSingleSetter<float>
{

    public float MinRotation;
    public float MaxRotation;

    protected override void OnValueChanged( float newValue )
    {
        var targetAngle = Target.transform.rotation.eulerAngles;
        // 0 gives MinRotation and 1 gives MaxRotation; -90 to 90 with 0.5 gives 0.
        targetAngle.z = ( MinRotation + ( MaxRotation - MinRotation ) * newValue );
        Target.transform.rotation = Quaternion.Euler( targetAngle );

    }

}
