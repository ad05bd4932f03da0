using System.Collections.Generic;
using MIVATOR;
using Teldalix.SuperSplines;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The level scene "TrialsPark_001" as Unity would load it: the level bootstrap, a straight track along +z (one
    /// spline with its camera ranges) over flat ground, the checkpoint gates (start, entry, checkpoint, finish), a
    /// hazard across the track, the camera, the gameplay menu manager with the pause camera (the menus came along
    /// from the menu scene), and the physics engine that moves the rider.
    /// </summary>
    public static class Level
    {
        public const string Scene = "TrialsPark_001";
        public const float EntryZ = 5f, CheckpointZ = 25f, HazardZ = 35f, FinishZ = 75f;

        public static void Build()
        {
            new GameObject("Level", typeof(GameplaySetup));
            Track(-10f, 40f, 90f).gameObject.AddComponent<CameraDirector>().CameraVarsCollection = new List<CameraMan.CameraDirectorCollection>
            {
                Range(0f, 0.5f, 60f, 0f),
                Range(0.5f, 1f, 45f, 1f)
            };
            var ground = Box("Ground", new Vector3(0f, -0.5f, 40f), new Vector3(4f, 1f, 100f));
            ground.layer = LayerMask.NameToLayer("Ground");
            ground.AddComponent<MeshRenderer>();

            CheckpointLogic();
            Gate(Checkpoints.CheckpointTypes.Start, 0f);
            Gate(Checkpoints.CheckpointTypes.Entry, EntryZ);
            Gate(Checkpoints.CheckpointTypes.Checkpoint, CheckpointZ);
            Gate(Checkpoints.CheckpointTypes.Finish, FinishZ);
            Box("Hazard", new Vector3(0f, 0.25f, HazardZ), new Vector3(4f, 0.5f, 0.5f), true).AddComponent<crashOnTrigger>();

            GamePrefabs.BuildCamera();
            GamePrefabs.BuildGameplayMenus();
            new GameObject("Physics", typeof(RiderPhysics));
        }

        /// <summary>The level's checkpoint logic, with no gate overrides: each gate keeps its own type.</summary>
        public static void CheckpointLogic()
        {
            var checkpoints = new GameObject("Checkpoints");
            checkpoints.SetActive(false);
            checkpoints.AddComponent<Checkpoints>().checkpointsConfig = new List<Checkpoints.CheckpointsConfig>();
            checkpoints.SetActive(true);
        }

        /// <summary>The track: a PathComponent with one straight spline along +z through the given points.</summary>
        public static Spline Track(params float[] zs)
        {
            var path = new GameObject("Track").AddComponent<PathComponent>();
            var spline = Child(path.gameObject, "Spline").AddComponent<Spline>();
            foreach (var z in zs)
            {
                var node = Child(spline.gameObject, "Node").AddComponent<SplineNode>();
                node.transform.position = new Vector3(0f, 0f, z);
                spline.Nodes.Add(node);
            }
            path.splines.Add(spline);
            return spline;
        }

        static CameraMan.CameraDirectorCollection Range(float from, float to, float fieldOfView, float transitionTime)
        {
            var range = new CameraMan.CameraDirectorCollection { inParameter = from, outParameter = to, transitionTime = transitionTime };
            range.cameraVars.fieldOfView = fieldOfView;
            return range;
        }

        public static GameObject Box(string name, Vector3 center, Vector3 size, bool trigger = false)
        {
            var box = new GameObject(name).AddComponent<BoxCollider>();
            box.transform.position = center;
            box.size = size;
            box.isTrigger = trigger;
            return box.gameObject;
        }

        /// <summary>A gate across the track at z, its respawn point on the ground.</summary>
        public static Checkpoint Gate(Checkpoints.CheckpointTypes type, float z)
        {
            var gate = Box(type + "Gate", new Vector3(0f, 1f, z), new Vector3(4f, 2f, 0.5f), true).AddComponent<Checkpoint>();
            gate.CheckpointType = type;
            gate.DefaultStartDirection = true;
            gate.animator = gate.gameObject.AddComponent<Animator>();
            gate.resetPosition = Child(gate.gameObject, "Reset");
            gate.resetPosition.transform.position = new Vector3(0f, 0.35f, z);
            gate.extremeEntrance = Child(gate.gameObject, "Xtreme");
            gate.displayGeo = Child(gate.gameObject, "Display");
            gate.poleDefault = Child(gate.gameObject, "Pole");
            gate.poleRed = Child(gate.gameObject, "RedPole");
            gate.particles = new List<ParticleSystem>();
            return gate;
        }

        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
