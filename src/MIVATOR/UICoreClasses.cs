/*
 * Holds the UI's navigation preferences: the screen, map, track and challenge to open, plus a
 * per-map record of the last level played. SetRecentlyPlayedScene stamps a level with the current
 * Unix time and files it under its track's location map, replacing any earlier entry for that map.
 * GetRecentlyPlayedLevelData picks the newest stamp across all maps. Both getters fall back to the
 * first track of a map's entry in the StoryManager level list when nothing usable is recorded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
	public class UICoreClasses : MonoBehaviour
	{
		#region Data Containers
		/// <summary>
		/// Track data handling for recnetly played scene quick access
		/// </summary>
		[System.Serializable]
		public class UIPrefs
		{
			public MainScreens targetScreen;
			public StoryManagerCoreClasses.LocationMap targetMap;
			public StoryManagerCoreClasses.LevelDataItem targetTrack;
			public StoryManagerCoreClasses.ChallengeParameters activeChallenge;

			public Dictionary<StoryManagerCoreClasses.LocationMap, StoryManagerCoreClasses.RecentLevelDataItem> recentlyPlayedTrackInfo;  // store scene names in unique fields to that maps will point to the last key play location

			public UIPrefs()
			{
				targetScreen = MainScreens.Chat;
				targetMap = StoryManagerCoreClasses.LocationMap.Default; 
				targetTrack = null;
				recentlyPlayedTrackInfo = new Dictionary<StoryManagerCoreClasses.LocationMap, StoryManagerCoreClasses.RecentLevelDataItem>();
				activeChallenge = new StoryManagerCoreClasses.ChallengeParameters();
			}
			// Recently played scene query functions: used for menu screen navigation

			public void SetRecentlyPlayedScene( StoryManagerCoreClasses.LevelDataItem levelData )
			{
				// The three dictionary methods each recreate the dictionary if it is null before
				// using it.
				if( recentlyPlayedTrackInfo == null )
				{
					recentlyPlayedTrackInfo = new Dictionary<StoryManagerCoreClasses.LocationMap, StoryManagerCoreClasses.RecentLevelDataItem>();
				}
				StoryManagerCoreClasses.RecentLevelDataItem recentlyPlayedItem = new StoryManagerCoreClasses.RecentLevelDataItem();
				recentlyPlayedItem.levelDataItem = levelData;
				recentlyPlayedItem.timeStamp = GetCurrentTimeStamp();

				// The key comes from levelData.track, so a null level or track throws here, and
				// entries for different maps never overwrite each other.
				StoryManagerCoreClasses.LocationMap mapKey = levelData.track.locationMap;
				if( !recentlyPlayedTrackInfo.ContainsKey( mapKey ) )
				{
					recentlyPlayedTrackInfo.Add( levelData.track.locationMap, new StoryManagerCoreClasses.RecentLevelDataItem() );
				}
				// This assignment replaces the placeholder added above, or any older item for the
				// same map.
				recentlyPlayedTrackInfo[levelData.track.locationMap] = recentlyPlayedItem;
			}

			// main getter
			public StoryManagerCoreClasses.LevelDataItem GetRecentlyPlayedLevelData()
			{
				if( recentlyPlayedTrackInfo == null )
				{
					recentlyPlayedTrackInfo = new Dictionary<StoryManagerCoreClasses.LocationMap, StoryManagerCoreClasses.RecentLevelDataItem>();
				}

				double mostRecent = 0;
				StoryManagerCoreClasses.LevelDataItem lastLevelDataPlayed = null;
				bool validData = false;

				foreach( KeyValuePair<StoryManagerCoreClasses.LocationMap, StoryManagerCoreClasses.RecentLevelDataItem> item in recentlyPlayedTrackInfo )
				{
					// The test is strictly greater, so a stamp of 0, as on a fresh
					// RecentLevelDataItem, never counts; among equal stamps the first one
					// enumerated wins.
					if( item.Value.timeStamp > mostRecent )
					{
						mostRecent = item.Value.timeStamp;
						lastLevelDataPlayed = item.Value.levelDataItem;
						validData = true;
					}
				}
				if( validData )
				{
					return lastLevelDataPlayed;
				}
				else // no key found
				{
					// With nothing stamped it falls back to TrialsPark, not to targetMap.
					return GetFallbackLevelData( StoryManagerCoreClasses.LocationMap.TrialsPark );
				}
			}
			public StoryManagerCoreClasses.LevelDataItem GetRecentlyPlayedLevelDataForMap( StoryManagerCoreClasses.LocationMap key )
			{
				if( recentlyPlayedTrackInfo == null )
				{
					recentlyPlayedTrackInfo = new Dictionary<StoryManagerCoreClasses.LocationMap, StoryManagerCoreClasses.RecentLevelDataItem>();
				}
				if( recentlyPlayedTrackInfo.ContainsKey( key ) )
				{
					return recentlyPlayedTrackInfo[key].levelDataItem;
				}
				else
				{
					return GetFallbackLevelData( key );
				}
			}
			public StoryManagerCoreClasses.LevelDataItem GetFallbackLevelData( StoryManagerCoreClasses.LocationMap locationMap )
			{
				StoryManagerCoreClasses.LevelDataItem defaultItem = new StoryManagerCoreClasses.LevelDataItem();

				// The loop never breaks, so when several entries share the map, the last one's
				// first track wins. With no match, the new default LevelDataItem is returned; a
				// matching entry with no tracks throws.
				for( int i = 0; i < UnitySingleton<StoryManager>.Instance.LevelData.Count; i++ )
				{
					if( UnitySingleton<StoryManager>.Instance.LevelData[i].locationMap == locationMap )
					{
						defaultItem = UnitySingleton<StoryManager>.Instance.LevelData[i].tracks[0];
					}
				}
				return defaultItem;
			}
			/// <summary>
			/// Seconds since the Unix epoch in UTC, stored as double.
			/// </summary>
			public static double GetCurrentTimeStamp()
			{
				// Fractional seconds are kept, so two calls within the same second still order
				// correctly.
				var epoch = new System.DateTime(1970, 01, 01, 0, 0, 0, System.DateTimeKind.Utc);
				return (System.DateTime.UtcNow - epoch).TotalSeconds;
			}
		}
		#endregion
		#region Enumerations
		[System.Serializable]
		public enum MainScreens			// for navigation buttons
		{
			Chat,
			Friends,
			Maps,
			Shop,
			Options
		}
		#endregion
	}
}
