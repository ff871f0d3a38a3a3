// Stand-in for TextMeshPro's UI text (TMPro): holds its text, colour and alignment.
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center, Right }

    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
        public TextAlignmentOptions alignment = TextAlignmentOptions.Center;
    }
}
