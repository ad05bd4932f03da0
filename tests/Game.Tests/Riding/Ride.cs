using Example;
using System.Collections.Generic;
using MIVATOR;
using Teldalix.SuperSplines;
using UnityEngine;

namespace Game.Tests.Riding
{
    using Physics = UnityEngine.Physics;

    /// <summary>
    /// The host's part of a ride: a level as a scene would hold it (GameplaySetup, a straight track along +z with the
    /// ground under it, Checkpoints with a Start gate) and the physics engine that moves the rider.
    /// </summary>
    public static class Ride
    {
        /// <summary>Builds the level, starts it and turns the controls on, as the tap-to-start button would.</summary>
        public static CharacterLookup Level()
        {
            GamePrefabs.Register();
            new GameObject("Level", typeof(GameplaySetup));
            Example.Level.Track(-10f, 50f, 100f);
            Box("Ground", new Vector3(0f, -0.5f, 45f), new Vector3(4f, 1f, 110f)).layer = LayerMask.NameToLayer("Ground");
            Example.Level.CheckpointLogic();
            Gate(Checkpoints.CheckpointTypes.Start, 0f);
            new GameObject("Physics", typeof(RiderPhysics));
            EngineHost.Step();
            InputComponent.Instance.EnableGameplayControls(true);
            return CharacterLookup.Instance;
        }

        public static GameObject Box(string name, Vector3 center, Vector3 size, bool trigger = false) => Example.Level.Box(name, center, size, trigger);
        public static Checkpoint Gate(Checkpoints.CheckpointTypes type, float z) => Example.Level.Gate(type, z);
        public static GameObject Child(GameObject parent, string name) => Example.Level.Child(parent, name);

        public static ETCButton Go => InputComponent.Instance.GoButton.GetComponent<ETCButton>();
        public static ETCButton Stop => InputComponent.Instance.StopButton.GetComponent<ETCButton>();
        public static ETCJoystick Stick => InputComponent.Instance.Joystick.GetComponent<ETCJoystick>();

        /// <summary>Steps frames of one physics step (0.02 s) for the given seconds.</summary>
        public static void For(float seconds) => EngineHost.Run(seconds, 0.02f);

        /// <summary>Pulls the stick down and lets it go: the rider jumps on the release.</summary>
        public static void Jump()
        {
            Stick.Move(new Vector2(0f, -1f));
            For(0.3f);
            Stick.Release();
            For(0.1f);
        }
    }
}
