/*
 * Relays EasyTouch swipe events into one shared SwipeState that other components poll through
 * getSwipeState. Start caches the bounds RectTransform and the camera in static fields, which the
 * nested handlers read, then subscribes the handlers; OnDestroy removes them. A swipe start
 * decides whether the gesture began inside the bounds, swipe updates store speed in screen widths
 * per second, and a swipe end clears both the active flag and the bounds flag.
 */
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

namespace MIVATOR
{
    public class UI_TurnTableSwipe : MonoBehaviour
    {
        public GameObject ETCSwipeArea;
        public GameObject SwipeAreaBounds;
        public Camera cam;

        /// <summary>
        /// Static, so every instance of this component and every reader share one state object.
        /// </summary>
        public static SwipeState swipeState = new SwipeState();

        public class SwipeState
        {
            public bool isInBounds { get; set; }
            public Vector2 startPosition { get; set; }
            public Vector2 deltaPosition { get; set; }
            public float deltaTime { get; set; }
            public bool onSwipe { get; set; }
            public string swipeString { get; set; }

            public SwipeState()
            {
                startPosition = new Vector2(0, 0);
                deltaPosition = new Vector2(0, 0);
                deltaTime = 0;
                onSwipe = false;
                swipeString = string.Empty;
                isInBounds = false;
            }

            public void On_SwipeStart(Gesture gesture)
            {
                swipeString = gesture.swipe.ToString();
                startPosition = gesture.startPosition;

                isInBounds = false;

                // Until some Start has stored the bounds, this stays null and every swipe counts
                // as out of bounds.
                if (_SwipeAreaBounds != null)
                {
                    isInBounds = IsOverSwipeBounds(_SwipeAreaBoundsRectTransform, startPosition, _cam);
                }
            }

            public bool IsOverSwipeBounds(RectTransform tr, Vector2 position, Camera c)
            {
                return RectTransformUtility.RectangleContainsScreenPoint(tr, position, c);
            }


            public void On_SwipeEnd(Gesture gesture)
            {
                swipeString = gesture.swipe.ToString();
                onSwipe = false;

                float angle = gesture.GetSwipeOrDragAngle();

                string debugString = "Last swipe : " + gesture.swipe.ToString()
                    + " /  vector : " + gesture.swipeVector.normalized
                    + " / angle : " + angle.ToString("f2")
                    + " / " + (gesture.deltaPosition.x).ToString("f5")
                    + " / deltaPosition : " + (((gesture.deltaPosition / Screen.width) / gesture.deltaTime)).ToString();

                // Resetting here means each new swipe must begin inside the bounds again before it
                // can drive anything.
                isInBounds = false;
            }

            public void On_Swipe(Gesture gesture)
            {
                swipeString = gesture.swipe.ToString();

                // A zero deltaTime skips the division and leaves the previous speed in place.
                // Example: 19.2 px over 0.02 s on a 1920-wide screen gives 0.01 / 0.02 = 0.5.
                if (gesture.deltaTime > 0)
                {
                    deltaPosition = (gesture.deltaPosition / Screen.width) / gesture.deltaTime;
                }

                onSwipe = true;
                deltaTime = gesture.deltaTime;
            }
        }

        /// <summary>
        /// Static so the nested handlers, which hold no reference to this component, can reach
        /// them; the last instance to run Start overwrites them.
        /// </summary>
        private static GameObject _SwipeAreaBounds;
        private EasyTouch _ETCSwipeArea;
        private static RectTransform _SwipeAreaBoundsRectTransform;

        private static Camera _cam;

        // Use this for initialization
        void Start()
        {
            _ETCSwipeArea = ETCSwipeArea.GetComponent<EasyTouch>();
            _SwipeAreaBoundsRectTransform = SwipeAreaBounds.GetComponent<RectTransform>();
            _SwipeAreaBounds = SwipeAreaBounds;

            _cam = this.cam;

            // These are static events, so the matching removals in OnDestroy are what stop them
            // calling into the shared state after this object is gone.
            EasyTouch.On_Swipe += swipeState.On_Swipe;
            EasyTouch.On_SwipeStart += swipeState.On_SwipeStart;
            EasyTouch.On_SwipeEnd += swipeState.On_SwipeEnd;
        }

        void OnDestroy()
        {
            EasyTouch.On_Swipe -= swipeState.On_Swipe;
            EasyTouch.On_SwipeStart -= swipeState.On_SwipeStart;
            EasyTouch.On_SwipeEnd -= swipeState.On_SwipeEnd;
        }

        public SwipeState getSwipeState()
        {
            return swipeState;
        }
    }
}
