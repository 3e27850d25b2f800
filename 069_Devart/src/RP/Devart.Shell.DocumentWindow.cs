/*
 * Hosts an IDocument as a tab in the DevExpress document manager. The constructor creates a
 * DocumentView, adds it to the manager's view as a tab Document, tags the tab with this window and
 * then binds the document. SetDocumentInternal links document and window and subscribes only
 * Initialized; OnDocumentInitialized later adds the PropertyChanged and Loaded handlers. Every one
 * of these paths ends in OnDocumentStateChangedInternal, which refreshes the tab caption, image
 * and tooltip. View requests, by id or by instance, are passed to the DocumentView, and Dispose
 * detaches the handlers and closes the tab.
 */
namespace RP
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DevExpress.Utils;
	using DevExpress.XtraBars.Docking;
	using DevExpress.XtraBars.Docking2010.Views;
	using DevExpress.XtraBars.Docking2010.Views.Tabbed;
	using Devart;
	using Devart.Shell;
	using Devart.Shell.Common;
	using Devart.Shell.Common.Utils;
	using Devart.Shell.Core.Interfaces.PropertyBrowser;

	internal sealed class StudioDocumentWindow : WindowDecorator, IDocumentWindow, IPropertyBrowserItemsSource, IWaitable
	{
		/// <summary>
		/// Moniker of the most recently bound document; OnDocumentStateChangedInternal logs it when
		/// Document is missing.
		/// </summary>
		private string lastDataDocumentMoniker = string.Empty;

		public StudioDocumentWindow(WindowCollection windows, IDocument document)
			: base(windows)
		{
			this.documentView = new DocumentView((IDocumentWindow)this)
			{
				Name = Guid.NewGuid().ToString(),
			};

			this.documentView.ActiveViewChanged += new DocumentWindowEventHandler(this.GetCurrentDocumentView);
			this.documentView.Activate += new EventHandler(this.OnActivate);

			this.documentView.TabStop = true;

			// BeginUpdate and EndUpdate bracket the tab creation so the add and the tab settings
			// are applied as one batch; the finally keeps the update calls balanced even if a step
			// throws.
			this.DocumentManager.View.BeginUpdate();
			try {
				this.TabDocument = this.DocumentManager.View.AddDocument(this.documentView) as Document;
				this.TabDocument.Image = null;
				this.TabDocument.FloatSize = new System.Drawing.Size(1024, 768);
				this.TabDocument.ParentChanged += this.OnParentChanged;
			} finally {
				this.DocumentManager.View.EndUpdate();
			}

			// Points the tab back at this window, so code holding only the tab can reach the
			// StudioDocumentWindow.
			this.TabDocument.Tag = this;

			this.SetDocumentInternal(document);
			// Takes one action that subscribes to StyleChanged and one that unsubscribes; the
			// returned handle is kept and disposed first in Dispose.
			this.dockPanelLoadedEvent = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(i => i.StyleChanged += OnVisualStyleChanged, i => i.StyleChanged -= OnVisualStyleChanged);
		}

		public override void Dispose()
		{
			this.dockPanelLoadedEvent?.Dispose();

			// Records the moniker and the call stack at disposal, so a later state change that
			// finds no document can log where the window was disposed.
			this.disposedStackTrace = string.Format("{0}\r\n{1}", this.Document.Moniker, Environment.StackTrace);

			this.TabDocument.ParentChanged -= this.OnParentChanged;
			((BaseViewController)this.DocumentManager.View.Controller).Close(this.TabDocument, false);

			// Detaches the handlers added by SetDocumentInternal and OnDocumentInitialized before
			// the base disposal.
			if (this.Document is IDocumentExtended documentExtended) {
				documentExtended.PropertyChanged -= this.OnDocumentExtendedPropertyChanged;

				documentExtended.Loaded -= this.OnDocumentLoaded;
				documentExtended.Initialized -= this.OnDocumentInitialized;
			}

			base.Dispose();
		}

		public event DocumentWindowEventHandler ActiveViewChanged;

		public event EventHandler Activate;

		public override string Caption
		{
			get { return this.documentView.Text; }
			set
			{
				// Writes only on a real change, so base.Caption is not set again for an identical
				// text.
				if (this.documentView.Text != value) {
					this.documentView.Text = value;
					base.Caption = value;
				}
			}
		}

		public string Tooltip
		{
			get { return this.TabDocument.Tooltip; }
		}

		public override bool Visible
		{
			// A floating tab reports whether its float form is visible, a docked tab reports
			// whether it is selected; the setter ignores assigned values.
			get { return this.TabDocument.IsFloating ? TabDocument.Form.Visible : this.TabDocument.IsSelected; }
			set { }
		}

		public IDocument Document { get; private set; }

		public override IEnumerable<string> Contexts
		{
			get
			{
				// Context strings are deduplicated here: they come from each visible view when the
				// document has more than one view, then from the active view, then from the
				// document.
				var hashSet = new HashSet<string>();

				if (this.Document is IDocumentViewProvider documentViewProvider && documentViewProvider.Views != null) {
					// With a single view the loop is skipped, so that view contributes only as the
					// ActiveView.
					if (documentViewProvider.Views.Count > 1) {
						foreach (IUIContextProvider contextProvider in documentViewProvider.Views) {
							// The foreach casts each view to IUIContextProvider and then to
							// IDocumentView, so a view lacking either interface throws
							// InvalidCastException.
							if (((IDocumentView)contextProvider).Visible) {
								CollectContexts(contextProvider, hashSet);
							}
						}
					}
				}

				if (this.ActiveView != null) {
					CollectContexts(this.ActiveView as IUIContextProvider, hashSet);
				}

				CollectContexts(this.Document as IUIContextProvider, hashSet);

				return hashSet;
			}
		}

		public IDocumentView ActiveView
		{
			get { return this.documentView?.ActiveView; }
		}

		public IDocumentViewCollection Views
		{
			get { return this.documentViewProvider.Views; }
		}

		internal Document TabDocument
		{
			get { return this.tabDocument; }
			set { this.tabDocument = value; }
		}

		public bool IsWaiting
		{
			get { return this.documentView.IsWaiting; }
		}

		public object SelectedObjects
		{
			get
			{
				// The document takes priority over the active view's control; when neither
				// implements the interface, the result is null.
				if (this.Document is IPropertyBrowserItemsSource source)
					return source.SelectedObjects;
				else if (this.ActiveView?.Control is IPropertyBrowserItemsSource viewSource)
					return viewSource.SelectedObjects;
				else
					return null;
			}
		}

		public void BeginWait()
		{
			this.documentView.BeginWait();
		}

		public void EndWait()
		{
			this.documentView.EndWait();
		}

		public void CreateView(string viewId)
		{
			// An id that Find does not match is silently ignored; the same holds for ShowView and
			// CloseView by id.
			var documentView = this.documentViewProvider.Views.Find(viewId);
			if (documentView != null) {
				this.CreateView(documentView);
			}
		}

		public void ShowView(string viewId, bool setFocus)
		{
			var documentView = this.documentViewProvider.Views.Find(viewId);
			if (documentView != null) {
				this.ShowView(documentView, setFocus);
			}
		}

		public void CloseView(string viewId)
		{
			var documentView = this.documentViewProvider.Views.Find(viewId);
			if (documentView != null) {
				this.CloseView(documentView);
			}
		}

		public void CreateView(IDocumentView view)
		{
			ServiceManager.SyncInvoke.InvokeIfRequired(() => this.documentView.CreateView(view), true);
		}

		public void ShowView(IDocumentView view, bool setFocus)
		{
			ServiceManager.SyncInvoke.InvokeIfRequired(() => this.documentView.ShowView(view, setFocus), true);
		}

		public void CloseView(IDocumentView view)
		{
			ServiceManager.SyncInvoke.InvokeIfRequired(() => this.documentView.CloseView(view), true);
		}

		public void SwapViews()
		{
			this.documentView.SwapViews();
		}

		/// <summary>
		/// Order matters: Document is assigned before the casts, the old document's handlers are
		/// removed, and only Initialized is subscribed on the new one before the tab is refreshed.
		/// </summary>
		internal void SetDocumentInternal(IDocument doc)
		{
			var oldDoc = this.Document;

			this.Document = doc;
			// Hard cast: the document must implement IDocumentViewProvider and IDocumentExtended,
			// or InvalidCastException is thrown; Views and every lookup by id read this field.
			this.documentViewProvider = (IDocumentViewProvider)this.Document;

			((IDocumentExtended)this.Document).Window = this;
			this.lastDataDocumentMoniker = this.Document.Moniker;

			if (oldDoc is IDocumentExtended extDocument) {
				extDocument.Initialized -= OnDocumentInitialized;
				extDocument.PropertyChanged -= OnDocumentExtendedPropertyChanged;
				extDocument.Loaded -= OnDocumentLoaded;
			}
			if (doc is IDocumentExtended xDoc) xDoc.Initialized += OnDocumentInitialized;

			OnDocumentStateChangedInternal();
			UpdateImage();
		}

		protected override void InternalShow()
		{
			if (this.ActiveView != null) {
				this.ShowView(this.ActiveView, true);
			}

			// ActivateDocument is skipped when this window is already the active document window.
			if (!object.ReferenceEquals(this, this.Windows.ActiveDocumentWindow)) {
				this.DocumentManager.View.ActivateDocument((Control)this.documentView);
			}

			base.InternalShow();
		}

		protected override bool OnClosing()
		{
			// Closing goes through the document service with SaveOptions.CloseOnly for this
			// document alone; its boolean result is returned as the answer of OnClosing.
			return ServiceManager.Documents.CloseDocuments(new IDocument[] { this.Document }, SaveOptions.CloseOnly);
		}

		protected override void OnClosed()
		{
			base.OnClosed();
			// The view's controller is released only after the base close handling has run.
			this.documentView.ReleaseController();
		}

		private void OnVisualStyleChanged(object sender, EventArgs e)
		{
			UpdateImage();
		}

		private static void CollectContexts(IUIContextProvider provider, HashSet<string> hashSet)
		{
			if (provider == null)
				return;

			foreach (var context in provider.Contexts) {
				hashSet.Add(context);
			}
		}

		private void OnDocumentExtendedPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnDocumentStateChangedInternal();
		}

		private void OnDocumentLoaded(object sender, EventArgs e)
		{
			OnDocumentStateChangedInternal();
		}

		/// <summary>
		/// PropertyChanged and Loaded are wired only once the document reports initialization; the
		/// menu is then built for the current document.
		/// </summary>
		private void OnDocumentInitialized(object sender, EventArgs e)
		{
			if (this.Document is IDocumentExtended document) {
				document.PropertyChanged += OnDocumentExtendedPropertyChanged;

				document.Loaded += OnDocumentLoaded;
			}

			this.documentView.InitializeMenu(this.Document);
		}

		private void OnDocumentStateChangedInternal()
		{
			// Logs the disposal trace and the last moniker just before the Guard below throws for
			// a missing document.
			if (this.Document == null) {
				Tracer.WriteInfoLine("StudioDocumentWindow.OnDocumentStateChanged\r\n {0}\r\nmiss document {1}\r\n", this.disposedStackTrace, this.lastDataDocumentMoniker);
			}

			Guard.ArgumentNotNull(this.Document, "document");
			Guard.ArgumentNotNull(this.Windows, "windows");

			UpdateCaption();
			UpdateImage();
			SetTooltip(this.Document.Name);
		}

		private void SetTooltip(string text)
		{
			// An existing SuperTip is reused with its items cleared, so the tab always ends up
			// with exactly one tooltip item.
			if (this.TabDocument.SuperTip == null) {
				this.TabDocument.SuperTip = new SuperToolTip();
			} else {
				this.TabDocument.SuperTip.Items.Clear();
			}
			var item = new ToolTipItem();
			item.Text = text;

			// The tooltip copies the tab's image, taking either the direct image or the image list
			// with its index, so both show the same icon.
			if (this.TabDocument.ImageOptions.Image != null) {
				item.ImageOptions.Image = this.TabDocument.ImageOptions.Image;
			} else {
				item.ImageOptions.Images = this.TabDocument.ImageOptions.Images;
				item.ImageOptions.ImageIndex = this.TabDocument.ImageIndex;
			}

			this.TabDocument.SuperTip.Items.Add(item);
			this.TabDocument.Tooltip = text;
		}

		/// <summary>
		/// Two paths: with ImageId &gt;= 0, a non-empty CategoryId, an ICategoryService and a known
		/// category, the tab gets a composite image from the category's image provider, or null if
		/// there is no provider. Otherwise, with ImageId &gt;= 0, Image is cleared and an
		/// image-list index is used; for example, ImageId 5 with Guid.Empty gives ImageIndex =
		/// GetImageIndex(5). A negative ImageId leaves the tab image unchanged.
		/// </summary>
		private void UpdateImage()
		{
			var presentation = this.Document as IDocumentPresentation;
			if (presentation == null)
				return;

			int imageId = presentation.ImageId;
			var categoryId = presentation.CategoryId;
			if (imageId >= 0 && categoryId != Guid.Empty) {
				var metadataSvc = ServiceManager.TryGetService<ICategoryService>();
				if (metadataSvc != null) {
					var category = metadataSvc.GetCategory(categoryId);
					if (category != null) {
						var complexImage = ServiceManager.Images.GetImage(imageId);
						// Tags the image with its id before it is handed to the category image
						// provider.
						complexImage.Tag = imageId;
						var imageProvider = metadataSvc.GetCategoryImageProviderByCategory(category.Id);

						this.TabDocument.Image = imageProvider?.GetComplexImage(category, complexImage);
						return;
					}
				}
			}

			if (imageId >= 0) {
				this.TabDocument.Image = null;
				this.TabDocument.ImageIndex = ServiceManager.Images.GetImageIndex(imageId);
			}
		}

		/// <summary>
		/// Once the tab has a parent, the name is shortened against the main form; otherwise the
		/// full name is used. A modified document gets "*", so "a.sql" becomes "a.sql*" before
		/// DuplicateMnemonicChar.
		/// </summary>
		private void UpdateCaption()
		{
			var syncInvoker = ServiceManager.SyncInvoke;
			syncInvoker.InvokeIfRequired(() => {
				bool isCustomCaptionMode = this.TabDocument.Parent != null;
				var caption = isCustomCaptionMode ? MiscUtils.GetShortCaption(this.Document.Name, this.Windows.MainForm) : this.Document.Name;

				if (this.Document.Modified)
					caption += "*";

				this.Caption = FileUtils.DuplicateMnemonicChar(caption);
			}, false);
		}

		private void OnParentChanged(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
		{
			// A parent change switches between the short and the full caption, so the caption is
			// rebuilt.
			UpdateCaption();
		}

		/// <summary>
		/// Re-raises the view's change with this window as the sender, not the DocumentView.
		/// </summary>
		private void GetCurrentDocumentView(IDocumentWindow documentWindow, IDocumentView oldView, IDocumentView newView)
		{
			this.ActiveViewChanged?.Invoke(this, oldView, newView);
		}

		private void OnActivate(object sender, EventArgs e)
		{
			Activate?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Created in the constructor; it hosts the document's views and holds the wait state.
		/// </summary>
		private DocumentView documentView;
		private Document tabDocument;
		private string disposedStackTrace = string.Empty;
		/// <summary>
		/// The bound document cast to IDocumentViewProvider; it is reassigned whenever a document
		/// is set.
		/// </summary>
		private IDocumentViewProvider documentViewProvider;
		private IDisposable dockPanelLoadedEvent;
	}
}
