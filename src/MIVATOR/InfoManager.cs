using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    /// <summary>
    /// The message box: shows a message's pages one after the other. OK turns the page and, on the last one, closes
    /// the box and runs the message's yes action; Cancel closes it without.
    /// </summary>
    public class InfoManager : UnitySingleton<InfoManager>
    {
        protected override void Init()
        {
            // Each scene has its own menus, which go with it.
            Persist = false;
        }

        public class Message
        {
            public bool hasOkayButton;
            public bool hasCancelButton;
            public System.Action yesAction;
            public List<MessagePage> messagePages = new List<MessagePage>();
        }

        public class MessagePage
        {
            public bool hasText;
            public string textString;
        }

        public GameObject contents;
        public TextMeshProUGUI messageText;
        public Button okayButton;
        public Button cancelButton;

        Message message;
        int page;

        void Awake()
        {
            okayButton.onClick.AddListener(onClickOkay);
            cancelButton.onClick.AddListener(onClickCancel);
        }

        public static void Display(Message messageVar)
        {
            if (Instance == null)
            {
                return;
            }
            Instance.message = messageVar;
            Instance.page = 0;
            Instance.contents.SetActive(true);
            Instance.showPage();
        }

        void showPage()
        {
            MessagePage current = message.messagePages[page];
            messageText.gameObject.SetActive(current.hasText);
            messageText.text = current.textString;
            okayButton.gameObject.SetActive(message.hasOkayButton);
            cancelButton.gameObject.SetActive(message.hasCancelButton);
        }

        public void onClickOkay()
        {
            if (page < message.messagePages.Count - 1)
            {
                page++;
                showPage();
                return;
            }
            contents.SetActive(false);
            if (message.yesAction != null)
            {
                message.yesAction();
            }
        }

        public void onClickCancel()
        {
            contents.SetActive(false);
        }
    }
}
