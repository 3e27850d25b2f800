// Stand-in for the DevExpress.XtraBars.Docking DockManager: owns the dock panels of a form, docks them to its edges,
// floats, hides and tabs them, tracks the active panel, and saves/restores the layout through an XmlXtraSerializer
// (with the protected hooks that subclasses override: panel, float form and layout manager factories, the layout
// core, the cleanup after a restore, and the docking notifications).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;
using DevExpress.XtraBars.Docking.Helpers;

namespace DevExpress.XtraBars.Docking
{
  public class ReadOnlyPanelCollection : CollectionBase
  {
    public DockPanel this[int index]
    {
      get { return (DockPanel)List[index]; }
    }

    public DockPanel this[Guid id]
    {
      get { return InnerList.Cast<DockPanel>().FirstOrDefault(p => p.ID == id); }
    }

    public void Add(DockPanel panel)
    {
      if (!Contains(panel))
        List.Add(panel);
    }

    public void AddRange(IEnumerable<DockPanel> panels)
    {
      foreach (DockPanel panel in panels)
        Add(panel);
    }

    public bool Contains(DockPanel panel)
    {
      return List.Contains(panel);
    }

    public int IndexOf(DockPanel panel)
    {
      return List.IndexOf(panel);
    }

    internal void Remove(DockPanel panel)
    {
      if (List.Contains(panel))
        List.Remove(panel);
    }

    public DockPanel[] ToArray()
    {
      return InnerList.Cast<DockPanel>().ToArray();
    }
  }

  public class DockingOptions
  {
    public DockingOptions()
    {
      ShowCloseButton = true;
      ShowAutoHideButton = true;
      FloatOnDblClick = true;
    }

    public bool HideImmediatelyOnAutoHide { get; set; }

    public bool ShowCloseButton { get; set; }

    public bool ShowAutoHideButton { get; set; }

    public bool ShowMaximizeButton { get; set; }

    public bool FloatOnDblClick { get; set; }

    public bool CloseActiveTabOnly { get; set; }

    public bool HidePanelsOnClose { get; set; }
  }

  public class DockManager : Component, ISupportInitialize, IXtraSupportDeserializeCollectionItem
  {
    private readonly ReadOnlyPanelCollection panels = new ReadOnlyPanelCollection();
    private readonly DockingOptions dockingOptions = new DockingOptions();
    private readonly StringCollection topZIndexControls = new StringCollection();
    private ContainerControl form;
    private DockPanel activePanel;
    private DockLayoutManager layoutManager;
    private BarAndDockingController controller;
    private DockController dockController;
    private int updateCount;
    private int initCount;
    private bool initialized;
    private bool restoring;
    private ReadOnlyPanelCollection restoredPanels;

    /// <summary>Set while a subclass wants ActivePanelChanged held back.</summary>
    protected bool suspendRaiseActivePanelChanged;

    public event ActivePanelChangedEventHandler ActivePanelChanged;

    public event DockPanelCancelEventHandler ClosingPanel;

    public event DockPanelEventHandler ClosedPanel;

    public event VisibilityChangedEventHandler VisibilityChanged;

    public event DockPanelCancelEventHandler StartDocking;

    public event EndDockingEventHandler EndDocking;

    public event DockPanelEventHandler RegisterDockPanel;

    public event EventHandler Load;

    public DockManager()
    {
      AutoHideSpeed = 1;
    }

    public DockManager(IContainer container)
      : this()
    {
      if (container != null)
        container.Add(this);
    }

    public ContainerControl Form
    {
      get { return form; }
      set
      {
        form = value;
        if (form != null && !form.IsHandleCreated)
          form.HandleCreated += delegate { ShowFloatForms(); };
      }
    }

    public ReadOnlyPanelCollection Panels
    {
      get { return panels; }
    }

    [XtraSerializableProperty(XtraSerializationVisibility.Collection)]
    public IList SerializablePanels
    {
      get { return AllPanelsInRestoreOrder(); }
    }

