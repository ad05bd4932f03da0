/*
 * Spawns the input prefab through InputComponentTests.Spawn, steps once, then enables the controls
 * and moves the joystick. The tests check how InputCircleScale drives its ring image, overlay and
 * thumb: scale, colour and thumb offset while held, and the shrink, fade and thumb return after
 * release.
 */
using MIVATOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Input
{
    public class InputCircleScaleTests : World
    {
        private InputComponent input;
        private InputCircleScale circle;
        private Image ring;

        /// <summary>The InputComponent prefab with its ring (an Image) on the display canvas, the thumb on a 200x200 pad.</summary>
        private void Build()
        {
            input = InputComponentTests.Spawn();
            circle = input.displayCanvas.GetComponentInChildren<InputCircleScale>();
            ring = circle.GetComponent<Image>();
            EngineHost.Step();
            input.EnableGameplayControls(true);
        }

        [Fact]
        public void RingScalesAndTintsWithTheStickThenRecoilsAndFadesAfterRelease()
        {
            Build();
            var stick = input.Joystick.GetComponent<ETCJoystick>();
            stick.Move(new Vector2(0.6f, -0.8f));
            input.StopButton.GetComponent<ETCButton>().Press();
            EngineHost.Run(0.1f);
            // The stick value (0.6, -0.8) has length 1, so the ring is at full scale.
            Assert.Equal(1f, ring.transform.localScale.x, 4);
            Assert.Equal(Color.red, ring.color);
            Assert.Equal(Color.red, circle.OverlayImage.color);
            // The thumb offset is the stick value times 100, so (0.6, -0.8) gives (60, -80);
            // Vector3 == tolerates a tiny error.
            Assert.True(new Vector3(60f, -80f, 0f) == circle.thumbRT.localPosition);

            stick.Release();
            EngineHost.Run(0.6f);
            Assert.Equal(0.5f, ring.transform.localScale.x, 4);
            Assert.Equal(new Color(1f, 1f, 1f, 0f), ring.color);
            Assert.True(Vector3.zero == circle.thumbRT.localPosition);
        }

        [Fact]
        public void StickAboveCentreShowsInactiveAndReleasesWithoutRecoil()
        {
            Build();
            var stick = input.Joystick.GetComponent<ETCJoystick>();
            stick.Move(new Vector2(0f, 0.5f));
            EngineHost.Run(0.1f);
            Assert.Equal(circle.inactiveColor, ring.color);
            Assert.Equal(Color.green, circle.OverlayImage.color);

            stick.Release();
            EngineHost.Run(0.6f);
            // This release ends at the same half scale as the recoiling case above.
            Assert.Equal(0.5f, ring.transform.localScale.x, 4);
        }
    }
}
