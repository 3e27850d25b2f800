/*
 * Shows a borderless, topmost, auto-sizing popup that displays a QuickInfoData record as stacked
 * sections: caption with icon and engine text on one row, then a table, a description and a row
 * count. Assigning DataSource runs FillData, which sets each section's visibility from the data
 * and the feature switches and fills only the visible ones, with layout suspended meanwhile.
 * OnPaintBackground reads those same visibility flags and control bounds to draw separator lines
 * between the shown sections. SetupVisualStyle derives the fill, border and text colours from the
 * editor's "Code" colour option. A DPI value read once for the whole class makes the caption and
 * engine fonts larger on high-DPI screens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
namespace Devart.SytaTor.ZalbeLia
{
	// Token: 0x020005EC RID: 1516
	internal class QuickInfoWindow : InfoWindow
	{
		// Token: 0x170005C9 RID: 1481
		// (get) Token: 0x06002543 RID: 9539 RVA: 0x000519C4 File Offset: 0x0004FBC4
		// (set) Token: 0x06002544 RID: 9540 RVA: 0x000519DF File Offset: 0x0004FBDF
		public QuickInfoData DataSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.data;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Setting null keeps the old content on screen, because FillData does nothing when
				// data is null.
				this.data = value;
				this.FillData();
			}
		}

		// Token: 0x170005CA RID: 1482
		// (get) Token: 0x06002547 RID: 9543 RVA: 0x000519F8 File Offset: 0x0004FBF8
		// (set) Token: 0x06002548 RID: 9544 RVA: 0x00051AB0 File Offset: 0x0004FCB0
		public override Font Font
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.Font;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				LabelControl labelCaption = this.lbCaption;
				LabelControl labelEngine = this.lbEngine;
				Font font;
				// Every text control gets the new font first; above 96 DPI only the caption and
				// engine are then replaced with larger copies.
				this.lbDescription.Appearance.Font = (font = (this.tableControl.Font = value));
				labelEngine.Font = (font = font);
				labelCaption.Font = (font = font);
				base.Font = font;
				if (QuickInfoWindow.dpi > 96f)
				{
					// The size grows by half a point per 24 DPI above 96. For example, at 144 DPI
					// the extra is (144 - 96) / 48 = 1 point, and at 120 DPI it is 0.5.
					float num = (QuickInfoWindow.dpi - 96f) / 48f;
					LabelControl labelControl = this.lbCaption;
					this.lbEngine.Font = (font = new Font(value.FontFamily, value.SizeInPoints + num));
					labelControl.Font = font;
				}
			}
		}

		// Token: 0x06002549 RID: 9545 RVA: 0x00051D0C File Offset: 0x0004FF0C
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image GetImage(QuickInfoData info)
		{
			// An index of zero or less means no icon, so the caption label shows text only.
			if (info.ImageIndex <= 0)
			{
				return null;
			}
			return ServiceManager.Images.GetImage(info.ImageIndex, info.OverlayIndex);
		}

		// Token: 0x0600254A RID: 9546 RVA: 0x00051D44 File Offset: 0x0004FF44
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FillData()
		{
			if (this.data != null)
			{
				this.TryToSuspendLayouts();
				try
				{
					// The assignment yields the visibility it sets, so one test both hides a
					// section and skips filling it. A hidden control keeps its previous text,
					// which is not drawn.
					if (this.lbCaption.Visible = this.CaptionVisible())
					{
						this.lbCaption.Text = this.data.Caption;
						this.lbCaption.Appearance.Image = this.GetImage(this.data);
					}
					if (this.lbEngine.Visible = this.EngineVisible())
					{
						this.lbEngine.Text = this.data.Engine;
					}
					if (this.tableControl.Visible = this.DataTableVisible())
					{
						// The table is bound only when it has at least one item.
						this.tableControl.DataSource = this.data.DataTable;
					}
					if (this.lbDescription.Visible = this.DescriptionVisible())
					{
						base.SetLabelText(this.lbDescription, this.data.Description, 0.3);
					}
					if (this.lbRowCount.Visible = this.RowCountVisible())
					{
						// N0 groups thousands and drops decimals, so 1234567 is shown as
						// "1,234,567" in a culture that uses commas.
						base.SetLabelText(this.lbRowCount, string.Format(ZalbeLiaSR.QuickInfoRowCount, this.data.RowCount.ToString("N0")), 1.0);
					}
				}
				finally
				{
					// Runs even if filling throws, so layout is never left suspended.
					this.TryToResumeLayouts();
				}
			}
		}

		// Token: 0x0600254B RID: 9547 RVA: 0x00051EB8 File Offset: 0x000500B8
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CaptionVisible()
		{
			// A null or empty caption hides the caption label.
			return !string.IsNullOrEmpty(this.data.Caption);
		}

		// Token: 0x0600254C RID: 9548 RVA: 0x00051ED0 File Offset: 0x000500D0
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EngineVisible()
		{
			// Unlike the caption, an empty engine string still shows the label; only null hides
			// it.
			return this.data.Engine != null;
		}

		// Token: 0x0600254D RID: 9549 RVA: 0x00051EE8 File Offset: 0x000500E8
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool DescriptionVisible()
		{
			return ServiceManager.Features.IsAvailable("QuickInfoDescriptionView") && !string.IsNullOrEmpty(this.data.Description);
		}

		// Token: 0x0600254E RID: 9550 RVA: 0x00051F24 File Offset: 0x00050124
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool RowCountVisible()
		{
			// Zero rows still shows the count; a negative count hides it.
			return ServiceManager.Features.IsAvailable("QickInfoRowCountView") && this.data.RowCount >= 0L;
		}

		// Token: 0x0600254F RID: 9551 RVA: 0x00051F54 File Offset: 0x00050154
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool DataTableVisible()
		{
			return ServiceManager.Features.IsAvailable("QuickInfoTableView") && this.data.DataTable != null && this.data.DataTable.Count > 0;
		}

		// Token: 0x06002550 RID: 9552 RVA: 0x00051FB0 File Offset: 0x000501B0
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TryToSuspendLayouts()
		{
			// Suspends the inner panel before the window; TryToResumeLayouts resumes them in the
			// same order.
			this.tableLayoutPanel.SuspendLayout();
			base.SuspendLayout();
		}

		// Token: 0x06002551 RID: 9553 RVA: 0x00051FC5 File Offset: 0x000501C5
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TryToResumeLayouts()
		{
			// Each layout is resumed without an automatic pass and then laid out explicitly, so
			// the auto-sized window resizes to the sections that are now visible.
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
			// A visible window is repainted at once so the new content and separator lines appear
			// without waiting for another paint.
			if (base.Visible)
			{
				base.Refresh();
			}
		}

		// Token: 0x06002552 RID: 9554 RVA: 0x00051FFC File Offset: 0x000501FC
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The base background is painted first so the separator lines are drawn on top of it.
			base.OnPaintBackground(e);
			Graphics graphics = e.Graphics;
			using (Pen pen = new Pen(base.BorderColor))
			{
				if (this.tableControl.Visible)
				{
					// The line sits halfway through the gap between sections. With a caption
					// bottom of 20 and a table top of 31, integer division gives 31 - 11 / 2 = 26.
					int num = this.tableControl.Top - (this.tableControl.Top - this.lbCaption.Bottom) / 2;
					graphics.DrawLine(pen, base.ClientRectangle.Left, num, base.ClientRectangle.Right, num);
				}
				if (this.lbDescription.Visible)
				{
					// With no table, the line above the description is measured from the caption.
					int num2 = this.tableControl.Visible ? this.tableControl.Bottom : this.lbCaption.Bottom;
					int num3 = this.lbDescription.Top - (this.lbDescription.Top - num2) / 2;
					graphics.DrawLine(pen, base.ClientRectangle.Left, num3, base.ClientRectangle.Right, num3);
				}
				if (this.lbRowCount.Visible)
				{
					// When the description is hidden, the line above the row count is measured
					// from the table's bottom, or the caption's when the table is hidden too.
					int num4 = this.lbDescription.Visible ? this.lbDescription.Bottom : (this.tableControl.Visible ? this.tableControl.Bottom : this.lbCaption.Bottom);
					int num5 = this.lbRowCount.Top - (this.lbRowCount.Top - num4) / 2;
					graphics.DrawLine(pen, base.ClientRectangle.Left, num5, base.ClientRectangle.Right, num5);
				}
			}
		}

		// Token: 0x06002553 RID: 9555 RVA: 0x000521CC File Offset: 0x000503CC
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateColorSchema()
		{
			this.SetupVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
		}

		// Token: 0x06002554 RID: 9556 RVA: 0x000521DC File Offset: 0x000503DC
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SetupVisualStyle(IVisualStyleService visualStyle)
		{
			// The base call runs first; the colours set after it replace the base fill, border and
			// text colours.
			base.SetupVisualStyle(visualStyle);
			// A null value leaves coloredElement null; a value of another type makes this cast
			// throw.
			SortedList<string, ColoredElement> sortedList = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
			ColoredElement coloredElement = null;
			if (sortedList != null)
			{
				sortedList.TryGetValue("Code", out coloredElement);
			}
			// Without a "Code" entry, the window's current colours are used as the starting point.
			Color color = this.BackColor;
			Color color2 = this.ForeColor;
			if (coloredElement != null)
			{
				color = coloredElement.BackColor;
				color2 = coloredElement.ForeColor;
			}
			// A transparent background cannot be brightened into a visible fill, so the skin's
			// HighFontColor is used instead.
			if (color == Color.Transparent)
			{
				color = visualStyle.GetColor(SkinColors.HighFontColor);
			}
			// Equal start and end colours give a flat fill rather than a gradient. The border is
			// shifted further (0.2 against 0.05) so it stands out from the fill.
			base.StartColor = (base.EndColor = ColorExtensions.ChangeBrightness(color, 0.05f));
			base.BorderColor = ColorExtensions.ChangeBrightness(color, 0.2f);
			// The description and table take the same text colour as the window.
			this.ForeColor = (this.lbDescription.Appearance.ForeColor = (this.tableControl.ForeColor = color2));
		}

		// Token: 0x06002555 RID: 9557 RVA: 0x000522A1 File Offset: 0x000504A1
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// The container is disposed only on an explicit Dispose call, not during finalization.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		// Token: 0x06002556 RID: 9558 RVA: 0x000522C0 File Offset: 0x000504C0
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.lbCaption = new LabelControl();
			this.lbEngine = new LabelControl();
			this.tableControl = new TableControl();
			this.lbDescription = new CustomLabelControl();
			this.lbRowCount = new CustomLabelControl();
			this.tableLayoutPanel = new TableLayoutPanel();
			this.tableLayoutPanel.SuspendLayout();
			base.SuspendLayout();
			this.lbCaption.Appearance.BackColor = Color.Transparent;
			this.lbCaption.Appearance.Options.UseBackColor = true;
			this.lbCaption.BorderStyle = BorderStyles.NoBorder;
			this.lbCaption.ImageAlignToText = ImageAlignToText.LeftCenter;
			this.lbCaption.Dock = DockStyle.Left;
			this.lbCaption.Name = "lbCaption";
			this.lbCaption.AllowHtmlString = true;
			this.lbCaption.Margin = new Padding(2, 0, 0, 0);
			this.lbCaption.Padding = new Padding(0);
			this.lbEngine.Appearance.BackColor = Color.Transparent;
			this.lbEngine.Appearance.Options.UseBackColor = true;
			this.lbEngine.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
			this.lbEngine.BorderStyle = BorderStyles.NoBorder;
			this.lbEngine.ImageAlignToText = ImageAlignToText.LeftCenter;
			this.lbEngine.Dock = DockStyle.Right;
			this.lbEngine.Name = "lbEngine";
			this.lbEngine.AllowHtmlString = true;
			this.lbEngine.Margin = new Padding(0, 0, 3, 0);
			this.lbEngine.Padding = new Padding(0);
			this.tableControl.DataSource = null;
			this.tableControl.Name = "tableControl";
			this.tableControl.BorderStyle = BorderStyle.None;
			this.tableControl.Dock = DockStyle.Fill;
			this.tableControl.Margin = new Padding(0);
			this.tableControl.Padding = new Padding(6, 2, 0, 2);
			this.lbDescription.Appearance.BackColor = Color.Transparent;
			this.lbDescription.Appearance.Options.UseBackColor = true;
			this.lbDescription.Appearance.Options.UseForeColor = true;
			this.lbDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbDescription.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			this.lbDescription.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
			this.lbDescription.BorderStyle = BorderStyles.NoBorder;
			this.lbDescription.LineColor = Color.Transparent;
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Margin = new Padding(0, 2, 0, 2);
			this.lbDescription.Padding = new Padding(6, 0, 0, 0);
			this.lbRowCount.Appearance.BackColor = Color.Transparent;
			this.lbRowCount.Appearance.Options.UseBackColor = true;
			this.lbRowCount.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			this.lbRowCount.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			this.lbRowCount.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
			this.lbRowCount.BorderStyle = BorderStyles.NoBorder;
			this.lbRowCount.LineColor = Color.Transparent;
			this.lbRowCount.AllowHtmlString = true;
			this.lbRowCount.Name = "lbRowCount";
			this.lbRowCount.Margin = new Padding(6, 0, 0, 0);
			this.lbRowCount.Padding = new Padding(0, 0, 0, 0);
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayoutPanel.RowCount = 4;
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutPanel.Controls.Add(this.lbCaption, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.lbEngine, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.tableControl, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.lbDescription, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.lbRowCount, 0, 3);
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.BackColor = Color.Transparent;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.tableLayoutPanel);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "QuickInfoWindow";
			this.TopMost = true;
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		// Token: 0x06002557 RID: 9557 RVA: 0x0005298C File Offset: 0x00050B8C
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SubscribeControlEvents()
		{
		}

		// Token: 0x06002558 RID: 9560 RVA: 0x00052D38 File Offset: 0x00050F38
		[MethodImpl(MethodImplOptions.NoInlining)]
		static QuickInfoWindow()
		{
			Graphics graphics;
			// A Graphics for a zero window handle reads the screen's vertical DPI. It is read once
			// and kept in a static readonly field, so later DPI changes are not seen.
			using (graphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				QuickInfoWindow.dpi = graphics.DpiY;
			}
		}

		// Token: 0x06002559 RID: 9561 RVA: 0x00052D98 File Offset: 0x00050F98
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuickInfoWindow(IZalbeLiaWindowHost host) : base(host)
		{
			// InitializeComponent must run first because it creates the controls that the
			// following lines use.
			this.InitializeComponent();
			this.SubscribeControlEvents();
			// The engine label gets a blank bitmap one pixel wide and sixteen tall as its image.
			// The image has no content, so it only reserves space in the label.
			Bitmap bitmap = new Bitmap(1, 16);
			this.lbEngine.Appearance.Image = bitmap;
			base.ShowMode = WindowShowMode.NoActivate;
		}

		// Token: 0x04000E6C RID: 3692
		private static readonly float dpi;

		// Token: 0x04000E6D RID: 3693
		private QuickInfoData data;

		// Token: 0x04000E6E RID: 3694
		private IContainer components;

		// Token: 0x04000E6F RID: 3695
		private LabelControl lbCaption;

		// Token: 0x04000E70 RID: 3696
		private LabelControl lbEngine;

		// Token: 0x04000E71 RID: 3697
		private TableControl tableControl;

		// Token: 0x04000E72 RID: 3698
		private CustomLabelControl lbDescription;

		// Token: 0x04000E73 RID: 3699
		private CustomLabelControl lbRowCount;

		// Token: 0x04000E74 RID: 3700
		private TableLayoutPanel tableLayoutPanel;
	}
}