    public List<DockPanel> RootPanels
    {
      get { return panels.Cast<DockPanel>().Where(p => p.ParentPanel == null && !p.DockedAsTabbedDocument).ToList(); }
    }

    public List<DockPanel> HiddenPanels
    {
      get { return panels.Cast<DockPanel>().Where(p => p.Visibility == DockVisibility.Hidden).ToList(); }
    }

    public DockingOptions DockingOptions
    {
      get { return dockingOptions; }
    }

    /// <summary>Type names of the form's controls that stay outside the docked panels.</summary>
    public StringCollection TopZIndexControls
    {
      get { return topZIndexControls; }
    }

    public int AutoHideSpeed { get; set; }

    public object MenuManager { get; set; }

    public object Images { get; set; }

    public BarAndDockingController Controller
    {
      get { return controller; }
      set { controller = value; }
    }

    /// <summary>Docks, floats and hides panels as the panel buttons and menus do.</summary>
    public DockController DockController
    {
      get { return dockController ?? (dockController = new DockController(this)); }
    }

    public BarAndDockingController GetController()
    {
      return controller ?? (controller = new BarAndDockingController());
    }

    private DevExpress.XtraBars.Docking2010.DocumentManager documentManager;

    /// <summary>The document manager that hosts panels docked as tabbed documents: unless one is set, the one
    /// that hosts its documents on this manager's form.</summary>
    public DevExpress.XtraBars.Docking2010.DocumentManager DocumentManager
    {
      get
      {
        if (documentManager == null && Form != null)
          documentManager = DevExpress.XtraBars.Docking2010.DocumentManager.FromForm(Form).FirstOrDefault();
        return documentManager;
      }
      set { documentManager = value; }
    }

    public bool IsInitialized
    {
      get { return initialized && initCount == 0; }
    }

    public bool IsDeserializing
    {
      get { return restoring; }
    }

    public DockLayoutManager LayoutManager
    {
      get { return layoutManager ?? (layoutManager = CreateLayoutManager()); }
    }

    public DockPanel ActivePanel
    {
      get { return activePanel; }
      set
      {
        if (activePanel == value)
          return;
        DockPanel old = activePanel;
        activePanel = value;
        if (value != null && value.Visibility == DockVisibility.Visible && !value.ContainsFocus && value.CanFocus)
          value.Focus();
        if (!suspendRaiseActivePanelChanged)
          RaiseActivePanelChanged(new ActivePanelChangedEventArgs(value, old));
      }
    }

    public void BeginUpdate()
    {
      updateCount++;
      if (form != null)
        form.SuspendLayout();
    }

    public void EndUpdate()
    {
      if (updateCount > 0)
        updateCount--;
      if (form != null)
        form.ResumeLayout(true);
    }

    public void BeginInit()
    {
      initCount++;
    }

    public void EndInit()
    {
      if (initCount > 0)
        initCount--;
      if (initCount == 0)
      {
        initialized = true;
        if (Load != null)
          Load(this, EventArgs.Empty);
      }
    }

    public DockPanel AddPanel(DockingStyle dock)
    {
      DockPanel panel = CreateDockPanel(dock, true);
      panel.DockManager = this;
      panels.Add(panel);
      if (RegisterDockPanel != null)
        RegisterDockPanel(this, new DockPanelEventArgs(panel));
      if (dock == DockingStyle.Float)
        panel.MakeFloat(DefaultFloatLocation());
      else
        DockPanelToForm(panel, dock);
      return panel;
    }

    public DockPanel AddPanel(DockingStyle dock, Point floatLocation)
    {
      DockPanel panel = AddPanel(DockingStyle.Left);
      if (dock == DockingStyle.Float)
        panel.MakeFloat(floatLocation);
      return panel;
    }

    public DockPanel AddPanel(Point floatLocation)
    {
      return AddPanel(DockingStyle.Float, floatLocation);
    }

