/*
 * Base for serialized per-property tweens; Sample maps progress delta and the target's captured
 * origin value to a result.
 */
using UnityEngine;

namespace DalnoNor.Framework.SimpleTweens
{

    [System.Serializable]
    public abstract class PropertyTween<T>
    {
        public bool Active = true;

        public T StartValue;
        public T EndValue;

        public TweenMode Mode = TweenMode.Offset;
        public AnimationCurve Curve;

        public abstract T Sample(float delta, T origin);
    }
}
