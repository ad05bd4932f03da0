/*
 * Fills a StoryManager's data in one pass. It creates the audio mixer, lists two locations holding
 * three tracks, and generates one reward row per track type, challenge and medal. level() turns a
 * scene name, location, type, id and platinum time into a visible track entry.
 */
using System.Collections.Generic;
using static MIVATOR.StoryManagerCoreClasses;

namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The StoryManager's level table (the tracks per location, each with its scene and platinum time) and
        /// reward table (per track type, challenge and medal: XP and credits rising with the medal, double on a boss
        /// track), and the audio mixer whose music and sfx volumes the options set.
        /// </summary>
        static void story(StoryManager storyManager)
        {
            storyManager.audioMixer = new UnityEngine.Audio.AudioMixer { name = "Mixer" };
            storyManager.LevelData = new List<LevelDataListItem>
            {
                new LevelDataListItem
                {
                    // The Trials Park tracks get platinum times of 20 and 30; the Poland boss
                    // track gets 45.
                    description = "Trials Park", locationMap = LocationMap.TrialsPark,
                    tracks = { level("TrialsPark_001", LocationMap.TrialsPark, TrackType.Regular, IndexID._001, 20f),
                        level("TrialsPark_002", LocationMap.TrialsPark, TrackType.Regular, IndexID._002, 30f) }
                },
                new LevelDataListItem
                {
                    description = "Poland", locationMap = LocationMap.Poland,
                    tracks = { level("Poland_Boss_001", LocationMap.Poland, TrackType.Boss, IndexID._001, 45f) }
                }
            };
            storyManager.RewardTable = new List<RewardData>();
            // Rows exist only for Regular and Boss tracks and four challenges. The medal loop
            // steps through every enum value from Complete to Platinum inclusive.
            foreach (var trackType in new[] { TrackType.Regular, TrackType.Boss })
                foreach (var challenge in new[] { ChallengeTypes.Time, ChallengeTypes.Trick, ChallengeTypes.Reverse, ChallengeTypes.Xtreme })
                    for (var medal = ChallengeTypeParameter.Complete; medal <= ChallengeTypeParameter.Platinum; medal++)
                    {
                        // step is the medal's 1-based position counted from Complete, doubled on
                        // boss tracks. A regular Complete row gives step 1, so 20 XP and 10
                        // credits; a boss Complete row gives step 2, so 40 XP and 20 credits.
                        int step = (medal - ChallengeTypeParameter.Complete + 1) * (trackType == TrackType.Boss ? 2 : 1);
                        storyManager.RewardTable.Add(new RewardData
                        {
                            description = trackType + " " + challenge + " " + medal, trackType = trackType, challengeType = challenge,
                            challengeTypeParameter = medal, reward = new Reward { xp = 20 * step, credit = 10 * step }
                        });
                    }
        }

        static LevelDataItem level(string scene, LocationMap location, TrackType trackType, IndexID id, float platinumTime)
        {
            // Only the platinum time threshold is filled in. The description is the location
            // followed by " #" and the id's numeric value.
            return new LevelDataItem
            {
                description = location + " #" + (int)id, scene = scene, isVisible = true,
                track = new TrackItem { locationMap = location, trackType = trackType, trackID = id },
                medalThresholds = new MedalThresholds { timePlaninum = platinumTime }
            };
        }
    }
}
