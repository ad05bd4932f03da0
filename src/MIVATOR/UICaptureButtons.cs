/*
 * Wires two buttons to the screenshot and video capture of the PauseCameraHandler singleton,
 * clearing any existing listeners in Start first.
 */
using UnityEngine;

using UnityEngine.UI;

namespace MIVATOR
{
public class UICaptureButtons : MonoBehaviour
{
    public Button captureImage;

    public Button captureVideo;

    void Start()
    {
        captureImage.onClick.RemoveAllListeners();
        captureImage.onClick.AddListener(() => OnClickCaptureImage());

        captureVideo.onClick.RemoveAllListeners();
        captureVideo.onClick.AddListener(() => OnClickCaptureVideo());
    }

    public void OnClickCaptureImage()
    {
        PauseCameraHandler.Instance.TakeScreenShot();
    }


    public void OnClickCaptureVideo()
    {
        PauseCameraHandler.Instance.CaptureVideo();
    }

}
}
