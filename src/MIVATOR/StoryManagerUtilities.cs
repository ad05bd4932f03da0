/*
    StoryManagerUtilities.cs
    This will essentially be holding all the uncategorized helper functions that gets rid
    of some of the bloat on the tracks.
    These methods and functions will be added as new features gets built.
*/
using UnityEngine;
using System.Collections.Generic;


using System;
using System.Linq;


using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine.SceneManagement;

namespace MIVATOR
{
    /// <summary>
    /// Static helpers for the end of a run. They read the run's results from PlayerObserver and
    /// score and medal them against the active scene's level thresholds. They also update the
    /// stored challenge tracking data and switch menu panels.
    /// </summary>
    public class StoryManagerUtilities : MonoBehaviour
    {
        /*
            Return the time the level requires to earn gold medal later
        */

        static public float getBestMedalTime()
        {
            // The three best-medal getters share this lookup: active scene name, then its level
            // data, then the stored tracking item for that track's Time challenge, whichever
            // challenge is active.
            string sceneName = SceneManager.GetActiveScene().name;
            StoryManagerCoreClasses.LevelDataItem levelData = StoryManager.GetLevelDataFromSceneName(sceneName);

            StoryManagerCoreClasses.ChallengeTrackingItem currentData = TrackDataManager.GetChallengeDataFromTrack(levelData.track, 
                                                        StoryManagerCoreClasses.ChallengeTypes.Time);
            // Returns the finish time kept in the stored best Time achievement.
            return currentData.achievement.finishTime;
        }

        static public float getBestMedalRank()
        {
            string sceneName = SceneManager.GetActiveScene().name;
            StoryManagerCoreClasses.LevelDataItem levelData = StoryManager.GetLevelDataFromSceneName(sceneName);

            StoryManagerCoreClasses.ChallengeTrackingItem currentData = TrackDataManager.GetChallengeDataFromTrack(levelData.track, 
                                                        StoryManagerCoreClasses.ChallengeTypes.Time);
            // Reads the same Time-challenge record as above and returns its stored rank score
            // instead.
            return currentData.achievement.rank;
        }  

        // need this for adding the speed in the ghost race script to display speed
        static public StoryManagerCoreClasses.ChallengeTrackingItem getBestMedalAchievementData()
        {
            string sceneName = SceneManager.GetActiveScene().name;
            StoryManagerCoreClasses.LevelDataItem levelData = StoryManager.GetLevelDataFromSceneName(sceneName);

            StoryManagerCoreClasses.ChallengeTrackingItem currentData = TrackDataManager.GetChallengeDataFromTrack(levelData.track, 
                                                        StoryManagerCoreClasses.ChallengeTypes.Time);
            // Returns the whole Time-challenge tracking item, so callers can read fields beyond
            // time and rank.
            return currentData;
        }  