    public void RemovePanel(DockPanel panel)
    {
      if (panel == null)
        return;
      for (int i = panel.Count - 1; i >= 0; i--)
        RemovePanel(panel[i]);
      panel.DetachFromHost();
      ForgetPanel(panel);
      panel.Dispose();
    }

    internal void ForgetPanel(DockPanel panel)
    {
      panels.Remove(panel);
      if (activePanel == panel)
        ActivePanel = null;
    }

    public DockPanel this[string text]
    {
      get { return panels.Cast<DockPanel>().FirstOrDefault(p => p.Text == text); }
    }

    protected virtual DockPanel CreateDockPanel(DockingStyle dock, bool createControlContainer)
    {
      return new DockPanel(createControlContainer, dock, this);
    }

    protected virtual FloatForm CreateFloatForm()
    {
      return new FloatForm();
    }

    protected virtual DockLayoutManager CreateLayoutManager()
    {
      return new DockLayoutManager(this);
    }

    internal FloatForm CreateFloatFormFor(DockPanel panel)
    {
      FloatForm floatForm = CreateFloatForm();
      floatForm.Attach(this, panel);
      return floatForm;
    }

    private Point DefaultFloatLocation()
    {
      Form owner = form == null ? null : form.FindForm();
      if (owner == null)
        return new Point(100, 100);
      return new Point(owner.Left + owner.Width / 3, owner.Top + owner.Height / 3);
    }

    private void ShowFloatForms()
    {
      foreach (DockPanel panel in panels)
        if (panel.Dock == DockingStyle.Float && panel.Visibility == DockVisibility.Visible)
          panel.ApplyVisibility();
    }

    /// <summary>Docks the panel to an edge of the form, with a splitter between it and the rest.</summary>
    internal void DockPanelToForm(DockPanel panel, DockingStyle style)
    {
      panel.DetachFromHost();
      panel.SetDock(style);
      if (form == null)
        return;
      DockStyle dockStyle = ToDockStyle(style);
      panel.SetBaseDock(dockStyle);
      Size size = panel.OriginalSize;
      if (dockStyle == DockStyle.Left || dockStyle == DockStyle.Right)
        panel.Width = size.Width;
      else if (dockStyle == DockStyle.Top || dockStyle == DockStyle.Bottom)
        panel.Height = size.Height;
      form.SuspendLayout();
      try
      {
        if (dockStyle != DockStyle.Fill)
        {
          Splitter splitter = new Splitter();
          splitter.Dock = dockStyle;
          panel.Splitter = splitter;
          form.Controls.Add(splitter);
          splitter.BringToFront();
        }
        form.Controls.Add(panel);
        panel.BringToFront();
        if (panel.Splitter != null)
          panel.Splitter.BringToFront();
        foreach (Control control in form.Controls.Cast<Control>().Where(c => c.Dock == DockStyle.Fill && c != panel).ToList())
          control.BringToFront();
        foreach (Control control in form.Controls.Cast<Control>().Where(c => IsTopZIndexControl(c)).ToList())
          control.SendToBack();
        panel.ApplyVisibility();
      }
      finally
      {
        form.ResumeLayout(true);
      }
    }

    private bool IsTopZIndexControl(Control control)
    {
      for (Type type = control.GetType(); type != null; type = type.BaseType)
        if (topZIndexControls.Contains(type.FullName))
          return true;
      return false;
    }

    private static DockStyle ToDockStyle(DockingStyle style)
    {
      switch (style)
      {
        case DockingStyle.Top:
          return DockStyle.Top;
        case DockingStyle.Bottom:
          return DockStyle.Bottom;
        case DockingStyle.Right:
          return DockStyle.Right;
        case DockingStyle.Fill:
          return DockStyle.Fill;
        default:
          return DockStyle.Left;
      }
    }

    protected virtual void RaiseActivePanelChanged(ActivePanelChangedEventArgs e)
    {
      if (ActivePanelChanged != null)
        ActivePanelChanged(this, e);
    }

    protected virtual void RaiseStartDocking(DockPanelCancelEventArgs e)
    {
      if (StartDocking != null)
        StartDocking(this, e);
    }

