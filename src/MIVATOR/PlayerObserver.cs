/*
 * Tracks a single run of the player. It subscribes to crash, timer, pause and trick events from
 * CrashHandler, StoryManager and GameplayPhysics, and turns them into counters, a race clock and a
 * trick score. It then raises its own crash, score, camera-shake and alt-time events. Every Update
 * recomputes the running race time from startTime, refreshes the target-time danger meter and sets
 * challengeProgress from the active challenge's type and gameplayState. gameplayState moves from
 * Pre to Gameplay in onStartTimer and to Finish in onStopTimer, and the clock helpers read it to
 * choose their time base. It also builds a cached set of challenges that the best medal result
 * allows, and can pick one of them at random.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MIVATOR
{
    public class PlayerObserver : UnitySingleton<PlayerObserver>{

        /// <summary>
        /// Being private, this constructor stops code outside the class from creating an instance
        /// with new.
        /// </summary>
        private PlayerObserver(){}

        // Track the storyManager
        public StoryManagerCoreClasses.ChallengeParameters activeChallenge;

        // track reward variables
        public int crashCount;
        /// <summary>
        /// Absolute Time.time received by onStartTimer; getCurrentTime and Update subtract it to
        /// get seconds since the race started.
        /// </summary>
        public float startTime;
        /// <summary>
        /// Holds a duration rather than a timestamp, because onStopTimer stores the stop time minus
        /// startTime. It stays 0 until the race stops, and getMaxTime uses that to tell a finished
        /// run from a running one.
        /// </summary>
        public float endTime;
        /// <summary>
        /// Set true in Start and cleared by the first onBrakePress; nothing here sets it back to
        /// true.
        /// </summary>
        public bool isBrakeless;
        /// <summary>
        /// Copied from the active challenge's finishTime in updateActiveChallenge. A value of 0
        /// switches off the danger-meter update.
        /// </summary>
        public float targetRaceTime;
        /// <summary>
        /// A latch: once isPersonalBestTimeUpdate sees the race time pass the target it becomes
        /// false, and that check then stops running.
        /// </summary>
        public bool isTargetRaceTime;
        public bool isTargetTimeRequired;
        /// <summary>
        /// Race time as a fraction of targetRaceTime, clamped to 0..1; for example 45s against a
        /// 60s target gives 0.75.
        /// </summary>
        public float isTargetTimeDangerMeter;
        /// <summary>
        /// Seconds since startTime. It is refreshed in Update only while enableTimer is set, so
        /// after onStopTimer it keeps the value from the last timed frame.
        /// </summary>
        public float currentRaceTime;
        /// <summary>
        /// Turned on by onStartTimer and off by onStopTimer.
        /// </summary>
        bool enableTimer = false;

        // trick logging
        public int flipCount;
        public int spinCount;
        /// <summary>
        /// Sum of the delta values from big-air events, scored at 50 points per unit.
        /// </summary>
        public float bigAirTime;
        public float frontWheelieDistance;
        public float rearWheelieDistance;
        public int bonusPoints;

        /// <summary>
        /// Cache filled by getChallenges. It is created in Start, so getChallenges and
        /// getRandomChallenge need Start to have run first.
        /// </summary>
        Dictionary<StoryManagerCoreClasses.ChallengeTypes, StoryManagerCoreClasses.ChallengeParameters> potentialChallenges;

        public enum ChallengeProgress {Pre, InProgress, Complete, Fail };
        /// <summary>
        /// Recomputed each Update by isActiveChallengePossibleUpdate; getChallengeSuccess only
        /// checks it for Fail.
        /// </summary>
        public ChallengeProgress challengeProgress;
        public enum GameplayState {Pre, Gameplay, Finish};
        /// <summary>
        /// Moves from Pre to Gameplay in onStartTimer and then to Finish in onStopTimer. Trick
        /// counting, crash counting and the clock helpers all branch on it.
        /// </summary>
        public GameplayState gameplayState;
        
        /// <summary>
        /// Raised by onCrash with crashCount after any increment.
        /// </summary>
        public event OnCrashEvent onCrashEvent;
        public delegate void OnCrashEvent(int crashVar);

        public event OnCrashResetEvent onCrashResetEvent;
        public delegate void OnCrashResetEvent();

        public event OnCameraShake onCameraShake;
        public delegate void OnCameraShake(float magnitude);

        /// <summary>
        /// Rebuilt from scratch by onTrickPointChangeEvent, never added to step by step.
        /// </summary>
        public int trickPointCount;

        public event OnTrickPointChange onTrickPointChange;
        public delegate void OnTrickPointChange();

        public int getTrickPoints() {
            return trickPointCount;
        }

        // manager the alt time offset variable. This allows for a rewind functionality to see over the player's shoulder.
        public float altTimeOffset;

        public event OnAltTimeChange onAltTimeChange;
        public delegate void OnAltTimeChange(float t);

        // Called at startup
        protected override void Init()
        {
            Persist = false;
        }

        /// <summary>
        /// Rebuilds the score from the tallies and truncates each term on its own. For example, 2
        /// flips, 3 spins, 1.5 big air, 4 + 2.5 wheelie and 1 bonus give 40 + 15 + 75 + 65 + 100 =
        /// 295.
        /// </summary>
        public void onTrickPointChangeEvent() {
            trickPointCount = 0;

            float flip = 20f;
            trickPointCount += (int)(flipCount * flip);

            float spin = 5f;
            trickPointCount += (int)(spinCount * spin); 

            float bigAir = 50f;
            trickPointCount += (int)(bigAirTime * bigAir);

            float wheelieDist = 10f;
            trickPointCount += (int)((frontWheelieDistance + rearWheelieDistance) * wheelieDist);

            float bonusPoint = 100f;
            trickPointCount += (int)(bonusPoints * bonusPoint);

            // Listeners are told only after the new total is stored, so they can read it through
            // getTrickPoints.
            if (onTrickPointChange != null)
                onTrickPointChange();
        }

        // onAltTimeChange
        public void addAltTimeOffset(float t) {
            // Moves the offset and then clamps it. During gameplay at 30s with no endTime, the
            // maximum is 30, so the offset stays within 0..30.
            altTimeOffset += t;
            altTimeOffset = Mathf.Clamp (altTimeOffset, getCurrentTime() - getMaxTime(), getMaxTime());

            if (onAltTimeChange != null)
                onAltTimeChange (getAltTime());
        }

        /// <summary>
        /// In Gameplay this returns absolute Time.time, not elapsed time; Update subtracts
        /// startTime itself. In Finish it returns the stored duration.
        /// </summary>
        public float getTime() {
            if (gameplayState == GameplayState.Gameplay) {
                return Time.time;
            } else if (gameplayState == GameplayState.Finish) {
                return getRaceTime ();
            }
            return Time.time;
        }

        public void resetAltTime() {
        }

        /// <summary>
        /// Picks the offset so that getAltTime returns t before clamping. For example, at current
        /// time 30 with t = 12, the offset becomes 18 and the alt time is 12.
        /// </summary>
        public void setAltTimeManually(float t) {
            altTimeOffset = getCurrentTime() - t;

            if (onAltTimeChange != null)
                onAltTimeChange(getAltTime());
        }

        /// <summary>
        /// Time shown for rewind, equal to the current time minus the offset and clamped to
        /// [current - max, max]. At 30s in gameplay with an offset of 5, it gives 25.
        /// </summary>
        public float getAltTime()
        {
            return Mathf.Clamp(getCurrentTime() - altTimeOffset, getCurrentTime() - getMaxTime(), getMaxTime());
        }

        /// <summary>
        /// After the race stops this allows one second past the stored duration. Before that, it is
        /// the current elapsed time, so nothing can be viewed ahead of the present.
        /// </summary>
        public float getMaxTime() {
            if (endTime > 0)
                return endTime + 1f;

            return getCurrentTime();
        }

        /// <summary>
        /// Resets the run's counters and states before the first frame. updateActiveChallenge runs
        /// last, so targetRaceTime comes from the story manager and not from a reset.
        /// </summary>
        private void Start()
        {
            crashCount = 0;
            startTime = 0f;
            endTime = 0f;
            flipCount = 0;
            bonusPoints = 0;
            frontWheelieDistance = 0f;
            rearWheelieDistance = 0f;
            isBrakeless = true;
            isTargetRaceTime = true;
            isTargetTimeRequired = false;
            isTargetTimeDangerMeter = 0f;
            currentRaceTime = 0f;
            challengeProgress = ChallengeProgress.Pre;
            gameplayState = GameplayState.Pre;
            potentialChallenges = new Dictionary<StoryManagerCoreClasses.ChallengeTypes, StoryManagerCoreClasses.ChallengeParameters>();
            trickPointCount = 0;
            altTimeOffset = 0f;
            updateActiveChallenge();
        }

        private void OnEnable()
        {
            // Subscriptions happen only if each manager's Instance already exists when this
            // component is enabled; a manager that appears later is not picked up here.
            if (CrashHandler.Instance != null) {
                CrashHandler.Instance.onCrashEvent += onCrash;
                CrashHandler.Instance.onCrashResetEvent += onCrashReset;
                // The crash event gets the parameterless OnCameraShakeEvent overload, so each
                // crash raises onCameraShake with a magnitude of 1.
                CrashHandler.Instance.onCrashEvent += OnCameraShakeEvent;
             }

            if (StoryManager.Instance != null) {
                StoryManager.Instance.onStartTimer += onStartTimer;
                StoryManager.Instance.onStopTimer += onStopTimer;
                StoryManager.Instance.onClickToPlay += onClickToPlay;
                StoryManager.Instance.onPauseChange += onPauseChange;
            }

            if (GameplayPhysics.Instance != null)
            {
                GameplayPhysics.Instance.onBrakePress += onBrakePress;
                GameplayPhysics.Instance.onTrickFlip += onFlipEvent;
                GameplayPhysics.Instance.onTrickWheelieFront += onFrontWheelieEvent;
                GameplayPhysics.Instance.onTrickWheelieRear += onRearWheelieEvent;
                GameplayPhysics.Instance.onTrickBigAir += onBigAirEvent;
                GameplayPhysics.Instance.onTrickSpin += onSpinEvent;
                GameplayPhysics.Instance.onWheelImpact += OnCameraShakeWheelImpactEvent;
            }
        }

        /// <summary>
        /// Removes exactly the handlers OnEnable added, with the same null guards, so being
        /// re-enabled does not leave double subscriptions.
        /// </summary>
        private void OnDisable()
        {
            if (CrashHandler.Instance != null) {
                CrashHandler.Instance.onCrashEvent -= onCrash;
                CrashHandler.Instance.onCrashResetEvent -= onCrashReset;
                CrashHandler.Instance.onCrashEvent -= OnCameraShakeEvent;
            }

            if (StoryManager.Instance != null) {
                StoryManager.Instance.onStartTimer -= onStartTimer;
                StoryManager.Instance.onStopTimer -= onStopTimer;
                StoryManager.Instance.onClickToPlay -= onClickToPlay;
                StoryManager.Instance.onPauseChange -= onPauseChange;
            }

            if (GameplayPhysics.Instance != null)
            {
                GameplayPhysics.Instance.onBrakePress -= onBrakePress;
                GameplayPhysics.Instance.onTrickFlip -= onFlipEvent;
                GameplayPhysics.Instance.onTrickWheelieFront -= onFrontWheelieEvent;
                GameplayPhysics.Instance.onTrickWheelieRear -= onRearWheelieEvent;
                GameplayPhysics.Instance.onTrickBigAir -= onBigAirEvent;
                GameplayPhysics.Instance.onTrickSpin -= onSpinEvent;
                GameplayPhysics.Instance.onWheelImpact -= OnCameraShakeWheelImpactEvent;
            }
        }

        /// <summary>
        /// Calls resetAltTime and logs the alt time that results; the pause flag itself is not
        /// read.
        /// </summary>
        public void onPauseChange(bool boolVar) {
            resetAltTime();
            Debug.Log ("onPauseChange:resetAltTime:" + getAltTime());
        }

        /// <summary>
        /// With no StoryManager instance, activeChallenge and targetRaceTime keep whatever values
        /// they had before.
        /// </summary>
        public void updateActiveChallenge()
        {
            if (StoryManager.Instance != null)
            {
                activeChallenge = StoryManager.Instance.getActiveChallenge();
                targetRaceTime = activeChallenge.finishTime;
            }               
        }

        public void Update ()
        {
            if (enableTimer)
            {
                // getTime already returns absolute Time.time in Gameplay, so this gives seconds
                // since the start.
                currentRaceTime = getTime() - startTime;
            }

            // The danger meter is updated before challenge progress, and both use the
            // currentRaceTime computed just above.
            isPersonalBestTimeUpdate();
            isActiveChallengePossibleUpdate();

            // The offset only survives while time is frozen. Any frame with a positive timeScale
            // sets it back to 0, which brings the rewind view back to live time.
            if (Time.timeScale > 0) {
                altTimeOffset = 0;
            }
        }

        /// <summary>
        /// True when the best medal result is at least Bronze; the comparison uses the enum's
        /// declared order.
        /// </summary>
        public bool allowChallengeMode()
        {
            StoryManagerCoreClasses.ChallengeTypeParameter challengeTypeParameterVar = StoryManagerCoreClasses.ChallengeTypeParameter.Bronze;

            StoryManagerCoreClasses.ChallengeTrackingItem item = StoryManagerUtilities.getBestMedalAchievementData();
            if (item.achievement.challengeResult < challengeTypeParameterVar)
                return false;

            return true;
        }

        /// <summary>
        /// Sets challengeProgress from gameplayState and the active challenge type. Types other
        /// than Time, VS and Xtreme are not changed during play, so after Pre they stay Pre, and
        /// getChallengeSuccess counts that as success.
        /// </summary>
        public void isActiveChallengePossibleUpdate()
        {
            if (gameplayState == GameplayState.Pre)
            {
                challengeProgress = ChallengeProgress.Pre;
            }
            else if (gameplayState == GameplayState.Gameplay || gameplayState == GameplayState.Finish)
            {
                if (activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Time)
                {
                    // A personal-best time challenge, or one flagged as needing the target, fails
                    // as soon as race time passes targetRaceTime. Otherwise the Time challenge
                    // only has to be finished.
                    if (activeChallenge.challengeTypeParameter == StoryManagerCoreClasses.ChallengeTypeParameter.PersonalBest || isTargetTimeRequired)
                    {
                        if (currentRaceTime <= targetRaceTime)
                        {
                            challengeProgress = ChallengeProgress.InProgress;
                        }
                        else {
                            challengeProgress = ChallengeProgress.Fail;
                        }
                    }
                    else
                    {
                        if (gameplayState == GameplayState.Gameplay)
                            challengeProgress = ChallengeProgress.InProgress;
                        else if (gameplayState == GameplayState.Finish)
                            challengeProgress = ChallengeProgress.Complete;
                    }
                }

                // This is a separate if rather than else-if, but challengeType can match only one
                // branch, so each frame gets one result.
                if (activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.VS)
                {
                    // A versus challenge stays in progress while the player's time is at or under
                    // the target from the best medal run.
                    if (currentRaceTime <= targetRaceTime)
                    {
                        challengeProgress = ChallengeProgress.InProgress;
                    }
                    else
                    {
                        challengeProgress = ChallengeProgress.Fail;
                    }
                }
                else if (activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
                {
                    // Any crash counted during Gameplay fails the Xtreme challenge at once, and
                    // the run can only finish as Complete with zero crashes.
                    if (gameplayState == GameplayState.Gameplay)
                    {
                        if (crashCount == 0)
                        {
                            challengeProgress = ChallengeProgress.InProgress;
                        }
                        else
                        {
                            challengeProgress = ChallengeProgress.Fail;
                        }
                    }
                    else if (gameplayState == GameplayState.Finish)
                    {
                        if (crashCount == 0)
                        {
                            challengeProgress = ChallengeProgress.Complete;
                        }
                        else
                        {
                            challengeProgress = ChallengeProgress.Fail;
                        }
                    }
                }
            }
        }

        public void isPersonalBestTimeUpdate()
        {
            // The check runs only while the latch is true and a target exists. Dividing by
            // targetRaceTime is safe because 0 is excluded.
            if ((isTargetRaceTime) && (targetRaceTime != 0))
            {
                // Check to see who is faster AI or player
                isTargetTimeDangerMeter = Mathf.Clamp01(currentRaceTime / targetRaceTime);
                if (currentRaceTime <= targetRaceTime)
                {
                    isTargetRaceTime = true;
                }
                else {
                    isTargetRaceTime = false;
                }
            }
        }

        /// <summary>
        /// deltaVar adds to the score, while totalVar is only shown, formatted to one decimal place
        /// in metres.
        /// </summary>
        public void onFrontWheelieEvent(float deltaVar, float totalVar)
        {
            if (gameplayState == GameplayState.Gameplay) {
                frontWheelieDistance += deltaVar;
                string displayText = LocalizationManager.LookUpString("nosewheelietrick");
                displayText = string.Format("{0} {1:F1}m", displayText, totalVar);
                DisplayTrickPopup(displayText, "wheelieF");
                // The score is recomputed only inside Gameplay, so wheelies before the start or
                // after the finish neither count nor show a popup.
                onTrickPointChangeEvent();
            }
        }

        public void onRearWheelieEvent(float deltaVar, float totalVar)
        {
            if (gameplayState == GameplayState.Gameplay) {
                rearWheelieDistance += deltaVar;
                string displayText = LocalizationManager.LookUpString("wheelietrick");
                displayText = string.Format("{0} {1:F1}m", displayText, totalVar);
                DisplayTrickPopup(displayText, "wheelieR");
                onTrickPointChangeEvent();
            }
        }

        /// <summary>
        /// The flip count and popup are limited to Gameplay. The score is still recomputed outside
        /// it, which leaves the total unchanged because no tally moved.
        /// </summary>
        public void onFlipEvent(int concurrentTimesVar)
        {
            if (gameplayState == GameplayState.Gameplay) {
                flipCount++;
                string displayText = LocalizationManager.LookUpString("fliptrick");
                displayText = string.Format("{0} {1}x", displayText, concurrentTimesVar);
                DisplayTrickPopup(displayText, "flip");
            }
            onTrickPointChangeEvent();
        }

        /// <summary>
        /// Adds the event's delta to bigAirTime and shows the running total in seconds, again only
        /// during Gameplay.
        /// </summary>
        public void onBigAirEvent(float deltaVar, float totalVar)
        {
            if (gameplayState == GameplayState.Gameplay) {
                bigAirTime += deltaVar;
                string displayText = LocalizationManager.LookUpString("bigairtrick");
                displayText = string.Format("{0} {1:F1}sec", displayText, totalVar);
                DisplayTrickPopup(displayText, "bigAir");
                onTrickPointChangeEvent();
            }
        }

        /// <summary>
        /// OnEnable does not subscribe this handler, so it runs only when called directly. Each
        /// call is worth 100 points.
        /// </summary>
        public void onBonusPointEvent()
        {
            if (gameplayState == GameplayState.Gameplay)
            {
                bonusPoints += 1;
                string displayText = LocalizationManager.LookUpString("bonuspointstrick");
                displayText = string.Format("{0}", displayText);
                Debug.Log(displayText + ", " + bonusPoints);
                DisplayTrickPopup(displayText, "bonusPoints");
                onTrickPointChangeEvent();
            }
        }

        public void onSpinEvent(int concurrentTimesVar)
        {
            if (gameplayState == GameplayState.Gameplay) {
                spinCount++;
                string displayText = LocalizationManager.LookUpString("spintrick");
                displayText = string.Format("{0} {1}x", displayText, concurrentTimesVar);
                DisplayTrickPopup(displayText, "spin");
                onTrickPointChangeEvent();
            }
        }

        /// <summary>
        /// Every trick popup goes through here with the Standard message type, and the keyword
        /// names the trick kind.
        /// </summary>
        public void DisplayTrickPopup(string displayText, string keywordVar)
        {
            TrickPopup.Display(displayText, keywordVar, TrickPopup.MessageType.Standard);
        }

        /// <summary>
        /// Forwards the crash handler's reset to this class's own listeners without changing any
        /// tally.
        /// </summary>
        public void onCrashReset()
        {
            if (onCrashResetEvent != null)
                onCrashResetEvent();
        }

        /// <summary>
        /// Only crashes during Gameplay are counted, but the trick tallies below are cleared on any
        /// crash.
        /// </summary>
        public void onCrash()
        {
            if (gameplayState == GameplayState.Gameplay) {
                crashCount++;
                Debug.Log("Crashes" + crashCount);
            }

            // After all tallies are zeroed, the recompute at the end makes trickPointCount 0, so a
            // crash loses all trick points gained so far.
            bonusPoints = 0; 
            flipCount = 0; 
            frontWheelieDistance = 0f; 
            rearWheelieDistance = 0f;
            spinCount = 0;
            bigAirTime = 0f;
            
            // Listeners get the crash count before the score recompute runs.
            if (onCrashEvent != null)
                onCrashEvent(crashCount);

            onTrickPointChangeEvent();
        }

        /// <summary>
        /// t is an absolute timestamp, stored as the reference point that later elapsed times are
        /// measured from.
        /// </summary>
        public void onStartTimer(float t)
        {
            startTime = t;
            enableTimer = true;
            gameplayState = GameplayState.Gameplay;
        }

        /// <summary>
        /// Elapsed time for the alt-time helpers: live seconds since the start in Gameplay, the
        /// frozen duration in Finish, and 0 in Pre.
        /// </summary>
        public float getCurrentTime() {
            if (gameplayState == GameplayState.Gameplay) {
                return (Time.time - startTime);
            } else if (gameplayState == GameplayState.Finish) {
                return getRaceTime ();
            }
            return 0f;
        }

        /// <summary>
        /// Converts the absolute stop time into a duration. For example, a start at 100 and a stop
        /// at 142 store 42.
        /// </summary>
        public void onStopTimer(float t)
        {
            endTime = t - startTime;
            enableTimer = false;
            gameplayState = GameplayState.Finish;
        }

        /// <summary>
        /// Success means anything other than Fail, so Pre, InProgress and Complete all return true.
        /// </summary>
        public bool getChallengeSuccess()
        {
            if (challengeProgress == ChallengeProgress.Fail)
            {
                return false;
            }

            return true;
        }

        public float getRaceTime()
        {
            return endTime;
        }

        public int getCrashCount()
        {
            return crashCount;
        }

        public bool getIsBrakeless()
        {
            return isBrakeless;
        }

        /// <summary>
        /// One-way switch: after the first brake press the run no longer counts as brakeless.
        /// </summary>
        public void onBrakePress()
        {
            if (isBrakeless)
                isBrakeless = false;
        }     

        /// <summary>
        /// Refreshes the active challenge first, so the mode-specific start below acts on the
        /// latest selection. Only Reverse, Xtreme and Trick get extra setup.
        /// </summary>
        public void onClickToPlay()
        {
            updateActiveChallenge(); // ensure the activechallenge is up to date ... and by default Story Mode
            if (activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Reverse)
                StoryManager.Instance.reverseTrack ();
            else if (activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
            {
                // itsGoTime is called only when the Xtreme group exists in the scene.
                if (MissionImpossibleGroup.Instance != null) //Ensures this is fired only in the proper game mode! Fixes extremeImpossible wheel shock each time as well!!! 
                    MissionImpossibleGroup.Instance.itsGoTime();
            }
            else if (activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Trick)
            {
                if (TrickGroup.Instance != null) //Ensures this is fired only in the proper game mode!
                    TrickGroup.Instance.itsGoTime();
            }
        }

        /// <summary>
        /// Once the cache holds any entry, it is returned as it is, so isChallengePossible is not
        /// checked again until Start builds a new dictionary.
        /// </summary>
        public Dictionary<StoryManagerCoreClasses.ChallengeTypes, StoryManagerCoreClasses.ChallengeParameters> getChallenges()
        {
            if (potentialChallenges.Count > 0)
            {
                return potentialChallenges;
            }

            // Only these four types are offered, in this order; Trick is not among them.
            List<StoryManagerCoreClasses.ChallengeTypes> challengeTypesVar = new List<StoryManagerCoreClasses.ChallengeTypes>();                
            challengeTypesVar.Add(StoryManagerCoreClasses.ChallengeTypes.VS);
            challengeTypesVar.Add(StoryManagerCoreClasses.ChallengeTypes.Time);
            challengeTypesVar.Add(StoryManagerCoreClasses.ChallengeTypes.Reverse);
            challengeTypesVar.Add(StoryManagerCoreClasses.ChallengeTypes.Xtreme);

            for(int i = 0; i < challengeTypesVar.Count; i++)
            {
                StoryManagerCoreClasses.ChallengeTypes challengeTypeVar = challengeTypesVar[i];
                if (isChallengePossible(challengeTypeVar))
                {
                    StoryManagerCoreClasses.ChallengeParameters challengeParameter = new StoryManagerCoreClasses.ChallengeParameters();

                    if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.VS)
                    {
                        challengeParameter.challengeType = challengeTypeVar;
                        challengeParameter.challengeTypeParameter = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;

                        // A versus challenge races the best medal run: its finish time becomes
                        // both the target and the numeric parameter, and its ghost data is shown.
                        StoryManagerCoreClasses.ChallengeTrackingItem item = StoryManagerUtilities.getBestMedalAchievementData();

                        challengeParameter.challengeTypeParameter = StoryManagerCoreClasses.ChallengeTypeParameter.Value;
                        challengeParameter.numberParameter = item.achievement.finishTime;
                        challengeParameter.finishTime = item.achievement.finishTime;
                        challengeParameter.ghostRaceData = item.achievement.ghostRaceData; // reused in UI to render the ghost demo
                        challengeParameter.displayGhost = true;

                    }
                    else if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Time)
                    {
                        challengeParameter.challengeType = challengeTypeVar;
                        challengeParameter.challengeTypeParameter = StoryManagerCoreClasses.ChallengeTypeParameter.PersonalBest;

                        // A time challenge also takes the best medal finish time as its target,
                        // using the PersonalBest rule in isActiveChallengePossibleUpdate.
                        StoryManagerCoreClasses.ChallengeTrackingItem item = StoryManagerUtilities.getBestMedalAchievementData();
                        challengeParameter.finishTime = item.achievement.finishTime;
                        challengeParameter.ghostRaceData = item.achievement.ghostRaceData; // reused in UI to render the ghost demo
                    }
                    else if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Reverse)
                    {
                        challengeParameter.challengeType = challengeTypeVar;
                        challengeParameter.challengeTypeParameter = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;
                    }
                    else if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
                    {
                        challengeParameter.challengeType = challengeTypeVar;
                        challengeParameter.challengeTypeParameter = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;
                    }
                    // Writing by key means each type appears at most once in the cache.
                    potentialChallenges[challengeTypeVar] = challengeParameter;
                }
            }
            return potentialChallenges;
        }

        /// <summary>
        /// Returns a freshly built ChallengeParameters whatever type is passed in.
        /// </summary>
        public StoryManagerCoreClasses.ChallengeParameters getParametersForChallenge(StoryManagerCoreClasses.ChallengeTypes challengeType)
        {
            StoryManagerCoreClasses.ChallengeParameters defaultChallengeParameters = new StoryManagerCoreClasses.ChallengeParameters();
            return defaultChallengeParameters;
        }

        /// <summary>
        /// The minimum result starts at None. Xtreme raises it to Platinum and also needs the
        /// Xtreme group in the scene, while Time needs the best medal entry to be Complete. VS and
        /// Reverse are held only to the None bar.
        /// </summary>
        public bool isChallengePossible(StoryManagerCoreClasses.ChallengeTypes challengeType)
        {
            StoryManagerCoreClasses.ChallengeTypeParameter challengeTypeParameterVar = StoryManagerCoreClasses.ChallengeTypeParameter.None;

            StoryManagerCoreClasses.ChallengeTrackingItem item = StoryManagerUtilities.getBestMedalAchievementData();

            if (challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
            {
                challengeTypeParameterVar = StoryManagerCoreClasses.ChallengeTypeParameter.Platinum;

                if (MissionImpossibleGroup.Instance == null)
                {
                    return false;
                }
            }
            else if (challengeType == StoryManagerCoreClasses.ChallengeTypes.Time)
            {

                if (item.achievement.state != StoryManagerCoreClasses.CompletionState.Complete)
                {
                    return false;
                }
            }
            // Enum order decides the result: a best result below the required level rules the
            // challenge out.
            if (item.achievement.challengeResult < challengeTypeParameterVar)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes the cache through getChallenges and returns the parameters of a random key. It
        /// needs at least one possible challenge, because an empty key list leaves nothing to
        /// index.
        /// </summary>
        public StoryManagerCoreClasses.ChallengeParameters getRandomChallenge()
        {
            potentialChallenges = getChallenges();
            List<StoryManagerCoreClasses.ChallengeTypes> keyList = new List<StoryManagerCoreClasses.ChallengeTypes>(potentialChallenges.Keys);
            // The int overload of Random.Range excludes its upper bound, so every index from 0 to
            // Count - 1 can be chosen.
            StoryManagerCoreClasses.ChallengeTypes randomKey = keyList[Random.Range(0, keyList.Count)];
            return potentialChallenges[randomKey];
        }

        /// <summary>
        /// Parameterless overload used for crashes; it shakes with a fixed magnitude of 1.
        /// </summary>
        public void OnCameraShakeEvent()
        {
            if (onCameraShake != null)
            {
                onCameraShake(1);
            }
        }

        public void OnCameraShakeWheelImpactEvent(float valueVar)
        {
            
            if (onCameraShake != null)
            {
            }
        }

        /// <summary>
        /// Overload that passes its value straight through as the shake magnitude.
        /// </summary>
        public void OnCameraShakeEvent(float valueVar)
        {
            if (onCameraShake != null)
            {
                onCameraShake(valueVar);
            }
        }
    }
}
