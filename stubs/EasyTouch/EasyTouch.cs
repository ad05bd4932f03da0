// Stand-in for EasyTouch 5 (HedgehogTeam.EasyTouch; third-party asset, not available here): the gesture
// component and its static swipe events. The stand-in reads no touches; the host part swipes one finger, as the
// asset would report it:
//   EasyTouch.SwipeStart(position)          raises On_SwipeStart
//   EasyTouch.SwipeTo(position, deltaTime)  raises On_Swipe for the move from the last point over deltaTime
//   EasyTouch.SwipeEnd()                    raises On_SwipeEnd with the last move
// Each Gesture carries startPosition, deltaPosition (since the last point), deltaTime, swipeVector (from the
// start) and swipe, the direction of swipeVector's larger axis.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch : MonoBehaviour
    {
        public enum SwipeDirection { None, Left, Right, Up, Down }

        public delegate void SwipeStartHandler(Gesture gesture);
        public delegate void SwipeHandler(Gesture gesture);
        public delegate void SwipeEndHandler(Gesture gesture);

        public static event SwipeStartHandler On_SwipeStart;
        public static event SwipeHandler On_Swipe;
        public static event SwipeEndHandler On_SwipeEnd;

        private static Gesture s_Last;
        private static Vector2 s_Position;

        public static void SwipeStart(Vector2 position)
        {
            s_Position = position;
            s_Last = new Gesture { startPosition = position };
            On_SwipeStart?.Invoke(s_Last);
        }

        public static void SwipeTo(Vector2 position, float deltaTime)
        {
            var vector = position - s_Last.startPosition;
            var swipe = vector == Vector2.zero ? SwipeDirection.None
                : Mathf.Abs(vector.x) >= Mathf.Abs(vector.y) ? (vector.x < 0f ? SwipeDirection.Left : SwipeDirection.Right)
                : vector.y < 0f ? SwipeDirection.Down : SwipeDirection.Up;
            s_Last = new Gesture
            {
                startPosition = s_Last.startPosition, deltaPosition = position - s_Position, deltaTime = deltaTime,
                swipeVector = vector, swipe = swipe
            };
            s_Position = position;
            On_Swipe?.Invoke(s_Last);
        }

        public static void SwipeEnd() => On_SwipeEnd?.Invoke(s_Last);
    }

    public class Gesture
    {
        public Vector2 startPosition;
        public Vector2 deltaPosition;
        public float deltaTime;
        public Vector2 swipeVector;
        public EasyTouch.SwipeDirection swipe;

        /// <summary>Degrees counterclockwise from the right, -180..180.</summary>
        public float GetSwipeOrDragAngle() => (float)System.Math.Atan2(swipeVector.y, swipeVector.x) * Mathf.Rad2Deg;
    }
}
