/*
 * Presents mouse or touch input as one polled object that keeps position, phase, touch count,
 * velocity and pinch speed across frames. MouseWrapperClass reads the left mouse button, and
 * TouchWrapperClass overrides the four getters to read the first touches, so both share update's
 * bookkeeping. Callers must call update once per frame: it shifts current values into the previous
 * fields before reading new ones, so each delta covers one call. A static helper also tests
 * whether a screen point falls inside a RectTransform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace MIVATOR
{
   public class InputHelperClass:MonoBehaviour
    {




        /// <summary>
        /// A null camera is what RectangleContainsScreenPoint expects for a screen-space overlay
        /// canvas.
        /// </summary>
        static public bool IsOverSwipeBounds(RectTransform tr, Vector2 position)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(tr, position, null);
        }


        /// <summary>
        /// Serializable so Unity can show and save these public fields in the inspector.
        /// </summary>
        [Serializable]
        public class MouseWrapperClass
        {
            public Vector3 position;
            public Vector3 startPosition;
            public Vector3 positionPrevious;
            public Vector3 deltaPosition;
            public TouchPhase phase;
            public TouchPhase phasePrevious;
            public Transform firstClickItem;
            public int touchCount;
            public int touchCountPrev;
            public float pinchDelta;
            /// <summary>
            /// When set, a held mouse button reports two touches, which enables the mouse pinch
            /// calculation.
            /// </summary>
            public bool toggle;
            public float timer;
            public float firstTouchTime;

            public MouseWrapperClass()
            {
                position = Vector3.zero;
                startPosition = Vector3.zero;
                positionPrevious = Vector3.zero;
                deltaPosition = Vector3.zero;
                phase = TouchPhase.Ended;
                phasePrevious = TouchPhase.Ended;
                firstClickItem = null;
                touchCount = 0;
                touchCountPrev = 0;
                pinchDelta = 0;
                timer = 0;
                firstTouchTime = 0;

            }

            public virtual int getTouchCount()
            {
                int returnVal = 0;
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
                    returnVal = (toggle) ? 2 : 1;
                return returnVal;
            }

            /// <summary>
            /// Down this frame gives Began and held gives Moved; everything else, including no
            /// button at all, gives Ended.
            /// </summary>
            public virtual TouchPhase getTouchPhase()
            {
                if (Input.GetMouseButtonDown(0))
                    return TouchPhase.Began;
                if (Input.GetMouseButton(0))
                    return TouchPhase.Moved;
                if (Input.GetMouseButtonUp(0))
                    return TouchPhase.Ended;
                return TouchPhase.Ended;
            }

            public virtual Vector3 getPosition()
            {
                return Input.mousePosition;
            }

            /// <summary>
            /// Treats the pointer and its mirror through the screen center as two fingers and
            /// returns how fast their distance shrank. On a 1000 by 800 screen, moving from (400,
            /// 400) to (300, 400) changes the distance from 200 to 400; with a 0.02 s frame that
            /// gives 10000 − 20000 = −10000, negative when spreading.
            /// </summary>
            public virtual float getPinchDelta()
            {
                float returnVal = 0;
                if (touchCount >= 2)
                {
                    Vector3 momentA = positionPrevious;
                    Vector3 momentB = new Vector3(Screen.width - positionPrevious.x, Screen.height - positionPrevious.y, 0);
                    float touch0 = (momentA - momentB).magnitude / Time.unscaledDeltaTime;
                    float touch1 = (position - new Vector3(Screen.width - position.x, Screen.height - position.y, 0)).magnitude / Time.unscaledDeltaTime;
                    returnVal = touch0 - touch1;
                }
                return returnVal;
            }

            /// <summary>
            /// Measured from the last Began, so it keeps growing after release until the next
            /// press.
            /// </summary>
            public float getTimePressed()
            {
                return Time.unscaledTime - firstTouchTime;
            }

            /// <summary>
            /// The previous values must be saved before the getters run or every delta would be
            /// zero. Velocity is in pixels per second and is only updated when the touch count is
            /// unchanged, so adding or lifting a finger doesn't produce a jump; timer is never
            /// reset here.
            /// </summary>
            public void update()
            {
                touchCountPrev = touchCount;
                touchCount = getTouchCount();
                phasePrevious = phase;
                phase = getTouchPhase();
                positionPrevious = position;
                position = getPosition();
                timer += Time.unscaledDeltaTime;

                if (phase == TouchPhase.Began)
                {
                    deltaPosition = Vector3.zero;
                    firstTouchTime = Time.unscaledTime;
                    startPosition = position;
                    firstClickItem = getOnClickItem();

                }
                else if (phase == TouchPhase.Moved)
                {
                    if (touchCount == touchCountPrev)
                        deltaPosition = (position - positionPrevious) / Time.unscaledDeltaTime;
                }
                else if (phase == TouchPhase.Ended)
                {
                    if (touchCount == touchCountPrev)
                        deltaPosition = (position - positionPrevious) / Time.unscaledDeltaTime;
                }

                pinchDelta = getPinchDelta();
            }

            /// <summary>
            /// Returns the first EventSystem raycast hit under the pointer, or null when nothing is
            /// hit; needs an active EventSystem.
            /// </summary>
            public Transform getOnClickItem()
            {
                //ref http://answers.unity3d.com/questions/1066625/detect-raycast-2d-with-touch-ignoring-ui.html
                PointerEventData ped = new PointerEventData(EventSystem.current);
                ped.position = getPosition();
                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(ped, results);
                if (results.Count > 0)
                    return results[0].gameObject.transform;
                return null;
            }

        }

        /// <summary>
        /// Stationary counts as Moved and Canceled falls through to Ended; with no touches the
        /// position is zero. Pinch speed uses each finger's previous position (position minus
        /// deltaPosition) and is positive when the fingers close.
        /// </summary>
        public class TouchWrapperClass : MouseWrapperClass
        {
            public override int getTouchCount()
            {
                return Input.touchCount;
            }

            public override TouchPhase getTouchPhase()
            {
                if (Input.touchCount >= 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                        return TouchPhase.Began;
                    else if (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved)
                        return TouchPhase.Moved;
                    else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                        return TouchPhase.Ended;
                }
                return TouchPhase.Ended;
            }

            public override Vector3 getPosition()
            {
                if (Input.touchCount >= 1)
                    return Input.GetTouch(0).position;
                else
                    return Vector3.zero;
            }

            public override float getPinchDelta()
            {
                float returnVal = 0;
                if (touchCount >= 2)
                {
                    Vector3 touch0 = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition;
                    Vector3 touch1 = Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition;
                    float momentA = (touch0 - touch1).magnitude / Time.unscaledDeltaTime;
                    float momentB = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude / Time.unscaledDeltaTime;
                    returnVal = momentA - momentB;
                }
                return returnVal;
            }
        }


    }
}
