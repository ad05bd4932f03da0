using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The one popup over the screens: shows one of its panels by type, handing it the options, until closed.
    /// </summary>
    public class MainPopup : UnitySingleton<MainPopup>
    {
        protected override void Init()
        {
            // Each scene has its own menus, which go with it.
            Persist = false;
        }

        public enum PanelTypes
        {
            Loading,
            Options,
            Customize,
            LocalizationDebug
        }

        public GameObject contents;
        public List<MainPopupPanelBase> panels = new List<MainPopupPanelBase>();

        public static void Display(PanelTypes panelType, Dictionary<string, string> optionDict = null)
        {
            if (Instance == null)
            {
                return;
            }
            Instance.contents.SetActive(true);
            foreach (MainPopupPanelBase panel in Instance.panels)
            {
                panel.gameObject.SetActive(panel.panelType == panelType);
                if (panel.panelType == panelType)
                {
                    panel.display(optionDict);
                }
            }
        }

        public static void Close()
        {
            if (Instance != null)
            {
                Instance.contents.SetActive(false);
            }
        }

        /// <summary>
        /// The saved settings (quality, rider, ...) go back to their defaults; the player's record stays.
        /// </summary>
        public static void clearPlayerPrefs()
        {
            UserPrefs.Save("UserPrefsData", new UserPrefs.UserPrefsData());
        }
    }
}
