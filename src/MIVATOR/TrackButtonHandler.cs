/*
 * On Start, copies each configured customization onto its map button's buttonData and calls
 * refresh so the button redraws with it, in list order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MIVATOR
{
	public class TrackButtonHandler : MonoBehaviour
	{
		[System.Serializable]
		public class MapButtonCustomizations
		{
			public StoryManagerMapButton mapButton;
			public StoryManagerMapButton.LocationButtonData customizations;
		}

		public List<MapButtonCustomizations> mapButtonCustomizations;

		public void Start()
		{
			for (int i = 0; i < mapButtonCustomizations.Count; i++)
			{
				MapButtonCustomizations entry = mapButtonCustomizations[i];
				entry.mapButton.buttonData = entry.customizations;
				entry.mapButton.refresh();
			}
		}
	}
}