        /// <summary>
        /// Scores the run and picks a medal and reward. It then updates the stored tracking item's
        /// personal best and reward history, starts a background save and posts the payout.
        /// </summary>
        static public void onFinishTrack()
        {
            string sceneName;
            sceneName = SceneManager.GetActiveScene().name;

            StoryManagerCoreClasses.LevelDataItem levelData = StoryManager.GetLevelDataFromSceneName(sceneName);

            // The challenge being played comes from StoryManager, while the track comes from the
            // active scene's level data.
            StoryManagerCoreClasses.ChallengeParameters challenge = UnitySingleton<StoryManager>.Instance.getActiveChallenge();

            //fitting with things 

            List<StoryManagerCoreClasses.ChallengeTypes> allCompletedChallenges = new List<StoryManagerCoreClasses.ChallengeTypes>();
            allCompletedChallenges.Add(challenge.challengeType);
            StoryManagerCoreClasses.ChallengeTypes challengeTypeVar = challenge.challengeType;

            // Starts empty and only ever receives the reward difference computed further down.
            // This value is what gets posted as earned.
            StoryManagerCoreClasses.Reward rewardOffer = new StoryManagerCoreClasses.Reward();                                          

            // These getters fall back to 0 or false when no PlayerObserver exists, which makes the
            // rank 0 and the run a failure.
            float finishTime = StoryManagerUtilities.getFinishTime();
            int penalties = StoryManagerUtilities.getCrashCount();
            bool isBrakelessVar = StoryManagerUtilities.getIsBrakeless();
            int trickPointsVar = StoryManagerUtilities.getTrickPoints();
            bool challengeSuccessVar = StoryManagerUtilities.getChallengeSuccess();

            // Convert.ToSingle turns the success flag into 1 or 0, so a failed challenge always
            // scores 0. A computed rank of 850000 with success false becomes 0.
            float newChallengeScore = StoryManagerUtilities.calculateRank(challengeTypeVar,
                                                                          finishTime,
                                                                          penalties,
                                                                          levelData,
                                                                          trickPointsVar,
                                                                          isBrakelessVar) * System.Convert.ToSingle(challengeSuccessVar);

            // get tracking data
            StoryManagerCoreClasses.ChallengeTrackingItem currentData = TrackDataManager.GetChallengeDataFromTrack(levelData.track, challengeTypeVar);

            // A failed run keeps Complete; only a successful run is graded by calculateMedal.
            StoryManagerCoreClasses.ChallengeTypeParameter medalAchieved = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;

            if( challengeSuccessVar ){
                medalAchieved = StoryManagerUtilities.calculateMedal(levelData, 
                                                                    challengeTypeVar, 
                                                                    finishTime, 
                                                                    penalties,
                                                                    trickPointsVar);
            }

            Debug.Log("calculateMedal:" + medalAchieved.ToString() );

    
            // The reward is looked up from the track type, the challenge type and the medal just
            // chosen.
            StoryManagerCoreClasses.Reward medalReward = StoryManager.GetRewardsForChallenge(levelData.track.trackType, challenge.challengeType, medalAchieved).reward;
            GhostRaceUtilities.GhostRaceData ghostDataVar = null;

            // converting and faking challenge parameters
            StoryManagerCoreClasses.ChallengeParameters newChallengeData = new StoryManagerCoreClasses.ChallengeParameters();
            // The new achievement record copies the challenge definition, then takes this run's
            // medal, results and score.
            newChallengeData.challengeType          = challenge.challengeType; 
            newChallengeData.challengeTypeParameter = challenge.challengeTypeParameter;
            newChallengeData.numberParameter        = challenge.numberParameter;

            newChallengeData.state  = StoryManagerCoreClasses.CompletionState.Complete; 
            newChallengeData.reward = medalReward;

            // reward payment
            newChallengeData.tricks = trickPointsVar;
            newChallengeData.challengeResult = medalAchieved;
            newChallengeData.finishTime = finishTime;
            newChallengeData.penalties  = penalties;
            newChallengeData.isBrakeless = isBrakelessVar;
            // calculate ranking across different games 
            newChallengeData.rank = newChallengeScore;
            newChallengeData.ghostRaceData = ghostDataVar;// set as null for now
 

            bool isNewPersonalBest = false;

            // The comparison is inclusive, so a run equal to the stored rank also replaces it. A
            // failed run scoring 0 against a stored rank of 0 counts as a personal best.
            if (newChallengeScore >= currentData.achievement.rank)
            {
                //news best rank count
                isNewPersonalBest = true;
            }

            newChallengeData.isPersonalBest = isNewPersonalBest;
            if (isNewPersonalBest == true)
            {
                // then replace old data with new achievement data
                currentData.achievement = newChallengeData;
            }

            // setting recent payout
            // initialized the prev lifetime value, which is increased by the new awarded value
            StoryManagerCoreClasses.Reward prevLifetimeValue = currentData.rewardHistory;
            //Calculate delta between rewards
            StoryManagerCoreClasses.Reward diffReward = new StoryManagerCoreClasses.Reward();
            // The payout is what RewardDiff returns for the lifetime history against this run's
            // reward, not the full medal reward.
            diffReward = diffReward.RewardDiff(currentData.rewardHistory,newChallengeData.reward); 

            rewardOffer.AddAward( diffReward);       


            // The history is raised with RewardMax only after the difference was taken. Doing it
            // first would take the difference against an already updated history.
            prevLifetimeValue = prevLifetimeValue.RewardMax(prevLifetimeValue,newChallengeData.reward);         
            currentData.rewardHistory = prevLifetimeValue;

            //Save away a recent payout
            currentData.recentPayout = rewardOffer;

            // Adds the record to the recent achievements whether or not it became the personal
            // best.
            currentData.addRecentAchievement(newChallengeData);

            // save data asynchronouse
            UnitySingleton<StoryManager>.Instance.StartCoroutine( UnitySingleton<StoryManager>.Instance.saveTrackDataInBackground(levelData, currentData) );

            // report the finished level to analytics
            GameAnalytics.FinishLevel(finishTime, newChallengeScore);

            // Posts only the difference-based payout. The save above runs as a coroutine on the
            // StoryManager instance, because these static helpers have no MonoBehaviour instance
            // of their own to start one.
            TransactionManager.PostLevelEarnRewards(rewardOffer);
        }

