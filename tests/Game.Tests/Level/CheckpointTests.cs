/*
 * Builds a row of Checkpoint gates along x and drives a body through them at ten units a second
 * with the LevelTriggerTests helpers. The tests check StoryManager's gameplay state and timer
 * events and the reset point that Checkpoints hands out. The timer runs from Entry to Finish, or
 * in a Reverse challenge back towards Entry. Each gate crossed becomes the respawn point, and only
 * the first finish stops the timer. Gates and Spawn are used by other test files.
 */
using System.Collections.Generic;
using Game.Tests.Triggers;
using MIVATOR;
using UnityEngine;
using Xunit;
using static MIVATOR.StoryManagerCoreClasses;
using Type = MIVATOR.Checkpoints.CheckpointTypes;

namespace Game.Tests.Level
{
    public class CheckpointTests : World
    {
        /// <summary>
        /// The gates as a level scene holds them, one per x along the track: a trigger box with its animator, reset
        /// point, display, poles, Xtreme entrance and finish particles; the Checkpoints object sets their types.
        /// </summary>
        internal static Checkpoints Gates(params (float x, Type type)[] gates)
        {
            var level = new GameObject("Checkpoints");
            // The object stays inactive while the gates are listed, so Unity runs the Awake and
            // OnEnable of Checkpoints only once checkpointsConfig is complete.
            level.SetActive(false);
            var checkpoints = level.AddComponent<Checkpoints>();
            checkpoints.checkpointsConfig = new List<Checkpoints.CheckpointsConfig>();
            foreach (var (x, type) in gates)
            {
                var gate = new GameObject("Gate").AddComponent<Checkpoint>();
                gate.transform.position = new Vector3(x, 0f, 0f);
                // The BoxCollider and Animator are fetched, not added, so they come with
                // Checkpoint.
                var box = gate.GetComponent<BoxCollider>();
                box.isTrigger = true;
                // The box is one unit thick along the track, 4 high and 10 wide across it.
                box.size = new Vector3(1f, 4f, 10f);
                gate.animator = gate.GetComponent<Animator>();
                gate.resetPosition = Child(gate, "ResetPosition");
                // The reset point sits 1 above each gate, hence the expected (x, 1, 0) reset
                // positions.
                gate.resetPosition.transform.localPosition = new Vector3(0f, 1f, 0f);
                gate.displayGeo = Child(gate, "Display");
                gate.poleDefault = Child(gate, "Pole");
                gate.poleRed = Child(gate, "PoleRed");
                gate.extremeEntrance = Child(gate, "Xtreme");
                gate.particles = new List<ParticleSystem> { Child(gate, "Burst").AddComponent<ParticleSystem>() };
                checkpoints.checkpointsConfig.Add(new Checkpoints.CheckpointsConfig { checkpoint = gate, CheckpointType = type, DefaultStartDirection = true });
            }
            level.SetActive(true);
            return checkpoints;
        }

