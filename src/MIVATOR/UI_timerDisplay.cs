/*
 * Shows the elapsed time reported by PlayerObserver as minutes, seconds and hundredths, and tints
 * the image and text when a time or reverse challenge nears or passes the bronze medal time. Start
 * reads the medal thresholds for the active scene and the active challenge; after that FixedUpdate
 * refreshes the text every third frame and the colours every updateRate frames. TextColors relies
 * on _timer and _warningTimer as last set by TextUpdate.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static MIVATOR.StoryManagerCoreClasses;
using UnityEngine.UI;
using System.Text;

namespace MIVATOR
{
    public class UI_timerDisplay : MonoBehaviour
    {

        public Color defaultColor;
        public Color warningColorA;
        public Color warningColorB;

        public Image image;

        bool gameOver;
        private float blinkDuration = 0.5f;


        private TextMeshProUGUI _timerText;
        private string _displayText;
        private int _minutes;
        private int _seconds;
        private int _miliseconds;

        public float _timer;
        public float _warningTimer;

        private ChallengeParameters activeChallenge;
        int updateRate = 10;

        int timeStep;
        private float timeThresholdPlatinum;
        private float timeThresholdGold;
        private float timeThresholdSilver;
        private float timeThresholdBronze;


        public float updateTimer;
        public float updateTimerBase;
        public float scaleValue;

        private StringBuilder stringBuilder;

        // Use this for initialization
        void Start()
        {
            // One builder is reused so each text refresh avoids building a new string through
            // concatenation.
            stringBuilder = new StringBuilder("00:00:00");

            _timerText = this.GetComponent<TextMeshProUGUI>();

            gameOver = false;
            SetTimeThresholds();
        }

        public void SetTimeThresholds()
        {
            string sceneName;
            sceneName = SceneManager.GetActiveScene().name;

            LevelDataItem level = StoryManager.GetLevelDataFromSceneName(sceneName);

            activeChallenge = UnitySingleton<StoryManager>.Instance.getActiveChallenge();

            timeThresholdPlatinum = level.medalThresholds.getPlatinumTime();
            timeThresholdGold = level.medalThresholds.getGoldTime();
            timeThresholdSilver = level.medalThresholds.getSilverTime();
            timeThresholdBronze = level.medalThresholds.getBronzeTime();
        }

        public void TextColors()
        {
            // Past the bronze time takes precedence over the warning. Example with bronze at 60: a
            // timer of 57 gives a warning value of 61, so colour A; a timer of 61 gives colour B.
            if (activeChallenge.challengeType == ChallengeTypes.Time || activeChallenge.challengeType == ChallengeTypes.Reverse )
            {
                if (_timer > timeThresholdBronze)
                {
                    Color hue = warningColorB;
                    image.color = hue;
                    _timerText.color = hue;
                }
                else if (_warningTimer > timeThresholdBronze)
                {
                    Color hue = warningColorA;
                    image.color = hue;
                    _timerText.color = hue;
                }
            }
        }

        public void TextUpdate()
        {
           _timer = UnitySingleton<PlayerObserver>.Instance.getCurrentTime();
           // The warning window is blinkDuration × 8 = 4 seconds before the bronze time.
           _warningTimer = _timer + blinkDuration * 8;

            TimeSpan t = TimeSpan.FromSeconds(_timer);

            stringBuilder.Length = 0;
            // Milliseconds / 10 yields hundredths: 75.43 s shows as 01:15:43. Hours are not shown.
            stringBuilder.AppendFormat("{0:00}:{1:00}:{2:00}", t.Minutes, t.Seconds, t.Milliseconds / 10);
            _timerText.text = stringBuilder.ToString();
        }

        private void FixedUpdate() 
        { 
            // Time.frameCount counts rendered frames, so this test depends on which rendered frame
            // a fixed step falls in, not on how many fixed steps have run.
            if (Time.frameCount % 3 == 0) //update every 3 frames
                { 
                TextUpdate(); 
                }            

            if (Time.frameCount % updateRate == 0) //update every updateRate
            {
            TextColors();
            }
                
        }

  
    }
}
