/*
 * A borderless popup that lists completion suggestions in a TreeTableControl, with a notification
 * label for an empty list and an optional upgrade link. Callers fill it through UpdateData or
 * ClearData, narrow it with DoFiltering, and feed it keys and wheel messages. The window turns the
 * list's double-click and Enter into CompletionAccepted, and passes on its selection, checked-item
 * and scroll events. One static size is shared by every instance: the first constructor loads it
 * from the registry, showing a window applies it and hiding one stores it. The size is also
 * written back when a resize ends and when the handle is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.ZalbeLia.Controls;
using Devart.SytaTor.ZalbeLia.Controls.TreeTableControl;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Internal;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
	internal class MemberListWindow : ZalbeLiaBaseWindow
	{
		/// <summary>
		/// Size.Empty means no window has loaded the saved layout yet; after that, this field holds
		/// the size most recently used by any instance.
		/// </summary>
		private static Size initialSize = Size.Empty;
		private Pen borderLine;
		private readonly string appearanceKey;

		public event EventHandler<ZalbeLiaEventArgs<ICompletionItem>> CompletionAccepted;

		public event EventHandler SelectionChanged;

		public event EventHandler<System.Collections.Generic.IEnumerable<DeclarationCompletionItem>> ItemsCheckedChanged;

		/// <summary>
		/// A field initializer, so it runs before the constructor body.
		/// </summary>
		private readonly string limitationMessage = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CodeCompletionLimitationCaption);
		private bool showUnsupportedMessage;

		public MemberListWindow(WindowShowMode showMode, string featureName)
		{
			InitializeComponent();
			InitializeLocalization();

			// Must be set before the registry load below, because registryPath is built from it.
			appearanceKey = featureName;

			if (ServiceManager.VisualStyle != null)
				lbComparisonLink.LinkColor = ServiceManager.VisualStyle.GetColor(SkinColors.AdvancedElementLinkColor);

			ShowMode = showMode;

			if (initialSize == Size.Empty)
			{
				// Only the first window reads the registry; later windows reuse the static size.
				RegUtils.LoadRegistryWindowInfo(registryPath, this, LayoutInfo.SuggestionBox);
				initialSize = Size;
			}

			lbNotification.LinkClicked += lbNotification_LinkClicked;
			// The upgrade link shows only when the AdvancedKeywordCompletion feature is
			// unavailable.
			lbComparisonLink.Visible = !ServiceManager.Features.IsAvailable("AdvancedKeywordCompletion");
		}

		/// <summary>
		/// For example, featureName "X" gives the shell registry root followed by ZalbeLiaUI\X.
		/// </summary>
		string registryPath { get { return ServiceManager.Shell.GetRegistryRoot() + @"ZalbeLiaUI\" + appearanceKey; } }

		public override Font Font
		{
			get { return base.Font; }
			// Keeps the list's font in step with the window's font.
			set { base.Font = lbSuggestionBox.Font = value; }
		}

		public bool ShowUnsupportedMessage
		{
			get { return showUnsupportedMessage; }
			set { showUnsupportedMessage = value; }
		}

		public override int HorizontalOffset
		{
			get
			{
				// The window moves left by the names column position plus half the border width,
				// so names start where the base offset points. For example, namesPosition 20 and a
				// 4-pixel difference between Size and ClientSize give an offset of 22. A position
				// of 0 or less leaves the base offset unchanged.
				int namesPosition = lbSuggestionBox.GetNamesPosition();
				int offset = 0;
				if (namesPosition > 0)
					offset = namesPosition + (Size.Width - ClientSize.Width) / 2;

				return base.HorizontalOffset - offset;
			}
		}

		public int SelectedRowTop { get { return lbSuggestionBox.SelectedRowTop; } }

		public ICompletionItem SelectedItem { get { return lbSuggestionBox.SelectedItem as ICompletionItem; } }

		public bool SelectionIsActive { get { return SelectedItem != null && lbSuggestionBox.SelectionActive; } }

		public int FilteredItemsCount { get { return lbSuggestionBox.FilteredItemsCount; } }

		public int VisibleItemsCount { get { return lbSuggestionBox.VisibleItemsCount; } }

		public event EventHandler<FilteredEventArgs> FiltrationFinished
		{
			add { lbSuggestionBox.Filtered += value; }
			remove { lbSuggestionBox.Filtered -= value; }
		}

		public event EventHandler UpdateRequested
		{
			add { lbSuggestionBox.UpdateRequested += value; }
			remove { lbSuggestionBox.UpdateRequested -= value; }
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// Restores the shared size on show and records it on hide, so the next show or the
			// next instance opens at the last size.
			if (Visible)
				Size = initialSize;
			else
				initialSize = Size;

			base.OnVisibleChanged(e);
		}

		protected override void DestroyHandle()
		{
			RegUtils.SaveRegistryWindowInfo(registryPath, this, LayoutInfo.SuggestionBox);
			base.DestroyHandle();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Repaints the whole window so the one-pixel border is redrawn at the new edges.
			Invalidate();
		}

		protected override void OnResizeEnd(EventArgs e)
		{
			base.OnResizeEnd(e);
			RegUtils.SaveRegistryWindowInfo(registryPath, this, LayoutInfo.SuggestionBox);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			using (var brush = new SolidBrush(BackColor))
			{
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}

			if (borderLine != null)
			{
				// DrawRectangle covers width+1 by height+1 pixels, so 1 is taken off each side to
				// keep the line inside the client area.
				e.Graphics.DrawRectangle(borderLine, new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1));
			}
		}

		protected override bool WndProcInternal(ref Message m)
		{
			const int WM_NCHITTEST = 0x0084;
			// Local Message - return HT (hit test result) constant            
			const int HTBOTTOMRIGHT = 17;
			// Local hit test result - Bottom Right corner               
			const int HTBOTTOM = 15;
			// Local hit test result - Bottom mask                 
			const int HTRIGHT = 11;
			// Local hit test result - Right part of the client mask                             

			if (m.Msg == WM_NCHITTEST)
			{
				// The padding strips on the right and bottom act as resize borders, and the corner
				// zone reaches twice the padding along each edge. With Padding 2 and a 180x268
				// client area: X ≥ 178 gives the right border, or the bottom-right corner when Y ≥
				// 264. Y ≥ 266 gives the bottom border, or the corner when X ≥ 176. The bottom
				// test runs second and wins where the two overlap.
				int rightMask = Padding.Right;
				int bottomMask = Padding.Bottom;

				// LParam holds screen coordinates, X in the low word and Y in the high word.
				Point mousePositionOnScreen = new Point(UnsafeNativeMethods.LoWord((int)m.LParam), UnsafeNativeMethods.HiWord((int)m.LParam));
				Point mousePositionOnForm = PointToClient(mousePositionOnScreen);

				if (mousePositionOnForm.X >= ClientSize.Width - rightMask)
				{
					if (mousePositionOnForm.Y >= ClientSize.Height - bottomMask * 2)
						m.Result = (IntPtr)HTBOTTOMRIGHT;
					else
						m.Result = (IntPtr)HTRIGHT;
				}

				if (mousePositionOnForm.Y >= ClientSize.Height - bottomMask)
				{
					if (mousePositionOnForm.X >= ClientSize.Width - rightMask * 2)
						m.Result = (IntPtr)HTBOTTOMRIGHT;
					else
						m.Result = (IntPtr)HTBOTTOM;
				}
				// Every WM_NCHITTEST is consumed here and never reaches the base handler.
				return true;
			}

			return base.WndProcInternal(ref m);
		}

		protected override void SetupVisualStyle(IVisualStyleService visualStyle)
		{
			base.SetupVisualStyle(visualStyle);
			// Colors come from the "Code" entry of the editor's font colors option. The background
			// falls back to the window's own BackColor when that entry is missing, and to the
			// status bar separator color when it is transparent.
			var fontColors = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
			ColoredElement element = null;
			if (fontColors != null)
				fontColors.TryGetValue("Code", out element);

			Color edgeColor = element != null ? element.BackColor : BackColor;
			if (edgeColor == Color.Transparent)
				edgeColor = visualStyle.GetColor(SkinColors.StatusBarSeparatorLineColor);

			// The window, the list and the notification all use the same background, brightened by
			// 0.05.
			lbNotification.BackColor = lbSuggestionBox.BackColor = BackColor = edgeColor.ChangeBrightness(0.05f);

			lbNotification.ForeColor = element != null ? element.ForeColor : ForeColor;

			Color sizeGripColor = edgeColor.ChangeBrightness(0.2f);
			// The pen is created once and only recolored on later calls, so repeated style changes
			// reuse it.
			if (borderLine == null)
				borderLine = new Pen(sizeGripColor);
			borderLine.Color = sizeGripColor;

			lbSuggestionBox.ApplyVisualStyle();
		}

		public void UpdateColorSchema()
		{
			this.SetupVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
		}

		public void DoMouseWheel(IntPtr wParam, IntPtr lParam)
		{
			// Forwards the raw wheel message to the list, so the list scrolls while focus stays
			// elsewhere.
			UnsafeNativeMethods.SendMessage(lbSuggestionBox.Handle, SW.WM_MOUSEWHEEL, wParam, lParam);
		}

		public bool ProcessKey(int keyData)
		{
			// The list is focused before the key is sent; the result is true only when the list's
			// handler returns a positive value.
			lbSuggestionBox.Focus();
			return UnsafeNativeMethods.SendMessage(lbSuggestionBox.Handle, SW.WM_KEYDOWN, keyData, 0) > 0;
		}

		public bool IsSelectedItemVisible
		{
			get { return lbSuggestionBox.IsSelectedItemVisible; }
		}

		public void UpdateData(MemberListViewModel viewModel, CompletionMode completionMode)
		{
			// The list is filled first, because the minimum size depends on its row height and the
			// notification depends on whether it is empty.
			lbSuggestionBox.ShowCompletions(viewModel, completionMode);

			ApplyMinimumSize();
			UpdateNotificationLine();
		}

		private void ApplyMinimumSize()
		{
			// tkz: suggestionBox may have restricted MinimumSize from lower level, so check it here; if this is removed
			// (or logic is changed) - need to check SuggestionBox windows are showed up wit small size (lots of dialogs should be closed to test this)
			int borderSize = Size.Height - ClientSize.Height;
			// The window must fit five rows plus its non-client height; for example, RowHeight 16
			// and a 4-pixel border give 84. The width is kept, clamped to at least 0, and
			// MinimumSize is assigned only when the height changes.
			int minHeight = (lbSuggestionBox.RowHeight * 5) + borderSize;

			if (minHeight > 0)
			{
				if (MinimumSize.Height != minHeight)
					MinimumSize = new System.Drawing.Size(Math.Max(0, MinimumSize.Width), minHeight);
			}
		}

		public void ClearData()
		{
			lbSuggestionBox.Clear();

			ApplyMinimumSize();
			UpdateNotificationLine();
		}

		public void DoFiltering(string filter)
		{
			lbSuggestionBox.FilterRows(filter);
		}

		private void UpdateNotificationLine()
		{
			// Reads ShowUnsupportedMessage at call time, so that flag must be set before
			// UpdateData or ClearData for the limitation text to appear.
			if (lbSuggestionBox.IsEmpty)
			{
				string message = ShowUnsupportedMessage ?
					limitationMessage :
					ZalbeLiaSR.NoSuggestionsNotification;

				lbNotification.Text = message;
				lbNotification.Visible = true;
			}
			else
			{
				lbNotification.Visible = false;
			}
		}

		/// <summary>
		/// Wired to the list's ItemsCheckedChanged, not its Filtered event; it passes the checked
		/// items on unchanged.
		/// </summary>
		private void lbSuggestionBox_Filtered(object sender, System.Collections.Generic.IEnumerable<DeclarationCompletionItem> checkedItems)
		{
			if (ItemsCheckedChanged != null)
				ItemsCheckedChanged(this, checkedItems);
		}

		private void lbSuggestionBox_DoubleClickOnItem(object sender, TreeTableDoubleClickArgs e)
		{
			// Double-clicks on inactive rows are ignored.
			if (!e.IsActive)
				return;

			if (CompletionAccepted != null)
				CompletionAccepted(this, new ZalbeLiaEventArgs<ICompletionItem>(e.Row.Item, "ItemInserting"));
		}

		private void lbSuggestionBox_EnterPressed(object sender, EventArgs e)
		{
			if (CompletionAccepted != null)
				CompletionAccepted(this, new ZalbeLiaEventArgs<ICompletionItem>(SelectedItem, "Enter"));
		}

		private void lbSuggestionBox_SelectionChanged(object sender, EventArgs e)
		{
			// Forwarded with the list, not this window, as sender.
			if (SelectionChanged != null)
				SelectionChanged(sender, e);
		}

		private void lbSuggestionBox_Scroll(object sender, DevExpress.XtraEditors.XtraScrollEventArgs e)
		{
			// Any orientation other than horizontal maps to vertical.
			ScrollOrientation so = e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.HorizontalScroll ?
				ScrollOrientation.HorizontalScroll : ScrollOrientation.VerticalScroll;
			var arg = new ScrollEventArgs(e.Type, e.OldValue, e.NewValue, so);
			OnScroll(arg);
		}

		private void lbComparisonLink_Click(object sender, EventArgs e)
		{
			MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.UpgradeToStandardEditionSuggestionsUrl));
		}

		private void lbNotification_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CodeCompletionLimitationLearnMoreUrl));
			// Marks the link visited once the page has been opened.
			e.Link.Visited = true;
		}

		protected override void Dispose(bool disposing)
		{
			// borderLine is disposed whenever disposing is true, whether or not components is set.
			if (disposing && components != null)
			{
				components.Dispose();
			}

			if (disposing && borderLine != null)
				borderLine.Dispose();

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// lbNotification and lbSuggestionBox both fill the client area. lbNotification is added
		/// first and so sits on top, which means toggling its Visible switches between the message
		/// and the list.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbNotification = new Devart.Shell.Controls.LinkLabel();
			this.lbSuggestionBox = new Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.TreeTableControl();
			this.lbComparisonLink = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// lbNotification
			// 
			this.lbNotification.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbNotification.BackColor = System.Drawing.SystemColors.Window;
			this.lbNotification.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbNotification.Location = new System.Drawing.Point(0, 0);
			this.lbNotification.Name = "lbNotification";
			this.lbNotification.Size = new System.Drawing.Size(185, 268);
			this.lbNotification.TabIndex = 2;
			this.lbNotification.TabStop = true;
			this.lbNotification.Text = "No Suggestions";
			this.lbNotification.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbSuggestionBox
			// 
			this.lbSuggestionBox.AutoScroll = true;
			this.lbSuggestionBox.BackColor = System.Drawing.SystemColors.Window;
			this.lbSuggestionBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbSuggestionBox.Location = new System.Drawing.Point(0, 0);
			this.lbSuggestionBox.Name = "lbSuggestionBox";
			this.lbSuggestionBox.Size = new System.Drawing.Size(185, 268);
			this.lbSuggestionBox.TabIndex = 0;
			this.lbSuggestionBox.DoubleClickOnItem += new EventHandler<TreeTableDoubleClickArgs>(this.lbSuggestionBox_DoubleClickOnItem);
			this.lbSuggestionBox.EnterPressed += new System.EventHandler(this.lbSuggestionBox_EnterPressed);
			this.lbSuggestionBox.ItemsCheckedChanged += new EventHandler<System.Collections.Generic.IEnumerable<DeclarationCompletionItem>>(this.lbSuggestionBox_Filtered);
			this.lbSuggestionBox.SelectionChanged += new System.EventHandler(this.lbSuggestionBox_SelectionChanged);
			this.lbSuggestionBox.Scroll += new DevExpress.XtraEditors.XtraScrollEventHandler(this.lbSuggestionBox_Scroll);
			// 
			// lbComparisonLink
			// 
			this.lbComparisonLink.Text = "Upgrade to Standard edition...";
			this.lbComparisonLink.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lbComparisonLink.Click += new System.EventHandler(this.lbComparisonLink_Click);
			this.lbComparisonLink.Name = "lbComparisonLink";
			this.lbComparisonLink.AutoSize = true;
			this.lbComparisonLink.Size = new System.Drawing.Size(155, 17);
			this.lbComparisonLink.LinkColor = System.Drawing.Color.FromArgb(255, 0x42, 0x6E, 0xFF);
			this.lbComparisonLink.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lbComparisonLink.Visible = false;
			// 
			// MemberListWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "MemberListWindow";
			this.Padding = new Padding(2);
			this.ClientSize = new System.Drawing.Size(180, 268);
			this.Controls.Add(this.lbNotification);
			this.Controls.Add(this.lbSuggestionBox);
			this.Controls.Add(this.lbComparisonLink);
			this.MinimumSize = new System.Drawing.Size(180, 250);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// Must run after InitializeComponent, because it replaces the designer's default texts.
		/// </summary>
		private void InitializeLocalization()
		{
			lbNotification.Text = ZalbeLiaRes.MemberListWindow_lbNotification_Text;
			lbComparisonLink.Text = ZalbeLiaRes.MemberListWindow_lbComparisonLink_Text;
		}

		private Devart.Shell.Controls.LinkLabel lbNotification;
		private Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.TreeTableControl lbSuggestionBox;
		private System.ComponentModel.IContainer components;
		private LinkLabel lbComparisonLink;

	}
}
