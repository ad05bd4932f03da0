using UnityEngine;
using UnityEngine.EventSystems;

namespace MIVATOR
{
    /// <summary>
    /// A button that tells a tap from a hold: let go before the hold time is a short click; held that long is a long
    /// hold, reported once while still held, and its release is no click.
    /// </summary>
    public class UILongShortButtonHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public delegate void OnButtonEvent();
        public event OnButtonEvent onShortClick;
        public event OnButtonEvent onLongHold;

        public float longHoldTime = 1f;

        bool pressed;
        bool held;
        float pressTime;

        public void OnPointerDown(PointerEventData eventData)
        {
            pressed = true;
            held = false;
            pressTime = Time.unscaledTime;
        }

        void Update()
        {
            if (pressed && !held && Time.unscaledTime - pressTime >= longHoldTime)
            {
                held = true;
                if (onLongHold != null)
                {
                    onLongHold();
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (pressed && !held && onShortClick != null)
            {
                onShortClick();
            }
            pressed = false;
        }
    }
}
