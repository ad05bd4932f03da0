/*
 * Tests the store popup: item listing, paid packs, rewarded videos, restore, and the credit
 * display. OpenStore adds a TransactionManager, builds a StorePopup and a fully wired button
 * template, then steps one frame so the popup lays out a button per store item. Item picks those
 * buttons by category, and Credits reads back the saved reward credits. Static flags on Store and
 * Advertisement decide whether a payment succeeds or a video finishes. Their default leaves both
 * unpaid.
 */
using System.Linq;
using MIVATOR;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Options.OptionsTests;
using static MIVATOR.TransactionManager;

namespace Game.Tests.Store
{
    public class StoreTests : World
    {
        static StorePopup OpenStore()
        {
            new GameObject("TransactionManager").AddComponent<TransactionManager>();
            var popup = UI<StorePopup>("Store");
            // The template is a button under the popup, with its price, value, icon, border,
            // offline overlay and debug fields each set to their own child object.
            var template = UI<Button>("Item", popup.gameObject).gameObject.AddComponent<UIStoreButton>();
            template.buttonText = UI<TextMeshProUGUI>("Price", template.gameObject);
            template.valueText = UI<TextMeshProUGUI>("Value", template.gameObject);
            template.image = UI<Image>("Icon", template.gameObject);
            template.borderImage = UI<Image>("Border", template.gameObject).gameObject;
            template.offlineOverlay = UI<Image>("Offline", template.gameObject).gameObject;
            template.offlineText = UI<TextMeshProUGUI>("OfflineText", template.offlineOverlay);
            template.debugText = UI<TextMeshProUGUI>("Debug", template.gameObject);
            popup.buttonTemplate = template;
            EngineHost.Step();
            return popup;
        }

        /// <summary>
        /// Single throws if no button, or more than one, carries the category.
        /// </summary>
        static UIStoreButton Item(StorePopup popup, StoreItemsCat cat) =>
            popup.GetComponentsInChildren<UIStoreButton>().Single(b => b.storeItem.itemCat == cat);

        static void Click(Component c) => c.GetComponent<Button>().onClick.Invoke();
        /// <summary>
        /// Credits come from the rewards in the save named "PlayerPrefs", so they reflect what has
        /// been stored and not any on-screen text.
        /// </summary>
        static int Credits => UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.credit;

        [Fact]
        public void UnpaidTheStoreListsThePacksButGrantsNothingAndWithNoAdTheVideoIsDead()
        {
            var popup = OpenStore();
            var pack = Item(popup, StoreItemsCat.Credits750);
            Assert.Equal(("750 Credits", "$1.99"), (pack.valueText.text, pack.buttonText.text));
            Assert.True(pack.borderImage.activeSelf);
            var video = Item(popup, StoreItemsCat.RewardedVideo);
            Assert.Equal("Daily video limit reached", video.buttonText.text);

            // With default flags, clicking the pack, the video and restore grants nothing, and the
            // popup stays open.
            Click(pack);
            Click(video);
            var restore = UI<Button>("Restore").gameObject.AddComponent<UIRestoreIAP>();
            EngineHost.Step();
            Click(restore);
            Assert.Equal(0, Credits);
            Assert.True(popup.gameObject.activeSelf);
        }

        [Fact]
        public void APaidPackAddsItsCreditsClosesTheStoreAndTheWalletBarFollows()
        {
            // The info bar is built and run for 0.1 s before the store opens, so it already shows
            // "0" when the purchase happens.
            var bar = UI<UIInfoBar>("InfoBar");
            bar.xpText = UI<TextMeshProUGUI>("XP", bar.gameObject);
            bar.creditsText = UI<TextMeshProUGUI>("Credits", bar.gameObject);
            EngineHost.Run(0.1f);
            var popup = OpenStore();
            EngineHost.Step();
            Assert.Equal("0", bar.creditsText.text);

            // Setting this flag makes payments succeed. Buying the 2000 pack then saves 2000
            // credits, updates the bar's text and hides the popup.
            UnityEngine.Purchasing.Store.testPaymentsSucceed = true;
            Click(Item(popup, StoreItemsCat.Credits2000));
            Assert.Equal(2000, Credits);
            Assert.Equal("2000", bar.creditsText.text);
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void AFinishedVideoPaysFiveCreditsAndClosesTheStore()
        {
            // The flag is set before the store opens, so the video button is built as playable and
            // shows "5" and "Free" in place of the limit text.
            Advertisement.testViewFinishes = true;
            var popup = OpenStore();
            var video = Item(popup, StoreItemsCat.RewardedVideo);
            Assert.Equal(("5", "Free"), (video.valueText.text, video.buttonText.text));

            Click(video);
            Assert.Equal(5, Credits);
            Assert.False(popup.gameObject.activeSelf);
        }
    }
}
