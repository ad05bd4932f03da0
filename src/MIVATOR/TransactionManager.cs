using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace MIVATOR
{
    /// <summary>
    /// The wallet: credits and XP in the saved player record; and the store: the credit packs on sale, bought
    /// through the platform's store.
    /// </summary>
    public class TransactionManager : UnitySingleton<TransactionManager>
    {
        public delegate void OnRewardsChange();
        public event OnRewardsChange onRewardsChange;

        public static void PostLevelEarnRewards(StoryManagerCoreClasses.Reward earned)
        {
            PlayerPrefsCoreClasses.PlayerPrefs record = UserPrefs.LoadPlayerPrefs("PlayerPrefs");
            record.rewards.AddAward(earned);
            UserPrefs.Save("PlayerPrefs", record);
            if (Instance != null && Instance.onRewardsChange != null)
            {
                Instance.onRewardsChange();
            }
        }

        public enum StoreItemsCat
        {
            RewardedVideo,
            Credits250,
            Credits750,
            Credits2000
        }

        /// <summary>
        /// The credit packs: their credits and the price the store lists.
        /// </summary>
        static readonly (StoreItemsCat cat, int credits, string price)[] creditPacks =
        {
            (StoreItemsCat.Credits250, 250, "$0.99"),
            (StoreItemsCat.Credits750, 750, "$1.99"),
            (StoreItemsCat.Credits2000, 2000, "$4.99")
        };

        public StoreHandler AppStore = new StoreHandler();

        /// <summary>
        /// The platform's store with the credit packs listed, each under its category's name in lower case.
        /// </summary>
        public class StoreHandler
        {
            readonly Store store = new Store();

            public StoreHandler()
            {
                foreach (var pack in creditPacks)
                {
                    store.AddProduct(productID(pack.cat), pack.credits + " Credits", pack.price);
                }
            }

            public Product GetProduct(string productId)
            {
                return store.WithID(productId);
            }

            public void Purchase(string productId, System.Action<bool> onPaid)
            {
                store.Purchase(productId, onPaid);
            }

            /// <summary>
            /// The packs are used up once bought, so a restore gives nothing back; it only reports what the store
            /// restored.
            /// </summary>
            public void RestorePurchases()
            {
                store.RestoreTransactions(restored => Debug.Log("Purchases restored: " + restored.Count));
            }
        }

        static string productID(StoreItemsCat cat)
        {
            return cat.ToString().ToLower();
        }

        public string getProductIDforType(StoreItemsCat cat)
        {
            return productID(cat);
        }

        /// <summary>
        /// Buys the pack; once the store answers paid, its credits go to the wallet and the store closes.
        /// </summary>
        public static void OnClickIAP(StoreItemsCat cat)
        {
            Instance.AppStore.Purchase(productID(cat), paid =>
            {
                if (paid)
                {
                    inAppPurchaseCreditsSuccess(creditPacks.First(p => p.cat == cat).credits, StorePopup.Close);
                }
                else
                {
                    Debug.Log("Purchase of " + cat + " not paid");
                }
            });
        }

        public static void inAppPurchaseCreditsSuccess(int credits, UnityAction onDone)
        {
            PostLevelEarnRewards(new StoryManagerCoreClasses.Reward { credit = credits });
            onDone();
        }
    }
}
