/*
 * Builds the UI hierarchies of the two scenes in code. Each builder starts from menuRoot, which
 * makes an inactive root with an EventSystem, then hangs panels under it. panel gives each one a
 * CanvasGroup and leaves it hidden. The builder wires each handler component to the children just
 * made, then ends in menuSystem, which hands the panels in order to a MenuSystem and only then
 * activates the root. The helpers text and image return the new component, and sprite returns a
 * new sprite with the given name for a field to hold.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static MIVATOR.StoryManagerCoreClasses;

namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The menu scene's menus: the MenuSystem with its full-screen panels (Title with the tap-to-ride button,
        /// shown first; StartMenu with the Trials Park map button and its track page; Loading), the main popup with its
        /// Loading panel, and the EventSystem.
        /// </summary>
        public static MenuSystem BuildMainMenus()
        {
            var menus = menuRoot();
            var title = panel(menus, "Title");
            title.AddComponent<UITitleScreenHandler>().tapToRideButton = button(title, "TapToRide").GetComponent<Button>();
            // Title is the only panel switched on here; every other panel stays hidden as panel
            // left it.
            title.SetActive(true);
            var popup = child(menus, "MainPopup").AddComponent<MainPopup>();
            // The popup is a child of the root but is not passed to menuSystem, so it stays out of
            // MenuSystem's panel list; its Contents object starts hidden.
            popup.contents = child(popup.gameObject, "Contents");
            popup.contents.SetActive(false);
            popup.panels.Add(child(popup.contents, "Loading").AddComponent<MainPopupPanelBase>());
            // The panel order here is Title, StartMenu, Loading; this Loading panel is a separate
            // object from the popup's Loading panel.
            return menuSystem(menus, title, startMenu(menus), panel(menus, "Loading"));
        }

        /// <summary>
        /// A level scene's menus: the MenuSystem with Loading, TapToStart, Gameplay (its Animator state hook, the pause
        /// and reset buttons and the readouts), Pause and FinishLevel (the highlights and stats), and the EventSystem.
        /// </summary>
        public static MenuSystem BuildLevelMenus()
        {
            var menus = menuRoot();
            var gameplay = panel(menus, "Gameplay");
            // The Animator gets the gameplay state behaviour under the name "Gameplay" through
            // EngineHost.
            EngineHost.AttachStateBehaviour(gameplay.AddComponent<Animator>(), "Gameplay", new InGameStates_Gameplay());
            button(gameplay, "PauseButton").AddComponent<UIPauseButton>().setPauseState = true;
            resetButton(gameplay);
            readouts(gameplay);
            // The level order is Loading, TapToStart, Gameplay, Pause, FinishLevel; unlike the
            // menu scene, no panel is activated here.
            return menuSystem(menus, panel(menus, "Loading"), tapToStart(menus), gameplay, pausePanel(menus), finishLevel(menus));
        }

        static GameObject menuRoot()
        {
            var menus = new GameObject("Menus");
            // The root is switched off before anything is added, so components on it and its
            // children do not run Awake or OnEnable until menuSystem switches it back on, by which
            // time every field has been set.
            menus.SetActive(false);
            // The EventSystem routes pointer and touch input to the UI; each scene builder gets
            // exactly one through this root.
            child(menus, "EventSystem", typeof(EventSystem));
            return menus;
        }

        static MenuSystem menuSystem(GameObject menus, params GameObject[] panels)
        {
            var menuSystem = menus.AddComponent<MenuSystem>();
            // The list keeps the params order, so the order of the caller's arguments is the panel
            // order.
            menuSystem.panels = new List<GameObject>(panels);
            // Activating last means nothing under the root wakes before its references and the
            // panel list are in place.
            menus.SetActive(true);
            return menuSystem;
        }

        static GameObject panel(GameObject menus, string name)
        {
            var go = child(menus, name, typeof(CanvasGroup));
            // Every panel starts hidden; a builder that wants one shown first, as BuildMainMenus
            // does with Title, activates it itself.
            go.SetActive(false);
            return go;
        }

        static TextMeshProUGUI text(GameObject parent, string name)
        {
            return child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        }

        static Image image(GameObject parent, string name)
        {
            return child(parent, name, typeof(Image)).GetComponent<Image>();
        }

        static Sprite sprite(string name)
        {
            // Each call makes a separate Sprite with the given name, so the "Bronze" of the track
            // entry and the "Bronze" of the tap-to-start panel are different objects.
            return new Sprite { name = name };
        }

        /// <summary>
        /// The start menu: the Trials Park map button, which fills the track page with the location's tracks.
        /// </summary>
        static GameObject startMenu(GameObject menus)
        {
            var start = panel(menus, "StartMenu");
            var page = child(start, "TrackPage").AddComponent<TrackPageDynamicUI>();
            // The page title uses a legacy UI Text, while the entry and button labels use
            // TextMeshPro.
            page.pageDescriptionTextComponent = child(page.gameObject, "Title", typeof(Text)).GetComponent<Text>();
            page.contentsFrame = child(page.gameObject, "Tracks", typeof(RectTransform)).GetComponent<RectTransform>();
            // The template entry is a child of the page itself, not of the Tracks frame.
            page.item = trackEntry(page.gameObject);
            var map = button(start, "TrialsPark").AddComponent<StoryManagerMapButton>();
            // The map button's Button is fetched from its own object, which button made; its label
            // and lock are new children of it.
            map.button = map.GetComponent<Button>();
            map.label = text(map.gameObject, "Label");
            map.lockObject = child(map.gameObject, "Lock");
            map.trackPage = page;
            // The handler's list holds one customization, pairing this map button with
            // LocationMap.TrialsPark and the description "Trials Park".
            start.AddComponent<TrackButtonHandler>().mapButtonCustomizations = new List<TrackButtonHandler.MapButtonCustomizations>
            {
                new TrackButtonHandler.MapButtonCustomizations
                {
                    mapButton = map,
                    customizations = new StoryManagerMapButton.LocationButtonData { locationMap = LocationMap.TrialsPark, description = "Trials Park" }
                }
            };
            return start;
        }

        /// <summary>
        /// The track page's entry, hidden (the page clones it): the track's name and number, and per challenge a
        /// button with its medal, its lock (Trick, Reverse, Xtreme) and its like mark (hidden).
        /// </summary>
        static GameObject trackEntry(GameObject page)
        {
            // The entry is built with a RectTransform and TrackItemDynamicUI and switched off at
            // once, so its clones start inactive unless they are activated.
            var entry = child(page, "TrackEntry", typeof(RectTransform), typeof(TrackItemDynamicUI));
            entry.SetActive(false);
            var load = entry.AddComponent<UIButtonLoadTrack>();
            load.trackDescriptionText = text(entry, "Description");
            load.trackIndexText = text(entry, "Index");
            // Color32 channels run from 0 to 255, so (255, 160, 0) is full red, about 63% green
            // and no blue, which gives an orange highlight.
            load.highlightTrackColor = new Color32(255, 160, 0, 255);
            load.TimeChallengeButton = button(entry, "Time").GetComponent<Button>();
            load.TricksChallengeButton = button(entry, "Trick").GetComponent<Button>();
            load.ReverseChallengeButton = button(entry, "Reverse").GetComponent<Button>();
            load.XtremeChallengeButton = button(entry, "Xtreme").GetComponent<Button>();
            // Every challenge button gets a Medal image child; the field for the Trick button's
            // medal is image_style.
            load.image_medal = image(load.TimeChallengeButton.gameObject, "Medal");
            load.image_style = image(load.TricksChallengeButton.gameObject, "Medal");
            load.image_reverse = image(load.ReverseChallengeButton.gameObject, "Medal");
            load.image_xtreme = image(load.XtremeChallengeButton.gameObject, "Medal");
            // Only Trick, Reverse and Xtreme get a Lock child; the Time button has none.
            load.TrickLock = child(load.TricksChallengeButton.gameObject, "Lock");
            load.ReverseLock = child(load.ReverseChallengeButton.gameObject, "Lock");
            load.XtremeLock = child(load.XtremeChallengeButton.gameObject, "Lock");
            load.TimeLike = child(load.TimeChallengeButton.gameObject, "Like");
            load.TrickLike = child(load.TricksChallengeButton.gameObject, "Like");
            load.ReverseLike = child(load.ReverseChallengeButton.gameObject, "Like");
            load.ExtremeLike = child(load.XtremeChallengeButton.gameObject, "Like");
            // The four Like marks are hidden after they are created; the Xtreme one is stored in
            // ExtremeLike.
            foreach (var like in new[] { load.TimeLike, load.TrickLike, load.ReverseLike, load.ExtremeLike })
            {
                like.SetActive(false);
            }
            // Seven medal sprites, from None through Platinum, each new and named as shown.
            load.medalNone = sprite("None");
            load.medalComplete = sprite("Complete");
            load.medalInComplete = sprite("Incomplete");
            load.medalBronze = sprite("Bronze");
            load.medalSilver = sprite("Silver");
            load.medalGold = sprite("Gold");
            load.medalPlatinum = sprite("Platinum");
            return entry;
        }

        /// <summary>
        /// The tap-to-start panel (its Animator state hook): the location and track number, the encouragement, the
        /// challenge options (a button with its medal per challenge, the locks, the red ring), the exit button and the
        /// tap-to-start area.
        /// </summary>
        static GameObject tapToStart(GameObject menus)
        {
            var go = panel(menus, "TapToStart");
            // The panel's Animator gets the tap-to-start state behaviour, named "TapToStart", as
            // the Gameplay panel gets its own.
            EngineHost.AttachStateBehaviour(go.AddComponent<Animator>(), "TapToStart", new InGameStates_TapToStart());
            var tap = go.AddComponent<TapToStartHandler>();
            // The tap area needs a RectTransform for its layout rect and the Image as a Graphic
            // that UI raycasts can hit. The UILongShortButtonHandler on the same object is what
            // the handler holds.
            tap.tapSoStartButtonHandler = child(go, "TapArea", typeof(RectTransform), typeof(Image), typeof(UILongShortButtonHandler)).GetComponent<UILongShortButtonHandler>();
            tap.exitButton = button(go, "Exit").GetComponent<Button>();
            tap.locationTextObject = text(go, "Location");
            tap.trackTextObject = text(go, "Track");
            tap.encouragementText = text(go, "Encouragement");
            tap.encouragementValueText = text(go, "EncouragementValue");
            // The four challenge buttons are children of Options, unlike in the track entry, where
            // they hang off the entry itself.
            tap.OptionsGroup = child(go, "Options");
            tap.TimeChallengeButton = button(tap.OptionsGroup, "Time").GetComponent<Button>();
            tap.TricksChallengeButton = button(tap.OptionsGroup, "Trick").GetComponent<Button>();
            tap.ReverseChallengeButton = button(tap.OptionsGroup, "Reverse").GetComponent<Button>();
            tap.XtremeChallengeButton = button(tap.OptionsGroup, "Xtreme").GetComponent<Button>();
            // The Trick lock is held as StyleLock here but as TrickLock in the track entry; again
            // the Time button has no lock.
            tap.StyleLock = child(tap.TricksChallengeButton.gameObject, "Lock");
            tap.ReverseLock = child(tap.ReverseChallengeButton.gameObject, "Lock");
            tap.XtremeLock = child(tap.XtremeChallengeButton.gameObject, "Lock");
            tap.image_medal = image(tap.TimeChallengeButton.gameObject, "Medal");
            tap.image_style = image(tap.TricksChallengeButton.gameObject, "Medal");
            tap.image_reverse = image(tap.ReverseChallengeButton.gameObject, "Medal");
            tap.image_xtreme = image(tap.XtremeChallengeButton.gameObject, "Medal");
            // The red ring is an Image directly under Options, a sibling of the challenge buttons.
            tap.redCircleImage = image(tap.OptionsGroup, "RedCircle");
            tap.medalNone = sprite("None");
            tap.medalComplete = sprite("Complete");
            tap.medalInComplete = sprite("Incomplete");
            tap.medalBronze = sprite("Bronze");
            tap.medalSilver = sprite("Silver");
            tap.medalGold = sprite("Gold");
            tap.medalPlatinum = sprite("Platinum");
            return go;
        }

        /// <summary>
        /// The reset button: a tap resets the rider, a long hold the track; it shows the crash count.
        /// </summary>
        static void resetButton(GameObject gameplay)
        {
            // One object carries the Image, the Animator and the long/short press handler;
            // UIResetButton is added after them, and its regularImage is that same Image.
            var go = child(gameplay, "ResetButton", typeof(RectTransform), typeof(Image), typeof(Animator), typeof(UILongShortButtonHandler));
            var reset = go.AddComponent<UIResetButton>();
            reset.regularImage = go.GetComponent<Image>();
            // Count holds the crash count text; DefaultColor and CrashColor are white and red.
            reset.crashCountTextObject = text(go, "Count");
            reset.DefaultColor = Color.white;
            reset.CrashColor = Color.red;
        }

        /// <summary>
        /// The readouts during a ride: the timer (amber near, red past the bronze time), the trick points and the
        /// Xtreme crash icon, switched by challenge; the progress along the track; and the hidden trick popup.
        /// </summary>
        static void readouts(GameObject gameplay)
        {
            // UIGameplayReadoutToggles is given the Timer, Tricks and Xtreme objects below, which
            // are its own children.
            var toggles = child(gameplay, "Readouts").AddComponent<UIGameplayReadoutToggles>();
            var timer = child(toggles.gameObject, "Timer").AddComponent<UIGameplayReadoutTimer>();
            timer.textObject = text(timer.gameObject, "Text");
            timer.iconImage = image(timer.gameObject, "Icon");
            // Color(1, 0.6, 0) is full red, 60% green and no blue, an amber; the second warning
            // colour is pure red.
            timer.warningColorA = new Color(1f, 0.6f, 0f);
            timer.warningColorB = Color.red;
            var tricks = child(toggles.gameObject, "Tricks").AddComponent<UIGameplayReadoutTricks>();
            tricks.textObject = text(tricks.gameObject, "Text");
            var xtreme = child(toggles.gameObject, "Xtreme").AddComponent<UIGameplayReadoutXtreme>();
            xtreme.iconImage = image(xtreme.gameObject, "Icon");
            // The Xtreme readout sets only warningColorB; its first warning colour keeps the
            // component's default.
            xtreme.warningColorB = Color.red;
            toggles.TimerObj = timer.gameObject;
            toggles.TricksObj = tricks.gameObject;
            toggles.XtremeObj = xtreme.gameObject;
            // Progress is a Text with UIProgressDisplay on the same object, and it is not wired to
            // any field here.
            child(gameplay, "Progress", typeof(Text), typeof(UIProgressDisplay));
            var trickPopup = child(gameplay, "TrickPopup").AddComponent<TrickPopup>();
            trickPopup.popup = child(trickPopup.gameObject, "Popup");
            trickPopup.label = child(trickPopup.popup, "Label", typeof(Text)).GetComponent<Text>();
            // The popup child is switched off after its label is built, so TrickPopup starts with
            // nothing shown.
            trickPopup.popup.SetActive(false);
        }

        /// <summary>
        /// The finish screen: the highlights (the challenge icon, the personal-best and brakeless stamps) and the
        /// stats (challenge, time, crashes, tricks, rank, result).
        /// </summary>
        static GameObject finishLevel(GameObject menus)
        {
            var finish = panel(menus, "FinishLevel");
            var highlights = child(finish, "Highlights").AddComponent<UIFinishLevelPlayerHighlights>();
            // The icon widget is added to the object that image created, so the widget and its
            // Image share one object.
            var icon = image(highlights.gameObject, "ChallengeIcon").gameObject.AddComponent<UIChallengeIconWIdget>();
            // Eleven named sprites, one for each icon field: four states, the four medals and the
            // three challenge kinds.
            icon.ChallengeIcon_Base = sprite("Base");
            icon.ChallengeIcon_TryAgain = sprite("TryAgain");
            icon.ChallengeIcon_Preview = sprite("Preview");
            icon.ChallengeIcon_MedalBlank = sprite("MedalBlank");
            icon.ChallengeIcon_Bronze = sprite("Bronze");
            icon.ChallengeIcon_Silver = sprite("Silver");
            icon.ChallengeIcon_Gold = sprite("Gold");
            icon.ChallengeIcon_Platinum = sprite("Platinum");
            icon.ChallengeIcon_Reverse = sprite("Reverse");
            icon.ChallengeIcon_Trick = sprite("Trick");
            icon.ChallengeIcon_Xtreme = sprite("Xtreme");
            highlights.challengeWidget = icon;
            highlights.personalBestStamp = child(highlights.gameObject, "PersonalBest");
            highlights.brakelessStamp = child(highlights.gameObject, "Brakeless");
            var stats = child(finish, "Stats").AddComponent<UIFinishLevelStatsSummary>();
            stats.challengeTypeTextObject = text(stats.gameObject, "Challenge");
            // Each stat except the challenge type is a group object holding a Text child, and both
            // the group and its text are stored.
            stats.timeGroup = child(stats.gameObject, "Time");
            stats.timeTextObject = text(stats.timeGroup, "Text");
            stats.crashGroup = child(stats.gameObject, "Crashes");
            stats.crashTextObject = text(stats.crashGroup, "Text");
            stats.trickGroup = child(stats.gameObject, "Tricks");
            stats.trickTextObject = text(stats.trickGroup, "Text");
            stats.rankGroup = child(stats.gameObject, "Rank");
            stats.rankTextObject = text(stats.rankGroup, "Text");
            stats.resultGroup = child(stats.gameObject, "Result");
            stats.resultTextObject = text(stats.resultGroup, "Text");
            return finish;
        }
    }
}
