/*
 * Hosts one document in a tab page of the active leaf of ToolWindows, with a DocumentViewHost
 * holding the document's views. The constructor links the document back to this window, fills the
 * host with the visible views, picks the active one, and inserts the page first. Title, tooltip
 * and image follow the document through OnDocumentStateChanged. Closing goes through the document
 * service, and OnDocumentClosed detaches the window and may move the active document to another
 * open document window.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Studio;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;
using TabControl = Crownwood.DotNetMagic.Controls.TabControl;

/// <summary>
/// Represents the document interface.
/// </summary>
internal sealed class DocumentWindow : WindowBase, IDocumentWindow
{
  #region Constructors

  public DocumentWindow(StudioWindowService studio, IDocument document)
    : base(studio)
  {
    _document = document;
    // Sets the back-reference so the document can reach its window. The tab page must exist before
    // OnDocumentStateChanged, which writes its title and tooltip.
    document.Window = this;

    // Initialize tab page for this document
		_tabPage = new TabPage();
		_tabPage.Font = WinUtils.FontTahoma;
		SetTabPageTooltip();
		OnDocumentStateChanged();
    // Hook into the tag property of the leaf object for faster lookup
    _tabPage.Tag = this;

    _documentView = new DocumentViewHost(document);
    _documentView.TabStop = true;

    _viewSelectorHandler = new EventHandler(OnViewSelectorActivate);

    // Initialize view selector
    _documentView.SuspendUpdate(true);
    try
    {
      IDocumentView firstView = null;
      for (int i = 0; i < document.Views.Count; ++i)
      {
        IDocumentView documentView = document.Views[i];

        // Only visible views that already have a control are hosted. Others can be opened later
        // through the ActiveView setter or OnViewOpen.
        if (documentView.Visible && documentView.Control != null)
        {
          _documentView.AddView(documentView);
          if (firstView == null)
            firstView = documentView;

          // A view whose name matches InitialView becomes active; if none matches, the first view
          // added to the host is used.
          if (document.InitialView == documentView.Name)
            _documentView.SetActiveView(documentView);
        }
      }

      // Set active view
      if (_documentView.GetActiveView() == null && firstView != null)
        _documentView.SetActiveView(firstView);
    }
    finally
    {
      _documentView.SuspendUpdate(false);
    }

		_tabPage.Controls.Add(_documentView);

		UpdateImage();

		// Page selection is disabled only while inserting into an empty leaf. It is always left
		// enabled after the insert.
		TabControl tabControl = ToolWindows.ActiveLeaf.TabControl;
		if (tabControl.TabPages.Count == 0)
			tabControl.EnableSelectPage = false;
		ToolWindows.ActiveLeaf.TabPages.Insert(0, _tabPage);
		if (!tabControl.EnableSelectPage)
			tabControl.EnableSelectPage = true;
  }

  #endregion

  #region IDisposable Members

  public override void Dispose()
  {
    OnDisposing();

    _documentView.Dispose();
    _tabPage.Dispose();
    _document = null;
    _documentView = null;
    _tabPage = null;
    GC.SuppressFinalize(this);
  }

  #endregion

  #region IWindow Abstract Implementation

  public override string Title
  {
    get { return _tabPage.Title; }
    // Assignments are ignored, because the title is driven by OnDocumentStateChanged.
    set { }
  }

  public override bool Visible
  {
    get { return _tabPage.Visible; }
    set { _tabPage.Visible = value; }
  }

  #endregion

  #region IDocumentWindow Members

  IDocument IDocumentWindow.Document
  {
    get { return _document; }
  }

  IDocumentView IDocumentWindow.ActiveView
  {
    get { return _documentView.GetActiveView(); }
    set
    {
      if (_documentView.GetActiveView() != value)
      {
        // Null is rejected only when it differs from the current view. A view that is hidden or
        // has no control is first opened through the document, and then made active.
        if (value == null)
          throw new ArgumentException("The active document view cannot be NULL.", "value");

        // Attach view
        if (!value.Visible || value.Control == null)
          _document.OpenView(value);

        _documentView.SetActiveView(value);
      }
    }
  }

  IHierarchy IDocumentWindow.Hierarchy { get { return _document.Hierarchy; } }
  INode IDocumentWindow.Item { get { return _document.Item; } }

  bool IDocumentWindow.DrawBorders
  {
    get { return _documentView.DrawBorder; }
    set { _documentView.DrawBorder = value; }
  }

  public void OnViewOpen(IDocumentView view)
  {
    _documentView.AddView(view);
  }

  public void CloseView(IDocumentView view)
  {
    _documentView.RemoveView(view);
  }
  #endregion

  #region Methods

  public void OnDocumentStateChanged()
  {
		// The caption is shortened against ToolWindows and marked with "*" when modified. For
		// file-format documents the tooltip shows the moniker, with the read-only caption appended
		// when the document is read-only; other documents show just the name.
		string shortCaption = MiscUtils.GetShortCaption(_document.Name, ToolWindows);

    if (_document.Modified)
      shortCaption = shortCaption + "*";

    _tabPage.Title = FileUtils.DuplicateMnemonicChar(shortCaption);

    if (_document is IPersistFileFormat)
			_tabPage.ToolTip = _document.Moniker +
        (_document.ReadOnly ? " " + ShellSR.CaptionReadOnly : string.Empty);
    else
      _tabPage.ToolTip = _document.Name;

		UpdateImage();
    Service.MainForm.UpdateCaption();
  }

		private void UpdateImage()
		{
			int imageId = _document.ImageId;
			// A negative image id leaves the current tab image unchanged.
			if (imageId >= 0)
				_tabPage.Image = ServiceManager.Images.GetImage(imageId);
		}

  /// <summary>
  /// The active view's UI context is deactivated, and the window is removed from the service. If a
  /// tool window has focus and this was the active document, the first document window in
  /// WindowStack becomes the active document's owner.
  /// </summary>
  public void OnDocumentClosed()
  {
    if (_documentView.GetActiveView() != null)
      ServiceManager.UIContexts.SetUIContextActive(_documentView.GetActiveView().UIContext, false);

		ClearHost();

    Service.Remove(this);

    if (Service.ActiveWindow is IToolWindow && _document == ServiceManager.Documents.ActiveDocument)
    {
      // Find an open document.
      foreach (IWindow w in Service.WindowStack)
        if (w is IDocumentWindow)
        {
          ServiceManager.Documents.ActiveDocument = ((IDocumentWindow)w).Document;
          break;
        }
    }
  }

  public override void Close()
  {
    // Closing is delegated to the document service with PromptSave, so the user may be asked to
    // save first.
    ServiceManager.Documents.CloseDocuments(new IDocument[] { _document }, SaveOptions.PromptSave);
  }

  void IWindow.Close()
  {
    Close();
  }

  public void SwapViews(IDocumentView leftView, IDocumentView rightView)
  {
    _documentView.SwapViews(leftView, rightView);
  }

  #endregion

  #region Event handlers

  private void OnViewSelectorActivate(object sender, EventArgs e)
  {
    if (Service.ActiveWindow != this)
      Activate();
  }

  #endregion

  #region Fields

  private DocumentViewHost _documentView;
  private EventHandler _viewSelectorHandler;
  private IDocument _document;

  #endregion
}
