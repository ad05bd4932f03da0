/*
 * Renders camera frames to textures and saves captures under the persistent data path. GIFs go
 * through a CielaSpike Task coroutine that switches threads. Frame reads and progress events run
 * on the main thread, while encoding and file writing run on a pool thread. Screenshots are
 * written straight away as PNG. Each finished file is handed to NativeShare, and gifPath is set
 * only once a GIF is fully written.
 */
using System;
using System.Collections;
using System.IO;
using CielaSpike;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Renders camera frames and writes captures under persistentDataPath: a GIF89a of played-back frames, encoded
    /// frame by frame in the background with onGifEncodingProgress (0 to 1) raised on the main thread after each,
    /// and PNG screenshots. Each file written is handed to the native share sheet; gifPath is the last GIF.
    /// </summary>
    public class CaptureManager : UnitySingleton<CaptureManager>
    {
        public int gifWidth = 160;
        public int gifHeight = 90;
        public int gifFrameRate = 15;
        /// <summary>
        /// Null until the first GIF is written; because it is set only after the write, a caller
        /// can poll it and then read a complete file.
        /// </summary>
        public string gifPath;

        public event Action<float> onGifEncodingProgress;

        protected override void Init()
        {
            Persist = false;
        }

        public Texture2D captureFrame(Camera camera, int width, int height)
        {
            var target = new RenderTexture(width, height, 24);
            // The target is attached only for this one Render and cleared right after, so the
            // camera goes back to rendering to the screen.
            camera.targetTexture = target;
            camera.Render();
            camera.targetTexture = null;
            // ReadPixels copies from RenderTexture.active, so the target must be active while it
            // runs.
            RenderTexture.active = target;
            var frame = new Texture2D(width, height, TextureFormat.RGB24, false);
            frame.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            frame.Apply();
            RenderTexture.active = null;
            return frame;
        }

        public void writeGif(GifClip clip)
        {
            this.StartCoroutineAsync(encodeGif(clip));
        }

        IEnumerator encodeGif(GifClip clip)
        {
            // The Task starts on a pool thread, so the coroutine jumps back to Unity first; the
            // encoder and the frame reads are set up on the main thread.
            yield return Ninja.JumpToUnity;
            var encoder = new GIF89aEnCoder(clip.FramePerSecond);
            int count = clip.Frames.Count;
            for (int i = 0; i < count; i++)
            {
                var image = new BitmapData(clip.Frames[i]);
                // Only addFrame runs in the background; the frame was already copied into
                // BitmapData on the main thread.
                yield return Ninja.JumpBack;
                encoder.addFrame(image);
                yield return Ninja.JumpToUnity;
                // Progress (i+1)/(count+1) keeps 1 for the finished file; with 4 frames it goes
                // 0.2, 0.4, 0.6, 0.8, then 1.
                progress((i + 1f) / (count + 1));
            }
            // The clip is disposed only after every frame has been read out.
            clip.Dispose();
            string path = newPath(".gif");
            yield return Ninja.JumpBack;
            File.WriteAllBytes(path, encoder.finish());
            yield return Ninja.JumpToUnity;
            gifPath = path;
            progress(1f);
            new NativeShare().AddFile(path).Share();
        }

        public void saveScreenShot(Texture2D frame)
        {
            string path = newPath(".png");
            // Runs synchronously on the caller's thread and destroys the given texture, so the
            // caller must not use it afterwards.
            File.WriteAllBytes(path, frame.EncodeToPNG());
            Destroy(frame);
            new NativeShare().AddFile(path).Share();
        }

        void progress(float value)
        {
            if (onGifEncodingProgress != null)
            {
                onGifEncodingProgress(value);
            }
        }

        static string newPath(string extension)
        {
            // The name comes from the local date and time down to milliseconds.
            return Path.Combine(Application.persistentDataPath, "capture_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + extension);
        }
    }
}
