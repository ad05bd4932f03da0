using TMPro;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// One package in the customization panel, labelled with its name.
    /// </summary>
    public class UICustomizeButton : MonoBehaviour
    {
        public TextMeshProUGUI label;
        public CustomizationManager.CustomizeItemGroupSimple package;

        public void SetData(CustomizationManager.CustomizeItemGroupSimple packageVar)
        {
            package = packageVar;
            label.text = package.name;
        }
    }
}
