/*
 * Hosts a syntax-highlighting edit control and exposes it through the editor interfaces for text
 * access, caret and selection, clipboard, search, a string-keyed property bag, editor commands and
 * split views. The constructor creates the main edit, subscribes to its events and registers
 * command handlers, and each split edit added later receives the same subscriptions. When an
 * edit's native window is created, its window procedure is replaced so that mouse and focus
 * messages are first raised as MouseAction and Activated. The saved procedure is restored when
 * that window is destroyed or when this control is disposed. Text changes from the shared source
 * are held in a two-slot buffer and turned into TextChanged events with line and column ranges
 * once the source's update count returns to zero. UpdateScrollBarsAppearance uses native window
 * calls to move the vertical scroll bar and a corner panel whenever size, visibility, options or
 * window handles change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.LanguageService;
using VelneNo.Common;
using VelneNo.Controls;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;
using VelneNo.Syntax.Lexer;
using RichTextBoxScrollBars = System.Windows.Forms.RichTextBoxScrollBars;
using ScrollBars = Devart.Shell.Common.ScrollBars;

namespace Devart.Shell {
  internal partial class TextEditorBase : ToolWindowControl, ITextEditor, IHelpContextProvider, IStatusBarUser,
    ITextSearchProvider, IFilterCommands, ICustomizableTextEditor, IDocumentViewControl, IClipboardUser, ITextEditorEx,
    ISplittableEditor, ILineStylesProvider {
    /// <summary>
    /// Index passed to the SetWindowLong variants so that they replace the window procedure
    /// pointer; used by SetWndProc and ResetWndProc.
    /// </summary>
    private const int GWL_WNDPROC = -4;
    /// <summary>
    /// Messages intercepted by ProcessWndProc; any other message goes straight to the window's
    /// previous procedure.
    /// </summary>
    private const int WM_SETFOCUS = 0x0007;
    private const int WM_MOUSEMOVE = 0x0200;
    private const int WM_LBUTTONDOWN = 0x0201;
    private const int WM_LBUTTONUP = 0x0202;
    private const int WM_LBUTTONDBLCLK = 0x0203;
    private const int WM_RBUTTONDOWN = 0x0204;
    private const int WM_RBUTTONUP = 0x0205;

    /// <summary>
    /// Document behind this editor; Modified counts a new document that holds text as modified even
    /// when the edit's own flag is clear.
    /// </summary>
    private IDocument document;

    /// <summary>
    /// Panel that fills this control and holds the main edit; CreateSyntaxEdit creates it.
    /// </summary>
    private Panel editorContainer;

    /// <summary>
    /// Main edit, assigned by InitializeSyntaxEdit. Split edits share its Source, and the
    /// SyntaxEdit property returns whichever of them is active.
    /// </summary>
    protected CustomSyntaxEdit syntaxEdit;
    /// <summary>
    /// Markers bound to this editor; the Text setter removes all of them before it replaces the
    /// content.
    /// </summary>
    protected TextMarkerCollection textMarkers;
    protected System.ComponentModel.IContainer components;

    /// <summary>
    /// Names of properties that SetProperty set explicitly (Font, WordWrap, ShowLineNumbers,
    /// HighlightCurrentLine, ViewWhiteSpaces). A null value removes the name again, and
    /// IsPropertyCustomized reads this list.
    /// </summary>
    private List<string> modifiedProperties;

    /// <summary>
    /// Static constructor, so these editor-wide symbols are set once, before the first instance of
    /// this type is created.
    /// </summary>
    static TextEditorBase() {
      // mistical returning of default values which were changed
      EditConsts.EofSymbol = '▫';
      EditConsts.EolSymbol = '\0';
    }

    /// <summary>
    /// Created on first read of UndoManager over the main edit's source and reused afterwards.
    /// </summary>
    private TextUndoManager undoManager;

    /// <summary>
    /// Built lazily by HelpContext; OnSourceStateChanged marks its first sub-context dirty on every
    /// caret move.
    /// </summary>
    protected IHelpContext helpContext;

    public TextEditorBase() {
      // Sets docking and margin before any child control is added.
      InitializeComponent();
      // The navigation bar is disallowed by default, so ShowNavigationBar reads false until
      // SetProperty("AllowNavigationBar", true) is called.
      AllowNavigationBar = false;
      modifiedProperties = new List<string>();

      // Must run before the lines below, which subscribe to syntaxEdit and create the marker
      // collection over this control.
      CreateSyntaxEdit();
      textMarkers = new TextMarkerCollection(this);
      // Event routing
      syntaxEdit.TextChanged += OnTextChanged;
      syntaxEdit.SourceStateChanged += SyntaxEditSourceStateChanged;
      // RegisterEditor gives split edits the same subscriptions, so every handler wired there can
      // receive any of the edits as its sender.
      SubscribeEditorEvents(syntaxEdit);
      // Dispose removes this subscription through TryGetService; if the option service is
      // unavailable by then, the handler stays attached.
      ServiceManager.Options.OptionsChanged += OnTextEditorOptionsChanged;

      // Each command id is paired with an execute handler and a status handler; the three
      // font-size commands further down are registered with no status handler.
      RegisterCommandHandlers("Delete", "Standard", OnDelete, OnEditCommands);
      RegisterCommandHandlers("SelectAll", "Standard", OnSelectAll, OnEditCommands);
      RegisterCommandHandlers("Print", "Standard", OnPrintExecute, OnPrintStatus);
      RegisterCommandHandlers("PageSetup", "Standard", (ICommand c, ref CommandStatus s, object p) => syntaxEdit.Printing.ShowPageSetupDialog(), OnPrintStatus);
      RegisterCommandHandlers("PrintSetup", "Standard", (ICommand c, ref CommandStatus s, object p) => syntaxEdit.Printing.PrintDialog.ShowDialog(), OnPrintStatus);
      RegisterCommandHandlers("GotoLine", "TextEditor", OnGotoLineExecute, OnGotoLineStatus);
      RegisterCommandHandlers("LineCut", "TextEditor", OnLineCutExecute, OnLineCutStatus);
      RegisterCommandHandlers("MakeUpper", "TextEditor", OnMakeUpperExecute, OnNotReadOnlyStatus);
      RegisterCommandHandlers("MakeLower", "TextEditor", OnMakeLowerExecute, OnNotReadOnlyStatus);
      RegisterCommandHandlers("DecreaseIndent", "TextEditor", OnUnindentExecute, OnIndentStatus);
      RegisterCommandHandlers("IncreaseIndent", "TextEditor", OnIndentExecute, OnIndentStatus);
      RegisterCommandHandlers("ToggleBookmark", "TextEditor", OnToggleBookmarkExecute, OnToggleBookmarkStatus);
      RegisterCommandHandlers("PrevBookmark", "TextEditor", OnPrevBookmarkExecute, OnPreNextBookmarkStatus);
      RegisterCommandHandlers("NextBookmark", "TextEditor", OnNextBookmarkExecute, OnPreNextBookmarkStatus);
      RegisterCommandHandlers("ClearBookmarks", "TextEditor", OnClearBookmarksExecute, OnPreNextBookmarkStatus);
      RegisterCommandHandlers("ViewSpaces", "TextEditor", OnExecute_ViewWhitespace, OnStatus_ViewWhitespace);
      RegisterCommandHandlers("ShowLineNumbers", "TextEditor", OnExecute_LineNumbers, OnStatus_LineNumbers);
      RegisterCommandHandlers("WordWrap", "TextEditor", OnExecute_WordWrap, OnStatus_WordWrap);
      RegisterCommandHandlers("IncrementFontSize", "TextEditor", IncrementFontSizeHandler, null);
      RegisterCommandHandlers("DecrementFontSize", "TextEditor", DecrementFontSizeHandler, null);
      RegisterCommandHandlers("SetDefaultFontSize", "TextEditor", SetDefaultFontSizeHandler, null);

      // Splitting stays off until SetProperty is called with true; the equality check in
      // SetProperty leaves the split subscriptions alone when the same value is passed again.
      SetProperty("AllowSplitHorz", false);
      SetProperty("AllowSplitVert", false);
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        // TryGetService is used here so that disposal still completes when the option service
        // cannot be resolved.
        var opts = ServiceManager.TryGetService<IOptionService>();
        if (opts != null) 
          opts.OptionsChanged -= OnTextEditorOptionsChanged; 
        // Puts the saved window procedure back on every subclassed edit whose control is not yet
        // disposed, so that native window no longer calls the delegate owned by this instance.
        windowList.ForEach(window => { if (!window.Control.IsDisposed) ResetWndProc(window.Control.Handle, window.WndProcOldHandle); });
        // Markers are disposed before the edit they belong to.
        textMarkers.Dispose();
        if (syntaxEdit != null) {
          // syntaxEdit is set to null so that Focused, Font, Text and the length properties fall
          // back to base behaviour or empty results after disposal.
          syntaxEdit.Dispose();
          syntaxEdit = null;
        }
        if (components != null) {
          components.Dispose();
          components = null;
        }
      }
      base.Dispose(disposing);
    }

    public override string ShortcutContext => "TextEditor";

    /// <summary>
    /// Reports the focus of the main edit only, not of a split; base behaviour is used after
    /// disposal.
    /// </summary>
    public override bool Focused {
      get { return syntaxEdit != null ? syntaxEdit.Focused : base.Focused; }
    }

    /// <summary>
    /// The getter reads the main edit. The setter writes to every edit sharing the source so that
    /// splits keep the same font, and it uses the base font only when there is no edit.
    /// </summary>
    public override Font Font {
      get { return syntaxEdit != null ? syntaxEdit.Font : base.Font; }
      set {
        if (syntaxEdit != null)
          foreach (ISyntaxEdit editor in syntaxEdit.Source.Edits) // We need set splits' fonts too.
            ((Control) editor).Font = value;
        else
          base.Font = value;
      }
    }

    /// <summary>
    /// Bookmarks belong to the shared source, so every split sees and changes the same set.
    /// </summary>
    internal IBookMarks Bookmarks {
      get { return syntaxEdit.Source.BookMarks; }
    }

    /// <summary>
    /// Returns the source's active edit when there is one, otherwise the main edit, and null after
    /// disposal. An active edit that is not a CustomSyntaxEdit yields null through the as cast.
    /// </summary>
    internal CustomSyntaxEdit SyntaxEdit {
      get {
        return syntaxEdit == null || syntaxEdit.Source.ActiveEdit == null ?
          syntaxEdit : syntaxEdit.Source.ActiveEdit as CustomSyntaxEdit;
      }
    }

    internal virtual bool ShowNavigationBar {
      // True only when the bar is both allowed and requested; the setter stores the request
      // whatever AllowNavigationBar is.
      get { return AllowNavigationBar && showNavigationBar; }
      set { showNavigationBar = value; }
    }

    internal virtual bool HideNavigationBarIfEmpty {
      get { return hideNavigationBarIfEmpty; }
      set { hideNavigationBarIfEmpty = value; }
    }

    /// <summary>
    /// Written only through SetProperty("AllowNavigationBar").
    /// </summary>
    protected bool AllowNavigationBar { get; private set; }

    protected override bool CanProcessTab {
      get { return false; }
    }

    #region public methods
    /// <summary>
    /// Runs a batch of span replacements inside a single BeginUpdate/EndUpdate on the active edit.
    /// FindReplaceUtils reads text through GetSpanText and writes through ReplaceText, and it
    /// adjusts a local copy of the caret by ref. That copy is written back afterwards, so the caret
    /// follows the text that moved around it.
    /// </summary>
    public void MultiReplace(IEnumerable<KeyValuePair<TextSpan, string>> refactorItems) {
      SyntaxEdit.BeginUpdate();
      try {
        var position = CaretPosition;
        FindReplaceUtils.MultiReplace((start, end) => GetSpanText(new TextSpan(start, end)), ReplaceText, ref position, refactorItems);
        CaretPosition = position;
      }
      finally {
        SyntaxEdit.EndUpdate();
      }
    }

    internal bool IsPropertyCustomized(string property) {
      // Null or empty names return false without searching the list.
      return !string.IsNullOrEmpty(property) && modifiedProperties.Contains(property);
    }

    #endregion

    #region protected methods

    protected override void OnGotFocus(EventArgs e) {
      base.OnGotFocus(e);
      // Focus passes to the active edit, so the container itself does not keep keyboard focus.
      SyntaxEdit.Focus();
    }

    protected override void OnVisibleChanged(EventArgs e) {
      base.OnVisibleChanged(e);
      // The layout is recomputed only when the control becomes visible; hiding it leaves the
      // native positions as they were.
      if (Visible)
        UpdateScrollBarsAppearance();
    }

    protected override void Select(bool directed, bool forward) {
      // Keyboard selection is forwarded to the active edit whatever the direction arguments are.
      SyntaxEdit.Select();
    }

    protected override void OnHandleCreated(EventArgs e) {
      base.OnHandleCreated(e);
      // From this point the native handles that UpdateScrollBarsAppearance reads exist.
      UpdateScrollBarsAppearance();
    }

    protected override void OnSizeChanged(EventArgs e) {
      //PreventScrollBarErasing
      UnsafeNativeMethods.SendMessage(Handle, 0x000B, 0, 0);
      base.OnSizeChanged(e);

      // Skipped until the active edit has a handle, because UpdateScrollBarsAppearance reads the
      // edit and scroll bar handles.
      if (SyntaxEdit != null && SyntaxEdit.IsHandleCreated)
        UpdateScrollBarsAppearance();

      //RedrawingOfNotErasedScrollBars
      UnsafeNativeMethods.SendMessage(Handle, 0x000B, 1, 0);
      Invalidate(true);
    }

    protected override void OnParentChanged(EventArgs e) {
      base.OnParentChanged(e);
      // Setting ForeColor explicitly on each reparenting keeps this control on the default colour
      // instead of taking on the new parent's ForeColor.
      ForeColor = DefaultForeColor;
    }

    /// <summary>
    /// Returns null when no help service is registered; HelpContext stores only a non-null result,
    /// so it calls this method again on the next read.
    /// </summary>
    protected virtual IHelpContext CreateHelpContext() {
      IHelpService svc = ServiceManager.Help;
      // The editor's own keyword stands first; an owner (the output window, an object's code editor) replaces it.
      IHelpContext context = svc != null ? svc.CreateEmptyHelpContext() : null;
      if (context != null)
        context.Keywords.Add(new HelpKeyword(Common.CommonHelpKeywords.CodeEditor, HelpKeywordUsage.F1Keyword));
      return context;
    }

    /// <summary>
    /// Order matters: the container is created and docked, the overridable InitializeSyntaxEdit
    /// creates the edit, and both are added under a suspended layout. An override of
    /// InitializeSyntaxEdit must assign syntaxEdit, because the lines after it use the field
    /// directly.
    /// </summary>
    protected virtual void CreateSyntaxEdit() {
      editorContainer = new Panel();
      editorContainer.Dock = DockStyle.Fill;

      InitializeSyntaxEdit();

      SuspendLayout();
      syntaxEdit.Name = "mainSyntaxEdit";
      syntaxEdit.Dock = DockStyle.Fill;
      Controls.Add(editorContainer);

      editorContainer.Controls.Add(syntaxEdit);
      ResumeLayout(false);
    }

    /// <summary>
    /// Overridable factory for the main edit; it must leave syntaxEdit non-null.
    /// </summary>
    protected virtual void InitializeSyntaxEdit() {
      syntaxEdit = new CustomSyntaxEdit(this);
    }

    /// <summary>
    /// Called once for the main edit from the constructor and once for each split through
    /// RegisterEditor. Horizontal scrolling later raises ScrollChanged with false and vertical
    /// scrolling raises it with true.
    /// </summary>
    protected virtual void SubscribeEditorEvents(CustomSyntaxEdit editor) {
      editor.Scrolling.HorizontalScroll += OnSyntaxEditScroll;
      editor.Scrolling.VerticalScroll += OnSyntaxEditScrolling;
      editor.Selection.SelectionChanged += OnSyntaxEditSelectionChanged;
      editor.Paint += SyntaxEditPaint;

      editor.HandleCreated += OnSyntaxEditHandleCreated;
      editor.HandleDestroyed += OnSyntaxEditHandleDestroyed;
      // HandleCreated does not fire again for a window that already exists, so the window
      // procedure is replaced right away in that case.
      if (editor.IsHandleCreated)
        OnSyntaxEditHandleCreated(editor, EventArgs.Empty);

      editor.KeyDown += SyntaxEditKeyDown;
      editor.KeyUp += SyntaxEditKeyUp;
      editor.KeyboardInputChanged += SyntaxEditKeyboardInputChanged;
      editor.KeyPressing += SyntaxEditKeyPressing;
      editor.DragDrop += SyntaxEditDragDrop;
      editor.DragOver += SyntaxEditDragOver;
    }

    /// <summary>
    /// Reacts only to caret moves: it updates the status bar, marks the first help sub-context
    /// dirty, and raises CaretPositionChanged with textChanged true when the same notification also
    /// carries the Edit flag.
    /// </summary>
    protected virtual void OnSourceStateChanged(NotifyEventArgs e) {
      if ((e.State & NotifyState.PositionChanged) == NotifyState.PositionChanged) {
        SetInfo();
        if (helpContext != null && helpContext.SubContexts.Count > 0)
          helpContext.SubContexts[0].IsDirty = true;
        OnCaretPositionChanged((e.State &
               NotifyState.Edit) != 0);
      }
    }

    #endregion // protected methods

    #region fields

    /// <summary>
    /// Recomputed by UpdateScrollBarsAppearance from the handles and visibility of the active
    /// edit's scroll bars, and returned by GetProperty("VisibleScrollBars").
    /// </summary>
    private System.Windows.Forms.ScrollBars visibleScrollBars = System.Windows.Forms.ScrollBars.None;

    private System.Windows.Forms.ScrollBars VisibleScrollBars {
      get { return visibleScrollBars; }
    }

    /// <summary>
    /// Flags set through SetProperty("ScrollBars"); EnsureScrollModeObsolete turns them into the
    /// edit's own scroll bar settings.
    /// </summary>
    private Devart.Shell.Common.ScrollBars scrollBarsMode = ScrollBars.ForceHorz | ScrollBars.ForceVert;
    /// <summary>
    /// Backs the "Inplaced" property; while it is true the status bar is not used.
    /// </summary>
    private bool sbOffline = true;
    private bool showNavigationBar;
    private bool hideNavigationBarIfEmpty;
    private bool allowSplitHorizontal;
    private bool allowSplitVertical;
    /// <summary>
    /// One entry per edit window whose procedure has been replaced. Each entry also keeps the
    /// managed delegate referenced for as long as the native window can call it.
    /// </summary>
    private List<WndProcData> windowList = new List<WndProcData>();
    /// <summary>
    /// True until the first horizontal split event; later split events skip RegisterEditor, so the
    /// split edit is subscribed only once.
    /// </summary>
    private bool fCustomHorzSplit = true;
    private bool fCustomVertSplit = true;
    private bool showErrorHints = true;
    /// <summary>
    /// Drives the visibility and enabled state of the ToggleBookmark command.
    /// </summary>
    private bool allowBookmarks = true;
    /// <summary>
    /// Two-slot buffer of pending text changes that OnTextChanged(object, EventArgs) fills and
    /// flushes.
    /// </summary>
    private SheduledTextInfoManager sheduledTextInfo = new SheduledTextInfoManager();
    private PanelControl windowScrollPanel;

    /// <summary>
    /// True when MakeLeft is set; UpdateScrollBarsAppearance then moves the vertical bar to the
    /// left side and shifts the edit right.
    /// </summary>
    private bool VerticalScrollScrollBars {
      get {
        return (scrollBarsMode & Devart.Shell.Common.ScrollBars.MakeLeft) == Devart.Shell.Common.ScrollBars.MakeLeft;
      }
    }

    /// <summary>
    /// Never returns null: the panel is created on first read, with handlers so that adding or
    /// removing a child control re-runs the scroll layout.
    /// </summary>
    private Control CornerPanel {
      get {
        if (windowScrollPanel == null) {
          windowScrollPanel = new PanelControl();
          windowScrollPanel.BorderStyle = BorderStyles.NoBorder;
          windowScrollPanel.Margin = new Padding(0);
          windowScrollPanel.ControlAdded += WindowScrollPanelControlAddedRemoved;
          windowScrollPanel.ControlRemoved += WindowScrollPanelControlAddedRemoved;
        }
        return windowScrollPanel;
      }
    }
    #endregion

    #region internal methods
    /// <summary>
    /// Positions the active edit's vertical scroll bar and the corner panel with native calls. It
    /// returns early when the corner panel has no content and the bar stays on the right, and it
    /// hides the panel and returns when the vertical bar is not visible.
    /// </summary>
    protected void UpdateScrollBarsAppearance() {
      // Total height of the corner panel's children; for example, two 16-pixel controls give 32.
      int cornerPanelHeight = 0;
      if (CornerPanel != null)
        foreach (Control c in windowScrollPanel.Controls)
          cornerPanelHeight += c.Height;
      // With no corner content and the bar on the right, the edit's own layout is left untouched.
      if (cornerPanelHeight == 0 && !VerticalScrollScrollBars)
        return;
      CustomSyntaxEdit edit = SyntaxEdit;
      IntPtr editHwnd = edit.Handle;
      IntPtr parent = UnsafeNativeMethods.GetParent(editHwnd);
      // Bounds are captured before anything moves, so every calculation below uses the sizes from
      // before the move.
      Dictionary<IntPtr, Rectangle> bounds = new Dictionary<IntPtr, Rectangle>();

      IntPtr wndVsb = edit.Scrolling.VScrollBar.Handle;
      IntPtr wndHsb = edit.Scrolling.HScrollBar.Handle;
      bounds.Add(wndVsb, edit.Scrolling.VScrollBar.Bounds);
      bounds.Add(wndHsb, edit.Scrolling.HScrollBar.Bounds);
      bounds.Add(editHwnd, edit.Bounds);
      // Horizontal is recorded only when its handle exists and the bar is visible; vertical is
      // added under the same test on the next line.
      visibleScrollBars = (wndHsb == IntPtr.Zero || !edit.Scrolling.HScrollBar.Visible) ? System.Windows.Forms.ScrollBars.None : System.Windows.Forms.ScrollBars.Horizontal;
      if (wndVsb != IntPtr.Zero && edit.Scrolling.VScrollBar.Visible)
        visibleScrollBars |= System.Windows.Forms.ScrollBars.Vertical;

      if ((visibleScrollBars & System.Windows.Forms.ScrollBars.Vertical) == 0) {
        if (windowScrollPanel != null)
          windowScrollPanel.Visible = false;
        return;
      }

      // Left mode shifts the edit right by the bar's width and keeps the edit's size.
      if (VerticalScrollScrollBars)
        UnsafeNativeMethods.SetWindowPos(editHwnd, IntPtr.Zero,
          bounds[wndVsb].Right - bounds[wndVsb].Left,
          0,
          bounds[editHwnd].Right - bounds[editHwnd].Left,
          bounds[editHwnd].Bottom - bounds[editHwnd].Top,
          0x0004);
      else {
        UnsafeNativeMethods.GetParent(editHwnd);
        Point tmp = new Point(bounds[editHwnd].Left, bounds[editHwnd].Top);
        // Right mode moves the edit back to the origin only when an earlier left-mode pass left it
        // shifted, that is when its left edge is above 0.
        if (tmp.X>0) UnsafeNativeMethods.SetWindowPos(editHwnd, IntPtr.Zero, 0, 0,
          bounds[editHwnd].Right - bounds[editHwnd].Left,
          bounds[editHwnd].Bottom - bounds[editHwnd].Top,
          0x0004);
      }
      NativeMethods.RECT vsbRect = new NativeMethods.RECT();
      UnsafeNativeMethods.GetWindowRect(wndVsb, ref vsbRect);
      // The bar's x is 0 in left mode, otherwise the edit's width minus the bar's width; for
      // example, an edit 500 wide and a bar 17 wide give 483.
      int xPos = VerticalScrollScrollBars ? 0 : bounds[editHwnd].Right - bounds[editHwnd].Left - (bounds[wndVsb].Right - bounds[wndVsb].Left);
      // The bar's height is the edit's height minus the corner content and, when visible, the
      // horizontal bar; for example, 300 - 32 - 17 = 251. The corner panel starts at that same y.
      int yPos = bounds[editHwnd].Bottom - bounds[editHwnd].Top - cornerPanelHeight - ((visibleScrollBars & System.Windows.Forms.ScrollBars.Horizontal) != 0 ? bounds[wndHsb].Bottom - bounds[wndHsb].Top : 0);
      if (VerticalScrollScrollBars)
        UnsafeNativeMethods.SetParent(wndVsb, parent);

      UnsafeNativeMethods.SetWindowPos(wndVsb, IntPtr.Zero,
        xPos,
        0,
        bounds[wndVsb].Right - bounds[wndVsb].Left,
        yPos,
        0x0004);

      // In left mode with an existing horizontal bar, that bar is placed along the bottom at x 0,
      // and the corner panel is shown even when it has no children.
      bool hsvScrollBarNotListed = VerticalScrollScrollBars && wndHsb != IntPtr.Zero;
      if (hsvScrollBarNotListed && (visibleScrollBars & System.Windows.Forms.ScrollBars.Horizontal) != 0)
        UnsafeNativeMethods.SetWindowPos(wndHsb, IntPtr.Zero,
            0,
            bounds[editHwnd].Bottom - (bounds[wndHsb].Bottom - bounds[wndHsb].Top),
            bounds[wndHsb].Right - bounds[wndHsb].Left,
            bounds[wndHsb].Bottom - bounds[wndHsb].Top,
            0x0004);

      if (hsvScrollBarNotListed || cornerPanelHeight > 0) {
        // The panel sits directly below the vertical bar and has its width; its height is the
        // horizontal bar's height when that bar is visible, plus the corner content.
        windowScrollPanel.Location = new Point(xPos, yPos);
        windowScrollPanel.Size = new Size(bounds[wndVsb].Right - bounds[wndVsb].Left,
          ((visibleScrollBars & System.Windows.Forms.ScrollBars.Horizontal) != 0
            ? bounds[wndHsb].Bottom - bounds[wndHsb].Top : 0) + cornerPanelHeight);
        if (parent != IntPtr.Zero)
          UnsafeNativeMethods.SetParent(windowScrollPanel.Handle, VerticalScrollScrollBars ? parent : editHwnd);
        windowScrollPanel.Visible = true;
      }
      else {
        if (windowScrollPanel != null)
          windowScrollPanel.Visible = false;
      }
    }

    #endregion


    /// <summary>
    /// Adding or removing a corner control changes cornerPanelHeight, so the layout is recomputed.
    /// </summary>
    private void WindowScrollPanelControlAddedRemoved(object sender, ControlEventArgs e) {
      UpdateScrollBarsAppearance();
    }

    #region Processing wndProc methods

    /// <summary>
    /// Replacement window procedure for every subscribed edit. Mouse messages become
    /// TextMouseEventArgs at the current screen cursor position, and when a MouseAction handler
    /// sets Handled the method returns 0, so the edit never sees the message. Any exception goes to
    /// HandleException and the message is consumed with 0.
    /// </summary>
    private int ProcessWndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam) {
      try {
        switch (msg) {
          case WM_MOUSEMOVE: {
            // Mouse moves are always reported with the Left button, whatever buttons are actually
            // pressed.
            if (OnWindowsMouseEvent(new TextMouseEventArgs(TextMouseAction.MouseMove, MouseButtons.Left,
              false, Control.MousePosition.X, Control.MousePosition.Y))) return 0;
            break;
          }
          case WM_LBUTTONDOWN:
          case WM_LBUTTONUP: {
            TextMouseAction action = msg == WM_LBUTTONDOWN
              ? TextMouseAction.MouseDown
              : TextMouseAction.MouseUp;
            if (OnWindowsMouseEvent(new TextMouseEventArgs(action, MouseButtons.Left,
              false, Control.MousePosition.X, Control.MousePosition.Y))) return 0;
            break;
          }
          case WM_RBUTTONDOWN:
          case WM_RBUTTONUP: {
            TextMouseAction action = msg == WM_RBUTTONDOWN
              ? TextMouseAction.MouseDown
              : TextMouseAction.MouseUp;
            if (OnWindowsMouseEvent(new TextMouseEventArgs(action, MouseButtons.Right,
              false, Control.MousePosition.X, Control.MousePosition.Y))) return 0;
            break;
          }
          case WM_LBUTTONDBLCLK: {
            if (OnWindowsMouseEvent(new TextMouseEventArgs(TextMouseAction.DoubleClick,
              MouseButtons.Left, false, Control.MousePosition.X, Control.MousePosition.Y))) return 0;
            break;
          }
          case WM_SETFOCUS:
            // The old procedure runs first so the edit already has focus when Activated handlers
            // run; its result is returned unchanged.
            int result = UnsafeNativeMethods.CallWindowProc(GetHoolData(hwnd).WndProcOldHandle,
              hwnd, msg, wParam, lParam);
            OnWindowsActivated();
            return result;
        }
      }
      catch (Exception e) {
        ServiceManager.HandleException(this, e);
        return 0;
      }
      // Messages that were not intercepted or not handled are forwarded to the procedure saved for
      // this window.
      return UnsafeNativeMethods.CallWindowProc(GetHoolData(hwnd).WndProcOldHandle,
        hwnd, msg, wParam, lParam);
    }

    /// <summary>
    /// Linear search by the current handle; returns null when the window is not in windowList.
    /// </summary>
    private WndProcData GetHoolData(IntPtr hwndNew) {
      foreach (WndProcData wndProcData in windowList) {
        if (wndProcData.Control.Handle == hwndNew)
          return wndProcData;
      }
      return null;
    }

    private void OnWindowsActivated() {
      if (Activated != null) Activated(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns true only when a handler exists and marks the event handled, which makes
    /// ProcessWndProc swallow the message.
    /// </summary>
    private bool OnWindowsMouseEvent(TextMouseEventArgs e) {
      if (MouseAction != null) {
        MouseAction(this, e);
        return e.Handled;
      }
      return false;
    }

    protected virtual void OnSelectionChanged() {
      // The end point is built from the bottom-right corner of the selection rectangle, and its
      // top-left corner is the start point.
      if (SelectionChanged != null)
        SelectionChanged(this, new TextSelectionChangedEventArgs(Selection.Location,
          new Point(Selection.Right, Selection.Bottom)));
    }

    protected virtual void OnCaretPositionChanged(bool textChanged) {
      if (CaretPositionChanged != null)
        CaretPositionChanged(this, new CaretPositionChangedEventArgs(CaretPosition, textChanged));
    }

    /// <summary>
    /// Raises TextChanged with the range and the edit's TextChangedReason, then resets that reason
    /// to Unknown so it applies to this one event, then raises ModifiedChanged and the base
    /// TextChanged. Everything is skipped while InitializeText runs, and the scheduler passes -1
    /// for all six values when it has no range.
    /// </summary>
    protected virtual void OnTextChanged(Int32 startLine, Int32 startIndex,
      Int32 oldEndLine, Int32 oldEndIndex,
      Int32 newEndLine, Int32 newEndIndex) {
      if (initializingText)
        return;
      if (TextChanged != null)
        TextChanged(this,
          new TextChangedEventArgs(startLine, startIndex, oldEndLine, oldEndIndex,
            newEndLine, newEndIndex, SyntaxEdit.TextChangedReason));
      SyntaxEdit.TextChangedReason = TextChangedReason.Unknown;
      OnModifiedChanged();
      OnTextChanged(EventArgs.Empty);
    }

    private void OnTextEditorOptionsChanged(object sender, OptionsChangedEventArgs e) {
      // Only the "Text" option group matters; the navigation bar flags are refreshed and the
      // scroll layout is redone.
      if (e.OptionGroupId == "Text") {
        ShowNavigationBar = e.OptionGroup.GetValue<bool>("ShowNavigationBar");
        HideNavigationBarIfEmpty = e.OptionGroup.GetValue<bool>("HideNavigationBarIfEmpty");
        UpdateScrollBarsAppearance();
      }
    }

    /// <summary>
    /// Installs proc with the Unicode or ANSI variant that matches the window, and with the
    /// pointer-sized variant in a 64-bit process. It returns the previous procedure, which
    /// ResetWndProc later restores.
    /// </summary>
    private IntPtr SetWndProc(IntPtr hWnd, UnsafeNativeMethods.WndProc proc) {
      if (UnsafeNativeMethods.IsWindowUnicode(hWnd))
        return IntPtr.Size == 8 ?
          UnsafeNativeMethods.SetWindowLongPtrW(hWnd, GWL_WNDPROC, proc) :
          UnsafeNativeMethods.SetWindowLongW(hWnd, GWL_WNDPROC, proc);
      return IntPtr.Size == 8 ?
        UnsafeNativeMethods.SetWindowLongPtrA(hWnd, GWL_WNDPROC, proc) :
        UnsafeNativeMethods.SetWindowLongA(hWnd, GWL_WNDPROC, proc);
    }

    /// <summary>
    /// Same variant choice as SetWndProc; in a 32-bit process the saved pointer is narrowed with
    /// ToInt32 for the 32-bit call.
    /// </summary>
    private void ResetWndProc(IntPtr hWnd, IntPtr proc) {
      if (UnsafeNativeMethods.IsWindowUnicode(hWnd)) {
        if (IntPtr.Size == 8)
          UnsafeNativeMethods.SetWindowLongPtrW(hWnd, GWL_WNDPROC, proc);
        else
          UnsafeNativeMethods.SetWindowLongW(hWnd, GWL_WNDPROC, proc.ToInt32());
      }
      else {
        if (IntPtr.Size == 8)
          UnsafeNativeMethods.SetWindowLongPtrA(hWnd, GWL_WNDPROC, proc);
        else
          UnsafeNativeMethods.SetWindowLongA(hWnd, GWL_WNDPROC, proc.ToInt32());
      }
    }

    #endregion

    #region ITextEditor Members

    /// <summary>
    /// Gets or sets a value indicating the current caret position.
    /// </summary>
    /// <value>A <see cref="System.Drawing.Point"></see> that represents the new caret position.</value>
    public Point CaretPosition {
      get { return SyntaxEdit.Position; }
      set {
        // Scrolls the target into view before moving the caret there.
        SyntaxEdit.MakeVisible(value, true);
        SyntaxEdit.Position = value;
      }
    }

    public virtual string CurrentWord {
      get { return SyntaxEdit.GetTextAtCursor(); }
    }

    public virtual IDocument Document {
      get { return document; }
      set { document = value; }
    }

    /// <summary>
    /// Handle of the main edit, not of the active split.
    /// </summary>
    public IntPtr TextWindowHandle {
      get { return syntaxEdit.Handle; }
    }


    public bool Modified {
      get {
        // A read-only editor is never modified. Otherwise the result is the edit's flag, or true
        // for a new document that is not empty; the setter writes only the edit's flag, so such a
        // document still reads as modified after Modified = false.
        return ReadOnly ? false : syntaxEdit.Modified || (document != null && document.IsNew && !IsEmpty);
      }
      set { syntaxEdit.Modified = value; }
    }

    public virtual bool ReadOnly {
      get { return syntaxEdit.ReadOnly; }
      set { syntaxEdit.ReadOnly = value; }
    }

    public int LinesCount {
      // Never below 1, even with no source, no lines or an empty list, so LinesCount - 1 is always
      // a usable last index for InitializeText and EnsureValidSpanText.
      get { return syntaxEdit?.Source?.Lines?.Count > 0 ? syntaxEdit.Source.Lines.Count : 1; }
    }

    public override string Text {
      get {
        if (syntaxEdit == null)
          return String.Empty;
        return syntaxEdit.Text;
      }
      set {
        var len = string.IsNullOrEmpty(value) ? 0 : value.Length;
        // The length is compared first as a cheap test before the full string comparison; null and
        // empty text both count as length 0.
        if (TextLength != len || Text != value) {
          // Scroll updates are held and the origin is saved, so replacing the whole text does not
          // move the visible region.
          SyntaxEdit.Scrolling.DisableUpdate();
          int originX = SyntaxEdit.Scrolling.WindowOriginX;
          int originY = SyntaxEdit.Scrolling.WindowOriginY;
          try {
            // Markers are removed because their positions refer to the old text.
            textMarkers.RemoveAll();

            Point position = CaretPosition;
            syntaxEdit.Text = value;
            // The old caret is clamped to the new text: first its line to the last line, then its
            // column to that line's length. For example, caret (X 40, Y 12) over 10 new lines
            // whose last line has 5 characters becomes (5, 9).
            if (position.Y >= syntaxEdit.Lines.Count)
              position.Y = syntaxEdit.Lines.Count - 1;
            int line_len = GetLine(position.Y).Length;
            if (position.X > line_len)
              position.X = line_len;
            CaretPosition = position;
          }
          finally {
            // Runs even if assigning the text throws: the origin is restored, updates are
            // re-enabled, and the scroll bars and caret are refreshed.
            SyntaxEdit.Scrolling.WindowOriginX = originX;
            SyntaxEdit.Scrolling.WindowOriginY = originY;
            SyntaxEdit.Scrolling.EnableUpdate();
            SyntaxEdit.Scrolling.UpdateScroll();
            SyntaxEdit.UpdateCaret();
          }
        }
      }
    }

    public int TextLength {
      get {
        // 0 when there is no source or its lines do not implement IStringListEx.
        var result = this.syntaxEdit != null && this.syntaxEdit.Source != null ? this.syntaxEdit.Source.Lines as IStringListEx : null;

        return result != null ? result.TextLength : 0;
      }
    }

    public virtual bool IsEmpty {
      get {
        // True when there is no source or its lines do not implement IStringListEx.
        var result = this.syntaxEdit != null && this.syntaxEdit.Source != null ? this.syntaxEdit.Source.Lines as IStringListEx : null;

        return result == null ? true : result.IsEmpty;
      }
    }

    public virtual string SelectedText {
      get { return SyntaxEdit.Selection.SelectedText; }
    }

    public Rectangle Selection {
      get {
        return SyntaxEdit.Selection.SelectionRect;
      }
      set {
        // An empty rectangle clears the selection without scrolling; the selection set here is
        // always of stream type.
        if (value != Rectangle.Empty)
          SyntaxEdit.MakeVisible(value.Location, true);
        SyntaxEdit.Selection.SetSelection(SelectionType.Stream, value);
      }
    }

    public bool IsBlockSelection {
      get { return SyntaxEdit.Selection.SelectionType == SelectionType.Block; }
    }

    public virtual ITextMarkerCollection Markers {
      get { return textMarkers; }
    }

    #endregion

    #region IHelpContextProvider Members
    public override IHelpContext HelpContext {
      get {
        // The result is cached only when it is not null.
        if (helpContext == null)
          helpContext = CreateHelpContext();
        return helpContext;
      }
    }
    #endregion  

    #region IUndoProvider Members

    public object UndoManager {
      get {
        // Null while no edit exists; once created it is reused for the editor's lifetime.
        if ((undoManager == null) && (syntaxEdit != null))
          undoManager = new TextUndoManager(syntaxEdit.Source);
        return undoManager;
      }
    }
    #endregion // IUndoProvider Members

    #region ISearchProvider Members

    public int GetLineLength(int lineIndex) {
      // Out-of-range indexes give 0 instead of throwing.
      if (lineIndex < 0 || lineIndex >= syntaxEdit.Lines.Count)
        return 0;
      return syntaxEdit.Lines[lineIndex].Length;
    }

    public virtual string GetLine(int index) {
      int count = syntaxEdit.Lines.Count;
      // For an index out of range, the result is an empty string when there are no lines and null
      // otherwise.
      if (index < 0 || index >= count)
        return count == 0 ? String.Empty : null;
      return syntaxEdit.Lines[index];
    }

    /// <summary>
    /// Returns null for a span that EnsureValidSpanText rejects. A multi-line result takes the
    /// start line from Start.X, whole middle lines, and the end line up to End.X, joined with
    /// Environment.NewLine. For example, lines "abc" and "defg" with start (X 1, Y 0) and end (X 2,
    /// Y 1) give "bc", a line break, then "de".
    /// </summary>
    public string GetSpanText(TextSpan span) {
      if (!EnsureValidSpanText(span))
        return null;

      string result = String.Empty;
      if (span.Start.Y == span.End.Y) {
        string line = syntaxEdit.Lines[span.Start.Y];
        // The length is capped at the rest of the line; for example, line "hello" with Start.X 3
        // and End.X 10 gives min(7, 2) = 2, that is "lo".
        int spanLength = Math.Min(span.End.X - span.Start.X, line.Length - span.Start.X);
        result = line.Substring(span.Start.X, spanLength);
      }
      else {
        StringBuilder text = new StringBuilder();
        for (int i = span.Start.Y; i <= span.End.Y; i++) {
          string line = syntaxEdit.Lines[i];
          if (i == span.Start.Y)
            text.Append(line.Substring(Math.Min(span.Start.X, line.Length)));
          else {
            text.Append(Environment.NewLine);
            if (i == span.End.Y)
              text.Append(syntaxEdit.Lines[i].Substring(0, Math.Min(span.End.X, line.Length)));
            else
              text.Append(syntaxEdit.Lines[i]);
          }
        }
        result = text.ToString();
      }

      return result;
    }

    /// <summary>
    /// Rejects null spans, lines outside 0..LinesCount-1, and an end that comes before the start;
    /// columns are not checked against line lengths here.
    /// </summary>
    private bool EnsureValidSpanText(TextSpan span) {
      if (span == null)
        return false;
      int count = LinesCount;
      if (span.Start.Y < 0 || span.Start.Y >= count || span.End.Y < 0 || span.End.Y >= count)
        return false;
      if (span.End.Y < span.Start.Y)
        return false;
      if (span.End.Y == span.Start.Y && span.End.X < span.Start.X)
        return false;
      return true;
    }

    public virtual bool AppendText(string text) {
      syntaxEdit.AppendText(text);

      // Always reports success.
      return true;
    }

    /// <summary>
    /// True while InitializeText runs; OnTextChanged(int...) then raises nothing.
    /// </summary>
    private bool initializingText;

    public void InitializeText(string text) {
      // The previous value is restored instead of false, so nested calls keep the suppression
      // until the outermost call finishes.
      var initialize = initializingText;
      initializingText = true;
      try {
        // Replaces everything from (0, 0) to the end of the last line; LinesCount is at least 1,
        // so the end point is always a valid line.
        ReplaceText(new Point(0, 0), new Point(GetLineLength(LinesCount - 1), LinesCount - 1), text);
      }
      finally {
        initializingText = initialize;
      }
    }

    public virtual bool ReplaceText(Point startPos, Point endPos, string text) {
      // Always reports success; overrides may return false.
      SyntaxEdit.ReplaceText(startPos, endPos, text);
      return true;
    }

    public virtual bool ReloadText(Point startPos, Point endPos, string text) {
      // By default a reload is the same as a replacement.
      return ReplaceText(startPos, endPos, text);
    }

    /// <summary>
    /// Freezes the display lines and then starts either a named compound action on a
    /// CustomTextSource or a plain BeginUpdate. Exactly one FinishCompoundAction call must follow
    /// to undo both, and it does so in reverse order.
    /// </summary>
    public void StartCompoundAction(string name) {
      syntaxEdit.DisplayLines.BeginUpdate();
      if (syntaxEdit.Source is CustomTextSource customTextSource)
        customTextSource.StartCompoundAction(name);
      else 
        syntaxEdit.Source.BeginUpdate();
    }

    public virtual void FinishCompoundAction() {
      var isSelected = !syntaxEdit.Selection.IsEmpty;
      // When text is selected, the selection's BeginUpdate/EndUpdate bracket the source and
      // display-line updates below.
      if (isSelected) syntaxEdit.Selection.BeginUpdate();
      try {
        if (syntaxEdit.Source is CustomTextSource customTextSource)
          customTextSource.FinishCompoundAction();
        else syntaxEdit.Source.EndUpdate();
        syntaxEdit.DisplayLines.EndUpdate();
      }
      finally {
        if (isSelected) syntaxEdit.Selection.EndUpdate();
      }
    }

    public Point PosToClient(int line, int column) {
      // Note the swapped argument order: TextToScreen takes column first. The result is in the
      // edit's client coordinates.
      return SyntaxEdit.TextToScreen(column, line);
    }

    public Point ClientToPos(int x, int y) {
      return SyntaxEdit.ScreenToText(x, y);
    }

    public Point ScreenToText(int x, int y) {
      HitTestInfo hit = new HitTestInfo();
      this.SyntaxEdit.GetHitTest(x, y, hit);
      // Returns (-1, -1) unless the point is over text; otherwise X is the column and Y the line.
      if (hit.HitTest != HitTest.Text)
        return new Point(-1, -1);
      return new Point(hit.Pos, hit.Line);
    }

    public Point TextToScreen(int x, int y) {
      Point p = SyntaxEdit.TextToScreen(x, y);
      // The client point from the active edit is converted to screen coordinates through
      // ClientToScreen.
      return ClientToScreen(p);
    }

    public Point OffsetToLineColumn(int offset) {
      return SyntaxEdit.Source.AbsolutePositionToTextPoint(offset);
    }

    public int LineColumnToOffset(int line, int column) {
      // The Point is built as column in X and line in Y, the same layout OffsetToLineColumn
      // returns.
      return SyntaxEdit.Source.TextPointToAbsolutePosition(new Point(column, line));
    }

    public bool LoadFromFile(string fileName) {
      var lines = this.Lines as CustomTextStrings;
      // False when the lines are not CustomTextStrings; otherwise the load result is returned.
      if (lines == null)
        return false;
      return lines.LoadFile(fileName);
    }

    bool ITextEditor.LoadFromFile(string fileName, Encoding encoding) {
      var lines = this.Lines as CustomTextStrings;
      if (lines == null)
        return false;
      return lines.LoadFile(fileName, encoding);
    }

    public bool LoadFromStream(System.IO.Stream stream, Encoding encoding) {
      CustomTextStrings strs = Lines as CustomTextStrings;
      if (strs == null)
        return false;
      return strs.LoadStream(stream, encoding);
    }

    /// <summary>
    /// All four outputs stay 0 when the requested scroll bar is missing. Visible units are lines
    /// for the vertical bar and characters for the horizontal one.
    /// </summary>
    public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits) {
      minimum = 0;
      maximum = 0;
      position = 0;
      visibleUnits = 0;
      CustomSyntaxEdit edit = SyntaxEdit;
      if (vertical) {
        var a = edit.Scrolling.VScrollBar;
        if (a != null) {
          minimum = a.Minimum;
          maximum = a.Maximum;
          position = a.Value;
          visibleUnits = edit.LinesInHeight;
        }
      }
      else {
        var a = edit.Scrolling.HScrollBar;
        if (a != null) {
          minimum = a.Minimum;
          maximum = a.Maximum;
          position = a.Value;
          visibleUnits = edit.CharsInWidth;
        }
      }
    }

    public void SetScrollPosition(bool vertical, int position) {
      // Sets the window origin directly, so the value is in the edit's scrolling units.
      if (vertical)
        SyntaxEdit.Scrolling.WindowOriginY = position;
      else
        SyntaxEdit.Scrolling.WindowOriginX = position;
    }

    public DialogResult ShowWinFormsDialog(Form dialog) {
      // Centered over this control, which is also passed as the dialog's owner.
      dialog.StartPosition = FormStartPosition.CenterParent;
      return dialog.ShowDialog(this);
    }

    public bool IsValidText(Point position) {
      return syntaxEdit.IsValidText(position);
    }

    /// <summary>
    /// Returns the zero-based lexer style at the position, or -1. The stored data byte is one above
    /// the style index, so byte 3 gives style 2 if that many styles exist, and byte 0 gives -1.
    /// </summary>
    public int GetLexerStyle(Point position) {
      ILexStyles styles = syntaxEdit.Lexer.Scheme.Styles;
      IStringItem stringItem = syntaxEdit.Lines.GetItem(position.Y);
      if (stringItem != null) {
        // In editor.Lines.GetItem position point X can be near the end of line.
        // Here, we set a position one char back to exclude null result when calling GetTextDataItem()  
        if (position.X == stringItem.String.Length)
          position.X--;
        // X may be -1 after the step back on an empty line, which this range test rejects.
        if (position.X >= 0 && position.X < stringItem.GetLength()) {
          int arrayItem = (byte)stringItem.GetTextDataItem(position.X) - 1;
          if (arrayItem >= 0 && arrayItem < styles.Count)
            return arrayItem;
        }
      }
      return -1;
    }

    public event EventHandler<TextSelectionChangedEventArgs> SelectionChanged;
    public event EventHandler<TextChangedEventArgs> TextChanged;
    public event EventHandler<CaretPositionChangedEventArgs> CaretPositionChanged;
    public event EventHandler<TextMouseEventArgs> MouseAction;
    public event EventHandler<TextPaintEventArgs> TextPainted;
    public event EventHandler KeyPressed;
    public event KeyPressEventHandler KeyPressing;
    public event ScrollChangesEventHandler ScrollChanged;
    public event DragEventHandler DragOverEditor;
    public event DragEventHandler DragDropEditor;
    public event EventHandler<StringEventArgs> TextCopied;
    public event EventHandler<StringEventArgs> TextCut;
    public event EventHandler<PasteEventArgs> TextPasted;

    private SymbolColorizerDelegate symbolColorizer;

    public SymbolColorizerDelegate Colorizer {
      get { return symbolColorizer; }
      set {
        symbolColorizer = value;
        // The style modifier on the main edit is turned on only while a colorizer is set.
        syntaxEdit.SetStyleModifierEnabled(value != null);
      }
    }

    #endregion

    #region ITextEditorOptions Members

    /// <summary>
    /// Compares the name with the static string value of each public field of TextEditorProperty,
    /// using reflection on every call.
    /// </summary>
    public bool IsPropertySupported(string propertyName) {
      FieldInfo[] fields = typeof(TextEditorProperty).GetFields();
      for (int i = 0; i < fields.Length; i++)
        if ((string)fields[i].GetValue(null) == propertyName)
          return true;
      return false;
    }

    /// <summary>
    /// Unknown names throw ArgumentException. Some names that SetProperty accepts, such as
    /// AllowBookmarks and DrawLineModifiers, are not readable here and throw too.
    /// IsCaretChangedAfterModifications always reads false and HasRightBorderLine always reads
    /// true.
    /// </summary>
    public virtual object GetProperty(string propertyName) {
      switch (propertyName) {
        case "AllowOutlining": return syntaxEdit.Outlining.AllowOutlining;
        case "AcceptTabs": return syntaxEdit.AcceptTabs;
        case "AllowUndo": return (syntaxEdit.Source.UndoOptions & UndoOptions.EnableUndo) != UndoOptions.None;
        case "BorderVisible": return syntaxEdit.BorderStyle != EditBorderStyle.NoBorder;
        case "Font": return Font;
        case "GutterVisible": return syntaxEdit.Gutter.Visible;
        case "GutterWidth": return syntaxEdit.Gutter.DisplayWidth;
        case "HoldCaret": return (syntaxEdit.NavigateOptions & NavigateOptions.KeepCaret) != 0;
        case "NavigateBeyondEol": return (syntaxEdit.NavigateOptions & NavigateOptions.BeyondEol) != 0;
        case "SelectWordEnabled": return (syntaxEdit.Selection.Options & SelectionOptions.DeselectOnDblClick) == 0;
        case "WordWrap": return syntaxEdit.WordWrap;
        case "BackColor": return syntaxEdit.BackColor;
        case "ForeColor": return syntaxEdit.ForeColor;
        case "ScrollBars": return scrollBarsMode;
        case "ShowNavigationBar": return ShowNavigationBar;
        case "HideNavigationBarIfEmpty": return HideNavigationBarIfEmpty;
        case "AllowNavigationBar": return AllowNavigationBar;
        case "PopupMenuId": return syntaxEdit.PopupMenuId;
        case "AllowSplitHorz": return allowSplitHorizontal;
        case "AllowSplitVert": return allowSplitVertical;
        case "Inplaced": return sbOffline;
        case "ShowErrorHints": return showErrorHints;
        case "ShowLineNumbers": return syntaxEdit.ShowLineNumbers;
        case "LineHeight": return syntaxEdit.Painter.LineHeight;
        case "TextAreaHeight": return syntaxEdit.ClientHeight;
        case "CornerPanel": return CornerPanel;
        case "ClientSize":
          return syntaxEdit.ClientRect.Size;
        case "VisibleScrollBars":
          return VisibleScrollBars;
        case "IsVerticalScrollBarInChars":
          return syntaxEdit.Scrolling.ScrollByPixels;
        case "IsCaretChangedAfterModifications":
          return false;
        case "HasRightBorderLine":
          return true;
        case "DoubleBuffer":
          return syntaxEdit.DoubleBuffer;
        case "ViewWhiteSpaces":
          return syntaxEdit.WhiteSpace.Visible;
        case "EolSymbol":
          return syntaxEdit.WhiteSpace.EolSymbol;
        default: break;
      }
      throw new ArgumentException("Try to read unknown TextEditorProperty.");
    }

    /// <summary>
    /// Applied once for every edit sharing the source, so splits stay consistent; unknown names are
    /// silently ignored. Cases that write to the main edit or to fields of this control simply
    /// repeat the same assignment on each pass.
    /// </summary>
    public virtual void SetProperty(string propertyName, object value) {
      foreach (CustomSyntaxEdit edit in syntaxEdit.Source.Edits) {
        switch (propertyName) {
          case "AllowOutlining":
            edit.Outlining.AllowOutlining = (bool)value;
            // Outlining is marked as suppressed after the flag changes.
            edit.SetOutliningSuppressed(true);
            break;
          case "AcceptTabs":
            edit.AcceptTabs = (bool)value;
            break;
          case "AllowUndo":
            if ((bool)value)
              edit.Source.UndoOptions |= UndoOptions.EnableUndo;
            else
              edit.Source.UndoOptions &= ~UndoOptions.EnableUndo;
            break;
          case "BackColor":
            edit.BackColor = (Color)value;
            break;
          case "ForeColor":
            edit.ForeColor = (Color)value;
            break;
          case "BorderVisible":
            edit.BorderStyle = (bool)value ? EditBorderStyle.Normal3D : EditBorderStyle.NoBorder;
            break;
          case "Font":
            // A null value only clears the customized mark and does not restore an earlier font.
            if (value != null) {
              // The Font setter already writes to every edit, so each pass of the outer loop gives
              // the same result.
              Font = (Font)value;
              if (!modifiedProperties.Contains("Font"))
                modifiedProperties.Add("Font");
            }
            else
              modifiedProperties.Remove("Font");
            // Refreshing
            if (syntaxEdit != null)
              syntaxEdit.Scrolling.UpdateScroll();
            UpdateScrollBarsAppearance();
            break;
          case "GutterVisible":
            edit.SetGutterVisible((bool)value);
            break;
          case "HoldCaret":
            if ((bool)value)
              edit.NavigateOptions |= NavigateOptions.KeepCaret;
            else
              edit.NavigateOptions &= ~NavigateOptions.KeepCaret;
            break;
          case "NavigateBeyondEol":
            if ((bool)value)
              edit.SetNavigateOptions(edit.NavigateOptions | NavigateOptions.BeyondEol);
            else
              edit.SetNavigateOptions(edit.NavigateOptions & ~NavigateOptions.BeyondEol);
            break;
          case "SelectWordEnabled":
            if ((bool)value)
              edit.Selection.Options &= ~SelectionOptions.DeselectOnDblClick;
            else
              edit.Selection.Options |= SelectionOptions.DeselectOnDblClick;
            break;
          case "WordWrap":
            if (value != null) {
              edit.SetWordWrap((bool)value);
              if (!modifiedProperties.Contains("WordWrap"))
                modifiedProperties.Add("WordWrap");
            }
            else
              modifiedProperties.Remove("WordWrap");
            UpdateScrollBarsAppearance();
            break;
          case "DrawLineModifiers":
            if ((bool)value)
              edit.Gutter.Options |= GutterOptions.PaintLineModificators;
            else
              edit.Gutter.Options &= ~GutterOptions.PaintLineModificators;
            break;
          case "ScrollBars":
            // One shared mode field; each edit in turn receives the converted scroll bar settings.
            scrollBarsMode = (Devart.Shell.Common.ScrollBars)value;
            EnsureScrollModeObsolete(edit);
            UpdateScrollBarsAppearance();
            break;
          case "ShowNavigationBar":
            ShowNavigationBar = (bool)value;
            break;
          case "HideNavigationBarIfEmpty":
            HideNavigationBarIfEmpty = (bool)value;
            break;
          case "AllowNavigationBar":
            AllowNavigationBar = (bool)value;
            break;
          case "PopupMenuId":
            syntaxEdit.PopupMenuId = (string)value;
            break;
          case "Inplaced":
            sbOffline = (bool)value;
            // Inplaced true turns off status bar use, so SetInfo stops reporting the caret
            // position.
            UseStatusBar = !sbOffline;
            syntaxEdit.ApplyOptions();
            break;
          case "AllowSplitHorz":
            bool allowSplitHorzNew = (bool)value;
            // The equality check keeps the split handler subscribed at most once; the subscription
            // is on the main edit only.
            if (allowSplitHorzNew == allowSplitHorizontal)
              break;
            allowSplitHorizontal = allowSplitHorzNew;
            if (allowSplitHorizontal) {
              syntaxEdit.SplitHorz += OnSyntaxEditSplitHorz;
              syntaxEdit.Scrolling.Options |= ScrollingOptions.AllowSplitHorz;
            }
            else {
              syntaxEdit.SplitHorz -= OnSyntaxEditSplitHorz;
              syntaxEdit.Scrolling.Options &= ~ScrollingOptions.AllowSplitHorz;
            }
            break;
          case "AllowSplitVert":
            bool allowSplitVertNew = (bool)value;
            if (allowSplitVertNew == allowSplitVertical)
              break;
            allowSplitVertical = allowSplitVertNew;
            if (allowSplitVertical) {
              syntaxEdit.SplitVert += OnSyntaxEditSplitVert;
              syntaxEdit.Scrolling.Options |= ScrollingOptions.AllowSplitVert;
            }
            else {
              syntaxEdit.SplitVert -= OnSyntaxEditSplitVert;
              syntaxEdit.Scrolling.Options &= ~ScrollingOptions.AllowSplitVert;
            }
            break;
          case "ShowErrorHints":
            showErrorHints = (bool)value;
            break;
          case "AllowBookmarks":
            allowBookmarks = (bool)value;
            break;
          case "AllowLineBookmarks":
            syntaxEdit.Gutter.DrawLineBookmarks = (bool)value;
            break;
          case "ShowLineNumbers":
            if (value != null) {
              edit.ShowLineNumbers = (bool)value;
              if (!modifiedProperties.Contains("ShowLineNumbers"))
                modifiedProperties.Add("ShowLineNumbers");
            }
            else
              modifiedProperties.Remove("ShowLineNumbers");
            break;
          case "HighlightCurrentLine":
            if (value != null) {
              edit.ApplyLineHighlight((bool)value, null);
              if (!modifiedProperties.Contains("HighlightCurrentLine"))
                modifiedProperties.Add("HighlightCurrentLine");
            }
            else
              modifiedProperties.Remove("HighlightCurrentLine");
            break;
          case "DoubleBuffer":
            syntaxEdit.DoubleBuffer = (bool)value;
            break;
          case "ViewWhiteSpaces":
            edit.WhiteSpace.Visible = (bool)value;
            // Unlike WordWrap and ShowLineNumbers, this name is marked customized even for a false
            // value, and it is never removed here.
            if (!modifiedProperties.Contains("ViewWhiteSpaces"))
              modifiedProperties.Add("ViewWhiteSpaces");
            break;
          case "EolSymbol":
            edit.WhiteSpace.EolSymbol = (char)value;
            break;
          default: break;
        }
      }
    }
    #endregion

    /// <summary>
    /// Turns the mode flags into the edit's scroll bar setting; for example, ForceVert with
    /// MakeLeft gives ForcedVertical with Vertical, plus the LeftVerticalScroll option. A zero mode
    /// gives None, and the left option is only ever added here, never cleared.
    /// </summary>
    private void EnsureScrollModeObsolete(CustomSyntaxEdit edit) {
      RichTextBoxScrollBars res = RichTextBoxScrollBars.None;
      if (scrollBarsMode != 0) {
        if (scrollBarsMode.HasFlag(ScrollBars.ForceHorz))
          res |= RichTextBoxScrollBars.ForcedHorizontal;

        if (scrollBarsMode.HasFlag(ScrollBars.ForceVert))
          res |= RichTextBoxScrollBars.ForcedVertical;

        if (scrollBarsMode.HasFlag(ScrollBars.Horz) || scrollBarsMode.HasFlag(ScrollBars.HorzNoNca) || scrollBarsMode.HasFlag(ScrollBars.HorzNoFlat))
          res |= RichTextBoxScrollBars.Horizontal;

        if (scrollBarsMode.HasFlag(ScrollBars.Vert) || scrollBarsMode.HasFlag(ScrollBars.MakeLeft) || scrollBarsMode.HasFlag(ScrollBars.VertNoFlat))
          res |= RichTextBoxScrollBars.Vertical;
      }

      edit.Scrolling.BeginUpdate();
      try {
        edit.Scrolling.ScrollBars = res;
        if (scrollBarsMode.HasFlag(ScrollBars.MakeLeft))
          edit.Scrolling.Options |= ScrollingOptions.LeftVerticalScroll;
        edit.Scrolling.UpdateScroll();
      }
      finally {
        edit.Scrolling.EnableUpdate();
      }
    }

    #region IFilterCommands Members

    public void AddCommandsFilter(ICommandTarget target) {
      // Filters are kept by commandHelper, which handles the registered commands.
      commandHelper.AddCommandsFilter(target);
    }

    public void RemoveCommandsFilter(ICommandTarget target) {
      commandHelper.RemoveCommandsFilter(target);
    }
    #endregion

    #region IStatusBarUser members
    public bool UseStatusBar { get; set; }

    public void SetInfo() {
      if (UseStatusBar) {
        ISyntaxEdit edit = this.SyntaxEdit;
        int line = edit.Position.Y + 1;
        int pos = edit.Lines.TabPosToPos(edit.Lines[edit.Position.Y], edit.Position.X) + 1;
        int chr = edit.Position.X + 1;
        ServiceManager.StatusBar.SetLineColumnChar(line, pos, chr);
      }
    }

    #endregion // IStatusBarUser members

    #region Clipboard members
    public bool CanCopy {
      get { return this.SyntaxEdit.Selection.CanCopy(); }
    }

    public void Copy() {
      // With nothing selected, the whole current line is selected and copied; the text is read
      // before Copy so that TextCopied can report it.
      if (this.SyntaxEdit.Selection.IsEmpty)
        this.SyntaxEdit.Selection.SelectLine();
      string text = this.SyntaxEdit.Selection.SelectedText;
      this.SyntaxEdit.Selection.Copy();
      if (TextCopied != null)
        TextCopied(this, new StringEventArgs(text));
    }

    public bool CanPaste {
      // Always false while the editor is read-only.
      get { return !ReadOnly && this.SyntaxEdit.Selection.CanPaste(); }
    }

    public void Paste() {
      // The paste starts at the caret, or at the top-left corner of the selection that the paste
      // replaces.
      Point pastePos = SyntaxEdit.Selection.IsEmpty ?
        CaretPosition : new Point(SyntaxEdit.Selection.SelectionRect.X, SyntaxEdit.Selection.SelectionRect.Y);
      // Validity is tested before pasting, while the position still refers to the old text.
      bool invalidPos = !IsValidText(pastePos);
      TextSpan pasteRegion = new TextSpan(pastePos, pastePos);
      // The paste runs inside a source update with the Paste reason, and the region's end is read
      // from the caret afterwards.
      SyntaxEdit.Source.BeginUpdate(UpdateReason.Paste);
      try {
        SyntaxEdit.Selection.Paste();
      }
      finally {
        SyntaxEdit.Source.EndUpdate();
      }
      pasteRegion.End = SyntaxEdit.Position;
      DoRaiseTextPasted(pasteRegion, invalidPos);
    }

    private void DoRaiseTextPasted(TextSpan pasteRegion, bool invalidPos) {
      if (TextPasted != null)
        TextPasted(this, new PasteEventArgs(null, pasteRegion, invalidPos));
    }

    public bool CanCut {
      get { return SyntaxEdit.Selection.CanCut(); }
    }

    public void Cut() {
      if (!CanCut)
        return;
      // The same whole-line rule as Copy, applied only when cutting is allowed.
      if (this.SyntaxEdit.Selection.IsEmpty)
        this.SyntaxEdit.Selection.SelectLine();
      string text = this.SyntaxEdit.Selection.SelectedText;
      this.SyntaxEdit.Selection.Cut();
      if (TextCut != null)
        TextCut(this, new StringEventArgs(text));
    }

    #endregion

    #region ISearchProvider Members

    public int ItemCount {
      get {
        // 0 when there is no search target.
        return SearchTarget == null ? 0 : SearchTarget.ItemCount;
      }
    }

    public ITextSearchProvider NextTarget {
      // There is no chained search target.
      get { return null; }
    }

    public virtual ITextSearchProvider SearchTarget {
      // The active edit is searched; overrides may supply another target.
      get { return SyntaxEdit; }
    }

    #endregion // ISearchProvider Members

    #region UI commands
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      this.SuspendLayout();
      // 
      // TextEditor
      // 
      this.Dock = DockStyle.Fill;
      this.Margin = new Padding(0);
      this.Name = "TextEditor";
      this.TabIndex = 0;
      this.ResumeLayout(false);
    }

    private void OnDelete(ICommand sender, ref CommandStatus status, object pin) {
      // Delete is carried out as a Delete key press in the active edit.
      this.SyntaxEdit.ProcessKey(Keys.Delete);
    }

    private void OnSelectAll(ICommand sender, ref CommandStatus status, object pin) {
      this.SyntaxEdit.SelectAll();
    }

    private void OnEditCommands(ICommand sender, ref CommandStatus status, object pin) {
      sender.Visible = true;
      // Delete and SelectAll are enabled only when there is text.
      sender.Enabled = !IsEmpty;
    }

    #region Print command handlers
    private void OnPrintStatus(ICommand sender, ref CommandStatus status, object pin) {
      sender.Visible = true;
      sender.Enabled = true;
    }

    /// <summary>
    /// Prints file data
    /// </summary>
    private void OnPrintExecute(ICommand sender, ref CommandStatus status, object pin) {
      // When a document is attached, its name goes in the centered page header and its name
      // without extension becomes the print document title.
      try {
        if (Document != null) {
          PageHeader pageHeader = new PageHeader();
          pageHeader.CenterText = Document.Name;
          syntaxEdit.Printing.Header = pageHeader;

          // Any exception from deriving the title is ignored, and printing goes on without a
          // title.
          try {
            string title = System.IO.Path.GetFileNameWithoutExtension(Document.Name);
            this.syntaxEdit.Printing.PrintDocument.DocumentName = title;
          }
          catch { }
        }

        // Colors and syntax highlighting are always turned on before the dialog is shown.
        this.syntaxEdit.Printing.Options |= PrintOptions.UseColors | PrintOptions.UseSyntax;

        if (this.syntaxEdit.Printing.ExecutePrintDialog(ServiceManager.Windows.DialogOwner) == DialogResult.OK) {
          this.syntaxEdit.Printing.Print();
        }
      }
      catch (System.ComponentModel.Win32Exception ex) {
        // A Win32Exception whose message is exactly this text is swallowed; any other one is
        // rethrown.
        if (ex.Message != "The operation completed successfully")
          throw;
      }
      catch (System.Drawing.Printing.InvalidPrinterException ex) {
        // Printer errors are wrapped in MessageException with the original exception as the inner
        // one.
        throw new MessageException(ex.Message, ex);
      }
    }
    #endregion

    #region GotoLine command handlers
    private void OnGotoLineStatus(ICommand sender, ref CommandStatus status, object pin) {
      sender.Enabled = sender.Visible = true;
    }

    private void OnGotoLineExecute(ICommand sender, ref CommandStatus status, object pin) {
      using (GotoLineForm dialog = new GotoLineForm()) {
        // The dialog is seeded with the caret's line and the line count; on OK the active edit
        // moves to the chosen line.
        dialog.CurrentLine = CaretPosition.Y;
        dialog.LinesNumber = syntaxEdit.Lines.Count;

        if (dialog.ShowDialog(this) == DialogResult.OK) {
          this.SyntaxEdit.MoveToLine(dialog.CurrentLine);
        }
      }
    }
    #endregion // Goto command handlers

    #region Uppercase/lowercase command handlers

    private void OnNotReadOnlyStatus(ICommand sender, ref CommandStatus status, object pin) {
      sender.Enabled = !this.ReadOnly;
    }

    private void OnLineCutExecute(ICommand sender, ref CommandStatus status, object pin) {
      // A document holding a single empty line has nothing to cut.
      bool emptyText = this.SyntaxEdit.Lines.Count == 1 && this.SyntaxEdit.Lines[0].Length == 0;
      if (emptyText)
        return;
      // The whole cut runs as one compound action named by CutLine, closed in finally even if the
      // cut throws.
      StartCompoundAction(TextEditorSR.CutLine);
      try {
        // On the last line, the selection starts at the end of the previous line so that the line
        // break before the last line is cut as well. With a single line, its text from column 0 is
        // selected.
        if (this.CaretPosition.Y == SyntaxEdit.Lines.Count - 1) {
          Rectangle selectedRect;
          int cutPos = CaretPosition.Y - 1;
          if (cutPos < 0) {
            selectedRect = new Rectangle(0, 0,
              SyntaxEdit.DisplayLines.Lines[0].Length, 0);
          }
          else {
            int previousLen = SyntaxEdit.DisplayLines.Lines[cutPos].Length;
            selectedRect = new Rectangle(previousLen, cutPos,
              SyntaxEdit.DisplayLines.Lines[cutPos + 1].Length, 1);
          }
          CaretPosition = selectedRect.Location;
          SyntaxEdit.Selection.SetSelection(SelectionType.Stream, selectedRect);
          SyntaxEdit.Selection.Cut();
        }
        else SyntaxEdit.Selection.CutLine();
      }
      finally {
        FinishCompoundAction();
      }
    }

    private void OnLineCutStatus(ICommand sender, ref CommandStatus status, object pin) {
      // Enabled under the same rule as the case commands: only when not read-only.
      OnNotReadOnlyStatus(sender, ref status, pin);
    }

    private void OnMakeUpperExecute(ICommand sender, ref CommandStatus status, object pin) {
      // The case change runs between StartCompoundAction and FinishCompoundAction under one action
      // name.
      StartCompoundAction(TextEditorSR.ChangeCaseAction);
      try {
        SyntaxEdit.Selection.UpperCase();
      }
      finally {
        FinishCompoundAction();
      }
    }

    private void OnMakeLowerExecute(ICommand sender, ref CommandStatus status, object pin) {
      StartCompoundAction(TextEditorSR.ChangeCaseAction);
      try {
        SyntaxEdit.Selection.LowerCase();
      }
      finally {
        FinishCompoundAction();
      }

    }
    #endregion

    #region Indent/unindent command handlers

    private void OnIndentStatus(ICommand sender, ref CommandStatus status, object pin) {
      // Indenting also requires the main edit to have focus.
      sender.Enabled = !ReadOnly && Focused;
    }

    private void OnUnindentExecute(ICommand sender, ref CommandStatus status, object pin) {
      Indent(false);
    }

    private void OnIndentExecute(ICommand sender, ref CommandStatus status, object pin) {
      Indent(true);
    }

    /// <summary>
    /// Indents or unindents the active edit's selection as one compound action, then calls
    /// AdjustSelection when something is still selected.
    /// </summary>
    private void Indent(bool isIdent) {
      string commandString = isIdent ? TextEditorSR.IncreaseIndentAction : TextEditorSR.DecreaseIndentAction;
      StartCompoundAction(commandString);
      try {
        CustomSyntaxEdit edit = SyntaxEdit;
        if (isIdent) edit.Selection.Indent();
        else edit.Selection.UnIndent();
        if (!edit.Selection.IsEmpty) edit.AdjustSelection();
      }
      finally {
        FinishCompoundAction();
      }
    }



    #endregion Indent/unindent command handlers


    private void OnToggleBookmarkExecute(ICommand sender, ref CommandStatus status, object pin) {
      this.syntaxEdit.ToggleBookmark();
    }

    private void OnToggleBookmarkStatus(ICommand sender, ref CommandStatus status, object pin) {
      // The command is hidden when bookmarks are not allowed. It is enabled only when the editor
      // is writable, the main window is enabled, and focus is inside this control.
      sender.Visible = allowBookmarks;
      if (allowBookmarks)
        sender.Enabled = !ReadOnly && UnsafeNativeMethods.IsWindowEnabled(ServiceManager.MainWindow.Handle)
          && this.ContainsFocus;
    }

    private void OnPrevBookmarkExecute(ICommand sender, ref CommandStatus status, object pin) {
      syntaxEdit.Source.BookMarks.GotoPrevBookMark();
    }

    private void OnPreNextBookmarkStatus(ICommand sender, ref CommandStatus status, object pin) {
      // Previous, next and clear are enabled only when the editor is writable and holds at least
      // one bookmark.
      sender.Enabled = !ReadOnly && this.Bookmarks.Count > 0 ? true : false;
    }

    private void OnNextBookmarkExecute(ICommand sender, ref CommandStatus status, object pin) {
      this.syntaxEdit.Source.BookMarks.GotoNextBookMark();
    }

    private void OnClearBookmarksExecute(ICommand sender, ref CommandStatus status, object pin) {
      this.syntaxEdit.Source.BookMarks.ClearAllBookMarks();
    }

    #region Line numbers

    private void OnStatus_LineNumbers(ICommand sender, ref CommandStatus status, object pin) {
      sender.Enabled = true;
      // Reads the global "Text" option, not this editor's own ShowLineNumbers property.
      sender.Checked = sender.Enabled && (bool)ServiceManager.Options.GetValue("Text", "ShowLineNumbers");
    }

    private void OnExecute_LineNumbers(ICommand sender, ref CommandStatus status, object pin) {
      // Toggles the global option; this handler does not write to this editor's properties.
      bool lineNumbers = (bool)ServiceManager.Options.GetValue("Text", "ShowLineNumbers");
      ServiceManager.Options.SetValue("Text", "ShowLineNumbers", !lineNumbers);
    }
    #endregion

    #region View whitespace

    private void OnStatus_ViewWhitespace(ICommand sender, ref CommandStatus status, object pin) {
      // Enabled only when the active window is a document window, and shown unchecked otherwise.
      sender.Enabled = ServiceManager.Windows.ActiveWindow is IDocumentWindow;
      sender.Checked = sender.Enabled ? (bool)ServiceManager.Options.GetValue("Text", "ShowWhiteSpaces") : false;
    }

    private void OnExecute_ViewWhitespace(ICommand sender, ref CommandStatus status, object pin) {
      bool whitespaces = (bool)ServiceManager.Options.GetValue("Text", "ShowWhiteSpaces");
      ServiceManager.Options.SetValue("Text", "ShowWhiteSpaces", !whitespaces);
    }
    #endregion

    #region Word wrap

    private void OnStatus_WordWrap(ICommand sender, ref CommandStatus status, object pin) {
      sender.Enabled = true;
      // Reflects the global "Text" WordWrap option, which the execute handler toggles.
      sender.Checked = sender.Enabled ? (bool)ServiceManager.Options.GetValue("Text", "WordWrap") : false;
    }

    private void OnExecute_WordWrap(ICommand sender, ref CommandStatus status, object pin) {
      bool wordWrap = (bool)ServiceManager.Options.GetValue("Text", "WordWrap");
      ServiceManager.Options.SetValue("Text", "WordWrap", !wordWrap);
    }
    #endregion

    #region Font size

    private void IncrementFontSizeHandler(ICommand sender, ref CommandStatus status, object pin) {
      // The step is +1 here and -1 for decrement; 0 is passed to return to the default size.
      syntaxEdit.ChangeFontSize(1);
    }

    private void DecrementFontSizeHandler(ICommand sender, ref CommandStatus status, object pin) {
      syntaxEdit.ChangeFontSize(-1);
    }

    private void SetDefaultFontSizeHandler(ICommand sender, ref CommandStatus status, object pin) {
      syntaxEdit.ChangeFontSize(0);
    }
    #endregion

    #endregion

    #region ISplittableEditor Members
    /// <summary>
    /// The first split event registers the new split's events and clears the flag so later events
    /// do not register it again; focus then moves to the split.
    /// </summary>
    private void OnSyntaxEditSplitHorz(object sender, EventArgs e) {
      CustomSyntaxEdit horzSplit = syntaxEdit.HorzSplitEdit as CustomSyntaxEdit;
      if (horzSplit != null && fCustomHorzSplit) {
        RegisterEditor(horzSplit);
      }
      fCustomHorzSplit = false;
      horzSplit.Focus();
    }

    private void OnSyntaxEditSplitVert(object sender, EventArgs e) {
      CustomSyntaxEdit vertSplit = syntaxEdit.VertSplitEdit as CustomSyntaxEdit;
      if (vertSplit != null && fCustomVertSplit) {
        RegisterEditor(vertSplit);
      }
      fCustomVertSplit = false;
      vertSplit.Focus();
    }

    private void RegisterEditor(CustomSyntaxEdit editor) {
      // Subscribes the split's events first, then announces it through SplitEditorAdded.
      SubscribeEditorEvents(editor);
      RaiseSplitEditorAdded(editor);
    }

    private void RaiseSplitEditorAdded(Control editor) {
      if ((SplitEditorAdded != null) && (editor != null))
        SplitEditorAdded(this, new ControlEventArgs(editor));
    }
    #endregion

    /// <summary>
    /// The sender passed on is the edit that painted. Handler exceptions are traced instead of
    /// thrown, so painting is not interrupted.
    /// </summary>
    private void SyntaxEditPaint(object sender, PaintEventArgs e) {
      if (TextPainted != null) {
        try {
          TextPainted(this, new TextPaintEventArgs(this, sender, e.Graphics, Rectangle.Empty));
        }
        catch (Exception ex) {
          Tracer.WriteException(ex);
        }
      }
    }

    #region sheduled TextChanged
    /// <summary>
    /// Changes with an Unknown reason or a pure selection change are not buffered.
    /// </summary>
    private bool TextChangedIsImportant(PositionChangedEventArgs e) {
      return (e != null && e.Reason != UpdateReason.Unknown && e.Reason != UpdateReason.SelectionChanged);
    }

    /// <summary>
    /// A Reload with both deltas 0 is not buffered; every other reason passes this test.
    /// </summary>
    private bool IsValidDeltaXorDeltaY(PositionChangedEventArgs e) {
      return (e != null) &&
        ((e.Reason != UpdateReason.Reload) || (e.DeltaX != 0) || (e.DeltaY != 0));
    }

    /// <summary>
    /// First flushes any pending change if flushing is allowed, then buffers this change with the
    /// current caret. When no source update is running, it flushes again; if nothing was flushed
    /// and no change is pending, it raises TextChanged with -1 values, and then it empties both
    /// slots. For example, an insert outside any update is buffered and raised in the same call.
    /// </summary>
    internal void OnTextChanged(object sender, EventArgs e) {
      if (CanSendTextChangedWithUpdates())
        SendScheduledTextChanged();
      
      PositionChangedEventArgs args = e as PositionChangedEventArgs;
      if (TextChangedIsImportant(args) && IsValidDeltaXorDeltaY(args))
          sheduledTextInfo.Create(args, CaretPosition);
      if (syntaxEdit.Source.UpdateCount == 0) {
        if (!SendScheduledTextChanged())
          if (sheduledTextInfo.IsOldCandidateEmpty()) {
            OnTextChanged(-1, -1, -1, -1, -1, -1);
          }
        sheduledTextInfo.DeleteCandidates();
      }
    }

    /// <summary>
    /// Flushing is allowed when no update is running, or during an update of a CustomTextSource
    /// whose reason is not SelectionChanged.
    /// </summary>
    private bool CanSendTextChangedWithUpdates() {
      if (syntaxEdit.Source.UpdateCount == 0)
        return true;
      CustomTextSource vsSource = syntaxEdit.Source as CustomTextSource;
      return (vsSource != null) && 
        (vsSource.UpdateReason != UpdateReason.SelectionChanged);
    }

    /// <summary>
    /// Raises the pending change unless SameUpdateReason merges it with the newer one; in both
    /// cases the pending slot moves into the other slot. Returns whether a change was pending.
    /// </summary>
    private bool SendScheduledTextChanged() {
      TextChangedInfo OldCandidate = sheduledTextInfo.OldCandidate();
      if (OldCandidate != null &&
        !SameUpdateReason(OldCandidate, sheduledTextInfo.NewCandidateUpdateReason())) {
        DoTextChangedAdjusting(OldCandidate);
      }
      sheduledTextInfo.ClearOldCandidate();
      return (OldCandidate != null);
    }

    /// <summary>
    /// Applies only when the newer reason is Delete. An older Insert is relabeled Unknown and still
    /// raised, while an older Reload returns true and is not raised.
    /// </summary>
    private bool SameUpdateReason(TextChangedInfo OldCandidate, UpdateReason NewCandidateUpdateReason) {
      if (NewCandidateUpdateReason == UpdateReason.Delete) {
        if (OldCandidate.EventArgs().Reason == UpdateReason.Insert) {
          OldCandidate.EventArgs().Reason = UpdateReason.Unknown;
        } else if (OldCandidate.EventArgs().Reason == UpdateReason.Reload) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Builds the event range from the buffered caret and deltas. For example, an Insert with caret
    /// (X 5, Y 2) and delta (3, 0) gives start (2, 5), old end (2, 5) and new end (2, 8). For
    /// BackUndo and Reload the old end is the caret minus the delta instead.
    /// </summary>
    private void DoTextChangedAdjusting(TextChangedInfo OldCandidate) {
      Point oldCandidateCaretPosition = OldCandidate.OldCaretPosition();
      Point newPoint;
      Point oldTmp = oldCandidateCaretPosition;
      Point tmp; tmp = oldCandidateCaretPosition;
      newPoint = oldCandidateCaretPosition;
      if (OldCandidate.EventArgs().Reason == UpdateReason.BackUndo ||
        OldCandidate.EventArgs().Reason == UpdateReason.Reload) {
        tmp.Offset(-OldCandidate.EventArgs().DeltaX, -OldCandidate.EventArgs().DeltaY);
      } else {
        oldTmp.Offset(OldCandidate.EventArgs().DeltaX, OldCandidate.EventArgs().DeltaY);
      }
      if (OldCandidate.EventArgs().Reason == UpdateReason.Delete ||
        OldCandidate.EventArgs().Reason == UpdateReason.Insert ||
        OldCandidate.EventArgs().Reason == UpdateReason.Paste) {
        newPoint = tmp;
      }
      // An undo state on the source overrides the mapping. Otherwise Delete maps to Delete,
      // BackUndo, Undo and Reload map to Paste, Insert maps to Insert, and anything else maps to
      // Unknown; OnTextChanged then reads this reason and resets it.
      if ((SyntaxEdit.Source.State & NotifyState.Undo) == NotifyState.Undo) {
        SyntaxEdit.TextChangedReason = TextChangedReason.Undo;
      } else {
        switch (OldCandidate.EventArgs().Reason) {
          case UpdateReason.Delete: SyntaxEdit.TextChangedReason = TextChangedReason.Delete;
            break;
          case UpdateReason.BackUndo:
          case UpdateReason.Undo:
          case UpdateReason.Reload: SyntaxEdit.TextChangedReason = TextChangedReason.Paste;
            break;
          case UpdateReason.Insert: SyntaxEdit.TextChangedReason = TextChangedReason.Insert;
            break;
          default: SyntaxEdit.TextChangedReason = TextChangedReason.Unknown;
            break;
        }
      }
      OnTextChanged(newPoint.Y, newPoint.X,
        tmp.Y, tmp.X,
        oldTmp.Y, oldTmp.X);
    }
    #endregion

    private void SyntaxEditDragOver(object sender, DragEventArgs e) {
      // Drag events are forwarded with this control as the sender.
      if (DragOverEditor != null)
        DragOverEditor(this, e);
    }

    private void SyntaxEditDragDrop(object sender, DragEventArgs e) {
      if (DragDropEditor != null)
        DragDropEditor(this, e);
    }

    #region Event members

    private void SyntaxEditSourceStateChanged(object sender, NotifyEventArgs e) {
      OnSourceStateChanged(e);
    }

    private void SyntaxEditKeyDown(object sender, KeyEventArgs e) {
      OnKeyDown(e);
    }

    private void SyntaxEditKeyUp(object sender, KeyEventArgs e) {
      OnKeyUp(e);
    }

    private void SyntaxEditKeyboardInputChanged(object sender, EventArgs e) {
      if (KeyPressed != null)
        KeyPressed(this, EventArgs.Empty);
    }

    private void SyntaxEditKeyPressing(object sender, KeyPressEventArgs e) {
      // Unlike the other forwarders, the original sender, the edit itself, is passed on.
      if (KeyPressing != null)
        KeyPressing(sender, e);
    }

    private void OnSyntaxEditScroll(object sender, EventArgs e) {
      // Horizontal scrolling is reported with false and vertical scrolling with true.
      if (ScrollChanged != null)
        ScrollChanged(this, false);
    }

    private void OnSyntaxEditScrolling(object sender, EventArgs e) {
      if (ScrollChanged != null)
        ScrollChanged(this, true);
    }

    /// <summary>
    /// Replaces the new window's procedure, stores the old pointer and the delegate in windowList,
    /// and redoes the scroll layout now that the handles exist.
    /// </summary>
    private void OnSyntaxEditHandleCreated(object sender, EventArgs e) {
      WndProcData wndProcData = new WndProcData();
      wndProcData.Control = (Control)sender;
      wndProcData.WndProc = new UnsafeNativeMethods.WndProc(ProcessWndProc);

      wndProcData.WndProcOldHandle = SetWndProc(wndProcData.Control.Handle, wndProcData.WndProc);
      windowList.Add(wndProcData);
      UpdateScrollBarsAppearance();
    }

    /// <summary>
    /// Restores the saved procedure and drops the entry, so windowList holds only live windows.
    /// </summary>
    private void OnSyntaxEditHandleDestroyed(object sender, EventArgs e) {
      IntPtr tmp = ((Control)sender).Handle;
      WndProcData wndProcOldData = GetHoolData(tmp);
      ResetWndProc(tmp, wndProcOldData.WndProcOldHandle);
      windowList.Remove(wndProcOldData);
    }

    private void OnSyntaxEditSelectionChanged(object sender, EventArgs e) {
      OnSelectionChanged();
    }

    #endregion

    #region INotifyDataChanged Members

    public bool HasDataToSerialize {
      // Serializable whenever there is any text.
      get { return !IsEmpty; }
    }

    public event EventHandler ModifiedChanged;

    #endregion

    #region ISerializableControl Members

    /// <summary>
    /// Both serialization methods are empty, so nothing is read or written.
    /// </summary>
    public void LoadFromXml(XmlReader reader) {
    }
    public void SaveToXml(XmlWriter writer, bool saveCopy = false) {
    }

    #endregion

    #region OnModifiedChanged

    private void OnModifiedChanged() {
      if (ModifiedChanged != null)
        ModifiedChanged(this, EventArgs.Empty);
    }
    #endregion

    #region ITextEditor Members
    public IStringListEx Lines {
      // Lines of the main edit, cast to IStringListEx.
      get { return (IStringListEx)syntaxEdit.Lines; }
    }

    public virtual void Activate() {
      syntaxEdit.Focus();
    }

    public double GetLineHeight() {
      return syntaxEdit.Painter.LineHeight;
    }

    public void Redraw(bool immediately) {
      // Refresh repaints immediately, while Invalidate only queues a repaint.
      if (immediately)
        SyntaxEdit.Refresh();
      else
        SyntaxEdit.Invalidate();
    }

    public Point ClientToScreen(Point p) {
      return SyntaxEdit.PointToScreen(p);
    }

    public Point ScreenToClient(Point p) {
      return SyntaxEdit.PointToClient(p);
    }

    public Point DisplayPointToRealPoint(Point p) {
      return SyntaxEdit.DisplayLines.DisplayPointToPoint(p);
    }

    public void ResetSelection() {
      // Clears the main edit's selection and does nothing after disposal.
      if (syntaxEdit != null && syntaxEdit.Selection != null)
        syntaxEdit.Selection.Clear();
    }

    public event EventHandler Activated;
    #endregion  

    public Control ActiveEditor {
      get { return SyntaxEdit; }
    }

    /// <summary>
    /// Returns a new list of all edits sharing the source, or an empty sequence when there is no
    /// source.
    /// </summary>
    public IEnumerable<Control> Editors {
      get {
        if (syntaxEdit.Source == null) {
          return Enumerable.Empty<Control>();
        }
        var result = new List<Control>(syntaxEdit.Source.Edits.Count);
        foreach (Control edit in syntaxEdit.Source.Edits)
          result.Add(edit);

        return result;
      }
    }

    public event EventHandler<ControlEventArgs> SplitEditorAdded;

    #region ILineStylesProvider Members

    void ILineStylesProvider.SetLineStyleBackColor(string name, Color backColor) {
      // An unknown style name is ignored.
      var index = syntaxEdit.LineStyles.IndexOfName(name);
      if (index < 0)
        return;
      syntaxEdit.LineStyles[index].BackColor = backColor;
    }

    void ILineStylesProvider.SetLineStyleForeColor(string name, Color foreColor) {
      var index = syntaxEdit.LineStyles.IndexOfName(name);
      if (index < 0)
        return;
      syntaxEdit.LineStyles[index].ForeColor = foreColor;
    }

    int ILineStylesProvider.AddLineStyle(string name, Color foreColor, Color backColor, int imageIndex) {
      // Styles are added with BeyondEol so their colours reach past the end of the text; the new
      // style's index is returned.
      return syntaxEdit.LineStyles.AddLineStyle(name, foreColor, backColor, Color.Empty, imageIndex, LineStyleOptions.BeyondEol);
    }

    #endregion

    public Bitmap GetScreenshot() {
      return this.syntaxEdit.RenderToBitmap();
    }

    /// <summary>
    /// The interface events map to this control's own KeyUp and KeyDown, which the edit's key
    /// handlers raise through OnKeyUp and OnKeyDown.
    /// </summary>
    event System.Windows.Forms.KeyEventHandler ITextEditor.KeyUp {
      add {
        this.KeyUp += value;
      }
      remove {
        this.KeyUp -= value;
      }
    }

    event System.Windows.Forms.KeyEventHandler ITextEditor.KeyDown {
      add {
        this.KeyDown += value;
      }
      remove {
        this.KeyDown -= value;
      }
    }

    /// <summary>
    /// Subclassing record: the control, the procedure that was replaced, and the delegate installed
    /// in its place.
    /// </summary>
    private class WndProcData {
      public Control Control;
      public IntPtr WndProcOldHandle;
      public UnsafeNativeMethods.WndProc WndProc;
    }

    /// <summary>
    /// One buffered change: the source's change arguments and the caret position at the moment it
    /// was buffered. Values are read through methods and set only by the constructor.
    /// </summary>
    private class TextChangedInfo {
      private PositionChangedEventArgs args;
      private Point oldCaretPosition;
      public TextChangedInfo(PositionChangedEventArgs eventArgs, Point oldCaretPos) {
        EventArgs(eventArgs);
        OldCaretPosition(oldCaretPos);
      }

      public PositionChangedEventArgs EventArgs() { return args; }
      private void EventArgs(PositionChangedEventArgs value) { args = value; }
      public Point OldCaretPosition() { return oldCaretPosition; }
      private void OldCaretPosition(Point value) { oldCaretPosition = value; }
    }

    /// <summary>
    /// Two slots for buffered changes. Create moves any pending change into newCandidate and stores
    /// the new one as oldCandidate. ClearOldCandidate moves oldCandidate into newCandidate and
    /// empties it, and DeleteCandidates empties both. Despite the names, oldCandidate holds the
    /// latest pending change and newCandidate the one before it.
    /// </summary>
    private class SheduledTextInfoManager {
      private TextChangedInfo newCandidate = null;
      private TextChangedInfo oldCandidate = null;
      public SheduledTextInfoManager() {
      }

      public TextChangedInfo OldCandidate() { return oldCandidate; }
      public bool IsOldCandidateEmpty() { return oldCandidate == null; }
      /// <summary>
      /// SelectionChanged when the slot is empty, which never matches the Delete test in
      /// SameUpdateReason.
      /// </summary>
      public UpdateReason NewCandidateUpdateReason() {
        return (newCandidate == null) ? UpdateReason.SelectionChanged : newCandidate.EventArgs().Reason; 
      }
      public void Create(PositionChangedEventArgs args, Point position) {
        if (oldCandidate != null) newCandidate = oldCandidate;
        oldCandidate = new TextChangedInfo(args, position);
      }

      public void DeleteCandidates() {
        newCandidate = null;
        oldCandidate = null;
      }

      public void ClearOldCandidate() {
        newCandidate = oldCandidate;
        oldCandidate = null;
      }
    }
  }
}
