// Stand-in for TOD_Sky of the "Time of Day" asset (global namespace; not available here): it renders no sky.
// SampleAtmosphere gives the sky colour seen along a direction: a pale horizon blending into a deep blue zenith
// as the direction rises, and the dark ground colour below the horizon.
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
    private static readonly Color s_Ground = new Color(0.25f, 0.25f, 0.25f, 1f);
    private static readonly Color s_Horizon = new Color(0.75f, 0.82f, 0.9f, 1f);
    private static readonly Color s_Zenith = new Color(0.2f, 0.4f, 0.8f, 1f);

    public Color SampleAtmosphere(Vector3 direction, bool directLight = true)
    {
        var up = direction.normalized.y;
        if (up < 0f) return s_Ground;
        return new Color(Mathf.Lerp(s_Horizon.r, s_Zenith.r, up), Mathf.Lerp(s_Horizon.g, s_Zenith.g, up), Mathf.Lerp(s_Horizon.b, s_Zenith.b, up), 1f);
    }
}
