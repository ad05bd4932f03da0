using BeautifyEffect;
using UnityEngine;

namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The camera rig templates that CameraMan instantiates, one per rig type (CameraRigs/Default, ...): the rig
        /// with pathCenter → swingRoot → cameraRoot, cameraRootSmooth and blendLookAtTarget. The Crash and Orbit rigs
        /// carry their own reference object, which CameraMan places where the camera is; the Static, FixedDirection and
        /// Nodal rigs take theirs from the CameraDirector's range.
        /// </summary>
        static partial void registerCamera()
        {
            rig<CameraMan_Default>(CameraMan.CameraTypes.Default);
            rig<CameraMan_Crash>(CameraMan.CameraTypes.Crash);
            rig<CameraMan_Static>(CameraMan.CameraTypes.Static);
            rig<CameraMan_FixedDirection>(CameraMan.CameraTypes.FixedDirection);
            rig<CameraMan_Nodal>(CameraMan.CameraTypes.Nodal);
            rig<CameraMan_Orbit>(CameraMan.CameraTypes.Orbit);
        }

        static void rig<T>(CameraMan.CameraTypes type) where T : CameraMan_BaseClass
        {
            EngineHost.RegisterResource("CameraRigs/" + type, () =>
            {
                var root = new GameObject("CameraRig_" + type);
                var rig = root.AddComponent<T>();
                var nodes = new CameraMan.CameraRigObjects();
                nodes.pathCenter = child(root, "PathCenter");
                nodes.swingRoot = child(nodes.pathCenter, "SwingRoot");
                nodes.cameraRoot = child(nodes.swingRoot, "CameraRoot");
                if (type == CameraMan.CameraTypes.Default || type == CameraMan.CameraTypes.Nodal)
                {
                    // The base rig's swing at rest: the camera stands on the rider's left from its first snap.
                    nodes.swingRoot.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                }
                nodes.cameraRootSmooth = child(root, "CameraRootSmooth");
                nodes.blendLookAtTarget = child(root, "BlendLookAtTarget");
                rig.nodes = nodes;
                rig.settings = new CameraMan.CameraRigSettings();
                rig.settings.rigType = type;
                if (type == CameraMan.CameraTypes.Crash || type == CameraMan.CameraTypes.Orbit)
                {
                    rig.settings.TransformReferenceObject = child(root, "TransformReference");
                }
                rig.vars = new CameraMan.CameraRigInternalVars();
                rig.shared = new CameraMan.SharedVars();
                return root;
            });
        }

        /// <summary>
        /// The level scene's camera, built after the rider and the track: CameraMan with the rig templates and the
        /// shake node, the main camera (depth texture, occluder fade toward the rider, Beautify looks) and the sky
        /// whose colour the fog takes. The track's splines carry the CameraDirectors.
        /// </summary>
        public static CameraMan BuildCamera()
        {
            var root = new GameObject("CameraMan");
            var cameraMan = root.AddComponent<CameraMan>();
            cameraMan.shared = new CameraMan.SharedVars();
            cameraMan.cameraShakeVars = new CameraMan.CameraShakeVars();
            cameraMan.cameraShakeVars.enabled = true;
            cameraMan.cameraShakeNode = child(root, "CameraShake", typeof(CameraShake)).GetComponent<CameraShake>();
            foreach (CameraMan.CameraTypes type in System.Enum.GetValues(typeof(CameraMan.CameraTypes)))
            {
                cameraMan.cameraRigLookupList.Add(Resources.Load<GameObject>("CameraRigs/" + type).GetComponent<CameraMan_BaseClass>());
            }

            var camera = child(root, "Main Camera");
            camera.tag = "MainCamera";
            cameraMan.cameraGameObject = camera;
            cameraMan.cameraComponent = camera.AddComponent<Camera>();
            camera.AddComponent<TurnOnDepthBuffer>();
            camera.AddComponent<Beautify>();
            var occlusion = camera.AddComponent<CameraOcclusion>();
            occlusion.cameraNode = camera.transform;
            occlusion.swapInMaterial = new Material(Shader.Find("Transparent/Diffuse"));
            occlusion.swapInMaterial.name = "SeeThrough";

            var sky = new GameObject("Sky");
            sky.AddComponent<TOD_diffuseFogShaderSetup>().sky = sky.AddComponent<TOD_Sky>();
            return cameraMan;
        }
    }
}
