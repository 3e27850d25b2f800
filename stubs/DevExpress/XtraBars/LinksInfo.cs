// Stand-in for the DevExpress XtraBars LinkPersistInfo and LinksInfo: the link list a bar or menu is built from when first shown.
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

    public BarItem Item { get; set; }

    public bool BeginGroup { get; set; }

    /// <summary>Whether the link is shown; applied to the link when it is created.</summary>
    public bool Visible { get; set; } = true;

    public BarItemLink Link { get; internal set; }
  }

  public class LinksInfo : Collection<LinkPersistInfo>
  {
    public void AddRange(LinkPersistInfo[] infos)
    {
      foreach (LinkPersistInfo info in infos)
        Add(info);
    }

    /// <summary>Creates the links of the listed items in the given collection, once.</summary>
    internal void CreateLinks(BarItemLinkCollection links)
    {
      foreach (LinkPersistInfo info in this)
      {
        if (info.Item == null || info.Link != null)
          continue;
        info.Link = links.Add(info.Item);
        info.Link.BeginGroup = info.BeginGroup;
        info.Link.Visible = info.Visible;
      }
    }
  }
}
