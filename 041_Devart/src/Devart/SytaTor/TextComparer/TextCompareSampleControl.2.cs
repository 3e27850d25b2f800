/*
 * Draws a fixed side-by-side preview of a text comparison, using data from an ois instance created
 * with this control. The source and target panels each paint a background, a border, per-line
 * difference highlights and then the text runs. The narrow middle panel paints markers at both of
 * its edges and lines joining each source difference to its target counterpart. Every panel
 * measures a single space in the monospaced font and uses its height as the line height and its
 * width as the column width, so positions are line or column counts times that size. The color
 * properties swap brushes and repaint the panels that use them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using DevExpress.Utils.Text;
using Wi;

namespace Devart.SytaTor.TextComparer
{
	internal class TextCompareSampleControl : ScalableControl
	{
		/// <summary>
		/// Message 20 is answered with a result of -1 and is not passed to the base handler; every
		/// other message goes through normally. The paint handlers here fill their whole area
		/// themselves.
		/// </summary>
		private class NoEraseBackgroundControl : Control
		{
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == 20)
				{
					m.Result = new IntPtr(-1);
				}
				else
				{
					base.WndProc(ref m);
				}
			}
		}

		/// <summary>
		/// Inset of text and highlights from a panel's top-left, also added to the x of inline
		/// highlights; the constructor replaces it with the scaled value.
		/// </summary>
		private int textPadding = 4;

		/// <summary>
		/// Width of the markers at each edge of the middle panel; also rescaled in the constructor.
		/// </summary>
		private int markerWidth = 6;

		private SolidBrush changedBrush;

		private SolidBrush sourceBrush;

		private SolidBrush targetBrush;

		private SolidBrush backgroundBrush;

		private SolidBrush differenceBackgroundBrush;

		private Pen borderPen;

		private ois sample;

		private TableLayoutPanel tlpSample;

		private NoEraseBackgroundControl pnSource;

		private NoEraseBackgroundControl pnTarget;

		private Control pnDifference;

		private IContainer components;

		public TextCompareSampleControl()
		{
			InitializeComponent();
			// All line heights and column widths are measured from a space in this font, so the
			// layout relies on a fixed-width face.
			base.Font = new Font(VisualStyleConstants.FontMonotype.FontFamily.Name, (float)WinUtils.Scale(10));
			textPadding = WinUtils.Scale(4);
			markerWidth = WinUtils.Scale(6);
			sample = new ois(this);
			sourceBrush = new SolidBrush(Color.MistyRose);
			targetBrush = new SolidBrush(Color.Azure);
			changedBrush = new SolidBrush(Color.LightBlue);
			// Without a visual style service, the border, window and control colors fall back to
			// Gray, White and Gray.
			borderPen = new Pen((ServiceManager.VisualStyle != null) ? ServiceManager.VisualStyle.GetColor(SkinColors.Border) : Color.Gray);
			backgroundBrush = new SolidBrush((ServiceManager.VisualStyle != null) ? ServiceManager.VisualStyle.GetColor(SkinColors.Window) : Color.White);
			differenceBackgroundBrush = new SolidBrush((ServiceManager.VisualStyle != null) ? ServiceManager.VisualStyle.GetColor(SkinColors.Control) : Color.Gray);
		}

		public Color SourceColor
		{
			get
			{
				return sourceBrush.Color;
			}
			set
			{
				// The previous brush is disposed before the new one is created, then the panel
				// that fills with it repaints.
				sourceBrush?.Dispose();
				sourceBrush = new SolidBrush(value);
				pnSource.Invalidate();
			}
		}

		public Color TargetColor
		{
			get
			{
				return targetBrush.Color;
			}
			set
			{
				targetBrush?.Dispose();
				targetBrush = new SolidBrush(value);
				pnTarget.Invalidate();
			}
		}

		public Color ChangedColor
		{
			get
			{
				return changedBrush.Color;
			}
			set
			{
				changedBrush?.Dispose();
				changedBrush = new SolidBrush(value);
				// Modified highlights are drawn on both sides, so both panels repaint.
				pnSource.Invalidate();
				pnTarget.Invalidate();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Brushes and the pen are disposed only on the managed path and set to null, so a
			// repeated call skips them through the null-conditional calls.
			if (disposing)
			{
				components?.Dispose();
				components = null;
				sourceBrush?.Dispose();
				sourceBrush = null;
				targetBrush?.Dispose();
				targetBrush = null;
				changedBrush?.Dispose();
				changedBrush = null;
				borderPen?.Dispose();
				borderPen = null;
				backgroundBrush?.Dispose();
				backgroundBrush = null;
				differenceBackgroundBrush?.Dispose();
				differenceBackgroundBrush = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out one row of three columns: source and target each take 50% of the width left
		/// after the fixed 48-unit middle column that holds the difference strip. At 501 wide, the
		/// outer columns get 226 and 227.
		/// </summary>
		private void InitializeComponent()
		{
			tlpSample = new TableLayoutPanel();
			pnSource = new NoEraseBackgroundControl();
			pnTarget = new NoEraseBackgroundControl();
			pnDifference = new Control();
			tlpSample.SuspendLayout();
			SuspendLayout();
			tlpSample.ColumnCount = 3;
			tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48f));
			tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tlpSample.Controls.Add(pnSource, 0, 0);
			tlpSample.Controls.Add(pnTarget, 2, 0);
			tlpSample.Controls.Add(pnDifference, 1, 0);
			tlpSample.Dock = DockStyle.Fill;
			tlpSample.Location = new Point(0, 0);
			tlpSample.Margin = new Padding(0, 8, 0, 0);
			tlpSample.Name = "tlpSample";
			tlpSample.RowCount = 1;
			tlpSample.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpSample.Size = new Size(501, 330);
			tlpSample.TabIndex = 9;
			tlpSample.SizeChanged += tlpSample_SizeChanged;
			pnSource.Dock = DockStyle.Fill;
			pnSource.Location = new Point(0, 0);
			pnSource.Margin = new Padding(0);
			pnSource.Name = "pnSource";
			pnSource.Size = new Size(226, 330);
			pnSource.TabIndex = 10;
			pnSource.Paint += pnSource_Paint;
			pnTarget.Dock = DockStyle.Fill;
			pnTarget.Location = new Point(274, 0);
			pnTarget.Margin = new Padding(0);
			pnTarget.Name = "pnTarget";
			pnTarget.Size = new Size(227, 330);
			pnTarget.TabIndex = 11;
			pnTarget.Paint += pnTarget_Paint;
			pnDifference.Dock = DockStyle.Fill;
			pnDifference.Location = new Point(226, 0);
			pnDifference.Margin = new Padding(0);
			pnDifference.Name = "pnDifference";
			pnDifference.Size = new Size(48, 330);
			pnDifference.TabIndex = 12;
			pnDifference.Paint += pnDifference_Paint;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			AutoScroll = true;
			base.Controls.Add(tlpSample);
			base.Name = "TextCompareSampleControl";
			base.Size = new Size(501, 330);
			tlpSample.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Highlights span the full panel width and connectors depend on panel edges, so all three
		/// panels repaint on any resize.
		/// </summary>
		private void tlpSample_SizeChanged(object sender, EventArgs e)
		{
			pnSource.Invalidate();
			pnTarget.Invalidate();
			pnDifference.Invalidate();
		}

		private void pnSource_Paint(object sender, PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			// rectangle is the text area inset by textPadding; rectangle2 spans the full width
			// from textPadding down, for highlights; rectangle3 is the whole panel.
			Rectangle rectangle = new Rectangle(textPadding, textPadding, pnSource.Width - textPadding, pnSource.Height - textPadding);
			Rectangle rectangle2 = new Rectangle(0, textPadding, pnSource.Width, pnSource.Height - textPadding);
			Rectangle rectangle3 = new Rectangle(0, 0, pnSource.Width, pnSource.Height);
			graphics.FillRectangle(backgroundBrush, rectangle3);
			// DrawRectangle covers one pixel beyond its size, so width and height minus 1 keep the
			// border inside the panel.
			graphics.DrawRectangle(borderPen, new Rectangle(0, 0, pnSource.Width - 1, pnSource.Height - 1));
			// Highlights are drawn before the text so the text stays on top.
			DrawHighlights(e, sample.xVo(), sample.oVR(), rectangle2);
			DrawText(e, sample.xVo(), rectangle);
		}

		private void pnDifference_Paint(object sender, PaintEventArgs e)
		{
			// With no differences there is nothing to draw, not even the background fill.
			if (sample.oVR() == null)
			{
				return;
			}
			Graphics graphics = e.Graphics;
			Size stringSize;
			using (StringFormat stringFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces))
			{
				stringSize = TextUtils.GetStringSize(e.Graphics, " ", Font, stringFormat);
			}
			List<ois.KtA> list = sample.oVR();
			List<ois.KtA> list2 = sample.bVH();
			graphics.FillRectangle(differenceBackgroundBrush, new Rectangle(0, 0, pnDifference.Width, pnDifference.Height));
			for (int i = 0; i < list.Count; i++)
			{
				ois.KtA sourceLine = list[i];
				// Index i is used on both lists, so bVH() must hold at least as many entries as
				// oVR(); entries are paired by position.
				ois.KtA targetLine = list2[i];
				// Modified lines are skipped here because DrawHighlights shows their change inline
				// in the side panels.
				if (sourceLine.rFh() != ois.KtD.Modified)
				{
					// Marker y is textPadding plus OFG() line heights; with OFG() 2, line height
					// 16 and padding 4, y is 36. The source marker sits at the left edge and the
					// target marker at the right edge.
					Rectangle rectangle = new Rectangle(0, textPadding + stringSize.Height * sourceLine.OFG(), markerWidth, stringSize.Height);
					Rectangle rectangle2 = new Rectangle(pnDifference.Width - markerWidth, textPadding + stringSize.Height * targetLine.OFG(), markerWidth, stringSize.Height);
					DrawMarker(e.Graphics, sourceLine, rectangle);
					DrawMarker(e.Graphics, targetLine, rectangle2);
					// Smoothing is raised only for the diagonal connector and then restored, so
					// later drawing on this Graphics keeps its previous mode.
					SmoothingMode smoothingMode = graphics.SmoothingMode;
					graphics.SmoothingMode = SmoothingMode.HighQuality;
					DrawConnector(e.Graphics, sourceLine, targetLine, rectangle, rectangle2);
					graphics.SmoothingMode = smoothingMode;
				}
			}
		}

		private void pnTarget_Paint(object sender, PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			Rectangle rectangle = new Rectangle(textPadding, textPadding, pnTarget.Width - textPadding, pnTarget.Height - textPadding);
			Rectangle rectangle2 = new Rectangle(0, textPadding, pnTarget.Width, pnTarget.Height - textPadding);
			Rectangle rectangle3 = new Rectangle(0, 0, pnTarget.Width, pnTarget.Height);
			graphics.FillRectangle(backgroundBrush, rectangle3);
			graphics.DrawRectangle(borderPen, new Rectangle(0, 0, pnTarget.Width - 1, pnTarget.Height - 1));
			DrawHighlights(e, sample.RV4(), sample.bVH(), rectangle2);
			DrawText(e, sample.RV4(), rectangle);
		}

		private void DrawConnector(Graphics graphics, ois.KtA sourceLine, ois.KtA targetLine, Rectangle sourceBounds, Rectangle targetBounds)
		{
			Point a = GetConnectorPoint(sourceLine, sourceBounds, true);
			Point a2 = GetConnectorPoint(targetLine, targetBounds, false);
			graphics.DrawLine(borderPen, a, a2);
		}

		private Point GetConnectorPoint(ois.KtA line, Rectangle bounds, bool isSource)
		{
			// The source marker starts at x 0, so its width is its right edge; the target side
			// joins at the left edge of its marker.
			int x = isSource ? bounds.Width : bounds.Left;
			int num = bounds.Top;
			// Removed and Added join at the marker's vertical middle, and other kinds join at its
			// top. With top 36 and height 16, y is 44.
			if (line.rFh() == ois.KtD.Removed || line.rFh() == ois.KtD.Added)
			{
				num = bounds.Top + bounds.Height / 2;
			}
			return new Point(x, num);
		}

		private void DrawMarker(Graphics graphics, ois.KtA line, Rectangle bounds)
		{
			if (line.rFh() == ois.KtD.Removed)
			{
				graphics.FillRectangle(sourceBrush, bounds);
			}
			else if (line.rFh() == ois.KtD.Added)
			{
				graphics.FillRectangle(targetBrush, bounds);
			}
			else if (line.rFh() == ois.KtD.Gap)
			{
				// Gap is drawn as a line along the marker's top edge, not as a fill; kinds not
				// listed here draw nothing.
				graphics.DrawLine(borderPen, bounds.Left, bounds.Top, bounds.Left + bounds.Width, bounds.Top);
			}
			else if (line.rFh() == ois.KtD.Modified)
			{
				graphics.FillRectangle(changedBrush, bounds);
			}
		}

		private void DrawHighlights(PaintEventArgs e, List<ois.Htc> lines, List<ois.KtA> differences, Rectangle bounds)
		{
			if (differences == null)
			{
				return;
			}
			Point pt = new Point(0, bounds.Top);
			Size stringSize;
			using (StringFormat stringFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces))
			{
				stringSize = TextUtils.GetStringSize(e.Graphics, " ", Font, stringFormat);
			}
			for (int i = 0; i < lines.Count; i++)
			{
				// Takes the first difference whose OFG() equals this line index. A line with no
				// match gets no highlight but still advances y.
				ois.KtA difference = differences.FirstOrDefault((ois.KtA a) => a.OFG() == i);
				if (difference != null)
				{
					if (difference.rFh() == ois.KtD.Removed)
					{
						DrawMarker(e.Graphics, difference, new Rectangle(0, pt.Y, bounds.Width, stringSize.Height));
					}
					else if (difference.rFh() == ois.KtD.Added)
					{
						DrawMarker(e.Graphics, difference, new Rectangle(0, pt.Y, bounds.Width, stringSize.Height));
					}
					else if (difference.rFh() == ois.KtD.Gap)
					{
						DrawMarker(e.Graphics, difference, new Rectangle(0, pt.Y, bounds.Width, stringSize.Height));
					}
					else if (difference.rFh() == ois.KtD.Modified)
					{
						// Modified highlights only the changed columns, starting RFq().X columns
						// in and running RFq().Y columns wide. With X 3, Y 5, a space 8 wide and
						// padding 4, the box starts at x 28 and is 40 pixels wide.
						DrawMarker(e.Graphics, difference, new Rectangle(difference.RFq().X * stringSize.Width + textPadding, pt.Y, difference.RFq().Y * stringSize.Width, stringSize.Height));
					}
				}
				pt.Y += stringSize.Height;
			}
		}

		private void DrawText(PaintEventArgs e, List<ois.Htc> lines, Rectangle bounds)
		{
			if (lines == null)
			{
				return;
			}
			int left = bounds.Left;
			// Both coordinates start from bounds.Left; the callers pass a rectangle whose Left and
			// Top both equal textPadding, so text starts at the inset corner.
			Point pt = new Point(left, left);
			Size stringSize;
			using (StringFormat stringFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces))
			{
				stringSize = TextUtils.GetStringSize(e.Graphics, " ", Font, stringFormat);
			}
			for (int i = 0; i < lines.Count; i++)
			{
				// Each line is a sequence of runs drawn left to right with eFB(), each moving x on
				// by its own measured width.
				foreach (ois.Qtb item in lines[i])
				{
					Size stringSize2;
					using (StringFormat stringFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces))
					{
						stringSize2 = TextUtils.GetStringSize(e.Graphics, item.Text, Font, stringFormat);
					}
					TextUtils.DrawString(e.Graphics, item.Text, Font, item.eFB(), pt);
					pt.X += stringSize2.Width;
				}
				// x returns to the left inset and y moves down one space-height per line, matching
				// the rows used by DrawHighlights.
				pt.X = left;
				pt.Y += stringSize.Height;
			}
		}
	}
}
