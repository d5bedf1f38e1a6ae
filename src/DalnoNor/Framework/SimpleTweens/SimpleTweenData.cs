/*
 * Serialized step of a track: a duration plus position, scale, rotation and alpha tweens that are
 * applied together.
 */
using System;
using UnityEngine;

namespace DalnoNor.Framework.SimpleTweens
{

    [Serializable]
    public class SimpleTweenData
    {
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("Duration")]
        float duration = 1.0f;
        public Vector2Tween PositionTween;
        public Vector2Tween ScaleTween;
        public FloatTween RotationTween;
        public FloatTween AlphaTween;

        /// <summary>
        /// A stored duration of 0 reads as 0.0001, so dividing by Duration never divides by zero.
        /// </summary>
        public float Duration
        {
            get
            {
                return duration == 0 ? 0.0001f : duration;
            }
        }
    }
}
