/*
 * Shows a borderless, auto-sizing hint window built from a QuickInfoData. The top row holds a
 * caption with icon and an engine label, followed by a TableControl grid and a wrapped
 * description. SetQuickInfo stores the data and UpdateContent shows only the parts that have
 * content, with layout suspended for the whole update. OnPaintBackground draws divider lines
 * between the visible sections, and SetupVisualStyle takes its colors from the "Code" entry of the
 * font color options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using CompletionWindowStyling;

namespace Hinting
{
	internal class QuickInfoWindow : CompletionWindowBase
	{
		/// <summary>
		/// Vertical DPI of the desktop, read once and shared by every instance; the Font setter
		/// uses it to enlarge the top-row labels.
		/// </summary>
		private static readonly float screenDpiY;

		private QuickInfoData quickInfo;

		private IContainer components;

		private LabelControl captionLabel;

		private LabelControl engineLabel;

		private TableControl tableControl;

		private CustomLabelControl descriptionLabel;

		private TableLayoutPanel tableLayoutPanel;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static QuickInfoWindow()
		{
			using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				screenDpiY = graphics.DpiY;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public QuickInfoWindow(IZalbeLiaWindowHost window)
			: base(window)
		{
			InitializeComponent();
			// A blank 1 by 16 bitmap gives the engine label an image slot with no visible picture.
			Image empty = new Bitmap(1, 16);
			engineLabel.Appearance.Image = empty;
			ShowMode = WindowShowMode.Resizable | WindowShowMode.AutoClose;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public QuickInfoData GetQuickInfo()
		{
			return quickInfo;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetQuickInfo(QuickInfoData value)
		{
			// A null value is stored but leaves the displayed content unchanged.
			quickInfo = value;
			UpdateContent();
		}

		public override Font Font
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return base.Font;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// The table gets the font before UpdateContent assigns its DataSource.
				// TableControl measures text only when its data is set, so a later font change is
				// not re-measured until the next SetQuickInfo.
				descriptionLabel.Appearance.Font = tableControl.Font = value;
				engineLabel.Font = value;
				captionLabel.Font = value;
				base.Font = value;
				if (screenDpiY > 96f)
				{
					// Adds half a point per 24 DPI above 96, to the caption and engine labels
					// only: 120 DPI gives +0.5 and 144 DPI gives +1 point.
					float num = (screenDpiY - 96f) / 48f;
					captionLabel.Font = engineLabel.Font = new Font(value.FontFamily, value.SizeInPoints + num);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Image GetImage(QuickInfoData data)
		{
			// Index 0 and negative indexes give no caption icon.
			if (data.ImageIndex <= 0)
			{
				return null;
			}
			return ServiceManager.Images.GetImage(data.ImageIndex, data.OverlayIndex);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateContent()
		{
			if (quickInfo == null)
			{
				return;
			}
			SuspendLayoutInternal();
			try
			{
				// Text is assigned only to sections that are shown, so hidden sections keep their
				// old text.
				captionLabel.Visible = HasCaption();
				if (captionLabel.Visible)
				{
					captionLabel.Text = quickInfo.Caption;
					captionLabel.Appearance.Image = GetImage(quickInfo);
				}
				engineLabel.Visible = HasEngine();
				if (engineLabel.Visible)
				{
					engineLabel.Text = quickInfo.Engine;
				}
				tableControl.Visible = HasTable();
				if (tableControl.Visible)
				{
					tableControl.DataSource = quickInfo.DataTable;
				}
				descriptionLabel.Visible = HasDescription();
				if (descriptionLabel.Visible)
				{
					SetWrappedText(descriptionLabel, quickInfo.Description, 0.3);
				}
			}
			finally
			{
				// Runs in finally so layout resumes even if an update throws.
				ResumeLayoutInternal();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasCaption()
		{
			return !string.IsNullOrEmpty(quickInfo.Caption);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasEngine()
		{
			// An empty engine string still shows the label; only null hides it.
			return quickInfo.Engine != null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasDescription()
		{
			return !string.IsNullOrEmpty(quickInfo.Description);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasTable()
		{
			if (quickInfo.DataTable != null)
			{
				return quickInfo.DataTable.Count > 0;
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SuspendLayoutInternal()
		{
			tableLayoutPanel.SuspendLayout();
			SuspendLayout();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ResumeLayoutInternal()
		{
			// The panel resumes and lays out first so the auto-sizing window measures the panel's
			// new size; repainting is skipped while hidden.
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
			if (Visible)
			{
				Refresh();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			Graphics graphics = e.Graphics;
			using (Pen pen = new Pen(BorderColor))
			{
				if (tableControl.Visible)
				{
					// The divider sits midway in the gap above the table, e.g. caption bottom 20
					// and table top 26 give y = 26 - 6 / 2 = 23.
					int num = tableControl.Top - (tableControl.Top - captionLabel.Bottom) / 2;
					graphics.DrawLine(pen, ClientRectangle.Left, num, ClientRectangle.Right, num);
				}
				if (descriptionLabel.Visible)
				{
					// With the table hidden, the divider above the description is centered in the
					// gap below the caption instead.
					int num2 = tableControl.Visible ? tableControl.Bottom : captionLabel.Bottom;
					int num3 = descriptionLabel.Top - (descriptionLabel.Top - num2) / 2;
					graphics.DrawLine(pen, ClientRectangle.Left, num3, ClientRectangle.Right, num3);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ApplyVisualStyle()
		{
			SetupVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void SetupVisualStyle(IVisualStyleService styleService)
		{
			base.SetupVisualStyle(styleService);
			SortedList<string, ColoredElement> sortedList
				= (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
			ColoredElement coloredElement = null;
			if (sortedList != null)
			{
				coloredElement = sortedList["Code"];
			}
			// The window's own colors are the fallback when no options list is available.
			Color color = BackColor;
			Color color2 = ForeColor;
			if (coloredElement != null)
			{
				color = coloredElement.BackColor;
				color2 = coloredElement.ForeColor;
			}
			// A transparent code background is replaced by the skin's window color.
			if (color == Color.Transparent)
			{
				color = styleService.GetColor(SkinColors.Window);
			}
			// Gradient and border come from the background through ChangeBrightness with 0.05 and
			// 0.2; the text color goes to the description and table too.
			GradientStartColor = GradientEndColor = color.ChangeBrightness(0.05f);
			BorderColor = color.ChangeBrightness(0.2f);
			ForeColor = descriptionLabel.Appearance.ForeColor = tableControl.ForeColor = color2;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a grid with the caption at column 0 and the engine at column 1 of row 0, the
		/// table in row 1 and the description in row 2, all rows auto-sized. The panel and the
		/// borderless, topmost window both grow and shrink, so the window follows its content.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			captionLabel = new global::DevExpress.XtraEditors.LabelControl();
			engineLabel = new global::DevExpress.XtraEditors.LabelControl();
			tableControl = new global::Devart.SytaTor.ZalbeLia.TableControl();
			descriptionLabel = new global::Devart.SytaTor.ZalbeLia.CustomLabelControl();
			tableLayoutPanel = new global::System.Windows.Forms.TableLayoutPanel();
			tableLayoutPanel.SuspendLayout();
			SuspendLayout();
			captionLabel.Appearance.BackColor = Color.Transparent;
			captionLabel.Appearance.Options.UseBackColor = true;
			captionLabel.BorderStyle = BorderStyles.NoBorder;
			captionLabel.ImageAlignToText = ImageAlignToText.LeftCenter;
			captionLabel.Dock = DockStyle.Left;
			captionLabel.Name = "lbCaption";
			captionLabel.AllowHtmlString = true;
			captionLabel.Margin = new global::System.Windows.Forms.Padding(2, 0, 0, 0);
			captionLabel.Padding = new global::System.Windows.Forms.Padding(0);
			engineLabel.Appearance.BackColor = Color.Transparent;
			engineLabel.Appearance.Options.UseBackColor = true;
			engineLabel.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
			engineLabel.BorderStyle = BorderStyles.NoBorder;
			engineLabel.ImageAlignToText = ImageAlignToText.LeftCenter;
			engineLabel.Dock = DockStyle.Right;
			engineLabel.Name = "lbEngine";
			engineLabel.AllowHtmlString = true;
			engineLabel.Margin = new global::System.Windows.Forms.Padding(0, 0, 3, 0);
			engineLabel.Padding = new global::System.Windows.Forms.Padding(0);
			tableControl.DataSource = null;
			tableControl.Name = "tableControl";
			tableControl.BorderStyle = global::System.Windows.Forms.BorderStyle.None;
			tableControl.Dock = global::System.Windows.Forms.DockStyle.Fill;
			tableControl.Margin = new global::System.Windows.Forms.Padding(0);
			tableControl.Padding = new global::System.Windows.Forms.Padding(6, 2, 0, 2);
			descriptionLabel.Appearance.BackColor = Color.Transparent;
			descriptionLabel.Appearance.Options.UseBackColor = true;
			descriptionLabel.Appearance.Options.UseForeColor = true;
			descriptionLabel.AutoSizeMode = LabelAutoSizeMode.Vertical;
			descriptionLabel.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			descriptionLabel.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
			descriptionLabel.BorderStyle = BorderStyles.NoBorder;
			descriptionLabel.LineColor = Color.Transparent;
			descriptionLabel.Name = "lbDescription";
			descriptionLabel.Margin = new global::System.Windows.Forms.Padding(0);
			descriptionLabel.Padding = new global::System.Windows.Forms.Padding(6, 0, 0, 0);
			tableLayoutPanel.ColumnCount = 2;
			tableLayoutPanel.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.AutoSize));
			tableLayoutPanel.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.AutoSize));
			tableLayoutPanel.RowCount = 3;
			tableLayoutPanel.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.AutoSize));
			tableLayoutPanel.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.AutoSize));
			tableLayoutPanel.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.AutoSize));
			tableLayoutPanel.Controls.Add(captionLabel, 0, 0);
			tableLayoutPanel.Controls.Add(engineLabel, 1, 0);
			tableLayoutPanel.Controls.Add(tableControl, 0, 1);
			tableLayoutPanel.Controls.Add(descriptionLabel, 0, 2);
			tableLayoutPanel.AutoSize = true;
			tableLayoutPanel.AutoSizeMode = global::System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tableLayoutPanel.BackColor = Color.Transparent;
			tableLayoutPanel.Name = "tableLayoutPanel";
			AutoSize = true;
			AutoSizeMode = global::System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			Controls.Add(tableLayoutPanel);
			FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
			Name = "QuickInfoWindow";
			TopMost = true;
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
