using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    /// <summary>
    /// A category tab of the customization panel: the item types it shows (None: all).
    /// </summary>
    public class UICustomizeCategoryButton : MonoBehaviour
    {
        public Button button;
        public List<CustomizationManager.CustomizationType> displayFilters = new List<CustomizationManager.CustomizationType>();
    }
}
