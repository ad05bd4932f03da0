/*
 * Drives one scripted play-through from the menus and prints what the game shows at each step. It
 * works as a test harness without an engine loop: every step is a button click, a timed press, a
 * touch or swipe, or a run of 0.02 s frames through Frames. Frames is also where the trick popup
 * and camera changes are printed, using the static fields to report only changes. Main chains the
 * helpers in order: it picks a track and challenge, rides into the hazard, resets, rides again
 * with a jump, pauses to scrub and capture a GIF, and finishes. A second run then reloads the
 * menus to read the saved record back.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using HedgehogTeam.EasyTouch;
using MIVATOR;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static MIVATOR.StoryManagerCoreClasses;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The start: does what Unity would do for one play-through of the level from the menus, and prints what the game
    /// reports.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The newest camera rig Frames has printed, so a rig is reported only when the top of the
        /// stack changes.
        /// </summary>
        static CameraMan_BaseClass rig;
        /// <summary>
        /// Whether the trick popup was visible at the end of the previous Frames call, so each
        /// showing is printed once, on the step it appears.
        /// </summary>
        static bool trickShown;

        public static void Main()
        {
            // The data folder is deleted first, so run 1 starts with no saved records or wallet
            // and run 2 reads back only what run 1 wrote.
            var data = Path.Combine(Path.GetTempPath(), "bmx-example");
            if (Directory.Exists(data)) Directory.Delete(data, true);
            EngineHost.PersistentDataPath = data;
            // Scenes are registered by name with their builders, so SceneManager.LoadScene on
            // either name builds that scene.
            GamePrefabs.Register();
            EngineHost.RegisterScene(Menu.Scene, Menu.Build);
            EngineHost.RegisterScene(Level.Scene, Level.Build);

            Console.WriteLine("== Run 1: " + Level.Scene + ", Time challenge");
            TrackList();
            Click("Menus/StartMenu/TrackPage/Tracks/" + Level.Scene + "/Time");
            Console.WriteLine($"clicked its Time button: scene {SceneManager.GetActiveScene().name} loaded");
            // Lets the freshly loaded level run its first frames before the tap-to-start panel is
            // read.
            Frames(0.1f);
            // The track's Time button loaded the level, but the panel's Trick option is clicked
            // here, so this attempt plays the challenge printed by TapToStart.
            TapToStart("Trick");
            var c = CharacterLookup.Instance;
            var go = InputComponent.Instance.GoButton.GetComponent<ETCButton>();
            go.Press();
            // The hazard at z 35 carries a crash trigger; with go held the rider reaches it, and
            // the 20 s cap (1000 steps) only stops the loop if it never crashes.
            RideUntil(() => c.GetCrashState(), 20f);
            Console.WriteLine($"crash at z {c.PathCenter.transform.position.z:F1}, crashes {PlayerObserver.Instance.getCrashCount()}");
            // Go stays held for a second after the crash; RiderPhysics does nothing while crashed,
            // so the rider stays put.
            Frames(1f);
            go.Release();
            Hud();
            Console.WriteLine($"reset button: {GameObject.Find("Menus/Gameplay/ResetButton/Count").GetComponent<TextMeshProUGUI>().text}");
            // A 0.1 s press counts as a tap, which respawns at the last checkpoint passed.
            Press("Menus/Gameplay/ResetButton", 0.1f);
            Frames(0.1f);
            Console.WriteLine($"tapped the reset button: respawned at z {c.PathCenter.transform.position.z:F1}");
            // A 1.2 s press counts as a hold, which reloads the whole level scene instead.
            Press("Menus/Gameplay/ResetButton", 1.2f);
            Console.WriteLine($"held the reset button: {SceneManager.GetActiveScene().name} loaded again");
            TapToStart("Time");


            // The hold rebuilt the level, so the rider and the controls are looked up again
            // instead of reusing the references from the first attempt.
            c = CharacterLookup.Instance;
            go = InputComponent.Instance.GoButton.GetComponent<ETCButton>();
            var stick = InputComponent.Instance.Joystick.GetComponent<ETCJoystick>();
            go.Press();
            // Rides until z passes 29 (HazardZ 35 minus 6), leaving room to set up the jump before
            // the hazard.
            RideUntil(() => c.PathCenter.transform.position.z > Level.HazardZ - 6f, 10f);
            // The stick is pushed full down for 0.2 s and let go, then two swipes follow 0.2 s
            // apart, all timed to happen before the hazard.
            stick.Move(new Vector2(0f, -1f));
            Frames(0.2f);
            stick.Release();
            Frames(0.1f);
            Swipe();
            Frames(0.2f);
            Swipe();
            // Waits at most 3 s for the rear wheel to touch ground again, which ends the jump.
            RideUntil(() => c.GetIsWheelOnGround(c.RearWheel).GetState(), 3f);
            Console.WriteLine($"jumped the hazard with a spin: heading {c.PathCenter.transform.eulerAngles.y:F0}, trick points {PlayerObserver.Instance.getTrickPoints()}");
            Hud();
            Pause(c);
            // Keeps riding with go held until the story manager reports the Finish state, capped
            // at 30 s.
            RideUntil(() => StoryManager.Instance.GetGameplayState() == StoryManager.GameplayStates.Finish, 30f);
            go.Release();
            // Two seconds of frames give the finish screen time to fill in before it is read.
            Frames(2f);

            var highlights = Object.FindObjectOfType<UIFinishLevelPlayerHighlights>();
            var stats = Object.FindObjectOfType<UIFinishLevelStatsSummary>();
            Console.WriteLine($"finish screen: icon {highlights.challengeWidget.GetComponent<Image>().sprite.name}, personal best {highlights.personalBestStamp.activeSelf}, brakeless {highlights.brakelessStamp.activeSelf}");
            Console.WriteLine($"  {stats.challengeTypeTextObject.text} {stats.timeTextObject.text}, crashes {stats.crashTextObject.text}, tricks {stats.trickTextObject.text}, rank {stats.rankTextObject.text}, {stats.resultTextObject.text}");
            // The record is found through the active scene's level data, which is still the level
            // here.
            var record = TrackDataManager.GetChallengeDataFromTrack(StoryManager.Instance.getLevelDataFromActivesScene().track, ChallengeTypes.Time);
            Console.WriteLine($"result: medal {record.achievement.challengeResult}, rank {record.achievement.rank:F0}, personal best {record.achievement.isPersonalBest}, reward {record.recentPayout.credit} credits {record.recentPayout.xp} xp");
            Console.WriteLine($"wallet: {UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.credit} credits, {UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.xp} xp");

            Console.WriteLine("== Run 2: the saved record loaded back");
            // Run 2 starts after EngineHost.Reset; the record is then found by scene name, because
            // the active scene is now the menu, not the level.
            EngineHost.Reset();
            TrackList();
            record = TrackDataManager.GetChallengeDataFromTrack(StoryManager.GetLevelDataFromSceneName(Level.Scene).track, ChallengeTypes.Time);
            Console.WriteLine($"best: medal {record.achievement.challengeResult}, time {record.achievement.finishTime:F2} s, rank {record.achievement.rank:F0}, runs {record.achievementRecent.Count}");
            Console.WriteLine($"wallet: {UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.credit} credits");
        }

        /// <summary>
        /// Loads the menu scene, taps to ride on the title, opens Trials Park on the map and prints its tracks: the
        /// medal of each challenge and which are locked.
        /// </summary>
        static void TrackList()
        {
            // Each frame run after a load or click lets the menus react before the next path is
            // looked up.
            SceneManager.LoadScene(Menu.Scene);
            Frames(0.1f);
            Click("Menus/Title/TapToRide");
            Frames(0.1f);
            Click("Menus/StartMenu/TrialsPark");
            Frames(0.1f);
            Console.WriteLine($"title, tap to ride, map: {GameObject.Find("Menus/StartMenu/TrackPage/Title").GetComponent<Text>().text}");
            foreach (var entry in Object.FindObjectsOfType<UIButtonLoadTrack>())
            {
                // Adds " (locked)" when the challenge's lock object is active; Time has no lock
                // and gets no suffix.
                string locked(GameObject lockObject) => lockObject.activeSelf ? " (locked)" : "";
                Console.WriteLine($"  {entry.trackDescriptionText.text} {entry.trackIndexText.text}: Time {entry.image_medal.sprite.name}, Trick {entry.image_style.sprite.name}{locked(entry.TrickLock)}, " +
                    $"Reverse {entry.image_reverse.sprite.name}{locked(entry.ReverseLock)}, Xtreme {entry.image_xtreme.sprite.name}{locked(entry.XtremeLock)}");
            }
        }

        /// <summary>
        /// Prints the tap-to-start panel, clicks a challenge and taps to start.
        /// </summary>
        static void TapToStart(string challenge)
        {
            var tap = Object.FindObjectOfType<TapToStartHandler>();
            // Trim drops the stray space when either encouragement text is empty.
            Console.WriteLine($"tap to start: {tap.locationTextObject.text}, \"{(tap.encouragementText.text + " " + tap.encouragementValueText.text).Trim()}\", locked: Trick {tap.StyleLock.activeSelf}, Reverse {tap.ReverseLock.activeSelf}, Xtreme {tap.XtremeLock.activeSelf}");
            Click("Menus/TapToStart/Options/" + challenge);
            // The challenge is read back from the story manager after the click, so the print
            // shows what the click selected.
            Console.WriteLine($"clicked {challenge}: playing {StoryManager.Instance.getActiveChallenge().challengeType}, then tapped to start");
            Press("Menus/TapToStart/TapArea", 0.1f);
            Frames(0.02f);
        }

        static void Hud()
        {
            // The timer text is trimmed because the timer may pad it.
            Console.WriteLine($"HUD: timer {GameObject.Find("Menus/Gameplay/Readouts/Timer/Text").GetComponent<TextMeshProUGUI>().text.Trim()}, progress {GameObject.Find("Menus/Gameplay/Progress").GetComponent<Text>().text}");
        }

        /// <summary>Presses a button that tells a tap from a hold, and lets go after the given seconds.</summary>
        static void Press(string path, float seconds)
        {
            // Goes through the handler's pointer down and up directly; the time between them
            // decides whether it counts as a tap or a hold.
            var button = GameObject.Find(path).GetComponent<UILongShortButtonHandler>();
            button.OnPointerDown(new PointerEventData(EventSystem.current));
            Frames(seconds);
            button.OnPointerUp(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// Pauses, drags the replay back on the time bar (the bike takes its recorded pose), takes a GIF of the five
        /// seconds around that time, and resumes.
        /// </summary>
        static void Pause(CharacterLookup c)
        {
            var observer = PlayerObserver.Instance;
            // The live position before pausing, printed to compare with the scrubbed pose and with
            // the position after resuming.
            var live = c.PathCenter.transform.position;
            Click("Menus/Gameplay/PauseButton");
            Frames(0.1f);
            Console.WriteLine($"pause at race time {observer.getAltTime():F2} s: time scale {Time.timeScale}, bike at z {live.z:F1}");
            // Drags 800 px to the left at height 100, from x 1500 to x 700, which moves the replay
            // back along the time bar.
            Drag(new Vector2(1500f, 100f), new Vector2(700f, 100f));
            Frames(1f);
            Console.WriteLine($"scrubbed back to {observer.getAltTime():F2} s: the recorded bike at z {c.PathCenter.transform.position.z:F1}, height {c.PathCenter.transform.position.y:F2}");
            Click("Menus/Pause/TakeGif");
            // Polls for the GIF path for at most 1000 rounds; each round runs a frame so the
            // main-thread steps of the encoding coroutine advance.
            for (var i = 0; i < 1000 && CaptureManager.Instance.gifPath == null; i++)
            {
                Frames(0.02f);
                // The short sleep gives the pool thread time to run the background encoding steps
                // between frames.
                Thread.Sleep(1);
            }
            var gif = CaptureManager.Instance.gifPath;
            Console.WriteLine($"GIF of the window: {gif}, {new FileInfo(gif).Length} bytes");
            Click("Menus/Pause/ResumeButton");
            Frames(0.3f);
            Console.WriteLine($"resumed: time scale {Time.timeScale}, bike back at z {c.PathCenter.transform.position.z:F1}");
        }

        /// <summary>Clicks the button at the path, as a tap on it would.</summary>
        public static void Click(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

        /// <summary>A one-finger drag over half a second.</summary>
        static void Drag(Vector2 from, Vector2 to)
        {
            Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
            Frames(0.02f);
            // Steps k through 0.04 to 1.0 in 25 moves of 0.02 s each; the bound is 1.01 so float
            // drift cannot skip the last step at 1.0.
            for (var k = 0.04f; k < 1.01f; k += 0.04f)
            {
                Input.SetTouches(new Touch { position = from + (to - from) * k, phase = TouchPhase.Moved });
                Frames(0.02f);
            }
            // With no touches left the finger is lifted, which ends the drag.
            Input.SetTouches();
        }

        /// <summary>A fast swipe to the right across the swipe area (the right half of the screen).</summary>
        static void Swipe()
        {
            EasyTouch.SwipeStart(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
            // Moves to 60, 70, 80 and 90 percent of the width; the next step, at 1.0000001, fails
            // the bound, so four moves of 0.02 s make the swipe fast.
            for (var x = 0.6f; x < 1f; x += 0.1f)
            {
                EasyTouch.SwipeTo(new Vector2(Screen.width * x, Screen.height * 0.5f), 0.02f);
                Frames(0.02f);
            }
            EasyTouch.SwipeEnd();
        }

        /// <summary>Runs physics steps of 0.02 s until the condition holds or the time is up.</summary>
        static void RideUntil(Func<bool> done, float seconds)
        {
            // The condition is checked before each step, so nothing runs if it already holds; on
            // timeout the loop just returns and the caller prints whatever state it reached.
            for (var t = 0f; t < seconds && !done(); t += 0.02f)
            {
                Frames(0.02f);
            }
        }

        /// <summary>Runs frames of 0.02 s, and prints the trick popup as it shows and the camera whenever its newest rig
        /// changes.</summary>
        static void Frames(float seconds)
        {
            // Runs the given time as 0.02 s steps, e.g. 0.1 s is five steps.
            EngineHost.Run(seconds, 0.02f);
            var popup = Object.FindObjectOfType<TrickPopup>();
            if (popup != null && popup.popup.activeSelf && !trickShown) Console.WriteLine($"trick popup: {popup.label.text}");
            trickShown = popup != null && popup.popup.activeSelf;
            var cam = CameraMan.Instance;
            // The camera may not exist yet, as in the menus, or may have no rig; then nothing is
            // printed.
            if (cam == null || cam.CameraRigStack.Count == 0) return;
            var newest = cam.CameraRigStack.Last();
            if (newest == rig) return;
            rig = newest;
            Console.WriteLine($"camera: {rig.settings.rigType} rig, at {cam.cameraGameObject.transform.position}, field of view {cam.cameraComponent.fieldOfView:F0}");
        }
    }
}
