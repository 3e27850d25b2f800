/*
 * Routes drag-and-drop, tooltips and shell event subscriptions for an MdiStudio view. On drag
 * enter or over, it finds the deepest container control under the cursor and walks up toward the
 * view, asking each IDropTarget whether it accepts the data. The first control that accepts is
 * remembered for Drop; if none accepts, a file-drag check sets fileDrag instead. Tooltips are
 * offered to presenters in registration order until one handles them. LoadLayout registers the
 * event handlers and keeps a token that Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;

using Devart.Shell.Common.Utils;
using Devart.Shell.UI;

namespace Devart.Shell.Studio
{
	class PresentationProxy : IDisposable
	{
		public PresentationProxy(MdiStudio view)
		{
			View = view;
			// These casts require the view's managers to be the concrete DevExpress types. Giving
			// both managers the same image list lets bar items and documents index the same icons.
			barManager = (BarManager)view.BarManager;
			documentManager = (DocumentManager)view.DocumentManager;
			barManager.GetToolTipController().BeforeShow
				+= toolTipController_BeforeShow;

			IImageRepository imageRepository = ServiceManager.GetService<IImageRepository>();
			barManager.Images = imageRepository.ImageList;
			documentManager.Images = imageRepository.ImageList;

			// The order matters because toolTipController_BeforeShow stops at the first presenter
			// that returns true, so the view presenter gets the first chance.
			listPresenters.Add(new ViewToolTipPresenter(barManager));
			listPresenters.Add(new PopupMenuToolTipPresenter());
		}

		private MdiStudio View
		{
			get { return view; }
			set { view = value; }
		}

		public void Dispose()
		{
			if (afterInitTimer != null)
			{
				afterInitTimer.Dispose();
				afterInitTimer = null;
			}
			if (eventSubscriptionToken != null)
			{
				eventSubscriptionToken.Dispose();
				eventSubscriptionToken = null;
			}
		}

		public void AllowDrop(DragEventArgs e)
		{
			// This is the DragEnter path. Clearing the candidate and the effect first stops a
			// target left over from an earlier drag from receiving this drop. Effect stays None
			// unless a target or the file check changes it.
			dropCandidate = null;
			e.Effect = DragDropEffects.None;
			DragDropImpl(true, e);
		}

		public void DragOver(DragEventArgs e)
		{
			dropCandidate = null;
			e.Effect = DragDropEffects.None;
			DragDropImpl(false, e);
		}

		public bool Drop(DragEventArgs e)
		{
			// A file drag takes priority over any control candidate. Each flag is cleared once it
			// is used, so the next drag starts from a clean state.
			if (fileDrag)
			{
				fileDrag = false;
				DragDropUtils.DragDropFile(e);
				return true;
			}

			if (dropCandidate != null)
			{
				dropCandidate.OnDragDrop(e);
				dropCandidate = null;
				return true;
			}
			else
			{
				return false;
			}
		}

		public void DragLeave(EventArgs e)
		{
			fileDrag = false;
			dropCandidate = null;
		}

		public void LoadLayout()
		{
			// The token is kept so that Dispose can release the subscription and, with it, the
			// handlers added by SubscribeToEvents.
			eventSubscriptionToken = ServiceManager.DoWhenServiceCreated<IEventsService>(SubscribeToEvents,
				UnsubscribeFromEvents);

			if (ServiceManager.StatusBar != null)
			{
				ServiceManager.StatusBar.ResetText();
			}
			if (ServiceManager.Output != null)
			{
				ServiceManager.Output.OutputString("General", string.Format(System.Globalization.CultureInfo.CurrentCulture,
					ShellSR.ApplicationStarted, DateTime.Now), false);
			}

			if (ServiceManager.Windows != null && ServiceManager.Windows.ActiveWindow != null)
			{
				ServiceManager.Windows.ActiveWindow.Show();
			}
		}

		/// <summary>
		/// Common logics for 'DragEnter' and 'DragOver' events.
		/// </summary>
		/// <param name="dragEnter">True if <see cref="Control.DragEnter"/> event occurs.
		/// False if <see cref="Control.DragOver"/> event occurs.</param>
		/// <param name="e">DragEventArgs which is passed to Control.DragEnter and Control.DragOver events.</param>
		private void DragDropImpl(bool dragEnter, DragEventArgs e)
		{
			// The mouse point arrives in screen coordinates and stays that way. GetDropCandidate
			// converts it to client coordinates separately for each parent it examines.
			Control control = GetDropCandidate(View, new System.Drawing.Point(e.X, e.Y));

			if (control != null)
			{
				// Goes up through the control hierarchy until the view is reached.
				while (control != null && (control as MdiStudio) != View)
				{
					// Every control on the path below the view must implement IDropTarget, or the
					// cast throws.
					if (dragEnter)
					{
						((IDropTarget)control).OnDragEnter(e);
					}
					else
					{
						((IDropTarget)control).OnDragOver(e);
					}

					// The first control whose handler sets a non-None effect wins. For example, if
					// the innermost control leaves None but its parent sets Move, the parent
					// becomes dropCandidate and the walk stops there.
					if (e.Effect != DragDropEffects.None)
					{
						dropCandidate = control;
						return;
					}
					control = control.Parent;
				}
			}

			// This is reached only when no control accepted the drag. fileDrag becomes true only
			// when CheckFileDrag set the effect to Copy.
			DragDropUtils.CheckFileDrag(e);
			fileDrag = e.Effect == DragDropEffects.Copy;
		}

		private static Control GetDropCandidate(Control parent, System.Drawing.Point point)
		{
			// The recursion descends only into children that have children of their own. A child
			// without children is not returned; its parent is. When nothing lies at the point, the
			// parent passed in is the result.
			Control control = parent.GetChildAtPoint(parent.PointToClient(point));

			if (control != null)
			{
				if (control.HasChildren)
				{
					return GetDropCandidate(control, point);
				}
			}
			return parent;
		}

		private void toolTipController_BeforeShow(object sender,
			DevExpress.Utils.ToolTipControllerShowEventArgs e)
		{
			foreach (IToolTipPresenter presenter in listPresenters)
			{
				// A presenter that returns true claims the tooltip, and the remaining presenters
				// are skipped.
				if (presenter.BeforeShow(e))
				{
					return;
				}
			}
		}

		void SubscribeToEvents(IEventsService eventsService)
		{
			// These handlers are View's methods, so UnsubscribeFromEvents must name the same three
			// methods to remove them.
			eventsService.GetEvent<LicenseInfoEvent>().Subscribe(View.OnLicenseInfoEvent, true);
			eventsService.GetEvent<WindowChangedEvent>().Subscribe(View.OnWindowChanged, true);
			eventsService.GetEvent<AppearanceChangedEvent>().Subscribe(View.OnAppearanceChanged, true);
		}

		void UnsubscribeFromEvents(IEventsService eventsService)
		{
			eventsService.GetEvent<LicenseInfoEvent>().Unsubscribe(View.OnLicenseInfoEvent);
			eventsService.GetEvent<WindowChangedEvent>().Unsubscribe(View.OnWindowChanged);
			eventsService.GetEvent<AppearanceChangedEvent>().Unsubscribe(View.OnAppearanceChanged);
		}

		#region Fields

		IDisposable eventSubscriptionToken;
		IDisposable afterInitTimer;
		MdiStudio view;
		readonly BarManager barManager;
		readonly DocumentManager documentManager;
		readonly List<IToolTipPresenter> listPresenters = new List<IToolTipPresenter>();
		IDropTarget dropCandidate;
		bool fileDrag;
		#endregion
	}
}
