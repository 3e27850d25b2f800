using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Represents a presenter for the form that you must use in composition with the view.
	/// </summary>
	/// <remarks>
	/// The presenter initializes view with the essential logic, performs validation, prepares data and notifies view about changes.
	/// </remarks>
	internal class MainFormPresenter : IDisposable
	{
		private IDisposable disposableDocumentService;
		private IDisposable disposableEventsService;
		private IDisposable disposableImageRepository;
		private IDisposable disposableVisualStyleService;
        private BarManager barManager;
        private DocumentManager documentManager;
        private bool isFileDrop;
        private IDropTarget dropTarget;
		private MainForm View { get; set; }

		/// <summary>
		/// Creates an instance of the MainFormPresenter object.
		/// </summary>
		/// <param name="view">Represents a view for this presenter that is a form that is hosting a MainFormPresenter instance.</param>
		public MainFormPresenter(MainForm view)
		{
			View = view;

            barManager = (BarManager)view.BarManager;
            documentManager = (DocumentManager)view.DocumentManager;

            ToolTipController toolTipController = ((BarManager)view.BarManager).GetToolTipController();
            toolTipController.ToolTipType = ToolTipType.Standard;
            toolTipController.BeforeShow += ShowCommandTooltip;
		}

		#region IDisposable Members

	    /// <summary>
	    /// Perform additional actions that should be done before the object destroys.
	    /// </summary>
	    public void Dispose()
		{
			// The visual style subscription is released here, so its handler does not run
			// after Dispose.
			if (disposableVisualStyleService != null)
				disposableVisualStyleService.Dispose();
			if (disposableDocumentService != null)
				disposableDocumentService.Dispose();
			if (disposableImageRepository != null)
				disposableImageRepository.Dispose();
			if (disposableEventsService != null)
				disposableEventsService.Dispose();
		}

		#endregion

	    /// <summary>
	    /// Represents the method that will handle the DragEnter event of main form
	    /// </summary>
	    /// <param name="drgevent">An System.Windows.DragEventArgs that contains the event data.</param>
		public void OnDragEnter(DragEventArgs drgevent)
		{
		    // Each drag event starts from no target and no effect, so a control that accepted an
		    // earlier position does not keep the drop after the cursor moves off it.
		    dropTarget = null;
            drgevent.Effect = DragDropEffects.None;
		    FindDropTarget(true, drgevent);
		}

	    /// <summary>
	    /// Represents the method that will handle the DragOver event of main form
	    /// </summary>
	    /// <param name="drgevent">An System.Windows.DragEventArgs that contains the event data.</param>
		public void OnDragOver(DragEventArgs drgevent)
		{
		    dropTarget = null;
            drgevent.Effect = DragDropEffects.None;
		    FindDropTarget(false, drgevent);
		}

	    /// <summary>
	    /// Represents the method that will handle the DragDrop event of main form
	    /// </summary>
	    /// <param name="drgevent">An System.Windows.DragEventArgs that contains the event data.</param>
        /// <returns>true if drag drop operation is executed on some drop target; otherwise, false.</returns>
	    public bool OnDragDrop(DragEventArgs drgevent)
		{
		    // File drops win over a control target; the flag is cleared by the drop, as no DragLeave
		    // follows it.
		    if (isFileDrop)
		    {
		        isFileDrop = false;
                DragDropUtils.DragDropFile(drgevent);
                return true;
		    }
		    if (dropTarget != null)
		    {
		        dropTarget.OnDragDrop(drgevent);
		        // The target is cleared after one drop so a later drop cannot reach a stale
		        // control.
		        dropTarget = null;
		        return true;
		    }
		    return false;
		}

	    /// <summary>
	    /// Represents the method that will handle the DragLeave event of main form
	    /// </summary>
        /// <param name="e">An System.EventArgs that contains the event data.</param>
        public void OnDragLeave(EventArgs e)
		{
		    isFileDrop = false;
		    dropTarget = null;
		}

	    /// <summary>
	    /// Represents the method that will handle the Load event of main form
	    /// </summary>
		public void OnLoad()
		{
			// The actions run once the service exists, and the returned handle runs the inverse
			// action on Dispose to detach the handlers.
			disposableDocumentService = ServiceManager.DoWhenServiceCreated<IDocumentService>(action: documentService => {
				documentService.ActiveDocumentChanged += DocumentServiceActiveDocumentChanged;
				documentService.DocumentReloaded += DocumentServiceDocumentReloaded;
			}, inverseAction: documentService => {
				documentService.ActiveDocumentChanged -= DocumentServiceActiveDocumentChanged;
				documentService.DocumentReloaded -= DocumentServiceDocumentReloaded;
			});

			disposableEventsService = ServiceManager.DoWhenServiceCreated<IEventsService>(action: service => {
				// The handler is unsubscribed in the inverse action, so the view stops getting
				// license updates once the presenter is disposed.
				service.GetEvent<LicenseInfoEvent>().Subscribe(View.UpdateUserInfo, true);
			}, inverseAction: service => {
				service.GetEvent<LicenseInfoEvent>().Unsubscribe(View.UpdateUserInfo);
			});

			disposableImageRepository = ServiceManager.DoWhenServiceCreated<IImageRepository>(service => {
                barManager.Images = service.ImageList;
                documentManager.Images = service.ImageList;
			});

			disposableVisualStyleService = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(action: service => {
				service.StyleChanged += VisualStyleServiceStyleChanged;
			}, inverseAction: service => {
				service.StyleChanged -= VisualStyleServiceStyleChanged;
			});

			if (ServiceManager.StatusBar != null)
				ServiceManager.StatusBar.SetText(GlossaryRes.Ready);

			if (ServiceManager.Output != null)
				ServiceManager.Output.OutputString("General", string.Format(System.Globalization.CultureInfo.CurrentCulture, ShellSR.ApplicationStarted, DateTime.Now), false);

			if (ServiceManager.Windows != null && ServiceManager.Windows.ActiveWindow != null)
				ServiceManager.Windows.ActiveWindow.Activate();
		}

        private void FindDropTarget(bool canDrop, DragEventArgs e)
        {
            Control dropControl = FindDropControl(View, new Point(e.X, e.Y));
            if (dropControl != null)
            {
                // Walk from the deepest control up through its parents until one accepts the drag;
                // the form itself is never asked, so a drop that no child claims falls through to
                // the file check.
                for (IDropTarget dt = dropControl; dt != null && dt != View; dt = dropControl)
                {
                    if (canDrop)
                        dt.OnDragEnter(e);
                    else
                        dt.OnDragOver(e);
                    if (e.Effect != DragDropEffects.None)
                    {
                        // The accepting control is kept so that OnDragDrop hands the drop to the
                        // same control that set the effect.
                        dropTarget = dropControl;
                        isFileDrop = false;
                        return;
                    }
                    dropControl = dropControl.Parent;
                }
            }

            // Reached only when no control accepted; a Copy effect from the file check marks the
            // drag as a file drop.
            DragDropUtils.CheckFileDrag(e);
            isFileDrop = e.Effect == DragDropEffects.Copy;
        }

        private static Control FindDropControl(Control container, Point screenPoint)
        {
            // Recurses only into children that have children of their own, so the result is the
            // innermost container under the point, or the container itself when no child is hit.
            Control control = container.GetChildAtPoint(container.PointToClient(screenPoint));
            if (control != null && control.HasChildren)
                return FindDropControl(control, screenPoint);
            return container;
        }

		private void DocumentServiceDocumentReloaded(IDocument document)
		{
		    View.UpdateCaption();
		}

		private void DocumentServiceActiveDocumentChanged(object sender, EventArgs e)
		{
			View.UpdateCaption();
		}

		private void ShowCommandTooltip(object sender, ToolTipControllerShowEventArgs e) {
		    // Falls back to the highlighted link when the tooltip target is not a bar link; no
		    // tooltip is shown while any popup is open.
		    BarItemLink link = e.SelectedObject as BarItemLink ?? barManager.SelectionInfo.HighlightedLink;
            if (link == null || barManager.SelectionInfo.OpenedPopups.Count > 0)
                return;

			ICommandBarControl bc = link.Item.Tag as ICommandBarControl;
			if (bc != null && bc.Command != null) {
				((IInternalBarControl)bc).PrepareForUpdate();
				ServiceManager.Commands.UpdateCommand(bc.Command, null);
				
				e.Show = bc.Command.ToolTip != null;
				if (e.Show)
				{
					IShortcutTableEntry shortcut = CommandBarService.GetCommandShortcut(bc.Command);
					// The shortcut is appended in parentheses, e.g. "Save (Ctrl+S)"; no suffix is
					// added when no shortcut is bound.
					string shortcutStr = shortcut == null ? string.Empty : string.Format(System.Globalization.CultureInfo.CurrentCulture, " ({0})", new BarShortcut((Keys)shortcut.FirstKey, (Keys)shortcut.SecondKey));
					e.ToolTip = bc.Command.ToolTip + shortcutStr;
				}
			}
		}

		private void VisualStyleServiceStyleChanged(object sender, EventArgs e)
		{
			foreach (BaseDocument doc in documentManager.View.Documents)
			{
				if (doc.IsDockPanel)
				{
					FloatForm form = (FloatForm)doc.Form;
					// Update image index when the ref remains same
					if (form.FloatLayout.ImageIndex >= 0)
					{
						// The image is cleared first so the index takes effect even when the
						// reference stays the same.
						doc.Image = null;
						doc.ImageIndex = form.FloatLayout.ImageIndex;
					}
				}
			}

			IWindowService windowService = ServiceManager.GetService<IWindowService>();
			if (windowService == null)
				return;

			foreach (object window in windowService)
			{
				StudioDocumentWindow docWindow = window as StudioDocumentWindow;
				if (docWindow != null)
					docWindow.OnDocumentStateChanged();
			}
		}
	}

    internal class SplashScreenManagerSta : DevExpress.XtraSplashScreen.SplashScreenManager
    {
        public SplashScreenManagerSta(Type splashFormType, DevExpress.XtraSplashScreen.SplashFormProperties info)
            : base(splashFormType, DevExpress.XtraSplashScreen.SplashFormStartPosition.Default, Point.Empty, info)
        {
        }

        protected override DevExpress.XtraSplashScreen.ThreadManagerBase CreateThreadManager()
        {
            return new SplashScreenManagerStaThreadManager(this);
        }

        private class SplashScreenManagerStaThreadManager : DevExpress.XtraSplashScreen.SplashScreenThreadManager
        {
            public SplashScreenManagerStaThreadManager(DevExpress.XtraSplashScreen.SplashScreenManager owner)
                : base(owner)
            {
            }

            protected override void InitThread()
            {
                // The splash thread is set to STA before it starts, because Windows Forms controls
                // need a single-threaded apartment.
                this.Thread.SetApartmentState(System.Threading.ApartmentState.STA);
                base.InitThread();
            }
        }
    }
}
