/*
 * Builds the gameplay scene on Awake. It reads the saved active character, maps it to a Resources
 * path and instantiates that prefab. It then instantiates each manager prefab only when its
 * singleton instance is missing, and instantiates four component prefabs unconditionally. Last, it
 * starts level analytics and initialises GameCenterManager's handler.
 */
using System.Collections.Generic;
using UnityEngine;


namespace MIVATOR
{
    public class GameplaySetup: MonoBehaviour
    {

        /// <summary>
        /// Maps each rider to its prefab path under Resources. The saved character must have an
        /// entry here, because the indexer below throws KeyNotFoundException for any other.
        /// </summary>
        Dictionary<StoryManagerCoreClasses.Riders, string> CharacterPaths = new Dictionary<StoryManagerCoreClasses.Riders, string>();

        void Awake ()
        {

            CharacterPaths.Add (StoryManagerCoreClasses.Riders.Ben, "Characters/Max2_CharacterGroup");

            var prefs = UnitySingleton<UserPrefs>.Instance;
            var character = UserPrefs.LoadData ("UserPrefsData").activeCharacter;
            var slug = CharacterPaths [character];

            Instantiate (Resources.Load (slug) as GameObject);

            // These null checks leave an existing manager in place, so reloading the scene does
            // not add a second one.
            if (UnitySingleton<PauseReplayManager>.Instance == null) {
                Instantiate (Resources.Load ("Components/PauseReplayManager") as GameObject);
            }

            if (UnitySingleton<StoryManager>.Instance == null) {
                Instantiate (Resources.Load ("Components/StoryManager") as GameObject);
            }
            if (UnitySingleton<AudioManager>.Instance == null) {
                Instantiate (Resources.Load ("Components/AudioManager") as GameObject);
            }
            Instantiate (Resources.Load ("Components/InputComponent") as GameObject);
            Instantiate (Resources.Load ("Components/PhysicsComponent") as GameObject);
            Instantiate (Resources.Load ("Components/CrashHandler") as GameObject);
            Instantiate (Resources.Load ("Components/AnimationComponent") as GameObject);
            if(UnitySingleton<PlayerObserver>.Instance == null){
                Instantiate (Resources.Load("Components/PlayerObserver") as GameObject);
            }
            if(UnitySingleton<GhostRaceManager>.Instance == null){
            }

            GameAnalytics.StartLevel();
            GameCenterManager.InitHandler();
        }
    }
}
