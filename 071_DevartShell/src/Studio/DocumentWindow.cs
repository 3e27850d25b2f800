/*
 * Wraps an IDocument in a tabbed document hosted by the WindowManager's view. The constructor
 * builds a DocumentWindowControl, adds it to the view and binds the document through SetDocument,
 * which subscribes only to Initialized. Document_Initialized then hooks PropertyChanged and Loaded
 * and creates the start view, and those events refresh caption, icon and tooltip. View creation,
 * showing and closing go to the control through ServiceManager.SyncInvoke. Closing a tab from the
 * UI is routed to the documents service, which may veto it; Dispose and SetDocument undo the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Interfaces.PropertyBrowser;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using Guard = Devart.Guard;

namespace Devart.Shell.Studio
{
	internal sealed class DocumentWindow : WindowBase, IDocumentWindow, IPropertyBrowserItemsSource, IWaitable
	{
		private readonly DocumentWindowControl control;
		private IDocumentViewProvider viewProvider;
		private readonly IDisposable visualServiceSubscriber;
		private bool disposed;
		private DocumentWindowEventHandler activeViewChanged;
		private IDocument document;
		private Document documentControl;

		public DocumentWindow(WindowManager windowManager, IDocument document)
			: base(windowManager)
		{
			// A fresh Guid gives each control a unique Name.
			this.control = new DocumentWindowControl(this)
				{
					Name = Guid.NewGuid().ToString()
				};

			this.control.ActiveViewChanged(ControlActiveViewChanged);
			this.control.TabStop = true;

			// BeginUpdate and EndUpdate batch the adding and setup of the document; finally makes
			// EndUpdate run even if setup throws.
			WindowManager.View.BeginUpdate();
			try
			{
				this.documentControl = WindowManager.View.AddDocument(this.control) as Document;
				// The view raises DocumentClosing for every document it holds; the handler filters
				// to its own.
				WindowManager.View.DocumentClosing += WindowManager_DocumentClosing;
				this.documentControl.Image = null;

				// Size used when the document is floated.
				this.documentControl.FloatSize = new Size(1024, 768);
				this.documentControl.ParentChanged += DocPanel_ParentChanged;
			}
			finally
			{
				WindowManager.View.EndUpdate();
			}
			// Tag links the tab back to this window.
			this.documentControl.Tag = this;

			this.SetDocument(document);

			// Hooks style changes whenever IVisualStyleService is created and unhooks them when it
			// is destroyed; the returned handle is disposed in Dispose.
			this.visualServiceSubscriber = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(ServiceManager_VisualStyleServiceCreated, ServiceManager_VisualStyleServiceDestroing);
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					visualServiceSubscriber?.Dispose();
					this.documentControl.ParentChanged -= DocPanel_ParentChanged;
					WindowManager.View.DocumentClosing -= WindowManager_DocumentClosing;
					// Detaches from the current document the same way SetDocument detaches a
					// replaced one.
					var initialized = Document as IDocumentInternals;
					if (initialized != null)
					{
						initialized.PropertyChanged -= Document_PropertyChanged;
						initialized.Loaded -= Document_Loaded;
						initialized.Initialized -= Document_Initialized;
						initialized.Window = null;
					}
				}

				disposed = true;
			}
			base.Dispose(disposing);
		}

		public event DocumentWindowEventHandler ActiveViewChanged
		{
			add { this.activeViewChanged += value; }
			remove { this.activeViewChanged -= value; }
		}


		/// <summary>
		/// Assigns only when the text differs, so base.Caption is not set again for an unchanged
		/// value.
		/// </summary>
		public override string Caption
		{
			get { return control.Text; }
			set
			{
				if (control.Text != value)
				{
					control.Text = value;

					base.Caption = value;
				}
			}
		}

		public string ToolTip
		{
			get { return documentControl.Tooltip; }
		}

		/// <summary>
		/// Docked means visible when the tab is selected; floating means the floating form's
		/// Visible. The setter ignores assignments.
		/// </summary>
		public override bool Visible
		{
			get
			{
				if (!this.documentControl.IsFloating)
				{
					return this.documentControl.IsSelected;
				}
				else
				{
					return documentControl.Form.Visible;
				}
			}
			set
			{
			}
		}

		public IDocument Document
		{
			get { return this.document; }
		}

		/// <summary>
		/// Union of UI context ids from every visible view when the document has more than one
		/// view, from the active view and from the document; the HashSet drops duplicates. Example:
		/// visible views with {A,B} and {B} and a document with {C} give {A,B,C}.
		/// </summary>
		public override IEnumerable<string> Contexts
		{
			get
			{
				HashSet<string> contexts = new HashSet<string>();

				var documentViewProvider = Document as IDocumentViewProvider;
				if (documentViewProvider != null)
				{
					if (documentViewProvider.Views?.Count > 1)
					{
						foreach (IUIContextProvider view in (IEnumerable<IDocumentView>) documentViewProvider.Views)
						{
							if (((IDocumentView)view).Visible)
							{
								AddContext(view, contexts);
							}
						}
					}
				}

				// Context - Item
				if (ActiveView != null)
				{
					AddContext(ActiveView as IUIContextProvider, contexts);
				}

				// Context - Document
				AddContext(Document as IUIContextProvider, contexts);

				return contexts;
			}
		}

		public bool IsWaiting
		{
			get { return this.control.IsWaiting; }
		}

		/// <summary>
		/// The document's selection takes precedence; the active view's control is consulted only
		/// when the document is not an items source, and null results when neither is.
		/// </summary>
		public object SelectedObjects
		{
			get
			{
				var documentItemsSource = Document as IPropertyBrowserItemsSource;
				if (documentItemsSource != null)
				{
					return documentItemsSource.SelectedObjects;
				}

				var viewItemsSource = ActiveView?.Control as IPropertyBrowserItemsSource;
				if (viewItemsSource != null)
				{
					return viewItemsSource.SelectedObjects;
				}

				return null;
			}
		}

		public void BeginWait()
		{
			this.control.BeginWait();
		}

		public void EndWait()
		{
			this.control.EndWait();
		}

		/// <summary>
		/// Null providers are skipped, so callers can pass the results of as-casts directly.
		/// </summary>
		private static void AddContext(IUIContextProvider contextProvider, HashSet<string> contexts)
		{
			if (contextProvider == null)
			{
				return;
			}

			foreach (string id in contextProvider.Contexts)
			{
				contexts.Add(id);
			}
		}

		/// <summary>
		/// Caption and icon are refreshed before the tooltip, because SetToolTip copies the tab's
		/// current image.
		/// </summary>
		private void UpdateViewCaption()
		{
			Guard.ArgumentNotNull(Document, "document");
			Guard.ArgumentNotNull(Windows, "windows");

			UpdateCaption();
			UpdateDockPanelImageIndex();

			var name = Document.Name;
			
			SetToolTip(name);
		}

		/// <summary>
		/// An existing SuperToolTip is reused with its items cleared, so repeated calls leave a
		/// single item. The item shows the explicit image when set, otherwise the tab's image list
		/// and index.
		/// </summary>
		private void SetToolTip(string tooltip)
		{
			if (documentControl.SuperTip == null)
			{
				documentControl.SuperTip = new SuperToolTip();
			}
			else
			{
				documentControl.SuperTip.Items.Clear();
			}

			var toolTipItem = new ToolTipItem
			{
				Text = tooltip
			};

			if (documentControl.ImageOptions.Image != null)
			{
				toolTipItem.ImageOptions.Image = documentControl.ImageOptions.Image;
			}
			else
			{
				toolTipItem.ImageOptions.Images = documentControl.ImageOptions.Images;
				toolTipItem.ImageOptions.ImageIndex = documentControl.ImageIndex;
			}

			documentControl.SuperTip.Items.Add(toolTipItem);
			documentControl.Tooltip = tooltip;
		}

		/// <summary>
		/// With imageId &gt;= 0, a non-empty category id and a found category, the icon becomes a
		/// composite from the category's image provider, or null when it has none, and the method
		/// returns. Otherwise, for imageId &gt;= 0, the explicit image is cleared and the image
		/// list index is used. A negative imageId leaves the icon unchanged.
		/// </summary>
		private void UpdateDockPanelImageIndex()
		{
			var documentPresentation = Document as IDocumentPresentation;

			if (documentPresentation != null)
			{
				int imageId = documentPresentation.ImageId;

				var id = documentPresentation.CategoryId;

				if (imageId >= 0 && id != Guid.Empty)
				{
					var categoryService = ServiceManager.TryGetService<ICategoryService>();

					if (categoryService != null)
					{
						var category = categoryService.GetCategory(id);

						if (category != null)
						{
							var image = ServiceManager.Images.GetImage(imageId);

							image.Tag = imageId;

							var provider = categoryService.GetCategoryImageProviderByCategory(category.Id);

							documentControl.Image = provider != null ? provider.GetComplexImage(category, image, ImageLocationType.Icon) : null;

							return;
						}
					}
				}

				if (imageId >= 0)
				{
					documentControl.Image = null;
					documentControl.ImageIndex = ServiceManager.Images.GetImageIndex(imageId);
				}
			}
		}

		private void UpdateCaption()
		{
			ServiceManager.SyncInvoke.InvokeIfRequired(UpdateCaptionFromDeferThread, false);
		}

		private void UpdateCaptionFromDeferThread()
		{
			// When docked, the name is shortened relative to the main form; otherwise the full
			// name is used. Example: an undocked, modified document named Query1.sql gives
			// Query1.sql* before DuplicateMnemonicChar.
			string caption = documentControl.Parent != null
				? MiscUtils.GetShortCaption(Document.Name, (Control)Windows.MainForm)
				: Document.Name;

			if (Document.Modified)
			{
				caption += "*";
			}

			Caption = FileUtils.DuplicateMnemonicChar(caption);
		}

		/// <summary>
		/// Docking or floating changes which caption form applies, so the caption is recomputed.
		/// </summary>
		private void DocPanel_ParentChanged(object sender, EventArgs e)
		{
			this.UpdateCaption();
		}

		private void WindowManager_DocumentClosing(object sender, DocumentCancelEventArgs e)
		{
			if (e.Document == this.documentControl)
			{
				// Closing proceeds only when CloseDocument returns true; with PromptUser the user
				// may be asked about saving.
				e.Cancel = !ServiceManager.Documents.CloseDocument(this.Document, SaveOptions.PromptUser);
			}
		}

		private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateViewCaption();
		}

		private void Document_Loaded(object sender, EventArgs e)
		{
			UpdateViewCaption();
		}

		private void ControlActiveViewChanged(IDocumentWindow sender, IDocumentView oldView, IDocumentView newView)
		{
			this.activeViewChanged?.Invoke(this, oldView, newView);
		}

		/// <summary>
		/// PropertyChanged and Loaded are hooked only here, so caption updates start once the
		/// document is initialized; the control then builds the start view.
		/// </summary>
		private void Document_Initialized(object sender, EventArgs e)
		{
			var documentInternals = Document as IDocumentInternals;
			if(documentInternals != null)
			{
				documentInternals.PropertyChanged += Document_PropertyChanged;
				documentInternals.Loaded += Document_Loaded;
			}

			this.control.CreateStartView(Document);
		}

		private void ServiceManager_VisualStyleServiceCreated(IVisualStyleService visualService)
		{
			visualService.StyleChanged += VisualService_StyleChanged;
		}

		private void VisualService_StyleChanged(object sender, EventArgs e)
		{
			UpdateDockPanelImageIndex();
		}

		private void ServiceManager_VisualStyleServiceDestroing(IVisualStyleService visualService)
		{
			visualService.StyleChanged -= VisualService_StyleChanged;
		}

		internal Document DockPanel
		{
			get { return this.documentControl; }
			private set { this.documentControl = value; }
		}

		/// <summary>
		/// Creates the view.
		/// </summary>
		/// <param name="viewName">Name of the view.</param>
		public void CreateView(string viewName)
		{
			// Unknown view names are ignored, as in ShowView and CloseView by name.
			var view = viewProvider.Views.Find(viewName);

			if (view != null)
			{
				this.CreateView(view);
			}
		}

		/// <summary>
		/// Shows the view.
		/// </summary>
		/// <param name="viewName">Name of the view.</param>
		/// <param name="isActiveView"></param>
		public void ShowView(string viewName, bool isActiveView)
		{
			var view = viewProvider.Views.Find(viewName);

			if (view != null)
			{
				this.ShowView(view, isActiveView);
			}
		}

		/// <summary>
		/// Closes the view.
		/// </summary>
		/// <param name="viewName">Name of the view.</param>
		public void CloseView(string viewName)
		{
			var view = viewProvider.Views.Find(viewName);
			if (view != null)
			{
				this.CloseView(view);
			}
		}

		/// <summary>
		/// Gets the active view.
		/// </summary>
		public IDocumentView ActiveView
		{
			get { return control?.ActiveView; }
		}

		/// <summary>
		/// Gets existible views of current document.
		/// </summary>
		public IDocumentViewCollection Views
		{
			get
			{
				return viewProvider.Views;
			}
		}

		public bool IsSecondaryViewCollapsed
		{
			get { return this.control.IsSecondaryViewCollapsed(); }
			set { this.control.CollapseSecondaryView(value); }
		}

		/// <summary>
		/// Creates the view.
		/// </summary>
		/// <param name="view">The view.</param>
		public void CreateView(IDocumentView view)
		{
			// Runs through SyncInvoke, like ShowView and CloseView below.
			ServiceManager.SyncInvoke.InvokeIfRequired(delegate
				{
					control.CreateView(view);
				}, true);
		}

		/// <summary>
		/// Shows the view.
		/// </summary>
		/// <param name="view">The view.</param>
		/// <param name="isActiveView"></param>
		public void ShowView(IDocumentView view, bool isActiveView)
		{
			ServiceManager.SyncInvoke.InvokeIfRequired(delegate
				{
					control.ShowView(view, isActiveView);
				}, true);
		}

		/// <summary>
		/// Closes the view.
		/// </summary>
		/// <param name="view">The view.</param>
		public void CloseView(IDocumentView view)
		{
			ServiceManager.SyncInvoke.InvokeIfRequired(delegate
			{
				control.CloseView(view);
			}, true);
		}

		public void SwapViews()
		{
			this.control.SwapSecondaryView();
		}

		/// <summary>
		/// Unhooks the previous document and clears its Window before binding the new one, then
		/// refreshes caption, tooltip and icon.
		/// </summary>
		internal void SetDocument(IDocument document)
		{
			var oldDocumentInternals = Document as IDocumentInternals;
			if(oldDocumentInternals != null)
			{
				oldDocumentInternals.Initialized -= Document_Initialized;
				oldDocumentInternals.PropertyChanged -= Document_PropertyChanged;
				oldDocumentInternals.Loaded -= Document_Loaded;
				oldDocumentInternals.Window = null;
			}
			this.document = document;
			// A non-null document that does not implement IDocumentViewProvider makes this cast
			// throw InvalidCastException.
			this.viewProvider = (IDocumentViewProvider)Document;

			var internals = document as IDocumentInternals;
			if(internals != null)
			{
				internals.Window = this;
				// Only Initialized is hooked here; Document_Initialized adds the rest.
				internals.Initialized += Document_Initialized;
			}

			UpdateViewCaption();
			UpdateDockPanelImageIndex();
		}

		protected override void InternalShow()
		{
			// Shows the active view again as active, and activates this tab unless it is already
			// the active document window, before the base show.
			if (ActiveView != null)
			{
				this.ShowView(this.ActiveView, true);
			}

			if (this != Windows.ActiveDocumentWindow)
			{
				this.WindowManager.View.ActivateDocument(this.control);
			}

			base.InternalShow();
		}

		protected override void OnClosed()
		{
			// Unhooked first, so a DocumentClosing raised by the close below does not call
			// CloseDocument again.
			WindowManager.View.DocumentClosing -= WindowManager_DocumentClosing;
			WindowManager.View.Controller.Close(documentControl);
			this.control.CloseViews();

			base.OnClosed();
		}
	}
}
