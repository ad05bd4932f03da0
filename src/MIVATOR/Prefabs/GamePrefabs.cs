using System;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    /// <summary>
    /// The project's prefabs, which Unity loads from the Resources folder: each is built here, in its plainest
    /// working form, and registered with the engine under its path. The start and the tests call Register once.
    /// </summary>
    public static partial class GamePrefabs
    {
        public static void Register()
        {
            component<PauseReplayManager>("Components/PauseReplayManager");
            component<StoryManager>("Components/StoryManager", story);
            EngineHost.RegisterResource("Components/AudioManager", audioManager);
            component<GameplayPhysics>("Components/PhysicsComponent");
            component<CrashHandler>("Components/CrashHandler");
            component<GameplayAnimation>("Components/AnimationComponent", animation => animation.joystickProxy = new GameplayAnimation.JoystickProxy());
            component<PlayerObserver>("Components/PlayerObserver");
            EngineHost.RegisterResource("Components/InputComponent", inputComponent);
            registerRider();
            registerCamera();
        }

        static partial void registerRider();
        static partial void registerCamera();

        static void component<T>(string path, Action<T> setup = null) where T : Component
        {
            EngineHost.RegisterResource(path, () =>
            {
                var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                var component = root.AddComponent<T>();
                if (setup != null)
                {
                    setup(component);
                }
                return root;
            });
        }

        static GameObject child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// The touch canvas holding the joystick, the go and stop buttons and the swipe bounds (the right half of the
        /// screen), the display canvas with the joystick ring over its pad and thumb, and the EasyTouch object.
        /// </summary>
        static GameObject inputComponent()
        {
            var root = new GameObject("InputComponent");
            var input = root.AddComponent<InputComponent>();
            input.MainCanvas = child(root, "MainCanvas", typeof(CanvasGroup), typeof(GraphicRaycaster));
            input.displayCanvas = child(root, "DisplayCanvas", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            input.Joystick = child(input.MainCanvas, "Joystick", typeof(ETCJoystick));
            input.GoButton = child(input.MainCanvas, "GoButton", typeof(ETCButton));
            input.StopButton = child(input.MainCanvas, "StopButton", typeof(ETCButton));
            input.ETCSwipeArea = child(root, "EasyTouch", typeof(HedgehogTeam.EasyTouch.EasyTouch));
            input.SwipeAreaBounds = child(input.MainCanvas, "SwipeAreaBounds", typeof(RectTransform));
            input.SwipeAreaBounds.transform.position = new Vector3(Screen.width * 0.75f, Screen.height * 0.5f, 0);
            input.SwipeAreaBounds.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.5f, Screen.height);
            var pad = child(input.displayCanvas.gameObject, "Pad", typeof(Image));
            pad.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
            var ring = child(input.displayCanvas.gameObject, "Ring", typeof(Image)).AddComponent<InputCircleScale>();
            ring.thumbRT = child(pad, "Thumb", typeof(RectTransform)).GetComponent<RectTransform>();
            ring.OverlayImage = pad.GetComponent<Image>();
            ring.goColor = Color.green;
            ring.stopColor = Color.red;
            ring.inactiveColor = new Color(1f, 1f, 1f, 0.5f);
            ring.recoilAnim = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.5f));
            ring.fadeAnim = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
            return root;
        }
    }
}
