// Stand-in for the DevExpress.XtraBars.Docking DockPanel: a captioned panel that its DockManager docks to an edge of
// the form (with a splitter), floats in a FloatForm, hides, tabs with other panels or hands to the document manager
// as a tabbed document. Its layout properties are marked for the layout serializer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Serializing;
using DevExpress.XtraBars.Docking.Helpers;

namespace DevExpress.XtraBars.Docking
{
  /// <summary>The client area of a dock panel, where its content goes.</summary>
  [ToolboxItem(false)]
  public class ControlContainer : Panel
  {
    public ControlContainer()
    {
      Dock = DockStyle.Fill;
    }

    public DockPanel Panel
    {
      get { return Parent as DockPanel; }
    }
  }

  public class DockPanelOptions
  {
    public DockPanelOptions()
    {
      ShowCloseButton = true;
      ShowAutoHideButton = true;
      ShowMaximizeButton = true;
      AllowFloating = true;
      AllowDockFill = true;
    }

    public bool ShowCloseButton { get; set; }

    public bool ShowAutoHideButton { get; set; }

    public bool ShowMaximizeButton { get; set; }

    public bool AllowFloating { get; set; }

    public bool AllowDockFill { get; set; }

    public bool FloatOnDblClick { get; set; }
  }

  [ToolboxItem(false)]
  public class DockPanel : Panel
  {
    private readonly Label caption = new Label();
    private readonly Button closeButton = new Button { Text = "×", Dock = DockStyle.Right, Width = 20, FlatStyle = FlatStyle.Flat, TabStop = false };
    private readonly List<DockPanel> children = new List<DockPanel>();
    private readonly DockPanelOptions options = new DockPanelOptions();
    private readonly DockLayout dockLayout;
    private ControlContainer controlContainer;
    private DockManager dockManager;
    private DockingStyle dock;
    private DockingStyle savedDock;
    private DockVisibility visibility = DockVisibility.Visible;
    private DockPanel parentPanel;
    private TabControl tabs;
    private Splitter splitter;
    private FloatForm floatForm;
    private Guid id = Guid.NewGuid();
    private string tabText;
    private string header;
    private int imageIndex = -1;
    private Image image;
    private Size originalSize = new Size(200, 200);
    private Size floatSize = new Size(250, 300);
    private Point floatLocation;
    private bool dockedAsTabbedDocument;

    public DockPanel()
      : this(true, DockingStyle.Float, null)
    {
    }

    public DockPanel(bool createControlContainer, DockingStyle dock, DockManager dockManager)
    {
      dockLayout = new DockLayout(this);
      caption.Dock = DockStyle.Top;
      caption.Height = 20;
      caption.TextAlign = ContentAlignment.MiddleLeft;
      caption.BackColor = SystemColors.ActiveCaption;
      caption.ForeColor = SystemColors.ActiveCaptionText;
      // A double click on the caption floats a docked panel (the manager's DockingOptions or the panel's own option ask
      // for it) and docks a floating one back where it stood.
      caption.DoubleClick += delegate
      {
        if (this.dock == DockingStyle.Float)
          DockTo(savedDock);
        else if (options.AllowFloating && (options.FloatOnDblClick || (this.dockManager != null && this.dockManager.DockingOptions.FloatOnDblClick)))
          MakeFloat();
      };
      // The caption's close button closes the panel; it is shown while the panel's and the manager's options ask for it.
      closeButton.FlatAppearance.BorderSize = 0;
      closeButton.Click += delegate { Close(); };
      caption.Controls.Add(closeButton);
      caption.Paint += delegate { closeButton.Visible = options.ShowCloseButton && (this.dockManager == null || this.dockManager.DockingOptions.ShowCloseButton); };
      Controls.Add(caption);
      if (createControlContainer)
      {
        controlContainer = new ControlContainer();
        Controls.Add(controlContainer);
        controlContainer.BringToFront();
      }
      this.dock = dock;
      savedDock = dock == DockingStyle.Float ? DockingStyle.Left : dock;
      this.dockManager = dockManager;
    }

    public DockManager DockManager
    {
      get { return dockManager; }
      internal set { dockManager = value; }
    }

    public ControlContainer ControlContainer
    {
      get { return controlContainer; }
    }

    public DockPanelOptions Options
    {
      get { return options; }
    }

    internal Label CaptionLabel
    {
      get { return caption; }
    }