    protected virtual void RaiseEndDocking(EndDockingEventArgs e)
    {
      if (EndDocking != null)
        EndDocking(this, e);
    }

    /// <summary>Docks a panel as a user drag would: asks StartDocking, docks, tells EndDocking.</summary>
    public bool DockPanelInteractive(DockPanel panel, DockingStyle style, DockPanel target)
    {
      DockPanelCancelEventArgs start = new DockPanelCancelEventArgs(panel);
      RaiseStartDocking(start);
      if (!start.Cancel)
      {
        if (target != null)
          panel.DockAsTab(target);
        else
          panel.DockTo(style);
      }
      RaiseEndDocking(new EndDockingEventArgs(panel, start.Cancel, target, style));
      return !start.Cancel;
    }

    internal bool OnPanelClosing(DockPanel panel)
    {
      DockPanelCancelEventArgs e = new DockPanelCancelEventArgs(panel);
      panel.RaiseClosingPanel(e);
      if (ClosingPanel != null)
        ClosingPanel(this, e);
      return !e.Cancel;
    }

    internal void OnPanelClosed(DockPanel panel)
    {
      DockPanelEventArgs e = new DockPanelEventArgs(panel);
      panel.RaiseClosedPanel(e);
      if (ClosedPanel != null)
        ClosedPanel(this, e);
    }

    internal void OnPanelVisibilityChanged(DockPanel panel, DockVisibility old)
    {
      if (panel.Visibility != DockVisibility.Visible && activePanel == panel)
        ActivePanel = null;
      VisibilityChangedEventArgs e = new VisibilityChangedEventArgs(panel, panel.Visibility, old);
      panel.RaiseVisibilityChanged(e);
      if (VisibilityChanged != null)
        VisibilityChanged(this, e);
    }

    protected virtual XmlXtraSerializer CreateXmlSerializer()
    {
      return new XmlXtraSerializer();
    }

    public void SaveLayoutToXml(string path)
    {
      SaveLayoutCore(CreateXmlSerializer(), path);
    }

    public void SaveLayoutToStream(Stream stream)
    {
      SaveLayoutCore(CreateXmlSerializer(), stream);
    }

    public void RestoreLayoutFromXml(string path)
    {
      RestoreLayout(path);
    }

    public void RestoreLayoutFromStream(Stream stream)
    {
      RestoreLayout(stream);
    }

    private void RestoreLayout(object path)
    {
      restoring = true;
      restoredPanels = new ReadOnlyPanelCollection();
      BeginUpdate();
      try
      {
        RestoreLayoutCore(CreateXmlSerializer(), path);
        ReadOnlyPanelCollection restored = restoredPanels;
        DestroyUselessPanelsOnDeserialize(restored);
        foreach (DockPanel panel in panels.ToArray())
          if (!restored.Contains(panel))
            RemovePanel(panel);
        ApplyRestoredLayout(restored);
      }
      finally
      {
        restoredPanels = null;
        restoring = false;
        EndUpdate();
      }
      OnLoaded();
    }

    protected virtual bool SaveLayoutCore(XtraSerializer serializer, object path)
    {
      Stream stream = path as Stream;
      if (stream != null)
        return serializer.SerializeObject(this, stream, GetType().Name);
      return serializer.SerializeObject(this, path.ToString(), GetType().Name);
    }

    protected virtual void RestoreLayoutCore(XtraSerializer serializer, object path)
    {
      Stream stream = path as Stream;
      if (stream != null)
        serializer.DeserializeObject(this, stream, GetType().Name);
      else
        serializer.DeserializeObject(this, path.ToString(), GetType().Name);
    }

    /// <summary>Called after a restore with the panels the layout named; the others are removed after this.</summary>
    protected virtual void DestroyUselessPanelsOnDeserialize(ReadOnlyPanelCollection panels)
    {
    }

    /// <summary>Called when a layout has been restored.</summary>
    protected virtual void OnLoaded()
    {
    }

