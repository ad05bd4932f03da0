/*
 * Tests for finishing a track: the medal, rank and payout of a run, the wallet and records that
 * load back after a reset, and the medal and rank calculations called directly. LoadLevel and Ride
 * are shared with the lock and observer tests; Park1 is the record key of the level that LoadLevel
 * loads. A run is taking the tap to play, starting, running the given seconds and ending, with one
 * more frame so the end can be handled.
 */
using MIVATOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Level.CheckpointTests;
using static MIVATOR.StoryManagerCoreClasses;

namespace Game.Tests.Progression
{
    public class FinishTrackTests : World
    {
        internal static readonly TrackItem Park1 = new TrackItem { locationMap = LocationMap.TrialsPark, trackType = TrackType.Regular, trackID = IndexID._001 };

        /// <summary>Loads the level TrialsPark_001 with the services that its bootstrap spawns for the run's record, a Time
        /// challenge chosen as the tap-to-start panel would.</summary>
        internal static StoryManager LoadLevel()
        {
            GamePrefabs.Register();
            // The scene factory spawns the two services when LoadScene runs, so
            // StoryManager.Instance exists on the next line.
            EngineHost.RegisterScene("TrialsPark_001", () =>
            {
                Spawn<StoryManager>("Components/StoryManager");
                Spawn<PlayerObserver>("Components/PlayerObserver");
            });
            SceneManager.LoadScene("TrialsPark_001");
            StoryManager.Instance.setActiveChallenge(new ChallengeParameters { challengeType = ChallengeTypes.Time, challengeTypeParameter = ChallengeTypeParameter.Complete });
            EngineHost.Step();
            return StoryManager.Instance;
        }

        /// <summary>Taps to play, crosses the entry gate, rides for the given seconds and crosses the finish.</summary>
        internal static void Ride(StoryManager story, float seconds)
        {
            story.onClickToPlayEvent();
            story.gameplayStart();
            EngineHost.Run(seconds, 0.5f);
            story.gameplayEnd();
            EngineHost.Step();
        }

        [Fact]
        public void AFinishedRunIsScoredPaidIntoTheWalletAndLoadsBackInALaterRun()
        {
            var story = LoadLevel();
            var menus = new GameObject("Menus").AddComponent<MenuSystem>();
            menus.panels.Add(new GameObject("Gameplay"));
            // Finishing must switch the Gameplay panel off and the FinishLevel panel on.
            menus.panels.Add(new GameObject("FinishLevel"));
            Ride(story, 25f);
            Assert.False(menus.panels[0].activeSelf);
            Assert.True(menus.panels[1].activeSelf);

            var record = TrackDataManager.GetChallengeDataFromTrack(Park1, ChallengeTypes.Time);
            // 25 s is a gold time and the first record, so it is a personal best.
            Assert.Equal(ChallengeTypeParameter.Gold, record.achievement.challengeResult);
            Assert.True(record.achievement.isPersonalBest);
            Assert.Equal(25f, record.achievement.finishTime, 3);
            // Brakeless, no crash, no tricks: 0.1 + 0.1 + 0.7 x (60000 + 22500 + 60000 + 60000) / 360000.
            Assert.Equal(593750f, record.achievement.rank, 1f);
            Assert.Equal(40, record.recentPayout.credit);
            Assert.Equal(80, UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.xp);

            // After a reset and a new load, the record, its reward history and the wallet come
            // back from what was saved.
            EngineHost.Reset();
            LoadLevel();
            var loaded = TrackDataManager.GetChallengeDataFromTrack(Park1, ChallengeTypes.Time);
            Assert.Equal(ChallengeTypeParameter.Gold, loaded.achievement.challengeResult);
            Assert.Equal(record.achievement.rank, loaded.achievement.rank);
            Assert.Equal(40, loaded.rewardHistory.credit);
            Assert.Single(loaded.achievementRecent);
            Assert.Equal(40, UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.credit);
        }

