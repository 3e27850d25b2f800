/*
 * The main shell window is an MDI container that hosts the DevExpress bar, dock and document
 * managers, remembers its size and position in the registry, builds its title, and post-processes
 * some window messages. The constructor builds the components and applies the saved or default
 * window state. OnHandleCreated publishes the form as ServiceManager.MainWindow, and OnLoad lets
 * MainFormHelper finish setup, sorts bars and categories, and sets the caption. OnClosed saves the
 * window state once, and Dispose replaces the published window with a zero-handle wrapper.
 * Drag-and-drop events go to the helper first. The UserInfo region builds a main-menu button on
 * demand, adds a drop-down popup when there is subscription text, and UpdateUserInfo fills both
 * from license data.
 */
using System;

using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Comparer;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Studio.Main;

using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;

using Devart.Common;
using fE2I;

namespace Devart.Shell.Studio
{
	internal sealed class MainForm : XtraForm, IMainForm, System.Windows.Forms.IContainerControl, IWin32Window, IBarManagerProvider
	{
		/// <summary>
		/// Win32 message identifiers that WndProc reacts to after the base class has processed the
		/// message.
		/// </summary>
		private const int WM_ENABLE = 0x000A;
		private const int WM_SYSCOLORCHANGE = 0x0015;
		private const int WM_GETMINMAXINFO = 0x0024;
		/// <summary>
		/// GetSystemMetrics indices for the 3-D border width and height, used to push the maximized
		/// window position outward.
		/// </summary>
		private const int SM_CXEDGE = 45;
		private const int SM_CYEDGE = 46;
		/// <summary>
		/// Registry subkey appended to the shell's registry root when window state is loaded in the
		/// constructor and saved in OnClosed.
		/// </summary>
		private const string MainFormKey = "Windows\\MainForm";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private DevExpress.XtraBars.BarAndDockingController barController;
		private DevExpress.XtraBars.BarDockControl barDockControl1;
		private DevExpress.XtraBars.BarDockControl barDockControl2;
		private DevExpress.XtraBars.BarDockControl barDockControl3;
		private DevExpress.XtraBars.BarDockControl barDockControl4;
		private DevExpress.XtraBars.Bar barStatus;
		private StudioBarManager barManager;
		private CustomDockManager dockManager;
		private DevExpress.XtraBars.Docking2010.DocumentManager documentManager;
		private StudioTabbedView widgetView;
		/// <summary>
		/// Receives load and drag-and-drop calls from this form, and is disposed and cleared in
		/// Dispose.
		/// </summary>
		private MainFormHelper formHelper;
		private XtraFormDecorator xtraFormDecorator;
		/// <summary>
		/// Created on first access. The icon is 22 px square unless the scale factor is strictly
		/// above 1.5, so a factor of 2.0 gives 32x32 while exactly 1.5 still gives 22x22.
		/// </summary>
		private XtraFormDecorator XtraFormDecorator { get { if (xtraFormDecorator == null) { xtraFormDecorator = new XtraFormDecorator(this); int icon = 22; if (WinUtils.ScaleFactor > 1.5) icon = 32; xtraFormDecorator.IconSize = new Size(icon, icon); } return xtraFormDecorator; } }
		/// <summary>
		/// captionBase and postfix are combined into Text by UpdateCaption. closed makes OnClosed
		/// run once and stops caption updates after the form has closed.
		/// </summary>
		private string captionBase = string.Empty;
		private string postfix = string.Empty;
		private bool closed;

