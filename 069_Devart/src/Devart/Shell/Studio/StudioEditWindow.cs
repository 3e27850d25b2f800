/*
 * Hosts one document as a tab page in the studio's document area. The constructor links the
 * document to this window and builds the tab page. It opens each visible view that has a control
 * and activates the document's initial view, then inserts the page at the front of the active
 * leaf. The document calls back through OnViewOpen, OnDocumentStateChanged and OnDocumentClosed to
 * keep the tab's views, title, tooltip and image in step. Close goes through the document service
 * instead of removing the tab directly.
 */
using System;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Docking;
using Crownwood.DotNetMagic.Controls;

using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace Devart.Shell.Studio {
	internal sealed class StudioEditWindow : StudioWindow, IDocumentWindow {
		private DocumentHostControl documentHostControl;
		private EventHandler controlActivateHandler;
		private IDocument document;

		//	Constructor.
		public StudioEditWindow(StudioWindowService windows, IDocument document)
			: base(windows) {
			this.document = document;
			document.Window = this;

			documentPage = new Crownwood.DotNetMagic.Controls.TabPage();
			documentPage.Font = WinUtils.FontTahoma;
			DocumentPageCreated();

			OnDocumentStateChanged();
			documentPage.Tag = this;

			documentHostControl = new DocumentHostControl(document);
			documentHostControl.TabStop = true;
			controlActivateHandler = new EventHandler(ControlActivate);

			documentHostControl.IsLoading = true;
			try {
				// Views open in the document's order. If no visible view's name matches
				// InitialView, no ActiveView is assigned here.
				for (int i = 0; i < document.Views.Count; i++) {
					IDocumentView documentView = document.Views[i];
					if (documentView.Visible && documentView.Control != null) {
						documentHostControl.OpenView(documentView);
						if (document.InitialView == documentView.Name) {
							documentHostControl.ActiveView = documentView;
						}
					}
				}
			} finally {
				documentHostControl.IsLoading = false;
			}

			documentPage.Controls.Add(documentHostControl);
			UpdateDocumentPageImage();

			Crownwood.DotNetMagic.Controls.TabControl tabControl = DocumentManager.ActiveLeaf.TabControl;
			// Page selection is turned off around the insert when the control has no pages.
			// Whatever its earlier value, EnableSelectPage is true once the page is in.
			if (tabControl.TabPages.Count == 0) tabControl.EnableSelectPage = false;
			DocumentManager.ActiveLeaf.TabPages.Insert(0, documentPage);
			if (!tabControl.EnableSelectPage) tabControl.EnableSelectPage = true;
		}

		public override void Dispose() {
			DocumentPageRemoved();
			documentHostControl.Dispose();
			documentPage.Dispose();
			document = null;
			documentHostControl = null;
			documentPage = null;
			System.GC.SuppressFinalize(this);
		}


		//	Override properties.
		public override string Caption {
			get { return documentPage.Title; }
			set {
				// The caption can only be changed by the studio
			}
		}

		public override bool Visible {
			get { return documentPage.Visible; }
			set { documentPage.Visible = value; }
		}

		//	Properties.
		public IDocument Document {
			get { return document; }
		}

		public IDocumentView ActiveView {
			get { return documentHostControl.ActiveView; }
			set {
				if (documentHostControl.ActiveView != value) {
					if (value == null)
						throw new System.ArgumentException("The active document view cannot be NULL.", "value");

					// A view that is hidden or has no control is opened through the document
					// first, so the host has it before it becomes active.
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

		public bool DrawBorders {
			get { return documentHostControl.DrawBorders; }
			set { documentHostControl.DrawBorders = value; }
		}

		//	Override methods.
		public override void Activate() {
			// The current view is saved and reapplied in finally, so activating a control cannot
			// leave a different view active. With no active view, the tab page itself is
			// activated.
			IDocumentView activeView = ActiveView;
			try {
				InternalActivate(ActiveView != null ? (Control)ActiveView.Control : documentPage);
			} finally {
				ActiveView = activeView;
			}
		}

		//	IDocumentWindowEvents interface.
		public void OnViewOpen(IDocumentView view) {
			documentHostControl.OpenView(view);
		}

		public void CloseView(IDocumentView view) {
			documentHostControl.CloseView(view);
		}

		public void OnDocumentStateChanged() {
			string caption = MiscUtils.GetShortCaption(document.Name, DocumentManager);
			// A modified document's short caption gets a trailing "*" before DuplicateMnemonicChar
			// is applied for the tab title.
			if (document.Modified) caption += "*";
			documentPage.Title = FileUtils.DuplicateMnemonicChar(caption);
			// File-backed documents show their moniker in the tooltip, with the read-only caption
			// appended when read-only; other documents show only their name.
			if (document is IPersistFileFormat) {
				documentPage.ToolTip = document.Moniker + (document.ReadOnly ? " " + ShellSR.CaptionReadOnly : string.Empty);
			} else {
				documentPage.ToolTip = document.Name;
			}
			UpdateDocumentPageImage();
			windows.MainForm.UpdateCaption();
		}

		public void OnDocumentClosed() {
			if (ActiveView != null)
				ServiceManager.UIContexts.SetUIContextActive(ActiveView.UIContext, false);
			RemoveTabWindow();
			windows.Remove(this);
			// Only when a tool window is active and this was the active document does the first
			// document window left in the stack become active; the loop stops at the first match.
			if (windows.ActiveWindow is IToolWindow && Document == ServiceManager.Documents.ActiveDocument) {
				foreach (IWindow window in windows.WindowStack) {
					if (window is IDocumentWindow) {
						IDocument activeDocument = ((IDocumentWindow)window).Document;
						ServiceManager.Documents.ActiveDocument = activeDocument;
						break;
					}
				}
			}
		}

		public override void Close() {
			ServiceManager.Documents.CloseDocuments(new IDocument[] { document }, 0);
		}

		#region IDocumentWindow members

		public void SwapViews(IDocumentView view1, IDocumentView view2) {
			documentHostControl.SwapViews(view1, view2);
		}

		#endregion

		#region Private methods

		private void UpdateDocumentPageImage() {
			int imageId = document.ImageId;
			// A negative ImageId leaves the page's current image unchanged.
			if (imageId >= 0) documentPage.Image = ServiceManager.Images.GetImage(imageId);
		}

		private void ControlActivate(object sender, EventArgs e) {
			if (windows.ActiveWindow != this) Activate();
		}

		#endregion
	}
}
