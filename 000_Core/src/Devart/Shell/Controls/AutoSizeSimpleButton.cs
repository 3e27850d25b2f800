using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A button that fits its size to its text, in the way AutoSizeType tells, whenever the text,
  /// the font or the way changes. The text takes 8 pixels more in width and 9 in height (as the
  /// auto-sizing button of the ZalbeLia part, Ind8.AutoSizeSimpleButton).
  /// </summary>
  public class AutoSizeSimpleButton : SimpleButton
  {
    private const int HorizontalPadding = 8;
    private const int VerticalPadding = 9;

    private AutoSizeType autoSizeType = AutoSizeType.Width;

    [DefaultValue(AutoSizeType.Width)]
    public AutoSizeType AutoSizeType
    {
      get { return autoSizeType; }
      set
      {
        if (autoSizeType == value)
          return;
        autoSizeType = value;
        FitToText();
      }
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
      Size text = MeasureText();
      switch (autoSizeType)
      {
        case AutoSizeType.Height:
          return new Size(Width, text.Height);
        case AutoSizeType.ExpandOnly:
          return new Size(Math.Max(Width, text.Width), Math.Max(Height, text.Height));
        default:
          return new Size(Math.Max(text.Width, MinimumSize.Width), Height);
      }
    }

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      FitToText();
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      FitToText();
    }

    private void FitToText()
    {
      Size = GetPreferredSize(Size.Empty);
    }

    private Size MeasureText()
    {
      Size text;
      if (autoSizeType == AutoSizeType.Height)
        text = TextRenderer.MeasureText(Text ?? string.Empty, Font,
          new Size(Math.Max(1, Width - HorizontalPadding), int.MaxValue), TextFormatFlags.WordBreak);
      else
        text = TextRenderer.MeasureText(Text ?? string.Empty, Font);
      return new Size(text.Width + HorizontalPadding, text.Height + VerticalPadding);
    }
  }
}
