using System.Collections;
using System.Collections.Generic;
using PlayerPrefsCoreClasses;
using PlayerPrefs = PlayerPrefsCoreClasses.PlayerPrefs;
using TMPro;
using UnityEngine;

namespace MIVATOR
{
    public class UIInfoBar : MonoBehaviour
    {
        public TextMeshProUGUI xpText;
        public TextMeshProUGUI creditsText;

        // Use this for initialization
        void Start() {
            updateRewardsDisplay();
        }

        /// <summary>
        /// Updates the rewards in the UI.
        /// </summary>
        public void updateRewardsDisplay() {
            // Re-reads the saved prefs on each change, so the bar always shows the stored totals.
            PlayerPrefs _playerPrefs = UserPrefs.LoadPlayerPrefs("PlayerPrefs");

            xpText.text = _playerPrefs.rewards.xp.ToString();
            creditsText.text = _playerPrefs.rewards.credit.ToString();
        }

        /// <summary>
        /// Will call after 1 frame has executed to ensure all systems have been initialized before updates
        /// </summary>
        public new void OnEnable() {
            // The TransactionManager may not exist yet when this enables, so subscription waits in
            // a coroutine.
            StartCoroutine(OnEnableDelayed());
        }

        /// <summary>
        /// When enabled this instance.
        /// </summary>
        /// <returns>The enable.</returns>
        public IEnumerator OnEnableDelayed() {
            // Polls once per frame until the manager exists, then subscribes.
            while (TransactionManager.Instance == null) {
                yield return null;
            }

            TransactionManager.Instance.onRewardsChange += updateRewardsDisplay;
            yield return null;
        }

        /// <summary>
        /// Disable subscription
        /// </summary>
        public new void OnDisable() {
            // Only unsubscribes while the manager still exists, so teardown order does not throw
            // here.
            if (TransactionManager.Instance != null) {
                TransactionManager.Instance.onRewardsChange -= updateRewardsDisplay;
            }
        }
    }
}
