using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RP
{
	/// <summary>
	/// Tool window hosted in a dock panel. The content control is created lazily on first show,
	/// handle creation or probe visibility, and creation is attempted at most once after a failure.
	/// </summary>
	internal sealed class ToolWindow : WindowBase, Devart.Shell.IToolWindow, Devart.Shell.IWindow, IDisposable, Devart.Shell.Core.Interfaces.PropertyBrowser.IPropertyBrowserItemsSource, jbh
	{
		private Devart.Shell.IToolWindowControl toolWindowControl;
		private bool creationFailed;
		private readonly int imageId;
		private bool creatingControl;
		private bool showing;
		private bool autoHides;
		private Control visibilityProbe;
		private string controlTypeName;
		private bool restoreVisibility;
		private readonly bool pinned;

		public ToolWindow(IShellWindowService windows, HEt descriptor) : base(windows)
		{
			controlTypeName = descriptor.fFE();
			ID = descriptor.Id;
			Visibility = Devart.Shell.WindowVisibility.Floating;
			imageId = descriptor.ImageId;
			// Without a dock manager no panel, probe or event wiring exists, so members that
			// dereference DockPanel must not be used.
			if (DockManager != null)
			{
				// An empty child control whose VisibleChanged fires when the panel's container is
				// actually shown, which triggers lazy creation of the real content.
				visibilityProbe = new Control();
				visibilityProbe.TabStop = false;
				visibilityProbe.VisibleChanged += OnProbeVisibleChanged;
				DockPanel = DockManager.ggP(DockingStyle.Left, this);
				DockPanel.Margin = new Padding(0);
				DockPanel.Text = DockPanel.TabText = DockPanel.Header = descriptor.Caption;
				DockPanel.ID = descriptor.Id;
				DockPanel.ControlContainer.Controls.Add(visibilityProbe);
				// The panel starts hidden, so the window is only displayed by an explicit show.
				DockPanel.Visibility = DockVisibility.Hidden;
				DockPanel.ClosingPanel += OnPanelClosing;
				DockPanel.ClosedPanel += OnPanelClosed;
				if (imageId >= 0)
					DockPanel.ImageIndex = imageId;
				DockManager.ActivePanelChanged += OnActivePanelChanged;
				DockPanel.VisibilityChanged += OnPanelVisibilityChanged;
				DockPanel.ParentChanged += OnPanelParentChanged;
				DockPanel.HandleCreated += OnPanelHandleCreated;
				pinned = descriptor.Pinned;
				restoreVisibility = descriptor.RestoreVisibility;
			}
		}

		public override void Dispose()
		{
			if (toolWindowControl != null)
			{
				toolWindowControl.Window = null;
				toolWindowControl.FloatingSizeChanged -= OnFloatingSizeChanged;
				IDisposable disposable = toolWindowControl as IDisposable;
				if (disposable != null)
					disposable.Dispose();
				toolWindowControl = null;
			}
			if (visibilityProbe != null)
			{
				visibilityProbe.VisibleChanged -= OnProbeVisibleChanged;
				visibilityProbe.Dispose();
				visibilityProbe = null;
			}
			// DockManager is read here before base.Dispose clears it, so this order must be kept.
			if (DockPanel != null)
			{
				DockManager.ActivePanelChanged -= OnActivePanelChanged;
				DockPanel.VisibilityChanged -= OnPanelVisibilityChanged;
				DockPanel.ParentChanged -= OnPanelParentChanged;
				DockPanel = null;
			}
			ID = Guid.Empty;
			base.Dispose();
		}

		bool jbh.RestoreVisibility
		{
			get { return restoreVisibility; }
		}

		public override string Caption
		{
			get
			{
				if (DockPanel == null)
					return string.Empty;
				return DockPanel.Text;
			}
			set
			{
				// Assigning the same caption again is ignored, so CaptionChanged is not raised
				// redundantly.
				if (DockPanel.Text != value)
				{
					DockPanel.Text = value;
					// An auto-hidden panel draws its caption on the side tab, so it is repainted
					// to show the new text.
					if (DockPanel.Visibility == DockVisibility.AutoHide)
						DockPanel.Invalidate();
					base.Caption = value;
				}
			}
		}

		public DockPanel DockPanel { get; private set; }

		public override bool Visible
		{
			get
			{
				if (DockPanel != null && DockPanel.Visibility != DockVisibility.Hidden)
				{
					// A panel shown as an MDI document counts as visible only while its document
					// is the selected one.
					if (DockPanel.IsMdiDocument)
						return ((DockPanel.Parent as DevExpress.XtraBars.Docking2010.DocumentContainer)?.Document as ShellDocument)?.IsSelected ?? false;
					return true;
				}
				return false;
			}
			set
			{
				if (DockPanel == null)
					return;
				if (value)
				{
					if (!Visible)
					{
						// Restores the remembered auto-hide mode instead of always docking
						// visibly.
						DockPanel.Visibility = autoHides ? DockVisibility.AutoHide : DockVisibility.Visible;
						if (DockPanel.IsMdiDocument)
							DockPanel.Show();
					}
				}
				else
				{
					DockPanel.Visibility = DockVisibility.Hidden;
				}
			}
		}

		public bool AutoHides
		{
			get
			{
				// Tabbed documents never auto-hide, whatever the stored flag says.
				if (IsTabbed)
					return false;
				return (DockPanel != null && DockPanel.Visibility == DockVisibility.AutoHide) || autoHides;
			}
			set
			{
				if (value == AutoHides)
					return;
				// The flag is stored even when hidden, so the next show applies it.
				autoHides = value;
				if (!Visible || DockPanel == null)
					return;
				if (IsTabbed)
					throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
				if (autoHides && DockPanel.Visibility == DockVisibility.AutoHide)
					return;
				DockPanel.Visibility = autoHides ? DockVisibility.AutoHide : DockVisibility.Visible;
			}
		}

		public Guid ID { get; private set; }

		public override IEnumerable<string> Contexts
		{
			get
			{
				if (toolWindowControl == null)
					return null;
				return ((Devart.Shell.IUIContextProvider)toolWindowControl).Contexts;
			}
		}

		public bool IsFloating
		{
			get { return DockPanel != null && DockPanel.FloatForm != null && !IsTabbed; }
			set { }
		}

		public Control HostedControl
		{
			get { return toolWindowControl as Control; }
		}

		public bool IsTabbed
		{
			get
			{
				// Unlike most members, this throws when there is no panel; the message carries the
				// window ID to identify it.
				Devart.Guard.ArgumentNotNull<DockPanel>(DockPanel, "DockPanel, toolwindow : " + ID.ToString());
				return DockPanel.DockedAsTabbedDocument;
			}
			set
			{
				DockPanel.DockedAsTabbedDocument = value;
				// Tabbing clears the auto-hide preference because the two states exclude each
				// other.
				if (value)
					autoHides = false;
			}
		}

		public string PanelId
		{
			get
			{
				if (DockPanel != null)
					return DockPanel.ID.ToString();
				return string.Empty;
			}
		}

		public ToolWindow NextWindow { get; set; }

		public ToolWindow PreviousWindow { get; set; }

		public Devart.Shell.WindowVisibility Visibility { get; set; }

		public object SelectedObjects
		{
			get
			{
				var itemsSource = HostedControl as Devart.Shell.Core.Interfaces.PropertyBrowser.IPropertyBrowserItemsSource;
				if (itemsSource == null)
					return null;
				return itemsSource.SelectedObjects;
			}
		}

		internal bool VisibilityLocked { get; set; }

		private bool Pinned
		{
			get { return pinned; }
		}

		public override bool Close()
		{
			var interaction = toolWindowControl as Devart.Shell.IToolWindowControlInteraction;
			// The content may veto closing; in that case nothing is changed and false is returned.
			if (interaction != null && !interaction.OnToolWindowClosing())
				return false;
			bool wasVisible = Visible;
			ClosePanel();
			// Closing a tabbed document may not raise a visibility change, so the stored
			// visibility is refreshed here.
			if (wasVisible && IsTabbed)
				UpdateVisibility();
			return true;
		}

		public void DetachControls()
		{
			DockPanel.ControlContainer?.Controls.Remove(toolWindowControl as Control);
			DockPanel.ControlContainer?.Controls.Remove(visibilityProbe);
		}

		protected override void InternalShow()
		{
			EnsureControl();
			ShowPanel();
			base.InternalShow();
		}

		private void ShowPanel()
		{
			// While true, panel visibility events do not overwrite autoHides from intermediate
			// states raised during Show.
			showing = true;
			try
			{
				if (autoHides && DockPanel.Visibility != DockVisibility.AutoHide)
				{
					if (IsTabbed)
						throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
					DockPanel.Visibility = DockVisibility.AutoHide;
				}
				DockPanel.Show();
				Form form = DockPanel.FindForm();
				// Brings a floating or other owner form to the front so the shown panel is
				// reachable.
				if (form != null && form != Form.ActiveForm)
					form.Activate();
			}
			finally
			{
				showing = false;
			}
		}

		private void ClosePanel()
		{
			if (DockPanel.IsMdiDocument)
			{
				// MDI documents are closed through the document manager so the previously active
				// document gets activated first; otherwise the panel is closed directly.
				var container = DockPanel.Parent as DevExpress.XtraBars.Docking2010.DocumentContainer;
				if (container != null)
				{
					var host = container.Parent as DevExpress.XtraBars.Docking2010.IDocumentsHost;
					if (host != null)
					{
						if (host.ActiveDocument == container.Document)
							host.ActivatePreviousDocument(host.ActiveDocument, DocumentManager.View);
						((DevExpress.XtraBars.Docking2010.Views.BaseViewController)DocumentManager.View.Controller).Close(container.Document, false);
						return;
					}
				}
			}
			DockPanel.Close();
		}

		/// <summary>
		/// Handles the VisibilityChanged event of the dock panel.
		/// </summary>
		/// <param name="a">Object that raised the event</param>
		/// <param name="b">Contains the event data</param>
		private void OnPanelVisibilityChanged(object a, VisibilityChangedEventArgs b)
		{
			// Ignores events for other panels and for a panel not yet parented during layout
			// changes.
			if (DockPanel.Parent != null && b.Panel == DockPanel)
			{
				UpdateState();
				UpdateFloatingSize();
			}
		}

		/// <summary>
		/// Updates the stored visibility and auto-hide state from the panel.
		/// </summary>
		private void UpdateState()
		{
			// Skips all state tracking while WEm.kkV() holds.
			if (WEm.kkV()) return;
			if (!VisibilityLocked) UpdateVisibility();
			if (!showing) UpdateAutoHides();
		}

		/// <summary>
		/// Handles the ParentChanged event of the dock panel.
		/// </summary>
		/// <param name="a">Object that raised the event</param>
		/// <param name="b">Contains the event data</param>
		private void OnPanelParentChanged(object a, EventArgs b)
		{
			UpdatePinnedState();
		}

		/// <summary>
		/// Creates the underlying control when the handle of the panel is created.
		/// </summary>
		/// <param name="a">Object that raised the event</param>
		/// <param name="b">Contains the event data</param>
		private void OnPanelHandleCreated(object a, EventArgs b)
		{
			EnsureControl();
		}

		/// <summary>
		/// This is a callback function to handle the visibility change of the toolwindow tab panel.
		/// When we detect the panel has become visible, we create the underlying toolwindow control if we have not yet done so.
		/// </summary>
		/// <param name="a">Object that raised the event</param>
		/// <param name="b">Contains the event data</param>
		private void OnProbeVisibleChanged(object a, EventArgs b)
		{
			if (WEm.kkV()) return;
			if (!(a as Control).Visible) return; 
			if (Windows.ODX()) return;
			if (DockPanel == null || DockPanel.Disposing) return;
			// Tabbed windows build their content only once they are the active window, so
			// background tabs stay unloaded.
			if (toolWindowControl == null && (!IsTabbed || Windows.ActiveWindow == this))
			{
				EnsureControl();
				// Visibility is re-checked because creation may have changed it.
				if (toolWindowControl != null && (a as Control).Visible && Windows.ActiveWindow != this)
					(toolWindowControl as Devart.Shell.IToolWindowControlInteraction)?.OnToolWindowActivated();
			}
		}

		/// <summary>
		/// Lets the hosted control cancel the closing of the panel.
		/// </summary>
		/// <param name="a">Object that raised the event</param>
		/// <param name="b">Contains the event data</param>
		private void OnPanelClosing(object a, DockPanelCancelEventArgs b)
		{
			var hostedControl = HostedControl as Devart.Shell.IToolWindowControlInteraction;
			if (hostedControl != null)
			{
				b.Cancel = !hostedControl.OnToolWindowClosing();
			}
		}

		/// <summary>
		/// Callback function to handle the FloatingSizeChanged event of the hosted toolwindow control.
		/// If the toolwindow belongs to a floating window, it updates the floating window size when
		/// a change in the hosted toolwindow control is detected.
		/// </summary>
		/// <param name="a">Object that raised the event</param>
		/// <param name="b">Contains the event data</param>
		private void OnFloatingSizeChanged(object a, EventArgs b)
		{
			UpdateFloatingSize();
		}

		/// <summary>
		/// This callback is called when the toolwindow panel is closed.
		/// </summary>
		/// <param name="a">Object that raised the event</param>
		/// <param name="b">Contains the event data</param>
		private void OnPanelClosed(object a, DockPanelEventArgs b)
		{
			(HostedControl as Devart.Shell.IToolWindowControlInteraction)?.OnToolWindowClosed();
			// Only after the panel has really closed is the base Closed event raised.
			base.Close();
		}

		/// <summary>
		/// Callback function for when the active panel is changed.
		/// When we detect a switch of toolwindow tabs in a panel group to this one, we update our internal data
		/// </summary>
		/// <param name="a">Object that raised the event</param>
		/// <param name="b">Contains the event data</param>
		private void OnActivePanelChanged(object a, ActivePanelChangedEventArgs b)
		{
			if (!DockManager.IsInitialized) return;
			if (b.Panel == DockPanel) UpdateState();
		}

		/// <summary>
		/// Creates the underlying toolwindow tab control, and adds it to the panel in a delayed manner.
		/// </summary>
		/// <remarks>
		/// Creating the underlying toolwindow tab control is delayed until we absolutely need to so it will not show up prematurely on startup.
		/// </remarks>
		private void EnsureControl()
		{
			// Creation is never retried after a failure and never happens during disposal of the
			// window or document manager.
			if (toolWindowControl == null && //not created
				!creationFailed && //not failed before
				!((DevExpress.XtraBars.Docking2010.Base.BaseComponent)DocumentManager).IsDisposing &&
				!IsDisposed)
			{
				// Guards against re-entry, since adding the control can raise the handle and
				// visibility events that call back here.
				if (creatingControl) return;

				// Controls must be created on the UI thread that owns the dock manager.
				if (((System.ComponentModel.ISynchronizeInvoke)Devart.Shell.ServiceManager.SyncInvoke).InvokeRequired)
					throw new InvalidOperationException("Cross-thread operation not valid: Cannot create ToolWindow Control from alternative thread.");
				
				creatingControl = true;
				try
				{
					toolWindowControl = (Devart.Shell.IToolWindowControl)Devart.Shell.Common.Utils.MiscUtils.CreateInstanceWithContainer(controlTypeName, Guid.Empty);
					if (toolWindowControl == null) throw new Devart.Shell.MessageException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Failed to initialize tool window \"{0}\".", Caption));

					toolWindowControl.Window = this;
					toolWindowControl.FloatingSizeChanged += OnFloatingSizeChanged;

					Control ctrl = (Control)toolWindowControl;
					ctrl.Dock = DockStyle.Fill;
					// Initial size matches the container before docking so the first layout does
					// not start at the default size.
					ctrl.Size = DockPanel.ControlContainer.Size;
					ctrl.TabStop = true;

					(DockPanel.ControlContainer).Controls.Add(ctrl);
				}
				catch (Exception ex)
				{
					Devart.Shell.ServiceManager.HandleException(this, ex);
					// The failure is reported once and remembered, so later events do not repeat
					// the error.
					creationFailed = true;
				}
				finally
				{
					creatingControl = false;
					// After a successful creation the probe is no longer needed as a trigger.
					if (!creationFailed)
						visibilityProbe.VisibleChanged -= OnProbeVisibleChanged;
				}
			}
		}

		/// <summary>
		/// Updates the stored visibility of the toolwindow from the state of the panel.
		/// </summary>
		private void UpdateVisibility()
		{
			// While locked, the stored visibility keeps its value regardless of panel state.
			if (VisibilityLocked) return;

			if (Visible)
				Visibility = bEv.ogA(this) ? Devart.Shell.WindowVisibility.Floating : Devart.Shell.WindowVisibility.Docked;
			else
				Visibility = Devart.Shell.WindowVisibility.Hidden;
		}

		/// <summary>
		/// Helper function for updating internal data from changes in the panel.
		/// </summary>
		/// <remarks>
		/// This function is called when the parent of the toolwindow panel changes and sets the pinned state
		/// of the document that hosts the panel.
		/// </remarks>
		private void UpdatePinnedState()
		{
			if (DockPanel.DockedAsTabbedDocument)
			{
				// if toolwindow panel is tabbed as a document then we set the pinning states of the document
				DevExpress.XtraBars.Docking2010.Views.Tabbed.Document doc = (DevExpress.XtraBars.Docking2010.Views.Tabbed.Document)DockPanel.DockManager.DocumentManager.GetDocument(DockPanel);
				if (doc != null)
					doc.Pinned = Pinned;
			}
		}

		/// <summary>
		/// Updates the auto-hide state from the visibility of the panel.
		/// </summary>
		private void UpdateAutoHides()
		{
			switch (DockPanel.Visibility)
			{
				case DockVisibility.Visible:
					autoHides = false;
					break;
				case DockVisibility.AutoHide:
					autoHides = true;
					break;
				// Hidden and other states keep the last auto-hide choice so it is restored on the
				// next show.
				default:
					break;
			}
		}

		private void UpdateFloatingSize()
		{
			if (toolWindowControl == null)
				return;
			if (!IsFloating) return;
			FloatForm floatForm = DockPanel.FloatForm;
			if (floatForm != null)
			{
				Size floatingSize = toolWindowControl.FloatingSize;
				// A zero dimension means the content requests no size on that axis. The height
				// includes the caption bar, e.g. content height 300 with a 20-pixel caption gives
				// a form height of 320.
				if (floatingSize.Height != 0)
					floatForm.Height = floatingSize.Height + floatForm.FloatLayout.CaptionBounds.Height;
				// Width only grows, so a user who widened the floating form keeps that width.
				if (floatingSize.Width != 0 &&
					floatForm.ClientSize.Width < floatingSize.Width)
					floatForm.Width = floatingSize.Width;
			}
		}
	}
}
