/*
 * Challenge records are reached through the level table: GetChallengeDataFromTrack finds the
 * track's entry, then takes the record for the challenge type from that entry's dictionary. A
 * missing record is filled from its save file, or made new, and stored there, so later calls
 * return the same object. Save writes records back under the same key that loading reads.
 */
using System.Linq;

namespace MIVATOR
{
    /// <summary>
    /// The live record of each challenge on each track: kept in the level table's entry for the track, loaded
    /// from its save file on first use, new when none was saved yet.
    /// </summary>
    public static class TrackDataManager
    {
        public static StoryManagerCoreClasses.LevelDataItem GetLevelDataItemFromTrack(StoryManagerCoreClasses.TrackItem track)
        {
            if (StoryManager.Instance != null)
            {
                var level = StoryManager.Instance.LevelData.SelectMany(l => l.tracks).FirstOrDefault(t => t.track.isEqualTo(track));
                // Without a match or a StoryManager, the new item below is not added to the table,
                // so each such call returns a fresh item.
                if (level != null)
                {
                    return level;
                }
            }
            var item = new StoryManagerCoreClasses.LevelDataItem();
            item.track = track;
            return item;
        }

        public static StoryManagerCoreClasses.ChallengeTrackingItem GetChallengeDataFromTrack(StoryManagerCoreClasses.TrackItem track, StoryManagerCoreClasses.ChallengeTypes challengeType)
        {
            var records = GetLevelDataItemFromTrack(track).challengeTrackingData.data;
            StoryManagerCoreClasses.ChallengeTrackingItem record;
            if (!records.TryGetValue(challengeType, out record))
            {
                record = BinaryDataIO.LoadData(key(track, challengeType)) as StoryManagerCoreClasses.ChallengeTrackingItem
                    ?? new StoryManagerCoreClasses.ChallengeTrackingItem();
                records[challengeType] = record;
            }
            return record;
        }

        public static void Save(StoryManagerCoreClasses.LevelDataItem levelData, StoryManagerCoreClasses.ChallengeTrackingItem record)
        {
            // A record that levelData does not hold is not saved.
            foreach (var pair in levelData.challengeTrackingData.data.Where(pair => pair.Value == record))
            {
                BinaryDataIO.SaveData(record, key(levelData.track, pair.Key));
            }
        }

        static string key(StoryManagerCoreClasses.TrackItem track, StoryManagerCoreClasses.ChallengeTypes challengeType)
        {
            // locationMap A, trackType B, trackID 3 and challenge C give "Track_A_B3_C"; there is
            // no separator between trackType and trackID.
            return "Track_" + track.locationMap + "_" + track.trackType + track.trackID + "_" + challengeType;
        }
    }
}
