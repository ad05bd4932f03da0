/*
 * Passes setPauseState to StoryManager.PauseChangeEvent on click, so the inspector value decides
 * whether this button pauses or resumes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UIPauseButton : MonoBehaviour
  {
    public bool setPauseState;

    Button button;

    void Start()
    {
      button = GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => onClick());
    }

    void onClick()
    {
      StoryManager.Instance.PauseChangeEvent(setPauseState);
    }
  }
}
