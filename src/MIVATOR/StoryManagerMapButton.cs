/*
 * A map location button: Awake wires the click, refresh sets the label and lock icon, and a click
 * on an unlocked location rebuilds the track page. Each call looks the location up afresh in
 * StoryManager's level table, so that table must be filled before refresh or a click.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    /// <summary>
    /// A location on the map: labelled and shown locked as its entry in the level table says; a click on an open
    /// location fills the track page with one entry per visible track of the location.
    /// </summary>
    public class StoryManagerMapButton : MonoBehaviour
    {
        [System.Serializable]
        public class LocationButtonData
        {
            public StoryManagerCoreClasses.LocationMap locationMap;
            public string description;
        }

        public LocationButtonData buttonData;
        public Button button;
        public TextMeshProUGUI label;
        public GameObject lockObject;
        public TrackPageDynamicUI trackPage;

        void Awake()
        {
            button.onClick.AddListener(onClick);
        }

        /// <summary>
        /// The first level-table entry whose locationMap matches this button's is used.
        /// </summary>
        StoryManagerCoreClasses.LevelDataListItem location()
        {
            return StoryManager.Instance.LevelData.Find(l => l.locationMap == buttonData.locationMap);
        }

        public void refresh()
        {
            label.text = buttonData.description;
            lockObject.SetActive(location().locked);
        }

        public void onClick()
        {
            StoryManagerCoreClasses.LevelDataListItem locationData = location();
            if (locationData.locked)
            {
                return;
            }
            // Destroy takes effect at the end of the frame, so the old entries stay children
            // during the loop below.
            foreach (Transform entry in trackPage.contentsFrame)
            {
                Destroy(entry.gameObject);
            }
            trackPage.setLocation(buttonData.locationMap);
            foreach (StoryManagerCoreClasses.LevelDataItem level in locationData.tracks)
            {
                if (level.isVisible)
                {
                    trackPage.AddTrackButton(level);
                    // The entry just added is taken as the frame's last child; the old entries
                    // come before it because Destroy is deferred.
                    Transform entry = trackPage.contentsFrame.GetChild(trackPage.contentsFrame.childCount - 1);
                    entry.GetComponent<UIButtonLoadTrack>().setInternalData(level);
                    entry.gameObject.SetActive(true);
                }
            }
        }
    }
}