		public MainForm()
		{
			InitializeComponent();
			// Reading the property creates the decorator now, with its icon size set, before any
			// border painting or shadow setup needs it.
			xtraFormDecorator = XtraFormDecorator;
			// The helper gets the main-menu links through a lambda, so MainMenu is read each time
			// it is needed, and the lambda yields null while there is no main menu.
			formHelper = new MainFormHelper(this, components, barManager, () => barManager.MainMenu?.ItemLinks);
			this.Font = VisualStyleConstants.FontUI;
			this.AllowDrop = true;
			this.FormBorderEffect = FormBorderEffect.Shadow;
			Tracer.WriteInfoLine("InitializeComponent complete");
			this.Icon = ServiceManager.Shell.ProductInfo.Icon;
			// A throwaway Form serves as the target that LoadRegistryWindowInfo fills. Only its
			// window state, size and location are copied to this form, with manual positioning.
			Form savedState = new Form();
			if (RegUtils.LoadRegistryWindowInfo(ServiceManager.Shell.GetRegistryRoot() + MainFormKey, savedState, LayoutInfo.MainWindowState, FormWindowState.Maximized))
			{
				this.WindowState = savedState.WindowState;
				this.Width = savedState.Size.Width;
				this.Height = savedState.Size.Height;
				this.Location = savedState.Location;
				this.StartPosition = FormStartPosition.Manual;
			}
			else
			{
				// With no saved state the form is sized to 80% of the primary working area, so
				// 1920x1040 gives 1536x832, centered and then maximized.
				this.Width = Screen.PrimaryScreen.WorkingArea.Width * 80 / 100;
				this.Height = Screen.PrimaryScreen.WorkingArea.Height * 80 / 100;
				this.StartPosition = FormStartPosition.CenterScreen;
				this.WindowState = FormWindowState.Maximized;
			}
			MouseWheelHelper.SmartMouseWheelProcessing = false;
			// In a 64-bit process (pointer size 8) the DevExpress subclasser exception flag is
			// switched off.
			if (IntPtr.Size == 8)
				DevExpress.Utils.Drawing.Helpers.Win32SubclasserException.Allow = false;
			Tracer.WriteInfoLine("Form state loaded");
		}

