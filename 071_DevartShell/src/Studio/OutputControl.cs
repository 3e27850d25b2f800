/*
 * Shows the panes of the shared output service in a tool window. Each pane gets a toolbar tab and
 * a context-menu check item, and one read-only plain text editor displays the active pane. The
 * service drives the view through two events: UpdatePane reloads the whole text and caret, and
 * TextFlushed appends or refreshes. The control writes the caret back into the pane so that
 * switching panes restores it. Tabs, menu items and panes are linked through Tag, and a pane's
 * name serves as the tab's name and as the service's ActivePane key.
 */
namespace Devart.Shell.Studio
{
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;
  using DevExpress.XtraBars;
  using Devart.Shell.Common;
  using Devart.Shell.Controls;

  internal class OutputControl : ToolWindowControlWithToolbar, IClipboardUser, ITextSearchProvider
  {
    #region Private members
    /// <summary>
    /// Stays null when no text editor service is available; the constructor then skips popup,
    /// command and output-service wiring.
    /// </summary>
    private ITextEditor edOutput;
    private System.ComponentModel.IContainer components;
    private ImageList imageList = new ImageList();
    private BarButtonItem btnClearAll = new BarButtonItem();
    private PopupMenu contextTabMenu;
    #endregion

    #region Constructors
    /// <summary>
    /// InitializeComponent must run first, because InitTabAndMenu adds items to contextTabMenu and
    /// uses its Manager, both created there.
    /// </summary>
    public OutputControl() {

      InitializeComponent();
      InitializeStrings();
      InitEditor();
      
      HelpKeyword = CommonHelpKeywords.Output;
      barManager.Images = imageList;
      InitTabAndMenu();

      barManager.SetPopupContextMenu(barDockControlTop, contextTabMenu);
      if (edOutput != null) {
        // InitEditor created the editor without a popup menu; here it gets the shared plain-text
        // editor popup bar.
        ICommandBar bar = ServiceManager.CommandBars["PopupPlainTextEditor"];
        ((IPropertyProvider)edOutput).SetProperty("PopupMenuBar", bar);
        RegisterCommandHandlers();
        if(((IHelpContextProvider)edOutput).HelpContext != null) {
          ((IHelpContextProvider)edOutput).HelpContext.Keywords[0] = new HelpKeyword(CommonHelpKeywords.Output, HelpKeywordUsage.Current);
        }
        // Requires ServiceManager.Output to be a StudioOutputService, since UpdatePane and
        // TextFlushed are subscribed on that type.
        StudioOutputService outputService = ServiceManager.Output as StudioOutputService;
        outputService.UpdatePane += new EventHandler(OutputControl_UpdatePane);
        outputService.TextFlushed += new OutputEventHandler(OutputControl_TextFlushed);

        // To use "Done" gue and gotoerror functionality
        this.CommandHelper.AddCommandsFilter((ICommandTarget)edOutput);
      }
    }
    #endregion

