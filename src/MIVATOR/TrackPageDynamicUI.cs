/*
 * Fills a track page. setLocation stores the location and shows its spaced name as the page
 * description. AddTrackButton clones the item template under contentsFrame and hands it level
 * data, and AddSpacer adds a spacer clone.
 */
using UnityEngine;

using UnityEngine.UI;


namespace MIVATOR
{
	public class TrackPageDynamicUI : MonoBehaviour {

		[Header("Reference GameObjects")]
		public RectTransform pageTemplate;
		public RectTransform contentsFrame;
		public GameObject item;
		public GameObject spacer;

		[Header("Reference Components")]
		public Text pageDescriptionTextComponent;

		[Header("Location")]
		public StoryManagerCoreClasses.LocationMap location;

		public void setLocation(StoryManagerCoreClasses.LocationMap locationVar) {

			location = locationVar;
			// The regex puts a space before every capital letter that follows a word character, so
			// a value named NorthCoast reads "North Coast".
			setDescription(System.Text.RegularExpressions.Regex.Replace(location.ToString(), "(\\B[A-Z])", " $1"));

		}

		public void setDescription(string descriptionVar) {

			pageDescriptionTextComponent.text = descriptionVar;
		}

		public void AddTrackButton(StoryManagerCoreClasses.LevelDataItem data) {
			
			GameObject entry =  Instantiate(item,contentsFrame);
			TrackItemDynamicUI itemComponent = entry.GetComponent<TrackItemDynamicUI>();

			// The item template must carry a TrackItemDynamicUI; otherwise itemComponent is null
			// here.
			itemComponent.setData(data);

			// Each clone is named after its scene.
			entry.name = data.scene;
		}

		public void AddSpacer() {

			Instantiate(spacer,contentsFrame);
		}
	}
}
