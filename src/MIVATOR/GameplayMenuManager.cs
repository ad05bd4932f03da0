/*
 * Runs the pause flow for a gameplay scene. Start resets time scale, shows the gameplay UI and
 * caches the main camera. Pause changes from StoryManager are routed through onPauseChangeEvent.
 * Pausing swaps to the pause camera, opens the Pause panel, disables controls and pauses through
 * MenuSystem. Resuming first waits for the pause camera to return, then restores the main camera
 * and picks the next panel from the story state. Both paths use the camera cached in Start, so
 * Start must have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace MIVATOR{

    public class GameplayMenuManager : UnitySingleton<GameplayMenuManager>
    {
        private GameplayMenuManager() { } // guarantee this will be always a singleton only - can't use the constructor!

        public CanvasGroup gameplayCanvas;

        Camera mainGameplayCamera;
        public Camera pauseMenuCamera;

        public PauseCameraHandler pauseCameraHandler;

        protected override void Init(){
            Persist = false;
        }

        // Start is called before the first frame update
        void Start()
        {   
            // Time.timeScale is global and survives scene loads, so this keeps a value set earlier
            // from carrying into this scene.
            Time.timeScale = 1f;
            EnableReplayButton();
            SetUIVisibility();
            // Cached once because setMenuPause disables this camera, and Camera.main only finds
            // enabled cameras tagged MainCamera.
            mainGameplayCamera = Camera.main;
        }

        public void OnEnable() {
            if(StoryManager.Instance != null){
                
                // If StoryManager has no instance yet when this runs, nothing subscribes, and
                // pause changes never reach this menu.
                StoryManager.Instance.onPauseChange += onPauseChangeEvent;
            }
        }

        /// <summary>
        /// Unsubscribes so the StoryManager does not call into a disabled or destroyed menu; OnEnable
        /// subscribes again.
        /// </summary>
        public void OnDisable() {
            if(StoryManager.Instance != null){
                StoryManager.Instance.onPauseChange -= onPauseChangeEvent;
            }
        }

        
        #region SETUP_GAMEPLAY_UI

        public void SetUIVisibility(float valueVar=1f){
            // Alpha only changes visibility, from 0 (hidden) to 1 (opaque); the default of 1 shows
            // the UI fully.
            gameplayCanvas.alpha = valueVar;
        }
        

        public void EnableReplayButton(){
            if(!UserPrefs.LoadData("UserPrefsData").useEveryPlay){
            }
        }

        #endregion

        #region CALL_BUTTONS_EVENTS_FROM_STORY_MANAGER

        public void ResetTrack(){
            if(StoryManager.Instance != null){
                StoryManager.Instance.resetTrack();
            }
        }


        #endregion

        
        public void onPauseChangeEvent(bool stateVar){
            // True pauses and false resumes, so every resume goes through the camera-return
            // coroutine.
            if(stateVar){
                setMenuPause();
            }else{
                onClickResumePlay();
            }
        }


        #region PAUSE_BEHAVIOUR

        public void setMenuPause(){
            //set cameras
            mainGameplayCamera.enabled = false;
            mainGameplayCamera.gameObject.SetActive(false);
            pauseMenuCamera.enabled = true;
            pauseMenuCamera.gameObject.SetActive(true);
            // The Pause panel's FOV bar reads the pause camera's FOV when it opens, before enablePauseCam runs.
            pauseMenuCamera.fieldOfView = mainGameplayCamera.fieldOfView;

            StartCoroutine(enablePauseCam());


            MenuSystem.Instance.GoToMenuByPanelName("Pause");
            MenuSystem.Instance.enableGameplayControls(false);
            MenuSystem.Instance.pauseGame(true);
        }

        public IEnumerator enablePauseCam(){
            // Waits one frame, so OnStartPauseCamera runs after the camera swap and the Pause
            // panel change made in setMenuPause.
            yield return null;
            pauseCameraHandler.OnStartPauseCamera(mainGameplayCamera.transform);
        }

        public void onClickResumePlay(){
            StartCoroutine(onClickResumePlayCoroutine());
        }
        public IEnumerator onClickResumePlayCoroutine(){

            
            // The main camera stays off until returnCamera finishes, so the pause camera's return
            // is shown before the view switches back.
            yield return StartCoroutine(pauseCameraHandler.returnCamera());

            mainGameplayCamera.enabled = true;
            mainGameplayCamera.gameObject.SetActive(true);
            pauseMenuCamera.enabled = false;
            pauseMenuCamera.gameObject.SetActive(false);
            
            // Any other state opens FinishLevel and leaves gameplay controls disabled.
            if(StoryManager.Instance.GetGameplayState() == StoryManager.GameplayStates.Gameplay){
                MenuSystem.Instance.GoToMenuByPanelName("Gameplay");
                MenuSystem.Instance.enableGameplayControls(true);
            }else{
                MenuSystem.Instance.GoToMenuByPanelName("FinishLevel");
            }
            
            // Unpausing comes last, after the cameras and panels are restored.
            MenuSystem.Instance.pauseGame(false);
            yield return null;
        }

        #endregion

        public void onClickToPlay(){
            // Controls and the Gameplay panel are set even when StoryManager is missing; only the
            // story event depends on it.
            StoryManagerUtilities.enableGameplayControls(true);
            MenuSystem.Instance.GoToMenuByPanelName("Gameplay");
            if(StoryManager.Instance != null){
                StoryManager.Instance.onClickToPlayEvent();
            }
        }


    }//class
}