    #region Dispose Support
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // Unhooks from the output service so its event lists no longer reference this control;
      // TryGetService allows for the service being absent.
      if (disposing) {
        StudioOutputService outputService = ServiceManager.TryGetService<IOutputService>() as StudioOutputService;
        if(outputService != null) {
          outputService.UpdatePane -= new EventHandler(OutputControl_UpdatePane);
          outputService.TextFlushed -= new OutputEventHandler(OutputControl_TextFlushed);
        }
        if(barManager != null) {
          barManager.Dispose();
          barManager = null;
        }
        if(imageList != null) {
          imageList.Dispose();
        }
        if(components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    #endregion
    
    #region ICommandProvider Members
    /// <summary>
    /// Cut and Paste get only an update handler, which hides them; ClearAll and GoToError get both
    /// an invoke and an update handler.
    /// </summary>
    protected virtual void RegisterCommandHandlers() {
      RegisterCommandHandlers("Cut", "Standard", null, new CommandHandler(CutPaste_Update));
      RegisterCommandHandlers("Paste", "Standard", null, new CommandHandler(CutPaste_Update));
      RegisterCommandHandlers("ClearAll", "Standard", new CommandHandler(ClearAll_Invoke), new CommandHandler(ClearAll_Update));
      RegisterCommandHandlers("GoToError", "Standard", new CommandHandler(GoToError_Invoke), new CommandHandler(GoToError_Update));
    }
    #endregion

    #region ITextSearchProvider Members
    public int ItemCount
    {
      get { return SearchTarget == null ? 0 : SearchTarget.ItemCount; }
    }

    public ITextSearchProvider NextTarget
    {
      get { return edOutput as ITextSearchProvider == null ? null : (edOutput as ITextSearchProvider).NextTarget; }
    }

    public ITextSearchProvider SearchTarget
    {
      get { return edOutput as ITextSearchProvider == null ? null : (edOutput as ITextSearchProvider).SearchTarget; }
    }
    #endregion

    #region IClipboardUser Members
    /// <summary>
    /// Copy is offered only while the editor is this control's active control, so focus on the
    /// toolbar disables it.
    /// </summary>
    public bool CanCopy {
      get { return edOutput as IClipboardUser == null ? false : this.ActiveControl == edOutput && (edOutput as IClipboardUser).CanCopy; }
    }

    /// <summary>
    /// Cutting and pasting are never offered, and Cut and Paste below do nothing, matching the
    /// read-only editor.
    /// </summary>
    public bool CanCut {
      get { return false; }
    }

    public bool CanPaste {
      get { return false; }
    }

    public void Copy() {
      if(edOutput as IClipboardUser != null) {
        (edOutput as IClipboardUser).Copy();
      }
    }

    public void Cut() {
    }

    public void Paste() {
    }
    #endregion

    #region Helpers
    /// <summary>
    /// The tab whose Name matches is checked and forced visible, and every other check item is
    /// unchecked; the Clear All button is not a BarCheckItem, so the as-cast skips it.
    /// </summary>
    private void CheckPane(string PaneName) {
      foreach(LinkPersistInfo link in toolBar.LinksPersistInfo) {
        BarCheckItem l = link.Item as BarCheckItem;
        if(l != null) {
          if(l.Name == PaneName) {
            l.Checked = true;
            l.Visibility = BarItemVisibility.Always;
          } else {
            l.Checked = false;
          }
        }
      }
    }    

    /// <summary>
    /// A pane's errors are keyed by line index, so the caret's Y coordinate is used directly as
    /// that key.
    /// </summary>
    private int GetCurrentLine() {
      return edOutput.CaretPosition.Y;//get index from char position
    }

    /// <summary>
    /// Does nothing when the active pane is not a StudioOutputPane or has no error recorded for the
    /// line.
    /// </summary>
    private void GoToError(int line) {
      StudioOutputPane pane = ((OutputService)ServiceManager.Output).GetPane(ServiceManager.Output.ActivePane) as StudioOutputPane;
      if(pane == null) {
        return;
      }
      if(pane.Errors.ContainsKey(line)) {
        ((ErrorListService)ServiceManager.ErrorList).NavigateToError(pane.Errors[line]);
      }
    }
    
    /// <summary>
    /// An error whose ErrorProvider is null counts as navigable; otherwise the provider decides.
    /// </summary>
    private bool CanGotoError(int line) {
      StudioOutputPane pane = ((OutputService)ServiceManager.Output).GetPane(ServiceManager.Output.ActivePane) as StudioOutputPane;
      if(pane == null) {
        return false;
      }
      IError error = pane.Errors.ContainsKey(line) ? pane.Errors[line] : null;
      return error != null && (error.ErrorProvider == null || error.ErrorProvider.CanNavigate(error));
    }
    
    #endregion

    #region GUI elements initialization
    /// <summary>
    /// Adds tabs and menu items in the order the service lists its panes; menuItem_ItemClick and
    /// contextTabMenu_Popup follow the Tag links back.
    /// </summary>
    private void InitTabAndMenu() {

      foreach(StudioOutputPane SOP in ((StudioOutputService)ServiceManager.Output).Panes) {

        BarCheckItem newTab = new BarCheckItem(barManager);
        newTab.Caption = SOP.Caption;
        newTab.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;

        if(SOP.Icon != null ) {
          // Icons are appended, so the new icon's index is Count - 1: after two icons, the third
          // gets index 2.
          imageList.Images.Add(SOP.Icon);
          newTab.ImageIndex = imageList.Images.Count - 1;
        } else {
          newTab.ImageIndex = -1;
        }

        newTab.Name = SOP.Name;
        newTab.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItem_ItemClick);
        toolBar.LinksPersistInfo.Add(new LinkPersistInfo(newTab, true));

        newTab.Tag = SOP;
        // Hidden panes still get a tab, with visibility Never, so the context menu can show them
        // again.
        newTab.Visibility = SOP.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;
        newTab.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;

        BarButtonItem newMenuItem = new BarButtonItem(contextTabMenu.Manager, SOP.Caption);

        // The Menu suffix keeps the menu item's name distinct from the tab, which carries the bare
        // pane name.
        newMenuItem.Name = SOP.Name + "Menu";
        newMenuItem.Tag = newTab;
        newMenuItem.ButtonStyle = BarButtonStyle.Check;
        newMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(menuItem_ItemClick);

        contextTabMenu.LinksPersistInfo.Add(new LinkPersistInfo(newMenuItem));
      }
      // Clear All is added after all the tabs; InitializeComponent gives it right alignment.
      barManager.Items.Add(btnClearAll);
      toolBar.LinksPersistInfo.Add(new LinkPersistInfo(btnClearAll, true));
    }

    /// <summary>
    /// Leaves edOutput null when the text editor service is missing.
    /// </summary>
    private void InitEditor() {
      ITextEditorService textEditors = ServiceManager.TextEditors;
      if(textEditors != null) {
        Control ctrl = textEditors.CreateEditor(TextEditorType.PlainText) as Control;
        ctrl.Dock = DockStyle.Fill;
        ctrl.Font = VisualStyleConstants.FontMonotype;
        ctrl.Name = "edOutput";
        ctrl.Size = new System.Drawing.Size(148, 148);
        ctrl.TabIndex = 0;
        (ctrl as IPropertyProvider).SetProperty("AllowSplit", false);
        edOutput = ctrl as ITextEditor;
        edOutput.ReadOnly = true;
        ((IPropertyProvider)edOutput).SetProperty("PopupMenuBar", null);
        ((IPropertyProvider)edOutput).SetProperty("BorderVisible", false);
        ((IPropertyProvider)edOutput).SetProperty("HoldCaret", true);
        edOutput.MouseAction += new EventHandler<TextMouseEventArgs>(edOutput_MouseAction);
        this.SuspendLayout();
        this.Controls.Add(ctrl);
        this.ResumeLayout(false);
      }
    }
    
    #endregion 

    #region IDE events handlers
    /// <summary>
    /// Hides whichever command it is attached to, here Cut and Paste.
    /// </summary>
    private void CutPaste_Update(ICommand command, ref CommandStatus status, object instance) {
      command.Visible = false;
    }

    private void ClearAll_Update(ICommand command, ref CommandStatus status, object instance)
    {
      // Enabled only while the editor holds some text.
      command.Enabled = !edOutput.IsEmpty;
      command.Visible = true;
    }

    /// <summary>
    /// Clears only the active pane, leaving other panes' output intact.
    /// </summary>
    private void ClearAll_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      ServiceManager.Output.Clear(ServiceManager.Output.ActivePane);
    }

