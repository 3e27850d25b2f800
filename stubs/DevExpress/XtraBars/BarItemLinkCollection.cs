// Stand-in for the DevExpress XtraBars BarItemLinkCollection: the links that a bar, menu or sub item holds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.XtraBars
{
  public class BarItemLinkCollection : IEnumerable<BarItemLink>, IEnumerable
  {
    private readonly List<BarItemLink> links = new List<BarItemLink>();

    public event EventHandler CollectionChanged;

    public BarItemLinkCollection(object owner)
    {
      Owner = owner;
    }

    public object Owner { get; private set; }

    public int Count
    {
      get { return links.Count; }
    }

    public BarItemLink this[int index]
    {
      get { return links[index]; }
    }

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
      BarItemLink link = item.CreateLink(this);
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

    public int IndexOf(BarItemLink link)
    {
      return links.IndexOf(link);
    }

    public bool Contains(BarItemLink link)
    {
      return links.Contains(link);
    }

    internal void OnChanged()
    {
      if (CollectionChanged != null)
        CollectionChanged(this, EventArgs.Empty);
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

  public class BarItemLinkReadOnlyCollection : IEnumerable<BarItemLink>, IEnumerable
  {
    private readonly List<BarItemLink> links;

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
