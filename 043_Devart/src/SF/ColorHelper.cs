/*
 * Static colour helpers used by the colour scheme code: a visual-style substitution keyed on the
 * OS major version, arithmetic that lightens, blends and mixes RGB values, and a screen
 * colour-depth query. Every colour method returns a fully opaque colour, and the mixers clamp or
 * truncate each channel to 0–255. The methods share no state, so they can be called in any order.
 */
using System;
using System.Drawing;
using Crownwood.DotNetMagic.Common;

namespace SF
{
    internal sealed class ColorHelper
    {
        private ColorHelper()
        {
        }

        /// <summary>
        /// Only Office2003 is swapped for IDE2005, and only when the OS major version is 6 or
        /// higher; any other style, or an older OS, is returned unchanged.
        /// </summary>
        public static VisualStyle AdjustStyleForOS(VisualStyle style)
        {
            if (Environment.OSVersion.Version.Major >= 6 && style == VisualStyle.Office2003)
            {
                style = VisualStyle.IDE2005;
            }
            return style;
        }

        /// <summary>
        /// Moves each channel halfway toward 255; integer division truncates, so odd gaps round
        /// toward white. For example, (100, 50, 0) becomes 255-155/2=178, 255-205/2=153 and
        /// 255-255/2=128.
        /// </summary>
        public static Color LightenColor(Color color)
        {
            Color result;
            // These two exact RGB inputs skip the halving formula and map to fixed lighter
            // colours; the input's alpha is ignored here.
            if (color.R == 212 && color.G == 208 && color.B == 200)
            {
                result = Color.FromArgb(247, 243, 233);
            }
            else if (color.R == 236 && color.G == 233 && color.B == 216)
            {
                result = Color.FromArgb(255, 251, 233);
            }
            else
            {
                int red = 255 - (255 - (int)color.R) / 2;
                int green = 255 - (255 - (int)color.G) / 2;
                int blue = 255 - (255 - (int)color.B) / 2;
                result = Color.FromArgb(red, green, blue);
            }
            return result;
        }

        /// <summary>
        /// The alpha argument is the weight of first, out of 255: 255 gives first, 0 gives second.
        /// Input alphas are forced to 255, so transparency never affects the mix. For example, R
        /// 200 and 100 with alpha 128 gives 100.39+49.80=150.2, which truncates to 150.
        /// </summary>
        public static Color BlendColors(Color first, Color second, int alpha)
        {
            Color color = Color.FromArgb(255, first);
            Color color2 = Color.FromArgb(255, second);
            float num = (float)color.R;
            float num2 = (float)color.G;
            float num3 = (float)color.B;
            float num4 = (float)color2.R;
            float num5 = (float)color2.G;
            float num6 = (float)color2.B;
            float num7 = num * (float)alpha / 255f + num4 * ((float)(255 - alpha) / 255f);
            float num8 = num2 * (float)alpha / 255f + num5 * ((float)(255 - alpha) / 255f);
            float num9 = num3 * (float)alpha / 255f + num6 * ((float)(255 - alpha) / 255f);
            // Casting to byte drops the fraction rather than rounding.
            byte red = (byte)num7;
            byte green = (byte)num8;
            byte blue = (byte)num9;
            return Color.FromArgb(255, (int)red, (int)green, (int)blue);
        }

        /// <summary>
        /// The handle from Cfw.xfu is read twice through mW.Iss and then handed back to Cfw.rf2;
        /// the release comes after both reads because they use it. The result is the product of the
        /// two reads.
        /// </summary>
        public static int GetColorDepth()
        {
            IntPtr intPtr = Cfw.xfu(IntPtr.Zero);
            int num = mW.Iss(intPtr, 14);
            int num2 = mW.Iss(intPtr, 12);
            Cfw.rf2(IntPtr.Zero, intPtr);
            return num * num2;
        }

        /// <summary>
        /// Delegates with a zero-weighted Color.Empty third term, whose channels are 0, so only the
        /// first two colours contribute.
        /// </summary>
        public static Color MixColors(Color first, float firstWeight, Color second, float secondWeight)
        {
            return ColorHelper.MixColors(first, firstWeight, second, secondWeight, Color.Empty, 0f);
        }

        /// <summary>
        /// The weights are not normalised. Each channel is the weighted sum truncated toward zero
        /// and then clamped to 0–255. For example, 0.95×200 + 0.05×100 = 195, and weights of 1 and
        /// 1 on 200 and 100 give 300, which clamps to 255.
        /// </summary>
        public static Color MixColors(Color first, float firstWeight, Color second, float secondWeight, Color third, float thirdWeight)
        {
            int num = (int)((float)first.R * firstWeight + (float)second.R * secondWeight + (float)third.R * thirdWeight);
            int num2 = (int)((float)first.G * firstWeight + (float)second.G * secondWeight + (float)third.G * thirdWeight);
            int num3 = (int)((float)first.B * firstWeight + (float)second.B * secondWeight + (float)third.B * thirdWeight);
            if (num < 0)
            {
                num = 0;
            }
            if (num > 255)
            {
                num = 255;
            }
            if (num2 < 0)
            {
                num2 = 0;
            }
            if (num2 > 255)
            {
                num2 = 255;
            }
            if (num3 < 0)
            {
                num3 = 0;
            }
            if (num3 > 255)
            {
                num3 = 255;
            }
            return Color.FromArgb(num, num2, num3);
        }
    }
}
