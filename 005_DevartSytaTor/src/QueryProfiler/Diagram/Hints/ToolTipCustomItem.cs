/*
 * A plain-text tooltip item, capped at 400 pixels wide. It wraps its text through
 * CustomItemViewInfo and draws it with CustomItemPainter.
 */
using System;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  public class ToolTipCustomItem : ToolTipItem, IToolTipDiagramItem
  {
    public ToolTipCustomItem(string text)
    {
      // Null or empty text is rejected.
      if (string.IsNullOrEmpty(text))
        throw new ArgumentException("text");
      Text = text;
    }

    //custom width
    protected override int DefaultMaxWidth
    {
      get
      {
        return 400;
      }
    }

    public Rectangle Bounds
    {
      get
      {
        return ViewInfo.Bounds;
      }
      set
      {
        // TextBounds follows Bounds, so the painter, which draws from TextBounds, uses the width
        // HintSuperToolTip assigns.
        ViewInfo.Bounds = value;
        ViewInfo.TextBounds = value;
      }
    }

    protected override BaseToolTipItem Clone()
    {
      // The copy carries the font and horizontal alignment together with their Use flags.
      var instance = new ToolTipCustomItem(Text);
      instance.Appearance.Font = Appearance.Font;
      instance.Appearance.Options.UseFont = Appearance.Options.UseFont;
      instance.Appearance.TextOptions.HAlignment = Appearance.HAlignment;
      instance.Appearance.Options.UseTextOptions = Appearance.Options.UseTextOptions;
      return instance;
    }

    // creates the painter of the item
    protected override ObjectPainter CreatePainter()
    {
      // CustomItemPainter casts the view info to CustomItemViewInfo, so this painter must stay
      // paired with the view info created below.
      return new CustomItemPainter();
    }

    // creates the view info of the item
    protected override BaseToolTipItemViewInfo CreateViewInfo()
    {
      return new CustomItemViewInfo(this);
    }
  }
}
