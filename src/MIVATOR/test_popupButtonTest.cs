/*
 * Wires its own Button so each click builds a three-page text message with an OK button and hands
 * it to InfoManager.Display.
 */
using UnityEngine;
using UnityEngine.UI;


namespace MIVATOR
{
    public class test_popupButtonTest : MonoBehaviour 
    {
        public void Awake()
        {
            Button button = GetComponent<Button>();
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(delegate{	onClick();	 });
		}
		public void onClick()
        {
            InfoManager.Message message = new InfoManager.Message();
            message.hasOkayButton = true;

            InfoManager.MessagePage page = new InfoManager.MessagePage();
            page.hasText = true;
            page.textString = "Page 1!";
            message.messagePages.Add(page);

            // A new MessagePage is created for each page. Re-adding the same object would put one
            // shared instance in the list three times, and every page would then show "Page 3!".
            page = new InfoManager.MessagePage();
            page.hasText = true;
            page.textString = "Page 2!";
            message.messagePages.Add(page);

            page = new InfoManager.MessagePage();
            page.hasText = true;
            page.textString = "Page 3!";
            message.messagePages.Add(page);

            InfoManager.Display(message);
        }
    }
}
