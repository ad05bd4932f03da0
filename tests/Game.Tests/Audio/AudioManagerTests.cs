/*
 * Rides a level through coasting, braking, a jump landing, a crash and the finish, and checks that
 * the AudioManager's sources follow each phase: the looping coasting and tyre sounds by volume,
 * and brake, impact, crash and level-end sounds by their recorded one-shots.
 */
using System.Linq;
using Game.Tests.Riding;
using MIVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests.Audio
{
    public class AudioManagerTests : World
    {
        /// <summary>
        /// Picks the AudioManager's source by its clip's name; First throws if no source has that
        /// clip.
        /// </summary>
        private static AudioSource Source(string clip) =>
            AudioManager.Instance.GetComponents<AudioSource>().First(s => s.clip.name == clip);

        [Fact]
        public void SoundsFollowCoastingBrakingLandingTheCrashAndTheFinish()
        {
            Ride.Level();
            Ride.Go.Press();
            Ride.For(2f);
            Assert.Equal(0f, Source("coastingA").volume);
            Ride.Go.Release();
            Ride.For(0.2f);
            Assert.True(Source("coastingA").volume > 0.1f && Source("tireRolling").volume > 0.1f);

            Ride.Stop.Press();
            Ride.For(0.5f);
            Assert.NotEmpty(Source("brake").oneShots);
            Ride.Stop.Release();
            Ride.Jump();
            Ride.For(1.5f);
            Assert.NotEmpty(Source("tireImpactHeavy").oneShots);
            Assert.Empty(Source("Crash").oneShots);

            CrashHandler.Instance.onCrash(true);
            StoryManager.Instance.gameplayEnd();
            Assert.Single(Source("Crash").oneShots);
            Assert.Single(Source("LevelEnd").oneShots);
        }
    }
}
