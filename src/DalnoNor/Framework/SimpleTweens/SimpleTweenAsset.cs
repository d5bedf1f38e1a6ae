/*
 * ScriptableObject asset holding one serialized tween animation collection, exposed read-only
 * through Animations.
 */
using System;
using UnityEngine;

namespace DalnoNor.Framework.SimpleTweens
{

    [Serializable]
    public class SimpleTweenAsset : ScriptableObject
    {
        [SerializeField]
        SimpleTweenAnimationCollection animationCollection;

        public SimpleTweenAnimationCollection Animations
        {
            get
            {
                return animationCollection;
            }
        }
    }
}
