/*
 * A button that switches dev mode. Start reads the saved state and applies it. Each click flips
 * the flag, sets the label's text ID to "on" or "off" and passes the new state to
 * StoryManager.SetDevMode.
 */
using UnityEngine;
using UnityEngine.UI;


namespace MIVATOR
{
public class UIDevModeToggle : MonoBehaviour
{
    public LocalizationText textMesh;
    bool state = false;

    string prefsKey;


    void Start()
    {
        Button buttonRef = GetComponent<Button>();
        buttonRef.onClick.RemoveAllListeners();
        buttonRef.onClick.AddListener(() => onClick());

        prefsKey = "DevMode";
        // Only a stored value of 1 means on. A missing key or any other value means off.
        state = PlayerPrefs.GetInt(prefsKey, 0) == 1;
        setState(state);
    }

    public void setState(bool stateVar)
    {
        state = stateVar;
        // StoryManager keeps the state and stores it in the preference.
        textMesh.SetTextID(!state ? "off" : "on");
        MIVATOR.StoryManager.SetDevMode(state);
    }

    void onClick()
    {
        setState(!state);
    }
}
}
