/*
 * Extends a notifying DevExpress document manager with helpers to select a document, cancel a drag
 * in progress and move focus to the active view when a document is activated.
 */
using System.ComponentModel;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Docking2010.Views;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views.WindowsUI;
using System.Security.Permissions;
using Devart.Shell.Controls;

namespace Devart.Shell.Studio
{
	public class StudioDocumentManager : DocumentManagerWithNotifications
	{
		public StudioDocumentManager()
			: base()
		{ }

		public StudioDocumentManager(IContainer container)
			: base(container)
		{ }

		internal void SelectDocument(DevExpress.XtraBars.Docking2010.Views.Tabbed.Document doc)
		{
			// Selection goes through the tabbed view controller only under the MDI strategy;
			// otherwise the call does nothing.
			if (IsMdiStrategyInUse)
				((ITabbedViewController)View.Controller).Select(doc);
		}

		internal void EnsureNoDragInteraction()
		{
			// Each link in the chain may be null; only a drag that has a dragged item is
			// cancelled.
			if (UIViewAdapter != null &&
				UIViewAdapter.DragService != null &&
				UIViewAdapter.DragService.DragItem != null)
				UIViewAdapter.DragService.CancelDragOperation();
		}

		/// <summary>
		/// Activates the matching document.
		/// </summary>
		/// <param name="doc">The document.</param>
		public void Activate(BaseDocument doc)
		{
			// Skips activation while layout updates are restricted.
			if (IsUpdateLayoutRestricted())
				return;

			Control child = GetChild(doc);
			Activate(child);
		}

		/// <summary>
		/// Activates the specified child.
		/// </summary>
		/// <param name="child">The child.</param>
		protected override void Activate(Control child)
		{
			base.Activate(child);

			// After base activation, a form whose only child is a DocumentHostControl gets focus
			// moved to its active view's control when nothing inside it has focus, and then
			// SupressRedraw is called on the host.
			if (!CanUpdateLayout())
				return;

			Form form = child as Form;
			if (form != null && form.Controls.Count == 1)
			{
				DocumentHostControl hostControl = form.Controls[0] as DocumentHostControl;
				if (hostControl != null)
				{
					if (form.ActiveControl == null && hostControl.ActiveView != null)
					{
						Control control = hostControl.ActiveView.Control as Control;
						if (control != null)
							control.Focus();
					}

					hostControl.SupressRedraw();
				}
			}
		}
	}
}
