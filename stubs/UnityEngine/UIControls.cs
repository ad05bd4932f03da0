// Stand-ins for the Unity UI (com.unity.ugui) controls and layout parts that the scripts call: Button, Toggle,
// ScrollRect, LayoutElement, GridLayoutGroup and Canvas (Unity engine, not available here). Fields and events only:
// nothing is drawn or laid out. The host "clicks" a Button by invoking its onClick; setting a Toggle's isOn to a new
// value fires its onValueChanged, as a tap would. Setting a ScrollRect's normalized position moves its content so that the part of
// the content beyond its own rect is scrolled by that fraction (0 = left/bottom edges aligned, 1 = right/top).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool inertia = true;

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value); }

        // The content's lower-left corner in this rect's space, and the length of content beyond this rect.
        private Vector3 ContentMin() => transform.InverseTransformPoint(content.TransformPoint(new Vector3(content.rect.x, content.rect.y, 0f)));
        private float Hidden(int axis) => axis == 0 ? content.rect.width - View.width : content.rect.height - View.height;
        private float ViewMin(int axis) => axis == 0 ? View.x : View.y;
        private Rect View => ((RectTransform)transform).rect;

        private float GetNormalized(int axis) => (ViewMin(axis) - ContentMin()[axis]) / Hidden(axis);

        private void SetNormalized(int axis, float value)
        {
            var delta = Vector3.zero;
            delta[axis] = ViewMin(axis) - value * Hidden(axis) - ContentMin()[axis];
            content.position += transform.TransformPoint(delta) - transform.TransformPoint(Vector3.zero);
        }
    }

    public class LayoutElement : MonoBehaviour
    {
        public float preferredWidth = -1f;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>Nothing is laid out here, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }
}
