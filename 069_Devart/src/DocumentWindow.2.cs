/*
 * Shows an IDocument as a tab page whose DocumentViewHost holds the document's views, inserted as
 * the first tab of the active tabbed-group leaf. The constructor links the document and the window
 * to each other, adds each visible view that has a control and selects the document's initial
 * view. OnDocumentStateChanged keeps the tab title, tooltip and image in step with the document
 * flags. Closing is routed through the document service, and OnDocumentClosed removes the tab page
 * and the window and may pick a new active document.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Crownwood.DotNetMagic.Controls;
using TabControl = Crownwood.DotNetMagic.Controls.TabControl;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

#region sealed class DocumentWindow
sealed internal class DocumentWindow : TabPageWindow, IDocumentWindow
{
	#region Constructors
	public DocumentWindow(ShellWindowManager windowManager, IDocument document)
		: base(windowManager)
	{
		_doc = document;
		_doc.Window = this;

		_tabPage = new TabPage();
		_tabPage.Font = CommandBarFontCache.MainWindowFont;
		InitializeTabPage();

		// Runs before _docControl exists; it uses only the document, the tab page, the image
		// service and the host.
		OnDocumentStateChanged();
		_tabPage.Tag = this;
		_docControl = new DocumentViewHost(document);
		_docControl.TabStop = true;

		_pageGotFocus = new EventHandler(_documentPage_GotFocus);

		// Marks a bulk load of views; the finally block clears it even if adding a view throws.
		_docControl.DisplayingViews = true;

		try
		{
			for (int i = 0; i < _doc.Views.Count; i++)
			{
				IDocumentView view = _doc.Views[i];
				// Hidden views and views without a control are skipped; a view is selected when
				// its name equals the document's InitialView.
				if (view.Visible && view.Control != null)
				{
					_docControl.AddView(view);
					if (_doc.InitialView == view.Name)
						_docControl.SelectView(view);
				}
			}
		}
		finally
		{
			_docControl.DisplayingViews = false;
		}

		_tabPage.Controls.Add(_docControl);
		UpdateImage();
		TabControl tc = GetTabbedGroups().ActiveLeaf.TabControl;
		//This is a bug in docking manager is it does not
		//throw an event back that a tab control was
		//created.
		if (tc.TabPages.Count == 0)
			tc.EnableSelectPage = false;
		GetTabbedGroups().ActiveLeaf.TabPages.Insert(0, _tabPage);
		// Re-enabled right after the insert so later page selection works normally.
		if (!tc.EnableSelectPage)
			tc.EnableSelectPage = true;
	}
	#endregion Constructors

	#region Methods

	public override void  Dispose()
	{
		ReleaseWindow();
		_docControl.Dispose();
		_tabPage.Dispose();
		_doc            = null;
		_docControl     = null;
		_tabPage        = null;
		GC.SuppressFinalize(this);
	}

	#endregion Methods

	#region Names properties
	#region Title
	public override string GetTitle()
	{
		return _tabPage.Title;
	}

	public override void SetTitle(string value)
	{
		//don't need to do anything here
	}
	#endregion Title
	#region Visible
	public override bool IsVisible()
	{
		return _tabPage.Visible;
	}

	public override void SetVisible(bool value)
	{
		_tabPage.Visible = value;
	}
	#endregion Visible
	#endregion Names properties

	#region IDocumentWindow implementation
	#region Document
	IDocument IDocumentWindow.Document
	{
		get
		{
			return _doc;
		}
	}
	#endregion Document
	#region ActiveView
	IDocumentView IDocumentWindow.ActiveView
	{
		get
		{
			return _docControl.SelectedView;
		}
		set
		{
			// No-op if the view is already selected; null is rejected. A view that is hidden or
			// has no control is opened through the document before it is selected.
			if (_docControl.SelectedView != value)
			{
				if (value == null)
					throw new System.ArgumentException("The active document view cannot be NULL.", "value");
				if (!value.Visible || value.Control == null)
					_doc.OpenView(value);
				_docControl.SelectView(value);
			}
		}
	}
	#endregion ActiveView
	#region Hierarchy
	IHierarchy IDocumentWindow.Hierarchy
	{
		get
		{
			return _doc.Hierarchy;
		}
	}
	#endregion Hierarchy
	#region Item
	INode IDocumentWindow.Item
	{
		get
		{
			return _doc.Item;
		}
	}
	#endregion Item
	bool IDocumentWindow.DrawBorders
	{
		get
		{
			return _docControl.DrawBorders;
		}
		set
		{
			_docControl.DrawBorders = value;
		}
	}
	#endregion IDocumentWindow implementation

	#region IManagedWindow members
	public void OnViewOpen(IDocumentView view)
	{
		_docControl.AddView(view);
	}

	public void CloseView(IDocumentView view)
	{
		_docControl.RemoveView(view);
	}

	/// <summary>
	/// Call when the Modified, Readonly etc flags have changed inside the document.
	/// </summary>
	public void OnDocumentStateChanged()
	{
		// The name is clipped to the tab area and gets "*" when modified, e.g. "Main.cs" becomes
		// "Main.cs*". File-format documents show their moniker, plus a read-only note when
		// read-only, as the tooltip.
		string docName         = InstanceCounter.ClipText(_doc.Name, GetTabbedGroups());
		if (_doc.Modified)
			docName += "*";
		_tabPage.Title         = EncodingDetector.Normalize(docName);
		if (_doc is IPersistFileFormat)
			_tabPage.ToolTip       = _doc.Moniker + (_doc.ReadOnly ? " " + ShellSR.CaptionReadOnly : string.Empty);
		else
			_tabPage.ToolTip       = _doc.Name;
		this.UpdateImage();
		_windowManager.GetHost().RefreshWindowList();
	}

	public void OnDocumentClosed()
	{
		// The active view's UI context is deactivated before the tab page is torn down.
		if (((IDocumentWindow)this).ActiveView != null)
			ServiceManager.UIContexts.SetUIContextActive(((IDocumentWindow)this).ActiveView.UIContext, false);
		DestroyTabPage();
		_windowManager.RemoveWindow(this);
		// If a tool window holds focus and this was the active document, the first document window
		// in the recent-window list becomes the active document.
		if (_windowManager.ActiveWindow is IToolWindow && ((IDocumentWindow)this).Document == ServiceManager.Documents.ActiveDocument)
		{
			foreach (IWindow wnd in _windowManager.GetRecentWindows())
			{
				if (wnd is IDocumentWindow)
				{
					ServiceManager.Documents.ActiveDocument = ((IDocumentWindow)wnd).Document;
					break;
				}
			}
		}
	}
	#endregion IManagedWindow members

	public override void Close()
	{
		// Closing goes through the document service with default save options rather than tearing
		// down the window here.
		ServiceManager.Documents.CloseDocuments(new IDocument[] { _doc }, SaveOptions.Default);
	}
	void IWindow.Close()
	{
		Close();
	}

	public void SwapViews(IDocumentView oldView, IDocumentView newView)
	{
		_docControl.SwapViews(oldView, newView);
	}

	private void UpdateImage()
	{
		//update the document image if we can.
		int i = _doc.ImageId;
		// A negative ImageId leaves the tab's current image unchanged.
		if (i >= 0)
			_tabPage.Image = ServiceManager.Images.GetImage(i);
	}

	private void _documentPage_GotFocus(object sender, System.EventArgs e)
	{
		if (_windowManager.ActiveWindow != this)
			Activate();
	}

	#region Fields
	private IDocument          _doc;
	private DocumentViewHost   _docControl;
	private EventHandler       _pageGotFocus;
	#endregion Fields
}
#endregion Class DocumentWindow
