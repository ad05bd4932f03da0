/*
 * Checks the option toggles on bare UI objects. UI makes a RectTransform object with a component,
 * Toggle wires a LocalizationText label into a toggle's textMesh field, Text reads a label and
 * Click invokes a Button's onClick. Settings are checked in their stores and after
 * EngineHost.Reset: music volume in PlayerPrefs and the StoryManager mixer, quality in UserPrefs
 * and QualitySettings, dev mode and the chosen language. The leaderboard button must ask for
 * sign-in.
 */
using System.Linq;
using Game.Tests.Level;
using MIVATOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Options
{
    public class OptionsTests : World
    {
        internal static T UI<T>(string name, GameObject parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            // The constructor already adds a RectTransform, so UI<RectTransform> returns it rather
            // than adding a second one.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        internal static StoryManager Story()
        {
            GamePrefabs.Register();
            return CheckpointTests.Spawn<StoryManager>("Components/StoryManager");
        }

        static T Toggle<T>(out LocalizationText label) where T : MonoBehaviour
        {
            label = UI<LocalizationText>("Label");
            var toggle = UI<Button>("Toggle").gameObject.AddComponent<T>();
            // GetField without binding flags finds only public fields, so each toggle type needs a
            // public textMesh field.
            typeof(T).GetField("textMesh").SetValue(toggle, label);
            return toggle;
        }

        static string Text(Component c) => c.GetComponent<TextMeshProUGUI>().text;
        static void Click(Component c) => c.GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void TheMusicToggleStartsFromTheStoredVolumeAndSetsTheMixerAndTheStoredVolumeInEffectAfterARestart()
        {
            var story = Story();
            // The stored volume is set before the toggle's first step, which reads it, giving Off
            // and -80 dB in the mixer.
            PlayerPrefs.SetFloat("musicVol", 0f);
            var toggle = Toggle<UISetAudioToggle>(out var label);
            toggle.audioTarget = StoryManagerCoreClasses.AudioTargets.music;
            EngineHost.Step();
            Assert.Equal("Off", Text(label));
            Assert.True(story.audioMixer.GetFloat("musicVol", out var db) && db == -80f);

            Click(toggle);
            Assert.Equal("On", Text(label));
            Assert.True(story.audioMixer.GetFloat("musicVol", out db) && db == 0f);
            // The click's volume of 1 survives the reset; the fallback of 0 would fail the check.
            EngineHost.Reset();
            Assert.Equal(1f, PlayerPrefs.GetFloat("musicVol", 0f));

            // Music off, restart: the sounds' mixer has the music off from the start, and the crash plays on sfx.
            PlayerPrefs.SetFloat("musicVol", 0f);
            EngineHost.Reset();
            Story();
            var audio = CheckpointTests.Spawn<AudioManager>("Components/AudioManager");
            EngineHost.Step();
            Assert.True(audio.audioMixerOutputMusic.audioMixer.GetFloat("musicVol", out db) && db == -80f);
            // The source playing the Crash clip must route to the sfx group.
            Assert.Same(audio.audioMixerOutputSfx, audio.GetComponents<AudioSource>().First(s => s.clip.name == "Crash").outputAudioMixerGroup);
        }

        [Fact]
        public void TheQualityToggleCyclesAutoLowHighAndStoresTheLevel()
        {
            // Starts at level 2, shown as High; clicks then go High, Auto, Low.
            QualityManager.setQuality(2);
            var toggle = Toggle<UISetQualityToggle>(out var label);
            EngineHost.Step();
            Assert.Equal("High", Text(label));

            Click(toggle);
            Assert.Equal("Auto", Text(label));
            Click(toggle);
            Assert.Equal("Low", Text(label));
            // Low is quality level 1, stored in UserPrefs and still in effect after a reset once a
            // new StoryManager has stepped.
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal(1, UserPrefs.LoadData("UserPrefsData").quality);
            EngineHost.Reset();
            Story();
            EngineHost.Step();
            Assert.Equal(1, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void TheDevModeToggleIsKeptAcrossRunsAndOpensEveryChallengeInADebugBuild()
        {
            Story();
            var toggle = Toggle<UIDevModeToggle>(out var label);
            EngineHost.Step();
            Assert.Equal("Off", Text(label));
            Assert.False(StoryManager.GetDevMode());

            Click(toggle);
            Assert.True(StoryManager.GetDevMode());
            EngineHost.Reset();
            Story();
            Toggle<UIDevModeToggle>(out label);
            // The debug build flag is set before the step, with dev mode still on from the
            // previous run.
            Debug.isDebugBuild = true;
            EngineHost.Step();
            Assert.Equal("On", Text(label));
            // With both on, the Xtreme challenge of an empty TrackItem is not locked.
            Assert.False(StoryManagerUtilities.GetLockStatusForChallengeBG(new StoryManagerCoreClasses.TrackItem(), StoryManagerCoreClasses.ChallengeTypes.Xtreme));
        }

        [Fact]
        public void PickingALanguageRelabelsThePickerAndTheTextsAndIsKeptAcrossRuns()
        {
            Story();
            new GameObject("Localization").AddComponent<LocalizationManager>();
            var label = UI<LocalizationText>("Label");
            // The label shows the text with ID on, which reads Activado once Spanish is picked.
            label.SetTextID("on");
            var list = UI<RectTransform>("List").gameObject;
            // The template is an Option toggle in List with a text child; after the click, List
            // holds one toggle per language.
            var template = UI<Toggle>("Option", list);
            UI<TextMeshProUGUI>("Text", template.gameObject);
            var picker = UI<Button>("Language").gameObject.AddComponent<UILocalizationDropDown>();
            picker.toggleButtonTemplate = template;
            picker.buttonLabelText = UI<TextMeshProUGUI>("Current");
            picker.dismissButton = UI<Button>("Dismiss");
            EngineHost.Step();
            Assert.Equal("English", picker.buttonLabelText.text);

            Click(picker);
            var options = list.GetComponentsInChildren<Toggle>();
            Assert.Equal(new[] { "English", "Español" }, options.Select(o => o.GetComponentInChildren<TextMeshProUGUI>().text));
            Assert.True(options[0].isOn);
            // Turning the second option on applies the language at once: the picker label and the
            // texts change, and the dismiss button is hidden.
            options[1].isOn = true;
            Assert.Equal("Español", picker.buttonLabelText.text);
            Assert.Equal("Activado", Text(label));
            Assert.False(picker.dismissButton.gameObject.activeSelf);
            EngineHost.Reset();
            Assert.Equal(LocalizationManager.AvailableLanguages.Spanish, LocalizationManager.GetActiveLanguage());
        }

        [Fact]
        public void TheLeaderboardButtonAsksToSignInFirst()
        {
            var button = UI<Button>("Leaderboard").gameObject.AddComponent<UILoadLeaderboard>();
            Click(button);
            Assert.Equal(1, Social.signInRequests);
        }
    }
}
