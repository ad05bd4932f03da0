using TMPro;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// A label that shows the text of its key in the active language, and shows it again whenever the StoryManager
    /// announces a language change.
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocalizationText : MonoBehaviour
    {
        public string textID;

        void OnEnable()
        {
            relabel();
            if (StoryManager.Instance != null)
            {
                StoryManager.Instance.onLocalizationChange += relabel;
            }
        }

        void OnDisable()
        {
            if (StoryManager.Instance != null)
            {
                StoryManager.Instance.onLocalizationChange -= relabel;
            }
        }

        public void SetTextID(string key)
        {
            textID = key;
            relabel();
        }

        void relabel()
        {
            if (!string.IsNullOrEmpty(textID))
            {
                GetComponent<TextMeshProUGUI>().text = LocalizationManager.LookUpString(textID);
            }
        }
    }
}
