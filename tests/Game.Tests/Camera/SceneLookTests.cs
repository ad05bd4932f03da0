/*
 * Checks two scene-look behaviours over engine steps. TOD_diffuseFogShaderSetup sets the fog
 * colour to the sky's atmosphere sampled along the main camera's forward, and TurnOnDepthBuffer
 * makes the camera render depth. TiltParallax and TiltParallaxMultiPlane shift their rect
 * transforms' pivots against device tilt, and the multi-plane one gives the planes multipliers
 * from its range.
 */
using System.Collections.Generic;
using MIVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests.Camera
{
    public class SceneLookTests : World
    {
        [Fact]
        public void TheFogTakesTheSkyColourTheCameraFacesAndTheCameraRendersDepth()
        {
            var camera = new GameObject("Main Camera", typeof(UnityEngine.Camera), typeof(TurnOnDepthBuffer)) { tag = "MainCamera" };
            var sky = new GameObject("Sky").AddComponent<TOD_Sky>();
            sky.gameObject.AddComponent<TOD_diffuseFogShaderSetup>().sky = sky;

            // Forward a little above the horizon, then nearly straight up, so the two sky samples
            // differ and the fog must follow each.
            camera.transform.forward = new Vector3(0f, 0.2f, 1f);
            EngineHost.Step();
            Assert.Equal(DepthTextureMode.Depth, camera.GetComponent<UnityEngine.Camera>().depthTextureMode);
            var low = RenderSettings.fogColor;
            Assert.Equal(sky.SampleAtmosphere(camera.transform.forward), low);

            camera.transform.forward = new Vector3(0f, 1f, 0.2f);
            EngineHost.Step();
            Assert.Equal(sky.SampleAtmosphere(camera.transform.forward), RenderSettings.fogColor);
            Assert.NotEqual(low, RenderSettings.fogColor);
        }

        [Fact]
        public void TiltingTheDeviceMovesThePlanesAgainstTheTiltTheFarthestMost()
        {
            // Untilted reading for the first step, before the tilt is applied.
            UnityEngine.Input.acceleration = new Vector3(0f, 0f, -1f);
            var single = new GameObject("Single").AddComponent<TiltParallax>();
            single.rect = new GameObject("Backdrop", typeof(RectTransform)).GetComponent<RectTransform>();
            single.rect.pivot = new Vector2(0.5f, 0.5f);
            single.multiplier = 0.1f;
            var planes = new GameObject("Planes").AddComponent<TiltParallaxMultiPlane>();
            // The asserts show the two planes taking multipliers 0.1 and 0.2 from this range.
            planes.multiplierRange = new Vector2(0f, 0.2f);
            for (var i = 0; i < 2; i++)
            {
                var plane = new GameObject("Plane", typeof(RectTransform)).GetComponent<RectTransform>();
                plane.pivot = new Vector2(0.5f, 0.5f);
                planes.rectList.Add(plane);
            }
            EngineHost.Step();

            // Tilted 30 degrees to the right and held for half a second: the quarter-second average is all tilt.
            UnityEngine.Input.acceleration = new Vector3(0.5f, 0f, -0.866f);
            EngineHost.Run(0.5f);
            // The pivot moves against the tilt by acceleration x times multiplier: 0.5 − 0.5 × 0.1
            // = 0.45. y stays at 0.5 with no y tilt.
            Assert.Equal(0.45f, single.rect.pivot.x, 3);
            Assert.Equal(0.5f, single.rect.pivot.y, 3);
            Assert.Equal(0.45f, planes.rectList[0].pivot.x, 3);
            // 0.5 − 0.5 × 0.2 = 0.4: the plane with the larger multiplier moves most.
            Assert.Equal(0.4f, planes.rectList[1].pivot.x, 3);
        }
    }
}
