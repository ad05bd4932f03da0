using Game.Tests.Riding;
using MIVATOR;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests.Pause
{
    using Camera = UnityEngine.Camera;
    using Input = UnityEngine.Input;

    /// <summary>
    /// The ride level with a main camera, the menus on the Gameplay panel and the gameplay menu manager, the run
    /// started and the rider pedalling through the entry gate at 3 m; the pause menu's controls clicked and dragged as
    /// a finger would.
    /// </summary>
    public static class PauseLevel
    {
        public static CharacterLookup Build(float seconds)
        {
            var c = Riding.Ride.Level();
            Riding.Ride.Gate(Checkpoints.CheckpointTypes.Entry, 3f);
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            GamePrefabs.BuildGameplayMenus();
            MenuSystem.Instance.GoToMenuByPanelName("Gameplay");
            StoryManager.Instance.onClickToPlayEvent();
            Riding.Ride.Go.Press();
            Riding.Ride.For(seconds);
            return c;
        }

        public static void Click(string path) => Example.Program.Click(path);

        /// <summary>A one-finger drag in ten frames of 0.02 s.</summary>
        public static void Drag(Vector2 from, Vector2 to)
        {
            Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
            EngineHost.Step(0.02f);
            for (var i = 1; i <= 10; i++)
            {
                Input.SetTouches(new Touch { position = from + (to - from) * (i / 10f), phase = TouchPhase.Moved });
                EngineHost.Step(0.02f);
            }
            Input.SetTouches();
        }
    }
}
