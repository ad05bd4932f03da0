/*
 * Asks for confirmation before resetting preferences. The button builds a one-page InfoManager
 * message with OK and Cancel buttons, and its yes action closes the main popup and clears the
 * stored prefs of both MainPopup and StoryManager.
 */
using MIVATOR;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR {
  public class UIOptionsMenu : MonoBehaviour {

    public Button resetPrefsButton;

    public void Awake() {
      // RemoveAllListeners drops only listeners added from code, so any set in the inspector
      // remain.
      resetPrefsButton.onClick.RemoveAllListeners();
      resetPrefsButton.onClick.AddListener(() => resetPrefs());
    }

    public void resetPrefs() {
      InfoManager.Message message = new InfoManager.Message();
      message.hasOkayButton = true;
      InfoManager.MessagePage messageTextPage = new InfoManager.MessagePage();
      messageTextPage.hasText = true;
      messageTextPage.textString = "Reset Preferences?";
      message.yesAction = resetPrefsAction;
      message.hasCancelButton = true;
      message.hasOkayButton = true;
      message.messagePages.Add(messageTextPage);
      InfoManager.Display(message);
    }

    public void resetPrefsAction() {
      MainPopup.Close();
      MainPopup.clearPlayerPrefs();
      StoryManager.clearPlayerPrefs();
    }
  }
}
