/*
 * Display finds a TrickPopup in the scene and hands it the text; each new text restarts the timer
 * that hides the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    /// <summary>
    /// The HUD's popup for a trick as it is scored: the text shows for displayTime seconds.
    /// </summary>
    public class TrickPopup : MonoBehaviour
    {
        public enum MessageType
        {
            Standard
        }

        public GameObject popup;
        public Text label;
        public float displayTime = 1.5f;
        public string keyword;

        public static void Display(string text, string keyword, MessageType type)
        {
            TrickPopup trickPopup = FindObjectOfType<TrickPopup>();
            if (trickPopup != null)
            {
                trickPopup.show(text, keyword);
            }
        }

        void show(string text, string keywordVar)
        {
            keyword = keywordVar;
            label.text = text;
            // Stopping the earlier hide first means a trick scored while another is showing gets
            // its full displayTime instead of vanishing at the old deadline.
            StopAllCoroutines();
            StartCoroutine(hideAfterDelay());
        }

        void OnDisable()
        {
            // Disabling stops the hide coroutine, so the popup is hidden here rather than left
            // showing.
            popup.SetActive(false);
        }

        IEnumerator hideAfterDelay()
        {
            popup.SetActive(true);
            yield return new WaitForSeconds(displayTime);
            popup.SetActive(false);
        }
    }
}
