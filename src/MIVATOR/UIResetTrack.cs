/*
 * Resets the track through GameplayMenuManager on click, and does nothing when no manager instance
 * exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UIResetTrack : MonoBehaviour
  {

    void Start()
    {
      Button button = GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => onClick());
    }

    void onClick()
    {
      if (GameplayMenuManager.Instance != null)
        GameplayMenuManager.Instance.ResetTrack();
    }
  }
}