    /// <summary>The bounds of the panel's caption bar, empty while it is hidden.</summary>
    public Rectangle CaptionBounds
    {
      get { return caption.Visible ? caption.Bounds : Rectangle.Empty; }
    }

    public event VisibilityChangedEventHandler VisibilityChanged;

    public event DockPanelCancelEventHandler ClosingPanel;

    public event DockPanelEventHandler ClosedPanel;

    internal void RaiseVisibilityChanged(VisibilityChangedEventArgs e)
    {
      if (VisibilityChanged != null)
        VisibilityChanged(this, e);
    }

    internal void RaiseClosingPanel(DockPanelCancelEventArgs e)
    {
      if (ClosingPanel != null)
        ClosingPanel(this, e);
    }

    internal void RaiseClosedPanel(DockPanelEventArgs e)
    {
      if (ClosedPanel != null)
        ClosedPanel(this, e);
    }

    internal Splitter Splitter
    {
      get { return splitter; }
      set { splitter = value; }
    }

    /// <summary>The layout record the dock manager's layout manager keeps for this panel.</summary>
    public DockLayout DockLayout
    {
      get { return dockLayout; }
    }

    [XtraSerializableProperty]
    public Guid ID
    {
      get { return id; }
      set { id = value; }
    }

    [XtraSerializableProperty]
    public override string Text
    {
      get { return base.Text; }
      set
      {
        base.Text = value;
        UpdateCaption();
        if (parentPanel != null)
          parentPanel.UpdateTabs();
      }
    }

    [XtraSerializableProperty]
    public string Header
    {
      get { return header; }
      set
      {
        header = value;
        UpdateCaption();
      }
    }

    [XtraSerializableProperty]
    public string TabText
    {
      get { return string.IsNullOrEmpty(tabText) ? Text : tabText; }
      set
      {
        tabText = value;
        if (parentPanel != null)
          parentPanel.UpdateTabs();
      }
    }

    [XtraSerializableProperty]
    public int ImageIndex
    {
      get { return imageIndex; }
      set { imageIndex = value; }
    }

    public Image Image
    {
      get { return image; }
      set { image = value; }
    }

    [XtraSerializableProperty]
    public new DockingStyle Dock
    {
      get { return dock; }
      set
      {
        if (dock == value)
          return;
        if (value == DockingStyle.Float)
          MakeFloat();
        else
          DockTo(value);
      }
    }

    [XtraSerializableProperty]
    public DockingStyle SavedDock
    {
      get { return savedDock; }
      set { savedDock = value; }
    }

    [XtraSerializableProperty]
    public DockVisibility Visibility
    {
      get { return visibility; }
      set
      {
        if (visibility == value)
          return;
        DockVisibility old = visibility;
        visibility = value;
        ApplyVisibility();
        if (dockManager != null)
          dockManager.OnPanelVisibilityChanged(this, old);
        dockLayout.OnVisibleChanged();
      }
    }

    [XtraSerializableProperty]
    public Size OriginalSize
    {
      get { return originalSize; }
      set { originalSize = value; }
    }

    [XtraSerializableProperty]
    public Size FloatSize
    {
      get { return floatForm != null && floatForm.Visible ? floatForm.ClientSize : floatSize; }
      set
      {
        floatSize = value;
        if (floatForm != null)
          floatForm.ClientSize = value;
      }
    }

    [XtraSerializableProperty]
    public Point FloatLocation
    {
      get { return floatForm != null && floatForm.Visible ? floatForm.Location : floatLocation; }
      set
      {
        floatLocation = value;
        if (floatForm != null)
          floatForm.Location = value;
      }
    }

    [XtraSerializableProperty]
    public int Index
    {
      get { return parentPanel == null ? (dockManager == null ? -1 : dockManager.RootPanels.IndexOf(this)) : parentPanel.children.IndexOf(this); }
      set { SavedIndex = value; }
    }

    [XtraSerializableProperty]
    public int SavedIndex { get; set; }

    /// <summary>The ID of the tab container the panel stands in, kept for a layout restore.</summary>
    [XtraSerializableProperty]
    public Guid ParentPanelID
    {
      get { return parentPanel == null ? Guid.Empty : parentPanel.ID; }
      set { SavedParentID = value; }
    }

    internal Guid SavedParentID { get; set; }

