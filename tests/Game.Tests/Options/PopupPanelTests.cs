/*
 * Tests for the main popup's panels: resetting preferences through the info box, the customize
 * panel's package list with its category filter, and the localization debug list. Each test builds
 * its panel with Popup, which creates the popup with its contents hidden, lets the caller wire the
 * panel's template objects, and registers the panel before MainPopup.Display opens it by type.
 * Labels then reads back the text of the live components of one type, so the tests can compare the
 * rows shown.
 */
using System.Linq;
using MIVATOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Options.OptionsTests;

namespace Game.Tests.Options
{
    public class PopupPanelTests : World
    {
        /// <summary>The main popup holding one panel, built hidden so that the panel's fields are set before it wakes.</summary>
        static T Popup<T>(MainPopup.PanelTypes type, System.Action<T> setup) where T : MainPopupPanelBase
        {
            var popup = UI<MainPopup>("MainPopup");
            popup.contents = UI<RectTransform>("Contents", popup.gameObject).gameObject;
            // Switched off before the panel exists: objects created under an inactive parent are
            // inactive too, so setup can fill the panel's fields before it runs.
            popup.contents.SetActive(false);
            var panel = UI<T>("Panel", popup.contents);
            panel.panelType = type;
            // Setup runs while the panel is still inactive; the tests use it to hang template
            // objects and category buttons under the panel.
            setup(panel);
            // Registered with its panelType, so the test's later MainPopup.Display of the same
            // type can reach this panel.
            popup.panels.Add(panel);
            return panel;
        }

        /// <summary>
        /// FindObjectsOfType without arguments skips inactive objects, so only the live components
        /// are read; the assertions compare the arrays element by element, so order counts.
        /// </summary>
        static string[] Labels<T>(System.Func<T, TextMeshProUGUI> label) where T : Component =>
            Object.FindObjectsOfType<T>().Select(c => label(c).text).ToArray();

        [Fact]
        public void ResetPreferencesAsksFirstAndOnOkClearsThePrefsAndSettingsAndPutsTheDefaultsInEffectButKeepsTheWallet()
        {
            var story = Story();
            var info = Screens.Screens.InfoBox();
            Popup<MainPopupPanelBase>(MainPopup.PanelTypes.Options, _ => { });
            MainPopup.Display(MainPopup.PanelTypes.Options);
            // Non-default values set before the reset: DevMode on, music mixer level, quality
            // level 2, and a wallet of 50 credit saved under the PlayerPrefs key.
            PlayerPrefs.SetInt("DevMode", 1);
            story.SetAudioMixer(StoryManagerCoreClasses.AudioTargets.music, 0f);
            QualityManager.setQuality(2);
            UserPrefs.Save("PlayerPrefs", new PlayerPrefsCoreClasses.PlayerPrefs { rewards = { credit = 50 } });
            var go = new GameObject("Options");
            // The options menu is built inactive so that resetPrefsButton is assigned before the
            // component wakes and hooks up its click.
            go.SetActive(false);
            var options = go.AddComponent<UIOptionsMenu>();
            options.resetPrefsButton = UI<Button>("Reset", go);
            go.SetActive(true);

            // The first press only asks; cancelling must hide the box and leave DevMode at 1.
            options.resetPrefsButton.onClick.Invoke();
            Assert.Equal("Reset Preferences?", info.messageText.text);
            info.cancelButton.onClick.Invoke();
            Assert.False(info.contents.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("DevMode", 0));

            options.resetPrefsButton.onClick.Invoke();
            // Confirming closes the main popup, clears DevMode, sets both the saved and the live
            // quality to 0 and the music to 0 dB, while the saved wallet must keep its 50 credit.
            info.okayButton.onClick.Invoke();
            Assert.False(MainPopup.Instance.contents.activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt("DevMode", 0));
            Assert.Equal(0, UserPrefs.LoadData("UserPrefsData").quality);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.True(story.audioMixer.GetFloat("musicVol", out var db) && db == 0f);
            Assert.Equal(50, UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.credit);
        }

        [Fact]
        public void TheCustomizePanelListsThePackagesAndACategoryKeepsThoseWithItsItemTypes()
        {
            var manager = UI<CustomizationManager>("CustomizationManager");
            // Stickers is given no item types, so a type filter has nothing in it to keep.
            manager.packages.Add(new CustomizationManager.CustomizeItemGroupSimple { name = "Stickers" });
            var frames = UI<UICustomizeCategoryButton>("Frames");
            frames.button = frames.gameObject.AddComponent<Button>();
            // This category keeps the packages that hold Frame items.
            frames.displayFilters.Add(CustomizationManager.CustomizationType.Frame);
            Popup<CustomizePanelHandler>(MainPopup.PanelTypes.Customize, panel =>
            {
                panel.gridLayout = UI<UISetDynamicGridLayoutSize>("Grid", panel.gameObject);
                panel.buttonTemplate = UI<UICustomizeButton>("Package", panel.gridLayout.gameObject);
                panel.buttonTemplate.label = UI<TextMeshProUGUI>("Label", panel.buttonTemplate.gameObject);
                panel.categoryButtons = new System.Collections.Generic.List<UICustomizeCategoryButton> { frames };
            });

            MainPopup.Display(MainPopup.PanelTypes.Customize);
            Assert.Equal(new[] { "Stock", "Chrome", "Stickers" }, Labels<UICustomizeButton>(b => b.label));
            frames.button.onClick.Invoke();
            // The filtered list is only checked after a frame has passed.
            EngineHost.Step();
            Assert.Equal(new[] { "Stock", "Chrome" }, Labels<UICustomizeButton>(b => b.label));
        }

        [Fact]
        public void TheLocalizationDebugPanelListsEveryTextByGroupAndKeyAndReopensWithoutDuplicates()
        {
            // Expected row count: the text packs summed over every text group.
            var texts = UI<LocalizationManager>("LocalizationManager").textPacksContainer.textGroups.Sum(g => g.textPacks.Count);
            Popup<DebugLocalizationHandler>(MainPopup.PanelTypes.LocalizationDebug, panel =>
            {
                panel.templateItem = UI<LocalizationDebugItem>("Row", UI<RectTransform>("List", panel.gameObject).gameObject);
                panel.templateItem.keyText = UI<TextMeshProUGUI>("Key", panel.templateItem.gameObject);
                panel.templateItem.valueText = UI<TextMeshProUGUI>("Value", panel.templateItem.gameObject);
            });

            // Opened twice: the second Display must give the same row count, not a second set of
            // rows on top of the first.
            for (var i = 0; i < 2; i++)
            {
                MainPopup.Display(MainPopup.PanelTypes.LocalizationDebug);
                EngineHost.Step();
                var rows = Object.FindObjectsOfType<LocalizationDebugItem>();
                Assert.Equal(texts, rows.Length);
                Assert.Contains(rows, r => r.keyText.text == "challenges/gold" && r.valueText.text == "Gold");
            }
        }
    }
}
