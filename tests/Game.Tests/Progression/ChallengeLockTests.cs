/*
 * Tests of the lock rules for a track's challenges, where Locked returns true for a locked
 * challenge. The first test rides the real level through FinishTrackTests' LoadLevel and Ride,
 * then tries dev mode with and without a debug build, and reads back the last-clicked track. The
 * second writes medals straight into the track's challenge records and checks each lock after each
 * one.
 */
using MIVATOR;
using UnityEngine;
using Xunit;
using static Game.Tests.Progression.FinishTrackTests;
using static MIVATOR.StoryManagerCoreClasses;

namespace Game.Tests.Progression
{
    public class ChallengeLockTests : World
    {
        static bool Locked(TrackItem track, ChallengeTypes type) => StoryManagerUtilities.GetLockStatusForChallengeBG(track, type);

        [Fact]
        public void ABronzeTimeRunUnlocksTrickAndDevModeOpensEverythingOnlyInADebugBuild()
        {
            var story = LoadLevel();
            Assert.False(Locked(Park1, ChallengeTypes.Time));
            Assert.True(Locked(Park1, ChallengeTypes.Trick));

            // A 50 s run earns bronze in Time, which opens Trick but not Reverse.
            Ride(story, 50f);
            Assert.False(Locked(Park1, ChallengeTypes.Trick));
            Assert.True(Locked(Park1, ChallengeTypes.Reverse));
            Assert.Equal(50f, StoryManagerUtilities.getBestMedalTime(), 3);
            Assert.Equal(ChallengeTypeParameter.Bronze, StoryManagerUtilities.getBestMedalAchievementData().achievement.challengeResult);

            StoryManager.SetDevMode(true);
            // Dev mode alone leaves Xtreme locked; only with a debug build as well does it open.
            Assert.True(Locked(Park1, ChallengeTypes.Xtreme));
            Debug.isDebugBuild = true;
            Assert.False(Locked(Park1, ChallengeTypes.Xtreme));

            // The track last clicked per location and track type, as the track list stores it; the first by default.
            PlayerPrefs.SetInt(StoryManagerUtilities.prefsTrackIDLookup(Park1), 2);
            Assert.Equal(IndexID._002, StoryManagerUtilities.getPreviouslyClickedTrack(Park1));
            Assert.Equal(IndexID._001, StoryManagerUtilities.getPreviouslyClickedTrack(new TrackItem { locationMap = LocationMap.Poland, trackType = TrackType.Boss }));
        }

        [Fact]
        public void ReverseNeedsBronzeInTimeAndAFinishedTrickRunAndXtremeNeedsBronzeInReverseOnTheSameTrack()
        {
            LoadLevel();
            var park2 = new TrackItem { locationMap = LocationMap.TrialsPark, trackType = TrackType.Regular, trackID = IndexID._002 };
            // Writes a result straight into the stored record, with no run.
            void Medal(TrackItem track, ChallengeTypes type, ChallengeTypeParameter medal) =>
                TrackDataManager.GetChallengeDataFromTrack(track, type).achievement.challengeResult = medal;

            Medal(Park1, ChallengeTypes.Time, ChallengeTypeParameter.Platinum);
            // Platinum in Time is not enough for Reverse without a finished Trick run.
            Assert.True(Locked(Park1, ChallengeTypes.Reverse));
            Medal(Park1, ChallengeTypes.Trick, ChallengeTypeParameter.Complete);
            Assert.False(Locked(Park1, ChallengeTypes.Reverse));
            Assert.True(Locked(Park1, ChallengeTypes.Xtreme));
            Medal(Park1, ChallengeTypes.Reverse, ChallengeTypeParameter.Bronze);
            Assert.False(Locked(Park1, ChallengeTypes.Xtreme));
            Assert.True(Locked(Park1, ChallengeTypes.VS));
            // VS stays locked after every medal here, and the second track's Trick stays locked
            // because Park1's medals don't count for it.
            Assert.True(Locked(park2, ChallengeTypes.Trick));
        }
    }
}
