/*
 * Drives the menu and level screens through the scenes the host loads. It covers the title's timed
 * fade into the start menu, the track list with medals, locks and likes, the launch popup and
 * tap-to-start panel, and the run timers and readouts. It also covers the finish screen, the reset
 * button, popups, message pages, the dismiss blocker and recently played tracks. Controls are
 * found and clicked by path under Menus, and GameObject.Find skips inactive objects, so a path
 * that doesn't resolve counts as hidden. Several tests save a medal or a PlayerPrefs key before
 * opening a screen, so the screen shows that saved state.
 */
using System.Linq;
using Game.Tests.Progression;
using MIVATOR;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Screens.Screens;
using static MIVATOR.StoryManagerCoreClasses;

namespace Game.Tests.Screens
{
    public class ScreensTests : World
    {
        /// <summary>
        /// Sets the saved Time result of the first park track, which the list and tap-to-start
        /// screens then show.
        /// </summary>
        static void SetTimeMedal(ChallengeTypeParameter medal) =>
            TrackDataManager.GetChallengeDataFromTrack(FinishTrackTests.Park1, ChallengeTypes.Time).achievement.challengeResult = medal;

        [Fact]
        public void TheTitleFadesIntoTheStartMenuAfterThreeSecondsOrAtOnceOnATap()
        {
            LoadMenu();
            // At 2.9 s the title still shows; by 3.1 s it is gone and the start menu is mid-fade,
            // fully opaque 0.3 s later.
            EngineHost.Run(2.9f);
            Assert.True(Shown("Title"));
            EngineHost.Run(0.2f);
            Assert.False(Shown("Title"));
            Assert.InRange(Get<CanvasGroup>("StartMenu").alpha, 0.1f, 0.9f);
            EngineHost.Run(0.3f);
            Assert.Equal(1f, Get<CanvasGroup>("StartMenu").alpha);

            // Going back to the title and tapping swaps to the start menu at once, with no timed
            // fade.
            MenuSystem.Instance.GoToMenuByPanelName("Title");
            EngineHost.Run(1f);
            Click("Title/TapToRide");
            Assert.True(Shown("StartMenu"));
            Assert.False(Shown("Title"));
        }

        [Fact]
        public void TheTrackListShowsMedalsLocksAndLikesAndAClickLoadsTheTrackCappedToTheHighestUnlockedChallenge()
        {
            StartMenu();
            SetTimeMedal(ChallengeTypeParameter.Silver);
            // A saved Like key for the first track's Trick challenge shows as its trick like, and
            // the time like stays off.
            PlayerPrefs.SetInt("Like_TrialsPark_001_Trick", 1);
            Click("StartMenu/TrialsPark");
            EngineHost.Step();
            Assert.Equal("Trials Park", Get<Text>("StartMenu/TrackPage/Title").text);
            var tracks = Object.FindObjectsOfType<UIButtonLoadTrack>();
            Assert.Equal(new[] { "TrialsPark_001", "TrialsPark_002" }, tracks.Select(t => t.name));
            // The first track shows the saved Silver medal; the second has none and its trick
            // challenge locked.
            Assert.Equal(new[] { "Silver", "None" }, tracks.Select(t => t.image_medal.sprite.name));
            Assert.Equal(new[] { false, true }, tracks.Select(t => t.TrickLock.activeSelf));
            // Reverse stays locked on the first track even with a Silver time medal.
            Assert.True(tracks[0].ReverseLock.activeSelf);
            Assert.True(tracks[0].TrickLike.activeSelf);
            Assert.False(tracks[0].TimeLike.activeSelf);

            // Clicking Xtreme loads the track but activates Trick, the highest unlocked challenge,
            // so the choice is capped.
            Click("StartMenu/TrackPage/Tracks/TrialsPark_001/Xtreme");
            Assert.Equal("TrialsPark_001", SceneManager.GetActiveScene().name);
            Assert.Equal(ChallengeTypes.Trick, StoryManager.Instance.getActiveChallenge().challengeType);
            Assert.Equal(1, PlayerPrefs.GetInt("TrialsPark_Regular", 0));
            // The tap-to-start panel appears one frame after the scene loads.
            EngineHost.Step();
            Assert.True(Shown("TapToStart"));
        }

