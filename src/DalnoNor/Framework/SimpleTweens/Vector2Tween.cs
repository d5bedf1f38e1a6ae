/*
 * Samples a Vector2 tween: an empty curve returns origin; otherwise delta is mapped through Curve
 * and used to lerp between endpoints picked by Mode.
 */
using UnityEngine;

namespace DalnoNor.Framework.SimpleTweens
{

    [System.Serializable]
    public class Vector2Tween : PropertyTween<Vector2>
    {   
        public override Vector2 Sample(float delta, Vector2 origin)
        {
            if (Curve.keys.Length == 0)
            {
                return origin;
            }

            // A delta at or past the last key's time samples the curve at 1 instead.
            if (delta >= Curve.keys[Curve.length -1].time)
            {
                delta = Curve.Evaluate(1);
            }
            else
            {
                delta = Curve.Evaluate(delta);
            }

            Vector2 start, end;

            switch (Mode)
            {
                // Unlike FloatTween, Offset adds both StartValue and EndValue to origin. Example:
                // origin (100, 0), StartValue (0, 0) and EndValue (50, 0) at curve value 0.5 give
                // (125, 0).
                case TweenMode.Offset:
                    start = origin + StartValue;
                    end = origin + EndValue;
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

            return Vector2.Lerp(start, end, delta);
        }
    }
}
