using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    public class VSSendChallengeItem : MonoBehaviour
    {
        public Text playerNameTextObject;                    // For the player name display
        public Image playerProfilePicSprite;               // For the player profile pic display
        public Button vsButton;


        public void Awake()
        {
            // Starts hidden on load; whoever fills in this entry must activate it.
            gameObject.SetActive(false);
        }
    }
}