		/// <summary>
		/// Produces "Project - base postfix". For example, project "Sales", base "Studio" and
		/// postfix "Pro" give "Sales - Studio Pro". The project part is left out when there is no
		/// project service or no current project, and the method does nothing after close or before
		/// the handle exists.
		/// </summary>
		public void UpdateCaption()
		{
			if (closed || !IsHandleCreated)
				return;
			StringBuilder sb = new StringBuilder(256);
			IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
			if (projectService != null)
			{
				IProject project = projectService.CurrentProject;
				if (project != null)
				{
					sb.Append(project.Name);
					sb.Append(" - ");
				}
			}
			sb.Append(this.captionBase);
			if (!string.IsNullOrEmpty(this.postfix))
				sb.AppendFormat(" {0}", this.postfix);
			Text = sb.ToString();
		}
		/// <summary>
		/// Subscribers see every message before the form does. A true result stops all further
		/// processing, including the base WndProc.
		/// </summary>
		internal event WndProcDelegate PreviewWndProc;
		protected override DevExpress.Skins.XtraForm.FormPainter CreateFormBorderPainter()
		{
			return XtraFormDecorator.CreateFormBorderPainter();
		}
		protected override void InitFormShadow()
		{
			base.InitFormShadow();
			XtraFormDecorator.InitFormShadow(FormShadow);
		}
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Publishes the form as the shell's main window once a real handle exists. The
			// SetParent call with a zero parent makes the desktop its parent.
			ServiceManager.MainWindow = this;
			UnsafeNativeMethods.SetParent(Handle, IntPtr.Zero);
		}
		protected override void OnLoad(EventArgs e)
		{
			// In the designer everything is skipped, base.OnLoad included. Otherwise bars and
			// categories are sorted by their string form, and the caption is set after base
			// loading, when the handle is available.
			if (this.DesignMode)
				return;
			formHelper.OnFormLoad();
			IComparer comparer = new ObjectToStringComparer();
			barManager.Bars.Sort(comparer);
			barManager.Categories.Sort(comparer);
			base.OnLoad(e);
			UpdateCaption();
		}
		/// <summary>
		/// Exceptions from base processing are swallowed so the checks below still run. Only an
		/// ObjectDisposedException raised by those checks is caught and logged.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (PreviewWndProc != null && PreviewWndProc(ref m))
				return;
			try
			{
				try
				{
					base.WndProc(ref m);
				}
				catch { }
				// WM_ENABLE with a zero wParam means the window is being disabled, and the
				// document manager is told about it.
				if (m.Msg == WM_ENABLE && m.WParam == IntPtr.Zero)
				{
					((StudioDocumentManager)this.DocumentManager).OnMainWindowDisabled();
				}
				if (m.Msg == WM_GETMINMAXINFO)
				{
					// The MINMAXINFO filled by the base handler is read back and its maximized
					// position moved out by twice the edge metric on each axis. With an edge of 2
					// the position becomes (-4, -4). The structure is then written back into
					// lParam.
					NativeMethods.MINMAXINFO minmaxinfo = (NativeMethods.MINMAXINFO)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.MINMAXINFO));
					minmaxinfo.ptMaxPosition.X = -UnsafeNativeMethods.GetSystemMetrics(SM_CXEDGE) * 2;
					minmaxinfo.ptMaxPosition.Y = -UnsafeNativeMethods.GetSystemMetrics(SM_CYEDGE) * 2;
					Marshal.StructureToPtr(minmaxinfo, m.LParam, true);
				}
				else if (m.Msg == WM_SYSCOLORCHANGE)
				{
					// A system color change is only recorded as a global flag for other code to
					// read.
					ServiceManager.Globals["WM_SYSCOLORCHANGE"] = true;
				}
			}
			catch (ObjectDisposedException ex)
			{
				Tracer.WriteException(ex);
			}
		}
		/// <summary>
		/// The guard makes repeated close notifications return early. State is saved from this form
		/// after base handling, and then the form is hidden.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if (closed)
				return;
			closed = true;
			base.OnClosed(e);
			RegUtils.SaveRegistryWindowInfo(ServiceManager.Shell.GetRegistryRoot() + MainFormKey, this, LayoutInfo.MainWindowState);
			this.Visible = false;
		}
		/// <summary>
		/// Explicit IMainForm members forward to the matching Form members.
		/// </summary>
		bool IMainForm.IsHandleCreated { get { return this.IsHandleCreated; } }
		bool IMainForm.IsDisposed { get { return this.IsDisposed; } }
		bool IMainForm.Visible { get { return this.Visible; } }
		FormWindowState IMainForm.WindowState { get { return this.WindowState; } }
		void IMainForm.Activate()
		{
			this.Activate();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Other code holding ServiceManager.MainWindow gets a zero-handle window instead
				// of the disposed form. The components container also owns the managers, the
				// tooltip and, once created, the user-info popup.
				ServiceManager.MainWindow = new Win32Window(IntPtr.Zero);
				if (components != null)
					components.Dispose();
				if (formHelper != null)
				{
					formHelper.Dispose();
					formHelper = null;
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			// The helper sees each drag event before the base class raises the public event.
			formHelper.OnDragEnter(e);
			base.OnDragEnter(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			formHelper.OnDragOver(e);
			base.OnDragOver(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			// When the helper reports the drop as handled, the base call and its DragDrop event
			// are skipped.
			if (formHelper.OnDragDrop(e))
				return;
			base.OnDragDrop(e);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			formHelper.OnDragLeave();
			base.OnDragLeave(e);
		}

		/// <summary>
		/// Setting the value before the handle exists only stores it, and OnLoad shows it later
		/// through UpdateCaption.
		/// </summary>
		public string CaptionBase
		{
			get { return captionBase; }
			set
			{
				captionBase = value;
				if (IsHandleCreated)
					UpdateCaption();
			}
		}

		public string Postfix
		{
			get { return postfix; }
			set
			{
				postfix = value;
				if (IsHandleCreated)
					UpdateCaption();
			}
		}

		/// <summary>
		/// The managers are exposed as object, so callers cast to the concrete type, as WndProc
		/// does with StudioDocumentManager.
		/// </summary>
		public object DockManager { get { return dockManager; } }

		public object DocumentManager { get { return documentManager; } }

		public ContainerControl DockingContainer { get { return this; } }

		public ToolTip ToolTip { get { return toolTip; } }

		public object BarManager { get { return barManager; } }

		#region Component Designer generated code

		/// <summary>
		/// The bar manager, dock manager and document manager share one BarAndDockingController.
		/// The status bar is created hidden and bottom-docked, and the tabbed view is the document
		/// manager's only view.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.barManager = new StudioBarManager();
			this.barStatus = new DevExpress.XtraBars.Bar();
			this.barController = new DevExpress.XtraBars.BarAndDockingController(this.components);
			this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
			this.dockManager = new CustomDockManager(this.components);
			this.documentManager = new StudioDocumentManager(this.components);
			this.widgetView = new StudioTabbedView(this.components);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barController)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.documentManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.widgetView)).BeginInit();
			this.SuspendLayout();
			// 
			// barManager
			// 
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
			this.barStatus});
			this.barManager.Controller = this.barController;
			this.barManager.DockControls.Add(this.barDockControl1);
			this.barManager.DockControls.Add(this.barDockControl2);
			this.barManager.DockControls.Add(this.barDockControl3);
			this.barManager.DockControls.Add(this.barDockControl4);
			this.barManager.DockManager = this.dockManager;
			this.barManager.Form = this;
			this.barManager.MaxItemId = 0;
			this.barManager.StatusBar = this.barStatus;
			this.barManager.UseF10KeyForMenu = false;
			this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
			this.barManager.CreateCustomizationForm += new DevExpress.XtraBars.CreateCustomizationFormEventHandler(this.barManager_CreateCustomizationForm);
			this.barManager.CreateToolbar += new DevExpress.XtraBars.CreateToolbarEventHandler(this.barManager_CreateToolbar);
			// 
			// barStatus
			// 
			this.barStatus.BarName = "StatusBar";
			this.barStatus.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
			this.barStatus.DockCol = 0;
			this.barStatus.DockRow = 0;
			this.barStatus.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
			this.barStatus.OptionsBar.AllowQuickCustomization = false;
			this.barStatus.OptionsBar.DisableClose = true;
			this.barStatus.OptionsBar.DisableCustomization = true;
			this.barStatus.OptionsBar.DrawDragBorder = false;
			this.barStatus.OptionsBar.DrawSizeGrip = true;
			this.barStatus.OptionsBar.Hidden = true;
			this.barStatus.OptionsBar.UseWholeRow = true;
			// 
			// barController
			// 
			this.barController.PropertiesBar.AllowLinkLighting = false;
			this.barController.PropertiesBar.ScaleIcons = false;
			// 
			// dockManager
			// 
			this.dockManager.Controller = this.barController;
			this.dockManager.Form = this;
			this.dockManager.MenuManager = this.barManager;
			this.dockManager.DockingOptions.HideImmediatelyOnAutoHide = true;
			this.dockManager.AutoHideSpeed = 100;
			this.dockManager.TopZIndexControls.AddRange(new string[] { "DevExpress.XtraBars.BarDockControl", "DevExpress.XtraBars.Bar" });
			// 
			// documentManager
			// 
			this.documentManager.BarAndDockingController = this.barController;
			this.documentManager.ClientControl = null;
			this.documentManager.ContainerControl = this;
			this.documentManager.MdiParent = this;
			this.documentManager.MenuManager = this.barManager;
			this.documentManager.ShowToolTips = DevExpress.Utils.DefaultBoolean.True;
			this.documentManager.View = this.widgetView;
			this.documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
			this.widgetView});
			this.widgetView.DocumentProperties.UseFormIconAsDocumentImage = true;
			this.widgetView.DocumentSelectorProperties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
			this.widgetView.DocumentSelectorProperties.ShowPreview = false;
			this.widgetView.UseDocumentSelector = DevExpress.Utils.DefaultBoolean.True;
			// 
			// MainForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.Controls.Add(this.barDockControl3);
			this.Controls.Add(this.barDockControl4);
			this.Controls.Add(this.barDockControl2);
			this.Controls.Add(this.barDockControl1);
			this.IsMdiContainer = true;
			this.MinimumSize = new System.Drawing.Size(200, 200);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barController)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.documentManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.widgetView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Replaces the default toolbar customization dialog with BarCustomizationForm bound to
		/// this bar manager.
		/// </summary>
		private void barManager_CreateCustomizationForm(object sender, CreateCustomizationFormEventArgs e)
		{
			BarCustomizationForm customizationForm = new BarCustomizationForm();
			customizationForm.Init(this.barManager);
			e.CustomizationForm = customizationForm;
		}
		/// <summary>
		/// Keeps bars in string order when a toolbar is added while the form is visible. Before
		/// that, OnLoad does the sorting.
		/// </summary>
		private void barManager_CreateToolbar(object sender, CreateToolbarEventArgs e)
		{
			if (this.Visible)
				barManager.Bars.Sort(new ObjectToStringComparer());
		}


		#region UserInfo
		DevExpress.XtraBars.BarButtonItem biUserInfo;
		DevExpress.XtraBars.PopupControlContainer popupUserInfo;
		System.Windows.Forms.TableLayoutPanel tlpUserInfo;
		System.Windows.Forms.PictureBox pbAvatar;
		DevExpress.XtraEditors.LabelControl lbUser;
		DevExpress.XtraEditors.LabelControl lbEmail;
		Devart.Shell.Controls.BorderControl border;
		DevExpress.XtraEditors.LabelControl lbSubscrition;
		/// <summary>
		/// The button is always reset or created first, and the popup is attached only when there
		/// is subscription text.
		/// </summary>
		private void InitBarItemUserInfo(DevExpress.XtraBars.BarManager barManager, DevExpress.XtraBars.Bar bar, bool hasSubscription)
		{
			DestroyBarItemUserInfo();
			if (hasSubscription)
				InitPopupControlUserInfo();
		}

		/// <summary>
		/// Despite its name, the first call creates the right-aligned main-menu button with Id 200.
		/// Later calls only detach the popup and restore the plain button style, keeping the item.
		/// </summary>
		private void DestroyBarItemUserInfo()
		{
			if (biUserInfo != null)
			{
				biUserInfo.DropDownControl = null;
				biUserInfo.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Default;
				return;
			}

			this.barManager.BeginUpdate();

			biUserInfo = new DevExpress.XtraBars.BarButtonItem();
			biUserInfo.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
			biUserInfo.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Default;
			biUserInfo.Id = 200;
			biUserInfo.Name = "biUserInfo";
			biUserInfo.BeforePopup += new System.EventHandler(biUserInfo_BeforePopup);
			biUserInfo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(biUserInfo_ItemClick);

			this.barManager.Items.Add(biUserInfo);
			this.barManager.MainMenu.AddItem(biUserInfo);

			this.barManager.EndUpdate();
		}

		/// <summary>
		/// The first call builds the popup, and later calls only reattach it and restore drop-down
		/// style. The layout has two columns and four rows. The avatar spans rows 0 and 1 in column
		/// 0, the user and email labels sit in column 1, a 1 px border row spans both columns, and
		/// the subscription label sits in the last row. The popup is owned by components and added
		/// hidden to the form's controls.
		/// </summary>
		private void InitPopupControlUserInfo()
		{
			if (popupUserInfo != null)
			{
				biUserInfo.DropDownControl = popupUserInfo;
				biUserInfo.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
				return;
			}

			popupUserInfo = new DevExpress.XtraBars.PopupControlContainer(this.components);
			tlpUserInfo = new TableLayoutPanel();
			pbAvatar = new System.Windows.Forms.PictureBox();
			lbUser = new DevExpress.XtraEditors.LabelControl();
			lbEmail = new DevExpress.XtraEditors.LabelControl();
			border = new Devart.Shell.Controls.BorderControl();
			lbSubscrition = new DevExpress.XtraEditors.LabelControl();

			this.barManager.BeginUpdate();

			((System.ComponentModel.ISupportInitialize)(this.popupUserInfo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbAvatar)).BeginInit();
			this.popupUserInfo.SuspendLayout();
			this.tlpUserInfo.SuspendLayout();

			this.biUserInfo.DropDownControl = this.popupUserInfo;
			this.biUserInfo.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;

			this.popupUserInfo.AutoSize = true;
			this.popupUserInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.popupUserInfo.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.popupUserInfo.Controls.Add(this.tlpUserInfo);
			this.popupUserInfo.Location = new System.Drawing.Point(248, 151);
			this.popupUserInfo.Manager = this.barManager;
			this.popupUserInfo.Name = "popupUserInfo";
			this.popupUserInfo.Size = new System.Drawing.Size(125, 80);
			this.popupUserInfo.TabIndex = 9;
			this.popupUserInfo.Visible = false;

			this.tlpUserInfo.AutoSize = true;
			this.tlpUserInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpUserInfo.ColumnCount = 2;
			this.tlpUserInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpUserInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			
			this.tlpUserInfo.Controls.Add(this.pbAvatar, 0, 0);
			this.tlpUserInfo.Controls.Add(this.lbUser, 1, 0);
			this.tlpUserInfo.Controls.Add(this.lbEmail, 1, 1);
			this.tlpUserInfo.Controls.Add(this.border, 0, 2);
			this.tlpUserInfo.Controls.Add(this.lbSubscrition, 0, 3);
			this.tlpUserInfo.MinimumSize = new System.Drawing.Size(200, 0);
			
			this.tlpUserInfo.Dock = DockStyle.Fill;
			this.tlpUserInfo.Name = "tlpUserInfo";
			this.tlpUserInfo.RowCount = 4;
			this.tlpUserInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpUserInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpUserInfo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1F));
			this.tlpUserInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpUserInfo.Size = new System.Drawing.Size(109, 64);
			this.tlpUserInfo.TabIndex = 0;

			this.pbAvatar.Location = new System.Drawing.Point(8, 8);
			this.pbAvatar.Margin = new System.Windows.Forms.Padding(8);
			this.pbAvatar.Name = "pbAvatar";
			// The avatar spans the rows of both the user and the email labels.
			this.tlpUserInfo.SetRowSpan(this.pbAvatar, 2);
			this.pbAvatar.Size = new System.Drawing.Size(48, 48);
			this.pbAvatar.TabIndex = 0;
			this.pbAvatar.TabStop = false;
			
			this.lbUser.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.lbUser.Appearance.Font = new System.Drawing.Font("Tahoma", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbUser.Location = new System.Drawing.Point(66, 10);
			this.lbUser.Margin = new System.Windows.Forms.Padding(2, 10, 8, 4);
			this.lbUser.Name = "lbUser";
			this.lbUser.Size = new System.Drawing.Size(0, 19);
			this.lbUser.TabIndex = 1;

			this.lbEmail.Location = new System.Drawing.Point(66, 41);
			this.lbEmail.Margin = new System.Windows.Forms.Padding(2, 8, 8, 8);
			this.lbEmail.Name = "lbEmail";
			this.lbEmail.Size = new System.Drawing.Size(0, 13);
			this.lbEmail.TabIndex = 2;

			this.tlpUserInfo.SetColumnSpan(this.border, 2);
			this.border.Dock = DockStyle.Fill;
			this.border.Location = new System.Drawing.Point(0, 64);
			this.border.Margin = new System.Windows.Forms.Padding(0);
			this.border.Name = "border";
			this.border.Size = new System.Drawing.Size(200, 1);
			this.border.TabIndex = 3;

			this.tlpUserInfo.SetColumnSpan(this.lbSubscrition, 2);
			this.lbSubscrition.Location = new System.Drawing.Point(8, 73);
			this.lbSubscrition.ImageAlignToText = ImageAlignToText.LeftCenter;
			this.lbSubscrition.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
			this.lbSubscrition.Margin = new System.Windows.Forms.Padding(8);
			this.lbSubscrition.Name = "lbSubscrition";
			this.lbSubscrition.Size = new System.Drawing.Size(0, 13);
			this.lbSubscrition.TabIndex = 4;

			this.Controls.Add(this.popupUserInfo);

			this.barManager.EndUpdate();

			((System.ComponentModel.ISupportInitialize)(this.popupUserInfo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbAvatar)).EndInit();
			this.popupUserInfo.ResumeLayout(false);
			this.popupUserInfo.PerformLayout();
			this.tlpUserInfo.ResumeLayout(false);
			this.tlpUserInfo.PerformLayout();
		}

		internal void UpdateUserInfo(LicenseInfoEventArgs args)
		{
			// Nothing changes when the trimmed user name and the email are both empty, or when
			// there is no main menu to host the button.
			if (string.IsNullOrEmpty(args.User?.Trim())
				&& string.IsNullOrEmpty(args.Email))
				return;
			if (barManager == null || barManager.MainMenu == null)
				return;

			bool hasSubscription = !string.IsNullOrEmpty(args.SubscriptionText);
			// Runs before any use of biUserInfo because this call is what creates the button.
			InitBarItemUserInfo(barManager, barManager.MainMenu, hasSubscription);
				

			biUserInfo.Caption = args.User;
			biUserInfo.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			// A warning replaces the avatar glyph with the shared warning image. Otherwise the
			// image index is cleared and the small avatar is shown.
			if (args.ShowWarning)
			{
				biUserInfo.Glyph = null;
				biUserInfo.ImageIndex = ServiceManager.Images.GetImageIndex((int)ImageIndexes.Warning);
			}
			else
			{
				biUserInfo.ImageIndex = -1;
				biUserInfo.Glyph = args.AvatarSmall;
			}
			// The URL in Tag is opened on click when no popup is attached.
			biUserInfo.Tag = args.OpenUrl;

			// The popup labels exist only after InitPopupControlUserInfo, so they are filled only
			// while the popup is attached.
			if (biUserInfo.DropDownControl != null)
			{
				lbUser.Text = args.User;
				lbEmail.Text = args.Email;
				pbAvatar.Image = args.AvatarLarge;
				if (string.IsNullOrEmpty(args.SubscriptionText))
				{
					border.Visible = false;
					lbSubscrition.Visible = false;
				}
				else
				{
					border.Visible = true;
					lbSubscrition.Visible = true;
					lbSubscrition.Text = args.SubscriptionText;
					if (args.SubscriptionExpired && ServiceManager.Images != null)
					{
						lbSubscrition.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex((int)ImageIndexes.Warning);
						lbSubscrition.Appearance.ImageList = ServiceManager.Images.ImageList;
					}
				}
			}
		}

		/// <summary>
		/// With a popup the click opens it, and without one the stored URL is opened in a new
		/// window.
		/// </summary>
		private void biUserInfo_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if (biUserInfo.DropDownControl != null)
				((BarButtonItemLink)e.Link).ShowPopup();
			else if (biUserInfo.Tag != null)
				MiscUtils.OpenLinkNewWindow(biUserInfo.Tag.ToString(), "trial_button");
		}

		/// <summary>
		/// Colors are taken from the current visual style each time the popup opens, so skin
		/// changes are reflected.
		/// </summary>
		private void biUserInfo_BeforePopup(object sender, EventArgs e)
		{
			popupUserInfo.BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.FormBody);
			lbEmail.ForeColor = lbUser.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.Label);
		}
		#endregion
	}
}
