/*
 * Adds shell behaviour to an XtraForm main window and to its bar manager. The constructor sets the
 * font, icon, drag-drop and tooltip handling, restores the saved window placement, and hooks
 * handle creation, disposal and close. The owning form passes its window messages and drag events
 * to this helper. Drag events ask the controls under the cursor to accept the drop and fall back
 * to a file drop. OnFormLoad must run once the form has loaded: it subscribes to license and
 * update events, applies the bar layouts, adds the update item and builds the caption.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Studio.XtraBars.Docking2010;
using DevExpress.Utils;
using DevExpress.Utils.Drawing.Helpers;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Customization;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using Microsoft.WindowsAPICodePack.Taskbar;
using fE2I;

namespace Devart.Shell.Studio.Main
{
	internal class MainFormHelper : IDisposable
	{
		/// <summary>
		/// Container passed to the user-info popup when it is created, so the popup is registered
		/// with the caller's components.
		/// </summary>
		private readonly IContainer components;

		private IDisposable eventsSubscription;

		private IDisposable secondarySubscription;

		private readonly StudioBarManager barManager;

		/// <summary>
		/// Called each time an item is added to the bars. When it returns null, the item is only
		/// registered with the bar manager and is not linked into any bar.
		/// </summary>
		private readonly Func<BarItemLinkCollection> getBarLinkCollection;

		/// <summary>
		/// Handlers are asked in list order, and the first one that returns true stops the search.
		/// </summary>
		private readonly List<IToolTipHandler> toolTipHandlers = new List<IToolTipHandler>();

		private string title = string.Empty;

		private string titleSuffix = string.Empty;

		/// <summary>
		/// True when no control under the cursor accepted the drag and the file check set the
		/// effect to Copy. OnDragDrop checks this flag before dropTarget.
		/// </summary>
		private bool isFileDrag;

		/// <summary>
		/// Control that set a non-None effect during the latest enter or over. It is cleared at the
		/// start of each of those events and after a drop.
		/// </summary>
		private IDropTarget dropTarget;

		private XtraForm view;

		private StudioBarButtonItem updateInfoItem;

		private StudioBarButtonItem userInfoItem;

		private PopupControlContainer popupUserInfo;

		private TableLayoutPanel tlpUserInfo;

		private PictureBox pbAvatar;

		private LabelControl lbUser;

		private LabelControl lbEmail;

		private BorderControl border;

		private LabelControl lbSubscription;

		/// <summary>
		/// StudioBarManager is reached through this cast so that the base BarManager API can be
		/// used.
		/// </summary>
		private BarManager BarManager => (BarManager)(object)barManager;

		private XtraForm View
		{
			get
			{
				return view;
			}
			set
			{
				view = value;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
				// Before the handle exists, the value is only stored. The UpdateCaption call at
				// the end of OnFormLoad shows it later.
				if (View.IsHandleCreated)
				{
					UpdateCaption();
				}
			}
		}

		public string TitleSuffix
		{
			get
			{
				return titleSuffix;
			}
			set
			{
				titleSuffix = value;
				if (View.IsHandleCreated)
				{
					UpdateCaption();
				}
			}
		}

		public MainFormHelper(XtraForm form, IContainer components, StudioBarManager barManager, Func<BarItemLinkCollection> getBarLinkCollection)
		{
			this.components = components;
			View = form;
			this.barManager = barManager;
			this.getBarLinkCollection = getBarLinkCollection;
			View.Font = VisualStyleConstants.FontUI;
			View.AllowDrop = true;
			// Takes the icon from the shell's product info rather than from the form designer.
			View.Icon = ServiceManager.Shell.ProductInfo.Icon;
			BarManager.AllowCustomization = ServiceManager.Shell.InitParameters.UI.ToolbarsCustomization;
			BarManager.CreateCustomizationForm += new CreateCustomizationFormEventHandler(OnCreateCustomizationForm);
			BarManager.CreateToolbar += new CreateToolbarEventHandler(OnCreateToolbar);
			ToolTipController toolTipController = BarManager.GetToolTipController();
			toolTipController.SuperTipMaxWidth = 1200;
			toolTipController.AllowHtmlText = true;
			toolTipController.ToolTipType = ToolTipType.SuperTip;
			toolTipController.BeforeShow += new ToolTipControllerBeforeShowEventHandler(OnToolTipBeforeShow);
			// The bar-item handler is registered before the default handler, so bar items get
			// their own tooltip and the default handler only sees what is left.
			toolTipHandlers.Add(new BarItemToolTipHandler(this.barManager));
			toolTipHandlers.Add(new DefaultToolTipHandler());
			// A throwaway form receives the loaded placement, so the real form is changed only
			// when the registry load succeeds. The using block disposes it afterwards.
			using (Form form2 = new Form())
			{
				if (RegUtils.LoadRegistryWindowInfo(ServiceManager.Shell.GetRegistryRoot() + "Windows\\MainForm", form2, LayoutInfo.WindowPosition, FormWindowState.Maximized))
				{
					View.WindowState = form2.WindowState;
					View.Width = form2.Size.Width;
					View.Height = form2.Size.Height;
					View.Location = form2.Location;
					View.StartPosition = FormStartPosition.Manual;
				}
				else
				{
					// With no saved placement, the restore size is 80% of the primary working
					// area, for example 1920×1040 giving 1536×832. The window still opens
					// maximized.
					View.Width = Screen.PrimaryScreen.WorkingArea.Width * 80 / 100;
					View.Height = Screen.PrimaryScreen.WorkingArea.Height * 80 / 100;
					View.StartPosition = FormStartPosition.CenterScreen;
					View.WindowState = FormWindowState.Maximized;
				}
			}
			MouseWheelHelper.SmartMouseWheelProcessing = false;
			// A pointer size of 8 bytes means a 64-bit process.
			if (IntPtr.Size == 8)
			{
				Win32SubclasserException.Allow = false;
			}
			View.HelpRequested += delegate(object sender, HelpEventArgs args)
			{
				args.Handled = MiscUtils.ShowHelpFromF1Keyword(CommonHelpKeywords.HelpContents);
			};
			View.HandleCreated += new EventHandler(OnHandleCreated);
			View.Disposed += delegate
			{
				// Once the form is disposed, the shell's main window is set to a zero handle, so
				// later callers do not parent anything to the disposed form.
				ServiceManager.MainWindow = new Win32Window(IntPtr.Zero);
			};
			View.Closed += new EventHandler(OnFormClosed);
		}

		public void Dispose()
		{
			// Each subscription is disposed at most once, because the field is cleared to null
			// after use.
			secondarySubscription?.Dispose();
			secondarySubscription = null;
			eventsSubscription?.Dispose();
			eventsSubscription = null;
		}

		internal void ProcessWindowMessage(ref Message message, StudioDocumentManager documentManager, MessageHandler baseWndProc)
		{
			// A MessageFilter handler returning true consumes the message, and the base window
			// procedure is not called.
			if (MessageFilter != null && MessageFilter(ref message))
			{
				return;
			}
			try
			{
				// The base procedure runs first, so the checks below see the message after default
				// processing.
				baseWndProc(ref message);
				// Message 10 with a zero WParam is forwarded to the document manager as the main
				// window becoming disabled.
				if (message.Msg == 10 && message.WParam == IntPtr.Zero)
				{
					documentManager.OnMainWindowDisabled();
				}
				if (message.Msg == 36)
				{
					// For message 36, LParam points to a MINMAXINFO. Its maximized position is
					// moved left and up by twice system metrics 45 and 46, then written back into
					// the same memory.
					Devart.Common.NativeMethods.MINMAXINFO structure = (Devart.Common.NativeMethods.MINMAXINFO)Marshal.PtrToStructure(message.LParam, typeof(Devart.Common.NativeMethods.MINMAXINFO));
					structure.ptMaxPosition.X = -UnsafeNativeMethods.GetSystemMetrics(45) * 2;
					structure.ptMaxPosition.Y = -UnsafeNativeMethods.GetSystemMetrics(46) * 2;
					Marshal.StructureToPtr(structure, message.LParam, fDeleteOld: true);
				}
			}
			catch (ObjectDisposedException ex)
			{
				// An ObjectDisposedException raised while a message is processed is traced and
				// swallowed, so the window procedure does not throw.
				Tracer.WriteException(ex);
			}
		}

		public void OnDragEnter(DragEventArgs eventArgs)
		{
			// Each enter or over starts with no target and a None effect, so a target from an
			// earlier cursor position is never reused.
			dropTarget = null;
			eventArgs.Effect = DragDropEffects.None;
			ProcessDragEvent(enter: true, eventArgs);
		}

		public void OnDragOver(DragEventArgs eventArgs)
		{
			dropTarget = null;
			eventArgs.Effect = DragDropEffects.None;
			ProcessDragEvent(enter: false, eventArgs);
		}

		public bool OnDragDrop(DragEventArgs eventArgs)
		{
			// A file drag takes precedence over a control drop target.
			if (isFileDrag)
			{
				DragDropUtils.DragDropFile(eventArgs);
				return true;
			}
			if (dropTarget != null)
			{
				dropTarget.OnDragDrop(eventArgs);
				dropTarget = null;
				return true;
			}
			return false;
		}

		public void OnDragLeave()
		{
			isFileDrag = false;
			dropTarget = null;
		}

		public void OnFormLoad()
		{
			// The returned disposable is kept so that Dispose can undo the subscription.
			// SubscribeEvents and UnsubscribeEvents are the callbacks passed to it.
			eventsSubscription = ServiceManager.DoWhenServiceCreated<IEventsService>(SubscribeEvents, UnsubscribeEvents);
			ServiceManager.StatusBar?.ResetText();
			ServiceManager.Output?.OutputString("General", string.Format(CultureInfo.CurrentCulture, ShellSR.ApplicationStarted, DateTime.Now), false);
			if (ServiceManager.Windows != null && ServiceManager.Windows.ActiveWindow != null)
			{
				ServiceManager.Windows.ActiveWindow.Show();
			}
			// The bar layout is applied here once, and OnCreateToolbar applies it again for
			// toolbars created while the form is visible.
			BarLayoutHelper.ApplyBarLayout(BarManager);
			BarLayoutHelper.ApplyMenuLayout(BarManager);
			// The update item starts hidden and is only shown by OnUpdateAvailable.
			CreateUpdateInfoItem();
			UpdateCaption();
		}

		public void SetProgress(int position)
		{
			// The position is out of a fixed maximum of 100, so 40 shows the taskbar button 40%
			// filled. On platforms without taskbar support the call is skipped.
			if (TaskbarManager.IsPlatformSupported)
			{
				TaskbarManager.Instance.SetProgressValue(position, 100, View.Handle);
			}
		}

		internal void UpdateCaption()
		{
			// Returns early before the handle exists or after disposal. This is why the Title and
			// TitleSuffix setters can call it freely.
			if (!View.IsHandleCreated || View.IsDisposed)
			{
				return;
			}
			// With project "Sales", title "Studio" and suffix "(Admin)", the caption becomes
			// "Sales - Studio (Admin)". Without a project it is "Studio (Admin)".
			StringBuilder stringBuilder = new StringBuilder(256);
			IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
			if (projectService != null)
			{
				IProject currentProject = projectService.CurrentProject;
				if (currentProject != null)
				{
					stringBuilder.Append(currentProject.Name);
					stringBuilder.Append(" - ");
				}
			}
			stringBuilder.Append(title);
			if (!string.IsNullOrEmpty(titleSuffix))
			{
				stringBuilder.AppendFormat(" {0}", titleSuffix);
			}
			View.Text = stringBuilder.ToString();
		}

		private void OnHandleCreated(object sender, EventArgs args)
		{
			ServiceManager.MainWindow = View;
			// Setting a null parent on the handle makes the desktop the window's parent.
			UnsafeNativeMethods.SetParent(View.Handle, IntPtr.Zero);
		}

		private void OnFormClosed(object sender, EventArgs e)
		{
			// Placement is saved under the same registry key the constructor reads, so the next
			// start restores it.
			RegUtils.SaveRegistryWindowInfo(ServiceManager.Shell.GetRegistryRoot() + "Windows\\MainForm", View, LayoutInfo.WindowPosition);
			View.Visible = false;
		}

		private void CreateUpdateInfoItem()
		{
			BarManager.BeginUpdate();
			// Hidden until an update is reported, and aligned to the right end of the bar.
			StudioBarButtonItem item = new StudioBarButtonItem
			{
				Visibility = BarItemVisibility.Never,
				Alignment = BarItemLinkAlignment.Right,
				ButtonStyle = BarButtonStyle.Default,
				Id = 300,
				Name = "biUpdateInfo",
				PaintStyle = BarItemPaintStyle.Standard,
				ImageIndex = ServiceManager.Images.GetImageIndex(72)
			};
			updateInfoItem = item;
			updateInfoItem.ItemClick += delegate
			{
				// Clicking runs the CheckUpdates command in the Standard group.
				ServiceManager.Commands.InvokeCommand("CheckUpdates", "Standard", null);
			};
			BarManager.Items.Add(updateInfoItem);
			BarItemLinkCollection barItemLinkCollection = getBarLinkCollection();
			barItemLinkCollection?.Add(updateInfoItem);
			BarManager.EndUpdate();
		}

		private void SubscribeEvents(IEventsService eventsService)
		{
			eventsService.GetEvent<LicenseInfoEvent>().Subscribe(OnLicenseInfoChanged, true);
			eventsService.GetEvent<UpdateAvailableEvent>().Subscribe(OnUpdateAvailable, true);
			eventsService.GetEvent<UpdateResetEvent>().Subscribe(OnUpdateReset, true);
		}

		private void UnsubscribeEvents(IEventsService eventsService)
		{
			eventsService.GetEvent<LicenseInfoEvent>().Unsubscribe(OnLicenseInfoChanged);
			eventsService.GetEvent<UpdateAvailableEvent>().Unsubscribe(OnUpdateAvailable);
			eventsService.GetEvent<UpdateResetEvent>().Unsubscribe(OnUpdateReset);
		}

		private void ProcessDragEvent(bool enter, DragEventArgs eventArgs)
		{
			// DragEventArgs coordinates are in screen space. FindControlAtPoint converts them for
			// each control it descends into.
			Control control = FindControlAtPoint(View, new Point(eventArgs.X, eventArgs.Y));
			if (control != null)
			{
				IDropTarget target = control;
				// Walks from the found control up through its parents but stops before View, so
				// the form itself is never asked. Control implements IDropTarget, which lets each
				// control raise its own drag event.
				while (target != null && (object)target != View)
				{
					if (enter)
					{
						target.OnDragEnter(eventArgs);
					}
					else
					{
						target.OnDragOver(eventArgs);
					}
					if (eventArgs.Effect != DragDropEffects.None)
					{
						// The control that set an effect becomes the target used by OnDragDrop.
						dropTarget = control;
						isFileDrag = false;
						return;
					}
					control = control.Parent;
					target = control;
				}
			}
			// No control accepted the drag, so the data is checked for files instead. A Copy
			// effect from that check marks a file drag.
			DragDropUtils.CheckFileDrag(eventArgs);
			isFileDrag = eventArgs.Effect == DragDropEffects.Copy;
		}

		private void OnToolTipBeforeShow(object sender, ToolTipControllerShowEventArgs eventArgs)
		{
			foreach (IToolTipHandler handler in toolTipHandlers)
			{
				if (handler.HandleToolTip(eventArgs))
				{
					break;
				}
			}
		}

		private static Control FindControlAtPoint(Control control, Point point)
		{
			// Descends only while the child at the point has children of its own. With form, panel
			// and textbox, it returns the panel, not the leaf textbox.
			Control childAtPoint = control.GetChildAtPoint(control.PointToClient(point));
			if (childAtPoint == null || !childAtPoint.HasChildren)
			{
				return control;
			}
			return FindControlAtPoint(childAtPoint, point);
		}

		/// <summary>
		/// Gives other code a first look at every window message the form passes to
		/// ProcessWindowMessage.
		/// </summary>
		internal event MessageHandler MessageFilter;

		internal void OnUpdateAvailable(UpdateInfo info)
		{
			// The item exists only after OnFormLoad, so an update reported earlier is ignored.
			if (updateInfoItem != null)
			{
				updateInfoItem.SuperTip = new SuperToolTip();
				// Only Major.Minor.Build are shown, for example 5.2.110, and the revision is
				// dropped.
				string version = $"{info.GetVersion().Major}.{info.GetVersion().Minor}.{info.GetVersion().Build}";
				string text = string.Format(ShellSR.CheckUpdateNewRelease, info.GetProductInfo().GetString(ProductInfoString.ProductLongName), version);
				// The tooltip is HTML: a bold heading, a line break, then the formatted release
				// text with a 48×48 image.
				updateInfoItem.SuperTip.Items.Add(new ToolTipItem
				{
					Image = ServiceManager.Images.GetImage(72, 48, 48),
					Text = "<b>" + ShellSR.CheckUpdatesUpdateAvailable + "</b><br>" + text,
					AllowHtmlText = DefaultBoolean.True
				});
				// Makes the update button appear on the bar.
				updateInfoItem.Visibility = BarItemVisibility.Always;
			}
		}

		private void OnUpdateReset(object args)
		{
			updateInfoItem.Visibility = BarItemVisibility.Never;
		}

		internal void OnLicenseInfoChanged(LicenseInfoEventArgs args)
		{
			// Notifications with a blank user and no email are ignored, so no user item is created
			// for them.
			if (string.IsNullOrEmpty(args.User?.Trim()) && string.IsNullOrEmpty(args.Email))
			{
				return;
			}
			// A popup is attached only when there is subscription text to show in it.
			EnsureUserInfoItem(!string.IsNullOrEmpty(args.SubscriptionText));
			userInfoItem.Caption = args.User;
			userInfoItem.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			if (args.ShowWarning)
			{
				// The glyph is cleared so the warning image index shows. The other branch does the
				// reverse, clearing the index so the small avatar glyph shows.
				userInfoItem.Glyph = null;
				userInfoItem.ImageIndex = ServiceManager.Images.GetImageIndex(21);
			}
			else
			{
				userInfoItem.ImageIndex = -1;
				userInfoItem.Glyph = args.AvatarSmall;
			}
			// Holds the link opened by a click when the item has no popup.
			userInfoItem.Tag = args.OpenUrl;
			// The popup labels are refreshed only while a popup is attached.
			if (userInfoItem.DropDownControl != null)
			{
				lbUser.Text = args.User;
				lbEmail.Text = args.Email;
				pbAvatar.Image = args.AvatarLarge;
				if (string.IsNullOrEmpty(args.SubscriptionText))
				{
					// With no subscription text, the separator line and the subscription label are
					// hidden and the method ends.
					border.Visible = false;
					lbSubscription.Visible = false;
					return;
				}
				border.Visible = true;
				lbSubscription.Visible = true;
				lbSubscription.Text = args.SubscriptionText;
				// The subscription label gets the warning image only when the subscription has
				// expired and the image service exists.
				if (args.SubscriptionExpired && ServiceManager.Images != null)
				{
					lbSubscription.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(21);
					lbSubscription.Appearance.ImageList = ServiceManager.Images.ImageList;
				}
			}
		}

		private void OnUserInfoSkinChanged(object sender, EventArgs args)
		{
			if (popupUserInfo == null)
			{
				return;
			}
			popupUserInfo.BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.BackgroundDark);
			// Recolours the popup background and both labels to match the current skin.
			lbEmail.ForeColor = (lbUser.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.ControlText));
		}

		private void OnCreateCustomizationForm(object sender, CreateCustomizationFormEventArgs e)
		{
			e.CustomizationForm = new BarCustomizationForm();
		}

		private void OnCreateToolbar(object sender, CreateToolbarEventArgs e)
		{
			// While the form is hidden, new toolbars are left as they are, because OnFormLoad
			// applies the layout once loading is done.
			if (View.Visible)
			{
				BarLayoutHelper.ApplyBarLayout(BarManager);
			}
		}

		private void EnsureUserInfoItem(bool withPopup)
		{
			// CreateUserInfoItem always detaches any popup first, and CreateUserInfoPopup then
			// reattaches it. Each license notification therefore sets the drop-down state again
			// from scratch.
			if (withPopup)
			{
				CreateUserInfoItem();
				CreateUserInfoPopup();
			}
			else
			{
				CreateUserInfoItem();
			}
		}

		private void CreateUserInfoItem()
		{
			// An existing item is reused and reset to a plain button without a popup. It is never
			// added to the bars a second time.
			if (userInfoItem != null)
			{
				userInfoItem.DropDownControl = null;
				userInfoItem.ButtonStyle = BarButtonStyle.Default;
				return;
			}
			BarManager.BeginUpdate();
			StudioBarButtonItem item = new StudioBarButtonItem
			{
				Alignment = BarItemLinkAlignment.Right,
				ButtonStyle = BarButtonStyle.Default,
				Id = 200,
				Name = "biUserInfo",
				ShowInCustomizationForm = false
			};
			userInfoItem = item;
			// The skin handler keeps the popup colours in step with skin changes once the popup
			// exists.
			userInfoItem.AddSkinChangedHandler(OnUserInfoSkinChanged);
			userInfoItem.ItemClick += OnUserInfoItemClick;
			BarManager.Items.Add(userInfoItem);
			BarItemLinkCollection barItemLinkCollection = getBarLinkCollection();
			barItemLinkCollection?.Add(userInfoItem);
			BarManager.EndUpdate();
		}

		private void CreateUserInfoPopup()
		{
			// The popup is built once, and later calls only reattach it and switch the button to
			// drop-down style.
			if (popupUserInfo != null)
			{
				userInfoItem.DropDownControl = popupUserInfo;
				userInfoItem.ButtonStyle = BarButtonStyle.DropDown;
				return;
			}
			popupUserInfo = new PopupControlContainer(components);
			tlpUserInfo = new TableLayoutPanel();
			pbAvatar = new PictureBox();
			lbUser = new LabelControl();
			lbEmail = new LabelControl();
			border = new BorderControl();
			lbSubscription = new LabelControl();
			// The BeginInit and SuspendLayout calls here are matched by the EndInit and
			// ResumeLayout calls at the end of the method, so layout runs once after all
			// properties are set.
			BarManager.BeginUpdate();
			((ISupportInitialize)popupUserInfo).BeginInit();
			((ISupportInitialize)pbAvatar).BeginInit();
			popupUserInfo.SuspendLayout();
			tlpUserInfo.SuspendLayout();
			View.SuspendLayout();
			userInfoItem.DropDownControl = popupUserInfo;
			userInfoItem.ButtonStyle = BarButtonStyle.DropDown;
			popupUserInfo.AutoSize = true;
			popupUserInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			popupUserInfo.BorderStyle = BorderStyles.Default;
			popupUserInfo.Controls.Add(tlpUserInfo);
			popupUserInfo.Location = new Point(248, 151);
			popupUserInfo.Manager = BarManager;
			popupUserInfo.Name = "popupUserInfo";
			popupUserInfo.Size = new Size(125, 80);
			popupUserInfo.TabIndex = 9;
			popupUserInfo.Visible = false;
			tlpUserInfo.AutoSize = true;
			tlpUserInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tlpUserInfo.ColumnCount = 2;
			tlpUserInfo.ColumnStyles.Add(new ColumnStyle());
			// Column 0 sizes to the avatar, and column 1 takes the remaining width for the user
			// and email labels.
			tlpUserInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpUserInfo.Controls.Add(pbAvatar, 0, 0);
			tlpUserInfo.Controls.Add(lbUser, 1, 0);
			tlpUserInfo.Controls.Add(lbEmail, 1, 1);
			tlpUserInfo.Controls.Add(border, 0, 2);
			tlpUserInfo.Controls.Add(lbSubscription, 0, 3);
			tlpUserInfo.MinimumSize = new Size(200, 0);
			tlpUserInfo.Dock = DockStyle.Fill;
			tlpUserInfo.Name = "tlpUserInfo";
			tlpUserInfo.RowCount = 4;
			tlpUserInfo.RowStyles.Add(new RowStyle());
			tlpUserInfo.RowStyles.Add(new RowStyle());
			// Row 2 is fixed at 1 pixel, so the border control spanning both columns draws as a
			// thin separator.
			tlpUserInfo.RowStyles.Add(new RowStyle(SizeType.Absolute, 1f));
			tlpUserInfo.RowStyles.Add(new RowStyle());
			tlpUserInfo.Size = new Size(109, 64);
			tlpUserInfo.TabIndex = 0;
			pbAvatar.Location = new Point(8, 8);
			pbAvatar.Margin = new Padding(8);
			pbAvatar.Name = "pbAvatar";
			// The avatar spans rows 0 and 1, to the left of the user and email labels.
			tlpUserInfo.SetRowSpan(pbAvatar, 2);
			pbAvatar.Size = new Size(48, 48);
			pbAvatar.TabIndex = 0;
			pbAvatar.TabStop = false;
			lbUser.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			lbUser.Appearance.Font = new Font("Tahoma", 12.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
			lbUser.Location = new Point(66, 10);
			lbUser.Margin = new Padding(2, 10, 8, 4);
			lbUser.Name = "lbUser";
			lbUser.Size = new Size(0, 19);
			lbUser.TabIndex = 1;
			lbEmail.Location = new Point(66, 41);
			lbEmail.Margin = new Padding(2, 8, 8, 8);
			lbEmail.Name = "lbEmail";
			lbEmail.Size = new Size(0, 13);
			lbEmail.TabIndex = 2;
			tlpUserInfo.SetColumnSpan(border, 2);
			border.Dock = DockStyle.Fill;
			border.Location = new Point(0, 64);
			border.Margin = new Padding(0);
			border.Name = "border";
			border.Size = new Size(200, 1);
			border.TabIndex = 3;
			tlpUserInfo.SetColumnSpan(lbSubscription, 2);
			lbSubscription.Location = new Point(8, 73);
			lbSubscription.ImageAlignToText = ImageAlignToText.LeftCenter;
			lbSubscription.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
			lbSubscription.Margin = new Padding(8);
			lbSubscription.Name = "lbSubscrition";
			lbSubscription.Size = new Size(0, 13);
			lbSubscription.TabIndex = 4;
			// The popup stays hidden inside the form until the drop-down button shows it.
			View.Controls.Add(popupUserInfo);
			BarManager.EndUpdate();
			((ISupportInitialize)popupUserInfo).EndInit();
			((ISupportInitialize)pbAvatar).EndInit();
			popupUserInfo.ResumeLayout(false);
			popupUserInfo.PerformLayout();
			tlpUserInfo.ResumeLayout(false);
			tlpUserInfo.PerformLayout();
			View.ResumeLayout(false);
			View.PerformLayout();
		}

		private void OnUserInfoItemClick(object sender, ItemClickEventArgs args)
		{
			// With a popup attached, a click shows the popup. Otherwise the link stored in Tag is
			// opened in a new window, if one is set.
			if (userInfoItem.DropDownControl != null)
			{
				((BarButtonItemLink)args.Link).ShowPopup();
			}
			else if (userInfoItem.Tag != null)
			{
				MiscUtils.OpenLinkNewWindow(userInfoItem.Tag.ToString(), "TrialExpires");
			}
		}
	}
}
