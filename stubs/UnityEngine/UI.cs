// Stand-ins for UnityEngine.CanvasGroup and the Unity UI (com.unity.ugui) parts that the scripts call: Graphic,
// Image, RawImage, Slider and GraphicRaycaster (Unity engine, not available here). They hold their settings and draw
// nothing; setting a Slider's value to a new one fires its onValueChanged, as a drag would. A
// GraphicRaycaster hits the enabled Graphics under its object whose rect holds the point, topmost (last in
// hierarchy order) first; while it is disabled, pointer input does not reach the controls under it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;

        public float alpha { get => m_Alpha; set => m_Alpha = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
    }

    public class GraphicRaycaster : MonoBehaviour
    {
        internal void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (var graphic in GetComponentsInChildren<Graphic>().Where(g => g.enabled).Reverse())
                if (RectTransformUtility.RectangleContainsScreenPoint((RectTransform)graphic.transform, eventData.position, null))
                    resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject });
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public class SliderEvent : Events.UnityEvent<float> { }

        [SerializeField] private float m_Value;
        public RectTransform handleRect;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => m_Value;
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = "";
    }
}