        [Fact]
        public void TheStoryLaunchPopupNamesTrackAndChallengeAndPlaysThemThroughTheLoadingPanel()
        {
            StartMenu();
            // The popup is built inactive so its fields are filled before it activates.
            var go = new GameObject("LaunchPopup");
            go.SetActive(false);
            var popup = go.AddComponent<StoryManagerLaunchLevelPopup>();
            popup.contents = Child(go, "Contents");
            popup.trackInfoText = popup.contents.AddComponent<Text>();
            popup.animator = go.AddComponent<Animator>();
            go.SetActive(true);
            popup.SetData(new StoryItem { track = FinishTrackTests.Park1, challenge = new ChallengeParameters { challengeType = ChallengeTypes.Reverse } });
            // The text joins the map name, the track number after '#' and the challenge after '-'.
            Assert.Equal("TrialsPark #1-Reverse", popup.trackInfoText.text);

            // The popup's button loads its track with its own challenge.
            popup.OnButtonClick();
            Assert.Equal("TrialsPark_001", SceneManager.GetActiveScene().name);
            Assert.Equal(ChallengeTypes.Reverse, StoryManager.Instance.getActiveChallenge().challengeType);
        }

        [Fact]
        public void TapToStartShowsTheNextMedalCapsALockedChoiceAndATapStartsTheRun()
        {
            StartMenu();
            SetTimeMedal(ChallengeTypeParameter.Silver);
            Play(ChallengeTypes.Time);
            Assert.Equal("Trials Park-#1", Text("TapToStart/Location"));
            // With Silver saved, the encouragement names the next medal, Gold.
            Assert.Equal("Next medal Gold", Text("TapToStart/Encouragement") + " " + Text("TapToStart/EncouragementValue"));
            // Trick is open and Reverse locked, matching the list's locks.
            Assert.False(Shown("TapToStart/Options/Trick/Lock"));
            Assert.True(Shown("TapToStart/Options/Reverse/Lock"));

            // Choosing the locked Xtreme is capped to Trick, and the encouragement switches to the
            // Trick challenge.
            Click("TapToStart/Options/Xtreme");
            Assert.Equal(ChallengeTypes.Trick, StoryManager.Instance.getActiveChallenge().challengeType);
            Assert.Equal("Trick Challenge", Text("TapToStart/Encouragement"));
            EngineHost.Run(0.6f);
            // After 0.6 s the red circle's fill reaches 1.
            Assert.Equal(1f, Get<Image>("TapToStart/Options/RedCircle").fillAmount);

            // A 0.1 s press counts as a tap. It swaps to the Gameplay panel, starts gameplay and
            // shows the control canvas fully.
            Press("TapToStart/TapArea", 0.1f);
            Assert.True(Shown("Gameplay"));
            Assert.False(Shown("TapToStart"));
            Assert.Equal(StoryManager.GameplayStates.Gameplay, StoryManager.Instance.GetGameplayState());
            Assert.Equal(1f, InputComponent.Instance.displayCanvas.alpha);
        }

        [Fact]
        public void ExitOnTapToStartLeavesTheLevelForTheStartMenu()
        {
            StartMenu();
            var story = StoryManager.Instance;
            Play(ChallengeTypes.Time);
            // Exit returns to the menu scene. The rider is gone, but the same StoryManager
            // instance survives the scene change.
            Click("TapToStart/Exit");
            EngineHost.Step();
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.True(Shown("StartMenu"));
            Assert.Null(CharacterLookup.Instance);
            Assert.Same(story, StoryManager.Instance);
        }

        [Fact]
        public void InATimeRunTheTimerCountsUpAndTurnsAmberNearAndRedPastTheBronzeTime()
        {
            var story = FinishTrackTests.LoadLevel();
            GamePrefabs.BuildLevelMenus().GoToMenuByPanelName("Gameplay");
            EngineHost.Step();
            // In a Time run only the timer readout shows.
            Assert.Equal(new[] { true, false, false }, new[] { "Timer", "Tricks", "Xtreme" }.Select(r => Shown("Gameplay/Readouts/" + r)));
            // The run starts with the play event followed by gameplay start.
            story.onClickToPlayEvent();
            story.gameplayStart();
            var timer = Get<TextMeshProUGUI>("Gameplay/Readouts/Timer/Text");
            EngineHost.Run(50f, 0.1f);
            // After 50 s in 0.1 s frames the text reads 00:49 after a leading space, the slot that
            // shows '-' once the time goes below zero.
            Assert.StartsWith(" 00:49:", timer.text);
            Assert.Equal(Color.white, timer.color);
            EngineHost.Run(3f, 0.1f);
            // The timer is amber (1, 0.6, 0) by 53 s and red by 57 s.
            Assert.Equal(new Color(1f, 0.6f, 0f), timer.color);
            EngineHost.Run(4f, 0.1f);
            Assert.Equal(Color.red, timer.color);
        }

