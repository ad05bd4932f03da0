/*
 * Builds the store's buttons when it starts, one clone of a template per entry in storeItems, and
 * offers a static Close that hides the singleton's object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The store: one button per store item, cloned from the hidden template; closes once credits are bought.
    /// </summary>
    public class StorePopup : UnitySingleton<StorePopup>
    {
        public UIStoreButton buttonTemplate;
        /// <summary>
        /// Only the rewarded-video entry carries no credits or price, and the 750-credit pack is
        /// the one highlighted.
        /// </summary>
        public List<UIStoreButton.StoreItem> storeItems = new List<UIStoreButton.StoreItem>
        {
            new UIStoreButton.StoreItem { description = "Watch a video", isRewardedVideo = true, itemCat = TransactionManager.StoreItemsCat.RewardedVideo },
            new UIStoreButton.StoreItem { description = "250 credits", credits = 250, price = 0.99f, itemCat = TransactionManager.StoreItemsCat.Credits250 },
            new UIStoreButton.StoreItem { description = "750 credits", credits = 750, price = 1.99f, isHighlighted = true, itemCat = TransactionManager.StoreItemsCat.Credits750 },
            new UIStoreButton.StoreItem { description = "2000 credits", credits = 2000, price = 4.99f, itemCat = TransactionManager.StoreItemsCat.Credits2000 }
        };

        protected override void Init()
        {
            Persist = false;
        }

        void Start()
        {
            // Hiding the template first keeps it out of view. Clones copy that inactive state,
            // which is why each one is switched on again below.
            buttonTemplate.gameObject.SetActive(false);
            foreach (UIStoreButton.StoreItem item in storeItems)
            {
                // Clones go under the template's parent, so they share its layout.
                UIStoreButton button = Instantiate(buttonTemplate, buttonTemplate.transform.parent);
                button.gameObject.SetActive(true);
                button.SetData(item);
            }
        }

        public static void Close()
        {
            // Close does nothing when there is no instance, and it hides the store rather than
            // destroying it.
            if (Instance != null)
            {
                Instance.gameObject.SetActive(false);
            }
        }
    }
}