    [XtraSerializableProperty]
    public bool DockedAsTabbedDocument
    {
      get { return dockedAsTabbedDocument; }
      set
      {
        if (dockedAsTabbedDocument == value)
          return;
        DevExpress.XtraBars.Docking2010.DocumentManager documents = dockManager == null ? null : dockManager.DocumentManager;
        if (value && documents != null && documents.View != null)
        {
          DetachFromHost();
          dockedAsTabbedDocument = true;
          documents.View.AddDockPanelDocument(this);
        }
        else if (!value)
        {
          if (documents != null && documents.View != null)
            documents.View.RemoveDockPanelDocument(this);
          dockedAsTabbedDocument = false;
          if (dockManager != null)
            dockManager.DockPanelToForm(this, savedDock);
        }
      }
    }

    /// <summary>Whether the panel is shown as a document of the document manager's view.</summary>
    public bool IsMdiDocument
    {
      get { return dockedAsTabbedDocument; }
    }

    public bool IsTab
    {
      get { return parentPanel != null && parentPanel.Tabbed; }
    }

    public bool Tabbed
    {
      get { return tabs != null; }
    }

    public FloatForm FloatForm
    {
      get { return floatForm; }
    }

    /// <summary>The panel's float form, made (not shown) when the panel has none yet.</summary>
    internal FloatForm EnsureFloatForm()
    {
      if ((floatForm == null || floatForm.IsDisposed) && dockManager != null)
        floatForm = dockManager.CreateFloatFormFor(this);
      return floatForm;
    }

    public DockPanel ParentPanel
    {
      get { return parentPanel; }
    }

    public DockPanel RootPanel
    {
      get
      {
        DockPanel panel = this;
        while (panel.parentPanel != null)
          panel = panel.parentPanel;
        return panel;
      }
    }

    /// <summary>The number of child panels (tabs) the panel holds.</summary>
    public int Count
    {
      get { return children.Count; }
    }

    public DockPanel this[int index]
    {
      get { return children[index]; }
    }

    public DockPanel ActiveChild
    {
      get { return tabs == null || tabs.SelectedIndex < 0 ? null : children[tabs.SelectedIndex]; }
      set
      {
        int index = children.IndexOf(value);
        if (tabs != null && index >= 0)
          tabs.SelectedIndex = index;
      }
    }

    public void Show()
    {
      Visibility = DockVisibility.Visible;
      if (dockManager != null)
        dockManager.ActivePanel = this;
    }

    public new void Hide()
    {
      Visibility = DockVisibility.Hidden;
    }

    public void HideImmediately()
    {
      Hide();
    }

    public void Close()
    {
      if (dockManager != null && !dockManager.OnPanelClosing(this))
        return;
      Hide();
      if (dockManager != null)
        dockManager.OnPanelClosed(this);
    }

    public void DockTo(DockingStyle style)
    {
      if (style == DockingStyle.Float)
      {
        MakeFloat();
        return;
      }
      if (dockManager != null)
        dockManager.DockPanelToForm(this, style);
    }

    public void DockTo(DockPanel panel)
    {
      DockAsTab(panel);
    }

    /// <summary>Puts the panel in a tab of the given panel.</summary>
    public void DockAsTab(DockPanel panel)
    {
      if (panel == null || panel == this)
        return;
      DetachFromHost();
      panel.AddChild(this);
    }

    public void MakeFloat()
    {
      MakeFloat(floatLocation.IsEmpty ? Cursor.Position : floatLocation);
    }

    public void MakeFloat(Point location)
    {
      if (dockManager == null)
        return;
      DetachFromHost();
      floatLocation = location;
      dock = DockingStyle.Float;
      if (floatForm == null || floatForm.IsDisposed)
        floatForm = dockManager.CreateFloatFormFor(this);
      floatForm.Text = Text;
      floatForm.StartPosition = FormStartPosition.Manual;
      floatForm.Location = location;
      floatForm.ClientSize = floatSize;
      base.Dock = DockStyle.Fill;
      floatForm.Controls.Add(this);
      if (visibility == DockVisibility.Visible && dockManager.Form != null && dockManager.Form.IsHandleCreated)
        floatForm.Show(dockManager.Form.FindForm());
    }

    protected virtual DockPanelState ResetDragging(bool cancel)
    {
      return DockPanelState.Regular;
    }

    internal void SetDock(DockingStyle style)
    {
      dock = style;
      if (style != DockingStyle.Float && style != DockingStyle.Fill)
        savedDock = style;
    }

