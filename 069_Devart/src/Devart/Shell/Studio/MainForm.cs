/*
 * Runs the main shell window on the DevExpress ToolbarForm, which hosts the bar manager, the dock
 * manager and a tabbed document manager. The constructor builds the controls and restores the
 * window position, size and state from the registry. OnHandleCreated publishes the form as the
 * main window. OnLoad then registers the drop target, restores toolbar state and adds the
 * caption-bar items, and only after that composes the title. Licence and update notifications add
 * or refresh caption-bar buttons on demand: the user button is built on its first update and its
 * popup only when subscription text arrives. OnClosed saves the layout and sets m_fInClose, which
 * stops later title rebuilds.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DevExpress.Skins.XtraForm;
using DevExpress.XtraBars;
using DevExpress.XtraBars.ToolbarForm;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Studio.XtraBars.Docking2010;
using Microsoft.WindowsAPICodePack.Taskbar;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Besides being the shell window, it reports IProgress&lt;int&gt; values to the taskbar
	/// progress indicator and exposes its managers to command code through ICommandsHost.
	/// </summary>
	internal sealed class MainForm : ToolbarForm, ICommandsHost, AriesBaseForm, IOwnerEx, IBarManagerProvider, IProgress<int>
	{
		/// <summary>
		/// Message id checked after base processing in WndProc; a zero wParam means the window has
		/// just been disabled.
		/// </summary>
		private const int WM_ENABLE = 0x000A;
		/// <summary>
		/// System-metric indices for the window edge width and height, used to shift the maximized
		/// position in the WM_GETMINMAXINFO handling.
		/// </summary>
		private const int SM_CXEDGE = 45;
		private const int SM_CYEDGE = 46;
		/// <summary>
		/// Image indices passed to ServiceManager.Images for the update button and the warning
		/// glyph.
		/// </summary>
		private const int GlyphUpdateInfo = 72;
		private const int GlyphWarning = 21;

		/// <summary>
		/// InitializeComponent must run first because every later step uses barManagerMain or the
		/// form properties it sets up.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			barManagerMain.AllowCustomization = ServiceManager.Shell.InitParameters.UI.ToolbarsCustomization;

			m_dropTargetHelper = new DropTargetHelper(this);

			Font = VisualStyleConstants.FontUI;
			AllowDrop = true;

			var toolTipCtrl = barManagerMain.GetToolTipController();
			toolTipCtrl.SuperTipMaxWidth = 1200;
			toolTipCtrl.AllowHtmlText = true;
			toolTipCtrl.ToolTipType = DevExpress.Utils.ToolTipType.SuperTip;

			Tracer.WriteInfoLine("InitializeComponent complete");

			Icon = ServiceManager.Shell.ProductInfo.Icon;

			// A temporary Form receives the stored position, size and state, and those values are
			// copied onto this form only when loading succeeds; Maximized is the default state
			// passed to the loader.
			Form form = new Form();
			if (RegUtils.LoadRegistryWindowInfo(ServiceManager.Shell.GetRegistryRoot() + "Windows\\MainForm", form, LayoutInfo.Position | LayoutInfo.Size | LayoutInfo.State, FormWindowState.Maximized))
			{
				base.WindowState = form.WindowState;
				base.Width = form.Size.Width;
				base.Height = form.Size.Height;
				base.Location = form.Location;
				base.StartPosition = FormStartPosition.Manual;
			}
			else
			{
				// With no saved layout the window is sized to 80% of the primary working area, so
				// 1920x1040 gives 1536x832, then centred and maximized.
				base.Width = Screen.PrimaryScreen.WorkingArea.Width * 80 / 100;
				base.Height = Screen.PrimaryScreen.WorkingArea.Height * 80 / 100;
				base.StartPosition = FormStartPosition.CenterScreen;
				WindowState = FormWindowState.Maximized;
			}

			DevExpress.XtraEditors.Drawing.MouseWheelHelper.SmartMouseWheelProcessing = false;

			// Only in a 64-bit process, where IntPtr.Size is 8, is the DevExpress subclasser
			// exception switch turned off.
			if (IntPtr.Size == 8) { DevExpress.Utils.Drawing.Helpers.Win32SubclasserException.Allow = false; }

			Tracer.WriteInfoLine("Form state loaded");
		}

		/// <summary>
		/// Builds the title as "project - caption postfix". For example, project "Sales", caption
		/// "Studio" and postfix "(Admin)" give "Sales - Studio (Admin)". It does nothing while
		/// closing or before the handle exists; OnLoad calls it once the handle is there.
		/// </summary>
		internal void OnCaptionBaseChanged()
		{
			if (m_fInClose || !IsHandleCreated) { return; }

			var title = new StringBuilder(256);

			// The project service may be absent or have no current project; in both cases the
			// title starts directly with the caption base.
			IProjectService svc = ServiceManager.TryGetService<IProjectService>();
			if (svc != null)
			{
				IProject currentProject = svc.CurrentProject;
				if (currentProject != null)
				{
					title.Append(currentProject.Name);
					title.Append(" - ");
				}
			}


			title.Append(m_captionBase);

			if (!string.IsNullOrEmpty(m_postFix))
			{
				title.AppendFormat(" {0}", m_postFix);
			}

			Text = title.ToString();
		}

		/// <summary>
		/// Handlers see every message before the form does; returning true swallows the message so
		/// base.WndProc never runs.
		/// </summary>
		internal event WndProcEventHandler WndProcEvent;

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// Falls back to the general help contents only when no control has already handled the
			// F1 request.
			if (!hevent.Handled)
			{
				hevent.Handled = MiscUtils.ShowHelpFromF1Keyword(CommonHelpKeywords.HelpContents);
			}

			base.OnHelpRequested(hevent);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			// Other shell code finds the owner window through ServiceManager.MainWindow, so it is
			// set as soon as a handle exists.
			Devart.Shell.ServiceManager.MainWindow = this;

			// Clears any parent window so the form stays a top-level window.
			UnsafeNativeMethods.SetParent(Handle, IntPtr.Zero);
		}

		protected override void OnLoad(EventArgs e)
		{
			// The designer loads the form too; none of the runtime registration or service access
			// should happen there.
			if (DesignMode) { return; }

			m_dropTargetHelper.Register();
			// Toolbar state and visibility are restored before LoadUi adds the caption-bar items,
			// and the caption is composed last because the handle now exists.
			barManagerMain.LoadStateToolbar();
			barManagerMain.LoadToolbarVisible();

			LoadUi();

			base.OnLoad(e);

			OnCaptionBaseChanged();
		}

		protected override void WndProc(ref Message m)
		{
			if (WndProcEvent != null && WndProcEvent.Invoke(ref m))
			{
				return;
			}

			try
			{
				base.WndProc(ref m);

				// The cast relies on InitializeComponent having created m_documentManager as a
				// StudioDocumentManager.
				if (m.Msg == WM_ENABLE)
				{
					if (m.WParam == IntPtr.Zero)
					{
						// the window has been disabled
						((StudioDocumentManager)this.DocumentManager).OnOwnerDisabled();
					}
				}

				// Base processing has already filled in the default MINMAXINFO; only the maximized
				// position is changed, to minus twice the edge metric, so an edge of 2 gives (-4,
				// -4). The result is written back into the structure at LParam.
				if (m.Msg == NativeMethods.WM_GETMINMAXINFO)
				{
					NativeMethods.MINMAXINFO mmi = (NativeMethods.MINMAXINFO)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.MINMAXINFO));

					mmi.ptMaxPosition.X = -UnsafeNativeMethods.GetSystemMetrics(SM_CXEDGE) * 2;
					mmi.ptMaxPosition.Y = -UnsafeNativeMethods.GetSystemMetrics(SM_CYEDGE) * 2;

					Marshal.StructureToPtr(mmi, m.LParam, true);
				}
			}
			catch (ObjectDisposedException e)
			{
				Tracer.WriteException(e);
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// The flag makes closing run once and also blocks OnCaptionBaseChanged from touching
			// the title afterwards.
			if (m_fInClose) { return; }
			m_fInClose = true;

			base.OnClosed(e);

			// Saved under the same registry key the constructor reads, so the next start restores
			// this position, size and state.
			RegUtils.SaveRegistryWindowInfo(ServiceManager.Shell.GetRegistryRoot() + "Windows\\MainForm", this, LayoutInfo.Position | LayoutInfo.Size | LayoutInfo.State);

			base.Visible = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Replaces the published main window with a zero-handle wrapper so callers of
				// ServiceManager.MainWindow stop getting the disposed form.
				Devart.Shell.ServiceManager.MainWindow = new Devart.Shell.Win32Window(IntPtr.Zero);
				components?.Dispose();
				m_dropTargetHelper?.Dispose();
				m_dropTargetHelper = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The drag events are passed to DropTargetHelper first, so its handling runs before the
		/// base form events are raised.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			m_dropTargetHelper.OnDragEnterForm(drgevent);
			base.OnDragEnter(drgevent);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			m_dropTargetHelper.OnDragOverForm(e);
			base.OnDragOver(e);
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			// The base DragDrop event is raised only when the helper did not consume the drop.
			if (!m_dropTargetHelper.OnDragDropForm(drgevent))
			{
				base.OnDragDrop(drgevent);
			}
		}

		protected override void OnDragLeave(EventArgs e)
		{
			m_dropTargetHelper.OnDragLeaveForm(e);
			base.OnDragLeave(e);
		}

		/// <summary>
		/// UpdateTitleBarCaption casts FormPainter to MainFormPainter, so this override must keep
		/// returning that type.
		/// </summary>
		protected override FormPainter CreateFormBorderPainter()
		{
			return new MainFormPainter(this, LookAndFeel);
		}

		/// <summary>
		/// Skin changes alter the painter's title colours, so the title label is recoloured.
		/// </summary>
		protected override void OnLookAndFeelChangedCore()
		{
			base.OnLookAndFeelChangedCore();

			UpdateTitleBarCaption();
		}

		#region AriesBaseForm
		/// <summary>
		/// Forwards the interface call to the protected Form.ProcessDialogChar.
		/// </summary>
		bool AriesBaseForm.ProcessDialogChar(char charCode)
		{
			return this.ProcessDialogChar(charCode);
		}
		#endregion

		#region ICommandsHost
		public string CaptionBase
		{
			get { return m_captionBase; }
			// Before the handle exists the new value is only stored; OnLoad composes the title
			// from it later.
			set
			{
				m_captionBase = value;

				if (IsHandleCreated)
				{
					OnCaptionBaseChanged();
				}
			}
		}

		public string Postfix
		{
			get { return m_postFix; }
			set
			{
				m_postFix = value;

				if (IsHandleCreated)
				{
					OnCaptionBaseChanged();
				}
			}
		}

		/// <summary>
		/// The managers are exposed as object, so callers cast to the DevExpress types they expect.
		/// </summary>
		public object DockManager
		{
			get { return m_dockManagerMain; }
		}

		public object DocumentManager
		{
			get { return m_documentManager; }
		}

		public ContainerControl DockingContainer
		{
			get { return this; }
		}

		public object BarManager
		{
			get { return barManagerMain; }
		}

		/// <summary>
		/// Active-window tracking is delegated entirely to WindowManager.
		/// </summary>
		public Devart.Shell.IWindow ActiveWindow
		{
			get { return m_winManager.ActiveWindow; }
			set { m_winManager.ActiveWindow = value; }
		}
		#endregion

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// Activation changes the title text colour, which depends on IsActive, and the window
			// manager re-reads which child window is active.
			UpdateTitleBarCaption();

			m_winManager.RefreshActiveWindow();
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			UpdateTitleBarCaption();
		}

		private void NewCustomizationForm(object sender, CreateCustomizationFormEventArgs e)
		{
			e.CustomizationForm = new MainFormCustomizationForm();
		}

	   
		#region Private Fields
		/// <summary>
		/// Owns the designer components and the user popup, so they are disposed with the form.
		/// </summary>
		private IContainer components;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private Devart.Shell.UI.XtraBars.DBar m_statusBar;
		private DBarManager barManagerMain;
		private DevExpress.XtraBars.ToolbarForm.ToolbarFormControl toolbarFormControl;
		private DDockManager m_dockManagerMain;
		private DevExpress.XtraBars.Docking2010.DocumentManager m_documentManager;
		private StudioTabbedView tabbedView;
		private bool m_fInClose;

		/// <summary>
		/// Empty defaults let OnCaptionBaseChanged append both parts without null checks.
		/// </summary>
		private string m_postFix = string.Empty;
		private string m_captionBase = string.Empty;

		private DropTargetHelper m_dropTargetHelper;

		private Devart.Shell.UI.XtraBars.DBarStaticItem m_lbTitle;
		private CaptionBarButtonItem m_biUserInfo;
		private CaptionBarButtonItem m_biUpdateInfo;
		private PopupControlContainer popupUserInfo;
		private System.Windows.Forms.TableLayoutPanel tlpUserInfo;
		private System.Windows.Forms.PictureBox pbAvatar;
		private DevExpress.XtraEditors.LabelControl lbUser;
		private DevExpress.XtraEditors.LabelControl lbEmail;
		private Devart.Shell.Controls.BorderControl border;
		private DevExpress.XtraEditors.LabelControl lbSubscrition;

		WindowManager m_winManager = new WindowManager();
		#endregion

		/// <summary>
		/// The BeginInit/EndInit and SuspendLayout/ResumeLayout pairs bracket all property setup.
		/// The status bar is docked at the bottom but hidden, the listed bar controls stay above
		/// docked panels by z-order, and the document manager shows documents through tabbedView.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.barManagerMain = new DBarManager(this.components);
			this.m_statusBar = new Devart.Shell.UI.XtraBars.DBar();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.m_dockManagerMain = new DDockManager(this.components);
			this.m_documentManager = new Devart.Shell.Studio.XtraBars.Docking2010.StudioDocumentManager(this.components);
			this.toolbarFormControl = new DevExpress.XtraBars.ToolbarForm.ToolbarFormControl();
			this.tabbedView = new StudioTabbedView(this.components);
			((System.ComponentModel.ISupportInitialize)(this.barManagerMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_dockManagerMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_documentManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tabbedView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.toolbarFormControl)).BeginInit();
			this.SuspendLayout();
			// 
			// barManagerMain
			// 
			this.barManagerMain.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
			this.m_statusBar});
			this.barManagerMain.DockControls.Add(this.barDockControlTop);
			this.barManagerMain.DockControls.Add(this.barDockControlBottom);
			this.barManagerMain.DockControls.Add(this.barDockControlLeft);
			this.barManagerMain.DockControls.Add(this.barDockControlRight);
			this.barManagerMain.DockManager = this.m_dockManagerMain;
			this.barManagerMain.Form = this;
			this.barManagerMain.MaxItemId = 0;
			this.barManagerMain.StatusBar = this.m_statusBar;
			this.barManagerMain.UseF10KeyForMenu = false;
			this.barManagerMain.CreateCustomizationForm += new DevExpress.XtraBars.CreateCustomizationFormEventHandler(this.NewCustomizationForm);
			this.barManagerMain.CreateToolbar += new DevExpress.XtraBars.CreateToolbarEventHandler(this.OnCreateToolbar);
			// 
			// m_statusBar
			// 
			this.m_statusBar.BarName = "StatusBar";
			this.m_statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
			this.m_statusBar.DockCol = 0;
			this.m_statusBar.DockRow = 0;
			this.m_statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
			this.m_statusBar.OptionsBar.AllowQuickCustomization = false;
			this.m_statusBar.OptionsBar.DisableClose = true;
			this.m_statusBar.OptionsBar.DisableCustomization = true;
			this.m_statusBar.OptionsBar.DrawDragBorder = false;
			this.m_statusBar.OptionsBar.DrawSizeGrip = true;
			this.m_statusBar.OptionsBar.Hidden = true;
			this.m_statusBar.OptionsBar.UseWholeRow = true;
			// 
			// m_dockManagerMain
			// 
			this.m_dockManagerMain.Form = this;
			this.m_dockManagerMain.MenuManager = this.barManagerMain;
			this.m_dockManagerMain.DockingOptions.HideImmediatelyOnAutoHide = true;
			this.m_dockManagerMain.AutoHideSpeed = 100;
			this.m_dockManagerMain.TopZIndexControls.AddRange(new string[] {
			"DevExpress.XtraBars.BarDockControl",
			"Devart.Shell.UI.XtraBars.DBar",
			"DevExpress.XtraBars.ToolbarForm.ToolbarFormControl"});
			// 
			// m_documentManager
			// 
			this.m_documentManager.BarAndDockingController = this.barManagerMain.Controller;
			this.m_documentManager.ClientControl = null;
			this.m_documentManager.ContainerControl = this;
			this.m_documentManager.MenuManager = this.barManagerMain;
			this.m_documentManager.ShowToolTips = DevExpress.Utils.DefaultBoolean.True;
			this.m_documentManager.View = this.tabbedView;
			this.m_documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
			this.tabbedView});
			// 
			// tabbedView
			// 
			this.tabbedView.DocumentProperties.UseFormIconAsDocumentImage = true;
			this.tabbedView.DocumentSelectorProperties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
			this.tabbedView.DocumentSelectorProperties.ShowPreview = false;
			this.tabbedView.UseDocumentSelector = DevExpress.Utils.DefaultBoolean.True;
			// 
			// toolbarFormControl
			// 
			this.toolbarFormControl.Location = new System.Drawing.Point(0, 0);
			this.toolbarFormControl.Name = "toolbarFormControl";
			this.toolbarFormControl.Size = new System.Drawing.Size(1700, 45);
			this.toolbarFormControl.Manager = this.barManagerMain;
			this.toolbarFormControl.TabIndex = 13;
			this.toolbarFormControl.TabStop = false;
			this.toolbarFormControl.ToolbarForm = this;
			this.toolbarFormControl.HandleBarStaticItemClicks = false;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Controls.Add(this.toolbarFormControl);
			this.ToolbarFormControl = toolbarFormControl;
			this.MinimumSize = new System.Drawing.Size(200, 200);
			this.Name = "MainForm";
			this.ShowText = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			((System.ComponentModel.ISupportInitialize)(this.barManagerMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_dockManagerMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_documentManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tabbedView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.toolbarFormControl)).EndInit();
		
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Before the form is visible OnLoad restores toolbar state itself; afterwards each newly
		/// created toolbar triggers a reload of the saved state.
		/// </summary>
		private void OnCreateToolbar(object sender, CreateToolbarEventArgs e)
		{
			if (Visible)
			{
				barManagerMain.LoadStateToolbar();
			}
		}

		internal void StudioInfo_VersionAvailable(StudioLatestInfo info)
		{
			if (barManagerMain == null || barManagerMain.CaptionBar == null) { return; }
			if (m_biUpdateInfo != null)
			{
				m_biUpdateInfo.SuperTip = new DevExpress.Utils.SuperToolTip();

				var version = string.Format("{0}.{1}.{2}", info.Version.Major, info.Version.Minor, info.Version.Build);
				var text = string.Format(ShellSR.CheckUpdateNewRelease, info.ProductInfo.GetString(ProductInfoString.ProductName), version);

				m_biUpdateInfo.SuperTip.Items.Add(new DevExpress.Utils
				.ToolTipItem()
				{
					Image = ServiceManager.Images.GetImage(GlyphUpdateInfo, 48, 48),
					Text = "<b>" + ShellSR.CheckUpdatesUpdateAvailable + "</b><br>" + text,
					AllowHtmlText = DevExpress.Utils.DefaultBoolean.True
				});

				m_biUpdateInfo.Visibility = BarItemVisibility.Always;
			}
		}

		/// <summary>
		/// Hides the update button again once a check finishes; the button comes from LoadUi.
		/// </summary>
		internal void StudioInfo_VersionChecked(object sender)
		{
			if (barManagerMain == null || barManagerMain.CaptionBar == null) { return; }

			m_biUpdateInfo.Visibility = BarItemVisibility.Never;
		}

		internal void OnUpdateLicenseInfo(LicenseInfoEventArgs e)
		{
			// Nothing is shown when the trimmed user name and the email are both empty; for
			// example, user "  " with email "" returns here.
			if (string.IsNullOrEmpty(e.User?.Trim()) && string.IsNullOrEmpty(e.Email)) { return; }

			if (barManagerMain == null || barManagerMain.CaptionBar == null) { return; }

			var haveSubscriptionText = !string.IsNullOrEmpty(e.SubscriptionText);

			// Subscription text decides whether the user button opens a popup or behaves as a
			// plain link button.
			UseHyperlink(haveSubscriptionText);

			m_biUserInfo.Caption = e.User;
			m_biUserInfo.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			// A warning replaces the avatar with the shared warning glyph by index, clearing
			// Glyph; otherwise the index is reset to -1 and the small avatar is used.
			if (e.ShowWarning == true)
			{
				m_biUserInfo.Glyph = null;
				m_biUserInfo.ImageIndex = ServiceManager.Images.GetImageIndex(GlyphWarning);
			}
			else
			{
				m_biUserInfo.ImageIndex = -1;
				m_biUserInfo.Glyph = e.AvatarSmall.Value;
			}

			// The stored URL is what M_biUserInfo_ItemClick opens when no popup is attached.
			m_biUserInfo.Tag = e.OpenUrl;

			// The popup labels are filled only while the popup is attached, which happens only
			// when subscription text was supplied.
			if (m_biUserInfo.DropDownControl != null)
			{
				lbUser.Text = e.User;
				lbEmail.Text = e.Email;
				pbAvatar.Image = e.AvatarLarge.Value;
				if (string.IsNullOrEmpty(e.SubscriptionText))
				{
					border.Visible = false;
					lbSubscrition.Visible = false;
				}
				else
				{
					border.Visible = true;
					lbSubscrition.Visible = true;
					lbSubscrition.Text = e.SubscriptionText;
					if (e.SubscriptionExpired && ServiceManager.Images != null)
					{
						lbSubscrition.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(GlyphWarning);
						lbSubscrition.Appearance.ImageList = ServiceManager.Images.ImageList;
					}
				}
			}
		}

		private void UseHyperlink(bool useHyperlink)
		{
			// Both branches first make sure the user button exists with plain style, which also
			// detaches any earlier popup; the popup is then attached only on request.
			if (useHyperlink)
			{
				UseAltHyperlanBehaviorForUserButton();
				UsePopupForUserButton();
			}
			else
			{
				UseAltHyperlanBehaviorForUserButton();
			}
		}

		/// <summary>
		/// The first call creates the right-aligned user button, id 200, and adds it to the caption
		/// bar inside BeginUpdate/EndUpdate; later calls only detach the popup and reset the style.
		/// </summary>
		private void UseAltHyperlanBehaviorForUserButton()
		{
			if (m_biUserInfo != null)
			{
				m_biUserInfo.DropDownControl = null;
				m_biUserInfo.ButtonStyle = BarButtonStyle.Default;
			}
			else
			{
				barManagerMain.BeginUpdate();

				m_biUserInfo = new CaptionBarButtonItem
				{
					Alignment = BarItemLinkAlignment.Right
				};

				m_biUserInfo.ButtonStyle = BarButtonStyle.Default;
				m_biUserInfo.Id = 200;
				m_biUserInfo.Name = "biUserInfo";
				m_biUserInfo.ShowInCustomizationForm = false;

				m_biUserInfo.StyleChanged += OnUserInfoStyleChanged;
				m_biUserInfo.ItemClick += M_biUserInfo_ItemClick;

				barManagerMain.Items.Add(m_biUserInfo);
				barManagerMain.CaptionBar.TitleItemLinks.Add(m_biUserInfo);
				barManagerMain.EndUpdate();
			}
		}

		private void UsePopupForUserButton()
		{
			// The popup is built once and owned by components; later calls only reattach it.
			if (popupUserInfo != null)
			{
				m_biUserInfo.DropDownControl = popupUserInfo;
				m_biUserInfo.ButtonStyle = BarButtonStyle.DropDown;
			}
			else
			{
				popupUserInfo = new PopupControlContainer(components);
				tlpUserInfo = new System.Windows.Forms.TableLayoutPanel();
				pbAvatar = new System.Windows.Forms.PictureBox();
				lbUser = new DevExpress.XtraEditors.LabelControl();
				lbEmail = new DevExpress.XtraEditors.LabelControl();
				border = new BorderControl();
				lbSubscrition = new DevExpress.XtraEditors.LabelControl();
				barManagerMain.BeginUpdate();
				((System.ComponentModel.ISupportInitialize)(popupUserInfo)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(pbAvatar)).BeginInit();
				popupUserInfo.SuspendLayout();
				tlpUserInfo.SuspendLayout();
				SuspendLayout();
				// 
				// user button
				// 
				m_biUserInfo.DropDownControl = popupUserInfo;
				m_biUserInfo.ButtonStyle = BarButtonStyle.DropDown;
				// 
				// popupUserInfo
				// 
				popupUserInfo.AutoSize = true;
				popupUserInfo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
				popupUserInfo.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
				popupUserInfo.Controls.Add(tlpUserInfo);
				popupUserInfo.Location = new System.Drawing.Point(248, 151);
				popupUserInfo.Manager = barManagerMain;
				popupUserInfo.Name = "popupUserInfo";
				popupUserInfo.Size = new System.Drawing.Size(125, 80);
				popupUserInfo.TabIndex = 9;
				popupUserInfo.Visible = false;
				// 
				// tlpUserInfo
				// 
				tlpUserInfo.AutoSize = true;
				tlpUserInfo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
				// The grid has two columns and four rows: the avatar spans rows 0 and 1 in column
				// 0, the user name and email sit in column 1, row 2 is a 1-pixel border across
				// both columns, and row 3 holds the subscription text.
				tlpUserInfo.ColumnCount = 2;
				tlpUserInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
				tlpUserInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
				tlpUserInfo.Controls.Add(pbAvatar, 0, 0);
				tlpUserInfo.Controls.Add(lbUser, 1, 0);
				tlpUserInfo.Controls.Add(lbEmail, 1, 1);
				tlpUserInfo.Controls.Add(border, 0, 2);
				tlpUserInfo.Controls.Add(lbSubscrition, 0, 3);
				tlpUserInfo.MinimumSize = new System.Drawing.Size(200, 0);
				tlpUserInfo.Dock = System.Windows.Forms.DockStyle.Fill;
				tlpUserInfo.Name = "tlpUserInfo";
				tlpUserInfo.RowCount = 4;
				tlpUserInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
				tlpUserInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
				tlpUserInfo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1F));
				tlpUserInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
				tlpUserInfo.Size = new System.Drawing.Size(109, 64);
				tlpUserInfo.TabIndex = 0;
				// 
				// pbAvatar
				// 
				pbAvatar.Location = new System.Drawing.Point(8, 8);
				pbAvatar.Margin = new Padding(8);
				pbAvatar.Name = "pbAvatar";
				tlpUserInfo.SetRowSpan(pbAvatar, 2);
				pbAvatar.Size = new System.Drawing.Size(48, 48);
				pbAvatar.TabIndex = 0;
				pbAvatar.TabStop = false;
				// 
				// lbUser
				// 
				lbUser.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
				lbUser.Appearance.Font = new System.Drawing.Font("Tahoma", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
				lbUser.Location = new System.Drawing.Point(66, 10);
				lbUser.Margin = new Padding(2, 10, 8, 4);
				lbUser.Name = "lbUser";
				lbUser.Size = new System.Drawing.Size(0, 19);
				lbUser.TabIndex = 1;
				// 
				// lbEmail
				// 
				lbEmail.Location = new System.Drawing.Point(66, 41);
				lbEmail.Margin = new Padding(2, 8, 8, 8);
				lbEmail.Name = "lbEmail";
				lbEmail.Size = new System.Drawing.Size(0, 13);
				lbEmail.TabIndex = 2;
				// 
				// border
				// 
				tlpUserInfo.SetColumnSpan(border, 2);
				border.Dock = System.Windows.Forms.DockStyle.Fill;
				border.Location = new System.Drawing.Point(0, 64);
				border.Margin = new System.Windows.Forms.Padding(0);
				border.Name = "border";
				border.Size = new System.Drawing.Size(200, 1);
				border.TabIndex = 3;
				// 
				// lbSubscrition
				// 
				tlpUserInfo.SetColumnSpan(lbSubscrition, 2);
				lbSubscrition.Location = new System.Drawing.Point(8, 73);
				lbSubscrition.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
				lbSubscrition.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
				lbSubscrition.Margin = new Padding(8);
				lbSubscrition.Name = "lbSubscrition";
				lbSubscrition.Size = new System.Drawing.Size(0, 13);
				lbSubscrition.TabIndex = 4;

				// 
				// MainForm
				// 
				Controls.Add(popupUserInfo);
				
				barManagerMain.EndUpdate();
				((System.ComponentModel.ISupportInitialize)(popupUserInfo)).EndInit();
				((System.ComponentModel.ISupportInitialize)(pbAvatar)).EndInit();
				popupUserInfo.ResumeLayout(false);
				popupUserInfo.PerformLayout();
				tlpUserInfo.ResumeLayout(false);
				tlpUserInfo.PerformLayout();
				ResumeLayout(false);
				PerformLayout();
			}
		}

		/// <summary>
		/// The update button starts hidden until StudioInfo_VersionAvailable shows it, and clicking
		/// it invokes the CheckUpdates command. The title label also starts hidden with id
		/// int.MaxValue.
		/// </summary>
		private void LoadUi()
		{
			barManagerMain.BeginUpdate();
			// 
			// m_biUpdateInfo
			// 
			m_biUpdateInfo = new CaptionBarButtonItem
			{
				Visibility = BarItemVisibility.Never,
				Alignment = BarItemLinkAlignment.Right,
			};
			m_biUpdateInfo.ButtonStyle = BarButtonStyle.Default;

			m_biUpdateInfo.Id = 300;
			m_biUpdateInfo.Name = "biUpdateInfo";
			m_biUpdateInfo.PaintStyle = BarItemPaintStyle.Standard;
			m_biUpdateInfo.ImageIndex = ServiceManager.Images.GetImageIndex(GlyphUpdateInfo);
			m_biUpdateInfo.ItemClick += delegate (object sender, DevExpress.XtraBars.ItemClickEventArgs e)
			{
				ServiceManager.Commands.InvokeCommand("CheckUpdates", "CheckUpdate", null);
			};

			barManagerMain.Items.Add(m_biUpdateInfo);
			barManagerMain.CaptionBar.TitleItemLinks.Add(m_biUpdateInfo);

			// 
			// m_lbTitle
			// 
			m_lbTitle = new Devart.Shell.UI.XtraBars.DBarStaticItem()
			{
				Name = "lbTitle",
				Id = int.MaxValue,
				ShowInCustomizationForm = false,
				LeftIndent = 12,
				Visibility = BarItemVisibility.Never,
			};
			barManagerMain.Items.Add(m_lbTitle);
			barManagerMain.CaptionBar.TitleItemLinks.Add(m_lbTitle);

			UpdateTitleBarCaption();

			barManagerMain.EndUpdate();
		}

		/// <summary>
		/// Does nothing while the title label is missing or hidden. The text colour follows the
		/// active state, and the background is the active title colour at alpha 40 of 255.
		/// </summary>
		private void UpdateTitleBarCaption()
		{
			if (m_lbTitle != null && m_lbTitle.Visibility != BarItemVisibility.Never)
			{
				var painter = (MainFormPainter)FormPainter;

				m_lbTitle.ItemAppearance.Normal.ForeColor = painter.GetTitleTextColor(IsActive);
				m_lbTitle.ItemAppearance.Normal.BackColor = System.Drawing.Color.FromArgb(40, painter.GetTitleTextColor(true));

			}
		}

		/// <summary>
		/// With a popup attached the click opens it; otherwise the URL stored in Tag by
		/// OnUpdateLicenseInfo is opened.
		/// </summary>
		private void M_biUserInfo_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (m_biUserInfo.DropDownControl != null)
			{
				((BarButtonItemLink)e.Link).ShowPopup();
			}
			else if (m_biUserInfo.Tag != null)
			{
				MiscUtils.OpenLinkNewWindow(m_biUserInfo.Tag.ToString(), "TrialExpires");
			}
		}

		private void OnUserInfoStyleChanged(object sender, EventArgs e)
		{
			// The popup is created in UsePopupForUserButton. Until that method has run, there is
			// nothing to restyle.
			if (popupUserInfo == null) { return; }
			popupUserInfo.BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.BarBackColorMain);
			lbEmail.ForeColor = lbUser.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.ShellText);
		}
		#region IProgress<int> Members

		/// <summary>
		/// The value is treated as a percentage out of 100, so 35 shows 35% on the taskbar button;
		/// unsupported platforms ignore it.
		/// </summary>
		public void Report(int value)
		{
			if (TaskbarManager.IsPlatformSupported)
				TaskbarManager.Instance.SetProgressValue(value, 100, Handle);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The AriesBaseForm members forward to the matching Form members.
		/// </summary>
		bool AriesBaseForm.IsHandleCreated
		{
			get { return IsHandleCreated; }
		}

		bool AriesBaseForm.IsDisposed
		{
			get { return IsDisposed; }
		}

		bool AriesBaseForm.Visible
		{
			get { return Visible; }
		}

		System.Windows.Forms.FormWindowState AriesBaseForm.WindowState
		{
			get
			{
				return WindowState;
			}
		}

		void AriesBaseForm.Activate()
		{
			Activate();
		}

		#endregion
	}
}
