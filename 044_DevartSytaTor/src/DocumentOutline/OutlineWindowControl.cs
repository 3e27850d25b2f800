/*
 * Keeps a tree of the active document's outline in sync with the shell's document windows. Window
 * activation, view change, readiness, closing and debugger termination all funnel into
 * UpdateOutline. UpdateOutline sets CurrentWindow, which picks or creates one tree per window,
 * swaps it into the host panel and then attaches the document's outline. The filter box, the
 * refresh buttons and the OutlineChanged subscription always follow the tree currently shown.
 * Auto-refresh flags are kept per outline name, read from the current-user registry on
 * construction and written back on disposal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Tracer = Devart.Shell.Common.Tracer;

namespace Devart.SytaTor.DocumentOutline
{
  public sealed class OutlineWindowControl : ToolWindowControl
  {
    private const string DocumentOutline = "DocumentOutline";
    private const string ObsoleteSettingName = "AutoRefresh";
    private IContainer components;
    private BarManager barManager;
    private Bar bar;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarButtonItem btRefresh;
    private BarCheckItem btAutoRefresh;
    private BorderControl borderTop;
    private BorderControl borderBottom;
    private EditorButton btnCollapse;
    private TreeListFilterControl filterControl;
    private PanelControl pnOutlineHost;
    private TreeOutlineControl defaultOutlineControl;
    /// <summary>
    /// Created once, so the exact same delegate instance can be detached from an outline later.
    /// </summary>
    private readonly OutlineChangedEventHandler outlineChangedHandler;
    /// <summary>
    /// Created lazily and keyed by document window; an entry is removed and its tree disposed when
    /// that window closes.
    /// </summary>
    private Dictionary<IWindow, TreeOutlineControl> treeControls;
    private IToolWindow outlineWindow;
    /// <summary>
    /// Keyed by IOutline.Name, so documents whose outlines share a name share one flag; stays null
    /// until the registry holds values or the user toggles the button.
    /// </summary>
    private SortedList<string, bool> autoRefreshSettings;
    private IDocumentWindow currentWindow;
    private IDocumentView currentView;
    private TreeOutlineControl currentOutlineControl;
    private IOutline currentDocumentOutline;
	
    public OutlineWindowControl()
    {
      // The changed node and the delayed flag are dropped; every change is handled the same way.
      this.outlineChangedHandler = (node, delayed) => this.CurrentOutline_OutlineChanged(node, EventArgs.Empty);
      this.InitializeComponent();
      this.InitializeStrings();
      this.outlineWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.Outline);
      this.HelpKeyword = CommonHelpKeywords.DocumentOutline;
      // Loaded before any window event is subscribed, so the first UpdateOutline can already
      // restore the button state.
      this.LoadRefreshSettings();
      ServiceManager.Windows.WindowActivated += new WindowEventHandler(this.Windows_WindowActivated);
      ServiceManager.Windows.WindowDeactivated += new WindowEventHandler(this.Windows_WindowDeactivated);
      ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(this.Windows_WindowActiveViewChanged);
      ServiceManager.Windows.WindowClosed += new WindowEventHandler(this.Windows_WindowClosed);
      ServiceManager.Windows.WindowReady += new WindowEventHandler(this.Windows_WindowReady);
      if (ServiceManager.Debugger != null)
        ServiceManager.Debugger.AfterTerminate += new System.EventHandler(this.Debugger_AfterTerminate);
      if (ServiceManager.Images != null)
      {
        this.barManager.Images = ServiceManager.Images.ImageList;
        this.btRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(43);
        this.btAutoRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(817);
        // The collapse button exists only when the image service is available.
        this.btnCollapse = new EditorButton();
        this.btnCollapse.Kind = ButtonPredefines.Glyph;
        this.btnCollapse.Image = (Image) ServiceManager.Images.GetImage(67);
        this.btnCollapse.ToolTip = ControlsSR.CollapseAll;
        this.filterControl.AddButton(this.btnCollapse);
        this.filterControl.ButtonClick += new System.EventHandler<ButtonPressedEventArgs>(this.filterControl_ButtonClick);
      }
      // InitializeComponent already attached these handlers to the default tree; detaching them
      // first keeps the setter's subscribe from adding them a second time.
      this.SubscribeOutlineControl(this.defaultOutlineControl, false);
      this.CurrentOutlineControl = this.defaultOutlineControl;
    }
	
    protected override void Dispose(bool disposing)
    {
      // Runs whether or not disposing is true, before any handler is detached.
      this.SaveRefreshSettings();
      if (disposing)
      {
        ServiceManager.Windows.WindowActivated -= new WindowEventHandler(this.Windows_WindowActivated);
        ServiceManager.Windows.WindowDeactivated -= new WindowEventHandler(this.Windows_WindowDeactivated);
        ServiceManager.Windows.WindowActiveViewChanged -= new DocumentWindowEventHandler(this.Windows_WindowActiveViewChanged);
        ServiceManager.Windows.WindowClosed -= new WindowEventHandler(this.Windows_WindowClosed);
        ServiceManager.Windows.WindowReady -= new WindowEventHandler(this.Windows_WindowReady);
        if (ServiceManager.Debugger != null)
          ServiceManager.Debugger.AfterTerminate -= new System.EventHandler(this.Debugger_AfterTerminate);
        if (this.currentDocumentOutline != null)
          this.currentDocumentOutline.OutlineChanged -= this.outlineChangedHandler;
        if (this.treeControls != null)
        {
          foreach (TreeOutlineControl treeOutlineControl in this.treeControls.Values)
          {
            // A tree that still sits in the host panel is disposed along with this control's
            // children, so only detached trees are disposed here.
            if (treeOutlineControl.Parent == null)
              treeOutlineControl.Dispose();
          }
        }
        if (this.defaultOutlineControl != null && this.defaultOutlineControl.Parent == null)
          this.defaultOutlineControl.Dispose();
        if (this.components != null)
          this.components.Dispose();
      }
      base.Dispose(disposing);
    }
	
    private IDocumentWindow CurrentWindow
    {
      get
      {
        return this.currentWindow;
      }
      set
      {
        // Also reacts when the same window switches to another view, so a view change re-reads the
        // outline.
        if (this.currentWindow != value || this.currentView != (value != null ? value.ActiveView : (IDocumentView) null))
        {
          // Only documents implementing IOutlinedDocument yield an outline; any other window maps
          // to a null current window and the default tree.
          IOutline currentOutline = (value != null ? value.Document : (IDocument) null) as IOutlinedDocument != null ? ((IOutlinedDocument) value.Document).GetOutline() : (IOutline) null;
          this.currentWindow = currentOutline != null ? value : (IDocumentWindow) null;
          this.currentView = this.currentWindow != null ? this.currentWindow.ActiveView : (IDocumentView) null;
          TreeOutlineControl treeOutlineControl = null;
          if (this.currentWindow != null)
          {
            if (this.treeControls == null)
              this.treeControls = new Dictionary<IWindow, TreeOutlineControl>();
            if (!this.treeControls.TryGetValue((IWindow) this.currentWindow, out treeOutlineControl))
            {
              // A new per-window tree copies the default tree's appearance, options and layout, so
              // every tree looks alike.
              this.treeControls[(IWindow) this.currentWindow] = treeOutlineControl = new TreeOutlineControl();
              treeOutlineControl.Appearance.Assign((DevExpress.Utils.BaseAppearanceCollection) this.defaultOutlineControl.Appearance);
              treeOutlineControl.OptionsView.Assign((DevExpress.Utils.Controls.BaseOptions) this.defaultOutlineControl.OptionsView);
              treeOutlineControl.BorderStyle = this.defaultOutlineControl.BorderStyle;
              treeOutlineControl.Dock = this.defaultOutlineControl.Dock;
              treeOutlineControl.TabIndex = this.defaultOutlineControl.TabIndex;
              treeOutlineControl.TreeLineStyle = this.defaultOutlineControl.TreeLineStyle;
            }
          }
          // The control is switched before the outline, so the CurrentOutline setter pushes the
          // outline into the new tree.
          this.CurrentOutlineControl = treeOutlineControl;
          this.CurrentOutline = currentOutline;
        }
      }
    }
	
    private TreeOutlineControl CurrentOutlineControl
    {
      get
      {
        return this.currentOutlineControl;
      }
      set
      {
        this.SubscribeOutlineControl(this.currentOutlineControl, false);
        // Null falls back to the default tree, so a control is always hosted.
        this.currentOutlineControl = value ?? this.defaultOutlineControl;
        // Handlers move from the old tree to the new one, so only the shown tree drives filtering
        // and highlighting.
        this.SubscribeOutlineControl(this.currentOutlineControl, true);
        this.pnOutlineHost.SuspendLayout();
        try
        {
          // The host panel never holds more than the one current tree.
          this.pnOutlineHost.Controls.Clear();
          this.pnOutlineHost.Controls.Add((Control) this.currentOutlineControl);
        }
        finally
        {
          this.pnOutlineHost.ResumeLayout();
        }
        this.filterControl.TreeList = (CustomTreeList) this.currentOutlineControl;
      }
    }
	
    private IOutline CurrentOutline
    {
      get
      {
        return this.currentDocumentOutline;
      }
      set
      {
        // Assigning the same outline again does nothing, so the subscription is never doubled.
        if (this.currentDocumentOutline != value)
        {
          if (this.currentDocumentOutline != null)
            this.currentDocumentOutline.OutlineChanged -= this.outlineChangedHandler;
          this.currentDocumentOutline = value;
          if (this.currentDocumentOutline != null)
            this.currentDocumentOutline.OutlineChanged += this.outlineChangedHandler;
          if (this.CurrentOutlineControl != null)
            this.CurrentOutlineControl.SetOutline(this.currentDocumentOutline);
        }
      }
    }
	
    private void SubscribeOutlineControl(TreeOutlineControl outlineControl, bool subscribe)
    {
      if (outlineControl == null)
        return;
      if (subscribe)
      {
        outlineControl.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(this.OutlineTreeControl_CustomDrawNodeCell);
        outlineControl.DataSourceChanged += new System.EventHandler(this.OutlineTreeControl_DataSourceChanged);
      }
      else
      {
        outlineControl.CustomDrawNodeCell -= new CustomDrawNodeCellEventHandler(this.OutlineTreeControl_CustomDrawNodeCell);
        outlineControl.DataSourceChanged -= new System.EventHandler(this.OutlineTreeControl_DataSourceChanged);
      }
    }
	
    private void LoadRefreshSettings()
    {
      RegistryKey registryKey = null;
      try
      {
        // Each value under the shell's current-user root plus this subkey is named after an
        // outline.
        registryKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Tool Windows\\DocumentOutline");
        if (registryKey != null && registryKey.ValueCount > 0)
        {
          this.autoRefreshSettings = new SortedList<string, bool>(registryKey.ValueCount);
          foreach (string name in registryKey.GetValueNames())
          {
            // The legacy single value is skipped here and removed on save.
            if (!(name == "AutoRefresh"))
            {
              bool result = false;
              // A bool written by SetValue is stored as its string, e.g. "True", which TryParse
              // reads back as true; anything unparsable becomes false.
              this.autoRefreshSettings.Add(name, bool.TryParse(registryKey.GetValue(name).ToString(), out result) && result);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Registry failures are only traced, so the settings may stay null or be partly filled.
        Tracer.WriteException(ex);
      }
      finally
      {
        if (registryKey != null)
          registryKey.Close();
      }
    }
	
    private void SaveRefreshSettings()
    {
      // With nothing to save, the key is neither created nor touched.
      if (this.autoRefreshSettings == null || this.autoRefreshSettings.Count == 0)
        return;
      RegistryKey registryKey = null;
      try
      {
        registryKey = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Tool Windows\\DocumentOutline");
        if (registryKey != null)
        {
          foreach (KeyValuePair<string, bool> autoRefreshSetting in this.autoRefreshSettings)
            registryKey.SetValue(autoRefreshSetting.Key, (object) autoRefreshSetting.Value);
          // The legacy value is deleted only if present, because DeleteValue throws for a missing
          // name.
          if (Array.IndexOf<string>(registryKey.GetValueNames(), "AutoRefresh") > -1)
            registryKey.DeleteValue("AutoRefresh");
        }
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
      }
      finally
      {
        if (registryKey != null)
          registryKey.Close();
      }
    }
	
    private void OnActiveWindowChanged(IWindow activeWindow)
    {
      if (!this.outlineWindow.Visible)
        return;
      // A non-document window, such as this tool window gaining focus, falls back to the shell's
      // active document window, so the last document stays outlined.
      IDocumentWindow newWindow = activeWindow as IDocumentWindow ?? ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
      // A hidden document window is treated as no window.
      this.UpdateOutline(newWindow != null && newWindow.Visible ? newWindow : (IDocumentWindow) null);
    }
	
    private void UpdateOutline(IDocumentWindow window)
    {
      // While the tool window is hidden, any request is turned into a clear, so no outline stays
      // subscribed.
      if (window != null && !this.outlineWindow.Visible)
      {
        this.UpdateOutline((IDocumentWindow) null);
        return;
      }
      this.SuspendLayout();
      try
      {
        this.CurrentWindow = window;
        EditorButton editorButton = this.btnCollapse;
        BarButtonItem barButtonItem = this.btRefresh;
        bool enabled;
        // The chained assignment gives all four controls the same enabled state: enabled only when
        // an outline is shown.
        this.btAutoRefresh.Enabled = enabled = this.filterControl.Enabled = this.CurrentOutline != null;
        barButtonItem.Enabled = enabled;
        editorButton.Enabled = enabled;
        // The outline is pushed again even when the CurrentWindow setter left it unchanged.
        this.CurrentOutlineControl?.SetOutline(this.CurrentOutline);
        if (!this.btAutoRefresh.Enabled)
          return;
        bool autoRefresh;
        // An outline name without a stored flag shows as unchecked.
        this.btAutoRefresh.Checked = this.autoRefreshSettings != null && this.autoRefreshSettings.TryGetValue(this.CurrentOutline.Name, out autoRefresh) && autoRefresh;
      }
      finally
      {
        this.ResumeLayout(true);
      }
    }
	
    private void RemoveOutlineControl(IWindow window)
    {
      TreeOutlineControl treeOutlineControl = null;
      // A window that never got its own tree leaves nothing to remove.
      if (this.treeControls == null || !this.treeControls.TryGetValue(window, out treeOutlineControl))
        return;
      this.SubscribeOutlineControl(treeOutlineControl, false);
      this.treeControls.Remove(window);
      this.pnOutlineHost.Controls.Remove(treeOutlineControl);
      treeOutlineControl.Dispose();
    }
	
    private void Windows_WindowActiveViewChanged(IDocumentWindow window, IDocumentView view, IDocumentView oldView)
    {
      if (!this.outlineWindow.Visible)
        return;
      this.UpdateOutline(window);
    }
	
    private void Windows_WindowActivated(IWindow window)
    {
      this.OnActiveWindowChanged(window);
    }
	
    private void Windows_WindowReady(IWindow window)
    {
      this.OnActiveWindowChanged(window);
    }
	
    private void Windows_WindowDeactivated(IWindow window)
    {
      // Only reacts when the outline tool window itself is deactivated and is now hidden.
      if (window != this.outlineWindow || this.outlineWindow.Visible)
        return;
      this.UpdateOutline((IDocumentWindow) null);
    }
	
    private void Windows_WindowClosed(IWindow window)
    {
      // The first call re-selects from the shell's active document window, which may still be the
      // closing one. The explicit clear that follows makes sure the tree about to be disposed is
      // no longer shown.
      this.OnActiveWindowChanged((IWindow) null);
      if (window == (IWindow) this.currentWindow)
        this.UpdateOutline((IDocumentWindow) null);
      this.RemoveOutlineControl(window);
    }
	
    private void btAutoRefresh_CheckedChanged(object sender, EventArgs ea)
    {
      IOutline currentOutline = this.CurrentOutline;
      if (currentOutline == null)
        return;
      if (this.autoRefreshSettings == null)
        this.autoRefreshSettings = new SortedList<string, bool>(1);
      // A name seen for the first time starts as false before the comparison below.
      if (!this.autoRefreshSettings.ContainsKey(currentOutline.Name))
        this.autoRefreshSettings[currentOutline.Name] = false;
      // A refresh runs only when auto-refresh is switched on for an outline whose stored flag was
      // false. Example: stored false, user checks, so the tree refreshes and true is stored.
      // Unchecking never refreshes.
      if (this.btAutoRefresh.Checked && this.autoRefreshSettings[currentOutline.Name] != this.btAutoRefresh.Checked)
        this.CurrentOutlineControl?.UpdateOutline();
      this.autoRefreshSettings[currentOutline.Name] = this.btAutoRefresh.Checked;
    }
	
    private void CurrentOutline_OutlineChanged(object sender, EventArgs e)
    {
      // A change arriving while the tool window is hidden drops the current outline and its
      // subscription.
      if (!this.outlineWindow.Visible)
        this.UpdateOutline((IDocumentWindow) null);
      if (!this.btAutoRefresh.Checked)
        return;
      this.CurrentOutlineControl?.UpdateOutline();
    }
	
    private void btRefresh_ItemClick(object sender, EventArgs e)
    {
      this.CurrentOutlineControl?.UpdateOutline();
    }
	
    private void OutlineTreeControl_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
    {
      // Only columns whose editor draws HTML get their text replaced with the filter's highlighted
      // text.
      if (e.Column.ColumnEdit == null || e.Column.ColumnEdit.AllowHtmlDraw != DevExpress.Utils.DefaultBoolean.True)
        return;
      e.CellText = this.filterControl.GetFilteredText((CustomTreeListNode) e.Node);
    }
	
    private void OutlineTreeControl_DataSourceChanged(object sender, EventArgs e)
    {
      // The filter is re-applied whenever the shown tree receives new data.
      this.filterControl.UpdateFilter();
    }
	
    private void Debugger_AfterTerminate(object sender, EventArgs e)
    {
      IDocumentWindow activeWindow = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
      // After the debugger terminates, the outline re-syncs to the active document window, or
      // clears if that window is hidden.
      this.UpdateOutline(activeWindow != null && activeWindow.Visible ? activeWindow : (IDocumentWindow) null);
    }
	
    private void filterControl_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
      // Only glyph-kind buttons, such as the collapse button added in the constructor, collapse
      // the tree.
      if (e.Button.Kind != ButtonPredefines.Glyph)
        return;
      this.CurrentOutlineControl?.CollapseAll();
    }
	
    /// <summary>
    /// Handlers attached to defaultOutlineControl here are detached again by the constructor before
    /// the CurrentOutlineControl setter takes over.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = (IContainer) new Container();
      this.filterControl = new TreeListFilterControl();
      this.defaultOutlineControl = new TreeOutlineControl();
      this.barManager = new BarManager(this.components);
      this.bar = new Bar();
      this.btRefresh = new BarButtonItem();
      this.btAutoRefresh = new BarCheckItem();
      this.barDockControlTop = new BarDockControl();
      this.barDockControlBottom = new BarDockControl();
      this.barDockControlLeft = new BarDockControl();
      this.barDockControlRight = new BarDockControl();
      this.borderTop = new BorderControl();
      this.borderBottom = new BorderControl();
      this.pnOutlineHost = new PanelControl();
      ((ISupportInitialize) this.defaultOutlineControl).BeginInit();
      ((ISupportInitialize) this.barManager).BeginInit();
      this.SuspendLayout();
      this.filterControl.Dock = DockStyle.Top;
      this.filterControl.DoubleBuffered = true;
      this.filterControl.EditorBorderStyle = BorderStyles.NoBorder;
      this.filterControl.Location = new Point(0, 30);
      this.filterControl.MatchColor = "#FFC90E";
      this.filterControl.Name = "filterControl";
      this.filterControl.ShowCount = false;
      this.filterControl.Size = new Size(190, 18);
      this.filterControl.TabIndex = 1;
      this.defaultOutlineControl.Appearance.FocusedCell.Options.UseBackColor = true;
      this.defaultOutlineControl.BorderStyle = BorderStyles.NoBorder;
      this.defaultOutlineControl.Dock = DockStyle.Fill;
      this.defaultOutlineControl.Location = new Point(0, 49);
      this.defaultOutlineControl.Name = "defaultOutlineControl";
      this.defaultOutlineControl.OptionsView.ShowColumns = false;
      this.defaultOutlineControl.OptionsView.ShowHorzLines = false;
      this.defaultOutlineControl.OptionsView.ShowIndicator = false;
      this.defaultOutlineControl.OptionsView.ShowVertLines = false;
      this.defaultOutlineControl.Size = new Size(190, 170);
      this.defaultOutlineControl.TabIndex = 0;
      this.defaultOutlineControl.TreeLineStyle = LineStyle.Percent50;
      this.defaultOutlineControl.DataSourceChanged += new System.EventHandler(this.OutlineTreeControl_DataSourceChanged);
      this.defaultOutlineControl.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(this.OutlineTreeControl_CustomDrawNodeCell);
      this.pnOutlineHost.Name = "pnOutlineHost";
      this.pnOutlineHost.Dock = DockStyle.Fill;
      this.pnOutlineHost.BorderStyle = BorderStyles.NoBorder;
      this.pnOutlineHost.Controls.Add((Control) this.defaultOutlineControl);
      this.barManager.Bars.AddRange(new Bar[1]
      {
        this.bar
      });
      this.barManager.DockControls.Add(this.barDockControlTop);
      this.barManager.DockControls.Add(this.barDockControlBottom);
      this.barManager.DockControls.Add(this.barDockControlLeft);
      this.barManager.DockControls.Add(this.barDockControlRight);
      this.barManager.Form = (Control) this;
      this.barManager.Items.AddRange(new BarItem[2]
      {
        (BarItem) this.btRefresh,
        (BarItem) this.btAutoRefresh
      });
      this.barManager.MaxItemId = 2;
      this.bar.BarName = "Tools";
      this.bar.DockCol = 0;
      this.bar.DockRow = 0;
      this.bar.DockStyle = BarDockStyle.Top;
      this.bar.LinksPersistInfo.AddRange(new LinkPersistInfo[2]
      {
        new LinkPersistInfo((BarItem) this.btRefresh),
        new LinkPersistInfo((BarItem) this.btAutoRefresh)
      });
      this.bar.OptionsBar.DrawBorder = false;
      this.bar.OptionsBar.DrawDragBorder = false;
      this.bar.OptionsBar.UseWholeRow = true;
      this.bar.Text = "Tools";
      this.btRefresh.Hint = "Refresh";
      this.btRefresh.Id = 0;
      this.btRefresh.Name = "btRefresh";
      this.btRefresh.ItemClick += new ItemClickEventHandler(this.btRefresh_ItemClick);
      this.btAutoRefresh.Hint = "Toggle automatic refresh";
      this.btAutoRefresh.Id = 1;
      this.btAutoRefresh.Name = "btAutoRefresh";
      this.btAutoRefresh.CheckedChanged += new ItemClickEventHandler(this.btAutoRefresh_CheckedChanged);
      this.barDockControlTop.CausesValidation = false;
      this.barDockControlTop.Dock = DockStyle.Top;
      this.barDockControlTop.Location = new Point(0, 0);
      this.barDockControlTop.Size = new Size(190, 29);
      this.barDockControlBottom.CausesValidation = false;
      this.barDockControlBottom.Dock = DockStyle.Bottom;
      this.barDockControlBottom.Location = new Point(0, 219);
      this.barDockControlBottom.Size = new Size(190, 0);
      this.barDockControlLeft.CausesValidation = false;
      this.barDockControlLeft.Dock = DockStyle.Left;
      this.barDockControlLeft.Location = new Point(0, 29);
      this.barDockControlLeft.Size = new Size(0, 190);
      this.barDockControlRight.CausesValidation = false;
      this.barDockControlRight.Dock = DockStyle.Right;
      this.barDockControlRight.Location = new Point(190, 29);
      this.barDockControlRight.Size = new Size(0, 190);
      this.borderTop.Dock = DockStyle.Top;
      this.borderTop.Location = new Point(0, 29);
      this.borderTop.Name = "borderTop";
      this.borderTop.Size = new Size(190, 1);
      this.borderTop.TabIndex = 6;
      this.borderBottom.Dock = DockStyle.Top;
      this.borderBottom.Location = new Point(0, 48);
      this.borderBottom.Name = "borderBottom";
      this.borderBottom.Size = new Size(190, 1);
      this.borderBottom.TabIndex = 7;
      this.Controls.Add((Control) this.pnOutlineHost);
      this.Controls.Add((Control) this.borderBottom);
      this.Controls.Add((Control) this.filterControl);
      this.Controls.Add((Control) this.borderTop);
      this.Controls.Add((Control) this.barDockControlLeft);
      this.Controls.Add((Control) this.barDockControlRight);
      this.Controls.Add((Control) this.barDockControlBottom);
      this.Controls.Add((Control) this.barDockControlTop);
      this.Name = "OutlineWindowControl";
      this.Size = new Size(190, 219);
      ((ISupportInitialize) this.defaultOutlineControl).EndInit();
      ((ISupportInitialize) this.barManager).EndInit();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Must run after InitializeComponent, since it overwrites the designer's literal hints and bar
    /// caption with localized resources.
    /// </summary>
    private void InitializeStrings()
    {
      this.btRefresh.Hint = UIRes.OutlineWindowControl_btRefresh_Hint;
      this.btAutoRefresh.Hint = UIRes.OutlineWindowControl_btAutoRefresh_Hint;
      this.bar.Text = UIRes.OutlineWindowControl_bar_Text;
    }
  }
}
