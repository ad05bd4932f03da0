/*
 * Shows a level-launch popup. SetData turns a story item's track into level data, keeps its
 * challenge and writes a "description-challenge" label. SetPopupDisplay shows or hides the popup
 * through the animator, and the play button passes the stored pair to the menu system's track
 * loader. SetData must run before OnButtonClick, because the click uses only the cached fields.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MIVATOR
{
    public class StoryManagerLaunchLevelPopup : UnitySingleton<StoryManagerLaunchLevelPopup>
    {
        public UnityEngine.UI.Text trackInfoText;

        public UnityEngine.UI.Button playLevelButton;
        public UnityEngine.UI.Button escapeButton;

        public GameObject contents;

        public Animator animator;

        StoryManagerCoreClasses.LevelDataItem levelDataItem;
        StoryManagerCoreClasses.ChallengeParameters challengeTypeParameters;

        //default constr
        private StoryManagerLaunchLevelPopup() { }

        protected override void Init()
        {
            this.Persist = false;
        }


        // Use this for initialization
        public void Awake()
        {

            // Contents start inactive, so the popup stays hidden until SetPopupDisplay(true) turns
            // them on.
            contents.SetActive(false);
        }

        public void SetPopupDisplay(bool state)
        {
            if (state == true)
            {
                contents.SetActive(true);
                animator.SetBool("enabled", true);
        

            }
            else
            {
                // Hiding only clears the animator flag. Contents stay active here, and the visual
                // hide is left to the animator.
                animator.SetBool("enabled", false);
            }
        }

        public void SetData(StoryManagerCoreClasses.StoryItem storyItem)
        {
            Debug.Log("Setting Data");
            this.levelDataItem = TrackDataManager.GetLevelDataItemFromTrack(storyItem.track);
            this.challengeTypeParameters = storyItem.challenge;


            Debug.Log(levelDataItem.description);
            Debug.Log(challengeTypeParameters.challengeType.ToString());
            // Logs the previous label before it is overwritten below.
            Debug.Log(trackInfoText.text);

            // Example: description "Canyon" with challenge type Time gives the label
            // "Canyon-Time".
            trackInfoText.text = string.Format("{0}-{1}", levelDataItem.description, challengeTypeParameters.challengeType.ToString());
        }

        public void OnButtonClick() 
        {
            // The loading panel is opened before the track load is requested.
            UnitySingleton<MenuSystem>.Instance.GoToMenuByPanelName("Loading");

            UnitySingleton<MenuSystem>.Instance.loadTrack(this.levelDataItem, this.challengeTypeParameters);

        }


        
    }

}
