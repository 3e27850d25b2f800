/*
 * Hosts a source-code editor with an optional navigation bar made of two image combo boxes, one
 * for objects and one for their members, filled from an ICodeNavigationBarProvider resolved
 * through ServiceManager. The bar is built lazily when ShowNavigationBar is first set to true, and
 * the provider then exists only if an EditorSource is attached. Caret moves restart a 300 ms
 * timer, and when it fires the combo selections are resynchronised to the caret. Choosing an item
 * in a combo asks the provider to navigate, and the calcNavigationBar and navigate flags stop
 * these two paths from triggering each other. Text changes mark the EditorSource dirty and clear
 * the source's ForReparsing notify bit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Utils.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using Devart.Common;
using Devart.Shell.LanguageService;
using Devart.Shell.Resources;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax.CodeCompletion;

namespace Devart.Shell {
  internal sealed class CodeEditor : TextEditorBase, ICodeEditor {

    private const int WM_SETREDRAW = 0x000B;

    /// <summary>
    /// Contours are enabled on every view of the shared source, and the MoveToNavigationBar command
    /// is registered under the TextEditor group.
    /// </summary>
    public CodeEditor() {
      this.calcNavigationBar = true;
      this.navigate = true;
      this.syntaxEdit.Gutter.Visible = false;
      this.syntaxEdit.AllowBreakpoints = true;
      foreach (ISyntaxEdit edit in this.syntaxEdit.Source.Edits) {
        ((CustomSyntaxEdit)edit).IsContoursEnabled = true;
      }
      
      this.RegisterCommandHandlers("MoveToNavigationBar", "TextEditor", new CommandHandler(this.MoveToNavigationBar_OnExecute), new CommandHandler(this.MoveToNavigationBar_OnUpdate));
      this.SetProperty("AllowSplitHorz", true);
      this.SetProperty("AllowSplitVert", true);
    }

    /// <summary>
    /// The combos, timer and provider exist only after InitNavigationBar, so each is unhooked only
    /// when it is non-null. The objects combo is unhooked from the same shared handlers it was
    /// wired to.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (this.EditorSource != null) {
          ((IDisposable)this.EditorSource).Dispose();
        }
        if (this.svcTimer != null) {
          this.svcTimer.Tick -= new EventHandler(this.svcTimer_Tick);
          this.svcTimer.Dispose();
          this.svcTimer = null;
          if (this.navBarProvider != null) {
            this.navBarProvider.SynchRequired -= new EventHandler(this.navBarProvider_SynchRequired);
            ((IDisposable)this.navBarProvider).Dispose();
          }
        }
        if (this.cbMembers != null) {
          this.cbMembers.CloseUp -= new CloseUpEventHandler(this.cbMembers_CloseUp);
          this.cbMembers.KeyDown -= new KeyEventHandler(this.cbMembers_KeyDown);
        }
        if (this.cbObjects != null) {
          this.cbObjects.CloseUp -= new CloseUpEventHandler(this.cbMembers_CloseUp);
          this.cbObjects.KeyDown -= new KeyEventHandler(this.cbMembers_KeyDown);
        }
      }
      base.Dispose(disposing);
    }

    internal override bool ShowNavigationBar {
      set {
        base.ShowNavigationBar = value;
        // The bar is built once: later sets reuse the existing panel and only recompute its
        // visibility.
        if (value && this.AllowNavigationBar && this.panel == null) {
          this.InitNavigationBar();
          this.SetToolTips();
        }
        if (this.panel != null) {
          this.UpdateNavigationBarVisiblity();
        }
      }
    }

    internal override bool HideNavigationBarIfEmpty {
      set {
        base.HideNavigationBarIfEmpty = value;
        if (this.panel != null) {
          this.UpdateNavigationBarVisiblity();
        }
      }
    }

    private bool IsNavigationBarVisible {
      get {
        return this.panel != null && this.panel.Visible;
      }
    }

    /// <summary>
    /// The getter reads only this control's own syntaxEdit, while SetProperty writes the flag to
    /// every view of the source.
    /// </summary>
    public override object GetProperty(string propertyName) {
      if (propertyName == "DrawStatementContours") {
        return this.syntaxEdit.IsContoursEnabled;
      }
      return base.GetProperty(propertyName);
    }
    public ITextSourceEventsProvider CreateEventsProvider() {
      return ((CustomTextStrings)this.syntaxEdit.Source.Lines).Events;
    }

    /// <summary>
    /// Clears the ForReparsing bit before delegating and always returns true, whatever the base
    /// call does.
    /// </summary>
    public override bool ReplaceText(Point startPos, Point endPos, string text) {
      ((ITextNotify)this.syntaxEdit.Source).State &= ~NotifyState.ForReparsing;
      base.ReplaceText(startPos, endPos, text);
      if (this.EditorSource != null) {
        this.EditorSource.IsDirty = true;
      }
      return true;
    }
    public override void SetProperty(string propertyName, object value) {
      if (propertyName == "DrawStatementContours") {
        foreach (ISyntaxEdit edit in this.syntaxEdit.Source.Edits) {
          ((CustomSyntaxEdit)edit).IsContoursEnabled = (bool)value;
        }
      }
      else {
        base.SetProperty(propertyName, value);
      }
    }
    public Devart.Shell.LanguageService.IEditorSource EditorSource {
      get {
        return (this.syntaxEdit != null) ? this.syntaxEdit.EditorSource : null;
      }
      set {
        this.syntaxEdit.EditorSource = value;
      }
    }
    public Devart.Shell.LanguageService.IEditorSource Source { get { return EditorSource; } set { EditorSource = value; } }

    public void CommentCode() {
      this.ChangeBlockComment(true);
    }
    /// <summary>
    /// A null snippet calls CodeSnippets instead of inserting. Otherwise the snippet is inserted
    /// with the caret as both start and end, so no text is replaced; an object that is not an
    /// ICodeSnippet reaches the call as null.
    /// </summary>
    public void InsertCodeSnippet(object codeSnippet) {
      if (codeSnippet == null) {
        this.SyntaxEdit.CodeSnippets();
      }
      else {
        this.SyntaxEdit.InsertCodeSnippet(codeSnippet as ICodeSnippet, this.syntaxEdit.Position, this.syntaxEdit.Position, false);
      }
    }
    /// <summary>
    /// Runs over every view of the shared source, skipping views without outlining. With
    /// currentBlockOnly, the block at each view's own caret line flips between collapsed and
    /// expanded; otherwise that view's whole outlining is toggled.
    /// </summary>
    public void ToggleOutlining(bool currentBlockOnly) {
      foreach (ISyntaxEdit edit in this.syntaxEdit.Source.Edits) {
        if ((edit.Outlining != null) && edit.Outlining.AllowOutlining) {
          if (currentBlockOnly) {
            if (edit.Outlining.IsCollapsed(edit.Position.Y)) {
              edit.Outlining.Expand(edit.Position.Y);
            }
            else {
              edit.Outlining.Collapse(edit.Position.Y);
            }
          }
          else {
            edit.Outlining.ToggleOutlining();
          }
        }
      }
    }
    public void UncommentCode() {
      this.ChangeBlockComment(false);
    }

    /// <summary>
    /// Clears ForReparsing only when the source has been marked dirty, for example by ReplaceText
    /// or OnTextChanged during the action.
    /// </summary>
    public override void FinishCompoundAction() {
      if ((this.EditorSource != null) && this.EditorSource.IsDirty) {
        ((ITextNotify)this.syntaxEdit.Source).State &= ~NotifyState.ForReparsing;
      }
      base.FinishCompoundAction();
    }

    public override string CurrentWord {
      get {
        return EditorSource.GetWord(CaretPosition);
      }
    }

    protected override void OnCaretPositionChanged(bool textChanged) {
      // Stop followed by Start restarts the 300 ms countdown on each caret move, so the bar is
      // refreshed only after the caret rests. The navigate flag is false while ExecuteNavigation
      // moves the caret, so those moves do not schedule a refresh.
      if (this.ShowNavigationBar && this.navigate) {
        this.svcTimer.Stop();
        this.svcTimer.Start();
      }
      base.OnCaretPositionChanged(textChanged);
    }

    protected override void OnSizeChanged(EventArgs e) {
      base.OnSizeChanged(e);
      this.RefreshNavigationBarSize();
    }

    protected override void OnTextChanged(int startLine, int startIndex, int oldEndLine, int oldEndIndex,
            int newEndLine, int newEndIndex) {
      if (this.EditorSource != null) {
        this.EditorSource.IsDirty = true;
      }
      base.OnTextChanged(startLine, startIndex, oldEndLine, oldEndIndex, newEndLine, newEndIndex);
    }

    /// <summary>
    /// Splits the width into two equal combos with a 6 px gap. For a width of 904, each combo is
    /// 904 / 2 - 3 = 449 wide and cbMembers starts at 0 + 449 + 6 = 455, which ends at exactly 904.
    /// </summary>
    private void RefreshNavigationBarSize() {
      if (this.panel != null) {
        this.panel.SuspendLayout();
        int width = this.Width / 2 - 3;
        this.cbObjects.Width = width;
        this.cbMembers.Width = width;
        this.cbMembers.Left = this.cbObjects.Left + width + 6;
        this.panel.ResumeLayout();
      }
    }
    /// <summary>
    /// With HideNavigationBarIfEmpty set, an objects combo with no items hides the bar even when
    /// ShowNavigationBar is true. Any pending timer refresh is also cancelled here.
    /// </summary>
    private void UpdateNavigationBarVisiblity() {
      bool show = this.ShowNavigationBar;
      if (this.HideNavigationBarIfEmpty) {
        if (show && this.cbObjects.Properties.Items.Count < 1) {
          show = false;
        }
      }
      this.panel.Visible = show;
      this.svcTimer.Stop();
      this.RefreshNavigationBarSize();
    }

    /// <summary>
    /// The sizes and positions set here are overwritten by RefreshNavigationBarSize through the
    /// OnSizeChanged(null) call. The provider is created only after the controls exist, because its
    /// image list is assigned to both combos.
    /// </summary>
    private void InitNavigationBar() {
      this.panel = new Panel();
      this.cbMembers = new ImageComboBoxEdit();
      this.cbObjects = new ImageComboBoxEdit();
      this.svcTimer = new Timer();
      this.panel.SuspendLayout();
      this.cbMembers.Properties.BeginInit();
      this.cbObjects.Properties.BeginInit();
      this.SuspendLayout();
      this.panel.Controls.Add(this.cbMembers);
      this.panel.Controls.Add(this.cbObjects);
      this.panel.Dock = DockStyle.Top;
      this.panel.Location = new Point(0, 0);
      this.panel.Name = "pnlCombo";
      this.panel.Size = new Size(904, 26);
      this.panel.TabIndex = 3;

      this.cbMembers.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
      this.cbMembers.EditValue = "";
      this.cbMembers.Location = new Point(464, 2);
      this.cbMembers.Name = "cbMembers";
      this.cbMembers.ToolTip = "Subobjects";
      this.cbMembers.Properties.AutoComplete = true;
      this.cbMembers.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.cbMembers.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbMembers.Size = new Size(440, 22);
      this.cbMembers.TabIndex = 2;
      this.cbMembers.CloseUp += new CloseUpEventHandler(this.cbMembers_CloseUp);
      this.cbMembers.KeyDown += new KeyEventHandler(this.cbMembers_KeyDown);

      this.cbObjects.EditValue = "";
      this.cbObjects.Location = new Point(0, 2);
      this.cbObjects.Name = "cbObjects";
      this.cbObjects.ToolTip = "Objects";
      this.cbObjects.Properties.AutoComplete = true;
      this.cbObjects.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.cbObjects.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbObjects.Size = new Size(456, 22);
      this.cbObjects.TabIndex = 1;
      this.cbObjects.CloseUp += new CloseUpEventHandler(this.cbMembers_CloseUp);
      this.cbObjects.KeyDown += new KeyEventHandler(this.cbMembers_KeyDown);

      this.svcTimer.Interval = 300;
      this.svcTimer.Tick += new EventHandler(this.svcTimer_Tick);


      this.Controls.Add(this.panel);
      this.panel.ResumeLayout(false);
      this.cbMembers.Properties.EndInit();
      this.cbObjects.Properties.EndInit();
      this.ResumeLayout(false);
      this.CreateNavigatorProvider();
      if (this.navBarProvider != null) {
        this.navBarProvider.SynchRequired += new EventHandler(this.navBarProvider_SynchRequired);
        this.cbObjects.Properties.SmallImages = this.navBarProvider.ImageList.Images;
        this.cbMembers.Properties.SmallImages = this.navBarProvider.ImageList.Images;
      }
      this.OnSizeChanged(null);

      this.components.Add(this.cbMembers);
      this.components.Add(this.cbObjects);

      // The panel height follows the combo's actual height plus 4 px of padding.
      this.panel.Height = this.cbObjects.Height + 4;
      if (this.navBarProvider != null) {
        // Level 0 supplies the objects list; the members list is filled later from level 1.
        this.FillNavBarComboBox(this.cbObjects, this.navBarProvider.GetItems(0));
      }
    }

    /// <summary>
    /// Replaces the literal tooltips set in InitNavigationBar with resource strings.
    /// </summary>
    private void SetToolTips() {
      this.cbMembers.ToolTip = TextEditorRes.CodeEditor_cbMembers_ToolTip;
      this.cbObjects.ToolTip = TextEditorRes.CodeEditor_cbObjects_ToolTip;
    }

    /// <summary>
    /// Clears the combo and adds one entry per provider item, keeping the item itself as the
    /// entry's Value. Text is formatted at level 0 for cbObjects and level 1 otherwise. A null list
    /// leaves the combo empty, which can hide the bar through UpdateNavigationBarVisiblity.
    /// </summary>
    private void FillNavBarComboBox(ImageComboBoxEdit comboBox, IList<ICodeNavigationBarItem> items) {
      if (this.navBarProvider == null) {
        return;
      }
      ImageComboBoxItemCollection objFillItems = comboBox.Properties.Items;
      objFillItems.Clear();
      if (items != null) {
        foreach (ICodeNavigationBarItem barItem in items) {
          ImageComboBoxItem item = new ImageComboBoxItem(
              this.navBarProvider.FormatItemText((comboBox == this.cbObjects) ? 0 : 1, barItem), barItem.ImageIndex);
          item.Value = barItem;
          objFillItems.Add(item);
        }
      }
      this.UpdateNavigationBarVisiblity();
    }

    /// <summary>
    /// calcNavigationBar is false while selections are set from the caret, so ExecuteNavigation
    /// skips Navigate during this time. The provider is synchronised to the caret first, then the
    /// members list is rebuilt for the newly selected object.
    /// </summary>
    private void FillComboBoxItems() {
      if (this.navBarProvider == null) {
        return;
      }
      this.calcNavigationBar = false;
      this.navBarProvider.Synchronize(this.CaretPosition);
      this.cbObjects.SelectedIndex = this.navBarProvider.GetSelectedIndex(0);
      this.FillNavBarComboBox(this.cbMembers, this.navBarProvider.GetItems(1));
      this.cbMembers.SelectedIndex = this.navBarProvider.GetSelectedIndex(1);
      this.calcNavigationBar = true;
    }

    /// <summary>
    /// Only navigates when calcNavigationBar is true. navigate stays false around Navigate and
    /// Synchronize so the resulting caret move does not restart the timer. A null item skips
    /// navigation but can still return focus to the editor.
    /// </summary>
    private void ExecuteNavigation(ComboBoxEdit comboBox, ICodeNavigationBarItem item, bool shouldSetFocus) {
      if ((item != null) && (this.navBarProvider != null)) {
        if (this.calcNavigationBar) {
          this.navigate = false;
          this.navBarProvider.Navigate(item);
          this.navBarProvider.Synchronize(this.CaretPosition);
          this.navigate = true;
        }
        // Choosing a new object makes the old member list stale, so the list is rebuilt from level
        // 1.
        if (comboBox == this.cbObjects) {
          this.FillNavBarComboBox(this.cbMembers, this.navBarProvider.GetItems(1));
        }
      }
      if (shouldSetFocus) {
        this.SyntaxEdit.Select();
      }
    }

    /// <summary>
    /// Shared by both combos. Only a normal close that carries an ImageComboBoxItem navigates; a
    /// cancelled popup passes null and only refocuses the editor.
    /// </summary>
    private void cbMembers_CloseUp(object sender, CloseUpEventArgs e) {
      ICodeNavigationBarItem item = null;
      if ((e.CloseMode == PopupCloseMode.Normal) && (e.Value is ImageComboBoxItem)) {
        item = (ICodeNavigationBarItem)((ImageComboBoxItem)e.Value).Value;
      }
      this.ExecuteNavigation((ComboBoxEdit)sender, item, true);
    }
    /// <summary>
    /// Keys are ignored while the popup is open, leaving them to the popup. Down opens the list,
    /// and unmodified Enter or Tab navigates to the selected entry. Enter always returns focus to
    /// the editor, but Tab does so only from cbMembers.
    /// </summary>
    private void cbMembers_KeyDown(object sender, KeyEventArgs e) {
      ImageComboBoxEdit comboBox = (ImageComboBoxEdit)sender;
      if (comboBox.IsPopupOpen) {
        return;
      }
      if (e.KeyCode == Keys.Down) {
        comboBox.ShowPopup();
      }
      else if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Tab)) {
        if (e.Modifiers == Keys.None) {
          ICodeNavigationBarItem item = null;
          if (comboBox.SelectedIndex >= 0) {
            item = (ICodeNavigationBarItem)comboBox.Properties.Items[comboBox.SelectedIndex].Value;
          }
          this.ExecuteNavigation(comboBox, item, ((e.KeyCode == Keys.Enter) || (comboBox == this.cbMembers)));
        }
      }
    }

    private void svcTimer_Tick(object sender, EventArgs e) {
      this.FillComboBoxItems();
      this.svcTimer.Stop();
    }
    /// <summary>
    /// WM_SETREDRAW with 0 stops the editor and this control from painting while both combos are
    /// rebuilt. The finally block turns painting back on even if filling throws, and
    /// Invalidate(true) then repaints the children, since re-enabling redraw alone does not.
    /// </summary>
    private void navBarProvider_SynchRequired(object sender, EventArgs e) {
      IList<ICodeNavigationBarItem> items = this.navBarProvider.GetItems(0);
      UnsafeNativeMethods.SendMessage(this.syntaxEdit.Handle, WM_SETREDRAW, 0, 0);
      UnsafeNativeMethods.SendMessage(this.Handle, WM_SETREDRAW, 0, 0);
      try {
        this.FillNavBarComboBox(this.cbObjects, items);
        this.FillComboBoxItems();
      }
      finally {
        UnsafeNativeMethods.SendMessage(this.syntaxEdit.Handle, WM_SETREDRAW, 1, 0);
        UnsafeNativeMethods.SendMessage(this.Handle, WM_SETREDRAW, 1, 0);
        this.Invalidate(true);
      }
    }

    private void MoveToNavigationBar_OnExecute(ICommand command, ref CommandStatus stateInfo, object extraInformation) {
      this.cbObjects.Focus();
    }
    /// <summary>
    /// The command is enabled only while the panel exists and is visible.
    /// </summary>
    private void MoveToNavigationBar_OnUpdate(ICommand command, ref CommandStatus stateInfo, object extraInformation) {
      command.Enabled = this.IsNavigationBarVisible;
      stateInfo = CommandStatus.SupportedOrEnabled;
    }

    /// <summary>
    /// A provider is resolved only once, only when an EditorSource is attached and only when the
    /// service is registered; Initialize hands it this editor.
    /// </summary>
    private void CreateNavigatorProvider() {
      if ((this.EditorSource != null) && (this.navBarProvider == null) && ServiceManager.Container.IsRegistered<ICodeNavigationBarProvider>()) {
        this.navBarProvider = ServiceManager.Container.Resolve<ICodeNavigationBarProvider>();
        if (this.navBarProvider != null) {
          this.navBarProvider.Initialize(this);
        }
      }
    }

    event KeyEventHandler ITextEditor.KeyUp {
      add {
        base.KeyUp += value;
      }
      remove {
        base.KeyUp -= value;
      }
    }
    event KeyEventHandler ITextEditor.KeyDown {
      add {
        base.KeyDown += value;
      }
      remove {
        base.KeyDown -= value;
      }
    }

    /// <summary>
    /// Runs as one compound action named with the comment or uncomment action string. With no
    /// selection, the current line is selected first. The finally block ends the action even if
    /// commenting throws.
    /// </summary>
    private void ChangeBlockComment(bool isComment) {
      CustomSyntaxEdit edit = this.SyntaxEdit;
      string tmStr = isComment ? TextEditorSR.CommentBlockAction : TextEditorSR.UncommentBlockAction;
      this.StartCompoundAction(tmStr);
      try {
        if (edit.Selection.IsEmpty) {
          edit.SelectCurrentLine();
        }
        if (isComment) {
          edit.Selection.CommentSelection();
        }
        else {
          edit.Selection.UncommentSelection();
        }
        edit.AdjustSelection();
      }
      finally {
        this.FinishCompoundAction();
      }
    }

    private Panel panel;
    private ImageComboBoxEdit cbObjects;
    private ImageComboBoxEdit cbMembers;
    private ICodeNavigationBarProvider navBarProvider;
    /// <summary>
    /// False while FillComboBoxItems sets selections, which stops ExecuteNavigation from calling
    /// Navigate.
    /// </summary>
    private bool calcNavigationBar;
    /// <summary>
    /// False while ExecuteNavigation moves the caret, which stops OnCaretPositionChanged from
    /// restarting the timer.
    /// </summary>
    private bool navigate;
    /// <summary>
    /// Delays the bar refresh until 300 ms after the last caret move.
    /// </summary>
    private Timer svcTimer;

  }
}
