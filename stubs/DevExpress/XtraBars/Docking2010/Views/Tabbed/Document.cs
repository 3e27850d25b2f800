// Stand-in for the Document and DocumentGroup of a DevExpress.XtraBars.Docking2010 tabbed view: a document shown
// as a tab, and a group of such tabs (a tab control) with its selected document.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Dragging;
using DevExpress.XtraBars.Docking2010.DragEngine;

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
  public class Document : BaseDocument
  {
    public Document()
    {
    }

    public Document(IContainer container)
      : base(container)
    {
    }

    public Document(IDocumentProperties properties)
      : base(properties)
    {
    }

    /// <summary>The group the document's tab stands in.</summary>
    public DocumentGroup Parent { get; internal set; }

    public bool Pinned { get; set; }

    /// <summary>Whether the document's tab is the selected one of its group.</summary>
    public bool IsSelected
    {
      get { return Parent != null && Parent.SelectedDocument == this; }
    }

    public new TabbedView View
    {
      get { return base.View as TabbedView; }
    }

    public override bool IsVisible
    {
      get { return base.IsVisible && (IsFloating || (Parent != null && Parent.SelectedDocument == this)); }
    }

    internal TabPage Page { get; set; }

    internal override void OnAppearanceChanged()
    {
      base.OnAppearanceChanged();
      if (Page != null)
        Page.Text = Header;
    }
  }

  /// <summary>What a tooltip of a document tab is shown for.</summary>
  public interface IDocumentInfo
  {
    Document Document { get; }
  }

  public class DocumentGroupItems : BaseMutableList<Document>
  {
  }

  public class DocumentGroup : BaseComponent
  {
    private readonly DocumentGroupItems items = new DocumentGroupItems();
    private readonly IDocumentGroupProperties properties;
    private DocumentGroupTabControl tabControl;
    private Document selectedDocument;

    public DocumentGroup()
      : this(null)
    {
    }

    public DocumentGroup(IDocumentGroupProperties properties)
    {
      this.properties = properties;
    }

    public DocumentGroupItems Items
    {
      get { return items; }
    }

    public IDocumentGroupProperties Properties
    {
      get { return properties ?? (View == null ? null : View.DocumentGroupProperties); }
    }

    public TabbedView View { get; internal set; }

    public Document SelectedDocument
    {
      get { return selectedDocument; }
    }

    public int SelectedIndex
    {
      get { return selectedDocument == null ? -1 : items.IndexOf(selectedDocument); }
    }

    public int SelectedItemIndex
    {
      get { return SelectedIndex; }
    }

    private bool visible = true;

    /// <summary>Whether the group is laid out in its view.</summary>
    public bool Visible
    {
      get { return visible; }
      set
      {
        if (visible == value)
          return;
        visible = value;
        if (View != null)
          View.BuildLayout();
      }
    }

    /// <summary>The length the group takes (in pixels, as callers set it), relative to the other groups' lengths.</summary>
    public int GroupLength { get; set; } = 100;

    public bool IsFilledUp
    {
      get { return items.Count > 0; }
    }

    public bool SetSelected(Document document)
    {
      if (document == null || !items.Contains(document))
        return false;
      selectedDocument = document;
      if (tabControl != null && document.Page != null && tabControl.SelectedTab != document.Page)
        tabControl.SelectedTab = document.Page;
      return true;
    }

    internal DocumentGroupTabControl TabControl
    {
      get
      {
        if (tabControl == null || tabControl.IsDisposed)
          tabControl = new DocumentGroupTabControl(this);
        return tabControl;
      }
    }

    internal void Insert(Document document, int index)
    {
      if (document.Parent != null && document.Parent != this)
        document.Parent.Remove(document);
      if (items.Contains(document))
        items.Move(document, index);
      else
        items.Insert(index, document);
      document.Parent = this;
      if (document.Page == null)
      {
        document.Page = new TabPage(document.Header);
        document.Page.Tag = document;
      }
      if (document.Container.Parent != document.Page)
        document.Page.Controls.Add(document.Container);
      TabControl tabs = TabControl;
      if (document.Page.IsHandleCreated)
        tabs.CreateControl(); // Mono leaves a page's window parked when its new tab control has no window yet
      tabs.TabPages.Remove(document.Page);
      tabs.TabPages.Insert(Math.Min(Math.Max(index, 0), tabs.TabPages.Count), document.Page);
      if (selectedDocument == null)
        SetSelected(document);
      document.RaiseParentChanged();
    }

    internal void Remove(Document document)
    {
      if (!items.Remove(document))
        return;
      // Mono's tab control keeps its selected index on the last page it loses and reads that page then, also when
      // the page takes the active control with it (the form selects the tab control next): the document's control leaves first.
      if (tabControl != null && document.Page != null && tabControl.TabPages.Count == 1)
        tabControl.SelectedIndex = -1;
      if (document.Page != null)
        document.Page.Controls.Remove(document.Container);
      if (tabControl != null && document.Page != null)
        tabControl.TabPages.Remove(document.Page);
      document.Parent = null;
      if (selectedDocument == document)
      {
        selectedDocument = null;
        if (tabControl != null && tabControl.SelectedTab != null)
          selectedDocument = tabControl.SelectedTab.Tag as Document;
        if (selectedDocument != null)
          ((Control)selectedDocument.Page).Visible = true; // Mono moves its index to the next page without showing it
      }
    }

    internal void OnTabSelected(Document document)
    {
      selectedDocument = document;
      if (View != null && document != null)
        View.SetActiveDocument(document);
    }

    internal void ApplyProperties()
    {
      IDocumentGroupProperties props = Properties;
      if (props == null || tabControl == null)
        return;
      tabControl.Multiline = props.MultiLine;
      switch (props.HeaderLocation)
      {
        case DevExpress.XtraTab.TabHeaderLocation.Bottom:
          tabControl.Alignment = TabAlignment.Bottom;
          break;
        case DevExpress.XtraTab.TabHeaderLocation.Left:
          tabControl.Alignment = TabAlignment.Left;
          break;
        case DevExpress.XtraTab.TabHeaderLocation.Right:
          tabControl.Alignment = TabAlignment.Right;
          break;
        default:
          tabControl.Alignment = TabAlignment.Top;
          break;
      }
      tabControl.ShowHeaders(props.ShowTabHeader);
    }

    protected override void OnDispose()
    {
      if (tabControl != null)
        tabControl.Dispose();
      base.OnDispose();
    }
  }

  /// <summary>The tab control of a document group: selects, closes, floats and shows the menu of its documents.</summary>
  [ToolboxItem(false)]
  internal class DocumentGroupTabControl : TabControl
  {
    private readonly DocumentGroup group;

    public DocumentGroupTabControl(DocumentGroup group)
    {
      this.group = group;
      Dock = DockStyle.Fill;
    }

    public DocumentGroup Group
    {
      get { return group; }
    }

    public void ShowHeaders(bool show)
    {
      if (show)
      {
        Appearance = TabAppearance.Normal;
        SizeMode = TabSizeMode.Normal;
        ItemSize = new Size(0, 0);
      }
      else
      {
        Appearance = TabAppearance.FlatButtons;
        ItemSize = new Size(0, 1);
        SizeMode = TabSizeMode.Fixed;
      }
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      base.OnSelectedIndexChanged(e);
      if (SelectedTab != null)
        group.OnTabSelected(SelectedTab.Tag as Document);
    }

    private Document DocumentAt(Point point)
    {
      for (int i = 0; i < TabCount; i++)
        if (GetTabRect(i).Contains(point))
          return TabPages[i].Tag as Document;
      return null;
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      Document document = DocumentAt(e.Location);
      if (document == null || group.View == null)
        return;
      if (e.Button == MouseButtons.Right)
        group.View.ShowContextMenu(document, this, e.Location);
      else if (e.Button == MouseButtons.Middle)
      {
        IDocumentGroupProperties props = group.Properties;
        if (props == null || props.CloseTabOnMiddleClick != CloseTabOnMiddleClick.Never)
          group.View.Controller.Close(document);
      }
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      if (group.View == null)
        return;
      Document document = DocumentAt(e.Location);
      ILayoutElement element = document != null ? new TabLayoutElement(document, this) : (ILayoutElement)new GroupLayoutElement(group, this);
      group.View.RaiseDoubleClick(document, element, e.Location);
    }
  }

  /// <summary>A document tab or a document group as a layout element of the drag engine.</summary>
  internal class TabLayoutElement : IDocumentLayoutElement
  {
    private readonly object info;
    private readonly Control control;

    public TabLayoutElement(object info, Control control)
    {
      this.info = info;
      this.control = control;
    }

    public ILayoutElement Parent
    {
      get { return null; }
    }

    public Rectangle Bounds
    {
      get { return control.Bounds; }
    }

    public bool IsVisible
    {
      get { return control.Visible; }
    }

    public object GetElementInfo()
    {
      return info;
    }
  }

  internal class GroupLayoutElement : TabLayoutElement, IDocumentLayoutContainer
  {
    public GroupLayoutElement(DocumentGroup group, Control control)
      : base(group, control)
    {
    }
  }
}
