/*
 * Turns a screen capture into the sprite of a button. The capture runs once on Awake and again
 * whenever updateButton is called. The coroutine waits for the end of the frame, renders
 * SrcCamera, forces a garbage collection, releases the previous sprite and then calls
 * snapShotImage. snapShotImage copies the full screen into a new RGB24 texture and wraps it in a
 * sprite with a centred pivot and 100 pixels per unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
	public class UI_LooksButton : MonoBehaviour
	{

        public Image buttonImage;

        public Camera SrcCamera;
        public RectTransform frame;

        public Texture2D lut;

        Sprite screenGrabSprite;

        void Awake()
        {
            StartCoroutine(TakeScreenShotCoroutine());
		}

        public void updateButton()
        {
            StartCoroutine(TakeScreenShotCoroutine());
        }
        public IEnumerator TakeScreenShotCoroutine()
        {
             // ReadPixels copies from the active render target, so waiting until the end of the
             // frame means the finished frame is captured.
             yield return new WaitForEndOfFrame();

            // Screenshot the scene
            Debug.Log("TakeScreenShotCoroutine");

            SrcCamera.Render();
            Cleanup();

            // The previous grab's texture and sprite are released as the new one replaces them.
            if (screenGrabSprite != null)
            {
                Destroy(screenGrabSprite.texture);
                Destroy(screenGrabSprite);
            }
            screenGrabSprite = snapShotImage(frame);

            buttonImage.sprite = screenGrabSprite;

            yield return null;
        }

        Sprite snapShotImage(RectTransform f)
        {
            SrcCamera.Render ();
            Cleanup();

            Vector2 resolution = new Vector2(100, 100);

            // A new texture is created on every call; the coroutine releases the previous one.
            Texture2D snappedImage = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

            Debug.Log("frame.rect:" + frame.rect);

            // Copies the whole screen, starting at its lower-left corner, so the texture is
            // exactly Screen.width by Screen.height.
            snappedImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            snappedImage.Apply();

            return Sprite.Create(snappedImage, new Rect(0, 0, snappedImage.width, snappedImage.height), new Vector2(.5f, .5f), 100);
        }

        
        /// <summary>
        /// Forces a full garbage collection. It runs twice on each capture, once in the coroutine
        /// and once in snapShotImage.
        /// </summary>
        void Cleanup() {
             GC.Collect();
        }
	}
}
