using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// PageBand's method forms of <see cref="HeaderFooterInfo"/> (GetMargin, GetSize,
  /// PrintControl, Assign) and the obfuscated accessors PageView and FontSettingsBinder call,
  /// named in PageBand's declaration order: avt Draw, avu CopyFrom, avz/av0 LeftText,
  /// av3/av4 RightText, av7/av8 Font, av9/awa Offset, awb/awc IsVisible, awd/awe MirrorPages.
  /// </summary>
  internal partial class PageBand
  {
    public Point GetMargin()
    {
      return this.Offset;
    }

    /// <summary>
    /// One line of the band's font high, and as wide as its three texts side by side.
    /// </summary>
    public Size GetSize()
    {
      int width = 0;
      foreach (string text in new string[] { this.LeftText, this.CenterText, this.RightText })
      {
        if (!string.IsNullOrEmpty(text))
          width += TextRenderer.MeasureText(text, this.Font).Width;
      }
      return new Size(width, this.Font.Height);
    }

    public void PrintControl(Canvas canvas, Rectangle rect, int pageIndex, int pageCount, bool showPageNumber)
    {
      this.Draw(canvas, rect, pageIndex, pageCount, showPageNumber);
    }

    public void Assign(HeaderFooterInfo source)
    {
      this.CopyFrom(source);
    }

    internal void avt(Canvas canvas, Rectangle rect, int pageIndex, int pageCount, bool showPageNumber)
    {
      this.Draw(canvas, rect, pageIndex, pageCount, showPageNumber);
    }

    internal void avu(HeaderFooterInfo source)
    {
      this.CopyFrom(source);
    }

    internal string avz()
    {
      return this.LeftText;
    }

    internal void av0(string value)
    {
      this.LeftText = value;
    }

    internal string av3()
    {
      return this.RightText;
    }

    internal void av4(string value)
    {
      this.RightText = value;
    }

    internal Font av7()
    {
      return this.Font;
    }

    internal void av8(Font value)
    {
      this.Font = value;
    }

    internal Point av9()
    {
      return this.Offset;
    }

    internal void awa(Point value)
    {
      this.Offset = value;
    }

    internal bool awb()
    {
      return this.IsVisible;
    }

    internal void awc(bool value)
    {
      this.IsVisible = value;
    }

    internal bool awd()
    {
      return this.MirrorPages;
    }

    internal void awe(bool value)
    {
      this.MirrorPages = value;
    }
  }
}
