/*
 * Tests of PlayerObserver: how it times a run, counts crashes and trick points, tracks brakes and
 * judges the challenge, and how the viewed time rewinds while paused. The first test spawns the
 * services one by one and raises their events by hand; the second loads the level through
 * FinishTrackTests and runs against a target time.
 */
using System.Collections.Generic;
using MIVATOR;
using UnityEngine;
using Xunit;
using static Game.Tests.Level.CheckpointTests;
using static MIVATOR.StoryManagerCoreClasses;

namespace Game.Tests.Progression
{
    public class PlayerObserverTests : World
    {
        [Fact]
        public void ObserverTimesTheRunCountsCrashesInPlayAndKeepsTheRewindOnlyWhilePaused()
        {
            // The services in the order that the level bootstrap spawns them; the physics and the rider's lookup
            // are idle stand-ins for the rig, only there to raise and take the events.
            GamePrefabs.Register();
            var story = Spawn<StoryManager>("Components/StoryManager");
            var physics = Spawn<GameplayPhysics>("Components/PhysicsComponent");
            physics.enabled = false;
            var crash = Spawn<CrashHandler>("Components/CrashHandler");
            var rider = new GameObject("Rider").AddComponent<CharacterLookup>();
            rider.enabled = false;
            rider.animPhysicsRigLookup = new List<CharacterLookup.AnimPhysicsRigLookup>();
            rider.GamePlayRigGroup = rider.LeanCenter = new GameObject("Rig");
            var observer = Spawn<PlayerObserver>("Components/PlayerObserver");
            // Xtreme is set so that a single crash fails the challenge.
            story.setActiveChallenge(new ChallengeParameters { challengeType = ChallengeTypes.Xtreme });
            int resets = 0;
            // Counts every crash reset event, including one before play starts.
            observer.onCrashResetEvent += () => resets++;
            EngineHost.Step();

            // A crash before play starts is not counted, but its reset still raises the event.
            crash.onCrash(true);
            crash.ResetCrash();
            story.onClickToPlayEvent();
            story.gameplayStart();
            EngineHost.Run(2f);
            Assert.Equal(0, observer.getCrashCount());
            Assert.Equal(2f, observer.getCurrentTime(), 3);
            Assert.Equal(PlayerObserver.ChallengeProgress.InProgress, observer.challengeProgress);

            observer.onFlipEvent(1);
            observer.onSpinEvent(2);
            observer.onBigAirEvent(0.5f, 1.6f);
            // One flip, two spins and one big air give 50 trick points.
            Assert.Equal(50, observer.getTrickPoints());
            physics.onBrakePressEvent();
            crash.onCrash(true);
            crash.ResetCrash();
            EngineHost.Run(1f);
            story.gameplayEnd();
            Assert.Equal(1, observer.getCrashCount());
            Assert.Equal(2, resets);
            // The crash in play is counted once and clears the trick points; the brake press ends
            // brakeless; a crash in Xtreme fails; 2 s plus 1 s gives 3 s.
            Assert.Equal(0, observer.getTrickPoints());
            Assert.False(observer.getIsBrakeless());
            Assert.False(observer.getChallengeSuccess());
            Assert.Equal(3f, observer.getRaceTime(), 3);

            // Paused, the view rewinds up to a second before the start; the first running frame snaps it back.
            Time.timeScale = 0f;
            observer.addAltTimeOffset(1.5f);
            EngineHost.Step();
            Assert.Equal(1.5f, observer.getAltTime(), 3);
            observer.addAltTimeOffset(10f);
            // From 3 s, rewinding 10 s would reach -7, but the view stops at -1.
            Assert.Equal(-1f, observer.getAltTime(), 3);
            Time.timeScale = 1f;
            EngineHost.Step();
            Assert.Equal(3f, observer.getAltTime(), 3);
        }

        [Fact]
        public void ATimeRunAgainstThePersonalBestFailsOnceItFallsBehind()
        {
            var story = FinishTrackTests.LoadLevel();
            // Run against a 10 s personal best.
            story.setActiveChallenge(new ChallengeParameters { challengeType = ChallengeTypes.Time, challengeTypeParameter = ChallengeTypeParameter.PersonalBest, finishTime = 10f });
            story.onClickToPlayEvent();
            story.gameplayStart();
            var observer = PlayerObserver.Instance;
            EngineHost.Run(5f, 0.5f);
            // At 5 s, half of the 10 s target is used.
            Assert.Equal(0.5f, observer.isTargetTimeDangerMeter, 3);
            Assert.True(observer.getChallengeSuccess());
            EngineHost.Run(5.5f, 0.5f);
            Assert.False(observer.getChallengeSuccess());

            story.gameplayEnd();
            EngineHost.Step();
            var record = TrackDataManager.GetChallengeDataFromTrack(FinishTrackTests.Park1, ChallengeTypes.Time);
            // Over the target the run ends as Complete with no rank, and still pays 10 credit.
            Assert.Equal(ChallengeTypeParameter.Complete, record.achievement.challengeResult);
            Assert.Equal(0f, record.achievement.rank);
            Assert.Equal(10, record.recentPayout.credit);
        }
    }
}
