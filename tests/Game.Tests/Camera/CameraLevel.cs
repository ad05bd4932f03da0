using MIVATOR;
using Teldalix.SuperSplines;
using UnityEngine;

namespace Game.Tests.Camera
{
    /// <summary>
    /// A level scene for the camera: a straight 40 m track along +z whose spline carries a CameraDirector, a rider
    /// (CharacterLookup with the path centre, wheels and ragdoll root that the camera reads; its own rendering upkeep
    /// is off) and the camera that GamePrefabs builds, unless one is given. Ride moves the rider along the track as its physics would.
    /// </summary>
    internal sealed class CameraLevel
    {
        public readonly PathComponent Path;
        public readonly CharacterLookup Rider;
        public readonly CameraDirector Director;
        public readonly CameraMan CameraMan;

        public CameraLevel(params CameraMan.CameraDirectorCollection[] ranges) : this(null, ranges)
        {
        }

        public CameraLevel(CameraMan camera, params CameraMan.CameraDirectorCollection[] ranges)
        {
            GamePrefabs.Register();
            var track = new GameObject("Track");
            var path = track.AddComponent<PathComponent>();
            var spline = new GameObject("Spline").AddComponent<Spline>();
            spline.transform.SetParent(track.transform, false);
            foreach (var z in new[] { 0f, 20f, 40f })
            {
                var node = new GameObject("Node").AddComponent<SplineNode>();
                node.transform.SetParent(spline.transform, false);
                node.transform.position = new Vector3(0f, 0f, z);
                spline.Nodes.Add(node);
            }
            path.splines.Add(spline);
            Path = PathComponent.Instance;
            Director = spline.gameObject.AddComponent<CameraDirector>();
            if (ranges.Length > 0)
            {
                Director.CameraVarsCollection = new System.Collections.Generic.List<CameraMan.CameraDirectorCollection>(ranges);
            }

            var rider = new GameObject("Rider");
            Rider = rider.AddComponent<CharacterLookup>();
            Rider.enabled = false;
            Rider.PathCenter = part(rider, "PathCenter");
            Rider.RearWheel = part(rider, "RearWheel", typeof(IsWheelOnGround));
            Rider.FrontWheel = part(rider, "FrontWheel", typeof(IsWheelOnGround));
            Rider.BashGuard = part(rider, "BashGuard", typeof(IsWheelOnGround));
            Rider.RagdollRootRider = part(rider, "RagdollRootRider");
            Rider.PathCenter.transform.position = new Vector3(0f, 1f, 2f);
            Path.GetNearestTransformOnPath(0f, Rider.PathCenter, 0f, out _, out _, out _);

            CameraMan = camera ?? GamePrefabs.BuildCamera();
        }

        static GameObject part(GameObject rider, string name, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(rider.transform, false);
            return go;
        }

        public static CameraMan.CameraDirectorCollection Range(float from, float to, float fieldOfView, float transitionTime)
        {
            var range = new CameraMan.CameraDirectorCollection { inParameter = from, outParameter = to, transitionTime = transitionTime };
            range.cameraVars.fieldOfView = fieldOfView;
            return range;
        }

        public Transform View => CameraMan.cameraGameObject.transform;

        /// <summary>Physics steps of 0.02 s, the rider moving along +z at speed and snapped to the path.</summary>
        public void Ride(int steps, float speed)
        {
            for (var i = 0; i < steps; i++)
            {
                Step(speed);
            }
        }

        public void Step(float speed)
        {
            var center = Rider.PathCenter.transform;
            center.position += new Vector3(0f, 0f, speed * 0.02f);
            Path.GetNearestTransformOnPath(1f, Rider.PathCenter, 0f, out var position, out var rotation, out _);
            center.position = position;
            center.rotation = rotation;
            EngineHost.Step(0.02f);
        }
    }
}
