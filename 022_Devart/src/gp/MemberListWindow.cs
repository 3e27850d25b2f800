/*
 * Hosts a borderless, resizable popup that shows completion suggestions in an embedded list
 * control. It passes the list's events on to its own subscribers and exposes the list's state
 * through properties. Callers fill the list with LoadItems or clear it with ResetItems. Both then
 * recompute the minimum height and decide whether the notification label shows. The window size
 * lives in a static field that every instance shares: it is loaded from a per-feature registry key
 * on the first handle creation, restored on show, captured on hide, and saved on resize end and
 * handle destruction.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Resources;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.DPI;
using DevExpress.XtraEditors;
using Devart.Shell.UI.XtraEditors;

namespace gp;

internal class MemberListWindow : dUM
{
	/// <summary>
	/// Shared by all instances. It stays Size.Empty until the first CreateHandle loads a size from
	/// the registry.
	/// </summary>
	private static Size lastSize;

	private Pen borderPen;

	/// <summary>
	/// Selects the registry subkey, so each feature keeps its own saved size.
	/// </summary>
	private readonly string featureName;

	private bool isActive;

	private IContainer components;

	private KVr lbSuggestionBox;

	private DLabelControl lbNotification;

	private DHyperLinkEdit lbUpgrade;

	public event EventHandler<ZalbeLiaEventArgs<ICompletionItem>> ItemInserting;

	public event EventHandler SelectionChanged;

	public event EventHandler<IEnumerable<Fsb>> FilterChanged;

	public MemberListWindow(IIocContainer container, WindowShowMode showMode, ZalbeLiaFeature feature)
		: base(container)
	{
		this.InitializeComponent();
		this.LocalizeComponent();
		this.featureName = feature.ToString();
		this.ShowMode = showMode;
		// The upgrade link shows only when the advanced keyword completion feature is unavailable.
		this.lbUpgrade.Visible = !ServiceManager.Features.IsAvailable("AdvancedKeywordCompletion");
	}

	private string RegistryPath
	{
		get
		{
			return ServiceManager.Shell.GetRegistryRoot() + "ZalbeLiaUI\\" + this.featureName;
		}
	}

	public override Font Font
	{
		get
		{
			return base.Font;
		}
		set
		{
			// The list gets the same font, so its rows match the window.
			Font font = (this.lbSuggestionBox.Font = value);
			base.Font = font;
		}
	}

	public bool IsActive
	{
		get
		{
			return this.isActive;
		}
		set
		{
			this.isActive = value;
		}
	}

	public override int HorizontalOffset
	{
		get
		{
			// A positive value from the list, plus half the frame width, is subtracted from the
			// base offset. For example, 20 with outer width 184 and client width 180 gives 20 + 2
			// = 22. Zero or less leaves the base offset unchanged.
			int num = this.lbSuggestionBox.QV4();
			int num2 = 0;
			if (num > 0)
			{
				num2 = num + (base.Size.Width - base.ClientSize.Width) / 2;
			}
			return base.HorizontalOffset - num2;
		}
	}

	public int ItemCount
	{
		get
		{
			return this.lbSuggestionBox.WJb;
		}
	}

	public ICompletionItem SelectedItem
	{
		get
		{
			return this.lbSuggestionBox.zJp as ICompletionItem;
		}
	}

	public bool IsSelectedItemValid
	{
		get
		{
			// With no selection the result is false, and the list is never asked.
			if (this.SelectedItem != null)
			{
				return this.lbSuggestionBox.kJU();
			}
			return false;
		}
	}

	public int SelectedIndex
	{
		get
		{
			return this.lbSuggestionBox.lJX();
		}
	}

	public int TopIndex
	{
		get
		{
			return this.lbSuggestionBox.YJd;
		}
	}

	/// <summary>
	/// These events are kept by the list itself, so handlers attach to it and detach from it
	/// directly.
	/// </summary>
	public event EventHandler<vW2> ItemChosen
	{
		add
		{
			this.lbSuggestionBox.HJK(value);
		}
		remove
		{
			this.lbSuggestionBox.TJ6(value);
		}
	}

	public event EventHandler<LoadUpResult> LoadUpCompleted
	{
		add
		{
			this.lbSuggestionBox.EJQ(value);
		}
		remove
		{
			this.lbSuggestionBox.tJO(value);
		}
	}

	public event EventHandler<EventArgs<IEnumerable<IMemberListItem>>> ItemsChanged
	{
		add
		{
			this.lbSuggestionBox.lJm(value);
		}
		remove
		{
			this.lbSuggestionBox.oJP(value);
		}
	}

	protected override void OnVisibleChanged(EventArgs e)
	{
		// Showing restores the shared size and hiding records it, so the next window opens at the
		// size the last one had.
		if (base.Visible)
		{
			base.Size = MemberListWindow.lastSize;
		}
		else
		{
			MemberListWindow.lastSize = base.Size;
		}
		base.OnVisibleChanged(e);
	}

	protected override void DestroyHandle()
	{
		// Persists the size whenever the window is torn down, not only after a user resize.
		this.SaveWindowInfo();
		base.DestroyHandle();
	}

	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);
		// Repaints the whole window so the border drawn in OnPaint follows the new size.
		base.Invalidate();
	}

	protected override void OnResizeEnd(EventArgs e)
	{
		base.OnResizeEnd(e);
		this.SaveWindowInfo();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
		using (SolidBrush brush = new SolidBrush(base.BackColor))
		{
			e.Graphics.FillRectangle(brush, base.ClientRectangle);
		}
		if (this.borderPen != null)
		{
			// Width and height minus one keep the rectangle's right and bottom lines inside the
			// client area.
			e.Graphics.DrawRectangle(this.borderPen, new Rectangle(0, 0, base.ClientSize.Width - 1, base.ClientSize.Height - 1));
		}
	}

	protected override void CreateHandle()
	{
		// Only the first window reads the registry. It loads width and height scaled by the
		// horizontal DPI factor and caches them in lastSize for every later window.
		if (MemberListWindow.lastSize == Size.Empty)
		{
			ScaleHelper scaleHelper = ScaleHelper.CreateScaleHelperByDPI(this);
			RegUtils.LoadRegistryWindowInfo(this.RegistryPath, this, LayoutInfo.Width | LayoutInfo.Height, base.WindowState, scaleHelper.ScaleFactorHorz);
			MemberListWindow.lastSize = base.Size;
		}
		else
		{
			base.Size = MemberListWindow.lastSize;
		}
		base.CreateHandle();
	}

	protected override bool WndProcInternal(ref Message m)
	{
		// Turns the padding strips into resize handles. With client size 180x268 and padding 2, X
		// >= 178 gives 11, Y >= 266 gives 15, and X >= 176 together with Y >= 266 gives 17. In the
		// right strip, Y >= 264 gives 17.
		if (m.Msg == 132)
		{
			int right = base.Padding.Right;
			int bottom = base.Padding.Bottom;
			Point point = new Point(UnsafeNativeMethods.LoWord((int)m.LParam), UnsafeNativeMethods.HiWord((int)m.LParam));
			point = PointToClient(point);
			if (point.X >= base.ClientSize.Width - right)
			{
				m.Result = ((point.Y >= base.ClientSize.Height - 2 * bottom) ? ((IntPtr)17) : ((IntPtr)11));
			}
			// A point in both strips gets this later result, which overwrites the earlier one.
			if (point.Y >= base.ClientSize.Height - bottom)
			{
				m.Result = ((point.X >= base.ClientSize.Width - 2 * right) ? ((IntPtr)17) : ((IntPtr)15));
			}
			// Message 132 is answered here at every position, so the base handler never receives
			// it.
			return true;
		}
		return base.WndProcInternal(ref m);
	}

	protected override void SetupVisualStyle(IVisualStyleService style)
	{
		base.SetupVisualStyle(style);
		// value stays null when the option or its "Code" entry is missing. The window's own
		// colours are then used.
		ColoredElement value = null;
		((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))?.TryGetValue("Code", out value);
		Color color = ((value == null) ? base.BackColor : value.BackColor);
		// A transparent code background falls back to the skin's window colour.
		if (color == Color.Transparent)
		{
			color = style.GetColor(SkinColors.Window);
		}
		// The form, list and label share one colour, slightly brighter than the editor background.
		// The border uses the stronger 0.2 change.
		Color color2 = (this.lbNotification.BackColor = (this.lbSuggestionBox.BackColor = ColorExtensions.ChangeBrightness(color, 0.05f)));
		base.BackColor = color2;
		this.lbNotification.ForeColor = ((value == null) ? base.ForeColor : value.ForeColor);
		Color color3 = ColorExtensions.ChangeBrightness(color, 0.2f);
		// The pen is created once and recoloured on later style changes. Dispose releases it.
		if (this.borderPen == null)
		{
			this.borderPen = new Pen(color3);
		}
		this.borderPen.Color = color3;
		this.lbSuggestionBox.yVC(style);
	}

	public void ApplyVisualStyle()
	{
		this.SetupVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
	}

	public void SendMouseWheel(IntPtr wParam, IntPtr lParam)
	{
		// Passes the caller's wParam and lParam to the list's handle unchanged, as message 522.
		UnsafeNativeMethods.SendMessage(this.lbSuggestionBox.Handle, 522, wParam, lParam);
	}

	public bool SendKeyDown(int keyCode)
	{
		// The list is focused first so it handles message 256 directly. The result is true only
		// when SendMessage returns a positive value.
		this.lbSuggestionBox.Focus();
		return UnsafeNativeMethods.SendMessage(this.lbSuggestionBox.Handle, 256, keyCode, 0) > 0;
	}

	public bool IsListActive
	{
		get
		{
			return this.lbSuggestionBox.EJc();
		}
	}

	public void LoadItems(MemberListViewModel viewModel, CompletionMode completionMode)
	{
		// The minimum height and the notification label depend on the items, so both are refreshed
		// after every load. ResetItems follows the same order.
		this.lbSuggestionBox.cVF(viewModel, completionMode);
		this.UpdateMinimumSize();
		this.UpdateNotificationVisibility();
	}

	private void UpdateMinimumSize()
	{
		// The minimum height is the frame height plus five times the value from bJF. For example,
		// 16 with a frame of 0 gives 80. A non-positive or unchanged result leaves MinimumSize
		// alone, and the width is kept but never below zero.
		int num = base.Size.Height - base.ClientSize.Height;
		int num2 = this.lbSuggestionBox.bJF() * 5 + num;
		if (num2 > 0 && base.MinimumSize.Height != num2)
		{
			base.MinimumSize = new Size(Math.Max(0, base.MinimumSize.Width), num2);
		}
	}

	public void ResetItems()
	{
		this.lbSuggestionBox.cVZ();
		this.UpdateMinimumSize();
		this.UpdateNotificationVisibility();
	}

	public void ApplyFilter(string filterMembers)
	{
		this.lbSuggestionBox.PVc(filterMembers);
	}

	private void UpdateNotificationVisibility()
	{
		// The label fills the same area as the list and shows when bJC returns true.
		this.lbNotification.Visible = this.lbSuggestionBox.bJC();
	}

	private void SaveWindowInfo()
	{
		ScaleHelper scaleHelper = ScaleHelper.CreateScaleHelperByDPI(this);
		// Saves only width and height with the horizontal DPI factor, matching what CreateHandle
		// loads.
		RegUtils.SaveRegistryWindowInfo(this.RegistryPath, this, LayoutInfo.Width | LayoutInfo.Height, scaleHelper.ScaleFactorHorz);
	}

	private void OnListFilterChanged(object sender, IEnumerable<Fsb> filters)
	{
		this.FilterChanged?.Invoke(this, filters);
	}

	private void OnListItemInserting(object sender, Ivo e)
	{
		// ItemInserting is raised only when Avt returns true. It carries the item from hvd with
		// the reason "ItemInserting".
		if (e.Avt())
		{
			this.ItemInserting?.Invoke(this, new ZalbeLiaEventArgs<ICompletionItem>(e.hvd().Item, "ItemInserting"));
		}
	}

	private void OnListEnter(object sender, EventArgs e)
	{
		// Enter in the list is reported through ItemInserting with the current selection, which
		// may be null, and the reason "Enter".
		this.ItemInserting?.Invoke(this, new ZalbeLiaEventArgs<ICompletionItem>(this.SelectedItem, "Enter"));
	}

	private void OnListSelectionChanged(object sender, EventArgs e)
	{
		// The list, not this window, is passed on as sender.
		this.SelectionChanged?.Invoke(sender, e);
	}

	private void OnListScroll(object sender, XtraScrollEventArgs e)
	{
		// Converts the editor's scroll arguments to the WinForms type, so the window's own Scroll
		// subscribers receive them.
		System.Windows.Forms.ScrollOrientation orientation = ((e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.Horizontal) ? System.Windows.Forms.ScrollOrientation.HorizontalScroll : System.Windows.Forms.ScrollOrientation.VerticalScroll);
		ScrollEventArgs args = new ScrollEventArgs(e.Type, e.OldValue, e.NewValue, orientation);
		this.OnScroll(args);
	}

	private void OnUpgradeLinkClick(object sender, EventArgs e)
	{
		Devart.Shell.UI.Forms.Upgrade.UpgradeDialog.Show(ServiceManager.Container, ZalbeLiaSR.MemberListWindowUpgradeDialogCaption, ZalbeLiaSR.MemberListWindowUpgradeDialogDescription, ServiceManager.MainWindow, null);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
			if (this.borderPen != null)
			{
				this.borderPen.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The upgrade link docks to the bottom, and the list and notification label both fill the
	/// remaining space. UpdateNotificationVisibility decides whether the label shows. The list's
	/// insert, Enter, filter, selection and scroll events are wired here to the forwarding
	/// handlers.
	/// </summary>
	private void InitializeComponent()
	{
		this.lbNotification = new Devart.Windows.Forms.XtraEditors.DLabelControl();
		this.lbSuggestionBox = new KVr(this.PGg());
		this.lbUpgrade = new Devart.Windows.Forms.XtraEditors.DHyperLinkEdit();
		this.SuspendLayout();
		this.lbNotification.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
		this.lbNotification.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
		this.lbNotification.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
		this.lbNotification.Dock = System.Windows.Forms.DockStyle.Fill;
		this.lbNotification.Name = "lbNotification";
		this.lbNotification.Text = "No Suggestions";
		this.lbSuggestionBox.AutoScroll = true;
		this.lbSuggestionBox.BackColor = System.Drawing.SystemColors.Window;
		this.lbSuggestionBox.Dock = System.Windows.Forms.DockStyle.Fill;
		this.lbSuggestionBox.Location = new System.Drawing.Point(0, 0);
		this.lbSuggestionBox.Name = "lbSuggestionBox";
		this.lbSuggestionBox.Size = new System.Drawing.Size(185, 268);
		this.lbSuggestionBox.TabIndex = 0;
		this.lbSuggestionBox.HJn(new System.EventHandler<Ivo>(this.OnListItemInserting));
		this.lbSuggestionBox.cJv(new System.EventHandler(this.OnListEnter));
		this.lbSuggestionBox.QJq(new System.EventHandler<IEnumerable<Fsb>>(this.OnListFilterChanged));
		this.lbSuggestionBox.SelectionChanged += new System.EventHandler(OnListSelectionChanged);
		this.lbSuggestionBox.Scroll += new DevExpress.XtraEditors.XtraScrollEventHandler(OnListScroll);
		this.lbUpgrade.AutoSize = true;
		this.lbUpgrade.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.lbUpgrade.Text = "Expand completion capabilities";
		this.lbUpgrade.Name = "lbUpgrade";
		this.lbUpgrade.Click += new System.EventHandler(OnUpgradeLinkClick);
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		base.Name = "MemberListWindow";
		base.Padding = new System.Windows.Forms.Padding(2);
		base.ClientSize = new System.Drawing.Size(180, 268);
		base.Controls.Add(this.lbNotification);
		base.Controls.Add(this.lbSuggestionBox);
		base.Controls.Add(this.lbUpgrade);
		base.MinimumSize = new System.Drawing.Size(180, 250);
		base.Name = "MemberListWindow";
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private void LocalizeComponent()
	{
		// Replaces the designer's English texts with localized resources. The constructor calls
		// this right after InitializeComponent.
		this.lbNotification.Text = ZalbeLiaRes.MemberListWindow_lbNotification_Text;
		this.lbUpgrade.Text = ZalbeLiaRes.MemberListWindow_lbUpgrade_Text;
	}
}
