// Plain stand-in for the Unity engine's UI (UnityEngine.UI, CanvasGroup, RectTransform), written
// for this project: values only, nothing is laid out or drawn; Text traces what it shows.
// RectTransform keeps anchors, pivot, sizeDelta and takes anchoredPosition as its local x, y.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100.0f, 100.0f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get
            {
                return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x,
                                   anchoredPosition.y - sizeDelta.y * pivot.y);
            }
            set
            {
                Vector2 max = offsetMax;
                SetOffsets(value, max);
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                return new Vector2(anchoredPosition.x + sizeDelta.x * (1.0f - pivot.x),
                                   anchoredPosition.y + sizeDelta.y * (1.0f - pivot.y));
            }
            set
            {
                Vector2 min = offsetMin;
                SetOffsets(min, value);
            }
        }

        private void SetOffsets(Vector2 min, Vector2 max)
        {
            sizeDelta = new Vector2(max.x - min.x, max.y - min.y);
            anchoredPosition = new Vector2(min.x + sizeDelta.x * pivot.x, min.y + sizeDelta.y * pivot.y);
        }

        /// <summary>Size from sizeDelta and the anchors' share of the parent (the screen at the top).</summary>
        public Rect rect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                float pw = p != null ? p.rect.width : Screen.width;
                float ph = p != null ? p.rect.height : Screen.height;
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * pw;
                float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * ph;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1.0f;
        [SerializeField] private bool m_Interactable = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        /// <summary>A change is traced as "text NAME: value".</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (value != m_Text)
                {
                    m_Text = value;
                    UnityHost.Trace("text " + name + ": " + value);
                }
            }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        /// <summary>
        /// Nothing in this stub invokes onClick, so listeners run only when code calls Invoke; in
        /// Unity a click on an interactable button invokes it.
        /// </summary>
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }
}
