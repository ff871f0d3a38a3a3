// Stand-in for Unity's UI package (UnityEngine.UI): the components the game's screens read and
// write, holding their values; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear() { }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);

        /// <summary>
        /// This body is empty in this stub; Unity's Graphic fills the helper with a quad covering
        /// its rect.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 velocity;
        public float verticalNormalizedPosition = 1;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }
}
