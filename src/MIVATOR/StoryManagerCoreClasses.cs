/*
 * Declares the serializable data types and enums for story and track progression, nested in a
 * MonoBehaviour that has no behaviour of its own. A track is identified by a TrackItem made of
 * location map, track type and ID. A LevelDataItem pairs that track with its scene, medal times
 * and per-challenge tracking, and LevelDataListItem groups levels by location. Challenge results
 * travel as ChallengeParameters, which each ChallengeTrackingItem keeps as one best achievement
 * and a newest-first list of recent ones. Reward values are combined by adding, diffing or taking
 * maxima.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

namespace MIVATOR
{
	public class StoryManagerCoreClasses : MonoBehaviour
	{
		#region Progression Data Containers

		//
		// Object to track track progression
		//
		[System.Serializable]
		public class MedalThresholds
		{
			/// <summary>
			/// Gold, silver and bronze are fixed offsets from this value: with the default 20 they
			/// are 28, 38 and 55.
			/// </summary>
			public float timePlaninum = 20f;	// platinum defined by time to beat
											// silver and bronze offset from there
			public MedalThresholds()
			{

			}
			public float getPlatinumTime()
			{
				return timePlaninum;
			}
			public float getGoldTime()
			{
				return timePlaninum + 8f;
			}
			public float getSilverTime()
			{
				return timePlaninum + 18f;
			}
			public float getBronzeTime()
			{
				return timePlaninum + 35f;
			}
		}
		[System.Serializable]
		public class StoryItem
		{
			public string description;
			public ChallengeParameters challenge;
			public TrackItem track;
			[HideInInspector] public CompletionState storyItemState;
			[HideInInspector] public double timeStamp;

			public StoryItem()
			{
			}
			public void setProgress(float v)
			{
			}
			public float getProgress()
			{
				return 0f;
			}
		}
		[System.Serializable]
		public class TrackItem
		{
			public LocationMap locationMap;
			public TrackType trackType;
			public IndexID trackID;

			public TrackItem()
			{
				// These defaults mark an unset track: the Default map, no type and no ID.
				locationMap = LocationMap.Default;
				trackType = TrackType.None;
				trackID = IndexID.None;
			}
			/// <summary>
			/// Compares all three keys field by field and matches only when map, type and ID all
			/// agree; a null argument throws.
			/// </summary>
			public bool isEqualTo( TrackItem var )
			{
				if( locationMap != var.locationMap ) return false;
				if( trackType != var.trackType ) return false;
				if( trackID != var.trackID ) return false;
				return true;
			}
		}
		[System.Serializable]
		public class ChallengeItem
		{
			public string description;
			bool completed = false;
			public TrackItem track;
			public ChallengeParameters challengeParameters;
			public ChallengeItem()
			{
				description = "New Challenge";
				track = new TrackItem();
				challengeParameters = new ChallengeParameters();
			}
		}
		[System.Serializable]
		public class ChallengeParameters
		{
			public ChallengeTypes challengeType;
			public ChallengeTypeParameter challengeTypeParameter;
			public float numberParameter;

			public bool isVS;
			public VSTypes vsType;
			public string vsGameID;
			public string vsPlayerID;

			public ChallengeTypeParameter challengeResult;

			public int penalties;
			public float rank;
			public int tricks;
			public bool isBrakeless;
			public float finishTime;
			public bool isPersonalBest;
			public string stringData;
			public CompletionState state;
			public bool enabled;
			public bool displayGhost;
			public GhostRaceUtilities.GhostRaceData ghostRaceData;
			public Reward reward;

			/// <summary>
			/// Defaults describe a pending challenge with no type, an empty reward and no ghost;
			/// challengeResult, tricks, isBrakeless, isVS and enabled keep their type defaults.
			/// </summary>
			public ChallengeParameters()
			{
				challengeType = ChallengeTypes.None;
				challengeTypeParameter = ChallengeTypeParameter.None;

                numberParameter = 0;
				penalties = 0;
				state = CompletionState.Pending;
				rank = 0f;
				isPersonalBest = false;
				stringData = string.Empty;
				ghostRaceData = null;
				reward = new Reward();
				finishTime = 0f;
				vsGameID = string.Empty;
				vsPlayerID = string.Empty;
				displayGhost = false;
				vsType = VSTypes.Null;
			}
		}
		[System.Serializable]
		public class ChallengeItem_Base
		{
			public bool enabled;
			public ChallengeTypeParameter numberParameterType;
			public float numberParameter;

			public SimpleTypes raceData;	// just a generic container to transfer data from UI to Story manager

			public ChallengeItem_Base()
			{
				enabled = false;
				numberParameterType = ChallengeTypeParameter.Value;
				raceData = SimpleTypes.None;
			}
		}
		[System.Serializable]
		public class RewardData
		{
			public string description;
			public TrackType trackType;
			public ChallengeTypes challengeType;
			public ChallengeTypeParameter challengeTypeParameter;
			public Reward reward;

			/// <summary>
			/// trackType and challengeTypeParameter stay at their first enum values, None.
			/// </summary>
			public RewardData()
			{
				description = "default";
				challengeType = ChallengeTypes.None;
				reward = new Reward();
			}
		}
		[System.Serializable]
		public class LevelDataListItem
		{
			public string description;
			public LocationMap locationMap;
			public IndexID environmentArtId;
			public int unlockCredits;
			public bool locked;
			public Sprite thumbnail;
			public List<LevelDataItem> tracks;

			// a set of tracks built for one location

			public LevelDataListItem()
			{
				// Starts with an empty track list; the UI's GetFallbackLevelData reads tracks[0],
				// so a matching list left empty throws there.
				description = "New Level Data List";
				locationMap = LocationMap.Default;
				tracks = new List<LevelDataItem>();
				locked = false;
			}
		}
		[System.Serializable]
		public class LevelEnvironment
		{
			public string description;
			public IndexID id;
			public float Hour = 12f;	// 0 - 23
			public int Day = 15;	// 1 - 31
			public int Month = 6;	// 1 - 12
			public int Year = 2000;	// 1900 - 2016
			public float Latitude;
			public float Longitude;	// East arguments are treated as being positive.
			public float UTC;	// UTC time zone argument. It's a floating point value to allow for 1/2 time zones;
			public Texture texture;
			public float rotation;
			public float exposure;
		}
		[System.Serializable]
		public class LevelEnvironmentPack
		{
			public List<LevelEnvironment> settings;
		}
		[System.Serializable]
		public class Reward
		{
			public IndexID xpLevel;
			public int xp;
			public int credit;
			public int food;		// unused
			public int highFives;		// unused
			public List<IndexID> specialItems;

			public Reward()
			{

				xpLevel = IndexID.None;
				xp = 0;
				credit = 0;
				food = 0;
				highFives = 0;
				specialItems = new List<IndexID>();
			}
			public override string ToString()
			{
				return "Reward:  xpLevel:" + xpLevel.ToString() + " xp:" + xp + " credit:" + credit + " food:" + food + " highFives:" + highFives + " specialItems.count:" + specialItems.Count();
			}

			/// <summary>
			/// Returns what newReward adds over previousReward and ignores this instance's own
			/// fields. Each counter gains only the positive difference, the level is the higher of
			/// the two, and special items are those in newReward but not in previousReward.
			/// Example: previous xp 50 and new xp 30 give 0, not -20.
			/// </summary>
			public Reward RewardDiff( Reward previousReward, Reward newReward )
			{
				Reward diff = new Reward();

				// Compares by enum order, so _010 beats _002 and None loses to any level.
				diff.xpLevel = (IndexID)Mathf.Max( (int)previousReward.xpLevel, (int)newReward.xpLevel );
				diff.xp = Mathf.Max( 0, newReward.xp - previousReward.xp );
				diff.credit = Mathf.Max( 0, newReward.credit - previousReward.credit );
				diff.food = Mathf.Max( 0, newReward.food - previousReward.food );
				diff.highFives = Mathf.Max( 0, newReward.highFives - previousReward.highFives );
				diff.specialItems = newReward.specialItems.Except( previousReward.specialItems ).ToList();

				return diff;
			}
			/// <summary>
			/// Takes each counter's larger value and the union of the special items, so it records
			/// totals rather than gains.
			/// </summary>
			public Reward RewardMax( Reward previousReward, Reward newReward )
			{
				Reward maxVal = new Reward();

				maxVal.xpLevel = (IndexID)Mathf.Max( (int)previousReward.xpLevel, (int)newReward.xpLevel );
				maxVal.xp = Mathf.Max( newReward.xp, previousReward.xp );
				maxVal.credit = Mathf.Max( newReward.credit, previousReward.credit );
				maxVal.food = Mathf.Max( newReward.food, previousReward.food );
				maxVal.highFives = Mathf.Max( newReward.highFives, previousReward.highFives );
				maxVal.specialItems = newReward.specialItems.Union( previousReward.specialItems ).ToList();

				return maxVal;
			}
			/// <summary>
			/// Each item is followed by a comma and a space, the last one included; an empty list
			/// gives an empty string.
			/// </summary>
			public string PrintSpecialItems( List<IndexID> itemsList )
			{
				string s = string.Empty;

				if( itemsList.Count > 0 )
					for( int i=0; i<itemsList.Count; i++ )
						s += itemsList[i].ToString() + ", ";

				return s;
			}
			/// <summary>
			/// Unlike the two methods above, this changes the instance itself: counters add up, the
			/// level keeps the higher value, and Union leaves each special item only once.
			/// </summary>
			public void AddAward( Reward newReward )
			{
                xpLevel = (IndexID)Mathf.Max((int)xpLevel, (int)newReward.xpLevel);
                xp += newReward.xp;
				credit += newReward.credit;
				food += newReward.food;
				highFives += newReward.highFives;
				specialItems = specialItems.Union( newReward.specialItems ).ToList();
			}
		}
		[System.Serializable]
		public class RecentLevelDataItem
		{
			public LevelDataItem levelDataItem;
			public double timeStamp;		// most recentlty played level for given LocationMap
			public RecentLevelDataItem()
			{
				levelDataItem = new LevelDataItem();
				timeStamp = 0f;
			}
		}
		/// <summary>
		/// Holds a track and a challenge together in one SaveData subclass; both start at their
		/// constructors' defaults.
		/// </summary>
		[System.Serializable]
		public class MultiplayerPackage : SaveData
		{
			// package to work with MP using publicly accessible data structures
			public TrackItem track;
			public ChallengeParameters challenge;
			public MultiplayerPackage()
			{
				track = new TrackItem();
				challenge = new ChallengeParameters();
			}
		}
		[System.Serializable]
		public class LevelDataItem : SaveData
		{
            public string description;
            public string scene;
            public bool isVisible;
            public TrackItem track;
            public MedalThresholds medalThresholds;
			public List<String> ghostRaceData;
			/// <summary>
			/// Hidden in the Inspector but still serialized, so tracking results are stored on the
			/// level item.
			/// </summary>
			[HideInInspector]			public ChallengeTrackingData challengeTrackingData;

			public LevelDataItem()
			{
				description = "Level Data Item";
				scene = "scene name";
                track = new TrackItem();
                isVisible = false;
				medalThresholds = new MedalThresholds();
				ghostRaceData = new List<string>();
                challengeTrackingData = new ChallengeTrackingData();
			}
		}
		[System.Serializable]
		public class ChallengeTrackingData
		{
			public bool isVisible;
			/// <summary>
			/// Keyed by challenge type, so each type keeps a single tracking item per level.
			/// </summary>
			public SerializableDictionary<ChallengeTypes, ChallengeTrackingItem> data;
			public ChallengeTrackingData()
			{
				isVisible = false;
				data = new SerializableDictionary<ChallengeTypes, ChallengeTrackingItem>();
			}
		}

		[System.Serializable]
		public class ChallengeTrackingItem : SaveData
		{
			public ChallengeParameters achievement;
			public List<ChallengeParameters> achievementRecent;
			public Reward recentPayout;		// just used for display icons in UI
			public Reward rewardHistory;

			public ChallengeTrackingItem()
			{
				achievement = new ChallengeParameters();
				achievementRecent = new List<ChallengeParameters>();
				// recentPayout is not created here and stays null until it is assigned.
				rewardHistory = new Reward();
			}
			/// <summary>
			/// Keeps the list newest first by inserting at index 0, then trims it to 5 entries by
			/// dropping the oldest. Example: with 5 held, adding one makes 6, and RemoveRange(5, 1)
			/// removes the last.
			/// </summary>
			public void addRecentAchievement( ChallengeParameters recentAchievementVar )
			{
				if( achievementRecent == null )
					achievementRecent = new List<ChallengeParameters>();

				achievementRecent.Insert( 0, recentAchievementVar );

				int maxItems = 5;
				if( achievementRecent.Count > maxItems )
					achievementRecent.RemoveRange( maxItems, achievementRecent.Count - maxItems );
			}

			/// <summary>
			/// Index 0 is the newest; an out-of-range index returns null instead of throwing, but a
			/// null list still throws.
			/// </summary>
			public ChallengeParameters getRecentAchievement( int index = 0 )
			{
				if( index >= 0 && index < achievementRecent.Count )
				{
					return achievementRecent[index];
				}
				return null;
			}
		}
		[System.Serializable]
		public class XPLevels
		{
			public string description;
			public IndexID xpLevel;
			public List<StoryItem> stories;

			/// <summary>
			/// The constructor is private, so code outside this class cannot create XPLevels with
			/// new.
			/// </summary>
			private XPLevels()
			{
				description = "XP Level Description";
				xpLevel = IndexID.None;
				stories = new List<StoryItem>();
			}
		}
		#endregion

		#region ENUM types

		//
		// ENUM types
		//

		[System.Serializable]
		public enum IndexID
		{
			/// <summary>
			/// None is 0 and _001 to _099 follow as 1 to 99, so the int cast used by RewardDiff,
			/// RewardMax and AddAward compares those numbers.
			/// </summary>
			None,
			_001,
			_002,
			_003,
			_004,
			_005,
			_006,
			_007,
			_008,
			_009,
			_010,
			_011,
			_012,
			_013,
			_014,
			_015,
			_016,
			_017,
			_018,
			_019,
			_020,
			_021,
			_022,
			_023,
			_024,
			_025,
			_026,
			_027,
			_028,
			_029,
			_030,
			_031,
			_032,
			_033,
			_034,
			_035,
			_036,
			_037,
			_038,
			_039,
			_040,
			_041,
			_042,
			_043,
			_044,
			_045,
			_046,
			_047,
			_048,
			_049,
			_050,
			_051,
			_052,
			_053,
			_054,
			_055,
			_056,
			_057,
			_058,
			_059,
			_060,
			_061,
			_062,
			_063,
			_064,
			_065,
			_066,
			_067,
			_068,
			_069,
			_070,
			_071,
			_072,
			_073,
			_074,
			_075,
			_076,
			_077,
			_078,
			_079,
			_080,
			_081,
			_082,
			_083,
			_084,
			_085,
			_086,
			_087,
			_088,
			_089,
			_090,
			_091,
			_092,
			_093,
			_094,
			_095,
			_096,
			_097,
			_098,
			_099
		}

		[System.Serializable]
		public enum ChallengeTypes
		{
			None,
			Complete,
			Time,
			Technical,
			VS,			// player 1 = 0 or player 2 = 1
			Trick,
			Reverse,
			Xtreme,
			Preview
		}
		[System.Serializable]
		public enum ChallengeTypeParameter
		{
			/// <summary>
			/// Value and PersonalBest sit beside the medal ranks, which run Bronze to Platinum in
			/// ascending order after Complete.
			/// </summary>
			None,
			Value,
			PersonalBest,
			Complete,
			Bronze,
			Silver,
			Gold,
			Platinum
		}
		[System.Serializable]
		public enum VSTypes
		{
			/// <summary>
			/// Null is the ChallengeParameters default and is separate from False.
			/// </summary>
			Null,
			False,
			HostNew,
			ClientReturn
		}

		[System.Serializable]
		public enum MiniChallengeTypes
		{
			RideOnGreenOnly,
			Sidehop,
			GapJump,
			Straighline
		}

		[System.Serializable]
		public enum Riders
		{
			Ben
		}

		[System.Serializable]
		public enum Medals
		{
			/// <summary>
			/// Values ascend from None to Platinum; unlike ChallengeTypeParameter, this enum has no
			/// Value or PersonalBest.
			/// </summary>
			None,
			Complete,
			Bronze,
			Silver,
			Gold,
			Platinum
		}
		[System.Serializable]
		public enum CompletionState
		{
			/// <summary>
			/// Pending is the ChallengeParameters default.
			/// </summary>
			Pending,
			Visible,
			Complete,
			Dismissed
		}
		[System.Serializable]
		public enum SimpleTypes
		{
			None,               // 0
			A,                  // 1   
			B,                  // 2
			C
		}
		[System.Serializable]
		public enum WheelContacts
		{
			Undefined,
			Multi,
			Rear,
			Front,
			Bashguard
		}
		[System.Serializable]
		public enum WhenTiming
		{
			None,
			Pre,
			Post,
			Reminder
		}
		[System.Serializable]
		public enum LocationMap
		{
			/// <summary>
			/// Default is also the TrackItem and LevelDataListItem default, while the UI falls back
			/// to TrialsPark when nothing is stamped.
			/// </summary>
			Default,
			TrialsPark,
			Poland,
			Testing,
			Residential,
			TrialsPark2A,		// TrialsPark2 building initial road and course surface plane
			TrialsPark2B,		// TrialsPark2 adding trees and roadside geometry
			TrialsPark2C		// TrialsPark2 adding bowl and holding geomtery
		}
		[System.Serializable]
		public enum TrackType
		{
			/// <summary>
			/// None is the TrackItem default.
			/// </summary>
			None,
			Regular,
			Boss,
			SpecialChallenge,
			Training
		}
		[System.Serializable]
		public enum TriggerType
		{
			None,
			XP_points,
			Daily,
			FirstPlay
		}
		[System.Serializable]
		public enum AudioTargets
		{
			music,
			sfx
		}
		#endregion
	}
}
