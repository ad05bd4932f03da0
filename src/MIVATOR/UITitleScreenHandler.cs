/*
 * Moves from the title screen to the "StartMenu" panel either when the tap button is pressed or
 * three seconds after the screen is enabled. OnEnable restarts the timer each time the screen is
 * shown and OnDisable stops it, so the automatic move never fires while the screen is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UITitleScreenHandler : MonoBehaviour
  {
    public Button tapToRideButton;

    /// <summary>
    /// Kept so that exactly this coroutine can be stopped later.
    /// </summary>
    IEnumerator goToStartScreenCoroutine;

    public void Awake()
    {
      tapToRideButton.onClick.RemoveAllListeners();
      tapToRideButton.onClick.AddListener(() => OnClickTapToRideButton());
    }

    public void OnEnable()
    {
      if (goToStartScreenCoroutine != null)
      {
        StopCoroutine(goToStartScreenCoroutine);
        goToStartScreenCoroutine = null;
      }
      goToStartScreenCoroutine = AutoGoToStartMenu();
      StartCoroutine(goToStartScreenCoroutine);
    }

    public void OnDisable()
    {
      if (goToStartScreenCoroutine != null)
      {
        StopCoroutine(goToStartScreenCoroutine);
        goToStartScreenCoroutine = null;
      }
    }

    public void OnClickTapToRideButton()
    {
      MenuSystem.Instance.GoToMenuByPanelName("StartMenu");
    }

    public IEnumerator AutoGoToStartMenu()
    {
      yield return new WaitForSeconds(3f);
      MenuSystem.Instance.GoToMenuByPanelName("StartMenu");
    }
  }
}
