using System;
using System.Drawing;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// A colour as hue, saturation and luminosity (each 0..1), made from a <see cref="Color"/> and
  /// turned back into one. A value type: a copy is adjusted without changing the original.
  /// Saturation and luminosity set outside 0..1 are clamped.
  /// </summary>
  public struct HslColor
  {
    private float hue;
    private float saturation;
    private float luminosity;
    private readonly int alpha;

    public HslColor(Color color)
    {
      alpha = color.A;
      float r = color.R / 255f;
      float g = color.G / 255f;
      float b = color.B / 255f;
      float max = Math.Max(r, Math.Max(g, b));
      float min = Math.Min(r, Math.Min(g, b));
      float delta = max - min;
      luminosity = (max + min) / 2f;
      if (delta == 0f)
      {
        hue = 0f;
        saturation = 0f;
      }
      else
      {
        saturation = luminosity < 0.5f ? delta / (max + min) : delta / (2f - max - min);
        float h;
        if (max == r)
          h = (g - b) / delta + (g < b ? 6f : 0f);
        else if (max == g)
          h = (b - r) / delta + 2f;
        else
          h = (r - g) / delta + 4f;
        hue = h / 6f;
      }
    }

    /// <summary>The hue, 0..1 around the colour wheel.</summary>
    public float Hue
    {
      get { return hue; }
      set
      {
        float h = value % 1f;
        hue = h < 0f ? h + 1f : h;
      }
    }

    public float Saturation
    {
      get { return saturation; }
      set { saturation = Clamp(value); }
    }

    public float Luminosity
    {
      get { return luminosity; }
      set { luminosity = Clamp(value); }
    }

    /// <summary>The colour in RGB, with the alpha of the colour it was made from.</summary>
    public Color ToColor()
    {
      float r, g, b;
      if (saturation == 0f)
        r = g = b = luminosity;
      else
      {
        float q = luminosity < 0.5f ? luminosity * (1f + saturation) : luminosity + saturation - luminosity * saturation;
        float p = 2f * luminosity - q;
        r = HueToRgb(p, q, hue + 1f / 3f);
        g = HueToRgb(p, q, hue);
        b = HueToRgb(p, q, hue - 1f / 3f);
      }
      return Color.FromArgb(alpha, ToByte(r), ToByte(g), ToByte(b));
    }

    private static float HueToRgb(float p, float q, float t)
    {
      if (t < 0f)
        t += 1f;
      if (t > 1f)
        t -= 1f;
      if (t < 1f / 6f)
        return p + (q - p) * 6f * t;
      if (t < 0.5f)
        return q;
      if (t < 2f / 3f)
        return p + (q - p) * (2f / 3f - t) * 6f;
      return p;
    }

    private static float Clamp(float value)
    {
      return value < 0f ? 0f : (value > 1f ? 1f : value);
    }

    private static int ToByte(float value)
    {
      return (int)Math.Round(Clamp(value) * 255f);
    }
  }
}
