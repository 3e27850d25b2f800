/*
 * Connects the main view's bar and document managers to the shared image list, routes tooltip
 * display through a list of factories, subscribes the view's handlers to application events, and
 * routes drag-and-drop. RsDragEnter and RsDragOver find the control under the cursor and walk up
 * its parents, asking each to handle the drag. The first control that sets an effect is remembered
 * for RsDragDrop. If none does, a file-drag check decides whether the drop will open files.
 * RsDragDropCanceled clears that state, and Dispose releases the event subscriptions created by
 * InitializeDockManager.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Widget;

namespace Devart.Shell.Studio
{
	class WindowManager : IDisposable
	{
		private IDisposable _environmentSubscription;
		private IDisposable _documentSubscription;
		private DevExpress.XtraBars.BarManager _barManager;
		private DevExpress.XtraBars.Docking2010.DocumentManager _document;

		private bool _isFileDrop;
		private IDropTarget _dragDropTarget;
		private WindowManagerView _view;
		
		/// <summary>
		/// Factories are asked in insertion order, and the first one whose Process returns true
		/// ends the search.
		/// </summary>
		private System.Collections.Generic.List<IToolTipFactory> _tooltips = new System.Collections.Generic.List<IToolTipFactory>();
		
		public WindowManager(WindowManagerView view)
		{
			_view = view;
			
			_barManager = (DevExpress.XtraBars.BarManager) view.BarManager;
			_document = (DevExpress.XtraBars.Docking2010.DocumentManager) view.DocumentManager;
			
			((DevExpress.XtraBars.BarManager) view.BarManager).GetToolTipController().BeforeShow += HandleBeforeShow;

			IImageRepository imgRepository = ServiceManager.GetService<IImageRepository>();
			_barManager.Images = imgRepository.ImageList;
			_document.Images = imgRepository.ImageList;
			
			_tooltips.Add(new RightClickToolTipFactory(_barManager));
			_tooltips.Add(new WidgetBarTabToolTip());
		}
		
		private WindowManagerView View
		{
			get { return _view; }
			set { _view = value; }
		}
		
		public void Dispose()
		{
			if (_documentSubscription != null)
				_documentSubscription.Dispose();
			_documentSubscription = null;
			
			if (_environmentSubscription != null)
				_environmentSubscription.Dispose();
			_environmentSubscription = null;
		}

		public void RsDragEnter(DragEventArgs e)
		{
			// Reset on every enter and over, so a target found at an earlier cursor position is
			// not used at drop time.
			_dragDropTarget = null;
			e.Effect = DragDropEffects.None;
			
			DragDragPopupHandler(true, e);
		}

		public void RsDragOver(DragEventArgs e)
		{
			_dragDropTarget = null;
			e.Effect = DragDropEffects.None;
			
			DragDragPopupHandler(false, e);
		}

		public bool RsDragDrop(DragEventArgs e)
		{
			// A pending file drop is checked first and takes priority over a remembered control
			// target; both flags are cleared once the drop is handled.
			if (_isFileDrop) {
				_isFileDrop = false;
				DragDropUtils.DragDropFile(e);
				return true;
			}
			
			if (_dragDropTarget != null)
			{
				_dragDropTarget.OnDragDrop(e);
				_dragDropTarget = null;
				return true;
			}
			
			return false;
		}
		
		public void RsDragDropCanceled(EventArgs e)
		{
			_isFileDrop = false;
			_dragDropTarget = null;
		}
		
		public void InitializeDockManager()
		{
			// First delegate subscribes the view's handlers to three events and the second removes
			// them; the returned handle is released in Dispose.
			_environmentSubscription = ServiceManager.DoWhenServiceCreated<IEventsService>(delegate(IEventsService service) {
			                                                                               	service.GetEvent<LicenseInfoEvent>().Subscribe(View.HandleLicenseInfo, true);
			                                                                               	service.GetEvent<ViewEvent>().Subscribe(View.HandleViewEvent, true);
			                                                                               	service.GetEvent<ButtonEvent>().Subscribe(View.HandleButtonEvent, true);
			                                                                               }, delegate(IEventsService service) {
			                                                                               	service.GetEvent<LicenseInfoEvent>().Unsubscribe(View.HandleLicenseInfo);
			                                                                               	service.GetEvent<ViewEvent>().Unsubscribe(View.HandleViewEvent);
			                                                                               	service.GetEvent<ButtonEvent>().Unsubscribe(View.HandleButtonEvent);
			                                                                               });

			if (ServiceManager.StatusBar != null)
				ServiceManager.StatusBar.ResetText();

			if (ServiceManager.Output != null)
				ServiceManager.Output.OutputString("General", string.Format(CultureInfo.CurrentCulture, ShellSR.ApplicationStarted, DateTime.Now), false);

			if (ServiceManager.Windows != null && ServiceManager.Windows.ActiveWindow != null)
				ServiceManager.Windows.ActiveWindow.Show();
		}
		
		#region Dragdrop Popup window

		private void DragDragPopupHandler(bool isDragEnter, DragEventArgs e)
		{
			Control control = GetTargetControl(View, new System.Drawing.Point(e.X, e.Y));
			
			if (control != null)
			{
				// Walks from the hit control up through its parents, stopping at null or at the
				// view itself, so the view is never asked.
				for(IDropTarget target = control; target != null && (object)target != View; target = control)
				{
					if (isDragEnter) {
						target.OnDragEnter(e);
					} else {
						target.OnDragOver(e);
					}
					
					// The first control in the chain that sets a non-None effect becomes the drop
					// target.
					if (e.Effect != DragDropEffects.None) {
						_dragDropTarget = control;
						return;
					}
					
					control = control.Parent;
				}
			}
			
			// Reached when no control accepted the drag; a Copy effect set by CheckFileDrag marks
			// the drag as a file drop.
			DragDropUtils.CheckFileDrag(e);
			_isFileDrop = e.Effect == DragDropEffects.Copy;
		}

		/// <summary>
		/// Recurses only into children that have children of their own, so a leaf control is never
		/// returned. For example, a cursor over a button inside a panel returns the panel; with no
		/// child under the cursor, the control passed in is returned.
		/// </summary>
		private static Control GetTargetControl(Control control, System.Drawing.Point cur)
		{
			Control target = control.GetChildAtPoint(control.PointToClient(cur));
			
			if (target != null && target.HasChildren)
				return GetTargetControl(target, cur);
			
			return control;
		}
		
		#endregion

		#region ToolTip
		
		/// <summary>
		/// Lets each factory in turn try to handle the tooltip; the rest are skipped once one
		/// succeeds.
		/// </summary>
		private void HandleBeforeShow(object sender, DevExpress.Utils.ToolTipControllerShowEventArgs e)
		{
			foreach (IToolTipFactory tooltip in _tooltips)
			{
				if (tooltip.Process(e))
					return;
			}
		}
		
		#endregion

	}
}
