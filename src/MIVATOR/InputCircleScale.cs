using System;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    public class InputCircleScale : MonoBehaviour
    {
        public RectTransform thumbRT;
        RectTransform thumbParentRT;
        InputComponent.JoystickState leftJoystick;
        InputComponent.ButtonState stopButton;
        private bool verifySetup = false;
        private float x;
        private float y;
        private float heldX;
        private float heldY;
        private float heldMagnitude;
        private float pyv;
        float px = 100;

        Image spriteImage;
        Transform spriteTransform;
        Vector2 scaleVector = new Vector2(0f, 0f);

        public Image OverlayImage;
        public Color goColor;
        public Color stopColor;
        public Color inactiveColor;

        float settleTimeMax =.5f;
        float settleTimeMin =.1f;

        public float startAlpha;


        public AnimationCurve recoilAnim;
        public AnimationCurve fadeAnim;

        float settleTimer;
        float settleTimerRemapped;
        float settleCurveLookup;
        float fadeCurveLookup;
 


        float previousTouchUpTime;

        float scaleMagnitude;


        void Start()
        {
            spriteImage = gameObject.GetComponent<Image>();
            spriteTransform = this.transform;
        }

        void FixedUpdate()
        {
            if (verifySetup)
            {
                updateBand();
                updateThumb();
            }
            else
                SetupLinks();
        }

        /// <summary>
        /// InputComponent fills its static dictionaries in its own Start, so reading them earlier
        /// throws; verifySetup is then cleared and the next FixedUpdate tries again.
        /// </summary>
        void SetupLinks()
        {
            verifySetup = true;
            if (leftJoystick == null)
            {
                try
                {
                    leftJoystick = InputComponent.leftJoystickState;
                    stopButton = InputComponent.stopButtonState;
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }
        }

        public void updateThumb()
        {
            // xRaw and yRaw run -1..1, so half the parent size spans edge to edge: a 200-wide
            // parent and xRaw 0.5 give 50.
            thumbRT.localPosition = new Vector2(leftJoystick.xRaw, leftJoystick.yRaw) * thumbRT.parent.rectTransform().rect.size / 2f;
        }

        void updateBand()
        {
            // touchUpTime is 0 while the stick is held and holds the release time once it is let
            // go.
            if (Mathf.Approximately(leftJoystick.touchUpTime, 0f))
            {
                x = Mathf.Abs(leftJoystick.x);
                y = Mathf.Abs(leftJoystick.y);
                heldX = leftJoystick.x;
                heldY = leftJoystick.y;
            }
            else
            {
                x = 0f;
                y = 0f;
            }

            // Scale follows stick length, e.g. x 0.6 and y -0.8 give 1.0; a full diagonal reaches
            // about 1.41.
            scaleVector = new Vector2(x, y);

            scaleMagnitude = scaleVector.magnitude;
            // heldMagnitude keeps the last magnitude while held, so the settle curves start from
            // the size at release.
            if (Mathf.Approximately(leftJoystick.touchUpTime, 0f))
                heldMagnitude = scaleMagnitude;

            //Timer - this code analyzes whether we are in change mode - making the UI respond to joystick movement, or settle mode, where joystick movement has ended and the UI controllers are returning to their default states

            if (leftJoystick.touchUpTime > 0f) //START SETTLE MODE
            {
                //set up timer if in settle mode - once we get back to the default band - made a small pause for it to play out over a time period and lerp back to the default length
                if (settleTimer < settleTimeMax)
                {
                    settleTimer = settleTimer + Time.fixedDeltaTime;

                }
                settleTimer = Mathf.Clamp(settleTimer, 0, settleTimeMax);
                // Maps the timer to 0..1 for the curve lookups, e.g. 0.25 s of 0.5 s gives 0.5.
                settleTimerRemapped = settleTimer.Remap(0f, settleTimeMax, 0, 1f);

                //Curve controlled scaling of scale sprite
                if (heldY < 0f)
                {
                    // The recoil only plays when the stick was last held below centre; otherwise
                    // the scale stays where release left it.
                    settleCurveLookup = recoilAnim.Evaluate(settleTimerRemapped) * heldMagnitude;

                    spriteTransform.localScale = new Vector3(settleCurveLookup, settleCurveLookup, 1f);
                }


                if (settleTimer >= settleTimeMax)
                    spriteImage.color = inactiveColor;

                fadeCurveLookup = fadeAnim.Evaluate(settleTimerRemapped) * heldMagnitude;

                // Alpha is the alpha captured while held, times the fade curve, times the release
                // magnitude.
                spriteImage.color = new Color(spriteImage.color.r, spriteImage.color.g, spriteImage.color.b, startAlpha * fadeCurveLookup);


            }
            else //CHANGE MODE
            {
                //Scale Sprite
                spriteTransform.localScale = new Vector3(scaleMagnitude, scaleMagnitude, 1f);


                // Restarting at 0 while held gives each release a full settle.
                settleTimer = 0.0f;
                //Color
                if (stopButton.isDown)
                    OverlayImage.color = stopColor;
                else
                    OverlayImage.color = goColor;

                // At or above centre (within 0.01) the sprite shows inactive; only a downward push
                // tints it go or stop.
                if (leftJoystick.y > -0.01f)
                    spriteImage.color = inactiveColor;
                else if (stopButton.isDown)
                    spriteImage.color = stopColor;
                else
                    spriteImage.color = goColor;

                startAlpha = spriteImage.color.a;

            }



        }

    }
}
