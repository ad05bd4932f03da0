/*
 * Animates a TextMeshPro number that counts up toward a target and enlarges the text while it
 * climbs. SetTargetValue turns the animation on, and Update then advances valueDisplayed and
 * redraws it every frame.
 */
using System.Text;
using UnityEngine;

namespace MIVATOR {
  public class UINumberIncreaser : MonoBehaviour {
    public TMPro.TextMeshProUGUI textObject;

    public float targetValue;
    public float valueDisplayed;
    public float updateRate = 50.00f;
    public bool isEnabled;

    StringBuilder stringBuilder;
    float scaleValue;

    RectTransform rectTransform;

    void Start() {
      stringBuilder = new StringBuilder("0000");
      valueDisplayed = 0.00f;
      rectTransform = textObject.GetComponent<RectTransform>();
    }

    public void SetTargetValue(int intVal) {
      isEnabled = true;
      targetValue = intVal;
    }

    void Update() {
      if (!isEnabled)
        return;

      UpdateDisplay();
    }

    public void UpdateDisplay() {
      // A shown value above the target is never lowered, so only upward moves animate.
      if (Mathf.Approximately(valueDisplayed, targetValue)) {
      }
      else if (valueDisplayed < targetValue) {
        // With the default rate of 50 and a fixed timestep of 0.02, each call adds 1, and the
        // clamp stops it at targetValue without overshooting.
        valueDisplayed += updateRate * Time.fixedDeltaTime;
        valueDisplayed = Mathf.Clamp(valueDisplayed, 0.00f, targetValue);
      }

      if (valueDisplayed > 0.00f) {
        stringBuilder.Length = 0;
        stringBuilder.Append((int)valueDisplayed);
        textObject.text = stringBuilder.ToString();

      } else {
        stringBuilder.Length = 0;
        stringBuilder.Append("0");
        textObject.text = stringBuilder.ToString();
      }

      if (!Mathf.Approximately(valueDisplayed, targetValue) && valueDisplayed < targetValue) {
        // PingPong keeps the scale between 1 and 1.3 while the count is still rising.
        scaleValue = 1 + Mathf.PingPong(Time.time * updateRate / 2, 0.3f);
      } else {
        scaleValue = 1;
      }

      rectTransform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
    }
  }
}
