/*
 * Data for tween animations: a collection holds animations, each pairing a child path with a
 * track, and a track is a list of tweens played back to back. GetTweenAtTime turns an elapsed time
 * into the active tween and its progress. A track lasts as long as the sum of its tween durations,
 * and a collection lasts as long as its longest track.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalnoNor.Framework.SimpleTweens
{

    [System.Serializable]
    public class SimpleTweenAnimationCollection
    {
        public List<SimpleTweenAnimation> Animations;

        public float GetMaxDuration()
        {
            // Starts at 0, so an empty list reports a duration of 0.
            float maxDuration = 0;

            foreach (SimpleTweenAnimation anim in Animations)
            {
                maxDuration = Mathf.Max(maxDuration, anim.GetDuration());
            }

            return maxDuration;
        }
        
    }


    [System.Serializable]
    public class SimpleTweenAnimation
    {
        public string ObjectPath;
        public SimpleTweenAnimationTrack AnimationTack;

        public float GetDuration()
        {
            return AnimationTack.TotalDuration;
        }
    }

    [System.Serializable]
    public class SimpleTweenAnimationTrack
    {
        public List<SimpleTweenData> Tweens;

        /// <summary>
        /// Walks the running sum of durations and picks the first tween whose end is at or after
        /// elapsedTime, with delta as the fraction of that tween passed. Example: durations 1 and 2
        /// at time 2.5 give sums 1 then 3, so delta = (2 - 0.5) / 2 = 0.75. A time exactly on a
        /// boundary gives the earlier tween at delta 1, and a time past the end gives the last
        /// tween at 1.
        /// </summary>
        public SimpleTweenData GetTweenAtTime(float elapsedTime, out float delta)
        {
            float subTime = 0;

            for (int i = 0; i < Tweens.Count; i++)
            {
                SimpleTweenData data = Tweens[i];

                subTime += data.Duration;
                if (elapsedTime <= subTime)
                {
                    if (data.Duration == 0)
                    {
                        Debug.Log("TweenDuration is 0");
                        delta = 1;
                    }
                    else
                    {
                        delta = (data.Duration - (subTime - elapsedTime)) / data.Duration;
                    }

                    return data;
                }
            }

            Debug.Log("Found end at GetTweenAtTime");
            delta = 1;
            return Tweens[Tweens.Count - 1];
        }

        public float  TotalDuration
        {
            get
            {
                float tempTotal = 0;

                for (int i = 0; i < Tweens.Count; i++)
                {
                    SimpleTweenData data = Tweens[i];

                    tempTotal += data.Duration;
                }

                return tempTotal;
            }
        }
    }
}
