// Stand-in for UnityEngine.UI's Image, Text, Button, ScrollRect, LayoutGroup and LayoutElement (the Unity UI
// library is not here): plain C#, headless; values are stored, nothing is drawn or laid out.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Button : MonoBehaviour
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public bool interactable = true;

        [SerializeField]
        private Image targetImage;

        /// <summary>The button's graphic; by default the Image on the same object.</summary>
        public Image image
        {
            get
            {
                if (this.targetImage == null)
                {
                    this.targetImage = this.GetComponent<Image>();
                }
                return this.targetImage;
            }
            set { this.targetImage = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;

        public Vector2 velocity;

        public Vector2 normalizedPosition;

        public float horizontalNormalizedPosition
        {
            get { return this.normalizedPosition.x; }
            set { this.normalizedPosition.x = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return this.normalizedPosition.y; }
            set { this.normalizedPosition.y = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : MonoBehaviour
    {
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : MonoBehaviour
    {
        public float preferredHeight = -1f;
    }
}
