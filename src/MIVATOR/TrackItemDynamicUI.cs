/*
 * Holds one level's data for a track list entry; setData stores the data and then calls BuildItem.
 */
using UnityEngine;
using UnityEngine.UI;

using MIVATOR;

namespace MIVATOR
{
	public class TrackItemDynamicUI : MonoBehaviour {

		[Header("Data")]
		public StoryManagerCoreClasses.LevelDataItem data;

		[Header("Reference Objects")]
		public Text levelNameTextObject;
		public Text bestTimeTextObject;
		public Text indexDisplayText;

		public Image image;
		public Sprite noAward;
		public Sprite gold;
		public Sprite silver;
		public Sprite bronze;


		private float bestTime;
	
			
			// Use this for initialization
		void BuildItem() {}
		
		string formatTime(float timeVar)
		{
			string newTime = "--:--.--";

			// Non-positive times show the placeholder. A time of 75.5 seconds gives 1 minute, 15
			// seconds and a fraction of 50, shown as "01:15.50".
			if (timeVar > 0f) 
			{
				float minutes = (int) (timeVar / 60f);
				float seconds = (int) (timeVar % 60f);
				float fraction = (int) (timeVar * 100f % 100f);

				newTime = string.Format ("{0:00}:{1:00}.{2:00}", minutes, seconds, fraction);
			}

			return newTime;
		}

		public void setData(StoryManagerCoreClasses.LevelDataItem dataVar) 
		{
			data = dataVar;

			BuildItem();
		}
	}
}
