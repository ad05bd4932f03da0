/*
 * Several instances, each given one role by controlType, edit a single replay window held in
 * static fields: a start, an end and a current time between 0 and the player observer's max time.
 * Start picks mouse or touch input, wires the TakeGif button and centres the window on the
 * observer's alternate time. Update turns single-finger drags over the control into moves of the
 * whole window, the current time or one edge. It runs validateTimes after each change and passes
 * the result to the observer. onClickCaptureGif hands the window to the pause camera handler for
 * recording.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MIVATOR
{
    public class PauseReplayTimeController : MonoBehaviour
    {

        public ControlType controlType;

        /// <summary>
        /// Static, so every control shares one window, and each instance's Start resets it through
        /// syncWithPlayerObserver.
        /// </summary>
        public static float playbackCurrentTime;
        public static float playbackStart;
        public static float playbackEnd;

        public static float playbackSpeed = 1;
        public static float playbackDuration = 5;

        public static bool isPlaying = false;
        public static float playInitTime;

        public RectTransform uiControl;

        /// <summary>
        /// Turns a drag across the full control width into seconds for Scrub, SetIn and SetOut; the
        /// play-direction controls do not use it.
        /// </summary>
        public float multiplier;

        [System.Serializable]

        public enum ControlType
        {
            Scrub,
            PlayForward,
            PlayBackwards,
            SetIn,
            SetOut,

            Play,
            TakeGif,

            TimeDisplay
        }
        float timeDelta;
        public InputHelperClass.MouseWrapperClass touchInput;
        public void Start()
        {

            if (Application.isEditor)
            {
                touchInput = new InputHelperClass.MouseWrapperClass();
            }
            else
            {
                touchInput = new InputHelperClass.TouchWrapperClass();
            }

            Button button = GetComponent<Button>();
            if (controlType == ControlType.Play)
            {
                isPlaying = false;
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => onPressPlay());
            }
            if (controlType == ControlType.TakeGif)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => onClickCaptureGif());
            }

            if (controlType == ControlType.TimeDisplay)
            {
          
            }

            syncWithPlayerObserver();

            setDisplayText(playbackDuration);
        }

        public static void setDisplayText(float time)
        {


        }

        public static void setDisplayText(float start, float end)
        {


        }

        public void OnDisable()
        {


        }

        public void onPressPlay()
        {
          
        }

        void Update()
        {
            touchInput.update();

            // Once the game runs at exactly full speed again, a pending playback is dropped and
            // both the current time and the observer's alternate time jump to the max time.
            if (Time.timeScale == 1 && isPlaying)
            {
                isPlaying = false;
                playbackCurrentTime = PlayerObserver.Instance.getMaxTime();
                PlayerObserver.Instance.setAltTimeManually(playbackCurrentTime);
                Debug.Log("GAMEPLAY RESUME");
            }



            // Each branch needs the touch to have started over this control, so a drag that begins
            // elsewhere and crosses it is ignored.
            if (InputHelperClass.IsOverSwipeBounds(uiControl, touchInput.startPosition))
            {
                if (controlType == ControlType.Scrub)
                {
                    if (touchInput.phase == TouchPhase.Moved && touchInput.touchCount == 1)
                    {
                        timeDelta = (touchInput.deltaPosition.x / uiControl.rect.width) * multiplier;
                        // Both edges shift equally but validateTimes clamps them separately: with
                        // max 10, start 6 and end 10, a +1 shift gives start 7 and end 10.
                        playbackStart += timeDelta;
                        playbackEnd += timeDelta;
                        validateTimes();

                        PlayerObserver.Instance.addAltTimeOffset(-timeDelta);
                        setDisplayText(playbackCurrentTime);
                    }
                }
                if (controlType == ControlType.PlayForward || controlType == ControlType.PlayBackwards)
                {
                    if (touchInput.phase == TouchPhase.Moved && touchInput.touchCount == 1)
                    {
                        // Only the fact that the finger moved matters, not how far; the current
                        // time moves by the frame's real duration, so one second of held motion is
                        // one second of replay.
                        timeDelta = (Time.unscaledDeltaTime) * ((ControlType.PlayForward == controlType) ? 1 : -1);
                        playbackCurrentTime += timeDelta;
                        validateTimes();

                        PlayerObserver.Instance.setAltTimeManually(playbackCurrentTime);
                        setDisplayText(playbackCurrentTime);
                    }
                }
                if (controlType == ControlType.SetIn || controlType == ControlType.SetOut)
                {
                    if (touchInput.phase == TouchPhase.Moved && touchInput.touchCount == 1)
                    {

                        // Unlike Scrub, this also scales by unscaledDeltaTime, so the same drag
                        // distance moves an edge far less.
                        float pointOffset = (touchInput.deltaPosition.x / uiControl.rect.width) * Time.unscaledDeltaTime * multiplier;

                        if (controlType == ControlType.SetIn)
                        {
                            playbackStart += pointOffset;
                            pointOffset = playbackStart;
                        }
                        else
                        {
                            playbackEnd += pointOffset;
                            pointOffset = playbackEnd;
                        }
                        // validateTimes may swap start and end, so the edited point is read again
                        // afterwards instead of using the value stored in pointOffset.
                        validateTimes();

                        if (controlType == ControlType.SetIn)
                        {
                            // Sets the observer's alternate time to the edited edge, read after
                            // the possible swap.
                            PlayerObserver.Instance.setAltTimeManually(playbackStart);

                        }
                        else
                        {
                            PlayerObserver.Instance.setAltTimeManually(playbackEnd);
                        }
                        playbackDuration = playbackEnd - playbackStart;
                        setDisplayText(playbackStart, playbackEnd);
                    }
                }
            }
        }

        public void syncWithPlayerObserver()
        {
            Debug.Log("syncWithPlayerObserver");
            playbackCurrentTime = PlayerObserver.Instance.getAltTime();
            // playbackEnd briefly holds the max time so that the next steps can cap the window's
            // end with it.
            playbackEnd = PlayerObserver.Instance.getMaxTime();
            playbackDuration = 5;
            playbackSpeed = 1;


            playbackStart = Mathf.Max(0, playbackCurrentTime - playbackDuration / 2);
            playbackEnd = Mathf.Min(playbackEnd, playbackCurrentTime + playbackDuration / 2);

            float windowDuration = playbackEnd - playbackStart;

            if (windowDuration < playbackDuration)
            {
                float shortfall = playbackDuration - windowDuration;
                // Shortfall at the start moves the end forward, up to the max time. At current time
                // 1 the end goes from 3.5 to 5.
                playbackEnd = Mathf.Min(PlayerObserver.Instance.getMaxTime(), playbackEnd + shortfall);
                windowDuration = playbackEnd - playbackStart;
                shortfall = playbackDuration - windowDuration;

                // Near the max time, the end cannot grow, so the start takes the rest: with max 10
                // and current 9, the window 6.5–10 stays at end 10, and the start drops by 1.5 to
                // 5. If the max time is below 5, the result is 0 to max.
                if (windowDuration < playbackDuration)
                {
                    playbackStart = Mathf.Max(0, playbackStart - shortfall);
                }
            }
        }

        public void validateTimes()
        {
            // Keeps start, end and current within 0 and the max time, with start not above end;
            // each edit path runs this before sending times to the observer.
            playbackEnd = Mathf.Clamp(playbackEnd, 0, PlayerObserver.Instance.getMaxTime());
            playbackStart = Mathf.Clamp(playbackStart, 0, PlayerObserver.Instance.getMaxTime());
            if (playbackStart > playbackEnd)
            {
                float start = playbackStart;
                playbackStart = playbackEnd;
                playbackEnd = start;
            }
            playbackCurrentTime = Mathf.Clamp(playbackCurrentTime, 0, PlayerObserver.Instance.getMaxTime());
        }

        public void onClickCaptureGif()
        {
            isPlaying = false;
            Debug.Log(playbackCurrentTime + ", " + playbackStart + ", " + playbackEnd);
            // Clearing isPlaying first keeps Update's resume branch from resetting the times; the
            // window is then clamped and ordered right before it is handed over.
            validateTimes();
			UnitySingleton<PauseCameraHandler>.Instance.playbackForGifRecording(playbackCurrentTime, playbackStart, playbackEnd, playbackSpeed);
        }


    }
}