        [Fact]
        public void InAnXtremeRunTheTimerCountsDownFrom120AndTheXtremeReadoutsShowAndTurnRedOnACrash()
        {
            var story = FinishTrackTests.LoadLevel();
            // The Xtreme challenge is set directly, after the level has loaded.
            story.setActiveChallenge(new ChallengeParameters { challengeType = ChallengeTypes.Xtreme });
            var menus = GamePrefabs.BuildLevelMenus();
            var hud = Child(menus.gameObject, "Hud");
            // The hud is kept inactive while its three readouts are built, so each is set up
            // before it activates.
            hud.SetActive(false);
            var modes = new[] { ChallengeTypes.Time, ChallengeTypes.Trick, ChallengeTypes.Xtreme }.Select(type =>
            {
                var readout = Child(hud, type + "Readout").AddComponent<UIGameplayReadout>();
                readout.readoutType = type;
                readout.textObject = Child(readout.gameObject, "Text").AddComponent<TextMeshProUGUI>();
                readout.iconImage = Child(readout.gameObject, "Icon").AddComponent<Image>();
                readout.warningColorB = Color.red;
                return readout;
            }).ToList();
            hud.SetActive(true);
            menus.GoToMenuByPanelName("Gameplay");
            story.onClickToPlayEvent();
            story.gameplayStart();
            EngineHost.Run(0.5f);
            // Only the Xtreme readout stays active, and the Gameplay panel shows the timer and
            // Xtreme readouts but not tricks.
            Assert.Equal(new[] { false, false, true }, modes.Select(m => m.gameObject.activeSelf));
            Assert.Equal(new[] { true, false, true }, new[] { "Timer", "Tricks", "Xtreme" }.Select(r => Shown("Gameplay/Readouts/" + r)));

            EngineHost.Run(30f, 0.1f);
            // After 30 s the countdown from 120 shows 01:29.
            Assert.StartsWith(" 01:29:", Text("Gameplay/Readouts/Timer/Text"));
            // A crash turns the Xtreme icon red, both in the panel and in the built readout
            // through its warningColorB.
            PlayerObserver.Instance.onCrash();
            Assert.Equal(Color.red, Get<Image>("Gameplay/Readouts/Xtreme/Icon").color);
            Assert.Equal(Color.red, modes[2].iconImage.color);
            EngineHost.Run(100f, 0.5f);
            // After 100 more seconds the countdown has passed zero and shows a minus sign.
            Assert.StartsWith("-00:", Text("Gameplay/Readouts/Timer/Text"));
        }

        [Fact]
        public void TheFinishScreenShowsTheRunsMedalStampsAndStats()
        {
            var story = FinishTrackTests.LoadLevel();
            GamePrefabs.BuildLevelMenus();
            // A 25 s finish earns Gold, a personal best and the brakeless stamp.
            FinishTrackTests.Ride(story, 25f);
            Assert.True(Shown("FinishLevel"));
            Assert.Equal("Gold", Get<Image>("FinishLevel/Highlights/ChallengeIcon").sprite.name);
            Assert.True(Shown("FinishLevel/Highlights/PersonalBest"));
            Assert.True(Shown("FinishLevel/Highlights/Brakeless"));
            var stats = Object.FindObjectOfType<UIFinishLevelStatsSummary>();
            // The stats object holds every value, though a Time run shows only the time panel.
            Assert.Equal(new[] { "Time", "00:25:00", "0", "0", "593750", "Gold" },
                new[] { stats.challengeTypeTextObject, stats.timeTextObject, stats.crashTextObject, stats.trickTextObject, stats.rankTextObject, stats.resultTextObject }.Select(t => t.text));
            // A Time run shows its time alone.
            Assert.Equal(new[] { true, false, false, false, false },
                new[] { "Time", "Crashes", "Tricks", "Rank", "Result" }.Select(p => Shown("FinishLevel/Stats/" + p)));

            // A slower 40 s finish gives Bronze and no personal best, since 25 s still stands.
            FinishTrackTests.Ride(story, 40f);
            Assert.Equal("Bronze", Get<Image>("FinishLevel/Highlights/ChallengeIcon").sprite.name);
            Assert.False(Shown("FinishLevel/Highlights/PersonalBest"));
            Assert.Equal("00:40:00", Text("FinishLevel/Stats/Time/Text"));
        }

        [Fact]
        public void ATapOnTheResetButtonCrashesAndRespawnsTheRiderAndALongHoldLoadsTheTrackAgain()
        {
            StartMenu();
            Play(ChallengeTypes.Time);
            // Tap to start, then pedal for two seconds so the rider is moving before the reset.
            Press("TapToStart/TapArea", 0.1f);
            var go = InputComponent.Instance.GoButton.GetComponent<ETCButton>();
            go.Press();
            EngineHost.Run(2f, 0.02f);
            go.Release();
            var observer = PlayerObserver.Instance;
            // A 0.1 s tap on reset crashes the rider and counts 1X; 0.3 s later the rider is back.
            Press("Gameplay/ResetButton", 0.1f);
            Assert.True(CharacterLookup.Instance.GetCrashState());
            Assert.Equal("1X", Text("Gameplay/ResetButton/Count"));
            EngineHost.Run(0.3f);
            Assert.False(CharacterLookup.Instance.GetCrashState());

            // Holding for 1.1 s reloads the track. The old observer is destroyed, which Unity's ==
            // reports as null, and a new one exists with the run back before gameplay.
            Press("Gameplay/ResetButton", 1.1f);
            Assert.True(observer == null);
            Assert.NotNull(PlayerObserver.Instance);
            Assert.True(Shown("TapToStart"));
            Assert.Equal(StoryManager.GameplayStates.PreGameplay, StoryManager.Instance.GetGameplayState());
            Assert.False(CharacterLookup.Instance.GetCrashState());
        }

