/*
 * Hosts a tool window control, created lazily, inside a DevExpress dock panel, and keeps the
 * window's visibility, auto-hide and floating state in step with that panel. The constructor
 * builds the panel around an empty placeholder control. EnsureControl creates the real control by
 * its type name the first time the placeholder becomes visible, the window is shown, or the
 * panel's visibility or the active panel changes. Panel events go through OnPanelStateChanged,
 * which recomputes Visibility and records in lastClickMode whether the panel was last auto-hidden;
 * the Visible and AutoHides setters read that value back. Closing asks the hosted control first,
 * which may veto it, then closes either the tabbed document tagged with this window or the panel
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using Devart;
using Devart.Shell;
using Devart.Shell.Studio;
using Devart.Shell.Common.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Views;
using BaseDocument = DevExpress.XtraBars.Docking2010.Views.BaseDocument;

namespace im
{
	internal sealed class ToolWindow : paf, IToolWindow, IWindow, System.IDisposable, ISelectedObjectsContainer
	{
		#region Fields
		/// <summary>
		/// The real hosted control, null until EnsureControl succeeds and again after Dispose.
		/// </summary>
		private IToolWindowControl component  ;
		/// <summary>
		/// Set when creating the hosted control fails, so EnsureControl never retries.
		/// </summary>
		private bool erroneus;
		private int imageIndex;
		private bool contentLoading;
		/// <summary>
		/// True when the panel was last seen in AutoHide, false when last seen Visible; Hidden
		/// leaves it unchanged.
		/// </summary>
		private bool lastClickMode;
		private bool disableIsTabbedSetter;
		/// <summary>
		/// Placeholder control that stands in the panel until the real control exists; it forwards
		/// focus and triggers lazy creation.
		/// </summary>
		private Control component2;
		private bool isDisposing;
		private string typeName;
		private StudioWindowService service;
		private DockPanel dockPanel;
		private Guid id;
		/// <summary>
		/// Raised while the Visible setter runs, so panel events fired by its calls do not
		/// overwrite lastClickMode.
		/// </summary>
		private bool suppressVisibilityChanged;
		private DockManager component3;
		private DocumentManager controllerClass;
		private ToolWindow previous;
		private ToolWindow next;
		private WindowVisibility windowVisibility;
		#endregion

		#region Constructors
		/// <summary>
		/// Without a dock manager no panel is built and DockPanel stays null. Visibility starts as
		/// Visible even though the panel is created Hidden.
		/// </summary>
		public ToolWindow(StudioWindowService service_param, Guid Guid_param, string classnameClass, string Caption_param, int imageIndex_param)
		{
			this.service = service_param;
			SetDocumentManager(service_param.VkE());
			SetDockManager(service_param.mkn());
			this.typeName = classnameClass;
			this.ID = Guid_param;
			this.Visibility = WindowVisibility.Visible;
			this.imageIndex = imageIndex_param;
			if (GetDockManager() != null)
			{
				this.component2 = new Control()
				{
					TabStop = false
				};
				// Lazy creation: the control is built only once the placeholder is actually shown.
				this.component2.GotFocus += new EventHandler(this.OnPlaceholderGotFocus);
				this.component2.VisibleChanged += new EventHandler(this.OnPlaceholderVisibleChanged);
				this.DockPanel = GetDockManager().AddPanel(DockingStyle.Left);
				this.DockPanel.Margin = new Padding(0);
				this.DockPanel.TabText = this.DockPanel.Header = (this.DockPanel.Text = Caption_param);
				this.DockPanel.ClosingPanel += new DockPanelCancelEventHandler(this.OnPanelClosing);
				this.DockPanel.ID = Guid_param;
				this.DockPanel.ControlContainer.Controls.Add(this.component2);
				this.DockPanel.Visibility = DockVisibility.Hidden;
				this.DockPanel.ClosedPanel += new DockPanelEventHandler(this.OnPanelClosed);
				if (imageIndex_param >= 0)
					this.DockPanel.ImageIndex = imageIndex_param;
				GetDockManager().ActivePanelChanged += new ActivePanelChangedEventHandler(OnActivePanelChanged);
				// Tag links the panel back to this window.
				this.DockPanel.Tag = this;
				this.DockPanel.VisibilityChanged += new VisibilityChangedEventHandler(OnPanelVisibilityChanged);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// isDisposing is set first so that events raised during teardown cannot make EnsureControl
		/// build a new control.
		/// </summary>
		public override void Dispose()
		{
			this.isDisposing = true;
			if (this.component != null)
			{
				this.component.Window = (IToolWindow)null;
				this.component.FloatingSizeChanged -= new EventHandler(OnFloatingSizeChanged);
				System.IDisposable disposable = this.component as System.IDisposable;
				if (disposable != null)
					disposable.Dispose();
				this.component = (IToolWindowControl)null;
			}
			if (this.component2 != null)
			{
				this.component2.GotFocus -= new EventHandler(this.OnPlaceholderGotFocus);
				this.component2.VisibleChanged -= new EventHandler(this.OnPlaceholderVisibleChanged);
				this.component2.Dispose();
				this.component2 = (Control)null;
			}
			if (this.DockPanel != null)
			{
				this.GetDockManager().ActivePanelChanged -= new ActivePanelChangedEventHandler(this.OnActivePanelChanged);
				this.DockPanel.VisibilityChanged -= new VisibilityChangedEventHandler(this.OnPanelVisibilityChanged);
				this.SetDockManager((DockManager)null);
				this.DockPanel = null;
			}
			this.ID = Guid.Empty;
			System.GC.SuppressFinalize((object)this);
		}

		/// <summary>
		/// Returns false without closing when the hosted control's OnToolWindowClosing vetoes.
		/// Visibility is read before closing because CloseDocumentOrPanel changes it; a tabbed
		/// window that was visible then gets Visibility recomputed.
		/// </summary>
		public override bool Close()
		{
			IToolWindowControlInteraction interaction = this.component as IToolWindowControlInteraction;
			if (interaction != null && !interaction.OnToolWindowClosing())
				return false;
			bool wasVisible = this.Visible;
			this.CloseDocumentOrPanel();
			if (wasVisible && this.IsTabbed)
				this.UpdateVisibility();
			if (interaction != null)
				interaction.OnToolWindowClosed();
			return base.Close();
		}

		/// <summary>
		/// Detaches both the hosted control and the placeholder from the panel's container without
		/// disposing either.
		/// </summary>
		public void Guk()
		{
			this.DockPanel.ControlContainer.Controls.Remove(this.component as Control);
			this.DockPanel.ControlContainer.Controls.Remove(this.component2);
		}

		/// <summary>
		/// Without focus, a panel that is hidden inside a hidden root panel stays hidden; otherwise
		/// it is shown. With focus, the first tab stop inside the panel is selected.
		/// </summary>
		protected override void InternalShow(bool SetFocus)
		{
			this.EnsureControl();
			base.InternalShow(SetFocus);
			if (SetFocus)
			{
				this.DockPanel.Show();
				this.DockPanel.Focus();
				this.DockPanel.SelectNextControl((Control)this.DockPanel, true, true, true, true);
			}
			else
			{
				if (this.DockPanel.Visibility == DockVisibility.Hidden && this.DockPanel.RootPanel.Visibility == DockVisibility.Hidden)
					return;
				this.DockPanel.Show();
			}
		}

		/// <summary>
		/// Lets the hosted control cancel a close started from the panel's own UI.
		/// </summary>
		private void OnPanelClosing(object sender, DockPanelCancelEventArgs e)
		{
			IToolWindowControlInteraction interaction = this.HostedControl as IToolWindowControlInteraction;
			if (interaction != null)
				e.Cancel = !interaction.OnToolWindowClosing();
		}

		private void OnPanelClosed(object sender, DockPanelEventArgs e)
		{
			(this.HostedControl as IToolWindowControlInteraction)?.OnToolWindowClosed();
		}

		private void OnPlaceholderGotFocus(object sender, EventArgs e)
		{
			Control component = this.component as Control;
			if (component != null && component.IsHandleCreated)
				component.Focus();
		}

		/// <summary>
		/// Ignores the event when lay.vDy() or service.kkg() is true, when the placeholder became
		/// hidden, when no panel exists, or when the control already exists. A tabbed window is
		/// created only while it is the active window.
		/// </summary>
		private void OnPlaceholderVisibleChanged(object sender, EventArgs e)
		{
			if (lay.vDy() || !(sender as Control).Visible || this.service.kkg() || this.DockPanel == null || this.component != null)
				return;
			if (this.IsTabbed && (object)this.service.ActiveWindow != (object)this)
				return;
			this.EnsureControl();
			if (this.component != null && ((Control)sender).Visible && (object)this.service.ActiveWindow != (object)this)
				(this.component as IToolWindowControlInteraction)?.OnToolWindowActivated();
		}

		/// <summary>
		/// A tabbed window lives as a document in the document manager's view, found by its Tag;
		/// that document is closed through the view controller. Otherwise the dock panel is closed.
		/// </summary>
		private void CloseDocumentOrPanel()
		{
			BaseDocument mdiFormclass3_ = (BaseDocument)null;
			foreach (BaseDocument baseDocument in (IEnumerable<BaseDocument>)this.service.VkE().View.Documents)
			{
				if (baseDocument.Tag == this)
				{
					mdiFormclass3_ = baseDocument;
					break;
				}
			}
			if (mdiFormclass3_ != null)
			{
				((BaseViewController)(object)this.GetDocumentManager().View.Controller).Close(mdiFormclass3_, false);
			}
			else
				this.DockPanel.Close();
		}

		private void EnsureControl()
		{
			// contentLoading blocks re-entry from events raised while the control is being added
			// to the panel.
			if (this.component != null || this.erroneus || this.controllerClass.IsDisposing || this.isDisposing || this.contentLoading)
				return;
			if (((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
				throw new InvalidOperationException("Cross-thread operation not valid: Cannot create ToolWindow Control from alternative thread.");
			this.contentLoading = true;
			try
			{
				this.component = (IToolWindowControl)MiscUtils.CreateInstanceWithContainer(this.typeName,
					Guid.Empty);

				if (this.component == null)
					throw new MessageException(string.Format((IFormatProvider)CultureInfo.CurrentCulture, "Failed to initialize tool window \"{0}\".", (object)this.Caption));
				this.component.Window = (IToolWindow)this;
				this.component.FloatingSizeChanged += new EventHandler(this.OnFloatingSizeChanged);
				Control component = this.component as Control;
				// Fill docking plus the container's current size makes the control occupy the
				// panel at once.
				component.Dock = DockStyle.Fill;
				component.Size = this.DockPanel.ControlContainer.Size;
				component.TabStop = true;
				this.DockPanel.ControlContainer.Controls.Add(component);
			}
			catch (System.Exception ex)
			{
				ServiceManager.HandleException((object)this, ex);
				this.erroneus = true;
			}
			finally
			{
				this.contentLoading = false;
				// After a successful attempt the placeholder's visibility no longer needs to
				// trigger creation.
				if (!this.erroneus)
					this.component2.VisibleChanged -= new EventHandler(this.OnPlaceholderVisibleChanged);
			}
		}

		/// <summary>
		/// Skipped while DrF() is true. A visible window gets Visible or Hidden from gI.QPw; a
		/// window that is not visible is always Hidden.
		/// </summary>
		private void UpdateVisibility()
		{
			if (this.DrF())
				return;
			if (this.Visible)
				this.Visibility = gI.QPw(this) ? WindowVisibility.Visible : WindowVisibility.Hidden;
			else
				this.Visibility = WindowVisibility.Hidden;
		}

		private void UpdateAutoHideMode()
		{
			DockVisibility visibility = this.DockPanel.Visibility;
			if (visibility != DockVisibility.Visible)
			{
				if (visibility != DockVisibility.AutoHide)
					return;
				this.lastClickMode = true;
			}
			else
				this.lastClickMode = false;
		}

		/// <summary>
		/// Reacts only to this window's own panel, and only once that panel has a parent.
		/// </summary>
		private void OnPanelVisibilityChanged(object sender, VisibilityChangedEventArgs e)
		{
			if (this.DockPanel.Parent == null || !(e.Panel == this.DockPanel))
				return;
			this.EnsureControl();
			this.OnPanelStateChanged();
			this.ApplyFloatingSize();
		}

		private void OnPanelStateChanged()
		{
			if (lay.vDy())
				return;
			if (!this.DrF())
				this.UpdateVisibility();
			if (this.suppressVisibilityChanged)
				return;
			this.UpdateAutoHideMode();
		}

		private BaseDocument FindDocument()
		{
			return ((BaseMutableList<BaseDocument>)this.GetDocumentManager().View.Documents).FindFirst(new Predicate<BaseDocument>((BaseDocument a) => a.Tag == this));
		}

		/// <summary>
		/// Zero in either dimension of FloatingSize leaves that dimension alone. Example:
		/// FloatingSize 400x300 with a 22-pixel caption gives a float form 322 high; width becomes
		/// 400 only if the client width is below 400, so a 500-wide form stays 500.
		/// </summary>
		private void ApplyFloatingSize()
		{
			if (this.component == null || !this.IsFloating)
				return;
			FloatForm floatForm = this.DockPanel.FloatForm;
			if (floatForm != null)
			{
				Size floatingSize = this.component.FloatingSize;
				if (floatingSize.Height != 0)
					floatForm.Height = floatingSize.Height + floatForm.FloatLayout.CaptionBounds.Height;
				if (floatingSize.Width != 0 && floatForm.ClientSize.Width < floatingSize.Width)
					floatForm.Width = floatingSize.Width;
			}
		}

		private void OnFloatingSizeChanged(object sender, System.EventArgs e)
		{
			this.ApplyFloatingSize();
		}
		/// <summary>
		/// EnsureControl runs before the panel check, so an active-panel change anywhere in the
		/// dock manager can create this window's control.
		/// </summary>
		private void OnActivePanelChanged(object sender, ActivePanelChangedEventArgs e)
		{
			this.EnsureControl();
			if (e.Panel != this.DockPanel)
				return;
			this.OnPanelStateChanged();
		}
		#endregion

		#region Properties
		public override string Caption
		{
			get
			{
				if (this.DockPanel == null)
					return string.Empty;
				return this.DockPanel.Text;
			}
			set
			{
				// Writes only on a real change, updating both the panel text and the base caption.
				if (this.DockPanel.Text != value)
				{
					this.DockPanel.Text = value;
					base.Caption = value;
				}
			}
		}

		public DockPanel DockPanel
		{
			get
			{
				return this.dockPanel;
			}
			private set
			{
				this.dockPanel = value;
			}
		}

		/// <summary>
		/// Returns the panel's ID as text, or an empty string when there is no panel.
		/// </summary>
		public string Vr3()
		{
			if (this.DockPanel == null)
				return string.Empty;
			return this.DockPanel.ID.ToString();
		}

		/// <summary>
		/// Trv/QrP and FrM/hrx read and write the previous and next links to other tool windows;
		/// nothing here uses them.
		/// </summary>
		public ToolWindow Trv()
		{
			return this.previous;
		}

		public void QrP(ToolWindow value)
		{
			this.previous = value;
		}

		public ToolWindow FrM()
		{
			return this.next;
		}

		public void hrx(ToolWindow value)
		{
			this.next = value;
		}

		public override bool Visible
		{
			get
			{
				if (this.DockPanel != null)
					return this.DockPanel.Visibility != DockVisibility.Hidden;
				return false;
			}
			protected set
			{
				// Show() can raise panel visibility events; this flag keeps them from resetting
				// lastClickMode before it is read below.
				this.suppressVisibilityChanged = true;
				try
				{
					if (this.Visible == value || this.GetDockManager() == null)
						return;
					if (value)
					{
						this.DockPanel.Show();
						// Restores auto-hide remembered from the last time the panel was shown; a
						// tabbed window cannot enter auto-hide and throws instead.
						if (this.lastClickMode)
						{
							if (this.IsTabbed)
								throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
							this.DockPanel.Visibility = DockVisibility.AutoHide;
							this.DockPanel.HideImmediately();
						}
					}
					else
						this.CloseDocumentOrPanel();
				}
				finally
				{
					this.suppressVisibilityChanged = false;
				}
			}
		}

		public bool AutoHides
		{
			// Tabbed windows never auto-hide. A panel that is currently AutoHide reports true;
			// otherwise the remembered lastClickMode is returned, so a hidden window still reports
			// its last mode.
			get
			{
				if (this.IsTabbed)
					return false;
				if (this.DockPanel == null || this.DockPanel.Visibility != DockVisibility.AutoHide)
					return this.lastClickMode;
				return true;
			}
			set
			{
				if (value == this.AutoHides)
					return;
				// The preference is stored even while hidden or without a panel, and the Visible
				// setter applies it on the next show.
				this.lastClickMode = value;
				if (!this.Visible || this.DockPanel == null)
					return;
				if (this.IsTabbed)
					throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
				if (this.lastClickMode && this.DockPanel.Visibility == DockVisibility.AutoHide)
					return;
				this.DockPanel.Visibility = this.lastClickMode ? DockVisibility.AutoHide : DockVisibility.Visible;
			}
		}

		public Guid ID
		{
			get
			{
				return this.id;
			}
			private set
			{
				this.id = value;
			}
		}

		/// <summary>
		/// Null until the hosted control exists.
		/// </summary>
		public override IEnumerable<string> Contexts
		{
			get
			{
				if (this.component == null)
					return (IEnumerable<string>)null;
				return this.component.Contexts;
			}
		}

		public WindowVisibility Visibility
		{
			get
			{
				return this.windowVisibility;
			}
			set
			{
				this.windowVisibility = value;
			}
		}

		/// <summary>
		/// True only for an untabbed panel that has a float form; the setter ignores its value.
		/// </summary>
		public bool IsFloating
		{
			get
			{
				if (this.DockPanel != null && this.DockPanel.FloatForm != null)
					return !this.IsTabbed;
				return false;
			}
			set
			{
			}
		}

		public Control HostedControl
		{
			get
			{
				return this.component as Control;
			}
		}

		public bool IsTabbed
		{
			get
			{
				// Throws through Guard when the panel is absent, with the window ID in the
				// message.
				Guard.ArgumentNotNull<DockPanel>(this.DockPanel, "DockPanel, toolwindow : " + this.ID.ToString());
				return this.DockPanel.DockedAsTabbedDocument;
			}
			set
			{
				this.DockPanel.DockedAsTabbedDocument = value;
				if (!value)
					return;
				// Entering tabbed mode clears the auto-hide memory, since showing a tabbed window
				// with lastClickMode set would throw.
				this.lastClickMode = false;
			}
		}

		/// <summary>
		/// When true, UpdateVisibility and OnPanelStateChanged leave Visibility unchanged; frC sets
		/// it.
		/// </summary>
		internal bool DrF()
		{
			return this.disableIsTabbedSetter;
		}

		internal void frC(bool value)
		{
			this.disableIsTabbedSetter = value;
		}

		private DockManager GetDockManager()
		{
			return this.component3;
		}

		private void SetDockManager(DockManager manager)
		{
			this.component3 = manager;
		}

		private DocumentManager GetDocumentManager()
		{
			return this.controllerClass;
		}

		private void SetDocumentManager(DocumentManager manager)
		{
			this.controllerClass = manager;
		}
		#endregion
	}
}
