// Stand-in for TouchScript's FlickGesture (the TouchScript library is not here): plain C#, headless.
// There is no touch input: Flick(vector) raises a flick as a swipe would.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class FlickGesture : MonoBehaviour
    {
        public event EventHandler<EventArgs> Flicked;

        /// <summary>Direction and length of the last flick, in screen pixels.</summary>
        public Vector2 ScreenFlickVector { get; private set; }

        public void Flick(Vector2 screenFlickVector)
        {
            this.ScreenFlickVector = screenFlickVector;
            if (this.Flicked != null)
            {
                this.Flicked(this, EventArgs.Empty);
            }
        }
    }
}
