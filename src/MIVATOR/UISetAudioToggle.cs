/*
 * Switches the volume of one audio target on and off and shows the localized "on" or "off" text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UISetAudioToggle : MonoBehaviour
  {

    public LocalizationText textMesh;
    public StoryManagerCoreClasses.AudioTargets audioTarget;


    Button button;
    bool state;
    string prefsKey;

    void Start()
    {
      button = GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => onClick());

      // A target named X gives the key "XVol".
      prefsKey = string.Format("{0}Vol", audioTarget.ToString());

      // A missing key defaults to 1, so targets start on, and any stored value above zero counts
      // as on.
      state = PlayerPrefs.GetFloat(prefsKey, 1f) > 0.0f;

      setState(state);
    }

    public void setState(bool stateVar)
    {
      state = stateVar;

      textMesh.SetTextID(!state ? "off" : "on");

      // Off sets the mixer value to 0 and on sets it to 1.
      StoryManager.Instance.SetAudioMixer(audioTarget, !state ? 0 : 1);
    }

    void onClick()
    {
      setState(!state);
    }
  }
}
