/*
 * Opens the MainPopup panel chosen in the inspector when this object's Button is clicked, passing
 * null as the second argument.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UIMainPopupQuickLaunch : MonoBehaviour
  {
    public MainPopup.PanelTypes popupType;

    Button button;

    void Start()
    {
      button = GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => onClick());
    }

    void onClick()
    {
      MainPopup.Display(popupType, null);
    }
  }
}
