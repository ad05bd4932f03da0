// Stand-ins for UnityEngine.RectTransform and RectTransformUtility (Unity engine, not available here). The rect
// is sizeDelta around the pivot, in the transform's local space. Anchors are kept but not modelled: the rect and the
// position do not follow them, and anchoredPosition3D is the local position (anchors at the parent's pivot). Adding a
// RectTransform to an object turns its Transform into one, as in the engine.
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector3 anchoredPosition3D => localPosition;
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>For a Screen Space - Overlay canvas (cam null), world units are screen pixels; the stand-in
        /// Camera does not project, so a camera is not supported.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (cam != null) throw new NotSupportedException("RectangleContainsScreenPoint with a camera");
            var local = rect.InverseTransformPoint(screenPoint);
            var r = rect.rect;
            return local.x >= r.x && local.x < r.x + r.width && local.y >= r.y && local.y < r.y + r.height;
        }
    }
}
