/*
 * A dismiss button that runs the subscribed handlers once when clicked, then clears them and hides
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
public class UIDismissBlocker : MonoBehaviour
{
    public delegate void OnClickDismiss();
    public event OnClickDismiss onClickDismiss;

    public Button dismissButton;

    public void Awake()
    {
        // The button starts hidden and is hidden again after every click.
        dismissButton.gameObject.SetActive(false);
        dismissButton.onClick.RemoveAllListeners();
        dismissButton.onClick.AddListener(() => onButtonClick());
    }

    public void onButtonClick()
    {
        if (onClickDismiss != null)
        {
            onClickDismiss();
            // Clearing the event means each subscription fires at most once, so a caller must
            // subscribe again for the next dismissal.
            onClickDismiss = null;
        }

		dismissButton.gameObject.SetActive(false);
	}
}
}
