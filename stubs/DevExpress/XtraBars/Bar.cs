// Stand-in for the DevExpress XtraBars Bar: a tool bar, main menu or status bar, shown as a ToolStrip, MenuStrip or StatusStrip.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  public class BarOptions
  {
    public bool AllowDelete { get; set; }

    public bool AllowQuickCustomization { get; set; } = true;

    public bool AllowRename { get; set; }

    public bool DisableClose { get; set; }

    public bool DisableCustomization { get; set; }

    public bool DrawDragBorder { get; set; } = true;

    /// <summary>Whether a border is drawn around the bar.</summary>
    public bool DrawBorder { get; set; } = true;

    public bool DrawSizeGrip { get; set; }

    /// <summary>Whether the bar is left out of the customization form's list (it is still shown).</summary>
    public bool Hidden { get; set; }

    public bool MultiLine { get; set; }

    public bool RotateWhenVertical { get; set; } = true;

    public bool UseWholeRow { get; set; }
  }

  public class Bar : IDisposable, DevExpress.XtraBars.Utils.IDockableObject
  {
    private readonly BarItemLinkCollection itemLinks;
    private readonly LinksInfo linksPersistInfo = new LinksInfo();
    private readonly BarOptions optionsBar = new BarOptions();
    private BarManager manager;
    private BarDockStyle dockStyle = BarDockStyle.Top;
    private bool visible = true;
    private string text = string.Empty;
    private ToolStrip toolStrip;

    public event EventHandler VisibleChanged;

    public Bar()
    {
      itemLinks = new BarItemLinkCollection(this);
      itemLinks.CollectionChanged += delegate { RebuildItems(); };
      CanDockStyle = BarCanDockStyle.All;
      DockRow = -1;
      DockCol = -1;
    }

    public Bar(BarManager manager) : this()
    {
      Manager = manager;
    }

    public Bar(BarManager manager, string name) : this(manager)
    {
      BarName = name;
      Text = name;
    }

    public string BarName { get; set; }

    public object Tag { get; set; }

    public int DockCol { get; set; }

    public int DockRow { get; set; }

    public int Offset { get; set; }

    public Point FloatLocation { get; set; }

    public Size FloatSize { get; set; }

    public BarCanDockStyle CanDockStyle { get; set; }

    public int BarItemHorzIndent { get; set; }

    public int BarItemVertIndent { get; set; }

    public bool IsCustomizedByUser { get; set; }

    public BarOptions OptionsBar
    {
      get { return optionsBar; }
    }

    public string Text
    {
      get { return text; }
      set
      {
        text = value ?? string.Empty;
        if (toolStrip != null)
          toolStrip.Text = text;
      }
    }

    public BarManager Manager
    {
      get { return manager; }
      set
      {
        if (manager == value)
          return;
        if (manager != null)
          manager.Bars.Remove(this);
        manager = value;
        if (manager != null && !manager.Bars.Contains(this))
          manager.Bars.Add(this);
      }
    }

    internal void SetManager(BarManager value)
    {
      manager = value;
    }

    public BarDockStyle DockStyle
    {
      get { return dockStyle; }
      set
      {
        dockStyle = value;
        if (manager != null)
          manager.PlaceBar(this);
      }
    }

    private StandaloneBarDockControl standaloneBarDockControl;

    /// <summary>The standalone dock control the bar docks in; setting one makes the bar a standalone bar.</summary>
    public StandaloneBarDockControl StandaloneBarDockControl
    {
      get { return standaloneBarDockControl; }
      set
      {
        standaloneBarDockControl = value;
        if (value != null)
          DockStyle = BarDockStyle.Standalone;
      }
    }

    public bool IsFloating
    {
      get { return dockStyle == BarDockStyle.None; }
    }

    public bool IsMainMenu
    {
      get { return manager != null && manager.MainMenu == this; }
    }

    public bool IsStatusBar
    {
      get { return manager != null && manager.StatusBar == this; }
    }

    public bool Visible
    {
      get { return visible; }
      set
      {
        if (visible == value)
          return;
        visible = value;
        if (toolStrip != null)
          toolStrip.Visible = visible;
        if (VisibleChanged != null)
          VisibleChanged(this, EventArgs.Empty);
      }
    }

    public BarItemLinkCollection ItemLinks
    {
      get
      {
        linksPersistInfo.CreateLinks(itemLinks);
        return itemLinks;
      }
    }

    public LinksInfo LinksPersistInfo
    {
      get { return linksPersistInfo; }
    }

    /// <summary>Links the items listed in LinksPersistInfo since the links were last read.</summary>
    internal void CreatePendingLinks()
    {
      linksPersistInfo.CreateLinks(itemLinks);
    }

    public BarItemLinkReadOnlyCollection VisibleLinks
    {
      get
      {
        System.Collections.Generic.List<BarItemLink> links = new System.Collections.Generic.List<BarItemLink>();
        foreach (BarItemLink link in ItemLinks)
          if (link.CanVisible)
            links.Add(link);
        return new BarItemLinkReadOnlyCollection(links);
      }
    }

    /// <summary>The tool strip that shows this bar, made when the manager first places it.</summary>
    public ToolStrip ToolStrip
    {
      get { return toolStrip; }
    }

    public BarItemLink AddItem(BarItem item)
    {
      return ItemLinks.Add(item);
    }

    public void AddItems(BarItem[] items)
    {
      foreach (BarItem item in items)
        AddItem(item);
    }

    public BarItemLink InsertItem(BarItemLink before, BarItem item)
    {
      return ItemLinks.Insert(before, item);
    }

    public void ClearLinks()
    {
      ItemLinks.Clear();
    }

    Control DevExpress.XtraBars.Utils.IDockableObject.BarControl
    {
      get { return toolStrip; }
      set
      {
        // Only releasing is possible: the tool strip leaves its dock place and is put back by the next placement.
        if (value == null && toolStrip != null && toolStrip.Parent != null)
          toolStrip.Parent.Controls.Remove(toolStrip);
      }
    }

    public void ApplyDockRowCol()
    {
      if (manager != null)
        manager.PlaceBar(this);
    }

    private DevExpress.XtraBars.Controls.CustomBarControl barControl;

    /// <summary>The bar's control: a DockedBarControl measures the bar's links for its tool strip.</summary>
    protected internal DevExpress.XtraBars.Controls.CustomBarControl BarControl
    {
      get { return barControl; }
      set
      {
        if (barControl == value)
          return;
        DevExpress.XtraBars.Controls.DockedBarControl old = barControl as DevExpress.XtraBars.Controls.DockedBarControl;
        if (old != null)
          old.Dispose();
        barControl = value;
      }
    }

    /// <summary>Docks the bar as the info says: its tool strip goes to the dock control of that side, and the bar control follows the strip.</summary>
    protected virtual void ApplyDocking(BarDockInfo dockInfo)
    {
      dockStyle = dockInfo.DockStyle;
      DockRow = dockInfo.DockRow;
      DockCol = dockInfo.DockCol;
      Offset = dockInfo.Offset;
      if (manager != null)
        manager.PlaceStrip(this);
      DevExpress.XtraBars.Controls.DockedBarControl docked = barControl as DevExpress.XtraBars.Controls.DockedBarControl;
      if (docked != null && toolStrip != null)
        docked.Attach(toolStrip);
    }

    internal void ApplyDocking()
    {
      ApplyDocking(new BarDockInfo(dockStyle, DockRow, DockCol, Offset));
    }

    public void Reset()
    {
      RebuildItems();
    }

    internal ToolStrip EnsureToolStrip()
    {
      if (toolStrip != null)
        return toolStrip;
      if (IsMainMenu)
        toolStrip = new MenuStrip();
      else if (IsStatusBar)
        toolStrip = new StatusStrip();
      else
        toolStrip = new ToolStrip();
      toolStrip.Text = text;
      toolStrip.Tag = this;
      toolStrip.Visible = visible;
      toolStrip.GripStyle = optionsBar.DrawDragBorder && !IsStatusBar ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden;
      if (manager != null && manager.ImageList != null)
        toolStrip.ImageList = manager.ImageList;
      RebuildItems();
      return toolStrip;
    }

    /// <summary>Recreates the tool strip's items from the links.</summary>
    internal void RebuildItems()
    {
      if (toolStrip == null)
        return;
      toolStrip.SuspendLayout();
      foreach (BarItemLink link in itemLinks)
        link.ReleaseToolItem();
      toolStrip.Items.Clear();
      bool first = true;
      bool menu = toolStrip is MenuStrip;
      foreach (BarItemLink link in ItemLinks)
      {
        link.Render(toolStrip.Items, menu, first);
        if (link.ToolItem.Available)
          first = false;
      }
      toolStrip.ResumeLayout(true);
    }

    public void Dispose()
    {
      if (manager != null)
        manager.Bars.Remove(this);
      if (toolStrip != null)
      {
        toolStrip.Dispose();
        toolStrip = null;
      }
      BarControl = null;
    }

    public override string ToString()
    {
      return string.IsNullOrEmpty(text) ? BarName ?? base.ToString() : text;
    }
  }
}
