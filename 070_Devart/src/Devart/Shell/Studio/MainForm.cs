/*
 * MainForm is the shell's top-level MDI window. It restores its size, position and state from the
 * registry on construction and saves them on close. It builds the title bar text from the current
 * project, the debugging state, the active tool window or document, and an optional postfix. It
 * hosts the bar, dock and document managers that InitializeComponent wires together. Window
 * messages go first to any HotkeyTargeted subscribers, which can consume them, and drag-and-drop
 * events go to a DragAndDropLogic helper. License data adds a right-aligned user button to the
 * main menu, with an optional popup card built on demand.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DevExpress.Skins.XtraForm;
using DevExpress.Utils;
using DevExpress.Utils.DPI;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Debugger;
using Devart.Shell.Resources;
using Devart.Shell.Studio;
using Devart.Shell.Common.Comparer;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio {
	/// <summary>
	/// Implements IMainForm by exposing its managers as plain object properties, so callers must
	/// cast them to the concrete manager types.
	/// </summary>
	internal sealed class MainForm : XtraForm, IMainForm, IBarManagerProvider {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private BarAndDockingController barAndDockingController;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private Bar bStatus;
		private StudioBarManager barManager;
		private StudioDockManager dockingManager;
		private DevExpress.XtraBars.Docking2010.DocumentManager documentManager;
		private StudioDocumentsView view;
		private XtraFormDecorator formDecorator;
		private bool isClosed = false;
		private DragAndDropLogic dragAndDropLogic;
		private DialogEventHandler hotkeyHandler;
		private BarButtonItem biUserInfo;
		private PopupControlContainer popupUserInfo;
		private TableLayoutPanel tlpUserInfo;
		private PictureBox pbAvatar;
		private LabelControl lbUser;
		private LabelControl lbEmail;
		private BorderControl border;
		private LabelControl lbSubscrition;

		/// <summary>
		/// caption is the base title set through CaptionBase and postfix the trailing text set
		/// through Postfix; UpdateCaption puts caption after the project name and postfix at the
		/// very end.
		/// </summary>
		string caption = string.Empty;
		string postfix = string.Empty;

		public MainForm() {
			InitializeComponent();

			// The lazy getter may already have built the decorator during base construction
			// through CreateFormBorderPainter or InitFormShadow; this line only stores whichever
			// instance exists.
			this.formDecorator = this.FormDecorator;
			this.dragAndDropLogic = new DragAndDropLogic(this);

            this.Font = VisualStyleConstants.FontUI;
            this.AllowDrop = true;
			this.FormBorderEffect = DevExpress.XtraEditors.FormBorderEffect.Glow;

			Tracer.WriteInfoLine("InitializeComponent complete");
			this.Icon = ServiceManager.Shell.ProductInfo.Icon;

			// A throwaway Form receives the saved settings so they can be applied only when
			// loading succeeds; the key sits under the shell's registry root, values are scaled by
			// the horizontal DPI factor, and Maximized is the default state.
			Form prefs = new Form();
			if (RegUtils.LoadRegistryWindowInfo(ServiceManager.Shell.GetRegistryRoot() + @"Windows\MainForm", prefs, LayoutInfo.SizeLocationState, FormWindowState.Maximized,
				ScaleHelper.CreateScaleHelperByDPI(this).ScaleFactorHorz, null)) {
				WindowState = prefs.WindowState;
				Width = prefs.Size.Width;
				Height = prefs.Size.Height;
				Location = prefs.Location;
				// Manual start position is needed, or WinForms would ignore the restored Location.
				StartPosition = FormStartPosition.Manual;
			}
			else {
				// With no saved layout, use 80% of the primary working area: a 1920x1040 area
				// gives 1536x832, centered, and then maximized.
				Width = Screen.PrimaryScreen.WorkingArea.Width * 80 / 100;
				Height = Screen.PrimaryScreen.WorkingArea.Height * 80 / 100;
				StartPosition = FormStartPosition.CenterScreen;
				WindowState = FormWindowState.Maximized;
			}

            // This is a static DevExpress setting, so it changes mouse wheel handling for every
            // DevExpress control in the process, not just this form.
            DevExpress.XtraEditors.Drawing.MouseWheelHelper.SmartMouseWheelProcessing = false;
			Tracer.WriteInfoLine("Form state loaded");
		}

		/// <summary>
		/// Created lazily because base-class overrides can ask for it before the constructor body
		/// runs; the icon is 24 px, or 48 px only when the scale factor is above 1.5, so exactly
		/// 150% stays at 24.
		/// </summary>
		private XtraFormDecorator FormDecorator {
			get {
				if (formDecorator == null) {
					formDecorator = new XtraFormDecorator(this);
					int iconSize = 24;
					if (WinUtils.ScaleFactor > 1.5)
						iconSize = 48;
					formDecorator.IconSize = new Size(iconSize, iconSize);
				}
				return formDecorator;
			}
		}

		/// <summary>
		/// Does nothing after close or before the handle exists. Otherwise it builds "Project -
		/// caption [debugging] - window-or-document postfix". For example, project "Sales", caption
		/// "Studio" and a modified document "Q1" give "Sales - Studio - Q1*".
		/// </summary>
		public void UpdateCaption() {
			if (isClosed || !IsHandleCreated)
				return;

			StringBuilder text = new StringBuilder(256);

			// With no project service or no current project, the project prefix and its " - "
			// separator are both left out.
			IProjectService prSvc = ServiceManager.TryGetService<IProjectService>();
			if (prSvc != null) {
				IProject prj = prSvc.CurrentProject;
				if (prj != null) {
					text.Append(prj.Name);
					text.Append(" - ");
				}
			}

			text.Append(caption);

			// The debugger is queried only when its service is already loaded.
			if (ServiceManager.IsServiceLoaded<IDebuggerService>() && ServiceManager.Debugger.IsDebugging())
				text.Append(" [" + GlossaryRes.Debugging + "]");

			// The active tool window from the document manager takes precedence; when it sets the
			// suffix, activeDocSet skips the document-service branch.
			bool activeDocSet = false;
			if (ServiceManager.IsServiceLoaded<IWindowService>()) {
				BaseDocument doc = documentManager.View.ActiveDocument;
				if (doc != null) {
					IToolWindow wnd = doc.Tag as IToolWindow;
					if (wnd != null) {
						text.Append(" - " + wnd.Caption);
						activeDocSet = true;
					}
				}
			}
			if (!activeDocSet && ServiceManager.IsServiceLoaded<IDocumentService>() && ServiceManager.Documents.Count > 0) {
				IDocument doc = (IDocument)ServiceManager.Documents.ActiveDocument;
				if (doc != null) {
					// A dependent document with a parent shows the parent's name, read-only marker
					// and modified flag instead of its own.
					if (doc is IDependedDocument && ((IDependedDocument)doc).ParentDocument != null)
						doc = (IDocument)((IDependedDocument)doc).ParentDocument;
					text.Append(" - ");
					if (doc.Name != "") {
						text.Append(doc.Name);
						if (doc.ReadOnly) {
							text.Append(' ');
							text.Append(ShellSR.CaptionReadOnly);
						}
					}
					else
						text.Append(doc.Name);
					// An unsaved change appears as a trailing asterisk after the name and the
					// read-only marker.
					if (doc.Modified)
						text.Append('*');
				}
			}

			if (!string.IsNullOrEmpty(postfix))
				text.AppendFormat(" {0}", this.postfix);

			Text = text.ToString();
		}

		/// <summary>
		/// Subscribers see each message by ref before normal processing; a handler that returns
		/// true consumes it, and WndProc then skips all further handling.
		/// </summary>
		internal event DialogEventHandler HotkeyTargeted {
			add { hotkeyHandler += value; }
			remove { hotkeyHandler -= value; }
		}

		protected override DevExpress.Skins.XtraForm.FormPainter CreateFormBorderPainter() {
			return FormDecorator.CreateFormBorderPainter();
		}

		protected override void InitFormShadow() {
			base.InitFormShadow();
			this.FormDecorator.InitFormShadow(this.FormShadow);
		}

		/// <summary>
		/// Registers this form as the shell's main window once a handle exists; SetParent with a
		/// zero handle detaches it from any parent window.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			ServiceManager.MainWindow = this;
			UnsafeNativeMethods.SetParent(this.Handle, IntPtr.Zero);
		}

		/// <summary>
		/// In design mode it returns before base.OnLoad, so the Load event is not raised. Bars and
		/// categories are sorted by their string form before base.OnLoad, so Load handlers already
		/// see sorted lists.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			if (DesignMode)
				return;
			dragAndDropLogic.Initialize();

			IComparer comparerDW = new ObjectToStringComparer();
			barManager.Bars.Sort(comparerDW);
			barManager.Categories.Sort(comparerDW);

			base.OnLoad(e);
			UpdateCaption();
		}

		protected override void WndProc(ref Message m) {
			if (hotkeyHandler != null && hotkeyHandler(ref m))
				return;
			try {
				base.WndProc(ref m);
				// After default processing, message 0x1C with a zero WParam makes the document
				// manager refresh the property grid window.
				if (m.Msg == 0x1C && m.WParam == IntPtr.Zero) {
					((StudioDocumentManager)this.DocumentManager).RefreshPropertyGridWindow();
				}
				// This message carries a MINMAXINFO structure at LParam. Its maximized position is
				// set to the negated doubles of system metrics 45 and 46, and then copied back,
				// because the marshaled struct is only a copy.
				if (m.Msg == 0x0024) {
					NativeMethods.MINMAXINFO mmi =
						(NativeMethods.MINMAXINFO)
							Marshal.PtrToStructure(m.LParam, typeof (NativeMethods.MINMAXINFO));

					mmi.ptMaxPosition.X = -UnsafeNativeMethods.GetSystemMetrics(45) * 2;
					mmi.ptMaxPosition.Y = -UnsafeNativeMethods.GetSystemMetrics(46) * 2;

					Marshal.StructureToPtr(mmi, m.LParam, true);
				} else if (m.Msg == 0x0015) //WM_SYSCOLORCHANGE 
					ServiceManager.Globals["WM_SYSCOLORCHANGE"] = true;
			}
			catch (ObjectDisposedException ex) {
				// An ObjectDisposedException raised while a message is processed is traced and
				// swallowed, so it never leaves the message loop.
				Tracer.WriteException(ex);
			}
		}

		/// <summary>
		/// The isClosed guard makes this run once; it also stops later UpdateCaption calls. Window
		/// state is saved after base.OnClosed, and the form is then hidden.
		/// </summary>
		protected override void OnClosed(EventArgs e) {
			if (isClosed)
				return;
			this.isClosed = true;

			base.OnClosed(e);
			RegUtils.SaveRegistryWindowInfo(ServiceManager.Shell.GetRegistryRoot() + @"Windows\MainForm", this, LayoutInfo.SizeLocationState, ScaleHelper.CreateScaleHelperByDPI(this).ScaleFactorHorz, null);
			this.Visible = false;
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// The shell's main window is reset to a zero-handle wrapper, so later lookups
				// never receive this disposed form.
				ServiceManager.MainWindow = new Win32Window(IntPtr.Zero);
				if (components != null)
					components.Dispose();
				if (dragAndDropLogic != null) {
					dragAndDropLogic.Dispose();
					dragAndDropLogic = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The helper runs before the base call, so DragEnter subscribers see whatever it has
		/// already set on the event args.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e) {
			dragAndDropLogic.OnDragEnter(e);
			base.OnDragEnter(e);
		}

		protected override void OnDragOver(DragEventArgs e) {
			dragAndDropLogic.OnDragOver(e);
			base.OnDragOver(e);
		}

		protected override void OnDragDrop(DragEventArgs e) {
			// When the helper reports the drop as handled, base.OnDragDrop is skipped and the
			// DragDrop event is not raised.
			if (dragAndDropLogic.OnDragDrop(e)) return;
			base.OnDragDrop(e);
		}

		protected override void OnDragLeave(EventArgs e) {
			dragAndDropLogic.OnDragLeave(e);
			base.OnDragLeave(e);
		}

		/// <summary>
		/// The setters redraw the title only once a handle exists; before that, the UpdateCaption
		/// call in OnLoad picks up the stored values.
		/// </summary>
		public string CaptionBase {
			get { return caption; }
			set {
				caption = value;
				if (IsHandleCreated)
					UpdateCaption();
			}
		}
		public string Postfix {
			get { return postfix; }
			set {
				postfix = value;
				if (IsHandleCreated)
					UpdateCaption();
			}
		}

		public object DockManager {
			get { return dockingManager; }
		}

		public object DocumentManager {
			get { return documentManager; }
		}

		public ContainerControl DockingContainer {
			get { return this; }
		}

		public ToolTip ToolTip {
			get { return toolTip; }
		}

		public object BarManager {
			get { return barManager; }
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.barManager = new StudioBarManager();
			this.bStatus = new DevExpress.XtraBars.Bar();
			this.barAndDockingController = new DevExpress.XtraBars.BarAndDockingController(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.dockingManager = new StudioDockManager(this.components);
			this.documentManager = new Devart.Shell.Studio.StudioDocumentManager(this.components);
			this.view = new StudioDocumentsView(this.components);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dockingManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.documentManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.view)).BeginInit();
			this.SuspendLayout();
			// 
			// barManager
			// 
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bStatus});
			this.barManager.Controller = this.barAndDockingController;
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.DockManager = this.dockingManager;
			this.barManager.Form = this;
			this.barManager.MaxItemId = 0;
			this.barManager.StatusBar = this.bStatus;
			this.barManager.UseF10KeyForMenu = false;
			this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
			this.barManager.CreateCustomizationForm += new DevExpress.XtraBars.CreateCustomizationFormEventHandler(this.barManager_CreateCustomizationForm);
			this.barManager.CreateToolbar += new DevExpress.XtraBars.CreateToolbarEventHandler(this.barManager_CreateToolbar);
			// 
			// bStatus
			// 
			this.bStatus.BarName = "StatusBar";
			this.bStatus.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
			this.bStatus.DockCol = 0;
			this.bStatus.DockRow = 0;
			this.bStatus.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
			this.bStatus.OptionsBar.AllowQuickCustomization = false;
			this.bStatus.OptionsBar.DisableClose = true;
			this.bStatus.OptionsBar.DisableCustomization = true;
			this.bStatus.OptionsBar.DrawDragBorder = false;
			this.bStatus.OptionsBar.DrawSizeGrip = true;
			this.bStatus.OptionsBar.Hidden = true;
			this.bStatus.OptionsBar.UseWholeRow = true;
			// 
			// barAndDockingController
			// 
			this.barAndDockingController.PropertiesBar.AllowLinkLighting = false;
			this.barAndDockingController.PropertiesBar.ScaleIcons = false;
			// 
			// dockingManager
			// 
			this.dockingManager.Controller = this.barAndDockingController;
			this.dockingManager.Form = this;
			this.dockingManager.MenuManager = this.barManager;
			this.dockingManager.DockingOptions.HideImmediatelyOnAutoHide = true;
			this.dockingManager.AutoHideSpeed = 100;
			this.dockingManager.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.Bar"});
			// 
			// documentManager
			// 
			this.documentManager.BarAndDockingController = this.barAndDockingController;
			this.documentManager.ClientControl = null;
			this.documentManager.ContainerControl = this;
			this.documentManager.MdiParent = this;
			this.documentManager.MenuManager = this.barManager;
			this.documentManager.ShowToolTips = DevExpress.Utils.DefaultBoolean.True;
			this.documentManager.View = this.view;
			this.documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.view});
			// 
			// view
			// 
			this.view.DocumentProperties.UseFormIconAsDocumentImage = true;
			this.view.DocumentSelectorProperties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
			this.view.DocumentSelectorProperties.ShowPreview = false;
			this.view.UseDocumentSelector = DevExpress.Utils.DefaultBoolean.True;
			// 
			// MainForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.IsMdiContainer = true;
			this.MinimumSize = new System.Drawing.Size(200, 200);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dockingManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.documentManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.view)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		#region Customization

		/// <summary>
		/// Replaces the default toolbar customization dialog with BarCustomizationForm, bound to
		/// this form's bar manager.
		/// </summary>
		private void barManager_CreateCustomizationForm(object sender, CreateCustomizationFormEventArgs e) {
			BarCustomizationForm customizationForm = new BarCustomizationForm();
			customizationForm.Init(barManager);
			e.CustomizationForm = customizationForm;
		}

		/// <summary>
		/// Keeps bars sorted when a toolbar is created while the form is visible; before the form
		/// is shown, the sort in OnLoad covers it.
		/// </summary>
		private void barManager_CreateToolbar(object sender, CreateToolbarEventArgs e) {
			if (Visible)
				barManager.Bars.Sort(new ObjectToStringComparer());
		}

		#endregion

		/// <summary>
		/// Returns early when the trimmed user name and the email are both empty. It can be called
		/// more than once: the menu item and popup are created once and then reconfigured.
		/// Subscription text gives a dropdown card, and without it the button opens the URL stored
		/// in Tag.
		/// </summary>
		internal void AddLicenseInfoToMainMenu(LicenseInfoEventArgs e) {
			if (string.IsNullOrEmpty(e.User.Trim()) && string.IsNullOrEmpty(e.Email))
				return;
			if (this.barManager != null && this.barManager.MainMenu != null) {
				CreateUserMenu(barManager, barManager.MainMenu, !string.IsNullOrEmpty(e.SubscriptionText));
				this.biUserInfo.Caption = e.User;
				this.biUserInfo.Glyph = e.AvatarSmall.Value;
				this.biUserInfo.PaintStyle = BarItemPaintStyle.CaptionGlyph;
				this.biUserInfo.Tag = e.OpenUrl;
				// The card labels exist only when the popup is attached, which is exactly the case
				// where subscription text was supplied.
				if (this.biUserInfo.DropDownControl != null) {
					this.lbUser.Text = e.User;
					this.lbEmail.Text = e.Email;
					this.pbAvatar.Image = e.AvatarLarge.Value;
					// With no subscription text, the separator line and the subscription label are
					// both hidden.
					if (string.IsNullOrEmpty(e.SubscriptionText)) {
						this.border.Visible = false;
						this.lbSubscrition.Visible = false;
					}
					else {
						this.border.Visible = true;
						this.lbSubscrition.Visible = true;
						this.lbSubscrition.Text = e.SubscriptionText;
						if (e.SubscriptionExpired) {
							lbSubscrition.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(21);
							lbSubscrition.Appearance.ImageList = ServiceManager.Images.ImageList;
						}
					}
				}
			}
		}

		/// <summary>
		/// The user button is always ensured; the popup card is attached only for a subscription.
		/// </summary>
		private void CreateUserMenu(BarManager barManager, Bar mainMenu, bool isSubscription) {
			if (isSubscription) {
				AddBarStaticItem();
				AddPopUpControlForInfo();
			}
			else {
				AddBarStaticItem();
			}
		}

		/// <summary>
		/// An existing item is turned back into a plain button with no dropdown, so a call without
		/// a subscription undoes an earlier popup, and AddPopUpControlForInfo can reattach it.
		/// </summary>
		private void AddBarStaticItem() {
			if (this.biUserInfo != null) {
				biUserInfo.DropDownControl = null;
				biUserInfo.ButtonStyle = BarButtonStyle.Default;
				return;
			}
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			this.SuspendLayout();

			this.biUserInfo = new DevExpress.XtraBars.BarButtonItem();
			this.biUserInfo.Alignment = BarItemLinkAlignment.Right;
			this.biUserInfo.ButtonStyle = BarButtonStyle.Default;
			this.biUserInfo.Id = 200;
			this.biUserInfo.Name = "biUserInfo";
			this.biUserInfo.BeforePopup += CheckBorderColor;
			this.biUserInfo.ItemClick += biUserInfo_ItemClick;

			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { this.biUserInfo });
			// Adding a LinkPersistInfo to the main menu places the button on it; the right
			// alignment set above keeps it at the far end.
			this.barManager.MainMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(this.biUserInfo) });

			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Built only on the first call, and later calls just reattach it. The layout has 2 columns
		/// and 4 rows: the avatar spans rows 0–1 beside the name and email, a 1 px border fills row
		/// 2, and the subscription label fills row 3, with both last rows spanning both columns.
		/// </summary>
		private void AddPopUpControlForInfo() {
			if (this.popupUserInfo != null) {
				this.biUserInfo.DropDownControl = this.popupUserInfo;
				this.biUserInfo.ButtonStyle = BarButtonStyle.DropDown;
				return;
			}
			this.popupUserInfo = new PopupControlContainer(this.components);
			this.tlpUserInfo = new TableLayoutPanel();
			this.pbAvatar = new PictureBox();
			this.lbUser = new LabelControl();
			this.lbEmail = new LabelControl();
			this.border = new Shell.Controls.BorderControl();
			this.lbSubscrition = new LabelControl();
			((ISupportInitialize)(this.barManager)).BeginInit();
			((ISupportInitialize)(this.popupUserInfo)).BeginInit();
			((ISupportInitialize)(this.pbAvatar)).BeginInit();
			this.popupUserInfo.SuspendLayout();
			this.tlpUserInfo.SuspendLayout();
			this.SuspendLayout();

			// 
			// biUserInfo
			//
			this.biUserInfo.DropDownControl = this.popupUserInfo;
			this.biUserInfo.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;

			// 
			// popupUserInfo
			// 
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
			// 
			// tlpUserInfo
			// 
			this.tlpUserInfo.AutoSize = true;
			this.tlpUserInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpUserInfo.ColumnCount = 2;
			this.tlpUserInfo.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			// The second column takes all remaining width, so the name and email labels stretch
			// while the avatar column fits its 48 px image plus margins.
			this.tlpUserInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpUserInfo.Controls.Add(this.pbAvatar, 0, 0);
			this.tlpUserInfo.Controls.Add(this.lbUser, 1, 0);
			this.tlpUserInfo.Controls.Add(this.lbEmail, 1, 1);
			this.tlpUserInfo.Controls.Add(this.border, 0, 2);
			this.tlpUserInfo.Controls.Add(this.lbSubscrition, 0, 3);
			this.tlpUserInfo.MinimumSize = new System.Drawing.Size(200, 0);
			this.tlpUserInfo.Dock = DockStyle.Fill;
			this.tlpUserInfo.Name = "tlpUserInfo";
			this.tlpUserInfo.RowCount = 4;
			this.tlpUserInfo.RowStyles.Add(new RowStyle());
			this.tlpUserInfo.RowStyles.Add(new RowStyle());
			// An absolute 1 px row holds the border control, which draws the separator line.
			this.tlpUserInfo.RowStyles.Add(new RowStyle(SizeType.Absolute, 1));
			this.tlpUserInfo.RowStyles.Add(new RowStyle());
			this.tlpUserInfo.Size = new System.Drawing.Size(109, 64);
			this.tlpUserInfo.TabIndex = 0;
			// 
			// pbAvatar
			// 
			this.pbAvatar.Location = new System.Drawing.Point(8, 8);
			this.pbAvatar.Margin = new Padding(8);
			this.pbAvatar.Name = "pbAvatar";
			this.tlpUserInfo.SetRowSpan(pbAvatar, 2);
			this.pbAvatar.Size = new System.Drawing.Size(48, 48);
			this.pbAvatar.TabIndex = 0;
			this.pbAvatar.TabStop = false;
			// 
			// lbUser
			// 
			this.lbUser.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.lbUser.Appearance.Font = new System.Drawing.Font("Tahoma", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbUser.Location = new System.Drawing.Point(66, 10);
			this.lbUser.Margin = new Padding(2, 10, 8, 4);
			this.lbUser.Name = "lbUser";
			this.lbUser.Size = new System.Drawing.Size(0, 19);
			this.lbUser.TabIndex = 1;
			// 
			// lbEmail
			// 
			this.lbEmail.Location = new System.Drawing.Point(66, 41);
			this.lbEmail.Margin = new Padding(2, 8, 8, 8);
			this.lbEmail.Name = "lbEmail";
			this.lbEmail.Size = new System.Drawing.Size(0, 13);
			this.lbEmail.TabIndex = 2;
			// 
			// border
			// 
			this.tlpUserInfo.SetColumnSpan(this.border, 2);
			this.border.Dock = DockStyle.Fill;
			this.border.Location = new System.Drawing.Point(0, 64);
			this.border.Margin = new Padding(0);
			this.border.Name = "border";
			this.border.Size = new System.Drawing.Size(200, 1);
			this.border.TabIndex = 3;
			// 
			// lbSubscrition
			// 
			this.tlpUserInfo.SetColumnSpan(this.lbSubscrition, 2);
			this.lbSubscrition.Location = new System.Drawing.Point(8, 73);
			this.lbSubscrition.ImageAlignToText = ImageAlignToText.LeftCenter;
			this.lbSubscrition.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
			this.lbSubscrition.Margin = new Padding(8);
			this.lbSubscrition.Name = "lbSubscrition";
			this.lbSubscrition.Size = new System.Drawing.Size(0, 13);
			this.lbSubscrition.TabIndex = 4;

			// The popup container is added to the form's controls hidden, and the bar manager
			// shows it only as the button's dropdown.
			this.Controls.Add(this.popupUserInfo);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupUserInfo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbAvatar)).EndInit();
			this.popupUserInfo.ResumeLayout(false);
			this.popupUserInfo.PerformLayout();
			this.tlpUserInfo.ResumeLayout(false);
			this.tlpUserInfo.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// With a dropdown attached, a click opens the card. Otherwise it opens the URL kept in
		/// Tag, and does nothing if Tag is null.
		/// </summary>
		private void biUserInfo_ItemClick(object sender, ItemClickEventArgs e) {
			if (this.biUserInfo.DropDownControl != null) {
				((BarButtonItemLink)e.Link).ShowPopup();
				return;
			}
			if (this.biUserInfo.Tag != null) {
				string url = this.biUserInfo.Tag.ToString();
				MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo, url, "trial_button");
			}
		}

		/// <summary>
		/// Runs on every BeforePopup event, so the card takes its background and text colors from
		/// the current skin each time it opens.
		/// </summary>
		private void CheckBorderColor(object sender, EventArgs e) {
			this.popupUserInfo.BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.Window);
			this.lbEmail.ForeColor = this.lbUser.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.WindowText);
		}
	}
}
