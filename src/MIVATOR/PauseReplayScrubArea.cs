/*
 * Turns horizontal drags on this UI area, while the game is paused, into a momentum-smoothed
 * offset of the player observer's alternate replay time. It also places a marker to show where
 * that time sits between 0 and the max time. Update passes each drag step to a FloatDecay. The
 * decay's value-change event calls addAltTime, which shifts the observer's offset and repositions
 * the marker.
 */
using UnityEngine;
using TMPro;

namespace MIVATOR
{
    public class PauseReplayScrubArea : MonoBehaviour
    {
        RectTransform uiControl;
        public RectTransform markerControl;

        /// <summary>
        /// Recreated on every OnEnable, so the handler and coroutine are attached to a fresh
        /// instance each time the component is enabled.
        /// </summary>
        public MomentumValues.FloatDecay decayFloat;

        float maxTime,
        altTime,
        positionRatio;
        public InputHelperClass.MouseWrapperClass touchInput;
        /// <summary>
        /// Read only once in Start, so updateMarkers does not pick up later size changes of the
        /// parent.
        /// </summary>
        float markerParentWidth;
        public void OnEnable()
        {
            decayFloat = new MomentumValues.FloatDecay();
            StartCoroutine(decayFloat.updateValues());

            decayFloat.onValueChange += addAltTime;
        }

        public void OnDisable()
        {
            decayFloat.onValueChange -= addAltTime;
        }

        private void Start()
        {
            uiControl = GetComponent<RectTransform>();

            if (Application.isEditor)
            {
                touchInput = new InputHelperClass.MouseWrapperClass();
            }
            else
            {
                touchInput = new InputHelperClass.TouchWrapperClass();
            }


            markerParentWidth = markerControl.parent.GetComponent<RectTransform>().rect.size.x;

            updateMarkers();
        }

        public void addAltTime(float var)
        {
            PlayerObserver.Instance.addAltTimeOffset(var);
            updateMarkers();
        }

        public void updateMarkers()
        {

            // The marker only moves while time is frozen; during play, altTime and maxTime keep
            // their last paused values.
            if (Mathf.Approximately(Time.timeScale, 0))
            {

                maxTime = PlayerObserver.Instance.getMaxTime();
                altTime = PlayerObserver.Instance.getAltTime();

                altTime = Mathf.Clamp(altTime, 0, maxTime);

                positionRatio = Mathf.Clamp01(altTime / maxTime);
                // Maps the ratio onto a parent centred at 0: with a 400-unit parent, ratio 0 gives
                // -200, 0.25 gives -100 and 1 gives 200.
                markerControl.localPosition = new Vector2((positionRatio - 0.5f) * markerParentWidth, 0);
            }
        }
        public float debugAltTime,
        debugAltTimeOffset,
        debugMaxTime,
        debugEndTime,
        debugStartTime,
        debugCurrentTime;
        void Update()
        {
            touchInput.update();
            if (Mathf.Approximately(Time.timeScale, 0)
            && InputHelperClass.IsOverSwipeBounds(uiControl, touchInput.startPosition)
            && touchInput.phase == TouchPhase.Moved
            && touchInput.touchCount == 1)
            {
                float dragScale = 3 * Time.unscaledDeltaTime;

                // The minus sign makes a rightward drag lower the offset; with an 800-unit area, a
                // 40-unit move and a 0.016 s frame, dragValue is -0.05 * 0.048 = -0.0024.
                float dragValue = -1 * (touchInput.deltaPosition.x / uiControl.rect.width) * dragScale;

                if (altTime < maxTime + 0.1f)
                {
                    decayFloat.setValue(dragValue);

                }
                else
                {
                    decayFloat.setValue(0);
                }
            }

            // Copies observer state into public fields every frame, paused or not, so they can be
            // watched in the Inspector.
            debugAltTime = PlayerObserver.Instance.getAltTime();
            debugAltTimeOffset = PlayerObserver.Instance.altTimeOffset;
            debugMaxTime = PlayerObserver.Instance.getMaxTime();
            debugEndTime = PlayerObserver.Instance.endTime;
            debugStartTime = PlayerObserver.Instance.startTime;
            debugCurrentTime = PlayerObserver.Instance.getTime();


        }
    }
}
