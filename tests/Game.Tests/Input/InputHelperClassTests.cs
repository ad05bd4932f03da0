/*
 * Checks the mouse and touch wrappers of InputHelperClass, each refreshed by update() after an
 * engine step. The mouse wrapper picks the topmost UI item under a press through the EventSystem,
 * reports movement as a speed and can fake a second touch. The touch wrapper folds phases and
 * measures pinch.
 */
using MIVATOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Input
{
    using Input = UnityEngine.Input;

    public class InputHelperClassTests : World
    {
        [Fact]
        public void MousePressPicksTheTopmostUiItemAndVelocityWaitsForASteadyTouchCount()
        {
            // The EventSystem and GraphicRaycaster let the press hit UI; Front is added after
            // Back, so it is drawn over it at the same centre.
            new GameObject("EventSystem", typeof(EventSystem));
            var canvas = new GameObject("Canvas", typeof(GraphicRaycaster));
            var back = InputComponentTests.Child(canvas, "Back", typeof(Image));
            back.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
            var front = InputComponentTests.Child(canvas, "Front", typeof(Image));
            back.transform.position = front.transform.position = new Vector3(200, 200, 0);
            var mouse = new InputHelperClass.MouseWrapperClass();

            foreach (var (x, held) in new[] { (200f, true), (230f, true) })
            {
                Input.mousePosition = new Vector3(x, 200, 0);
                Input.SetMouseButton(0, held);
                EngineHost.Step();
                mouse.update();
            }
            Assert.Equal(TouchPhase.Moved, mouse.phase);
            Assert.Same(front.transform, mouse.firstClickItem);
            // A 30 px move in one step reads as 1800, a speed rather than pixels.
            Assert.Equal(1800f, mouse.deltaPosition.x, 1);

            mouse.toggle = true;
            Input.mousePosition = new Vector3(290, 200, 0);
            EngineHost.Step();
            mouse.update();
            // toggle adds a second touch; the mouse moved 60 px, but deltaPosition keeps 1800
            // while the touch count has just changed.
            Assert.Equal(2, mouse.touchCount);
            Assert.Equal(1800f, mouse.deltaPosition.x, 1);

            // A release step and then a press at (900, 900), outside both images, start a new
            // press that hits nothing.
            Input.SetMouseButton(0, false);
            EngineHost.Step();
            Input.mousePosition = new Vector3(900, 900, 0);
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            mouse.update();
            Assert.Equal(TouchPhase.Began, mouse.phase);
            Assert.Null(mouse.firstClickItem);
        }

        [Fact]
        public void TouchFoldsStationaryIntoMovedAndCanceledIntoEndedAndPinchIsPositiveWhenClosing()
        {
            var touch = new InputHelperClass.TouchWrapperClass();
            Input.SetTouches(new Touch { position = new Vector2(100, 100), phase = TouchPhase.Stationary });
            EngineHost.Step();
            touch.update();
            Assert.Equal(TouchPhase.Moved, touch.phase);

            Input.SetTouches(
                new Touch { position = new Vector2(110, 100), deltaPosition = new Vector2(10, 0), phase = TouchPhase.Moved },
                new Touch { position = new Vector2(290, 100), deltaPosition = new Vector2(-10, 0), phase = TouchPhase.Moved });
            EngineHost.Step();
            touch.update();
            // The two touches, 180 px apart, close by 10 px each, so the gap shrinks by 20 px in
            // one frame and closing reads positive.
            Assert.Equal(20f / Time.unscaledDeltaTime, touch.pinchDelta, 1);

            Input.SetTouches(new Touch { position = new Vector2(290, 100), phase = TouchPhase.Canceled });
            EngineHost.Step();
            touch.update();
            Assert.Equal(TouchPhase.Ended, touch.phase);
        }
    }
}
