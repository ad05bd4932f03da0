/*
 * Turns a turntable around its local Y axis by horizontal swipes, then settles it on 30-degree
 * steps and shows a label for the step. While an in-bounds swipe is active the offset follows the
 * finger and a resting angle is projected; after release the offset eases from the last swipe
 * angle to that projection over spinDuration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    /// <summary>
    /// Guarantees the swipe component exists for the GetComponent call in Start.
    /// </summary>
    [RequireComponent(typeof(UI_TurnTableSwipe))]
    public class UI_TurnTableSwipeRotations : MonoBehaviour
    {
        public GameObject turnTable;
        public Text textComponent;
        private string characterName;

        private UI_TurnTableSwipe.SwipeState swipeState;

        private float spin_speed = 2;
        private float spin_velocity;

        private Vector3 rotationOffset;
        private float rotationOffsetPrevious;
        private Vector3 startRotation;

        private float spinDuration = 0.2f;
        private float spinFade;
        private float spinFriction = 0.7f; // % versus previous spin per duration
        private float spinProjection;

        private float smoothLerp;

        // Use this for initialization
        void Start()
        {
            swipeState = this.GetComponent<UI_TurnTableSwipe>().getSwipeState();
            startRotation = turnTable.transform.localEulerAngles;
        }

        // Update is called once per frame
        void Update()
        {
            Spin();
            SetText();
        }

        void SetText()
        {
            // Labels exist only for the six step values from -90 to 60; exact float comparison
            // works because spinProjection is only ever set through the rounding to multiples of
            // 30.
            characterName = string.Empty;
            
            if (spinProjection == -90){
                characterName = "Steve";
            }
            if (spinProjection == -60)
            {
                characterName = "Bojana";
            }
            if (spinProjection == -30)
            {
                characterName = "Ben";
            }
            if (spinProjection == 0)
            {
                characterName = "Lina";
            }
            if (spinProjection == 30)
            {
                characterName = "Helmutt";
            }
            if (spinProjection == 60)
            {
                characterName = "Aki";
            }
            textComponent.text = characterName.ToString();
        }

        void Spin()
        {
            if (swipeState.isInBounds && swipeState.onSwipe)
            {
                spin_velocity = swipeState.deltaPosition.x * spin_speed;
                rotationOffset.y -= spin_velocity;
                rotationOffsetPrevious = rotationOffset.y;
                spinFade = spinDuration;

                // Example: velocity 2 at deltaTime 0.02 gives 100 × 0.2 = 20; times 0.7^0.2 ≈
                // 0.931 gives 18.6; from an offset of -10 that is -28.6, which rounds via -0.95 to
                // -30.
                spinProjection = (spin_velocity / Time.deltaTime) * spinDuration;
                spinProjection = rotationOffsetPrevious - (spinProjection * Mathf.Pow(spinFriction, spinDuration));
                spinProjection = Mathf.Clamp(spinProjection, -90, 60);
                spinProjection = Mathf.Round(spinProjection / 30) * 30;
            }

            if (!swipeState.onSwipe)
            {
                // spinFade counts down from 0.2, so the weight rises from 0 to 1 with an ease-out:
                // at fade 0.1 it is 1 - 0.25 = 0.75.
                smoothLerp = (1 - (Mathf.Pow(spinFade / spinDuration, 2)));
                rotationOffset.y = Mathf.Lerp(rotationOffsetPrevious, spinProjection, smoothLerp);
            }

            // Clamping at 0 holds the weight at 1, keeping the table on the projected step.
            spinFade = Mathf.Clamp(spinFade - Time.deltaTime, 0, 1);
            turnTable.transform.localEulerAngles = startRotation + rotationOffset;
        }
    }
}
