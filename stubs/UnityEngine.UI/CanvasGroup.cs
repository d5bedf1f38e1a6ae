// Stand-in for UnityEngine's CanvasGroup (the Unity engine is not here): plain C#, headless; nothing is drawn.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float groupAlpha = 1f;

        public bool interactable = true;

        /// <summary>Kept between 0 and 1, as Unity does.</summary>
        public float alpha
        {
            get { return this.groupAlpha; }
            set { this.groupAlpha = Mathf.Clamp01(value); }
        }
    }
}
