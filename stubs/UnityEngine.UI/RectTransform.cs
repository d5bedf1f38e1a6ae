// Stand-in for UnityEngine's RectTransform (the Unity engine is not here): plain C#, headless.
// No layout runs: anchoredPosition is the local x/y, rect is sizeDelta placed around the pivot.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = this.localPosition;
                return new Vector2(local.x, local.y);
            }
            set
            {
                Vector3 local = this.localPosition;
                this.localPosition = new Vector3(value.x, value.y, local.z);
            }
        }

        public Rect rect
        {
            get { return new Rect(-this.pivot.x * this.sizeDelta.x, -this.pivot.y * this.sizeDelta.y, this.sizeDelta.x, this.sizeDelta.y); }
        }
    }
}