        // use this for calculating which medal you need to earn
        // which gets passed in as a StoryManagerCoreClasses.ChallengeTypeParameter object


        static public StoryManagerCoreClasses.ChallengeTypeParameter calculateMedal(StoryManagerCoreClasses.LevelDataItem levelData, StoryManagerCoreClasses.ChallengeTypes challengeTypeVar, float finishTime, int crashCount, int trickPoints)
        {
            // default result, always set as complete
            StoryManagerCoreClasses.ChallengeTypeParameter returnValue = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;

            // check switch cases for challenge parameters

            if ((challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Time) ||
                (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Reverse))
            {

                // code for calculating time and medal
                if ((finishTime <= levelData.medalThresholds.timePlaninum) && (crashCount == 0))
                {
                    // Tiers are tested from best to worst, and the first match wins. Crash limits
                    // are 0 for Platinum and Gold, up to 3 for Silver and up to 5 for Bronze.
                    returnValue = StoryManagerCoreClasses.ChallengeTypeParameter.Platinum;

                }
                else if ((finishTime <= levelData.medalThresholds.getGoldTime()) && (crashCount == 0))
                {
                    // Example: a time inside the gold threshold with 1 crash skips Gold. It gets
                    // Silver if it is also within the silver time.
                    returnValue = StoryManagerCoreClasses.ChallengeTypeParameter.Gold;
                }
                else if ((finishTime <= levelData.medalThresholds.getSilverTime()) && (crashCount <= 3))
                {
                    returnValue = StoryManagerCoreClasses.ChallengeTypeParameter.Silver;
                }
                else if ((finishTime <= levelData.medalThresholds.getBronzeTime()) && (crashCount <= 5))
                {
                    // A run that fits the bronze time but has 6 or more crashes falls through to
                    // Complete.
                    returnValue = StoryManagerCoreClasses.ChallengeTypeParameter.Bronze;
                }
                else
                {
                    // if criteria not met, assign complete as default value
                    returnValue = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;
                }


            }
            else if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Trick)
            {
                // trick challenges always count as complete
                returnValue = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;

            }
            else if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
            {
                // Xtreme uses a fixed 120-second limit instead of the level thresholds: 120
                // seconds or less with no crash gives Platinum, anything else Complete.
                if ((finishTime <= 120f) && (crashCount == 0))
                {
                    returnValue = StoryManagerCoreClasses.ChallengeTypeParameter.Platinum;

                }
                else
                {
                    returnValue = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;
                }

            }

            // Challenge types matching no branch keep the default Complete.
            return returnValue;
        }

        /// <summary>
        /// Makes a deep copy by serializing the item with BinaryFormatter into a memory stream,
        /// rewinding it and deserializing. Every type reachable from the item must be marked
        /// Serializable, or Serialize throws a SerializationException.
        /// </summary>
        static public StoryManagerCoreClasses.ChallengeTrackingItem copyChallengeTrackingItem(StoryManagerCoreClasses.ChallengeTrackingItem var)
        {
     IFormatter formatter = new BinaryFormatter();
     Stream stream = new MemoryStream();
     using (stream)
     {
       formatter.Serialize(stream, var);
       // Rewinding is required because Deserialize reads from the current position, which sits at
       // the end after Serialize.
       stream.Seek(0, SeekOrigin.Begin);
       return (StoryManagerCoreClasses.ChallengeTrackingItem) formatter.Deserialize(stream);
     }
        }