    object IXtraSupportDeserializeCollectionItem.FindCollectionItem(string propertyName, XtraPropertyInfo info)
    {
      XtraPropertyInfo idInfo = info.ChildProperties["ID"];
      Guid id;
      if (idInfo == null || !Guid.TryParse(idInfo.Value as string, out id))
        return null;
      DockPanel panel = panels[id];
      if (panel != null && restoredPanels != null)
        restoredPanels.Add(panel);
      return panel;
    }

    object IXtraSupportDeserializeCollectionItem.CreateCollectionItem(string propertyName, XtraPropertyInfo info)
    {
      DockPanel panel = CreateDockPanel(DockingStyle.Left, true);
      panel.DockManager = this;
      panels.Add(panel);
      if (restoredPanels != null)
        restoredPanels.Add(panel);
      if (RegisterDockPanel != null)
        RegisterDockPanel(this, new DockPanelEventArgs(panel));
      return panel;
    }

    private IList AllPanelsInRestoreOrder()
    {
      List<DockPanel> list = new List<DockPanel>();
      foreach (DockPanel panel in panels)
        if (panel.ParentPanel == null)
          AddWithChildren(list, panel);
      return list;
    }

    private static void AddWithChildren(List<DockPanel> list, DockPanel panel)
    {
      list.Add(panel);
      for (int i = 0; i < panel.Count; i++)
        AddWithChildren(list, panel[i]);
    }

    /// <summary>Puts the restored panels where their saved Dock, parent and visibility say.</summary>
    private void ApplyRestoredLayout(ReadOnlyPanelCollection restored)
    {
      foreach (DockPanel panel in restored.ToArray().OrderBy(p => p.SavedParentID == Guid.Empty ? 0 : 1).ThenBy(p => p.SavedIndex))
      {
        DockVisibility visibility = panel.Visibility;
        DockPanel parent = panel.SavedParentID == Guid.Empty ? null : panels[panel.SavedParentID];
        if (parent != null)
        {
          if (panel.ParentPanel != parent)
            panel.DockAsTab(parent);
        }
        else if (panel.DockedAsTabbedDocument)
        {
          continue;
        }
        else if (panel.Dock == DockingStyle.Float)
          panel.MakeFloat(panel.FloatLocation);
        else
          DockPanelToForm(panel, panel.Dock);
        panel.ApplyVisibility();
        panel.DockLayout.OnVisibleChanged();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        foreach (DockPanel panel in panels.ToArray())
          panel.Dispose();
      base.Dispose(disposing);
    }
  }

  /// <summary>The actions of a dock manager on its panels.</summary>
  public class DockController
  {
    private readonly DockManager manager;

    public DockController(DockManager manager)
    {
      this.manager = manager;
    }

    public DockManager DockManager
    {
      get { return manager; }
    }

    /// <summary>Shows the panel as a tabbed document; false when no document manager takes it.</summary>
    public bool DockAsTabbedDocument(DockPanel panel)
    {
      if (panel == null || manager.DocumentManager == null || manager.DocumentManager.View == null)
        return false;
      panel.DockedAsTabbedDocument = true;
      return panel.DockedAsTabbedDocument;
    }

    public bool Float(DockPanel panel)
    {
      if (panel == null || !panel.Options.AllowFloating)
        return false;
      panel.MakeFloat();
      return true;
    }

    public bool Dock(DockPanel panel)
    {
      if (panel == null)
        return false;
      if (panel.DockedAsTabbedDocument)
        panel.DockedAsTabbedDocument = false;
      else
        panel.DockTo(panel.SavedDock);
      return true;
    }

    public bool AutoHide(DockPanel panel)
    {
      if (panel == null)
        return false;
      panel.Visibility = DockVisibility.AutoHide;
      return true;
    }

    public bool Close(DockPanel panel)
    {
      if (panel == null)
        return false;
      panel.Close();
      return panel.Visibility == DockVisibility.Hidden;
    }
  }
}
