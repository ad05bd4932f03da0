using System;
using System.IO;
using System.Linq;
using System.Threading;
using HedgehogTeam.EasyTouch;
using MIVATOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using static MIVATOR.StoryManagerCoreClasses;

namespace Example
{
    /// <summary>
    /// The start: does what Unity would do for one play-through of the level, and prints what the game reports.
    /// </summary>
    public static class Program
    {
        static CameraMan_BaseClass rig;

        public static void Main()
        {
            var data = Path.Combine(Path.GetTempPath(), "bmx-example");
            if (Directory.Exists(data)) Directory.Delete(data, true);
            EngineHost.PersistentDataPath = data;
            GamePrefabs.Register();
            EngineHost.RegisterScene(Level.Scene, Level.Build);

            Console.WriteLine("== Run 1: " + Level.Scene + ", Time challenge");
            SceneManager.LoadScene(Level.Scene);
            Frames(0.02f);
            StoryManager.Instance.setActiveChallenge(new ChallengeParameters { challengeType = ChallengeTypes.Time, challengeTypeParameter = ChallengeTypeParameter.Complete });
            StoryManagerUtilities.enableGameplayControls(true);
            StoryManager.Instance.onClickToPlayEvent();
            var c = CharacterLookup.Instance;
            var go = InputComponent.Instance.GoButton.GetComponent<ETCButton>();
            var stick = InputComponent.Instance.Joystick.GetComponent<ETCJoystick>();

            go.Press();
            RideUntil(() => c.GetCrashState(), 20f);
            Console.WriteLine($"crash at z {c.PathCenter.transform.position.z:F1}, crashes {PlayerObserver.Instance.getCrashCount()}");
            Frames(1f);
            go.Release();
            CrashHandler.Instance.ResetCrash();
            Frames(0.1f);
            Console.WriteLine($"reset: respawned at z {c.PathCenter.transform.position.z:F1}");

            go.Press();
            RideUntil(() => c.PathCenter.transform.position.z > Level.HazardZ - 4f, 10f);
            stick.Move(new Vector2(0f, -1f));
            Frames(0.2f);
            stick.Release();
            Frames(0.1f);
            Swipe();
            Frames(0.2f);
            Swipe();
            RideUntil(() => c.GetIsWheelOnGround(c.RearWheel).GetState(), 3f);
            Console.WriteLine($"jumped the hazard with a spin: heading {c.PathCenter.transform.eulerAngles.y:F0}, trick points {PlayerObserver.Instance.getTrickPoints()}");
            Pause(c);
            RideUntil(() => StoryManager.Instance.GetGameplayState() == StoryManager.GameplayStates.Finish, 30f);
            go.Release();
            Frames(2f);

            var level = StoryManager.Instance.getLevelDataFromActivesScene();
            var record = TrackDataManager.GetChallengeDataFromTrack(level.track, ChallengeTypes.Time);
            var observer = PlayerObserver.Instance;
            Console.WriteLine($"finish: time {observer.getRaceTime():F2} s, trick points {observer.getTrickPoints()}, crashes {observer.getCrashCount()}");
            Console.WriteLine($"result: medal {record.achievement.challengeResult}, rank {record.achievement.rank:F0}, personal best {record.achievement.isPersonalBest}, reward {record.recentPayout.credit} credits {record.recentPayout.xp} xp");
            Console.WriteLine($"wallet: {UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.credit} credits, {UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.xp} xp");

            Console.WriteLine("== Run 2: the saved record loaded back");
            EngineHost.Reset();
            SceneManager.LoadScene(Level.Scene);
            Frames(0.02f);
            record = TrackDataManager.GetChallengeDataFromTrack(StoryManager.Instance.getLevelDataFromActivesScene().track, ChallengeTypes.Time);
            Console.WriteLine($"best: medal {record.achievement.challengeResult}, time {record.achievement.finishTime:F2} s, rank {record.achievement.rank:F0}, runs {record.achievementRecent.Count}");
            Console.WriteLine($"wallet: {UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards.credit} credits");
        }

        /// <summary>
        /// Pauses, drags the replay back on the time bar (the bike takes its recorded pose), takes a GIF of the five
        /// seconds around that time, and resumes.
        /// </summary>
        static void Pause(CharacterLookup c)
        {
            var observer = PlayerObserver.Instance;
            var live = c.PathCenter.transform.position;
            Click("Menus/Gameplay/PauseButton");
            Frames(0.1f);
            Console.WriteLine($"pause at race time {observer.getAltTime():F2} s: time scale {Time.timeScale}, bike at z {live.z:F1}");
            Drag(new Vector2(1500f, 100f), new Vector2(700f, 100f));
            Frames(1f);
            Console.WriteLine($"scrubbed back to {observer.getAltTime():F2} s: the recorded bike at z {c.PathCenter.transform.position.z:F1}, height {c.PathCenter.transform.position.y:F2}");
            Click("Menus/Pause/TakeGif");
            for (var i = 0; i < 1000 && CaptureManager.Instance.gifPath == null; i++)
            {
                Frames(0.02f);
                Thread.Sleep(1);
            }
            var gif = CaptureManager.Instance.gifPath;
            Console.WriteLine($"GIF of the window: {gif}, {new FileInfo(gif).Length} bytes");
            Click("Menus/Pause/ResumeButton");
            Frames(0.3f);
            Console.WriteLine($"resumed: time scale {Time.timeScale}, bike back at z {c.PathCenter.transform.position.z:F1}");
        }

        static void Click(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

        /// <summary>A one-finger drag over half a second.</summary>
        static void Drag(Vector2 from, Vector2 to)
        {
            Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
            Frames(0.02f);
            for (var k = 0.04f; k < 1.01f; k += 0.04f)
            {
                Input.SetTouches(new Touch { position = from + (to - from) * k, phase = TouchPhase.Moved });
                Frames(0.02f);
            }
            Input.SetTouches();
        }

        /// <summary>A fast swipe to the right across the swipe area (the right half of the screen).</summary>
        static void Swipe()
        {
            EasyTouch.SwipeStart(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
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
            for (var t = 0f; t < seconds && !done(); t += 0.02f)
            {
                Frames(0.02f);
            }
        }

        /// <summary>Runs frames of 0.02 s, and prints the camera whenever its newest rig changes.</summary>
        static void Frames(float seconds)
        {
            EngineHost.Run(seconds, 0.02f);
            var cam = CameraMan.Instance;
            if (cam == null || cam.CameraRigStack.Count == 0) return;
            var newest = cam.CameraRigStack.Last();
            if (newest == rig) return;
            rig = newest;
            Console.WriteLine($"camera: {rig.settings.rigType} rig, at {cam.cameraGameObject.transform.position}, field of view {cam.cameraComponent.fieldOfView:F0}");
        }
    }
}
