/*
 * Converts colours to and from text: a known colour becomes its name, Color.Empty an empty string
 * and any other colour decimal A:R:G:B, so FromArgb(128, 255, 0, 0) round-trips as "128:255:0:0".
 */
using System;
using System.Drawing;

namespace VelneNo.Syntax
{
  internal class ColorText
  {
    public static string ColorToText(Color color)
    {
      if (color.IsNamedColor)
        return color.Name;
      if (color == Color.Empty)
        return string.Empty;
      return string.Format("{0}:{1}:{2}:{3}", (object) color.A, (object) color.R, (object) color.G, (object) color.B);
    }

    public static Color ParseColor(string text)
    {
      if (text == string.Empty)
        return Color.Empty;
      string[] parts = text.Split(':');
      if (parts.Length == 1)
        return Color.FromName(parts[0]);
      // Each of the four parts must be a valid byte or byte.Parse throws; any other part count
      // gives Color.Empty.
      if (parts.Length == 4)
      {
        byte alpha = byte.Parse(parts[0]);
        byte red = byte.Parse(parts[1]);
        byte green = byte.Parse(parts[2]);
        byte blue = byte.Parse(parts[3]);
        return Color.FromArgb((int) alpha, (int) red, (int) green, (int) blue);
      }
      return Color.Empty;
    }
  }
}
