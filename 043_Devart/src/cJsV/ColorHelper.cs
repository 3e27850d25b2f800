/*
 * Static color helpers for painting: a style swap that depends on the operating system's major
 * version, lightening toward white, two ways to blend RGB channels, and a screen color-depth
 * query. ColorScheme uses GetColorDepth and MergeColors when it builds its derived colors.
 */
namespace cJsV
{
    using Crownwood.DotNetMagic.Common;
    using CSJu;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal sealed class ColorHelper
    {
        /// <summary>
        /// Private, so the class is never instantiated and every member is static.
        /// </summary>
        private ColorHelper()
        {
        }

        public static VisualStyle ValidateStyle(VisualStyle style)
        {
            // Office2003 becomes IDE2005 only when the major version is 6 or higher; any other
            // input is returned unchanged.
            if ((Environment.OSVersion.Version.Major >= 6) && (style == VisualStyle.Office2003))
            {
                style = VisualStyle.IDE2005;
            }
            return style;
        }

        public static Color LightenColor(Color c)
        {
            Color color;
            // Two exact input colors map to fixed results instead of using the formula.
            if (((c.R == 0xd4) && (c.G == 0xd0)) && (c.B == 200))
            {
                color = Color.FromArgb(0xf7, 0xf3, 0xe9);
            }
            else if (((c.R == 0xec) && (c.G == 0xe9)) && (c.B == 0xd8))
            {
                color = Color.FromArgb(0xff, 0xfb, 0xe9);
            }
            else
            {
                // Each channel moves halfway toward 255 with integer division, e.g. R 100 gives
                // 255 - 155/2 = 178, and the result is opaque.
                int num = 0xff - ((0xff - c.R) / 2);
                int num2 = 0xff - ((0xff - c.G) / 2);
                int num3 = 0xff - ((0xff - c.B) / 2);
                color = Color.FromArgb(num, num2, num3);
            }
            return color;
        }

        public static Color BlendColors(Color c, Color other, int alpha)
        {
            Color color = Color.FromArgb(0xff, c);
            Color color2 = Color.FromArgb(0xff, other);
            float num = color.R;
            float num2 = color.G;
            float num3 = color.B;
            float num4 = color2.R;
            float num5 = color2.G;
            float num6 = color2.B;
            // alpha weights c and 255 - alpha weights other, so 255 gives c and 0 gives other.
            // Example: alpha 128 with R 200 and 0 gives 200*128/255 = 100.39, which the byte cast
            // truncates to 100.
            float num7 = ((num * alpha) / 255f) + (num4 * ((255 - alpha) / 255f));
            float num8 = ((num2 * alpha) / 255f) + (num5 * ((255 - alpha) / 255f));
            float num9 = ((num3 * alpha) / 255f) + (num6 * ((255 - alpha) / 255f));
            byte num10 = (byte) num7;
            byte num11 = (byte) num8;
            byte num12 = (byte) num9;
            return Color.FromArgb(0xff, num10, num11, num12);
        }

        public static int GetColorDepth()
        {
            // Gets a handle from QJDe.AJX2, reads indexes 14 and 12 through eJWY.MJWI, releases
            // the handle with QJDe.bJXC, then returns the product of the two values.
            IntPtr hdc = QJDe.AJX2(IntPtr.Zero);
            int num2 = eJWY.MJWI(hdc, 14);
            int num = eJWY.MJWI(hdc, 12);
            QJDe.bJXC(IntPtr.Zero, hdc);
            return (num2 * num);
        }

        public static Color MergeColors(Color color1, float percent1, Color color2, float percent2)
        {
            // Color.Empty has zero RGB channels, so the third term adds nothing.
            return MergeColors(color1, percent1, color2, percent2, Color.Empty, 0f);
        }

        public static Color MergeColors(Color color1, float percent1, Color color2, float percent2, Color color3, float percent3)
        {
            int num = (int) (((color1.R * percent1) + (color2.R * percent2)) + (color3.R * percent3));
            int num2 = (int) (((color1.G * percent1) + (color2.G * percent2)) + (color3.G * percent3));
            int num3 = (int) (((color1.B * percent1) + (color2.B * percent2)) + (color3.B * percent3));
            // Weights need not sum to 1, so each truncated channel is clamped to 0..255 here.
            if (num < 0)
            {
                num = 0;
            }
            if (num > 0xff)
            {
                num = 0xff;
            }
            if (num2 < 0)
            {
                num2 = 0;
            }
            if (num2 > 0xff)
            {
                num2 = 0xff;
            }
            if (num3 < 0)
            {
                num3 = 0;
            }
            if (num3 > 0xff)
            {
                num3 = 0xff;
            }
            return Color.FromArgb(num, num2, num3);
        }
    }
}
