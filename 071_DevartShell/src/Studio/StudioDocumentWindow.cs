/*
 * Hosts shell documents and tool windows inside DevExpress UI, both as StudioWindow subclasses
 * tied to a StudioWindowService. StudioDocumentWindow adds a DocumentHostControl to the tabbed
 * document view and stores itself in the native document's Tag. It rebuilds the tab caption,
 * tooltip and image from the IDocument in OnDocumentStateChanged, which AssignDocument calls.
 * StudioToolWindow creates a hidden dock panel that holds an empty placeholder control, and loads
 * the real control from its module only when that placeholder becomes visible or HostedControl is
 * read. Tool windows that share an id are chained into a doubly linked list, and dock panel events
 * update the remembered default visibility and auto-hide flags.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Wizard;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using fE2I;

namespace Devart.Shell.Studio {
	/// <summary>
	/// Every member reads through document and nativeDocument, so once Dispose has set them to null
	/// only the trace path in OnDocumentStateChanged expects to be reached.
	/// </summary>
	internal sealed class StudioDocumentWindow : StudioWindow, IDocumentWindow {
		private DocumentHostControl documentHostControl;
		private IDocument document;
		private Document nativeDocument;

		public StudioDocumentWindow(StudioWindowService windows, IDocument document)
			: base(windows) {
			documentHostControl = new DocumentHostControl();
			documentHostControl.TabStop = true;
			documentHostControl.SupressRedraw();

			// AddDocument and the setup of image, float size and handler are batched between
			// BeginUpdate and EndUpdate, and the finally block ends the update even if AddDocument
			// throws.
			documentManager.View.BeginUpdate();
			try {
				this.nativeDocument = documentManager.View.Controller.AddDocument(documentHostControl) as Document;
				nativeDocument.Image = null;
				nativeDocument.FloatSize = new Size(1024, 768);
				// A tab can move to another parent, and UpdateCaption picks a short or full
				// caption depending on whether a parent exists, so a parent change must recompute
				// it.
				nativeDocument.ParentChanged += NativeDocument_ParentChanged;
			} finally {
				documentManager.View.EndUpdate();
			}

			// Through Tag, code that walks the view's documents, such as OnDocumentClosed, maps a
			// DevExpress document back to its IDocumentWindow.
			nativeDocument.Tag = this;
			// AssignDocument runs last because its state refresh writes Caption and Tooltip
			// through nativeDocument, which must exist by then.
			AssignDocument(document);
		}

		/// <summary>
		/// Both strings are kept only so a state change that arrives after Dispose can log which
		/// document was involved and where it was disposed.
		/// </summary>
		string disposeStackTrace = string.Empty;
		string documentMoniker = string.Empty;
		public override void Dispose() {
			// The moniker is read here while document is still set, because it is set to null
			// further down.
			disposeStackTrace = string.Format("{0}\r\n{1}", document.Moniker, Environment.StackTrace);
			// The handler is removed first, so closing the tab cannot call UpdateCaption on a
			// window whose fields are being cleared.
			nativeDocument.ParentChanged -= NativeDocument_ParentChanged;
			documentHostControl.Enabled = false;
			((StudioTabbedViewController)documentManager.View.Controller).Close(nativeDocument, false);
			documentHostControl.Dispose();
			nativeDocument.Dispose();
			document = null;
			documentHostControl = null;
			nativeDocument = null;
			GC.SuppressFinalize(this);
		}

		public override string Caption {
			get { return nativeDocument.Caption; }
			set { nativeDocument.Caption = value; }
		}

		public string Tooltip {
			get { return nativeDocument.Tooltip; }
		}

		/// <summary>
		/// A floating document counts as visible when its form is visible, and a docked one only
		/// when it is the selected tab. A background tab therefore reads as not visible.
		/// </summary>
		public override bool Visible {
			get {
				if (nativeDocument.IsFloating)
					return nativeDocument.Form.Visible;
				return nativeDocument.IsSelected;
			}
			set { InternalShow(true); }
		}

		public Document NativeDocument {
			get { return nativeDocument; }
		}

		public IDocument Document {
			get { return document; }
		}

		public IDocumentView ActiveView {
			get { return documentHostControl.ActiveView; }
			// Assigning the current view does nothing, and null throws ArgumentException. A view
			// that is hidden or has no control yet is first opened through the document, so the
			// host receives a view that has a control.
			set {
				if (documentHostControl.ActiveView != value) {
					if (value == null)
						throw new ArgumentException("The active document view cannot be NULL.", "value");
					if (!value.Visible || value.Control == null)
						document.OpenView(value);
					documentHostControl.ActiveView = value;
				}
			}
		}

		public IHierarchy Hierarchy {
			get { return document.Hierarchy; }
		}

		public INode Item {
			get { return document.Item; }
		}

		internal ICommandTarget CommandTargetControl {
			get { return documentHostControl; }
		}

		/// <summary>
		/// The active view is read before activation and assigned back in finally, so the view that
		/// was selected survives activation even if Activate throws. The activate flag is not used
		/// here.
		/// </summary>
		protected override void InternalShow(bool activate) {
			IDocumentView currentActiveView = ActiveView;
			try {
				((StudioDocumentManager)documentManager).Activate(nativeDocument);
				// The window becomes the service's active window only while it still has a native
				// document.
				if (nativeDocument != null)
					windows.ActiveWindow = this;
			} finally {
				if (currentActiveView != null)
					ActiveView = currentActiveView;
			}
		}

		public void OpenView(IDocumentView view) {
			documentHostControl.OpenView(view);
		}

		public void CloseView(IDocumentView view) {
			documentHostControl.CloseView(view);
		}

		public void OnDocumentStateChanged() {
			// After Dispose, document is null: this line logs the disposal stack and moniker, and
			// then the guard below throws.
			if (document == null)
				Tracer.WriteInfoLine("StudioDocumentWindow.OnDocumentStateChanged\r\n {0}\r\nmiss document {1}\r\n", disposeStackTrace, documentMoniker);
			Devart.Guard.ArgumentNotNull(document, "document");
			Devart.Guard.ArgumentNotNull(windows, "windows");
			UpdateCaption();
			LazyLoadDocument doc = document as LazyLoadDocument;
			// The tooltip is chosen in this order: a lazy-load document's own non-empty tooltip;
			// then, for file-format documents, a composed text; otherwise the plain name. For
			// example, a read-only file in category "X" with suffix "S" gives moniker + " " +
			// CaptionReadOnly + " (X) - S".
			if (doc != null && !string.IsNullOrEmpty(doc.Tooltip))
				nativeDocument.Tooltip = doc.Tooltip;
			else if (document is IPersistFileFormat) {
				StringBuilder tooltip = new StringBuilder(document.Moniker);
				if (document.ReadOnly)
					tooltip.Append(" ").Append(ShellSR.CaptionReadOnly);
				// The category name is appended only when the category id is set, the category
				// service is available and it resolves the id.
				if (document.CategoryId != Guid.Empty) {
					ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();
					if (categoryService != null) {
						ICategory category = categoryService.GetCategory(document.CategoryId);
						if (category != null) {
							tooltip.Append(" (").Append(category.Name).Append(")");
						}
					}
				}
				IPropertyProvider documentHost = document as IPropertyProvider;
				// The suffix is used only if the document exposes the named property and its value
				// is non-empty.
				if (documentHost != null && documentHost.IsPropertySupported("DocumentTooltipSuffix")) {
					string suffix = (string)documentHost.GetProperty("DocumentTooltipSuffix");
					if (!string.IsNullOrEmpty(suffix))
						tooltip.Append(" - ").Append(suffix);
				}
				nativeDocument.Tooltip = tooltip.ToString();
			} else
				nativeDocument.Tooltip = document.Name;
			// The tab image and the main form caption both depend on the new state, so they are
			// refreshed after the tooltip.
			UpdateDocumentPageImage();
			Devart.Guard.ArgumentNotNull(windows.MainForm, "windows.MainForm");
			windows.MainForm.UpdateCaption();
		}

		/// <summary>
		/// When the closing document is the active one, its view is handed to SetActiveContext with
		/// false before the tab is removed. If other documents remain, the method walks the view's
		/// activation list and makes the first visible tab that belongs to another document window
		/// the active document. It also sets that window's context when the current active window
		/// cannot take one.
		/// </summary>
		public void OnDocumentClosed() {
			if (ActiveView != null && Document != null && ServiceManager.Documents.ActiveDocument == Document)
				WindowService.SetActiveContext(this, ActiveView, false);
			documentManager.View.Controller.RemoveDocument(nativeDocument);
			windows.Remove(this);
			if (ServiceManager.Documents.Count > 0) {
				StudioTabbedView tabbedView = (StudioTabbedView)documentManager.View;
				for (int i = 0; i < tabbedView.DocumentActivationList.Count; ++i) {
					BaseDocument doc = tabbedView.DocumentActivationList[i];
					if (doc.IsVisible) {
						IDocumentWindow newWindow = doc.Tag as IDocumentWindow;
						if (newWindow != null) {
							// The closing document itself is skipped, since its tab may still
							// appear in the activation list.
							if (newWindow.Document != this.Document) {
								ServiceManager.Documents.ActiveDocument = newWindow.Document;
								if (windows.ActiveWindow != newWindow && !WindowService.CanSetActiveContext(windows.ActiveWindow))
									WindowService.SetActiveContext(newWindow, newWindow.ActiveView, true);
								break;
							}
						}
					}
				}
			}
		}

		public override bool Close() {
			// Closing goes through the document service rather than the view, and returns whatever
			// that call reports.
			return ServiceManager.Documents.CloseDocuments(new IDocument[] { document }, SaveOptions.None);
		}

		public void SwapViews() {
			documentHostControl.SwapMainAndSubView();
		}

		/// <summary>
		/// The document gets this window as its Window back-reference, the moniker is stored for
		/// the post-disposal trace, and the host control is initialized before the state refresh,
		/// which reads the document.
		/// </summary>
		internal void AssignDocument(IDocument newDocument) {
			this.document = newDocument;
			this.document.Window = this;
			documentMoniker = this.document.Moniker;
			documentHostControl.Initialize(this.document);
			OnDocumentStateChanged();
			UpdateDocumentPageImage();
			// For documents that support a split layout, the current active view is passed back to
			// OpenView on the host.
			if (document is ISupportSplittedLayout)
				documentHostControl.OpenView(documentHostControl.ActiveView);
		}

		/// <summary>
		/// With a non-negative image id and a resolvable category, the tab gets a composite image
		/// from the category's image provider and the method returns. Otherwise a non-negative id
		/// clears Image and sets ImageIndex from the image service, and a negative id leaves the
		/// tab image unchanged. For example, ImageId 5 with an empty category id sets ImageIndex to
		/// GetImageIndex(5).
		/// </summary>
		private void UpdateDocumentPageImage() {
			int imageId = document.ImageId;
			Guid categoryId = document.CategoryId;
			if (imageId >= 0 && categoryId != Guid.Empty) {
				ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();
				if (categoryService != null) {
					ICategory category = categoryService.GetCategory(categoryId);
					if (category != null) {
						Image image = ServiceManager.Images.GetImage(imageId);
						image.Tag = imageId;
						nativeDocument.Image = categoryService.GetCategoryImageProviderByCategory(category.Id).GetComplexImage(category, image, ImageLocationType.WindowList);
						return;
					}
				}
			}
			if (imageId >= 0) {
				nativeDocument.Image = null;
				nativeDocument.ImageIndex = ServiceManager.Images.GetImageIndex(imageId);
			}
		}

		private void UpdateCaption() {
			// A tab with a parent gets a name shortened by GetShortCaption against the main form;
			// without a parent the full name is used. A modified "a.sql" becomes "a.sql*" before
			// DuplicateMnemonicChar processes it.
			string newCaption = nativeDocument.Parent != null ? MiscUtils.GetShortCaption(document.Name, windows.MainForm as Control) : document.Name;
			if (document.Modified)
				newCaption += "*";
			Caption = FileUtils.DuplicateMnemonicChar(newCaption);
		}

		private void NativeDocument_ParentChanged(object sender, DocumentEventArgs e) {
			UpdateCaption();
		}
	}


	/// <summary>
	/// Windows with the same id are linked through prevWindow and nextWindow. DockPanel stays null
	/// when the service has no docking manager, and several members then return empty values.
	/// </summary>
	internal sealed class StudioToolWindow : StudioWindow, IStudioToolWindow {
		private DevExpress.XtraBars.Docking.DockManager dockingManager;
		private Guid id;
		private IToolWindowControl hostedControl;
		private Guid moduleId;
		private StudioToolWindow prevWindow, nextWindow;
		/// <summary>
		/// Set after a failed creation; CreateHostedControl returns early from then on, so a
		/// failing module is not asked again.
		/// </summary>
		private bool invalidControl;
		private int imageId = -1;
		/// <summary>
		/// Guards against creation re-entering itself while the module builds the control.
		/// </summary>
		private bool creatingHostedControl;
		/// <summary>
		/// Set from outside while UI contexts change visibility, so UpdateDefaultVisibility does
		/// not record those changes as defaults.
		/// </summary>
		private bool contextVisibleChanging;
		/// <summary>
		/// True only while the Visible setter runs, so panel events raised by Show or
		/// HideImmediately do not overwrite windowAutoHide.
		/// </summary>
		private bool innerVisibleChanging;
		/// <summary>
		/// Remembered defaults: the visibility derived from UI contexts and whether the panel
		/// should auto-hide when shown.
		/// </summary>
		private WindowVisibility windowVisibility = WindowVisibility.Default;
		private bool windowAutoHide;
		/// <summary>
		/// An empty placeholder in the panel; its first transition to visible triggers creation of
		/// the real control.
		/// </summary>
		private Control contentControl;
		private bool disposed = false;

		public StudioToolWindow(StudioWindowService windows, Guid windowId, string caption, int imageId)
			: base(windows) {
			dockingManager = windows.DockingManager;
			id = windowId;
			this.imageId = imageId;
			if (dockingManager != null) {
				contentControl = new Control();
				contentControl.TabStop = false;
				contentControl.GotFocus += contentControl_GotFocus;
				contentControl.VisibleChanged += contentControl_VisibleChanged;

				DockPanel = dockingManager.AddPanel(DevExpress.XtraBars.Docking.DockingStyle.Left);
				DockPanel.Margin = new Padding(0);
				DockPanel.Text = DockPanel.TabText = DockPanel.Header = caption;
				DockPanel.ID = windowId;
				DockPanel.ControlContainer.Controls.Add(contentControl);
				// The panel starts hidden and is shown only through Visible or InternalShow.
				DockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
				if (imageId >= 0) {
					DockPanel.ImageIndex = imageId;
				}
				dockingManager.ActivePanelChanged += dockingManager_ActivePanelChanged;
                DockPanel.Tag = this;
                DockPanel.VisibilityChanged += dockPanel_VisibilityChanged;
			}
			// The new window is appended to the tail of the chain that begins at the first window
			// in the service with the same id.
			StudioToolWindow prevSuitableWindow = null;
			foreach (IWindow window in windows) {
				if (window is IToolWindow && ((IToolWindow)window).Id == windowId) {
					prevSuitableWindow = window as StudioToolWindow;
					break;
				}
			}
			if (prevSuitableWindow != null) {
				while (prevSuitableWindow.nextWindow != null)
					prevSuitableWindow = prevSuitableWindow.nextWindow;
				prevSuitableWindow.nextWindow = this;
				this.prevWindow = prevSuitableWindow;
			}
		}

		public StudioToolWindow(StudioWindowService windows, Guid windowId, Guid moduleId, string caption, int imageId)
			: this(windows, windowId, caption, imageId) {
			this.moduleId = moduleId;
		}

		public override void Dispose() {
			// Set first, so CreateHostedControl cannot start while the object is being torn down.
			disposed = true;
			if (hostedControl != null) {
				hostedControl.Window = null;
				hostedControl.Activated -= ControlActivate;
				hostedControl.FloatingSizeChanged -= floatingSizeChanged;
				IDisposable hostedWindow = hostedControl as IDisposable;
				if (hostedWindow != null)
					hostedWindow.Dispose();
				hostedControl = null;
			}
			if (contentControl != null) {
				contentControl.GotFocus -= contentControl_GotFocus;
				contentControl.VisibleChanged -= contentControl_VisibleChanged;
				contentControl.Dispose();
				contentControl = null;
			}
			// Only the handlers and references are removed here; the dock panel itself is not
			// disposed by this method.
			if (DockPanel != null) {
				dockingManager.ActivePanelChanged -= dockingManager_ActivePanelChanged;
                DockPanel.VisibilityChanged -= dockPanel_VisibilityChanged;
				dockingManager = null;
				DockPanel = null;
			}
			id = Guid.Empty;
			GC.SuppressFinalize(this);
		}

		public override string Caption {
			get {
				if (DockPanel == null)
					return string.Empty;
				return DockPanel.TabText;
			}
			set {
				// Tab text and header are kept equal, and the main form caption is refreshed only
				// when the text actually changes. The setter expects DockPanel to exist.
				if (DockPanel.TabText != value) {
					DockPanel.TabText = value;
					DockPanel.Header = value;
					windows.MainForm.UpdateCaption();
				}
			}
		}

		public DevExpress.XtraBars.Docking.DockPanel DockPanel {
			get;
			private set;
		}

		public override bool Visible {
			get {
				// An auto-hidden panel still counts as visible; only the Hidden state does not.
				return DockPanel != null && DockPanel.Visibility != DevExpress.XtraBars.Docking.DockVisibility.Hidden;
			}
			set {
				innerVisibleChanging = true;
				try {
					if (Visible != value) {
						if (dockingManager != null) {
							// Showing reapplies the remembered auto-hide by switching to AutoHide
							// and collapsing at once. A tabbed panel cannot do this and throws.
							if (value) {
								DockPanel.Show();
								if (windowAutoHide) {
									if (Tabbed)
										throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
									DockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
									DockPanel.HideImmediately();
								}
							} else {
								Hide();
							}
						}
					}
				} finally {
					innerVisibleChanging = false;
				}
			}
		}

		public bool AutoHides {
			get {
				if (Tabbed)
					return false;
				// Because && binds tighter than ||, this reads as (panel is AutoHide) ||
				// windowAutoHide, so the remembered flag alone can make a hidden window report
				// true.
				return DockPanel != null && DockPanel.Visibility == DevExpress.XtraBars.Docking.DockVisibility.AutoHide || windowAutoHide;
			}
			set {
				if (value == AutoHides)
					return;
				// The flag is always stored, but it is applied to the panel only when the window
				// is visible and has a panel; otherwise Visible applies it on the next show.
				windowAutoHide = value;
				if (!Visible)
					return;
				if (DockPanel == null)
					return;
				if (Tabbed)
					throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
				if (windowAutoHide && DockPanel.Visibility == DevExpress.XtraBars.Docking.DockVisibility.AutoHide)
					return;
				if (windowAutoHide)
					DockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
				else
					DockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;
			}
		}

		public Guid Id {
			get { return id; }
		}

		public bool IsControlCreated {
			get { return hostedControl != null; }
		}

		public bool IsFloating {
			get {
				return DockPanel != null && DockPanel.FloatForm != null && !Tabbed;
			}
			set {
			}
		}

		public Control HostedControl {
			get {
				// Reading this property creates the control on demand; it returns null after a
				// failed creation or once the window is disposed.
				CreateHostedControl();
				return hostedControl as Control;
			}
		}

		public bool Tabbed {
			get {
				// Throws through the guard when no panel exists, for example after Dispose.
				Devart.Guard.ArgumentNotNull(DockPanel, "DockPanel, toolwindow : " + id.ToString());
				return DockPanel.DockedAsTabbedDocument;
			}
			set {
				DockPanel.DockedAsTabbedDocument = value;
				// A tabbed panel cannot auto-hide, so the remembered flag is cleared.
				if (value)
					windowAutoHide = false;
			}
		}

		public Guid ModuleId {
			get { return moduleId; }
		}

		public string FullCaption {
			get {
				if (DockPanel != null)
					return DockPanel.Text;
				return string.Empty;
			}
			set {
				if (DockPanel != null)
					DockPanel.Text = value;
			}
		}

		internal bool ContextVisibleChanging {
			get { return contextVisibleChanging; }
			set { contextVisibleChanging = value; }
		}

		public DevExpress.XtraBars.Docking.DockManager DockingManager {
			get {
				return dockingManager;
			}
		}

		public string UniqueName {
			get {
				if (DockPanel != null)
					return DockPanel.ID.ToString();
				return string.Empty;
			}
		}

		public StudioToolWindow PrevWindow {
			get { return prevWindow; }
		}

		public StudioToolWindow NextWindow {
			get { return nextWindow; }
		}

		public WindowVisibility Visibility {
			get { return windowVisibility; }
			set {
				windowVisibility = value;
			}
		}

		public override bool Close() {
			// The hosted control can veto closing. Closing a visible tabbed window records its
			// default visibility. A window that is part of a chain is unlinked and removed from
			// the service, while a lone window stays registered and is only hidden.
			if (hostedControl != null && !hostedControl.OnToolWindowClosing())
				return false;
			bool wasVisible = Visible;
			Hide();
			if (wasVisible && Tabbed)
				UpdateDefaultVisibility();
			if (prevWindow != null || nextWindow != null) {
				if (prevWindow != null)
					prevWindow.nextWindow = nextWindow;
				if (nextWindow != null)
					nextWindow.prevWindow = prevWindow;
				windows.Remove(this);
			}
			if (hostedControl != null)
				hostedControl.OnToolWindowClosed();
			return true;
		}

		internal void DetachHostedControl() {
			// Both controls are removed from the panel's container without being disposed.
			DockPanel.ControlContainer.Controls.Remove(hostedControl as Control);
			DockPanel.ControlContainer.Controls.Remove(contentControl);
		}

		protected override void InternalShow(bool activate) {
			// A control made while the window was hidden is activated here: its placeholder activates only a control that it makes.
			bool shownAfterCreation = activate && hostedControl != null && !Visible;
			base.InternalShow(activate);
			if (activate) {
				DockPanel.Show();
				DockPanel.Focus();
				DockPanel.SelectNextControl(DockPanel, true, true, true, true);
				windows.ActiveWindow = this;
				if (shownAfterCreation)
					hostedControl.OnToolWindowActivated();
			} else {
				// Without activation the panel is shown only if it or its root panel is already in
				// a state other than Hidden.
				if (DockPanel.Visibility != DevExpress.XtraBars.Docking.DockVisibility.Hidden || DockPanel.RootPanel.Visibility != DevExpress.XtraBars.Docking.DockVisibility.Hidden)
					DockPanel.Show();
			}
		}

		private void Hide() {
			// A tool window docked as a tabbed document is found among the document manager's
			// documents by Tag and closed through the view controller; otherwise its dock panel is
			// closed. The service's active window is cleared if it was this one.
			BaseDocument document = null;
			foreach (BaseDocument doc in windows.DocumentManager.View.Documents) {
				if (doc.Tag == this) {
					document = doc;
					break;
				}
			}
			if (document != null) {
				((BaseViewController)documentManager.View.Controller).Close(document, false);
			} else {
				DockPanel.Close();
			}
			if (windows.ActiveWindow == this)
				windows.ActiveWindow = null;
		}

		private void CreateHostedControl() {
			// The method returns early if the control exists, creation failed before, the document
			// manager is disposing or the window is disposed. Creating from a non-UI thread throws
			// and is not caught below.
			if (hostedControl != null || invalidControl || documentManager.IsDisposing || disposed)
				return;
			if (creatingHostedControl)
				return;
			if (ServiceManager.SyncInvoke.InvokeRequired)
				throw new InvalidOperationException("Cross-thread operation not valid: Cannot create ToolWindow Control from alternative thread.");
			creatingHostedControl = true;
			try {
				// An empty module id, a module that does not load, or a module that returns no
				// control all end in the catch block. The error goes to HandleException and
				// invalidControl is set, so the window stays empty.
				IModule module = moduleId != Guid.Empty ? ServiceManager.Modules.LoadModule(moduleId) : null;
				if (module == null)
					throw new OperationCanceledException();
				hostedControl = module.CreateToolWindowControl(id);
				if (hostedControl == null)
					throw new MessageException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Failed to initialize tool window \"{0}\".", this.Caption));
				hostedControl.Window = this;
				hostedControl.Activated += ControlActivate;
				hostedControl.FloatingSizeChanged += floatingSizeChanged;
				Control winControl = hostedControl as Control;
				winControl.Dock = DockStyle.Fill;
				// The control takes the container's size before it is added, so it starts out
				// filling the panel.
				winControl.Size = DockPanel.ControlContainer.Size;
				winControl.TabStop = true;
				DockPanel.ControlContainer.Controls.Add(winControl);
			} catch (Exception exc) {
				ServiceManager.HandleException(this, exc);
				invalidControl = true;
			} finally {
				creatingHostedControl = false;
				// After success the placeholder's VisibleChanged handler is removed, because it
				// exists only to trigger this creation.
				if (!invalidControl)
					contentControl.VisibleChanged -= contentControl_VisibleChanged;
			}
		}

		/// <summary>
		/// A window that is not visible records Visible. A visible window listed by any active UI
		/// context records Default, and a visible window that no active context lists records
		/// Hidden.
		/// </summary>
		private void UpdateDefaultVisibility() {
			if (contextVisibleChanging)
				return;
			bool found = false;
			IUIContextCollection activeContexts = ServiceManager.UIContexts.ActiveContexts;
			if (!Visible) {
				Visibility = WindowVisibility.Visible;
				return;
			}
			foreach (IUIContext context in activeContexts) {
				found = false;
				for (int i = 0; i < context.ToolWindows.Count; ++i) {
					if (context.ToolWindows[i] == this) {
						found = true;
						break;
					}
				}
				if (found)
					break;
			}
			if (found)
				Visibility = WindowVisibility.Default;
			else
				Visibility = WindowVisibility.Hidden;
		}

		private void UpdateDefaultAutoHide() {
			// Only the Visible and AutoHide states change the remembered flag; a Hidden panel
			// leaves it as it was.
			switch (DockPanel.Visibility) {
				case DevExpress.XtraBars.Docking.DockVisibility.Visible:
					windowAutoHide = false;
					break;
				case DevExpress.XtraBars.Docking.DockVisibility.AutoHide:
					windowAutoHide = true;
					break;
			}
		}

		private void UpdateWindowDefaults() {
			// Nothing is recorded while a layout is loading, so restored panel states are not
			// taken as user choices.
			if (!StudioLayoutManager.IsLoading) {
				if (!contextVisibleChanging)
					UpdateDefaultVisibility();
				if (!innerVisibleChanging)
					UpdateDefaultAutoHide();
			}
		}

		private BaseDocument GetDocument() {
			return documentManager.View.Documents.FindFirst(doc => doc.Tag == this);
		}

		/// <summary>
		/// Height becomes the hosted height plus the caption height, while width only grows, and
		/// zero means no preference. For example, FloatingSize 300×200, caption height 20 and
		/// client width 250 give height 220 and width 300.
		/// </summary>
		private void SetFloatingSize() {
			if (hostedControl == null)
				return;
			if (!IsFloating)
				return;
			DevExpress.XtraBars.Docking.FloatForm form = DockPanel.FloatForm;
			if (form != null) {
				Size hostedFloatingSize = hostedControl.FloatingSize;
				if (hostedFloatingSize.Height != 0) {
					form.Height = hostedFloatingSize.Height + form.FloatLayout.CaptionBounds.Height;
				}
				if (hostedFloatingSize.Width != 0) {
					if (form.ClientSize.Width < hostedFloatingSize.Width) {
						form.Width = hostedFloatingSize.Width;
					}
				}
			}
		}

		void contentControl_GotFocus(object sender, EventArgs e) {
			// Focus given to the placeholder is passed to the hosted control once that control has
			// a window handle.
			Control hostedWindow = hostedControl as Control;
			if (hostedWindow != null && hostedWindow.IsHandleCreated)
				hostedWindow.Focus();
		}

		/// <summary>
		/// This is the trigger for lazy creation: it acts only outside layout loading and service
		/// unloading, when the placeholder became visible and no control exists yet. A tabbed panel
		/// creates its control only while it is the active window. A control created while another
		/// window is active is told directly that it was activated.
		/// </summary>
		void contentControl_VisibleChanged(object sender, EventArgs e) {
			if (StudioLayoutManager.IsLoading)
				return;
			if (!(sender as Control).Visible)
				return;
			if (windows.Unloading)
				return;
			if (DockPanel == null)
				return;
			if (hostedControl != null)
				return;
			if (!Tabbed || windows.ActiveWindow == this) {
				CreateHostedControl();
				if (hostedControl != null && (sender as Control).Visible && windows.ActiveWindow != this)
					hostedControl.OnToolWindowActivated();
			}
		}

		private void dockPanel_VisibilityChanged(object sender, DevExpress.XtraBars.Docking.VisibilityChangedEventArgs e) {
			// The docking manager raises this event for all panels, so only events for this
			// window's panel are handled.
			if (e.Panel == DockPanel) {
				UpdateWindowDefaults();
				SetFloatingSize();
			}
		}

		private void dockingManager_ActivePanelChanged(object sender, DevExpress.XtraBars.Docking.ActivePanelChangedEventArgs e) {
			if (e.Panel == DockPanel)
				UpdateWindowDefaults();
		}

		private void ControlActivate(object sender, EventArgs e) {
			// When the hosted control reports activation while another window is active, focus
			// moves into this panel's first control.
			if (windows.ActiveWindow != this) {
				DockPanel.Focus();
				DockPanel.SelectNextControl(DockPanel, true, false, true, true);
			}
		}

		void floatingSizeChanged(object senderControl, EventArgs e) {
			SetFloatingSize();
		}
	}
}
