/*
 * Wraps a multi-frame image and returns copies of single frames, stepping through them in order.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Devart.SytaTor.UI.Common
{
	internal class AnimatedImage
	{
		private Image image;
		private FrameDimension frameDimension;
		private int frameCount;
		private int currentFrame = -1;

		public AnimatedImage(Image image)
		{
			this.image = image;
			frameDimension = new FrameDimension(this.image.FrameDimensionsList[0]);
			frameCount = this.image.GetFrameCount(frameDimension);
		}

		public Image GetFrame(int index)
		{
			image.SelectActiveFrame(frameDimension, index);
			return image.Clone() as Image;
		}

		public Image GetNextFrame()
		{
			currentFrame++;
			// Wraps to 0 after the last frame, so with 3 frames successive calls return frames 0,
			// 1, 2 and then 0 again.
			if (currentFrame >= frameCount || currentFrame < 1)
				currentFrame = 0;
			return GetFrame(currentFrame);
		}
	}
}
