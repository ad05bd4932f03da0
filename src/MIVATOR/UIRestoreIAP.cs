/*
 * Asks the TransactionManager's app store to restore earlier purchases on click, and does nothing
 * when no TransactionManager instance exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UIRestoreIAP : MonoBehaviour
  {

    void Start()
    {
      Button button = GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => onClick());
    }

    void onClick()
    {
      if (TransactionManager.Instance != null)
        TransactionManager.Instance.AppStore.RestorePurchases();
    }
  }
}
