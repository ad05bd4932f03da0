using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// A panel of the main popup: display is called with the options each time the popup shows it.
    /// </summary>
    public class MainPopupPanelBase : MonoBehaviour
    {
        public MainPopup.PanelTypes panelType;

        protected Dictionary<string, string> _optionDict;

        public virtual void display(Dictionary<string, string> optionDictVar = null)
        {
            _optionDict = optionDictVar;
        }
    }
}
