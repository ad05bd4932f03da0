using TMPro;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// One row of the localization debug panel: a text pack's group and key, and its text in the active language.
    /// </summary>
    public class LocalizationDebugItem : MonoBehaviour
    {
        public TextMeshProUGUI keyText;
        public TextMeshProUGUI valueText;

        public void SetData(LocalizationManager.TextPack textPack)
        {
            keyText.text = textPack.group + "/" + textPack.key;
            valueText.text = LocalizationManager.LookUpString(textPack.key);
        }
    }
}