    private void GoToError_Update(ICommand command, ref CommandStatus status, object instance)
    {
      command.Enabled = CanGotoError(GetCurrentLine());
      command.Visible  = true;
    }

    private void GoToError_Invoke(ICommand command, ref CommandStatus status, object instance) {
      GoToError(GetCurrentLine());
    }
    #endregion

    #region OutputControl events handlers
    private void OutputControl_Resize(object sender, EventArgs e) {
      if(edOutput as Control != null)
        (edOutput as Control).Refresh();
    }

    /// <summary>
    /// Before the menu opens, each item's pressed state is set from whether its linked tab is
    /// shown; the tab is looked up in barManager.Items by name.
    /// </summary>
    private void contextTabMenu_Popup(object sender, CancelEventArgs e) {
      foreach(BarButtonItemLink link in contextTabMenu.ItemLinks) {
        (link.Item as BarButtonItem).Down = barManager.Items[((BarItem)link.Item.Tag).Name].Visibility == BarItemVisibility.Always;
      }
    }

    private void clearAll_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
      ServiceManager.Output.Clear(ServiceManager.Output.ActivePane);
    }

    /// <summary>
    /// Toggles a tab between shown and hidden, mirrors that on the pane's Visible flag, then picks
    /// an active pane.
    /// </summary>
    private void menuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
      BarItem currentItem = (e.Item.Tag as BarItem);
      // if there are no such items with Visibility then we can't do this...
      int i = 0;
      // The count covers every toolbar link, Clear All included.
      foreach(LinkPersistInfo link in toolBar.LinksPersistInfo) {
        if(link.Item.Visibility == BarItemVisibility.Always) {
          i++;
        }
      }
      // With two links shown and the clicked tab one of them, the click is ignored; while Clear
      // All counts as shown, this keeps the last visible pane from being hidden.
      if(i == 2 && currentItem.Visibility == BarItemVisibility.Always)
        return;
      if(currentItem.Visibility == BarItemVisibility.Always) {
        currentItem.Visibility = BarItemVisibility.Never;
        (currentItem.Tag as OutputPane).Visible = false;
      } else {
        currentItem.Visibility = BarItemVisibility.Always;
        (currentItem.Tag as OutputPane).Visible = true;
      }
      // The loop assigns ActivePane for each shown tab other than Clear All, so the last one in
      // toolbar order wins: with tabs A, B and C shown, C becomes active.
      if(currentItem.Name == ServiceManager.Output.ActivePane) {
        // changing active pane
        foreach(LinkPersistInfo link in toolBar.LinksPersistInfo) {
          if(link.Item.Visibility == BarItemVisibility.Always && link.Item != btnClearAll) {
            ServiceManager.Output.ActivePane = link.Item.Name;
          }
        }
      } else if(currentItem.Visibility == BarItemVisibility.Always) {
        // A newly shown tab that was not active becomes the active pane.
        ServiceManager.Output.ActivePane = currentItem.Name;
      }
    }

    /// <summary>
    /// Other tabs lose their check in CheckPane, called from OutputControl_UpdatePane.
    /// </summary>
    private void barItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
      (e.Item as BarCheckItem).Checked = true;
      ServiceManager.Output.ActivePane = e.Item.Name;
    }
    
    /// <summary>
    /// A selection in a group pane saves the caret into the pane and turns ToScroll off, so
    /// appended output leaves the caret where it is.
    /// </summary>
    private void edOutput_MouseAction(object sender, TextMouseEventArgs e) {
      if(e.Button == MouseButtons.Left && e.DoubleClick) {
        GoToError(GetCurrentLine());
      } else if (e.MouseAction == TextMouseAction.Select) {
        StudioOutputPane pane = ((OutputService)ServiceManager.Output).GetPane(ServiceManager.Output.ActivePane) as StudioOutputPane;
        if(pane != null && pane.IsGroup) {
          pane.CarriagePosition = edOutput.CaretPosition;
          pane.ToScroll = false;
        }
      }
    }

    /// <summary>
    /// Loads the active pane once the window handle exists, even if no UpdatePane event follows.
    /// </summary>
    private void OutputControl_HandleCreated(object sender, EventArgs e) {
      OutputControl_UpdatePane(this, EventArgs.Empty);
    }

    private void OutputControl_UpdatePane(object sender, EventArgs e) {
      StudioOutputPane pane = ((OutputService)ServiceManager.Output).GetPane(ServiceManager.Output.ActivePane) as StudioOutputPane;
      if(pane == null) {
        return;
      }
      CheckPane(pane.Name);

      if(edOutput != null) {
        // Replaces the editor's whole text with the pane's buffer.
        edOutput.Text = pane.Text.ToString();
        Point p = pane.CarriagePosition;
        if(p.X == -1 && p.Y == -1) {
          edOutput.CaretPosition = new Point(edOutput.CaretPosition.X, edOutput.LinesCount - 1);
        } else {
          edOutput.CaretPosition = p;
        }
      }
    }

    private void OutputControl_TextFlushed(object sender, OutputEventArgs e) {
      if(this.IsDisposed) {
        return;
      }
      // Output for inactive panes is skipped here; OutputControl_UpdatePane loads it in full when
      // that pane becomes active.
      if(e.Pane != ServiceManager.Output.ActivePane) {
        return;
      }
      StudioOutputPane pane = ((OutputService)ServiceManager.Output).GetPane(e.Pane) as StudioOutputPane;
      // Auto-scroll resumes when the caret sits on the last line: with 10 lines and the caret at Y
      // 9, 9 >= 9 turns ToScroll back on.
      if(!pane.ToScroll) {
        if(edOutput.CaretPosition.Y >= edOutput.LinesCount - 1) {
          pane.ToScroll = true;
        }
      }
      // A refresh reloads the whole buffer and moves to e.Line, if one is given, regardless of
      // ToScroll. Otherwise only the new text is appended, and the caret follows e.Line only while
      // ToScroll is on.
      if(e.Refresh) {
        edOutput.Text = pane.Text.ToString();
        if(e.Line > -1) {
          edOutput.CaretPosition = new Point(edOutput.CaretPosition.X, e.Line);
        }
      }
      else if(!string.IsNullOrEmpty(e.Text)) {
        edOutput.AppendText(e.Text);
        if(e.Line > -1 && pane.ToScroll) {
          edOutput.CaretPosition = new Point(edOutput.CaretPosition.X, e.Line);
        }
      }
      // Saves the caret so that OutputControl_UpdatePane can restore it when the pane is shown
      // again.
      pane.CarriagePosition = edOutput.CaretPosition;
    }
    #endregion

    #region Windows Form Designer generated code
    private void InitializeStrings() {
      // Replaces the literal caption set in InitializeComponent, which runs before this.
      btnClearAll.Caption = ShellRes.OutputControl_btnClearAll_Caption;
    }
    #endregion
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.contextTabMenu = new DevExpress.XtraBars.PopupMenu();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
      this.SuspendLayout();
      // 
      // contextTabMenu
      //
      this.contextTabMenu.Manager = this.barManager;
      this.contextTabMenu.Name = "contextTabMenu";
      this.contextTabMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.contextTabMenu_Popup);
      // 
      // toolBar
      // 
      this.toolBar.OptionsBar.AllowQuickCustomization = false;
      this.toolBar.OptionsBar.DisableClose = true;
      this.toolBar.OptionsBar.DisableCustomization = true;
      this.toolBar.OptionsBar.DrawDragBorder = false;
      this.toolBar.OptionsBar.UseWholeRow = true;
      // 
      // btnClearAll
      // 
      this.btnClearAll.Caption = "Clear All";
      this.btnClearAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.clearAll_ItemClick);
      this.btnClearAll.Name = "btnClearAll";
      this.btnClearAll.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
      // 
      // OutputControl
      // 
      this.Name = "OutputControl";
      this.HandleCreated += new System.EventHandler(this.OutputControl_HandleCreated);
      this.Resize += new System.EventHandler(this.OutputControl_Resize);
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
