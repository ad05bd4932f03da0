using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MIVATOR
{
    /// <summary>
    /// The level flow: the level and reward tables, the active challenge, the gameplay state, loading a level for a
    /// challenge and going back to the menu scene, and the hooks that the checkpoints drive (load, start, checkpoint,
    /// end). On load the tap-to-start panel shows; at the end the run is scored and saved, the controls go off and the
    /// finish screen shows the run.
    /// </summary>
    public class StoryManager : UnitySingleton<StoryManager>
    {
        public enum GameplayStates
        {
            PreGameplay,
            Gameplay,
            Finish
        }

        public List<StoryManagerCoreClasses.LevelDataListItem> LevelData = new List<StoryManagerCoreClasses.LevelDataListItem>();
        public List<StoryManagerCoreClasses.RewardData> RewardTable = new List<StoryManagerCoreClasses.RewardData>();
        public string mainMenuScene = "MainMenu";

        bool devMode;
        StoryManagerCoreClasses.ChallengeParameters activeChallenge;
        GameplayStates gameplayState = GameplayStates.PreGameplay;

        public delegate void OnTimerEvent(float t);
        public event OnTimerEvent onStartTimer;
        public event OnTimerEvent onStopTimer;
        public event OnTimerEvent onEndSectionImmediate;
        public delegate void OnClickToPlay();
        public event OnClickToPlay onClickToPlay;
        public delegate void OnPauseChange(bool paused);
        public event OnPauseChange onPauseChange;

        public static bool GetDevMode()
        {
            return Instance != null && Instance.devMode;
        }

        public static void SetDevMode(bool state)
        {
            if (Instance != null)
            {
                Instance.devMode = state;
            }
            PlayerPrefs.SetInt("DevMode", state ? 1 : 0);
        }

        /// <summary>
        /// The challenge being played; story mode (just complete the track) until one is chosen.
        /// </summary>
        public StoryManagerCoreClasses.ChallengeParameters getActiveChallenge()
        {
            if (activeChallenge == null)
            {
                activeChallenge = new StoryManagerCoreClasses.ChallengeParameters();
                activeChallenge.challengeType = StoryManagerCoreClasses.ChallengeTypes.Complete;
            }
            return activeChallenge;
        }

        public void setActiveChallenge(StoryManagerCoreClasses.ChallengeParameters challenge)
        {
            activeChallenge = challenge;
        }

        public void SetGameplayState(GameplayStates state)
        {
            gameplayState = state;
        }

        public GameplayStates GetGameplayState()
        {
            return gameplayState;
        }

        public void onClickToPlayEvent()
        {
            SetGameplayState(GameplayStates.Gameplay);
            if (onClickToPlay != null)
            {
                onClickToPlay();
            }
        }

        /// <summary>
        /// The level is loaded: the loading popup closes and the tap-to-start panel shows this level.
        /// </summary>
        public void gameplayLoad()
        {
            SetGameplayState(GameplayStates.PreGameplay);
            if (MenuSystem.Instance != null)
            {
                MenuSystem.Instance.GoToMenuByPanelName("TapToStart");
            }
        }

        public void gameplayStart()
        {
            if (onStartTimer != null)
            {
                onStartTimer(Time.time);
            }
        }

        public void gameplayCheckpoint()
        {
            Debug.Log("Checkpoint at " + Time.time);
        }

        public void gameplayEnd()
        {
            float t = Time.time;
            SetGameplayState(GameplayStates.Finish);
            if (onStopTimer != null)
            {
                onStopTimer(t);
            }
            if (onEndSectionImmediate != null)
            {
                onEndSectionImmediate(t);
            }
            StoryManagerUtilities.onFinishTrack();
            StoryManagerUtilities.enableGameplayControls(false);
            setFinishScreenData();
            StoryManagerUtilities.enableFinishScreen();
        }

        /// <summary>
        /// Fills the finish screen's highlights and stats with the run just scored (the newest of the challenge's runs).
        /// </summary>
        void setFinishScreenData()
        {
            if (MenuSystem.Instance == null)
            {
                return;
            }
            StoryManagerCoreClasses.ChallengeParameters run = TrackDataManager.GetChallengeDataFromTrack(getLevelDataFromActivesScene().track, getActiveChallenge().challengeType).getRecentAchievement();
            foreach (UIFinishLevelPlayerHighlights highlights in MenuSystem.Instance.GetComponentsInChildren<UIFinishLevelPlayerHighlights>(true))
            {
                highlights.setData(new UIFinishLevelPlayerHighlights.SummaryData
                {
                    challengeType = run.challengeType, challengeTypeParams = run.challengeResult,
                    isPersonalBest = run.isPersonalBest, isBrakeless = run.isBrakeless
                });
            }
            foreach (UIFinishLevelStatsSummary stats in MenuSystem.Instance.GetComponentsInChildren<UIFinishLevelStatsSummary>(true))
            {
                stats.setData(UIFinishLevelStatsSummary.StatsDisplayType.Player, new UIFinishLevelStatsSummary.SummaryData
                {
                    challengeType = run.challengeType, time = run.finishTime, crashCount = run.penalties, trickCount = run.tricks,
                    rank = (int)run.rank, resultComment = LocalizationManager.LookUpString(run.challengeResult.ToString().ToLower())
                });
            }
        }

        /// <summary>
        /// Rides the course backwards: entry and finish swap, and the rider starts at the reverse start.
        /// </summary>
        public void reverseTrack()
        {
            Checkpoints.Instance.ReverseCheckpoints();
            if (GameplayPhysics.Instance != null)
            {
                GameplayPhysics.Instance.snapToReverseStart();
            }
        }

        public static StoryManagerCoreClasses.LevelDataItem GetLevelDataFromSceneName(string sceneName)
        {
            if (Instance != null)
            {
                foreach (var location in Instance.LevelData)
                {
                    foreach (var level in location.tracks)
                    {
                        if (level.scene == sceneName)
                        {
                            return level;
                        }
                    }
                }
            }
            return new StoryManagerCoreClasses.LevelDataItem();
        }

        public StoryManagerCoreClasses.LevelDataItem getLevelDataFromActivesScene()
        {
            return GetLevelDataFromSceneName(SceneManager.GetActiveScene().name);
        }

        public static StoryManagerCoreClasses.RewardData GetRewardsForChallenge(StoryManagerCoreClasses.TrackType trackType, StoryManagerCoreClasses.ChallengeTypes challengeType, StoryManagerCoreClasses.ChallengeTypeParameter medal)
        {
            if (Instance != null)
            {
                foreach (var row in Instance.RewardTable)
                {
                    if (row.trackType == trackType && row.challengeType == challengeType && row.challengeTypeParameter == medal)
                    {
                        return row;
                    }
                }
            }
            return new StoryManagerCoreClasses.RewardData();
        }

        public IEnumerator saveTrackDataInBackground(StoryManagerCoreClasses.LevelDataItem levelData, StoryManagerCoreClasses.ChallengeTrackingItem record)
        {
            yield return null;
            TrackDataManager.Save(levelData, record);
        }

        public UnityEngine.Audio.AudioMixer audioMixer;
        public delegate void OnLocalizationChange();
        public event OnLocalizationChange onLocalizationChange;

        /// <summary>
        /// Sets the target's volume on the mixer (level 0..1 as -80..0 dB in the exposed "{target}Vol") and keeps
        /// the level in the PlayerPrefs under the same name.
        /// </summary>
        public void SetAudioMixer(StoryManagerCoreClasses.AudioTargets target, float level)
        {
            string key = target + "Vol";
            audioMixer.SetFloat(key, Mathf.Lerp(-80f, 0f, level));
            PlayerPrefs.SetFloat(key, level);
        }

        /// <summary>
        /// Puts the saved quality and music and sfx volumes in effect, the defaults where none are saved.
        /// </summary>
        void Start()
        {
            QualitySettings.SetQualityLevel(UserPrefs.LoadData("UserPrefsData").quality);
            SetAudioMixer(StoryManagerCoreClasses.AudioTargets.music, PlayerPrefs.GetFloat("musicVol", 1f));
            SetAudioMixer(StoryManagerCoreClasses.AudioTargets.sfx, PlayerPrefs.GetFloat("sfxVol", 1f));
        }

        public void OnLocalizationChangeEvent()
        {
            if (onLocalizationChange != null)
            {
                onLocalizationChange();
            }
        }

        /// <summary>
        /// Pauses (true) or resumes (false) through whoever listens: the gameplay menus swap the cameras and set
        /// the time scale, the observer and the replay follow.
        /// </summary>
        public void PauseChangeEvent(bool paused)
        {
            if (onPauseChange != null)
            {
                onPauseChange(paused);
            }
        }

        /// <summary>
        /// Forgets all that the PlayerPrefs keep (volumes, language, dev mode, the last track of each location) and puts
        /// the saved quality and the default volumes in effect; the saved progress and the wallet stay.
        /// </summary>
        public static void clearPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
            if (Instance != null)
            {
                Instance.Start();
            }
        }

        /// <summary>
        /// Plays the level in the given challenge: its scene is loaded.
        /// </summary>
        public void onClickLoadTrack(StoryManagerCoreClasses.LevelDataItem level, StoryManagerCoreClasses.ChallengeTypes challengeType)
        {
            StoryManagerCoreClasses.ChallengeParameters challenge = new StoryManagerCoreClasses.ChallengeParameters();
            challenge.challengeType = challengeType;
            challenge.challengeTypeParameter = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;
            setActiveChallenge(challenge);
            SceneManager.LoadScene(level.scene);
        }

        /// <summary>
        /// Leaves the level for the menu scene, the loading panel showing meanwhile, and shows the start menu there.
        /// </summary>
        public IEnumerator returnToMainMenu()
        {
            MenuSystem.Instance.GoToMenuByPanelName("Loading");
            SceneManager.LoadScene(mainMenuScene);
            yield return null;
            MenuSystem.Instance.GoToMenuByPanelName("StartMenu");
        }

        /// <summary>
        /// Restarts the current track: its scene is loaded again.
        /// </summary>
        public void resetTrack()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
