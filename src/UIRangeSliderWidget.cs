/*
 * Two sliders pick an in point and an out point on a shared 0 to 1 range and are kept at least one
 * handle gap apart, with fillRect stretched between them. OnEnable wires both sliders and measures
 * the gap from the handle's share of the widget width.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRangeSliderWidget : MonoBehaviour
{

  public Slider inSlider;
  public Slider outSlider;
  public Slider timeSlider;
  public RectTransform fillRect;

  public float inSliderValue;
  public float outSliderValue;
  public float timeSliderValue;

  public float handleRelativeWidth = 0.05f;

  private void OnEnable()
  {
    inSlider.onValueChanged.RemoveAllListeners();
    inSlider.onValueChanged.AddListener((a) => onInSliderChange());
    outSlider.onValueChanged.RemoveAllListeners();
    outSlider.onValueChanged.AddListener((a) => onOutSliderChange());

    UnityEngine.Debug.Log("this,.width:" + GetComponent<RectTransform>().rect.width);
    UnityEngine.Debug.Log("handle,.width:" + inSlider.handleRect.rect.width);
    // A 20-unit handle on a 400-unit widget gives 20 / 400 * 2 = 0.1.
    handleRelativeWidth = inSlider.handleRect.rect.width / GetComponent<RectTransform>().rect.width * 2f;
  }

  public void onInSliderChange()
  {
    // With out at 0.7 and a gap of 0.1, the in point cannot pass 0.6.
    inSliderValue = Mathf.Clamp(inSlider.value, 0f, outSlider.value - handleRelativeWidth);
    inSlider.value = inSliderValue;

    updateFillRect(); 
  }

  public void onOutSliderChange()
  {
    outSliderValue = Mathf.Clamp(outSlider.value, inSlider.value + handleRelativeWidth, 1);
    outSlider.value = outSliderValue;

     updateFillRect();
  }

  public void updateFillRect()
  {
    SetRect(fillRect, inSlider.value, 0, outSlider.value, 0);
  }

  public static void SetRect(RectTransform trs, float left, float top, float right, float bottom)
  {
    trs.anchorMin = new Vector2(left, bottom);
    // top is measured down from the top edge, so passing 0 for both top and bottom spans the full
    // height.
    trs.anchorMax = new Vector2(right, 1 - top);
  }
}
