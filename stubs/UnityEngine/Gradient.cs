// Stand-in for UnityEngine.Gradient (Unity engine, not available here): colour and alpha keys blended
// linearly, clamped outside the first and last key.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// The key setters keep the caller's array and sort it in place, and the getters return
        /// that same array, so later edits to it change this gradient; Unity copies the keys both
        /// ways.
        /// </summary>
        public GradientColorKey[] colorKeys
        {
            get => m_ColorKeys;
            set { m_ColorKeys = value; Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time)); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => m_AlphaKeys;
            set { m_AlphaKeys = value; Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time)); }
        }

        public Color Evaluate(float time)
        {
            var rgb = Blend(m_ColorKeys.Length, i => m_ColorKeys[i].time, i => m_ColorKeys[i].color, time);
            var alpha = Blend(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, i => new Color(0f, 0f, 0f, m_AlphaKeys[i].alpha), time);
            return new Color(rgb.r, rgb.g, rgb.b, alpha.a);
        }

        private static Color Blend(int count, Func<int, float> timeOf, Func<int, Color> colorOf, float time)
        {
            if (count == 0) return Color.white;
            if (time <= timeOf(0)) return colorOf(0);
            for (var i = 1; i < count; i++)
            {
                if (time > timeOf(i)) continue;
                var t = (time - timeOf(i - 1)) / (timeOf(i) - timeOf(i - 1));
                return colorOf(i - 1) * (1f - t) + colorOf(i) * t;
            }
            return colorOf(count - 1);
        }
    }
}
