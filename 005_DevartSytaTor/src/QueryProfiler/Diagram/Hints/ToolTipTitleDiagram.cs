/*
 * A title tooltip item with an optional foreground colour. The colour is given either as a
 * SkinColors member, looked up in the visual style service, or as a color name. Its view info
 * takes the left indent straight from the item.
 */
using System;
using System.Drawing;
using Devart.Shell;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  public class ToolTipTitleDiagram : ToolTipTitleItem, IToolTipDiagramItem
  {
    public ToolTipTitleDiagram(string text)
    {
      // Null or empty text is rejected.
      if (string.IsNullOrEmpty(text))
        throw new ArgumentException("text");
      this.Text = text;
    }

    public ToolTipTitleDiagram(string text, string foreColor) : this(text)
    {
      if (!string.IsNullOrEmpty(foreColor))
      {
        var skinColorPrefix = "SkinColors";
        if (foreColor.StartsWith(skinColorPrefix, StringComparison.Ordinal))
        {
          // The prefix and the one separator character after it are dropped. A name that is not a
          // SkinColors member leaves the colour unchanged.
          if (Enum.TryParse(foreColor.Substring(skinColorPrefix.Length + 1), out SkinColors skinName))
          {
            this.Appearance.ForeColor = ServiceManager.VisualStyle.GetColor(skinName);
          }
        }
        else
        {
          // Any string without the prefix is read as a color name.
          this.Appearance.ForeColor = Color.FromName(foreColor);
        }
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
        ViewInfo.Bounds = value;
        ViewInfo.TextBounds = value;
      }
    }

    protected override BaseToolTipItem CreateInstance()
    {
      // Only the text is copied; a colour set through the second constructor is not carried over.
      return new ToolTipTitleDiagram(this.Text);
    }

    protected override ObjectPainter CreatePainter()
    {
      return new TitleItemPainter();
    }

    protected override BaseToolTipItemViewInfo CreateViewInfo()
    {
      return new TitleViewInfo(this);
    }
  }

  internal class TitleItemPainter : ToolTipItemPainter
  {
  }

  public class TitleViewInfo : ToolTipTitleItemViewInfo
  {
    public TitleViewInfo(ToolTipItem item) : base(item)
    {
    }

    protected override int LeftContentIndent
    {
      get
      {
        // The content indent is the item's own LeftIndent.
        return Item.LeftIndent;
      }
    }
  }
}
