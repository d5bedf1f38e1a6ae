// Stand-in for TextMeshPro's text components (the TextMeshPro library is not here): plain C#, headless;
// text is stored, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }
}
