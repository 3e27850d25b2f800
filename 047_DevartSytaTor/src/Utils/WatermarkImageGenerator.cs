using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using Devart.Shell;

namespace Devart.SytaTor.Utils
{
    public static class WatermarkImageGenerator
    {
        /// <summary>
        /// Uses the product name followed by " Trial" as the text.
        /// </summary>
        public static Bitmap Generate(Color color)
        {
            return Generate(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.Name) + " Trial", color);
        }

        public static Bitmap Generate(string text, Color color)
        {
            // 38-pixel sans-serif text rotated -20 degrees and drawn at alpha 80 of 255 (about 31%
            // opacity) on a transparent background.
            Font font = new Font(FontFamily.GenericSansSerif, 38, FontStyle.Regular, GraphicsUnit.Pixel);
            float rotationAngle = -20;
            SizeF textSize;

            // Measures on a 1x1 scratch bitmap, since the text size is needed before the final
            // bitmap can be sized.
            using (Bitmap tempBmp = new Bitmap(1, 1, PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(tempBmp))
                textSize = g.MeasureString(text, font);

            Size rotatedSizeWithoutPadding = CalcRotatedBitmapSize(textSize, rotationAngle);
            //padding for overhanging chars
            int paddingBottom = 40;

            // The height adds 40 pixels at the bottom for characters that hang below; the centre
            // below ignores that padding.
            Bitmap bmp = new Bitmap(rotatedSizeWithoutPadding.Width, rotatedSizeWithoutPadding.Height + paddingBottom, PixelFormat.Format32bppArgb);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                SizeF ba = g.VisibleClipBounds.Size;
                // Rotates around the centre of the unpadded area, drawing the text centred on the
                // origin.
                g.TranslateTransform(ba.Width / 2, (ba.Height - paddingBottom) / 2);
                g.RotateTransform(rotationAngle);
                using (Brush brush = new SolidBrush(Color.FromArgb(80, color)))
                    g.DrawString(text, font, brush, - (textSize.Width / 2), - (textSize.Height / 2));
            }
            font.Dispose();
            return bmp;
        }

        /// <summary>
        /// Calculate the dimensions of the longest line in nonrotated label 
        /// that needs to be drawn in order to drow rotated image full inside it
        /// so that the image comes out flush vertically with no cropping.
        /// </summary>
        /// <param name="size">Size of rectangle than need to be rotated</param>
        /// <param name="angle">Angle in degress by which rectangle should be rotated</param>
        /// <returns>Size of nonrotated oversized rectangle.</returns>
        private static Size CalcRotatedBitmapSize(SizeF size, float angle)
        {
            // convert angle to radians
            double angleDegree = angle * Math.PI / 180.0;
            // bring negative angles into the 0 - 360 degree range
            // so that the sin and cos values below
            // are taken for the right quadrant
            while(angleDegree < 0)
                angleDegree += 2 * Math.PI;

            double cos, sin, sizeSinCos, sizeCosSin;

            // Bounding box of a w x h rectangle rotated by a: width is w|cos a| + h|sin a| and
            // height is w|sin a| + h|cos a|. For 100x20 at -20 degrees this gives about 100.8 x
            // 52.6, rounded up to 101 x 53.
            if ((angleDegree >= 0 && angleDegree < (Math.PI / 2.0)) || (angleDegree >= Math.PI && angleDegree < (Math.PI * 1.5)))
            {
                cos = Math.Abs(Math.Cos(angleDegree)) * size.Width;
                sin = Math.Abs(Math.Sin(angleDegree)) * size.Width;

                sizeSinCos = Math.Abs(Math.Cos(angleDegree)) * size.Height;
                sizeCosSin = Math.Abs(Math.Sin(angleDegree)) * size.Height;
            }
            else
            {
                cos = Math.Abs(Math.Sin(angleDegree)) * size.Height;
                sin = Math.Abs(Math.Cos(angleDegree)) * size.Height;

                sizeSinCos = Math.Abs(Math.Sin(angleDegree)) * size.Width;
                sizeCosSin = Math.Abs(Math.Cos(angleDegree)) * size.Width;
            }

            double w = cos + sizeCosSin;
            double h = sin + sizeSinCos;
            return new Size((int)Math.Ceiling(w), (int)Math.Ceiling(h));
        }
    }
}
