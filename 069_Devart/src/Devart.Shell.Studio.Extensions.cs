/*
 * Wraps tool windows and document windows so they can be shown in a docking and tabbed layout.
 * DockingToolWindow puts a placeholder Control inside a DotNetMagic Content that is registered
 * with the DockingManager. The real hosted control is created lazily from an owner module, either
 * when the placeholder becomes visible or when HostedControl is read. Depending on the base
 * IsDocked state and the linkable flag, the window shows either through the docking manager or as
 * a tab page in the active TabbedGroups leaf. Tool windows that share one id are chained through
 * previous/next links. DocumentWindow hosts a document's views in a tab page and refreshes its
 * title, tooltip and icon whenever the document's state changes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;
using Devart.Shell;

#region DockingToolWindow

/// <summary>
/// Class to represent a ToolWindow object.
/// </summary>
internal sealed class DockingToolWindow : DockableWindowBase, IWindowState
{

	#region Construction & Destruction
	/// <summary>
	/// Builds the placeholder Control and its Content, and registers both with the docking manager.
	/// It then appends this window to the end of the chain of tool windows that share the same id.
	/// </summary>
	public DockingToolWindow(
		WindowManager manager, 
		Guid id, 
		string caption, 
		Image icon) : base(manager)
	{
		// When the manager has no docking manager, no Content is created, so content stays null
		// for the life of the window.
		dockingManager = (DockingManager)manager.DockingManager;
		toolWindowId = id;
		this.icon = icon;

		// Create the Content stuff
		if(dockingManager != null)
		{
			// The delegates are kept in fields so that Dispose can unsubscribe exactly the
			// instances that CheckCreateControl subscribed.
			activatedHandler = new EventHandler(ActivatedHandler);
			floatingSizeHandler = new EventHandler(SizeChangedHandler);

			// The placeholder stays empty until CheckCreateControl adds the hosted control to it.
			// Its GotFocus handler forwards focus to that control, and its VisibleChanged handler
			// triggers the lazy creation.
			Control control = new Control();
			control.TabStop = false;
			control.GotFocus += new EventHandler(ControlGotFocus);
			control.VisibleChanged += new EventHandler(VisibleChangedHandler);

			content = new Content(dockingManager, control, caption);
			content.PropertyChanged += new Content.PropChangeHandler(ContentPropChangedHandler);
			// Set the unique name for the content (used to save its state)
			content.UniqueName = id.ToString("B").ToUpper();
			// Associate the image with the content so AutoHideBar can display it
			if(icon != null)
			{
				// The icon is appended to the manager's shared image list, so its index is
				// Count-1. For example, if the list already holds 3 images, the icon lands at
				// index 3.
				content.ImageList = manager.ImageList;
				manager.ImageList.Images.Add(icon);
				content.ImageIndex = manager.ImageList.Images.Count-1;
			}

			// Add the content immediately to the DockingManager (also adds it to the Form)
			dockingManager.Contents.Add(content);
			
			// Set the tag in the Content to link us back to parent class
			content.Tag = this;
		}

		//Looking for last window with the same id
		DockingToolWindow last = null;
		// Takes the first window in the manager that reports this id. The loop breaks at the first
		// match, so later matches are ignored.
		foreach(IWindow window in manager)
			if((window  is IToolWindow)&&
				(((IToolWindow)window).Id == id))
			{
				last = window as DockingToolWindow;
				break;
			}

		//Insert wnd in list
		if(last != null)
		{
			// Walks to the tail of the chain so the new window is added at the end. For example,
			// with chain A->B and a new window C: the walk goes A to B, then sets B.next=C and
			// C.prev=B.
			for(;last.nextWindow != null; last = last.nextWindow);
			last.nextWindow = this;
			previousWindow = last;
		}
	}

	/// <summary>
	/// Records the owner module id. Without it, moduleId stays empty and CheckCreateControl never
	/// asks a module for a control.
	/// </summary>
	public DockingToolWindow(
		WindowManager manager, 
		Guid id,
		Guid ownerModuleId, 
		string caption, 
		Image icon) : this(manager, id,  caption, icon)
	{
		moduleId = ownerModuleId;
	}
	#endregion

	#region Implement

	/// <summary>
	/// Detaches the activation and floating-size handlers before disposing the hosted control, then
	/// disposes the icon and clears the remaining references.
	/// </summary>
	public override void Dispose()
	{
		DisposeTabPageBackground();

		if(hostedControl != null)
		{
			((IToolWindowControl)hostedControl).Window = null;
			((IToolWindowControl)hostedControl).Activated -= activatedHandler;
			((IToolWindowControl)hostedControl).FloatingSizeChanged -= floatingSizeHandler;
			hostedControl.Dispose();
			hostedControl = null;
		}

		if(icon != null)
		{
			icon.Dispose();
			icon = null;
		}
		dockingManager = null;
		tabPage = null;
		toolWindowId = Guid.Empty;
		content = null;
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Reads and writes the Content title directly, so content must exist.
	/// </summary>
	public override string Caption
	{
		get{return content.Title;}
		set{content.Title = value;}
	}

	/// <summary>
	/// While docked, the window counts as visible if its Content is visible. Otherwise it counts as
	/// visible only if its tab page exists and is parented in the tabbed layout.
	/// </summary>
	public override bool Visible
	{
		get
		{
			if(IsDocked)
				return (content != null && content.Visible == true);
			else
				return tabPage != null && ((Control)tabPage).Parent != null; // as floating (not drocking) window
		}
		set
		{
			// Does nothing when the state already matches or when there is no docking manager.
			if(Visible == value || dockingManager == null) return;

			if(IsDocked)
			{
				if(value)
					dockingManager.ShowContent(content);
				else
					dockingManager.HideContent(content);
			}
			else  // as floating (not docking) window
			{
				if(value)
					SetVisible();
				else
					SetInvisible();
			}
		}
	}

	/// <summary>
	/// If the window is already active, only ActivationProcess runs again. When docked, the window
	/// is shown first; if it really became visible, it is slid out of auto-hide, brought to front
	/// and registered as active. If not, the active window is cleared. When undocked, the tab page
	/// is shown if needed and the base activation follows.
	/// </summary>
	public override void ActivateWindow()
	{
		if(windowManager.ActiveWindow != this)
		{
			if(IsDocked)
			{
				Visible = true;
				if(Visible)
				{
					HandleActivation(true);
					content.BringToFront();
					ActivationProcess();
					windowManager.SetActiveWindow(this);
					return;
				}
				windowManager.SetActiveWindow(null);
				return;
			}

			if(! Visible)
				SetVisible();
			if(Visible)
				base.Activate();
		}
		else
			ActivationProcess();
	}

	/// <summary>
	/// If an auto-hide tab stub exists, it is slid out through a hover without taking focus.
	/// Otherwise the base ShowNoActivate is used.
	/// </summary>
	public override void ShowWithoutActivation()
	{
		if(! HandleActivation(false))
			base.ShowNoActivate();
	}

	/// <summary>
	/// Hides the window first. It is unlinked and removed from the manager only when it has a
	/// neighbour in its id chain, so a window alone in its chain stays registered. The hosted
	/// control is told about the close only if it was ever created.
	/// </summary>
	public override void Close()
	{
		SetInvisible();
		if(nextWindow != null || previousWindow != null)
		{
			if(previousWindow != null) previousWindow.nextWindow = nextWindow;
			if(nextWindow != null) nextWindow.previousWindow = previousWindow;
			windowManager.RemoveWindow(this);
		}

		if(hostedControl != null)
			((IToolWindowControl)hostedControl).OnToolWindowClosed();
	}
	#endregion

	#region Class data
	/// <summary>
	/// The setter toggles only when the current state differs, because ToggleContentAutoHide flips
	/// the state rather than setting it.
	/// </summary>
	bool IToolWindow.AutoHides
	{
		get{ return IsDocked && (content != null ? content.IsAutoHidden : false);}
		set
		{
			if(content != null)
				if(IsDocked && content.IsAutoHidden != value)
					dockingManager.ToggleContentAutoHide(content);
		}
	}

	Image IToolWindow.Icon
	{
		get{return icon;}
	}

	/// <summary>
	/// Gets the identifier associated with this content, used to uniquely identify it.
	/// </summary>
	Guid IToolWindow.Id
	{
		get{return toolWindowId;}
	}

	bool IToolWindow.IsControlCreated
	{
		get{ return hostedControl != null;}
	}

	bool IToolWindow.IsFloating
	{
		get{ return content != null && !content.IsDocked;}
		// The setter ignores the value; floating state follows only the Content.
		set{}
	}

	Control IToolWindow.HostedControl
	{
		// Creates the control on demand. The result is null if there is no module id or if
		// creation failed earlier.
		get{CheckCreateControl(); return hostedControl;}
	}

	public bool Suppressed
	{
		get{return suppressed;}
		set{suppressed = value;}
	}

	/// <summary>
	/// Gets/Sets whether the IToolWindow goes on the ToolWindow repository
	/// </summary>
	bool IToolWindow.Linkable
	{
		get{ return isLinkable;}
		// Captures visibility and active state before moving the Content in or out of the docking
		// manager, then restores both after the new flag is stored.
		set
		{
			if(isLinkable != value)
			{
				if(dockingManager != null)
				{
					bool wasVisible = Visible;
					bool wasActive = (windowManager.ActiveWindow == this);

					if((isLinkable))
					{
						dockingManager.Contents.Remove(content);
					}
					else
					{
						SetInvisible();
						content.Control.Dock = DockStyle.None;
						dockingManager.Contents.Add(content);
					}
					// Store new state
					isLinkable = value;

					if(wasVisible)
						Visible = true;
					if(wasActive)
						Activate();
				}
			}
		}
	}

	public Guid ModuleId
	{
		get{return moduleId;}
	}

	string IToolWindow.FullCaption
	{
		get
		{
			if(content != null)
				return content.FullTitle;
			else
				return String.Empty;
		}
		set
		{
			if(content != null)
				content.FullTitle = value;
		}
	}

	#endregion

	#region Members
	internal Content Content
	{
		get{return content;}
	}

	public DockingManager DockManager
	{
		get{return dockingManager;}
	}

	public string UniqueName
	{
		get
		{
			if(content != null)
				return content.UniqueName;
			else
				return String.Empty;
		}
	}

	public DockingToolWindow PreviousWindow
	{
		get{ return previousWindow;}
	}

	public DockingToolWindow NextWindow
	{
		get{ return nextWindow;}
	}

	#region IWindow realization

	WindowVisibility IToolWindow.DefaultVisibility
	{
		get { return defaultVisibility; }
		set { defaultVisibility = value; }
	}
	#endregion IWindow realization

	/// <summary>
	/// SetInvisible runs before the flag changes, so the non-linked path removes the tab page. The
	/// Content is then added hidden, with the suppression counter raised around Add so the docking
	/// manager raises no visibility events. Raising and lowering the counter by one allows nesting.
	/// </summary>
	public void EnableLinking()
	{
		if(isLinkable)
			return;
		SetInvisible();
		isLinkable = true;
		content.Control.Dock = DockStyle.None;
		content.Visible = false;
		dockingManager.SurpressVisibleEvents += 1;
		dockingManager.Contents.Add(content);
		dockingManager.SurpressVisibleEvents -= 1;
	}

	/// <summary>
	/// SetInvisible runs while isLinkable is still true, so it hides through the docking manager.
	/// Only after the Content is removed is the flag cleared.
	/// </summary>
	public void DisableLinking()
	{
		if(! isLinkable)
			return;
		dockingManager.SurpressVisibleEvents += 1;
		SetInvisible();
		dockingManager.Contents.Remove(content);
		dockingManager.SurpressVisibleEvents -= 1;
		isLinkable = false;
	}

	#region Fields
	private Guid moduleId = Guid.Empty;
	/// <summary>
	/// Starts as true, matching the constructor adding the Content to the docking manager.
	/// </summary>
	private bool isLinkable = true;
	private WindowVisibility defaultVisibility = WindowVisibility.Visible;
	private DockingManager dockingManager = null;
	private Guid toolWindowId = Guid.Empty;
	private Image icon = null;
	private EventHandler activatedHandler = null;
	private EventHandler floatingSizeHandler = null;
	private Content content = null;
	/// <summary>
	/// Together with nextWindow, forms a doubly linked chain of tool windows that share one id.
	/// </summary>
	private DockingToolWindow previousWindow = null;
	private DockingToolWindow nextWindow = null;
	private Control hostedControl = null;
	private bool suppressed = false;
	//true if the tool window could not be instantiated; see CheckCreateControl()
	private bool controlFailed = false;
	private bool creatingControl = false; // Possibility of re-entrant CheckCreateControl
	#endregion

	#region Methods
	/// <summary>
	/// A linkable window is hidden through the docking manager. Otherwise the placeholder is
	/// removed from the tab page (only when a hosted control exists), the tab page is removed, and
	/// the manager is notified. An already hidden window is left alone.
	/// </summary>
	private void SetInvisible()
	{
		if(isLinkable)
		{
			dockingManager.HideContent(content);
			return;
		}
		if(! Visible)
			return;

		if(hostedControl != null)
			((Control)tabPage).Controls.Remove(content.Control);
		RemoveTabPage();
		windowManager.OnWindowHidden(this);
	}

	//Create tool window tab page and show it
	private void SetVisible()
	{
		// The tab page is built once and reused on later shows. Its image comes from the Content's
		// image list entry.
		if(tabPage == null)
		{
			tabPage = new Crownwood.DotNetMagic.Controls.TabPage(content.FullTitle);
			((Control)tabPage).Tag = this;
			tabPage.ImageList = content.ImageList;
			tabPage.ImageIndex = content.ImageIndex;
			UpdateTabs();
		}
		// The hosted control is created before the placeholder is parented, so the tab shows a
		// filled control.
		CheckCreateControl();
		((Control)tabPage).Controls.Add(content.Control);
		content.Control.Visible = true;
		content.Control.Dock = DockStyle.Fill;
		content.Control.Refresh();
		// Inserts the tab at index 0 of the active leaf, so it becomes the first tab.
		TabbedGroups.ActiveLeaf.TabPages.Insert(0, tabPage);
		((Control)TabbedGroups).Visible = true;
	}

	/// <summary>
	/// Guards three ways: a control that already exists, an earlier failure, and re-entry. With an
	/// empty module id, hostedControl stays null and controlFailed stays false, so later calls try
	/// again. Any exception, including a missing module or a null control, is reported through
	/// ServiceManager.HandleException and stops all further attempts. The finally block clears
	/// creatingControl even on failure.
	/// </summary>
	private void CheckCreateControl()
	{
		// Check if we still need to instantiate the control
		if(hostedControl == null && (! controlFailed))
		{
			// Prevent re-entrancy
			if(creatingControl) return;
			creatingControl = true;

			try
			{
				// Only if we have a non-empty id
				if(moduleId != Guid.Empty)
				{
					// Get the owner module using the GUID
					IModule owner = ServiceManager.Modules.LoadModule(moduleId);
					if(owner == null)
						throw new OperationAbortedException();
					
					// Ask the owner module to create the control
					hostedControl = (Control)owner.CreateToolWindowControl(toolWindowId);

					if(hostedControl == null)
					{
						throw new MessageException(
							String.Format(
							CultureInfo.CurrentCulture, 
							"Failed to initialize tool window \"{0}\".", Caption));
					}
				}				

				if(hostedControl == null) return;
				hostedControl.TabStop = true;
				((IToolWindowControl)hostedControl).Window = this;
				((IToolWindowControl)hostedControl).Activated += activatedHandler;
				((IToolWindowControl)hostedControl).FloatingSizeChanged += floatingSizeHandler;
				hostedControl.Dock = DockStyle.Fill;
				// The placeholder is named after the hosted control; for example, a hosted control
				// named Output gives ccOutput.
				content.Control.Name = "cc" + hostedControl.Name;
				content.Control.Controls.Add(hostedControl);
			}
			catch(Exception e)
			{
				// Catch, and display the exception to the user
				ServiceManager.HandleException(this, e);
				// No point attempting to create this again
				controlFailed = true;
			}
			finally
			{
				creatingControl = false;
			}
		}
	}

	/// <summary>
	/// When the Content sits inside a parent window content, focus goes to that window's first
	/// detail. Otherwise, an undocked window is made visible as a tab and activated.
	/// </summary>
	private void ActivationProcess()
	{
		if(content.ParentWindowContent != null)
		{
			((Window)content.ParentWindowContent).WindowDetailGotFocus(((Window)content.ParentWindowContent).WindowDetails[0]);
			return;
		}

		if(! IsDocked)
		{
			if(! Visible)
				SetVisible();
			base.Activate();
		}
	}

	/// <summary>
	/// Focus reaches the hosted control only after its handle exists, since the placeholder itself
	/// has no tab stop.
	/// </summary>
	private void ControlGotFocus(object sender, EventArgs ea)
	{
		if(hostedControl != null && hostedControl.IsHandleCreated)
			hostedControl.Focus();
	}

	/// <summary>
	/// Creates the control lazily on first visibility. This is skipped at design time and while the
	/// window manager is closing.
	/// </summary>
	private void VisibleChangedHandler(object sender, System.EventArgs e)
	{
		if(! DesignModeChecker.IsDesignMode() && (sender as Control).Visible && ! windowManager.IsClosing)
			CheckCreateControl();
	}

	private void ActivatedHandler(object sender, System.EventArgs e)
	{
		if(windowManager.ActiveWindow != this)
			ActivationProcess();
	}

	/// <summary>
	/// Stores the floating size only when the control reports a non-empty size. windowManager must
	/// be a DockingWindowManager here.
	/// </summary>
	private void SizeChangedHandler(object sender, System.EventArgs e)
	{
		IToolWindowControl ctl = sender as IToolWindowControl;
		if(ctl != null)
		{
			if(ctl.FloatingSize != Size.Empty)
				((DockingWindowManager)windowManager).SaveFloatSize(this, ctl.FloatingSize);
		}
	}

	/// <summary>
	/// Returns true only when an auto-hide stub and its page were found and driven. A click
	/// (activate true) slides the page out and activates it; a hover (activate false) only shows
	/// it.
	/// </summary>
	private bool HandleActivation(bool activate)
	{
		if(! CanAutoHide || content == null || content.AutoHidePanel == null)
			return false;

		// Get the AutoHidden TabStub relating to the tool window
		TabStub tabStub = content.AutoHidePanel.TabStubForContent(content);

		// Get the associated TabPage for the AutoHiden tabStrip
		Crownwood.DotNetMagic.Controls.TabPage page = content.AutoHidePanel.TabPageForContent(content);
		if(tabStub == null || page == null)
			return false;

		// Forces in and out of hiding
		if(activate)
			content.AutoHidePanel.OnPageClicked(tabStub, tabStub.TabPages.IndexOf(page));
		else
			content.AutoHidePanel.OnPageOver(tabStub, tabStub.TabPages.IndexOf(page));

		return true;
	}

	/// <summary>
	/// Reacts only to FullTitle changes, and only after a tab page exists. The tab title is
	/// formatted for the tab strip, while the tooltip and the Caption keep the full title.
	/// </summary>
	private void ContentPropChangedHandler(Content sender, Content.Property prop)
	{
		if(tabPage != null && prop == Content.Property.FullTitle)
		{
			tabPage.Title = CaptionFormatter.Format(sender.FullTitle, (Control)TabbedGroups);
			Caption = sender.FullTitle;
			tabPage.ToolTip = sender.FullTitle;
			windowManager.Frame.UpdateMdiWindows();
		}
	}

	#endregion
	#endregion
}
#endregion

#region DocumentWindow

/// <summary>
/// Shows one document as a tab page that contains a DocumentViewHost with the document's views.
/// </summary>
internal sealed class DocumentWindow : DockableWindowBase, IDocumentWindow
{
	/// <summary>
	/// Sets the document's back-reference to this window before the tab is titled. Views are added
	/// inside SetUpdating(true) with a finally block, so updating is always switched back on. Only
	/// visible views that have a control are added, and the one named by InitialView becomes
	/// active.
	/// </summary>
	public DocumentWindow(WindowManager manager, IDocument doc) : base(manager)
	{
		document = doc;
		doc.Window = this;

		// Create corresponding TabPage
		tabPage = new Crownwood.DotNetMagic.Controls.TabPage();
		UpdateTabs();
		OnDocumentStateChanged();

		((Control)tabPage).Tag = this;
		viewHost = new DocumentViewHost(doc);
		viewHost.TabStop = true;
		activatedHandler = new EventHandler(HandleActivated);
		viewHost.SetUpdating(true);
		try
		{
			for(int i = 0; i < doc.Views.Count; ++i)
			{
				IDocumentView view = doc.Views[i];
				if(view.Visible && view.Control != null)
				{
					viewHost.AddView(view);
					if(doc.InitialView == view.Name)
						viewHost.ActivateView(view);
				}
			}
		}
		finally
		{
			viewHost.SetUpdating(false);
		}
		((Control)tabPage).Controls.Add(viewHost);
		UpdateIcon();

		// If the leaf had no pages, page selection is turned off while inserting; afterwards it is
		// turned back on whenever it is off.
		Crownwood.DotNetMagic.Controls.TabControl tabControl = TabbedGroups.ActiveLeaf.TabControl;
		if(tabControl.TabPages.Count == 0)
			tabControl.EnableSelectPage = false;
		TabbedGroups.ActiveLeaf.TabPages.Insert(0, tabPage);
		if(! tabControl.EnableSelectPage)
			tabControl.EnableSelectPage = true;
	}
	#region Implement

	/// <summary>
	/// Disposes the view host and the tab page, then drops the document reference.
	/// </summary>
	public override void Dispose()
	{
		DisposeTabPageBackground();

		viewHost.Dispose();
		tabPage.Dispose();
		document = null;

		viewHost = null;
		tabPage = null;
		GC.SuppressFinalize(this);
	}

	public override string Caption
	{
		// Returns the tab title, which includes the modified marker set by OnDocumentStateChanged.
		get{return tabPage.Title;}
		set
		{
			// Does nothing - caption built from IDocument.Name
		}
	}
	
	public override bool Visible
	{
		get{return tabPage.Visible;}
		set{tabPage.Visible = value;}
	}
	#endregion

	#region Class data
	IDocument IDocumentWindow.Document
	{
		get{return document;}
	}

	IDocumentView IDocumentWindow.ActiveView
	{
		get{return viewHost.ActiveView;}
		// Rejects null. A view that is hidden or has no control is opened through the document
		// before it is activated.
		set
		{
			if(viewHost.ActiveView != value)
			{
				if(value == null)
					throw new ArgumentException("The active document view cannot be NULL.", "value");
				
				if(!value.Visible || value.Control == null)
					document.OpenView(value);

				viewHost.ActivateView(value);
			}
		}
	}

	IHierarchy IDocumentWindow.Hierarchy
	{
		get{return document.Hierarchy;}
	}

	INode IDocumentWindow.Item
	{
		get{return document.Item;}
	}
	#endregion

	#region Methods
	public void OnViewOpen(IDocumentView view)
	{
		viewHost.AddView(view);
	}

	public void CloseView(IDocumentView view)
	{
		viewHost.RemoveView(view);
	}

	/// <summary>
	/// For example, a formatted name Form1.cs on a modified document becomes Form1.cs* before
	/// ampersands are cut. File-format documents show their moniker in the tooltip, plus a
	/// read-only marker when needed; other documents show their name.
	/// </summary>
	public void OnDocumentStateChanged()
	{
		string caption = CaptionFormatter.Format(document.Name, (Control)TabbedGroups);
		if(document.Modified)
		{
			caption += "*";
		}
		
		tabPage.Title = TempPathHelper.CutAmpersand(caption);

		if(document is IPersistFileFormat)
			tabPage.ToolTip = document.Moniker + (document.ReadOnly ? " " + ShellSR.CaptionReadOnly : string.Empty);
		else
			tabPage.ToolTip = document.Name;

		UpdateIcon();
		windowManager.Frame.UpdateMdiWindows();
	}

	/// <summary>
	/// Deactivates the command bar context of the active view, removes the tab and deregisters the
	/// window. If a tool window holds focus and this was the active document, the first remaining
	/// document window becomes active.
	/// </summary>
	public void OnDocumentClosed()
	{
		if(((IDocumentWindow)this).ActiveView != null)
			ServiceManager.CommandBars.SetUIContextActive(((IDocumentWindow)this).ActiveView.CommandBarContext, false);
		
		// Remove tab page associated
		RemoveTabPage();
		windowManager.RemoveWindow(this);
		
		// Check the tool window still has focus
		if(windowManager.ActiveWindow is IToolWindow && ((IDocumentWindow)this).Document == ServiceManager.Documents.ActiveDocument)
		{
			// Set first doc in the list with the focus
			foreach(IWindow wnd in windowManager.Windows)
			{
				if(wnd is IDocumentWindow)
				{
					IDocument doc = ((IDocumentWindow)wnd).Document;
					ServiceManager.Documents.ActiveDocument = doc;
					break;
				}
			}
		}
	}

	public override void Close()
	{
		// Closing goes through the documents service, which prompts to save changes.
		ServiceManager.Documents.CloseDocuments(new IDocument[] {document}, SaveOptions.PromptToSave);
	}

	private void UpdateIcon()
	{
		int imageId = document.ImageId;
		// A negative image id leaves the current tab image unchanged.
		if (imageId >= 0)
			tabPage.Image = ServiceManager.Images.GetImage(imageId);
	}

	private void HandleActivated(object sender, System.EventArgs ea)
	{
		// Activates this window only when it is not already the active one.
		if(windowManager.ActiveWindow != this)
			Activate();
	}
	#endregion
	#region Fields
	private DocumentViewHost viewHost = null;
	private EventHandler activatedHandler = null;
	private IDocument document = null;
	#endregion
}
#endregion
