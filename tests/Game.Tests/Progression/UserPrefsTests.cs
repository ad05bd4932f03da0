/*
 * Tests that settings, the player record and track records saved under their keys load back.
 * UserPrefs keeps the settings, physics prefs and wallet; BinaryDataIO writes a whole level record
 * and reads it back as an object.
 */
using MIVATOR;
using Xunit;
using static MIVATOR.StoryManagerCoreClasses;

namespace Game.Tests.Progression
{
    public class UserPrefsTests : World
    {
        [Fact]
        public void FirstRunLoadsDefaults()
        {
            // With nothing saved, each key gives its default values.
            var prefs = UserPrefs.LoadData("UserPrefsData");
            Assert.Equal(1f, prefs.uiVisibility);
            Assert.True(prefs.useEveryPlay);
            Assert.Equal(Riders.Ben, prefs.activeCharacter);
            Assert.Equal(0.5f, UserPrefs.GetPhysicsPrefsData("PhysicsPrefs").jump);
            Assert.Equal(0, UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.credit);
        }

        [Fact]
        public void SettingsAndPlayerRecordLoadBackAsSaved()
        {
            var prefs = UserPrefs.LoadData("UserPrefsData");
            prefs.quality = 2;
            prefs.uiVisibility = 0.5f;
            UserPrefs.Save("UserPrefsData", prefs);
            var record = UserPrefs.LoadPlayerPrefs("PlayerPrefs");
            record.rewards.credit = 750;
            record.rewards.xp = 40;
            UserPrefs.Save("PlayerPrefs", record);

            // Each key is read again, so these values come from the save.
            Assert.Equal(2, UserPrefs.LoadData("UserPrefsData").quality);
            Assert.Equal(0.5f, UserPrefs.LoadData("UserPrefsData").uiVisibility);
            Assert.Equal(750, UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.credit);
            Assert.Equal(40, UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.xp);
        }

        [Fact]
        public void TrackRecordsPerChallengeSurviveASave()
        {
            var level = new LevelDataItem();
            // One Time record with a payout of 30, to check that the per-challenge data survives a
            // save.
            level.challengeTrackingData.data[ChallengeTypes.Time] = new ChallengeTrackingItem { recentPayout = new Reward { credit = 30 } };
            BinaryDataIO.SaveData(level, "Track");

            // The loaded object has to be cast back to LevelDataItem.
            var loaded = (LevelDataItem)BinaryDataIO.LoadData("Track");
            Assert.Equal(30, loaded.challengeTrackingData.data[ChallengeTypes.Time].recentPayout.credit);
        }
    }
}
