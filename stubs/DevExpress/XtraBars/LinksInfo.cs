// Stand-in for the DevExpress XtraBars LinkPersistInfo and LinksInfo: the link list a bar or menu is built from when first shown.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars
{
  public class LinkPersistInfo
  {
    public LinkPersistInfo(BarItem item) : this(item, false)
    {
    }

    public LinkPersistInfo(BarItem item, bool beginGroup)
    {
      Item = item;
      BeginGroup = beginGroup;
    }

    /// <summary>A link whose own settings are named by userDefines (the paint style), as a designer writes it.</summary>
    public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, BarItemPaintStyle paintStyle)
      : this(userDefines, item, null, false, false, true, 0, null, paintStyle)
    {
    }

    public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string caption, bool beginGroup, bool mostRecentlyUsed, bool visible, int width, object imageIndex, BarItemPaintStyle paintStyle)
      : this(item, beginGroup)
    {
      Visible = visible;
      if ((userDefines & BarLinkUserDefines.PaintStyle) != 0)
        PaintStyle = paintStyle;
    }

    /// <summary>The link's own paint style, where it has one.</summary>
    public BarItemPaintStyle? PaintStyle { get; set; }

    public BarItem Item { get; set; }

    public bool BeginGroup { get; set; }

    /// <summary>Whether the link is shown; applied to the link when it is created.</summary>
    public bool Visible { get; set; } = true;

    public BarItemLink Link { get; internal set; }
  }

  /// <summary>Which of a link's settings are its own rather than its item's.</summary>
  [Flags]
  public enum BarLinkUserDefines
  {
    None = 0,
    Caption = 1,
    Glyph = 2,
    PaintStyle = 4,
    Width = 8
  }

  public class LinksInfo : Collection<LinkPersistInfo>
  {
    private bool creatingLinks;

    public void AddRange(LinkPersistInfo[] infos)
    {
      foreach (LinkPersistInfo info in infos)
        Add(info);
    }

    /// <summary>
    /// Creates the links of the listed items that have none yet in the given collection, each at
    /// its place in the list; an item listed after the links were first read gets its link too.
    /// </summary>
    internal void CreateLinks(BarItemLinkCollection links)
    {
      // A new link makes its bar rebuild, which reads the links again.
      if (creatingLinks)
        return;
      creatingLinks = true;
      try
      {
        CreateLinksCore(links);
      }
      finally
      {
        creatingLinks = false;
      }
    }

    private void CreateLinksCore(BarItemLinkCollection links)
    {
      for (int i = 0; i < Count; i++)
      {
        LinkPersistInfo info = this[i];
        if (info.Item == null || info.Link != null)
          continue;
        info.Link = links.Insert(Math.Min(i, links.Count), info.Item);
        info.Link.BeginGroup = info.BeginGroup;
        info.Link.Visible = info.Visible;
        if (info.PaintStyle.HasValue)
          info.Link.UserPaintStyle = info.PaintStyle.Value;
      }
    }
  }
}