        static GameObject Child(Component parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        internal static T Spawn<T>(string path) where T : Component =>
            Object.Instantiate(Resources.Load(path) as GameObject).GetComponent<T>();

        static readonly Vector3 Forward = new Vector3(10f, 0f, 0f);

        [Fact]
        public void ARunThroughTheGatesIsTimedFromEntryToFinishAndRespawnsAtTheLastGate()
        {
            GamePrefabs.Register();
            var story = Spawn<StoryManager>("Components/StoryManager");
            var gates = Gates((0f, Type.Start), (5f, Type.Entry), (15f, Type.Checkpoint), (25f, Type.Finish));
            var bike = LevelTriggerTests.Body("Bike", new Vector3(-2.1f, 0f, 0f));
            float started = 0f, stopped = 0f;
            story.onStartTimer += t => started = t;
            story.onEndSectionImmediate += t => stopped = t;
            EngineHost.Step(0.02f);
            Assert.Equal(StoryManager.GameplayStates.PreGameplay, story.GetGameplayState());
            LevelTriggerTests.Near(new Vector3(0f, 1f, 0f), gates.RetrieveResetPosition());
            Assert.Equal(Vector3.zero, gates.RetrieveResetDirection());

            story.onClickToPlayEvent();
            // After 0.5 s the bike is at x 2.9: play has begun, but the Entry gate at 5 is not
            // reached, so there is no timer yet.
            LevelTriggerTests.Drive(bike, Forward, 0.5f);
            Assert.Equal(0f, started);
            Assert.Equal(StoryManager.GameplayStates.Gameplay, story.GetGameplayState());
            // At x 12.9 the Entry has been crossed and the timer runs.
            LevelTriggerTests.Drive(bike, Forward, 1f);
            Assert.True(started > 0f && gates.timer() > 0f);
            // At x 17.9 the bike is past the Checkpoint at 15, which is now the reset point.
            LevelTriggerTests.Drive(bike, Forward, 0.5f);
            LevelTriggerTests.Near(new Vector3(15f, 1f, 0f), gates.RetrieveResetPosition());
            LevelTriggerTests.Drive(bike, Forward, 1f);

            // Entered at x = 4.1 and finished at x = 24.1, ten units a second.
            Assert.Equal(2f, stopped - started, 3);
            Assert.Equal(2f, gates.timer(), 1);
            Assert.Equal(StoryManager.GameplayStates.Finish, story.GetGameplayState());
            var time = gates.timer();
            // The timer stays frozen after the finish.
            EngineHost.Run(0.5f);
            Assert.Equal(time, gates.timer());
        }

        [Fact]
        public void AReverseRunStartsAtTheReverseStartAndEndsAtTheOldEntry()
        {
            GamePrefabs.Register();
            var story = Spawn<StoryManager>("Components/StoryManager");
            var gates = Gates((0f, Type.Start), (5f, Type.Entry), (15f, Type.Checkpoint), (25f, Type.Finish), (30f, Type.ReverseStart));
            Spawn<PlayerObserver>("Components/PlayerObserver");
            story.setActiveChallenge(new ChallengeParameters { challengeType = ChallengeTypes.Reverse });
            // Starts at x 32.1 and drives towards -x, passing the ReverseStart gate at 30 first.
            var bike = LevelTriggerTests.Body("Bike", new Vector3(32.1f, 0f, 0f));
            float started = 0f, stopped = 0f;
            story.onStartTimer += t => started = t;
            story.onStopTimer += t => stopped = t;
            EngineHost.Step(0.02f);

            story.onClickToPlayEvent();
            LevelTriggerTests.Drive(bike, -Forward, 0.5f);
            LevelTriggerTests.Near(new Vector3(30f, 1f, 0f), gates.RetrieveResetPosition());
            LevelTriggerTests.Drive(bike, -Forward, 1.5f);
            Assert.True(started > 0f && stopped == 0f);
            LevelTriggerTests.Drive(bike, -Forward, 1f);
            // 2 s at ten units a second is 20 units, the gap between the gates at 25 and 5.
            Assert.Equal(2f, stopped - started, 3);
            // PlayerObserver reports the same race time.
            Assert.Equal(2f, PlayerObserver.Instance.getRaceTime(), 3);
        }

        [Fact]
        public void EveryCrossingMovesTheRespawnPointButOnlyTheFirstFinishEndsTheRun()
        {
            GamePrefabs.Register();
            var story = Spawn<StoryManager>("Components/StoryManager");
            var gates = Gates((0f, Type.Start), (5f, Type.Entry), (15f, Type.Checkpoint), (25f, Type.Finish));
            // Starts at x 12.1, between the Entry at 5 and the Checkpoint at 15.
            var bike = LevelTriggerTests.Body("Bike", new Vector3(12.1f, 0f, 0f));
            int ends = 0, starts = 0;
            story.onStartTimer += t => starts++;
            story.onStopTimer += t => ends++;
            EngineHost.Step(0.02f);

            // Back over the entry gate from the checkpoint: the respawn point moves back with the rider.
            LevelTriggerTests.Drive(bike, Forward, 0.6f);
            // From x 18.1, past the Checkpoint, back to x 4.1, over it and the Entry.
            LevelTriggerTests.Drive(bike, -Forward, 1.4f);
            LevelTriggerTests.Near(new Vector3(5f, 1f, 0f), gates.RetrieveResetPosition());
            // On to x 26.1 over the Entry, Checkpoint and Finish, the only forward Entry crossing;
            // then back to 22.1 and over the Finish again.
            LevelTriggerTests.Drive(bike, Forward, 2.2f);
            LevelTriggerTests.Drive(bike, -Forward, 0.4f);
            LevelTriggerTests.Drive(bike, Forward, 0.4f);
            // The second Finish crossing neither stops nor restarts the timer, but the reset point
            // still moves to it.
            Assert.Equal(1, starts);
            Assert.Equal(1, ends);
            LevelTriggerTests.Near(new Vector3(25f, 1f, 0f), gates.RetrieveResetPosition());
        }
    }
}
