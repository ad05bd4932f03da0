/*
 * Builds a main camera with Beautify, a UI_LooksButton that grabs the camera's view into its
 * image, and a LooksSetTextureLUT look. It checks the grab's size and first pixel, and that a
 * regrab replaces and releases the old sprite. Clicking the look must hand its lookup texture to
 * Beautify.
 */
using BeautifyEffect;
using MIVATOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Camera
{
    public class LooksTests : World
    {
        [Fact]
        public void ALooksButtonShowsTheViewAndChoosingALookGradesTheCameraWithItsLut()
        {
            var camera = new GameObject("Main Camera", typeof(UnityEngine.Camera), typeof(Beautify)) { tag = "MainCamera" };
            var thumbnail = new GameObject("LooksButton", typeof(Image)).AddComponent<UI_LooksButton>();
            thumbnail.buttonImage = thumbnail.GetComponent<Image>();
            thumbnail.SrcCamera = camera.GetComponent<UnityEngine.Camera>();
            thumbnail.frame = thumbnail.GetComponent<RectTransform>();
            var look = new GameObject("Sepia", typeof(Button)).AddComponent<LooksSetTextureLUT>();
            look.LookupTexture = new Texture2D(1024, 32);
            look.rImage = new GameObject("Preview", typeof(RawImage)).GetComponent<RawImage>();

            EngineHost.Step();
            var grab = thumbnail.buttonImage.sprite;
            // The first step's grab covers the whole screen, and its first pixel reads black.
            Assert.Equal(new Rect(0f, 0f, Screen.width, Screen.height), grab.rect);
            Assert.Equal(Color.black, grab.texture.GetPixels()[0]);
            // The same step gives the look's preview image a material.
            Assert.NotNull(look.rImage.material);
            thumbnail.updateButton();
            EngineHost.Step();
            Assert.NotSame(grab, thumbnail.buttonImage.sprite);
            // The earlier grab is released with its texture.
            Assert.True(grab == null && grab.texture == null);

            look.GetComponent<Button>().onClick.Invoke();
            // The click puts this very texture on the camera's Beautify component, checked by
            // reference.
            Assert.Same(look.LookupTexture, camera.GetComponent<Beautify>().lutTexture);
        }
    }
}
