using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The level scene's menus (BuildLevelMenus), built after the camera, and the GameplayMenuManager over their
        /// Gameplay panel, with the pause camera (a sky-blue background), its handler and the CaptureManager.
        /// </summary>
        public static GameplayMenuManager BuildGameplayMenus()
        {
            var menus = BuildLevelMenus();
            var root = new GameObject("GameplayMenuManager");
            root.SetActive(false);
            var manager = root.AddComponent<GameplayMenuManager>();
            manager.gameplayCanvas = menus.panels.Find(p => p.name == "Gameplay").GetComponent<CanvasGroup>();
            manager.pauseMenuCamera = child(root, "PauseCamera", typeof(Camera)).GetComponent<Camera>();
            manager.pauseMenuCamera.backgroundColor = new Color(0.4f, 0.6f, 0.8f);
            manager.pauseMenuCamera.enabled = false;
            manager.pauseMenuCamera.gameObject.SetActive(false);
            manager.pauseCameraHandler = child(root, "PauseCameraHandler", typeof(CaptureManager)).AddComponent<PauseCameraHandler>();
            manager.pauseCameraHandler.pauseCamera = manager.pauseMenuCamera;
            root.SetActive(true);
            return manager;
        }

        /// <summary>
        /// The Pause panel: the resume button, the replay time scrub bar at the bottom and the field-of-view bar at
        /// the top of the screen, the slow-motion toggle, the GIF button, the share button with its progress bar and
        /// the screenshot and video buttons.
        /// </summary>
        static GameObject pausePanel(GameObject menus)
        {
            var pause = panel(menus, "Pause");
            button(pause, "ResumeButton").AddComponent<UIPauseButton>();
            var scrub = bar(pause, "ReplayScrub", 100f);
            scrub.AddComponent<PauseReplayScrubArea>().markerControl = marker(scrub);
            var fov = bar(pause, "FOVScrub", Screen.height - 100f);
            fov.AddComponent<PauseReplayFOVScrubArea>().markerControl = marker(fov);
            var slowMotion = button(pause, "SlowMotion").AddComponent<PauseCameraSlowMoToggle>();
            slowMotion.enabledColor = Color.green;
            slowMotion.disabledColor = Color.white;
            var takeGif = button(pause, "TakeGif");
            takeGif.AddComponent<PauseCameraTakeGIf>().button = takeGif.GetComponent<Button>();
            var share = button(pause, "ShareGif").AddComponent<UIShareGifNativeButton>();
            share.button = share.GetComponent<Button>();
            share.progressBar = child(share.gameObject, "ProgressBar", typeof(RectTransform)).AddComponent<UIProgressBar>();
            share.progressBar.progressImage = child(share.progressBar.gameObject, "Fill", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            share.progressBar.progressRect = share.progressBar.progressImage.GetComponent<RectTransform>();
            var capture = child(pause, "Capture").AddComponent<UICaptureButtons>();
            capture.captureImage = button(capture.gameObject, "Screenshot").GetComponent<Button>();
            capture.captureVideo = button(capture.gameObject, "Video").GetComponent<Button>();
            return pause;
        }

        static GameObject button(GameObject parent, string name)
        {
            return child(parent, name, typeof(RectTransform), typeof(Image), typeof(Button));
        }

        /// <summary>
        /// A scrub bar 80% of the screen wide and 100 px high, centred at height y.
        /// </summary>
        static GameObject bar(GameObject parent, string name, float y)
        {
            var go = child(parent, name, typeof(RectTransform));
            go.transform.position = new Vector3(Screen.width * 0.5f, y, 0f);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.8f, 100f);
            return go;
        }

        static RectTransform marker(GameObject bar)
        {
            return child(bar, "Marker", typeof(RectTransform)).GetComponent<RectTransform>();
        }
    }
}