        /*
            This calculateRank function is responsible for calculating the rank based on the finish
            time, crash count, and other variables.
            The rank is calculated with a weighted sum, as there are many different factors, such as
            crashes, time taken, etc.
        */
        static public float calculateRank(StoryManagerCoreClasses.ChallengeTypes challengeVar, float finishTime, int penalties, StoryManagerCoreClasses.LevelDataItem levelData, int trickPointsVar, bool brakelessVar)
        {
            // A zero time yields rank 0 before any weights apply. Zero is also what getFinishTime
            // returns when no PlayerObserver exists.
            if (finishTime == 0)
            {
                return 0.0f;
            }

            // rankTime comes from calculateRankTime and lies between 0 and 5/6.
            float rankTime = calculateRankTime(levelData,finishTime,penalties);

            // Each component lies between 0 and 1. Brakeless gives 1 or 0. Penalties give 0.1 to
            // the power of their count, so 0 penalties give 1 and 2 give 0.01.
            float scoreBrakes = (brakelessVar == true) ? 1f : 0;
            float scorePenalties = 1f * Mathf.Pow(0.1f, penalties);
            // Trick points are divided by 1000, squared and clamped, so 500 points give 0.25 and
            // 1000 or more give 1.
            float scoreTrick = Mathf.Clamp01(Mathf.Pow(trickPointsVar / 1000f, 2));
            // the score is multiplied by 1 million so it
            // does not get rounded down too much.
            float score = 0f;

            // flat score, primarily for time challenges over reverse or trick
            if ((challengeVar == StoryManagerCoreClasses.ChallengeTypes.Time) ||
                (challengeVar == StoryManagerCoreClasses.ChallengeTypes.Reverse))
            {

                float P =  0.1f;
                float B =  0.1f;
                float C =  0.1f;
                float T =  0.7f;

                // Time and Reverse weights sum to 1, with 0.7 on time. Example: no penalties,
                // brakes used, 500 trick points and rankTime 0.5 give 0.1 + 0 + 0.025 + 0.35 =
                // 0.475, which is scaled later to 475000.
                score = (P * scorePenalties) + (B * scoreBrakes) + (C * scoreTrick) + (T * rankTime);

                // incremental scoring
                if (penalties > 6)
                {
                    int incrementalPenalty = Mathf.Max(0, penalties-6);
                    // Beyond six penalties, each extra one multiplies the score by 0.1 again, on
                    // top of scorePenalties. For example, 8 penalties multiply it by 0.01.
                    score *= Mathf.Pow(0.1f, incrementalPenalty);
                }
            }

                // flat score, primarily for trick challenges over reverse or time
            if (challengeVar == StoryManagerCoreClasses.ChallengeTypes.Trick)
            {

                float P =  0.1f;
                float B =  0.1f;
                float C =  0.7f;
                float T =  0.1f;

                // Trick weights put 0.7 on the trick component and only 0.1 on time.
                score = (P * scorePenalties) + (B * scoreBrakes) + (C * scoreTrick) + (T * rankTime);

                // incremental scoring
                if (penalties > 6)
                {
                    int incrementalPenalty = Mathf.Max(0, penalties-6);
                    score *= Mathf.Pow(0.1f, incrementalPenalty);
                }
            }

                // flat score, primarily for penalties in xtreme challenges
            if (challengeVar == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
            {

                float P =  0.7f;
                float B =  0.1f;
                float C =  0.1f;
                float T =  0.1f;

                // Xtreme weights put 0.7 on the penalty component, so clean runs dominate.
                score = (P * scorePenalties) + (B * scoreBrakes) + (C * scoreTrick) + (T * rankTime);

                // xtreme is not completed if over 120 
                if (finishTime >= 120f)
                {
                    // A time of 120 seconds or more zeroes the Xtreme score before the penalty
                    // step.
                    score = 0f;
                }

                // incremental scoring
                if (penalties > 6)
                {
                    int incrementalPenalty = Mathf.Max(0, penalties - 6);
                    score *= Mathf.Pow(0.1f, incrementalPenalty);
                }
            }


            // The 1,000,000 factor turns the weighted fraction into a large score. Any challenge
            // type not handled above stays 0.
            score *= 1000000f;

            return score;
        }

        /// <summary>
        /// Builds a time score from five bands, each worth up to 60000 points (360000 / 6), then
        /// divides by 360000. The result therefore runs from 0 to 5/6.
        /// </summary>
        static public float calculateRankTime(StoryManagerCoreClasses.LevelDataItem levelData, float finishTime, int penalties)
        {
            float scoreBaseTime = 0f;
            scoreBaseTime *=  Mathf.Pow(0.10f, penalties);

            float scoreGreater = 0;
            float scoreGreaterDelta = 360000 * (1f/6f);
            float intervalLowerBound = levelData.medalThresholds.getBronzeTime();
            float intervalUpperBound = 600f;
            // this formula is hard to figure out, we need to make it linear weight to scale points with time taken.
            float intervalNormal =  1f - (Mathf.Clamp(finishTime,intervalLowerBound,intervalUpperBound) - intervalLowerBound)/(intervalUpperBound-intervalLowerBound);

            // Base band: 1 at or below the bronze time, falling linearly to 0 at 600 seconds.
            // Bronze 100 and finish 350 give 1 - 250/500 = 0.5, so 30000 points.
            scoreGreater += intervalNormal * scoreGreaterDelta;

            // Each further band counts only when the finish time and penalty count also meet that
            // medal's limits, so faster and cleaner runs collect more bands.
            if (finishTime <= levelData.medalThresholds.timePlaninum && penalties == 0)
            {
                // Inside platinum, the band falls from 1 at zero seconds to 0 at the platinum
                // time.
                intervalNormal = 1f - (finishTime) / (levelData.medalThresholds.timePlaninum);

                scoreGreater += intervalNormal * scoreGreaterDelta;
            }

            if (finishTime <= levelData.medalThresholds.getGoldTime() && penalties == 0)
            {
                intervalLowerBound = levelData.medalThresholds.timePlaninum;
                intervalUpperBound = levelData.medalThresholds.getGoldTime();

                // Each medal band is normalized between the next faster threshold and its own,
                // after clamping, so a time below the lower bound gives the full 1.
                intervalNormal = 1f - (Mathf.Clamp(finishTime,intervalLowerBound,intervalUpperBound) - intervalLowerBound)/(intervalUpperBound-intervalLowerBound);
              
                scoreGreater += intervalNormal * scoreGreaterDelta;
            }

            if (finishTime <= levelData.medalThresholds.getSilverTime() && penalties <= 3)
            {
                intervalLowerBound = levelData.medalThresholds.getGoldTime();
                intervalUpperBound = levelData.medalThresholds.getSilverTime();
                
                intervalNormal = 1f - (Mathf.Clamp(finishTime,intervalLowerBound,intervalUpperBound) - intervalLowerBound)/(intervalUpperBound-intervalLowerBound);

                scoreGreater += intervalNormal * scoreGreaterDelta;
            }


            if (finishTime <= levelData.medalThresholds.getBronzeTime() && penalties <= 5)
            {
                intervalLowerBound = levelData.medalThresholds.getSilverTime();
                intervalUpperBound = levelData.medalThresholds.getBronzeTime();

                intervalNormal = 1f - (Mathf.Clamp(finishTime,intervalLowerBound,intervalUpperBound) - intervalLowerBound)/(intervalUpperBound-intervalLowerBound);
              
                // Example with thresholds 40, 50, 60 and 80, a finish of 55 and 2 penalties. Base
                // gives 1, platinum and gold are skipped, silver gives 1 - 5/10 = 0.5 and bronze
                // gives 1 after clamping to 60. That totals 2.5 × 60000 / 360000 ≈ 0.417.
                scoreGreater += intervalNormal * scoreGreaterDelta;
            }

            float finishRank =  (scoreBaseTime + scoreGreater) ;
            
            return (finishRank = finishRank/360000);
        }

        /// <summary>
        /// Returns 0 when no PlayerObserver instance exists. The sibling getters below use the same
        /// guard with 0 or false.
        /// </summary>
        static public int getTrickPoints()
        {
            if (PlayerObserver.Instance != null)
            {
                return PlayerObserver.Instance.getTrickPoints();
            }
            else
            {
                return 0;
            }

        }
        static public int getCrashCount()
        {
            if (PlayerObserver.Instance != null)
            {
                return PlayerObserver.Instance.getCrashCount();
            }
            else
            {
                return 0;
            }
        }

        static public bool getIsBrakeless()
        {
            if (PlayerObserver.Instance != null)
            {
                return PlayerObserver.Instance.getIsBrakeless();
            }
            else
            {
                return false;
            }
        }

        static public bool getChallengeSuccess()
        {
            if (PlayerObserver.Instance != null)
            {
                return PlayerObserver.Instance.getChallengeSuccess();
            }
            else
            {
                return false;
            }
        }

        static public float getFinishTime()
        {
            if (PlayerObserver.Instance != null)
            {
                return PlayerObserver.Instance.getRaceTime();
            }
            else
            {
                // This 0 is what makes calculateRank return 0 when no observer is present.
                return 0f;
            }
        }

        static public void disableGameplayScreen()
        {
            // Both panel helpers do nothing when no MenuSystem instance exists.
            if (MenuSystem.Instance != null)
            {
                MenuSystem.Instance.DisablePanelByName("Gameplay");
            }
        }

        static public void enableFinishScreen()
        {
            if (MenuSystem.Instance != null)
            {
                float fadeInTime = 0f;
                // The finish panel is opened with a 0 fade-in time.
                MenuSystem.Instance.GoToMenuByPanelName("FinishLevel", fadeInTime);
            }
        }

        static public void enableGameplayControls(bool state)
        {
            // Does nothing when no InputComponent instance exists.
            if (InputComponent.Instance != null)
            {
                InputComponent.Instance.EnableGameplayControls(state);
            }
        }

        static public string prefsTrackIDLookup(StoryManagerCoreClasses.TrackItem trackItemVar)
        {
            // The key joins the location and track type names with an underscore: location A with
            // type B gives "A_B". Each location and track type pair therefore keeps its own saved
            // value.
            return trackItemVar.locationMap.ToString() + "_" + trackItemVar.trackType.ToString();
        }
        static public StoryManagerCoreClasses.IndexID getPreviouslyClickedTrack(StoryManagerCoreClasses.TrackItem trackItemVar)
        {
            // Without a saved key, IndexID._001 is the default. The stored int is cast back to
            // IndexID.
            return (StoryManagerCoreClasses.IndexID)PlayerPrefs.GetInt(prefsTrackIDLookup(trackItemVar), (int)StoryManagerCoreClasses.IndexID._001);
        }

        /// <summary>
        /// Returns true when the button is locked. Time is always open, Trick needs Bronze or
        /// better in Time, Reverse needs it in Time and a finished Trick run, and Xtreme needs it in Reverse. This
        /// relies on the ChallengeTypeParameter order.
        /// </summary>
        static public bool GetLockStatusForChallengeBG(StoryManagerCoreClasses.TrackItem trackItemVar, StoryManagerCoreClasses.ChallengeTypes challengeTypeVar)
        {
			// Debug.isDebugBuild is false in non-development player builds, so those always apply
			// the rules below even in dev mode.
			if (Debug.isDebugBuild && StoryManager.GetDevMode()) { return false;}

			// All three stored results are read up front, even when the requested type needs none
			// of them.
			StoryManagerCoreClasses.ChallengeTypeParameter lockStatus_Time =   TrackDataManager.GetChallengeDataFromTrack(trackItemVar, StoryManagerCoreClasses.ChallengeTypes.Time).achievement.challengeResult;
			StoryManagerCoreClasses.ChallengeTypeParameter lockStatus_Trick =  TrackDataManager.GetChallengeDataFromTrack(trackItemVar, StoryManagerCoreClasses.ChallengeTypes.Trick).achievement.challengeResult;
			StoryManagerCoreClasses.ChallengeTypeParameter lockStatus_Reverse =TrackDataManager.GetChallengeDataFromTrack(trackItemVar, StoryManagerCoreClasses.ChallengeTypes.Reverse).achievement.challengeResult;
            
			bool lockStatus_Button = true; // start off with locked

			if (challengeTypeVar ==StoryManagerCoreClasses.ChallengeTypes.Time) {

				lockStatus_Button = false; //Time is always unlocked
			}
			else if (challengeTypeVar==StoryManagerCoreClasses.ChallengeTypes.Trick) {

				if (lockStatus_Time >= StoryManagerCoreClasses.ChallengeTypeParameter.Bronze) {

					lockStatus_Button = false;
				}
			}
			else if (challengeTypeVar==StoryManagerCoreClasses.ChallengeTypes.Reverse) {

				// Reverse also accepts a Trick result of Complete or anything ordered above it.
				if (lockStatus_Time >= StoryManagerCoreClasses.ChallengeTypeParameter.Bronze && lockStatus_Trick >= StoryManagerCoreClasses.ChallengeTypeParameter.Complete ) {

					lockStatus_Button = false;
				}
			}
            else if (challengeTypeVar==StoryManagerCoreClasses.ChallengeTypes.Xtreme) {

                if (lockStatus_Reverse >= StoryManagerCoreClasses.ChallengeTypeParameter.Bronze ) {

                    lockStatus_Button = false;
                }
            }

			// Challenge types outside the four branches stay locked.
			return lockStatus_Button;

        }

    }
}
