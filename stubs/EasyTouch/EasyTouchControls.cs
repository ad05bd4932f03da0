// Stand-ins for EasyTouch Controls (global namespace; third-party asset, not available here): ETCJoystick,
// ETCButton and ComponentExtensions. The controls read no touches; the host part touches them as a finger would:
//   joystick.Move(axis)  raises onMove(axis), each axis -1..1
//   joystick.Release()   raises onTouchUp, then onMoveEnd
//   button.Press()       raises onDown, then onPressed in every Update while held
//   button.Release()     raises onUp
// A touch only begins (Move, Press) on an active, enabled control whose nearest GraphicRaycaster above it is
// enabled, as the UI event system routes touches; a begun touch goes on until its release.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ETCJoystick : MonoBehaviour
{
    public UnityEvent<Vector2> onMove = new UnityEvent<Vector2>();
    public UnityEvent onMoveEnd = new UnityEvent();
    public UnityEvent onTouchUp = new UnityEvent();
    private bool m_Touched;

    public void Move(Vector2 axis)
    {
        if (!m_Touched && !ComponentExtensions.Reachable(this)) return;
        m_Touched = true;
        onMove.Invoke(axis);
    }

    public void Release()
    {
        if (!m_Touched) return;
        m_Touched = false;
        onTouchUp.Invoke();
        onMoveEnd.Invoke();
    }
}

public class ETCButton : MonoBehaviour
{
    public UnityEvent onDown = new UnityEvent();
    public UnityEvent onPressed = new UnityEvent();
    public UnityEvent onUp = new UnityEvent();
    private bool m_Held;

    public void Press()
    {
        if (m_Held || !ComponentExtensions.Reachable(this)) return;
        m_Held = true;
        onDown.Invoke();
    }

    public void Release()
    {
        if (!m_Held) return;
        m_Held = false;
        onUp.Invoke();
    }

    private void Update()
    {
        if (m_Held) onPressed.Invoke();
    }
}

public static class ComponentExtensions
{
    public static RectTransform rectTransform(this Component cp) => cp.transform as RectTransform;

    /// <summary>Unclamped: maps from1..to1 onto from2..to2.</summary>
    public static float Remap(this float value, float from1, float to1, float from2, float to2) =>
        (value - from1) / (to1 - from1) * (to2 - from2) + from2;

    internal static bool Reachable(Behaviour control)
    {
        if (!control.isActiveAndEnabled) return false;
        for (var t = control.transform; t != null; t = t.parent)
        {
            var raycaster = t.GetComponent<GraphicRaycaster>();
            if (raycaster != null) return raycaster.enabled;
        }
        return false;
    }
}