        [Fact]
        public void AQuickLaunchButtonShowsItsPopupPanelAloneUntilClosed()
        {
            StartMenu();
            var popup = MainPopup.Instance;
            // Adds an Options panel to the popup's list and a quick-launch button for that panel
            // type.
            var options = Child(popup.contents, "Options").AddComponent<MainPopupPanelBase>();
            options.panelType = MainPopup.PanelTypes.Options;
            popup.panels.Add(options);
            var quick = new GameObject("OptionsButton", typeof(Button)).AddComponent<UIMainPopupQuickLaunch>();
            quick.popupType = MainPopup.PanelTypes.Options;
            // A frame passes before the click, so the new components' start-up runs first.
            EngineHost.Step();
            // The click shows the contents with only the options panel active; the first listed
            // panel is hidden.
            quick.GetComponent<Button>().onClick.Invoke();
            Assert.True(popup.contents.activeSelf);
            Assert.True(options.gameObject.activeSelf);
            Assert.False(popup.panels[0].gameObject.activeSelf);
            MainPopup.Close();
            Assert.False(popup.contents.activeSelf);
        }

        [Fact]
        public void AMessageShowsItsPagesInTurnAndClosesOnTheLastOk()
        {
            var info = InfoBox();
            // The test button shows a three-page message, each OK moves to the next page, and
            // Cancel stays hidden throughout.
            new GameObject("Test", typeof(Button), typeof(test_popupButtonTest)).GetComponent<Button>().onClick.Invoke();
            foreach (var page in new[] { "Page 1!", "Page 2!", "Page 3!" })
            {
                Assert.True(info.contents.activeSelf);
                Assert.Equal(page, info.messageText.text);
                Assert.False(info.cancelButton.gameObject.activeSelf);
                info.okayButton.onClick.Invoke();
            }
            // OK on the last page closes the contents.
            Assert.False(info.contents.activeSelf);
        }

        [Fact]
        public void TheDismissBlockerCallsItsListenersOnceAndHides()
        {
            // The blocker is built inactive so its button is set before it activates; on
            // activation it hides that button.
            var go = new GameObject("Blocker");
            go.SetActive(false);
            var blocker = go.AddComponent<UIDismissBlocker>();
            blocker.dismissButton = Child(go, "Button").AddComponent<Button>();
            go.SetActive(true);
            Assert.False(blocker.dismissButton.gameObject.activeSelf);
            var calls = 0;
            blocker.onClickDismiss += () => calls++;
            // Two shows and clicks give one listener call, so listeners fire only on the first
            // dismiss, while each click still hides the button.
            for (var i = 0; i < 2; i++)
            {
                blocker.dismissButton.gameObject.SetActive(true);
                blocker.dismissButton.onClick.Invoke();
                Assert.False(blocker.dismissButton.gameObject.activeSelf);
            }
            Assert.Equal(1, calls);
        }

        [Fact]
        public void TheRecentlyPlayedTrackIsKeptPerMapWithTheMapsFirstTrackAsFallback()
        {
            StartMenu();
            var prefs = new UICoreClasses.UIPrefs();
            // With nothing played yet, the fallback is the map's first track.
            Assert.Equal("TrialsPark_001", prefs.GetRecentlyPlayedLevelData().scene);
            prefs.SetRecentlyPlayedScene(StoryManager.GetLevelDataFromSceneName("TrialsPark_002"));
            Assert.Equal("TrialsPark_002", prefs.GetRecentlyPlayedLevelData().scene);
            // Each map keeps its own entry, and Poland falls back to its first track.
            Assert.Equal("Poland_Boss_001", prefs.GetRecentlyPlayedLevelDataForMap(LocationMap.Poland).scene);
            prefs.recentlyPlayedTrackInfo[LocationMap.TrialsPark].timeStamp -= 60;    // played a minute ago
            // With TrialsPark's stamp a minute older, the newly set Poland track is the most
            // recent overall.
            prefs.SetRecentlyPlayedScene(StoryManager.GetLevelDataFromSceneName("Poland_Boss_001"));
            Assert.Equal("Poland_Boss_001", prefs.GetRecentlyPlayedLevelData().scene);
        }
    }
}
