/*
 * Steps through the frames of an animated image in a loop. The first frame dimension and the frame
 * count are read once, in the constructor. Each call selects a frame on the shared image and
 * returns a clone of it.
 */
using d = System.Drawing;
using i = System.Drawing.Imaging;
using tp = System.Threading;

namespace Devart.SytaTor.UI
{
    internal class GifDecoder
    {
        private d::Image _gifImage;
        private i::FrameDimension _dimension;
        private int _frameCount;
        /// <summary>
        /// -1 makes the first GetNextFrame call return frame 0.
        /// </summary>
        private int _currentFrame = -1;
        public GifDecoder(d::Image gifImage)
        {
            _gifImage = gifImage;
            _dimension = new i::FrameDimension(_gifImage.FrameDimensionsList[0]);
            _frameCount = _gifImage.GetFrameCount(_dimension);
        }
        public d::Image GetAt(int frame)
        {
            _gifImage.SelectActiveFrame(_dimension, frame);
            return _gifImage.Clone() as d::Image;
        }
        public d::Image GetNextFrame()
        {
            _currentFrame += 1;
            // Wraps to 0 once past the last frame. With 3 frames, calls return 0, 1, 2, 0, 1 and
            // so on.
            if ((_currentFrame >= _frameCount) || (_currentFrame < 1)) _currentFrame = 0;
            return GetAt(_currentFrame);
        }
    }
}
