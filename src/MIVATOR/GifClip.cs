using System;
using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
	public class GifClip : IDisposable
	{
		bool isDisposed;

		public GifClip (List<Texture2D> frames, int fps = 30)
		{
			// Needs at least one frame; all frames take the first frame's size.
			width = frames [0].width;
			height = frames [0].height;
			FramePerSecond = fps;
			Frames = frames;
			// Duration in seconds: 90 frames at 30 fps gives 3; an fps of zero gives infinity.
			Length = frames.Count / (float)fps;
		}

		public int width { get; private set; }

		public int height { get; private set; }

		public int FramePerSecond { get; private set; }

		public float Length { get; private set; }

		public List<Texture2D> Frames { get; private set; }

		~GifClip ()
		{
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposeManaged)
		{
			// Later calls do nothing, so textures are destroyed only once.
			if (!isDisposed) {
				if (disposeManaged) {
				}

				if (Frames != null) {
					foreach (var frame in Frames)
						Texture2D.Destroy (frame);

					Frames = null;
				}

				isDisposed = true;
			}
		}
	}
}
