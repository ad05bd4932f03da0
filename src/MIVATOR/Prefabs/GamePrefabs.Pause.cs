using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The level scene's menus, built after the camera: the MenuSystem with its panels (Gameplay with the pause
        /// button; Pause with the resume button, the replay time scrub bar at the bottom and the field-of-view bar
        /// at the top of the screen, the slow-motion toggle, the GIF button, the share button with its progress bar
        /// and the screenshot and video buttons; FinishLevel), and the GameplayMenuManager with the pause camera (a
        /// sky-blue background), its handler and the CaptureManager; and the EventSystem.
        /// </summary>
        public static GameplayMenuManager BuildGameplayMenus()
        {
            new GameObject("EventSystem", typeof(EventSystem));
            var menus = new GameObject("Menus");
            menus.SetActive(false);
            var gameplay = child(menus, "Gameplay", typeof(CanvasGroup));
            button(gameplay, "PauseButton").AddComponent<UIPauseButton>().setPauseState = true;
            var pause = child(menus, "Pause", typeof(CanvasGroup));
            pause.SetActive(false);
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
            var finish = child(menus, "FinishLevel", typeof(CanvasGroup));
            finish.SetActive(false);
            menus.AddComponent<MenuSystem>().panels = new List<GameObject> { gameplay, pause, finish };

            var root = new GameObject("GameplayMenuManager");
            root.SetActive(false);
            var manager = root.AddComponent<GameplayMenuManager>();
            manager.gameplayCanvas = gameplay.GetComponent<CanvasGroup>();
            manager.pauseMenuCamera = child(root, "PauseCamera", typeof(Camera)).GetComponent<Camera>();
            manager.pauseMenuCamera.backgroundColor = new Color(0.4f, 0.6f, 0.8f);
            manager.pauseMenuCamera.enabled = false;
            manager.pauseMenuCamera.gameObject.SetActive(false);
            manager.pauseCameraHandler = child(root, "PauseCameraHandler", typeof(CaptureManager)).AddComponent<PauseCameraHandler>();
            manager.pauseCameraHandler.pauseCamera = manager.pauseMenuCamera;
            root.SetActive(true);
            menus.SetActive(true);
            return manager;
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
