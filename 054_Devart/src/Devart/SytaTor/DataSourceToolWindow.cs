/*
 * Shows, inside a tool window, the data source control supplied by the active view of the current
 * document, or a placeholder label when that view supplies none. The constructor subscribes to
 * window and document events, each of which funnels into ChangeCurrentWindow. That method swaps
 * the hosted control and rebuilds the help sub-context, and Dispose removes the same
 * subscriptions.
 */
using System.Windows.Forms;
using System.Drawing;

using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
	/// <summary>
	/// Tool window that shows the data source control of the active document.
	/// </summary>
	public class DataSourceToolWindow : ToolWindowControl
	{
		/// <summary>
		/// The document whose control is shown; ChangeCurrentWindow does nothing when asked for the
		/// same one again.
		/// </summary>
		private IDocument activeDocument;
		private Label noDataSourceLabel;
		private System.Windows.Forms.Control activeControl;

		public DataSourceToolWindow()
		{
			noDataSourceLabel = new Label();
			noDataSourceLabel.TextAlign = ContentAlignment.TopCenter;
			// The label fills the window below the top 32 pixels and stretches with it through its
			// anchors.
			noDataSourceLabel.Location = new Point(0, 32);
			noDataSourceLabel.Size = new Size(Width, Height - 32);
			noDataSourceLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			noDataSourceLabel.AutoSize = false;
			noDataSourceLabel.FlatStyle = FlatStyle.Flat;
			noDataSourceLabel.Text = CommonServicesSR.EmptyDataSource;
			Controls.Add(noDataSourceLabel);

			ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(Windows_WindowActiveViewChanged);
			ServiceManager.Documents.DocumentActivated += new DocumentEventHandler(Documents_DocumentActivated);
			ServiceManager.Documents.DocumentClosed += new DocumentEventHandler(Documents_DocumentClosed);
			// Shows the state for whichever document is already active when the window is created.
			ChangeCurrentWindow(ServiceManager.Documents.ActiveDocument);
		}

		/// <summary>
		/// Services are fetched with TryGetService so that disposal still completes when a service
		/// is no longer available; handlers are removed only when disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribe from events, linked to ServiceManager.
				IWindowService winService = ServiceManager.TryGetService<IWindowService>();
				if (winService != null)
					winService.WindowActiveViewChanged -= new DocumentWindowEventHandler(Windows_WindowActiveViewChanged);

				IDocumentService docService = ServiceManager.TryGetService<IDocumentService>();
				if (docService != null)
				{
					docService.DocumentActivated -= new DocumentEventHandler(Documents_DocumentActivated);
					docService.DocumentClosed -= new DocumentEventHandler(Documents_DocumentClosed);
				}
			}

			base.Dispose(disposing);
		}

		private IHelpContext helpContext;
		/// <summary>
		/// Created once, on first use, with the window's own keyword at Low priority; it stays null
		/// while no help service exists.
		/// </summary>
		public override IHelpContext HelpContext
		{
			get
			{
				if (helpContext == null)
				{
					IHelpService helpService = ServiceManager.Help;
					if (helpService != null)
					{
						helpContext = helpService.CreateEmptyHelpContext();
						helpContext.Keywords.Add(new HelpKeyword(Utils.DbHelpKeywords.DataSourceWindow, HelpKeywordUsage.Default));
						helpContext.Priority = HelpContextPriority.Low;
					}
				}

				return helpContext;
			}
		}

		/// <summary>
		/// The previous control and the previous document's help sub-context are removed before the
		/// new active view is asked for a control. Only a view whose control implements
		/// IDataSourceControlProvider supplies one, which is docked to fill the window and paired
		/// with its help keyword at Highest priority.
		/// </summary>
		private void ChangeCurrentWindow(IDocument doc)
		{
			if (activeDocument == doc)
				return;

			activeDocument = doc;
			if (activeControl != null)
				Controls.Remove(activeControl);
			activeControl = null;

			// The selection is cleared where the host's tool window is a selection container (Visual Studio's).
			if (Window is ISelectedObjectsContainer)
				((ISelectedObjectsContainer)Window).SelectedObject = null;
			if (HelpContext != null)
				HelpContext.SubContexts.Clear();

			if (doc != null && doc.Window != null && doc.Window.ActiveView != null)
			{
				IDataSourceControlProvider Provider = doc.Window.ActiveView.Control as IDataSourceControlProvider;
				if (Provider != null)
				{
					activeControl = ((IDataSourceControlProvider)doc.Window.ActiveView.Control).DataSourceControl;
					activeControl.Dock = DockStyle.Fill;
					Controls.Add(activeControl);

					IHelpService helpService = ServiceManager.Help;
					if (helpService != null && !string.IsNullOrEmpty(Provider.HelpKeyword))
					{
						IHelpContext documentContext = helpService.CreateEmptyHelpContext();
						documentContext.Keywords.Add(new HelpKeyword(Provider.HelpKeyword, HelpKeywordUsage.Default));
						documentContext.Priority = HelpContextPriority.Highest;
						HelpContext.SubContexts.Add(documentContext);
					}
				}
			}

			noDataSourceLabel.Visible = (activeControl == null);
		}

		private void Windows_WindowActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
		{
			// Resetting activeDocument forces a rebuild for an unchanged document, so a new view
			// of the same document gets its own control.
			activeDocument = null;
			ChangeCurrentWindow(window.Document);
		}

		private void Documents_DocumentActivated(IDocument document)
		{
			ChangeCurrentWindow(document);
		}

		private void Documents_DocumentClosed(IDocument document)
		{
			// Closing any other document leaves the current display alone.
			if (activeDocument == document)
				ChangeCurrentWindow(null);
		}
	}
}
