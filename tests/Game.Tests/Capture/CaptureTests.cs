/*
 * Drives the pause menu's capture buttons in a PauseLevel. The GIF button rewinds the ride and
 * encodes the last five seconds in slow motion into a file. Its progress fills the share button's
 * bar, and the file goes to NativeShare. Screenshot shares a PNG, and two Video presses start and
 * stop Everyplay recording and then show its sharing dialog.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Game.Tests.Riding;
using MIVATOR;
using UnityEngine;
using Xunit;
using static Game.Tests.Pause.PauseLevel;

namespace Game.Tests.Capture
{
    public class CaptureTests : World
    {
        [Fact]
        public void TheGifButtonWritesTheFiveSecondsBeforeNowInSlowMotionWithProgressToTheShareButton()
        {
            Build(7f);
            Click("Menus/Gameplay/PauseButton");
            Ride.For(0.1f);
            var progress = new List<float>();
            CaptureManager.Instance.onGifEncodingProgress += progress.Add;
            // A 16 × 9 GIF keeps the 301-frame encode small; the header check reads these sizes
            // back.
            CaptureManager.Instance.gifWidth = 16;
            CaptureManager.Instance.gifHeight = 9;
            Click("Menus/Pause/SlowMotion");
            var now = PlayerObserver.Instance.getAltTime();
            // More than 5 s have passed, so a full window lies behind the pause.
            Assert.True(now > 5f);

            Click("Menus/Pause/TakeGif");
            Ride.For(0.5f);
            // Half a second after the press the replay has gone back more than 4 s.
            Assert.True(PlayerObserver.Instance.getAltTime() < now - 4f);
            // Each poll steps the engine and sleeps 1 ms until gifPath is set, at most 2000 times.
            for (var i = 0; i < 2000 && CaptureManager.Instance.gifPath == null; i++)
            {
                EngineHost.Step(0.02f);
                Thread.Sleep(1);
            }

            // The window is 5 s, each frame a quarter of 1/15 s of it: 301 frames of the pause camera's background.
            var gif = File.ReadAllBytes(CaptureManager.Instance.gifPath);
            Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(gif, 0, 6));
            // Bytes 6 to 9 are the GIF's width and height, 16-bit little-endian: 16 and 9.
            Assert.Equal(new byte[] { 16, 0, 9, 0 }, gif.Skip(6).Take(4));
            var (frames, delays) = GifEncoderTests.Decode(gif);
            // 5 s at 1/60 s a frame is 300 intervals, or 301 frames counting both ends.
            Assert.Equal(301, frames.Count);
            // GIF delays are in hundredths of a second; 1/15 s is 6.67, rounded to 7.
            Assert.All(delays, d => Assert.Equal(7, d));
            Assert.All(frames, f => Assert.All(f, p => Assert.Equal(new Color32(102, 170, 204, 255), p)));
            Assert.Equal(now, PlayerObserver.Instance.getAltTime(), 3);
            // One report per frame plus one more, ending at 1.
            Assert.Equal(302, progress.Count);
            Assert.Equal(1f, progress.Last());
            Assert.Equal(1f, GameObject.Find("Menus/Pause/ShareGif/ProgressBar/Fill").GetComponent<RectTransform>().anchorMax.x);
            // Exactly one share was made, holding just the GIF's path.
            Assert.Equal(CaptureManager.Instance.gifPath, NativeShare.shared.Single().Single());
        }

        [Fact]
        public void ScreenshotSharesThePauseViewAsAPngAndVideoStartsThenStopsAndOffersTheRecording()
        {
            Build(0.5f);
            Click("Menus/Gameplay/PauseButton");
            Ride.For(0.1f);

            Click("Menus/Pause/Capture/Screenshot");
            var png = File.ReadAllBytes(NativeShare.shared.Single().Single());
            Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
            // Bytes 16 to 23 are the IHDR width and height, big-endian: 0x0780 = 1920 and 0x0438 =
            // 1080.
            Assert.Equal(new byte[] { 0, 0, 7, 128, 0, 0, 4, 56 }, png.Skip(16).Take(8));

            Click("Menus/Pause/Capture/Video");
            Assert.True(Everyplay.IsRecording());
            Click("Menus/Pause/Capture/Video");
            Assert.False(Everyplay.IsRecording());
            // The second press both stops recording and opens the sharing modal.
            Assert.Equal(new[] { "StartRecording", "StopRecording", "ShowSharingModal" }, Everyplay.calls);
        }
    }
}
