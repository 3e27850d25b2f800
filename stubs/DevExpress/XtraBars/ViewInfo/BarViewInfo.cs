// Stand-in for the DevExpress XtraBars bar view infos (CustomViewInfo, DockedBarControlViewInfo, SkinDockedBarControlViewInfo,
// BarLinkViewInfo, BarStaticLinkViewInfo) and their draw parameters: they measure a docked bar's links, and the widths they
// settle on are given to the links' tool strip items (see Controls.DockedBarControl).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Controls;

namespace DevExpress.XtraBars.ViewInfo
{
  public class BarConstants
  {
    /// <summary>Width of the quick customization (overflow) button at the end of a bar.</summary>
    public int BarQuickButtonWidth { get; set; } = 12;

    /// <summary>Width a group separator takes between two links: that of a tool strip separator.</summary>
    public int BarSeparatorWidth { get; set; } = 6;
  }

  public class BarDrawParameters
  {
    private readonly BarConstants constants = new BarConstants();

    public BarConstants Constants
    {
      get { return constants; }
    }

    /// <summary>The caption format of links: one line, vertically centred.</summary>
    public StringFormat LinkCaptionStringFormat { get; } = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center };
  }

  public abstract class CustomViewInfo
  {
    protected CustomViewInfo(BarManager manager, BarDrawParameters parameters)
    {
      Manager = manager;
      DrawParameters = parameters ?? new BarDrawParameters();
    }

    public BarManager Manager { get; private set; }

    public BarDrawParameters DrawParameters { get; private set; }

    /// <summary>Forgets the sizes measured in the last pass.</summary>
    public virtual void ClearHash()
    {
    }
  }

  /// <summary>Measures the links of a bar control and lays them into rows.</summary>
  public class CustomBarControlViewInfo : CustomViewInfo
  {
    private readonly Hashtable linkSizes = new Hashtable();

    public CustomBarControlViewInfo(BarManager manager, BarDrawParameters parameters, CustomControl barControl) : base(manager, parameters)
    {
      BarControl = barControl;
    }

    public CustomControl BarControl { get; private set; }

    public Bar Bar
    {
      get
      {
        DockedBarControl docked = BarControl as DockedBarControl;
        return docked == null ? null : docked.Bar;
      }
    }

    /// <summary>The links the bar shows: visible ones whose item is not hidden.</summary>
    public ArrayList ReallyVisibleLinks
    {
      get
      {
        ArrayList list = new ArrayList();
        if (Bar != null)
          foreach (BarItemLink link in Bar.ItemLinks)
            if (link.CanVisible)
              list.Add(link);
        return list;
      }
    }

    public override void ClearHash()
    {
      linkSizes.Clear();
    }

    /// <summary>The room a side of the bar takes from its links: the tool strip's padding, and the grip before the links.</summary>
    public int CalcIndent(BarIndent indent)
    {
      ToolStrip strip = Bar == null ? null : Bar.ToolStrip;
      Padding padding = strip == null ? Padding.Empty : strip.Padding;
      switch (indent)
      {
        case BarIndent.Left:
          return padding.Left;
        case BarIndent.Right:
          return padding.Right;
        case BarIndent.Top:
          return padding.Top;
        case BarIndent.Bottom:
          return padding.Bottom;
        case BarIndent.BeforeLinks:
          return strip != null && strip.GripStyle == ToolStripGripStyle.Visible ? strip.GripRectangle.Width + strip.GripMargin.Horizontal : 0;
        default:
          return 0;
      }
    }

    /// <summary>Whether the bar shows the quick customization button: the bar and the manager both allow it.</summary>
    public bool IsAllowQuickCustomization(object sourceObject)
    {
      Bar bar = sourceObject as Bar ?? Bar;
      return bar != null && bar.OptionsBar.AllowQuickCustomization && Manager != null && Manager.AllowQuickCustomization;
    }

    public Size CalcLinkSize(BarItemLink link, Graphics g, object sourceObject)
    {
      object size = linkSizes[link];
      if (size == null)
        linkSizes[link] = size = link.ViewInfo.CalcLinkSize(g, sourceObject);
      return (Size)size;
    }

    /// <summary>
    /// Lays the links into rows no wider than the bar (one row unless the bar is multi-line): an ArrayList of rows, each an
    /// ArrayList of links; the room left in the last row goes to restWidth.
    /// </summary>
    protected virtual ArrayList PreCalcMultiLineSize(Graphics g, object sourceObject, int maxBarWidth, ref int restWidth)
    {
      ArrayList rows = new ArrayList();
      ArrayList row = new ArrayList();
      rows.Add(row);
      int room = maxBarWidth - CalcIndent(BarIndent.Left) - CalcIndent(BarIndent.Right) - CalcIndent(BarIndent.BeforeLinks) - CalcIndent(BarIndent.AfterLinks);
      int left = room;
      bool multiLine = Bar != null && Bar.OptionsBar.MultiLine;
      foreach (BarItemLink link in ReallyVisibleLinks)
      {
        int width = CalcLinkSize(link, g, sourceObject).Width + (link.BeginGroup && row.Count > 0 ? DrawParameters.Constants.BarSeparatorWidth : 0);
        if (multiLine && row.Count > 0 && width > left)
        {
          row = new ArrayList();
          rows.Add(row);
          left = room;
        }
        row.Add(link);
        left -= width;
      }
      restWidth = left;
      return rows;
    }

    /// <summary>Measures the bar for the given width and gives each link's tool strip item the width measured for it.</summary>
    public void CalcViewInfo(Graphics g, object sourceObject, int maxBarWidth)
    {
      ClearHash();
      int rest = 0;
      PreCalcMultiLineSize(g, sourceObject, maxBarWidth, ref rest);
      // Sizes are measured again: the pass above may have changed what the links' view infos answer.
      ClearHash();
      foreach (BarItemLink link in ReallyVisibleLinks)
      {
        ToolStripItem item = link.ToolItem;
        if (item == null)
          continue;
        int natural = item.GetPreferredSize(Size.Empty).Width;
        int width = CalcLinkSize(link, g, sourceObject).Width;
        if (width != natural)
        {
          item.AutoSize = false;
          item.Width = width;
        }
        else if (!item.AutoSize && link.UserWidth == 0)
          item.AutoSize = true;
      }
    }
  }

  public class DockedBarControlViewInfo : CustomBarControlViewInfo
  {
    public DockedBarControlViewInfo(BarManager manager, BarDrawParameters parameters, CustomControl barControl) : base(manager, parameters, barControl)
    {
    }
  }

  public class SkinDockedBarControlViewInfo : DockedBarControlViewInfo
  {
    public SkinDockedBarControlViewInfo(BarManager manager, BarDrawParameters parameters, CustomControl barControl) : base(manager, parameters, barControl)
    {
    }
  }

  /// <summary>Measures one link: its tool strip item's size, or its caption's when it is not shown yet.</summary>
  public class BarLinkViewInfo
  {
    public BarLinkViewInfo(BarDrawParameters parameters, BarItemLink link)
    {
      DrawParameters = parameters;
      Link = link;
    }

    public BarDrawParameters DrawParameters { get; private set; }

    public BarItemLink Link { get; private set; }

    public virtual StringFormat LinkCaptionStringFormat
    {
      get { return DrawParameters.LinkCaptionStringFormat; }
    }

    /// <summary>True when the link stands on a vertical bar whose links are turned on their side.</summary>
    public bool IsDrawVerticalRotated
    {
      get
      {
        Bar bar = Link.Bar;
        return bar != null && bar.OptionsBar.RotateWhenVertical && (bar.DockStyle == BarDockStyle.Left || bar.DockStyle == BarDockStyle.Right);
      }
    }

    public Size CalcLinkSize(Graphics g, object sourceObject)
    {
      Bar bar = Link.Bar;
      bool vertical = bar != null && (bar.DockStyle == BarDockStyle.Left || bar.DockStyle == BarDockStyle.Right);
      return vertical ? CalcLinkVerticalSize(g, sourceObject) : CalcLinkHorizontalSize(g, sourceObject);
    }

    protected virtual Size CalcCaptionSize(Graphics g)
    {
      ToolStripItem item = Link.ToolItem;
      Font font = item != null ? item.Font : SystemFonts.MenuFont;
      SizeF size = g.MeasureString(Link.Caption ?? string.Empty, font, PointF.Empty, LinkCaptionStringFormat);
      return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
    }

    protected virtual Size CalcLinkHorizontalSize(Graphics g, object sourceObject)
    {
      if (Link.UserWidth > 0)
        return new Size(Link.UserWidth, CalcCaptionSize(g).Height);
      ToolStripItem item = Link.ToolItem;
      if (item != null)
        return item.GetPreferredSize(Size.Empty);
      Size caption = CalcCaptionSize(g);
      return new Size(caption.Width + 8, caption.Height + 6);
    }

    protected virtual Size CalcLinkVerticalSize(Graphics g, object sourceObject)
    {
      Size size = CalcLinkHorizontalSize(g, sourceObject);
      return IsDrawVerticalRotated ? new Size(size.Height, size.Width) : size;
    }
  }

  public class BarStaticLinkViewInfo : BarLinkViewInfo
  {
    public BarStaticLinkViewInfo(BarDrawParameters parameters, BarItemLink link) : base(parameters, link)
    {
    }
  }
}
