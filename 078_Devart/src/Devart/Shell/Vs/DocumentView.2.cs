/*
 * Cleans up the document view on disposal. It disposes the toolbar manager, its controller, the
 * context menu and the tab document manager, and detaches the global document and window handlers
 * the constructor attached. If painting is still suspended, it restores painting before the
 * manager goes away.
 */
using System;

namespace Devart.Shell.Vs
{
	partial class DocumentView
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_barManager != null)
				{
					if (_barManager.Controller != null)
						_barManager.Controller.Dispose();
					_barManager.Dispose();
					_barManager = null;
				}
				ServiceManager.Documents.DocumentChanged -= HandleDocumentChanged;
				ServiceManager.Documents.DocumentSaved -= HandleDocumentSaved;
				ServiceManager.Documents.DocumentReloaded -= HandleDocumentChanged;
				ServiceManager.Windows.WindowActivated -= HandleWindowActivated;
				ServiceManager.Documents.ActiveDocumentChanged -= HandleActiveDocumentChanged;

				if (_Menu != null)
				{
					_Menu.Dispose();
					_Menu = null;
				}
				_ActiveView = null;
				_openedViews = null;
				_Document = null;
				if (_SplittedHost != null)
				{
					_SplittedHost.ViewsCreated -= HandleSplittedHostViewsCreated;
					_SplittedHost.ViewChanged -= HandleSplittedHostViewChanged;
					UnsubscribeUserCommands();
				}
				// A non-zero handle means StopRedraw suspended painting and it has not resumed
				// yet. DoRedraw detaches handlers from _manager, so it has to run before _manager
				// is disposed below.
				if (_StopRedrawHandle != IntPtr.Zero)
				{
					DoRedraw();
				}
				if (_manager != null)
				{
					_manager.Dispose();
					_manager = null;
				}

				DevExpress.XtraBars.Docking2010.BaseFloatDocumentForm floatForm
					 = Parent as DevExpress.XtraBars.Docking2010.BaseFloatDocumentForm;
				if (floatForm != null)
					floatForm.MdiActivate -= new EventHandler(HandleMdiActivate);
			}
			Enabled = false;
			base.Dispose(disposing);
		}
	}
}
