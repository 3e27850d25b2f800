/*
 * Steps through the frames of a multi-frame image in a repeating cycle and returns each selected
 * frame as a separate copy. Frames are counted along the image's first frame dimension.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SytaTor.UI
{
	internal class AnimatedImage
	{
		private Image image;

		private System.Drawing.Imaging.FrameDimension frameDimension;

		private int frameCount;

		private int currentFrame = -1;

		public AnimatedImage(Image image)
		{
			this.image = image;
			frameDimension = new System.Drawing.Imaging.FrameDimension(this.image.FrameDimensionsList[0]);
			frameCount = this.image.GetFrameCount(frameDimension);
		}

		public Image GetFrame(int index)
		{
			// Selecting a frame changes the shared image, so the clone keeps the returned frame
			// apart from later selections.
			image.SelectActiveFrame(frameDimension, index);
			return image.Clone() as Image;
		}

		public Image GetNextFrame()
		{
			// Starting at -1 makes the first call return frame 0, so with three frames successive
			// calls give 0, 1, 2, 0.
			currentFrame++;
			if (currentFrame >= frameCount || currentFrame < 1)
			{
				currentFrame = 0;
			}
			return GetFrame(currentFrame);
		}
	}
}
