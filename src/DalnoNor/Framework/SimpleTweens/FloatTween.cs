/*
 * Samples a float tween by passing delta through Curve and interpolating between endpoints picked
 * by Mode.
 */
using UnityEngine;

namespace DalnoNor.Framework.SimpleTweens
{

    [System.Serializable]
    public class FloatTween : PropertyTween<float>
    {   
        public override float Sample(float delta, float origin)
        {
            delta = Curve.Evaluate(delta);

            float start = 0;
            float end = 0;

            // With origin 10, StartValue 0, EndValue 5 and a curve value of 0.5: Offset gives
            // Lerp(10, 15) = 12.5, TargetEnd gives Lerp(10, 5) = 7.5, and Normal gives 2.5.
            // Mathf.Lerp clamps the curve value to 0..1.
            switch (Mode)
            {
                case TweenMode.Offset:
                    start = origin;
                    end = start + (EndValue - StartValue);
                    break;

                case TweenMode.TargetEnd:
                    start = origin;
                    end = start + (EndValue - origin);
                    break;

                default:
                case TweenMode.Normal:
                    start = StartValue;
                    end = EndValue;
                    break;
            }

            return Mathf.Lerp(start, end, delta);
        }
    }
}
