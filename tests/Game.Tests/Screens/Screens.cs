using Example;
using MIVATOR;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static MIVATOR.StoryManagerCoreClasses;

namespace Game.Tests.Screens
{
    /// <summary>
    /// The host's part around the screens: the example's menu scene and level scene (TrialsPark_001), loaded as the
    /// game does, and the menus' controls clicked, pressed and read by their paths.
    /// </summary>
    public static class Screens
    {
        public static void LoadMenu()
        {
            GamePrefabs.Register();
            EngineHost.RegisterScene(Menu.Scene, Menu.Build);
            EngineHost.RegisterScene(Example.Level.Scene, Example.Level.Build);
            SceneManager.LoadScene(Menu.Scene);
            EngineHost.Step();
        }

        /// <summary>Loads the menu scene and taps to ride on the title; the start menu shows.</summary>
        public static void StartMenu()
        {
            LoadMenu();
            Click("Title/TapToRide");
            EngineHost.Step();
        }

        /// <summary>Loads the level in the challenge, as a click on its track does; the tap-to-start panel shows.</summary>
        public static void Play(ChallengeTypes challenge)
        {
            StoryManager.Instance.onClickLoadTrack(StoryManager.GetLevelDataFromSceneName(Example.Level.Scene), challenge);
            EngineHost.Step();
        }

        /// <summary>The message box: its text, OK and Cancel buttons in hidden contents.</summary>
        public static InfoManager InfoBox()
        {
            var go = new GameObject("InfoManager");
            go.SetActive(false);
            var info = go.AddComponent<InfoManager>();
            info.contents = Child(go, "Contents");
            info.contents.SetActive(false);
            info.messageText = Child(info.contents, "Text").AddComponent<TextMeshProUGUI>();
            info.okayButton = Child(info.contents, "Okay").AddComponent<Button>();
            info.cancelButton = Child(info.contents, "Cancel").AddComponent<Button>();
            go.SetActive(true);
            return info;
        }

        public static GameObject Child(GameObject parent, string name) => Example.Level.Child(parent, name);

        public static T Get<T>(string path) => GameObject.Find("Menus/" + path).GetComponent<T>();
        public static string Text(string path) => Get<TextMeshProUGUI>(path).text;
        public static bool Shown(string path) => GameObject.Find("Menus/" + path) != null;
        public static void Click(string path) => Example.Program.Click("Menus/" + path);

        /// <summary>Presses a tap-or-hold button and lets go after the given seconds (frames of 0.02 s).</summary>
        public static void Press(string path, float seconds)
        {
            var button = Get<UILongShortButtonHandler>(path);
            button.OnPointerDown(new PointerEventData(EventSystem.current));
            EngineHost.Run(seconds, 0.02f);
            button.OnPointerUp(new PointerEventData(EventSystem.current));
        }
    }
}
