/*
 * Keeps a docking container's ActiveWindow in step with keyboard focus on one control. Entering
 * the control makes the given window active in the nearest IDockingContainer up the parent chain.
 * Leaving sets a closed flag and usually schedules a deferred check through BeginInvoke. When the
 * container's focused control belongs to a document manager that has documents, the check waits
 * for that view's next DocumentActivated. The check clears ActiveWindow only if focus has not come
 * back and the window is still the active one.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace Devart.Shell.Studio
{
	internal class AutoFill : IDisposable
	{
		private Control control;
		private readonly IWindow window;
		/// <summary>
		/// Container found on the last Enter; Leave compares against it to tell whether focus
		/// stayed in the same container.
		/// </summary>
		private IDockingContainer dockingContainer;
		/// <summary>
		/// Set on Leave and cleared on Enter, so a deferred check can see whether focus returned
		/// before it ran.
		/// </summary>
		private bool isClosed;
		/// <summary>
		/// View whose DocumentActivated is hooked while waiting; kept so Dispose can unhook it.
		/// </summary>
		private BaseView pendingView;

		public AutoFill(Control control, IWindow window)
		{
			this.window = window;
			this.control = control;
			this.control.Enter += Control_Enter;
			this.control.Leave += Control_Leave;
		}

		public void Dispose()
		{
			if (control != null)
			{
				control.Enter -= Control_Enter;
				control.Leave -= Control_Leave;
				control = null;
			}
			if (pendingView != null)
			{
				pendingView.DocumentActivated -= View_DocumentActivated;
				pendingView = null;
			}
		}

		private void Control_Enter(object sender, EventArgs e)
		{
			isClosed = false;
			dockingContainer = FindDockContainer(control.Parent);
			if (dockingContainer != null)
			{
				dockingContainer.ActiveWindow = window;
			}
		}

		private void Control_Leave(object sender, EventArgs e)
		{
			isClosed = true;
			var dockContainer = FindDockContainer(control.Parent);

			// The parent is a document container outside any docking container, so the active
			// window is cleared at once with no deferral.
			if (dockContainer == null && control.Parent is DocumentContainer)
			{
				Deactivate();
				return;
			}

			// Focus was taken in a different container, or none, than the one captured on Enter,
			// so ActiveWindow is left alone.
			if (dockingContainer != dockContainer)
			{
				return;
			}

			var control1 = (dockingContainer as Form)?.ActiveControl;

			// Focus moving to a CustomBarControl keeps the window active.
			if (control1 is DevExpress.XtraBars.Controls.CustomBarControl || dockingContainer == null)
			{
				return;
			}
			
			var manager = FindDocManager(control1);

			// With documents present, the check waits until the view activates a document; with
			// none, it is only queued behind pending messages on the control's thread.
			if (manager?.View?.Documents?.Count > 0)
			{
				pendingView = manager.View;
				pendingView.DocumentActivated += View_DocumentActivated;
			}
			else
			{
				BeginUpdateActiveWindow(control);
			}
		}

		/// <summary>
		/// One-shot handler: it unhooks itself, then queues the check on the manager's container
		/// control.
		/// </summary>
		private void View_DocumentActivated(object sender, DocumentEventArgs e)
		{
			var view = (BaseView)sender;
			view.DocumentActivated -= View_DocumentActivated;
			if (pendingView == view)
			{
				pendingView = null;
			}

			BeginUpdateActiveWindow(view.Manager.ContainerControl);
		}

		private void BeginUpdateActiveWindow(Control target)
		{
			target.BeginInvoke(new MethodInvoker(DeferredUpdateActiveWindow));
		}

		/// <summary>
		/// Clears only while this window is still active, so an ActiveWindow set to another window
		/// in the meantime is kept.
		/// </summary>
		private void Deactivate()
		{
			if (dockingContainer != null && dockingContainer.ActiveWindow == window)
			{
				dockingContainer.ActiveWindow = null;
			}
		}

		private static IDockingContainer FindDockContainer(Control control)
		{
			for (; control != null; control = control.Parent)
			{
				if (control is IDockingContainer container)
				{
					return container;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null unless control is a DocumentContainer; a container without a Manager inside
		/// a DocumentsHost borrows the manager of the first sibling container that has one.
		/// </summary>
		private static DocumentManager FindDocManager(Control control)
		{
			var documentContainer = control as DocumentContainer;
			var manager = documentContainer?.Manager;
			if (documentContainer != null && manager == null)
			{
				if (documentContainer.Parent is DocumentsHost documentsHost)
					documentContainer = documentsHost.Containers.FirstOrDefault(val => val.Manager != null);
				manager = documentContainer?.Manager;
			}
			return manager;
		}

		/// <summary>
		/// If Enter fired before this queued call ran, isClosed is false and nothing changes.
		/// </summary>
		private void DeferredUpdateActiveWindow()
		{
			if (isClosed)
			{
				Deactivate();
			}
		}
	}
}