        [Fact]
        public void OnlyARiseAboveTheBestRewardPaysAndASlowerRunIsKeptOnlyAsRecent()
        {
            var story = LoadLevel();
            Ride(story, 30f);
            // The slower 35 s run pays nothing and leaves the best time at 30 s.
            Ride(story, 35f);
            var record = TrackDataManager.GetChallengeDataFromTrack(Park1, ChallengeTypes.Time);
            Assert.Equal(0, record.recentPayout.credit);
            Assert.Equal(30f, record.achievement.finishTime, 3);
            Assert.False(record.getRecentAchievement().isPersonalBest);

            Ride(story, 21f);
            Assert.Equal(ChallengeTypeParameter.Gold, record.achievement.challengeResult);
            // The 21 s run pays only 10 more; the wallet's 40 is 30 from the first run plus this
            // 10, as the second run paid 0.
            Assert.Equal(10, record.recentPayout.credit);
            Assert.Equal(3, record.achievementRecent.Count);
            var wallet = UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards;
            Assert.Equal(40, wallet.credit);
            Assert.Equal(80, wallet.xp);
        }

        [Fact]
        public void MedalsFollowThePlatinumTimeWithCrashLimits()
        {
            // The platinum time is 20 s; the other medal times in these cases follow from it.
            var level = new LevelDataItem { medalThresholds = new MedalThresholds { timePlaninum = 20f } };
            ChallengeTypeParameter Medal(ChallengeTypes type, float time, int crashes) => StoryManagerUtilities.calculateMedal(level, type, time, crashes, 0);

            Assert.Equal(ChallengeTypeParameter.Platinum, Medal(ChallengeTypes.Time, 20f, 0));
            // Half a second over platinum gives gold, and Reverse is judged the same way here.
            Assert.Equal(ChallengeTypeParameter.Gold, Medal(ChallengeTypes.Reverse, 20.5f, 0));
            Assert.Equal(ChallengeTypeParameter.Silver, Medal(ChallengeTypes.Time, 20f, 1));
            Assert.Equal(ChallengeTypeParameter.Bronze, Medal(ChallengeTypes.Time, 38.5f, 5));
            Assert.Equal(ChallengeTypeParameter.Complete, Medal(ChallengeTypes.Time, 55.5f, 0));
            Assert.Equal(ChallengeTypeParameter.Complete, Medal(ChallengeTypes.Time, 30f, 6));
            // In Xtreme 120 s still gives platinum, while one crash gives only Complete even at 60
            // s.
            Assert.Equal(ChallengeTypeParameter.Platinum, Medal(ChallengeTypes.Xtreme, 120f, 0));
            Assert.Equal(ChallengeTypeParameter.Complete, Medal(ChallengeTypes.Xtreme, 60f, 1));
        }

        [Fact]
        public void RankWeighsTimeCrashesBrakesAndTricksByChallenge()
        {
            var level = new LevelDataItem { medalThresholds = new MedalThresholds { timePlaninum = 20f } };
            float Rank(ChallengeTypes type, float time, int crashes, int tricks, bool brakeless) =>
                StoryManagerUtilities.calculateRank(type, time, crashes, level, tricks, brakeless);

            // At the gold time: the first, silver and bronze bands give 0.5 of the time score.
            Assert.Equal(550000f, Rank(ChallengeTypes.Time, 28f, 0, 0, true), 1f);
            // One crash takes 90000 off the 550000; using the brakes in Reverse takes 100000 more.
            Assert.Equal(460000f, Rank(ChallengeTypes.Time, 28f, 1, 0, true), 1f);
            Assert.Equal(360000f, Rank(ChallengeTypes.Reverse, 28f, 1, 0, false), 1f);
            // Seven crashes: only the first band, and the whole score a tenth.
            Assert.Equal((0.1f + 0.7f / 6f) * 100000f, Rank(ChallengeTypes.Time, 28f, 7, 0, true), 1f);
            // Tricks: (500 / 1000)^2 of the 0.7 trick weight.
            Assert.Equal(235000f, Rank(ChallengeTypes.Trick, 28f, 1, 500, false), 1f);
            // Xtreme and VS score no rank here.
            Assert.Equal(0f, Rank(ChallengeTypes.Xtreme, 120f, 0, 0, true));
            Assert.Equal(0f, Rank(ChallengeTypes.VS, 28f, 0, 0, true));
        }
    }
}
