// Stand-in for the DevExpress XtraBars paint style (BarManagerPaintStyle) and its item registrations (BarItemInfo,
// BarItemInfoCollection): a registration names, for an item type, the link and view info types its links are made of.
using System;
using System.Collections.ObjectModel;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.ViewInfo;

namespace DevExpress.XtraBars.Styles
{
  public class BarItemInfo
  {
    public BarItemInfo(string name, string caption, int imageIndex, Type itemType, Type linkType, Type viewInfoType, BarLinkPainter painter, bool visible, bool allowInCustomization)
    {
      Name = name;
      Caption = caption;
      ImageIndex = imageIndex;
      ItemType = itemType;
      LinkType = linkType;
      ViewInfoType = viewInfoType;
      Painter = painter;
      Visible = visible;
      AllowInCustomization = allowInCustomization;
    }

    public string Name { get; private set; }

    public string Caption { get; private set; }

    public int ImageIndex { get; private set; }

    public Type ItemType { get; private set; }

    public Type LinkType { get; private set; }

    public Type ViewInfoType { get; private set; }

    public BarLinkPainter Painter { get; private set; }

    public bool Visible { get; private set; }

    public bool AllowInCustomization { get; private set; }
  }

  public class BarItemInfoCollection : Collection<BarItemInfo>
  {
    public BarItemInfo this[string name]
    {
      get
      {
        foreach (BarItemInfo info in this)
          if (info.Name == name)
            return info;
        return null;
      }
    }

    /// <summary>The latest registration for exactly this item type, or null when none was added.</summary>
    public BarItemInfo FindRegistered(Type itemType)
    {
      for (int i = Count - 1; i >= 0; i--)
        if (this[i].ItemType == itemType)
          return this[i];
      return null;
    }
  }

  public class BarManagerPaintStyle
  {
    private readonly BarItemInfoCollection itemInfoCollection = new BarItemInfoCollection();
    private readonly BarDrawParameters drawParameters = new BarDrawParameters();

    public BarManagerPaintStyle(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }

    public BarItemInfoCollection ItemInfoCollection
    {
      get { return itemInfoCollection; }
    }

    public BarDrawParameters DrawParameters
    {
      get { return drawParameters; }
    }
  }
}
