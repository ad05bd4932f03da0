/*
 * Draws a horizontal bar by stretching progressRect's anchors from the left edge out to a given
 * fraction of its parent's width, and lets callers recolor the bar's image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UIProgressBar : MonoBehaviour
  {

    public RectTransform progressRect;
    public float startValue;
    public Image progressImage;

    public void Start()
    {
      setValue(startValue);
    }

    /// <summary>
    /// setValue(0.25) sets anchorMin to (0, 0) and anchorMax to (0.25, 1), so the anchors span the
    /// left quarter.
    /// </summary>
    public void setValue(float valueVar)
    {
      setAnchors(progressRect, 0, 1, valueVar, 0);
    }

    public static void setAnchors(RectTransform trs, float left, float top, float right, float bottom)
    {
      trs.anchorMin = new Vector2(left, bottom);
      trs.anchorMax = new Vector2(right, top);
    }

    public void SetColor(Color colorVar)
    {
      progressImage.color = colorVar;
    }
  }
}