    internal void DetachFromHost()
    {
      if (parentPanel != null)
        parentPanel.RemoveChild(this);
      if (splitter != null)
      {
        if (splitter.Parent != null)
          splitter.Parent.Controls.Remove(splitter);
        splitter.Dispose();
        splitter = null;
      }
      if (Parent != null)
        Parent.Controls.Remove(this);
      if (floatForm != null)
        floatForm.Hide();
      if (dockedAsTabbedDocument && dockManager != null && dockManager.DocumentManager != null && dockManager.DocumentManager.View != null)
      {
        dockedAsTabbedDocument = false;
        dockManager.DocumentManager.View.RemoveDockPanelDocument(this);
      }
    }

    internal void AddChild(DockPanel panel)
    {
      if (tabs == null)
      {
        tabs = new TabControl();
        tabs.Dock = DockStyle.Fill;
        tabs.Alignment = TabAlignment.Bottom;
        tabs.SelectedIndexChanged += delegate
        {
          DockPanel active = ActiveChild;
          if (active != null && dockManager != null)
            dockManager.ActivePanel = active;
        };
        if (controlContainer != null)
          controlContainer.Visible = false;
        Controls.Add(tabs);
        tabs.BringToFront();
      }
      panel.parentPanel = this;
      panel.dockManager = dockManager;
      children.Add(panel);
      TabPage page = new TabPage(panel.TabText);
      panel.Visible = true;
      panel.CaptionLabel.Visible = false;
      panel.SetBaseDock(DockStyle.Fill);
      page.Controls.Add(panel);
      tabs.TabPages.Add(page);
      tabs.SelectedTab = page;
      panel.dock = dock;
    }

    internal void RemoveChild(DockPanel panel)
    {
      int index = children.IndexOf(panel);
      if (index < 0)
        return;
      children.RemoveAt(index);
      TabPage page = tabs.TabPages[index];
      page.Controls.Remove(panel);
      tabs.TabPages.Remove(page);
      page.Dispose();
      panel.parentPanel = null;
      panel.CaptionLabel.Visible = true;
      if (children.Count == 0)
      {
        Controls.Remove(tabs);
        tabs.Dispose();
        tabs = null;
        if (controlContainer != null)
          controlContainer.Visible = true;
      }
    }

    internal void SetBaseDock(DockStyle style)
    {
      base.Dock = style;
    }

    internal void UpdateTabs()
    {
      if (tabs == null)
        return;
      for (int i = 0; i < children.Count; i++)
        tabs.TabPages[i].Text = children[i].TabText;
    }

    internal void ApplyVisibility()
    {
      bool show = visibility != DockVisibility.Hidden;
      if (floatForm != null && dock == DockingStyle.Float)
      {
        if (show && !floatForm.Visible && dockManager != null && dockManager.Form != null && dockManager.Form.IsHandleCreated)
          floatForm.Show(dockManager.Form.FindForm());
        else if (!show)
          floatForm.Hide();
      }
      Visible = show;
      if (splitter != null)
      {
        splitter.Visible = show;
        // Mono's Splitter takes every docked sibling, hidden ones too, into its drag limits: a hidden panel leaves the
        // form's dock layout (undocked, its splitter out of the form) and takes its place again when shown.
        base.Dock = show ? splitter.Dock : DockStyle.None;
        if (!show && splitter.Parent != null)
          splitter.Parent.Controls.Remove(splitter);
        else if (show && splitter.Parent == null && Parent != null)
        {
          Parent.Controls.Add(splitter);
          Parent.Controls.SetChildIndex(splitter, Parent.Controls.GetChildIndex(this));
        }
      }
      if (parentPanel != null && parentPanel.tabs != null)
      {
        int index = parentPanel.children.IndexOf(this);
        if (show && index >= 0)
          parentPanel.tabs.SelectedIndex = index;
      }
    }

    private void UpdateCaption()
    {
      caption.Text = string.IsNullOrEmpty(header) ? Text : header;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      if (dock != DockingStyle.Float && parentPanel == null && Visible && Parent != null)
        originalSize = Size;
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      if (dockManager != null)
        dockManager.ActivePanel = parentPanel != null ? this : (ActiveChild ?? this);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (dockManager != null)
          dockManager.ForgetPanel(this);
        if (splitter != null)
          splitter.Dispose();
        // The float form holds this panel, so it is let go before it is disposed: its
        // disposal disposes the panel again.
        FloatForm form = floatForm;
        floatForm = null;
        if (form != null)
          form.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
