using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MIVATOR
{
    /// <summary>
    /// A scene's full-screen panels, switched by name: the one gone to fades in, the others are hidden.
    /// </summary>
    public class MenuSystem : UnitySingleton<MenuSystem>
    {
        protected override void Init()
        {
            // Each scene has its own menus, which go with it.
            Persist = false;
        }

        public List<GameObject> panels = new List<GameObject>();

        public void GoToMenuByPanelName(string panelName, float fadeInTime = 0.25f)
        {
            foreach (GameObject panel in panels)
            {
                panel.SetActive(panel.name == panelName);
                CanvasGroup group = panel.GetComponent<CanvasGroup>();
                if (panel.name == panelName && group != null)
                {
                    StartCoroutine(fadeIn(group, fadeInTime));
                }
            }
        }

        public void DisablePanelByName(string panelName)
        {
            foreach (GameObject panel in panels)
            {
                if (panel.name == panelName)
                {
                    panel.SetActive(false);
                }
            }
        }

        IEnumerator fadeIn(CanvasGroup group, float fadeInTime)
        {
            for (float t = 0; t < fadeInTime; t += Time.unscaledDeltaTime)
            {
                group.alpha = t / fadeInTime;
                yield return null;
            }
            group.alpha = 1f;
        }

        /// <summary>
        /// Plays the level with the given challenge: its scene is loaded.
        /// </summary>
        public void loadTrack(StoryManagerCoreClasses.LevelDataItem level, StoryManagerCoreClasses.ChallengeParameters challenge)
        {
            StoryManager.Instance.setActiveChallenge(challenge);
            SceneManager.LoadScene(level.scene);
        }

        public void enableGameplayControls(bool state)
        {
            StoryManagerUtilities.enableGameplayControls(state);
        }

        /// <summary>
        /// Paused means time stands still (time scale 0); unpaused runs it at normal speed.
        /// </summary>
        public void pauseGame(bool state)
        {
            Time.timeScale = state ? 0f : 1f;
        }
    }
}
