/*
 * Shows a borderless, topmost popup with quick information about an item: a caption with an image,
 * engine text, an optional table, plain and HTML descriptions, and a row count. Setting QuickInfo
 * runs UpdateContent. It switches each part on or off through the Has properties, several of which
 * also need a feature to be available, and fills in the parts that are visible. OnPaintBackground
 * then draws separator lines in the gaps between the visible parts, using the positions from the
 * last layout. SetupVisualStyle takes the background, border and text colors from the "Code" entry
 * of the font color options. If that color is transparent, it uses the skin's base color instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Devart.SytaTor.ZalbeLia.Forms
{
	internal class QuickInfoWindow : ZalbeLiaWindowBase
	{
		/// <summary>
		/// Vertical screen DPI, read once for the desktop through a Graphics made from a zero
		/// window handle; the Font setter uses it to enlarge the caption and engine fonts.
		/// </summary>
		private static readonly float screenDpiY;

		private QuickInfoData quickInfo = null;

		private IContainer components;

		private LabelControl lbCaption;

		private LabelControl lbEngine;

		private TableControl tableControl;

		private CustomLabelControl lbDescription;

		private CustomLabelControl lbRowCount;

		private CustomLabelControl lbHtmlDescription;

		private TableLayoutPanel tableLayoutPanel;

		static QuickInfoWindow()
		{
			using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				QuickInfoWindow.screenDpiY = graphics.DpiY;
			}
		}

		public QuickInfoWindow(IZalbeLiaWindowHost host) : base(host)
		{
			this.InitializeComponent();
			// The 1×16 blank bitmap becomes the engine label's image, so the label gets a
			// 16-pixel-high image slot aligned left-center beside its text.
			Image image = new Bitmap(1, 16);
			((AppearanceObject)this.lbEngine.Appearance).Image = image;
			base.ShowMode = WindowShowMode.Fixed;
		}

		public QuickInfoData QuickInfo
		{
			get
			{
				return this.quickInfo;
			}
			set
			{
				this.quickInfo = value;
				this.UpdateContent();
			}
		}

		/// <summary>
		/// Above 96 DPI, the caption and engine get a new font that is (dpi − 96) / 48 points
		/// larger. For example, 144 DPI adds 1 point and 120 DPI adds 0.5 point. The description
		/// and table keep the unscaled font.
		/// </summary>
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				((Control)this.lbCaption).Font = (this.lbEngine.Font = (((AppearanceObject)this.lbDescription.Appearance).Font = this.tableControl.Font = value));
				base.Font = value;
				if ((double)QuickInfoWindow.screenDpiY > 96.0)
				{
					float num3 = (QuickInfoWindow.screenDpiY - 96f) / 48f;
					((Control)this.lbCaption).Font = (((Control)this.lbEngine).Font = new Font(value.FontFamily, value.SizeInPoints + num3));
				}
			}
		}

		/// <summary>
		/// An ImageIndex of zero or below means no image, and the caption shows only text.
		/// </summary>
		private Image GetImage(QuickInfoData data)
		{
			if (data.ImageIndex <= 0)
			{
				return null;
			}
			return ServiceManager.Images.GetImage(data.ImageIndex, data.OverlayIndex);
		}

		/// <summary>
		/// With no QuickInfo set, nothing changes. Each condition assigns Visible and tests it in
		/// one step, so a hidden part keeps its old content but is not shown.
		/// </summary>
		private void UpdateContent()
		{
			if (this.quickInfo != null)
			{
				this.SuspendContentLayout();
				try
				{
					if (((Control)this.lbCaption).Visible = this.HasCaption)
					{
						((Control)this.lbCaption).Text = this.quickInfo.Caption;
						((AppearanceObject)this.lbCaption.Appearance).Image = this.GetImage(this.quickInfo);
					}
					if (((Control)this.lbEngine).Visible = this.HasEngine)
					{
						((Control)this.lbEngine).Text = this.quickInfo.Engine;
					}
					if (((Control)(this.tableControl)).Visible = this.HasTable)
					{
						this.tableControl.DataSource = this.quickInfo.DataTable;
					}
					if (((Control)this.lbDescription).Visible = this.HasDescription)
					{
						base.SetLabelText(this.lbDescription, this.quickInfo.Description, 0.3);
					}
					if (((Control)this.lbRowCount).Visible = this.HasRowCount)
					{
						// N0 adds group separators in the current culture, so 1234567 shows as
						// "1,234,567" under an English culture.
						base.SetLabelText(this.lbRowCount, string.Format(ZalbeLiaSR.QuickInfoRowCount, this.quickInfo.RowCount.ToString("N0")), 1.0);
					}
					if (((Control)this.lbHtmlDescription).Visible = this.HasHtmlDescription)
					{
						base.SetLabelText(this.lbHtmlDescription, this.quickInfo.HtmlDescription, 1.0);
					}
				}
				finally
				{
					this.ResumeContentLayout();
				}
			}
		}

		private bool HasCaption
		{
			get
			{
				return !string.IsNullOrEmpty(this.quickInfo.Caption);
			}
		}

		private bool HasEngine
		{
			get
			{
				return this.quickInfo.Engine != null;
			}
		}

		private bool HasDescription
		{
			get
			{
				return ServiceManager.Features.IsAvailable("QuickInfoDescriptionView") && !string.IsNullOrEmpty(this.quickInfo.Description);
			}
		}

		private bool HasHtmlDescription
		{
			get
			{
				return ServiceManager.Features.IsAvailable("QuickInfoDescriptionView") && !string.IsNullOrEmpty(this.quickInfo.HtmlDescription);
			}
		}

		/// <summary>
		/// A negative RowCount hides the row; zero still shows it.
		/// </summary>
		private bool HasRowCount
		{
			get
			{
				return ServiceManager.Features.IsAvailable("QickInfoRowCountView") && this.quickInfo.RowCount >= 0L;
			}
		}

		/// <summary>
		/// An empty table counts as absent, just like a null one.
		/// </summary>
		private bool HasTable
		{
			get
			{
				return ServiceManager.Features.IsAvailable("QuickInfoTableView") && this.quickInfo.DataTable != null && this.quickInfo.DataTable.Count > 0;
			}
		}

		private void SuspendContentLayout()
		{
			((Control)this.tableLayoutPanel).SuspendLayout();
			base.SuspendLayout();
		}

		/// <summary>
		/// Layout runs before Refresh, so a visible window repaints with separators at the new
		/// positions.
		/// </summary>
		private void ResumeContentLayout()
		{
			((Control)this.tableLayoutPanel).ResumeLayout(false);
			((Control)this.tableLayoutPanel).PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
			if (base.Visible)
			{
				base.Refresh();
			}
		}

		/// <summary>
		/// Each separator's y is halfway through the gap, using integer division. For example, a
		/// table at Top 40 below a caption ending at 20 gives a line at y 30. When both
		/// descriptions are visible, the HTML description takes the separator above them and the
		/// plain description gets none.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			Graphics graphics = e.Graphics;
			using (Pen pen = new Pen(this.BorderColor))
			{
				if (this.tableControl.Visible)
				{
					int num = this.tableControl.Top - (this.tableControl.Top - ((Control)this.lbCaption).Bottom)/2;
					graphics.DrawLine(pen, base.ClientRectangle.Left, num, base.ClientRectangle.Right, num);
				}
				if (((Control)this.lbHtmlDescription).Visible)
				{
					// Measures from the table if it is visible, otherwise from the caption.
					int num2 = this.tableControl.Visible ? ((Control)this.tableControl).Bottom : ((Control)this.lbCaption).Bottom;
					int num3 = ((Control)this.lbHtmlDescription).Top - (((Control)this.lbHtmlDescription).Top - num2)/2;
					graphics.DrawLine(pen, base.ClientRectangle.Left, num3, base.ClientRectangle.Right, num3);
				}
				else if (((Control)this.lbDescription).Visible)
				{
					int num4 = this.tableControl.Visible ? ((Control)this.tableControl).Bottom : ((Control)this.lbCaption).Bottom;
					int num5 = ((Control)this.lbDescription).Top - (((Control)this.lbDescription).Top - num4)/2;
					graphics.DrawLine(pen, base.ClientRectangle.Left, num5, base.ClientRectangle.Right, num5);
				}
				if (((Control)this.lbRowCount).Visible)
				{
					// With the description hidden, the line above the row count is measured from
					// the nearest visible part above it.
					int num6 = ((Control)this.lbDescription).Visible ? ((Control)this.lbDescription).Bottom : (((Control)this.lbHtmlDescription).Visible ? ((Control)this.lbHtmlDescription).Bottom : (((Control)this.tableControl).Visible ? ((Control)this.tableControl).Bottom : ((Control)this.lbCaption).Bottom));
					int num7 = ((Control)this.lbRowCount).Top - (((Control)this.lbRowCount).Top - num6)/2;
					graphics.DrawLine(pen, base.ClientRectangle.Left, num7, base.ClientRectangle.Right, num7);
				}
			}
		}

		public void UpdateVisualStyle()
		{
			this.SetupVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
		}

		/// <summary>
		/// The gradient starts and ends on the same color, so the fill is solid. Its brightness
		/// changes by 0.05, and the border's by 0.2. The "Code" foreground color is applied to the
		/// form, the description and the table.
		/// </summary>
		protected override void SetupVisualStyle(IVisualStyleService visualStyleService)
		{
			base.SetupVisualStyle(visualStyleService);
			SortedList<string, ColoredElement> sortedList = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
			ColoredElement coloredElement = null;
			if (sortedList != null)
			{
				coloredElement = sortedList["Code"];
			}
			Color color = this.BackColor;
			Color foreColor = this.ForeColor;
			if ((object)coloredElement != null)
			{
				color = coloredElement.BackColor;
				foreColor = coloredElement.ForeColor;
			}
			if (color == Color.Transparent)
			{
				color = visualStyleService.GetColor(SkinColors.CommonSkinsBaseColor);
			}
			this.GradientEndColor = this.GradientStartColor = color.ChangeBrightness(0.05f);
			this.BorderColor = color.ChangeBrightness(0.2f);
			this.ForeColor = (((AppearanceObject)this.lbDescription.Appearance).ForeColor = (this.tableControl.ForeColor = foreColor));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Row 0 holds the caption on the left and the engine on the right. Below them, in column
		/// 0, come the table, the HTML description, the plain description and the row count. Every
		/// row and column sizes itself to its content.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbCaption = new LabelControl();
			this.lbEngine = new LabelControl();
			this.tableControl = new TableControl();
			this.lbDescription = new CustomLabelControl();
			this.lbRowCount = new CustomLabelControl();
			this.lbHtmlDescription = new CustomLabelControl();
			this.tableLayoutPanel = new TableLayoutPanel();
			this.tableLayoutPanel.SuspendLayout();
			base.SuspendLayout();
			((AppearanceObject)this.lbCaption.Appearance).BackColor = Color.Transparent;
			((AppearanceOptions)this.lbCaption.Appearance.Options).UseBackColor = true;
			((BaseControl)this.lbCaption).BorderStyle = BorderStyles.NoBorder;
			this.lbCaption.ImageAlignToText = ImageAlignToText.LeftCenter;
			((Control)this.lbCaption).Dock = DockStyle.Left;
			((Control)this.lbCaption).Name = "lbCaption";
			this.lbCaption.AllowHtmlString = true;
			((Control)this.lbCaption).Margin = new Padding(2, 0, 0, 0);
			((Control)this.lbCaption).Padding = new Padding(0);
			((AppearanceObject)this.lbEngine.Appearance).BackColor = Color.Transparent;
			((AppearanceOptions)this.lbEngine.Appearance.Options).UseBackColor = true;
			((AppearanceObject)this.lbEngine.Appearance).TextOptions.@HAlignment = HorzAlignment.Far;
			((BaseControl)this.lbEngine).BorderStyle = BorderStyles.NoBorder;
			this.lbEngine.ImageAlignToText = ImageAlignToText.LeftCenter;
			((Control)this.lbEngine).Dock = DockStyle.Right;
			((Control)this.lbEngine).Name = "lbEngine";
			this.lbEngine.AllowHtmlString = true;
			((Control)this.lbEngine).Margin = new Padding(0, 0, 3, 0);
			((Control)this.lbEngine).Padding = new Padding(0);
			this.tableControl.DataSource = null;
			((Control)this.tableControl).Name = "tableControl";
			this.tableControl.BorderStyle = BorderStyle.None;
			this.tableControl.Dock = DockStyle.Fill;
			this.tableControl.Margin = new Padding(0);
			this.tableControl.Padding = new Padding(6, 2, 0, 2);
			((AppearanceObject)this.lbDescription.Appearance).BackColor = Color.Transparent;
			((AppearanceOptions)this.lbDescription.Appearance.Options).UseBackColor = true;
			((AppearanceOptions)this.lbDescription.Appearance.Options).UseForeColor = true;
			this.lbDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
			((AppearanceObject)this.lbDescription.Appearance).TextOptions.@VAlignment = VertAlignment.Center;
			((AppearanceObject)this.lbDescription.Appearance).TextOptions.@WordWrap = WordWrap.NoWrap;
			((BaseControl)this.lbDescription).BorderStyle = BorderStyles.NoBorder;
			this.lbDescription.LineColor = Color.Transparent;
			((Control)this.lbDescription).Name = "lbDescription";
			((Control)this.lbDescription).Margin = new Padding(0, 2, 0, 2);
			((Control)this.lbDescription).Padding = new Padding(6, 0, 0, 0);
			((AppearanceObject)this.lbRowCount.Appearance).BackColor = Color.Transparent;
			((AppearanceOptions)this.lbRowCount.Appearance.Options).UseBackColor = true;
			this.lbRowCount.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			((AppearanceObject)this.lbRowCount.Appearance).TextOptions.@VAlignment = VertAlignment.Center;
			((AppearanceObject)this.lbRowCount.Appearance).TextOptions.@WordWrap = WordWrap.NoWrap;
			((BaseControl)this.lbRowCount).BorderStyle = BorderStyles.NoBorder;
			this.lbRowCount.LineColor = Color.Transparent;
			this.lbRowCount.AllowHtmlString = true;
			((Control)this.lbRowCount).Name = "lbRowCount";
			((Control)this.lbRowCount).Margin = new Padding(6, 0, 0, 0);
			((Control)this.lbRowCount).Padding = new Padding(0, 0, 0, 0);
			((AppearanceObject)this.lbHtmlDescription.Appearance).BackColor = Color.Transparent;
			((AppearanceOptions)this.lbHtmlDescription.Appearance.Options).UseForeColor = true;
			((AppearanceOptions)this.lbHtmlDescription.Appearance.Options).UseBackColor = true;
			this.lbHtmlDescription.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			((AppearanceObject)this.lbHtmlDescription.Appearance).TextOptions.@VAlignment = VertAlignment.Center;
			((AppearanceObject)this.lbHtmlDescription.Appearance).TextOptions.@WordWrap = WordWrap.NoWrap;
			((BaseControl)this.lbHtmlDescription).BorderStyle = BorderStyles.NoBorder;
			this.lbHtmlDescription.LineColor = Color.Transparent;
			this.lbHtmlDescription.AllowHtmlString = true;
			((Control)this.lbHtmlDescription).Name = "lbHtmlDescription";
			((Control)this.lbHtmlDescription).Margin = new Padding(6, 0, 0, 0);
			((Control)this.lbHtmlDescription).Padding = new Padding(0, 0, 0, 0);
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayoutPanel.RowCount = 5;
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			this.tableLayoutPanel.Controls.Add(this.lbCaption, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.lbEngine, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.tableControl, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.lbHtmlDescription, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.lbDescription, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.lbRowCount, 0, 4);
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
	}
}
