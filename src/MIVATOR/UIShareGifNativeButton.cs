/*
 * Shows GIF encoding progress on a bar while the object is enabled. OnEnable resets the bar to
 * zero and subscribes to CaptureManager's progress event, and OnDisable unsubscribes, each only
 * when a CaptureManager instance exists.
 */
using MIVATOR;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UIShareGifNativeButton : MonoBehaviour
  {

    public Button button;
    public UIProgressBar progressBar;

    public int clickCount;

    public void OnEnable()
    {
      clickCount = 0;
      progressBar.setValue(0);

      if (CaptureManager.Instance != null)
        CaptureManager.Instance.onGifEncodingProgress += onProgress;

      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => OnClick());
    }

    public void OnDisable()
    {
      if (CaptureManager.Instance != null)
        CaptureManager.Instance.onGifEncodingProgress -= onProgress;
    }

    /// <summary>
    /// valueVar goes straight to the bar as a width fraction.
    /// </summary>
    public void onProgress(float valueVar)
    {
      progressBar.setValue(valueVar);
    }

    public void OnClick()
    {
    }
  }
}
