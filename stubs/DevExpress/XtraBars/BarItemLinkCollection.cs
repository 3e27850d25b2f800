// Stand-in for the DevExpress XtraBars BarItemLinkCollection: the links that a bar, menu or sub item holds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.XtraBars
{
  public class BarItemLinkCollection : BarItemLinkReadOnlyCollection
  {

    public event EventHandler CollectionChanged;

    public BarItemLinkCollection(object owner)
    {
      Owner = owner;
    }

    public object Owner { get; private set; }

    public BarItemLink Add(BarItem item)
    {
      return Insert(links.Count, item);
    }

    public BarItemLink Add(BarItem item, bool beginGroup)
    {
      BarItemLink link = Add(item);
      link.BeginGroup = beginGroup;
      return link;
    }

    public BarItemLink Insert(int index, BarItem item)
    {
      BarItemLink link = CreateLink(item);
      item.AddLink(link);
      links.Insert(Math.Max(0, Math.Min(index, links.Count)), link);
      OnChanged();
      return link;
    }

    public BarItemLink Insert(BarItemLink before, BarItem item)
    {
      int index = before == null ? links.Count : links.IndexOf(before);
      return Insert(index < 0 ? links.Count : index, item);
    }

    public void Remove(BarItemLink link)
    {
      if (link == null || !links.Remove(link))
        return;
      link.ReleaseToolItem();
      link.Item.RemoveLink(link);
      link.Links = null;
      OnChanged();
    }

    public void RemoveAt(int index)
    {
      Remove(links[index]);
    }

    public void Clear()
    {
      foreach (BarItemLink link in links.ToArray())
      {
        link.ReleaseToolItem();
        link.Item.RemoveLink(link);
        link.Links = null;
      }
      links.Clear();
      OnChanged();
    }

    public bool Contains(BarItemLink link)
    {
      return links.Contains(link);
    }

    /// <summary>
    /// Makes the link of an item: of the link type that the bar manager's paint style registered for the item's type
    /// (Styles.BarItemInfo), else the item's own kind of link.
    /// </summary>
    private BarItemLink CreateLink(BarItem item)
    {
      Bar bar = Owner as Bar;
      BarManager manager = item.Manager ?? (bar == null ? null : bar.Manager);
      DevExpress.XtraBars.Styles.BarItemInfo info = manager == null ? null : manager.GetController().PaintStyle.ItemInfoCollection.FindRegistered(item.GetType());
      BarItemLink link = null;
      if (info != null && info.LinkType != null && typeof(BarItemLink).IsAssignableFrom(info.LinkType))
        link = (BarItemLink)Activator.CreateInstance(info.LinkType, this, item, Owner);
      if (link == null)
        link = item.CreateLink(this);
      link.ItemInfo = info;
      return link;
    }

    internal void OnChanged()
    {
      if (CollectionChanged != null)
        CollectionChanged(this, EventArgs.Empty);
    }
  }

  public class BarItemLinkReadOnlyCollection : IEnumerable<BarItemLink>, IEnumerable
  {
    protected readonly List<BarItemLink> links;

    protected BarItemLinkReadOnlyCollection()
    {
      links = new List<BarItemLink>();
    }

    public BarItemLinkReadOnlyCollection(IEnumerable<BarItemLink> links)
    {
      this.links = new List<BarItemLink>(links);
    }

    public int Count
    {
      get { return links.Count; }
    }

    public BarItemLink this[int index]
    {
      get { return links[index]; }
    }

    public int IndexOf(BarItemLink link)
    {
      return links.IndexOf(link);
    }

    public IEnumerator<BarItemLink> GetEnumerator()
    {
      return links.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return links.GetEnumerator();
    }
  }
}
