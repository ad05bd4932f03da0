/*
 * Spawns the InputComponent prefab and drives its on-screen stick and buttons, EasyTouch swipes
 * and, in editor mode, Unity axes, checking the static state objects InputComponent exposes. Those
 * objects are updated in place, so a reference read once shows later changes. Input only reaches
 * them after EnableGameplayControls(true). Spawn and Child are used by the other input tests.
 */
using System;
using HedgehogTeam.EasyTouch;
using MIVATOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Input
{
    using Input = UnityEngine.Input;

    public class InputComponentTests : World
    {
        /// <summary>Spawns Components/InputComponent as GameplaySetup does.</summary>
        public static InputComponent Spawn()
        {
            GamePrefabs.Register();
            UnityEngine.Object.Instantiate(Resources.Load("Components/InputComponent") as GameObject);
            return UnityEngine.Object.FindObjectOfType<InputComponent>();
        }

        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        [Fact]
        public void StickButtonsAndSwipesReachThePolledStateOnlyWhileControlsAreOn()
        {
            var input = Spawn();
            var stick = input.Joystick.GetComponent<ETCJoystick>();
            var go = input.GoButton.GetComponent<ETCButton>();
            EngineHost.Step();
            go.Press();
            EngineHost.Step();
            // Controls are still off, so this press is not recorded and the display stays hidden.
            Assert.False(InputComponent.goButtonState.isDown);
            Assert.Equal(0f, input.displayCanvas.alpha);

            input.EnableGameplayControls(true);
            go.Press();
            stick.Move(new Vector2(0.3f, -0.8f));
            EngineHost.Run(0.5f);
            Assert.Equal(1f, input.displayCanvas.alpha);
            Assert.True(InputComponent.goButtonState.isDown);
            Assert.Equal(Time.time, InputComponent.goButtonState.isPressedTime);
            Assert.Equal(-0.8f, InputComponent.leftJoystickState.y);
            Assert.Equal(0f, InputComponent.leftJoystickState.touchUpTime);

            // Release is recorded at once, so touchUpTime is the time before the 0.1 s run, while
            // isReleasedTime counts the 0.1 s since the release.
            var releasedAt = Time.time;
            stick.Release();
            go.Release();
            EngineHost.Run(0.1f);
            Assert.Equal(releasedAt, InputComponent.leftJoystickState.touchUpTime);
            Assert.Equal(0f, InputComponent.leftJoystickState.y);
            Assert.True(InputComponent.goButtonState.justReleased);
            Assert.Equal(0.1f, InputComponent.goButtonState.isReleasedTime, 4);

            EasyTouch.SwipeStart(new Vector2(1500, 500));
            EasyTouch.SwipeTo(new Vector2(1548, 500), 0.02f);
            var swipe = InputComponent.swipeState;
            Assert.True(swipe.isInBounds && swipe.onSwipe);
            // A faster swipe reads larger: 48 px in 0.02 s gives 1.25, against 96 px in 0.05 s
            // giving 1 in the next test.
            Assert.Equal(1.25f, swipe.deltaPosition.x, 4);
            EasyTouch.SwipeEnd();
            // swipe was read before SwipeEnd, so these flags show the same object cleared in
            // place.
            Assert.False(swipe.isInBounds || swipe.onSwipe);

            var controls = input.MainCanvas.GetComponent<CanvasGroup>();
            input.HideControls();
            Assert.False(controls.interactable);
            Assert.Equal(0f, controls.alpha);
            input.ShowControls();
            Assert.True(controls.interactable);
            Assert.Equal(1f, controls.alpha);
        }

        [Fact]
        public void StickIsMirroredAndClampedButKeepsItsRawInputAndSpeedNeedsARecentSample()
        {
            var input = Spawn();
            var stick = input.Joystick.GetComponent<ETCJoystick>();
            EngineHost.Step();
            input.EnableGameplayControls(true);
            var state = InputComponent.leftJoystickState;
            // flipH = -1 mirrors x, so 1.5 becomes -1.5 and is clamped to -1, while xRaw keeps
            // 1.5.
            state.flipH = -1;
            stick.Move(new Vector2(1.5f, -0.5f));
            Assert.Equal(-1f, state.x);
            Assert.Equal(1.5f, state.xRaw);
            Assert.Equal(1f, state.magnitude);
            // The angle uses the clamped x: atan2(-0.5, -1) is 206.57 degrees counterclockwise
            // from +x.
            Assert.Equal(206.57f, state.angle, 2);
            Assert.Equal(0f, state.ySpeed);

            EngineHost.Step(0.1f);
            stick.Move(new Vector2(1f, -0.7f));
            // y went from -0.5 to -0.7 in 0.1 s, which reads as a speed of 2.
            Assert.Equal(2f, state.ySpeed, 4);
            Assert.Equal(new Vector2(0f, -1f), state.direction);
            EngineHost.Step(0.6f);
            stick.Move(new Vector2(1f, 0.3f));
            // After a 0.6 s gap the earlier sample is too old, so the change of 1.0 in y gives no
            // speed.
            Assert.Equal(0f, state.ySpeed);
            Assert.Equal(new Vector2(0f, 1f), state.direction);
        }

        [Fact]
        public void SwipeFromOutsideTheBoundsIsOutAndAMoveWithoutTimeKeepsTheSpeed()
        {
            Spawn();
            EngineHost.Step();
            EasyTouch.SwipeStart(new Vector2(400, 500));
            EasyTouch.SwipeTo(new Vector2(496, 500), 0.05f);
            // A move with no elapsed time keeps the previous reading of 1.
            EasyTouch.SwipeTo(new Vector2(600, 500), 0f);
            var swipe = InputComponent.swipeState;
            Assert.False(swipe.isInBounds);
            Assert.True(swipe.onSwipe);
            Assert.Equal(1f, swipe.deltaPosition.x, 4);
            Assert.Equal(0f, swipe.deltaTime);
        }

        [Fact]
        public void EditorGamepadHasADeadZoneReleasesOnlyOnASnapBackAndSpinsBySwipe()
        {
            // Editor mode reads input through the Unity axis and button names set below.
            Application.isEditor = true;
            var input = Spawn();
            input.unityLeftXAxisName = "X";
            input.unityLeftYAxisName = "Y";
            input.unityGoButtonName = "Go";
            input.unityStopButtonName = "Stop";
            input.unitySpinButtonName = "Spin";
            input.unityResetButtonName = "Reset";
            EngineHost.Step();
            input.EnableGameplayControls(true);
            var state = InputComponent.leftJoystickState;
            // Each pair is the Y axis value and the y expected after one step. -0.05 is in the
            // dead zone, easing back to -0.5 keeps -0.9, and only the drop to -0.2 releases the
            // stick, which stamps touchUpTime.
            foreach (var (y, expected) in new[] { (-0.05f, 0f), (-0.9f, -0.9f), (-0.5f, -0.9f), (-0.9f, -0.9f), (-0.2f, 0f) })
            {
                Input.SetAxis("Y", y);
                EngineHost.Step();
                Assert.Equal(expected, state.y);
            }
            Assert.Equal(Time.time, state.touchUpTime);

            Input.SetButton("Spin", true);
            Input.SetButton("Reset", true);
            EngineHost.Step();
            // Spin is fed in as an in-bounds swipe and Reset as a button press.
            Assert.True(InputComponent.swipeState.onSwipe && InputComponent.swipeState.isInBounds);
            Assert.Equal(new Vector2(3f, 0f), InputComponent.swipeState.deltaPosition);
            Assert.True(InputComponent.resetButtonState.isDown);
        }
    }
}
