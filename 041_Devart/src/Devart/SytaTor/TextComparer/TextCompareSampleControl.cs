/*
 * A WinForms preview that paints a sample side-by-side text comparison in the colours given
 * through its five colour properties. A one-row table holds a source panel, a fixed-width middle
 * strip and a target panel, and each Paint handler pulls lines and blocks from the
 * TextCompareSampleModel built in the constructor. The source and target panels fill their
 * background, draw a border, paint block highlights and then the text; the strip draws a marker
 * per block and links each source block to its target block. The colour setters swap brushes and
 * repaint, and Dispose releases every brush and the pen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.TextCompare;
using DevExpress.Utils.Text;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.TextComparer
{
	internal class TextCompareSampleControl : ScalableControl
	{
		/// <summary>
		/// Used for the source and target panels: for the one message tested it sets a non-zero
		/// result and skips base processing, and every other message goes to the base procedure.
		/// Their Paint handlers fill the whole client area themselves.
		/// </summary>
		private class NoBackgroundEraseControl : Control
		{
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == 0x14)
				{
					m.Result = (IntPtr)(-1);
				}
				else
				{
					base.WndProc(ref m);
				}
			}
		}

		private SolidBrush removedLineBrush;
		private SolidBrush addedLineBrush;
		private SolidBrush removedBlockHighlightBrush;
		private SolidBrush addedBlockHighlightBrush;
		private SolidBrush selectedLineBrush;
		private SolidBrush backGroundBrush;
		private SolidBrush backGroundBrush2;
		private Pen borderPen;
		private TextCompareSampleModel tcSampleModel;
		private TableLayoutPanel tlpSample;
		private NoBackgroundEraseControl pnSource;
		private NoBackgroundEraseControl pnTarget;
		private Control pnDifference;
		private System.ComponentModel.IContainer components;

		private int padding = 4;
		private int diffSymbolSize = 6;

		public TextCompareSampleControl()
		{
			InitializeComponent();
			// DrawBlocks converts character columns to pixels by multiplying the width of one
			// space, which lines up with the measured text in DrawLines only if every character
			// has the same width.
			Font = new Font(VisualStyleConstants.FontMonotype.FontFamily.Name, 10);
			padding = WinUtils.Scale(4);
			diffSymbolSize = WinUtils.Scale(6);
			tcSampleModel = new TextCompareSampleModel(this);
			// The colour brushes start transparent, so nothing is highlighted until the colour
			// properties are set.
			removedLineBrush = new SolidBrush(Color.Transparent);
			addedLineBrush = new SolidBrush(Color.Transparent);
			removedBlockHighlightBrush = new SolidBrush(Color.Transparent);
			addedBlockHighlightBrush = new SolidBrush(Color.Transparent);
			selectedLineBrush = new SolidBrush(Color.Transparent);
			// The border and both background colours come from the visual style when one is
			// available, otherwise from fixed fallbacks.
			borderPen = new Pen(ServiceManager.VisualStyle != null
				? ServiceManager.VisualStyle.GetColor(SkinColors.BorderColor)
				: Color.Gray);
			backGroundBrush = new SolidBrush(ServiceManager.VisualStyle != null
				? ServiceManager.VisualStyle.GetColor(SkinColors.WindowColor)
				: Color.White);
			backGroundBrush2 = new SolidBrush(ServiceManager.VisualStyle != null
				? ServiceManager.VisualStyle.GetColor(SkinColors.ForeColor)
				: Color.Gray);
		}

		[System.ComponentModel.Browsable(false)]
		public Color RemovedLineColor
		{
			get => removedLineBrush.Color;
			set
			{
				// Replaces the brush rather than changing its colour, disposing the previous one,
				// then invalidates all three panels so the next paint uses it; the other four
				// colour setters do the same.
				removedLineBrush?.Dispose();
				removedLineBrush = new SolidBrush(value);
				pnSource.Invalidate();
				pnTarget.Invalidate();
				pnDifference.Invalidate();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public Color AddedLineColor
		{
			get => addedLineBrush.Color;
			set
			{
				addedLineBrush?.Dispose();
				addedLineBrush = new SolidBrush(value);
				pnSource.Invalidate();
				pnTarget.Invalidate();
				pnDifference.Invalidate();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public Color RemovedBlockHighlightColor
		{
			get => removedBlockHighlightBrush.Color;
			set
			{
				removedBlockHighlightBrush?.Dispose();
				removedBlockHighlightBrush = new SolidBrush(value);
				pnSource.Invalidate();
				pnTarget.Invalidate();
				pnDifference.Invalidate();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public Color AddedBlockHighlightColor
		{
			get => addedBlockHighlightBrush.Color;
			set
			{
				addedBlockHighlightBrush?.Dispose();
				addedBlockHighlightBrush = new SolidBrush(value);
				pnSource.Invalidate();
				pnTarget.Invalidate();
				pnDifference.Invalidate();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public Color SelectedLineColor
		{
			get => selectedLineBrush.Color;
			set
			{
				selectedLineBrush?.Dispose();
				selectedLineBrush = new SolidBrush(value);
				pnSource.Invalidate();
				pnTarget.Invalidate();
				pnDifference.Invalidate();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				components = null;
				removedLineBrush?.Dispose();
				removedLineBrush = null;
				addedLineBrush?.Dispose();
				addedLineBrush = null;
				removedBlockHighlightBrush?.Dispose();
				removedBlockHighlightBrush = null;
				addedBlockHighlightBrush?.Dispose();
				addedBlockHighlightBrush = null;
				selectedLineBrush?.Dispose();
				selectedLineBrush = null;
				borderPen?.Dispose();
				borderPen = null;
				backGroundBrush?.Dispose();
				backGroundBrush = null;
				backGroundBrush2?.Dispose();
				backGroundBrush2 = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out one row: source in column 0, a 48-pixel strip in column 1, target in column 2,
		/// with the outer columns splitting the remaining width equally.
		/// </summary>
		private void InitializeComponent()
		{
			tlpSample = new TableLayoutPanel();
			pnSource = new NoBackgroundEraseControl();
			pnTarget = new NoBackgroundEraseControl();
			pnDifference = new Control();
			tlpSample.SuspendLayout();
			SuspendLayout();
			// 
			// tlpSample
			// 
			tlpSample.ColumnCount = 3;
			tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48F));
			tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tlpSample.Controls.Add(pnSource, 0, 0);
			tlpSample.Controls.Add(pnTarget, 2, 0);
			tlpSample.Controls.Add(pnDifference, 1, 0);
			tlpSample.Dock = DockStyle.Fill;
			tlpSample.Location = new Point(0, 0);
			tlpSample.Margin = new Padding(0, 8, 0, 0);
			tlpSample.Name = "tlpSample";
			tlpSample.RowCount = 1;
			tlpSample.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tlpSample.Size = new Size(271, 129);
			tlpSample.TabIndex = 9;
			tlpSample.SizeChanged += TlpSample_SizeChanged;
			// 
			// pnSource
			// 
			pnSource.Dock = DockStyle.Fill;
			pnSource.Location = new Point(0, 0);
			pnSource.Margin = new Padding(0);
			pnSource.Name = "pnSource";
			pnSource.Size = new Size(111, 129);
			pnSource.TabIndex = 10;
			pnSource.Paint += PnSource_Paint;
			// 
			// pnTarget
			// 
			pnTarget.Dock = DockStyle.Fill;
			pnTarget.Location = new Point(159, 0);
			pnTarget.Margin = new Padding(0);
			pnTarget.Name = "pnTarget";
			pnTarget.Size = new Size(112, 129);
			pnTarget.TabIndex = 11;
			pnTarget.Paint += PnTarget_Paint;
			// 
			// pnDifference
			// 
			pnDifference.Dock = DockStyle.Fill;
			pnDifference.Location = new Point(111, 0);
			pnDifference.Margin = new Padding(0);
			pnDifference.Name = "pnDifference";
			pnDifference.Size = new Size(48, 129);
			pnDifference.TabIndex = 12;
			pnDifference.Paint += PnDifference_Paint;
			// 
			// TextCompareSampleControl
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoScroll = true;
			Controls.Add(tlpSample);
			Margin = new Padding(0);
			Name = "TextCompareSampleControl";
			Size = new Size(271, 129);
			tlpSample.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Every paint rectangle is derived from panel sizes, so any resize of the table repaints
		/// all three panels.
		/// </summary>
		private void TlpSample_SizeChanged(object sender, EventArgs e)
		{
			pnSource.Invalidate();
			pnTarget.Invalidate();
			pnDifference.Invalidate();
		}

		private void PnSource_Paint(object sender, PaintEventArgs e)
		{
			var gr = e.Graphics;
			var penSize = (int)borderPen.Width;
			// Text starts padding pixels in from the top-left, while highlights run from just
			// inside the left border to the right edge. Example: width 111, height 129, padding 4,
			// pen width 1 give text origin (4, 4) and highlight rectangle (1, 4, 110, 124).
			var rectSource = new Rectangle(padding, padding, pnSource.Width - padding, pnSource.Height - padding);
			var innerPnRect = new Rectangle(penSize, padding, pnSource.Width - penSize,
				pnSource.Height - padding - penSize);
			var backRect = new Rectangle(0, 0, pnSource.Width, pnSource.Height);

			// Background, border, highlights, then text, so the text is drawn over the fills.
			gr.FillRectangle(backGroundBrush, backRect);
			gr.DrawRectangle(borderPen, new Rectangle(0, 0, pnSource.Width - 1, pnSource.Height - 1));
			DrawBlocks(e, tcSampleModel.GetSourceLines(), tcSampleModel.GetSourceBlocks(), innerPnRect, true);
			DrawLines(e, tcSampleModel.GetSourceLines(), rectSource, true);
		}

		private void PnDifference_Paint(object sender, PaintEventArgs e)
		{
			// Without blocks the handler returns before filling the strip or drawing any marker.
			if (tcSampleModel.GetSourceBlocks() == null)
			{
				return;
			}

			var gr = e.Graphics;
			using var stringFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces);
			var sz = TextUtils.GetStringSize(e.Graphics, " ", Font,
				stringFormat);
			var sourceBlocks = tcSampleModel.GetSourceBlocks();
			var targetBlocks = tcSampleModel.GetTargetBlocks();
			gr.FillRectangle(backGroundBrush2, new Rectangle(0, 0, pnDifference.Width, pnDifference.Height));
			DifferenceDrawBorder(e.Graphics, sz);

			// Source and target block lists are walked in step, so the target list must hold at
			// least as many entries as the source list; block i on one side is linked to block i
			// on the other.
			for (var i = 0; i < sourceBlocks.Count; i++)
			{
				var sBlock = sourceBlocks[i];
				var targetBlock = targetBlocks[i];

				// Each marker is one line tall and sits at its block's line: with padding 4 and a
				// 16-pixel line height, line index 2 gives y = 4 + 16 * 2 = 36.
				var sRect = new Rectangle(0, padding + sz.Height * sBlock.GetLineIndex(), diffSymbolSize, sz.Height);
				var tRect = new Rectangle(pnDifference.Width - diffSymbolSize, padding + sz.Height * targetBlock.GetLineIndex(),
					diffSymbolSize, sz.Height);
				DifferenceDrawState(e.Graphics, sBlock.GetState(), sRect, true);
				DifferenceDrawState(e.Graphics, targetBlock.GetState(), tRect, false);
				// Anti-aliasing is on only for the connector line and is restored afterwards, so
				// later drawing on this Graphics is unaffected.
				var oldMode = gr.SmoothingMode;
				gr.SmoothingMode = SmoothingMode.HighQuality;
				DifferenceConnect(e.Graphics, sBlock, targetBlock, sRect, tRect);
				gr.SmoothingMode = oldMode;
			}
		}

		private void PnTarget_Paint(object sender, PaintEventArgs e)
		{
			var gr = e.Graphics;
			var penSize = (int)borderPen.Width;
			var rectTarget = new Rectangle(padding, padding, pnTarget.Width - padding, pnTarget.Height - padding);
			// Mirror of the source panel: highlights start at x 0 and stop one pen width short of
			// the right border.
			var targetInnerRect = new Rectangle(0, padding, pnTarget.Width - penSize, pnTarget.Height - padding - penSize);
			var backRect = new Rectangle(0, 0, pnTarget.Width, pnTarget.Height);

			gr.FillRectangle(backGroundBrush, backRect);
			gr.DrawRectangle(borderPen, new Rectangle(0, 0, pnTarget.Width - 1, pnTarget.Height - 1));
			DrawBlocks(e, tcSampleModel.GetTargetLines(), tcSampleModel.GetTargetBlocks(), targetInnerRect, false);
			DrawLines(e, tcSampleModel.GetTargetLines(), rectTarget, false);
		}

		private void DifferenceConnect(Graphics gr, TextCompareSampleModel.BlockInfo sBlock, TextCompareSampleModel.BlockInfo targetBlock, Rectangle sRect,
			Rectangle tRect)
		{
			// Runs from the right edge of the source marker to one pixel left of the target
			// marker, both at mid-height.
			var p1 = ConnectPoint(sRect, true);
			var p2 = ConnectPoint(tRect, false);

			gr.DrawLine(borderPen, p1, p2);
		}

		private Point ConnectPoint(Rectangle rect, bool isLeft)
		{
			// For a left rectangle x is its width, which acts as the right edge because left
			// rectangles are placed at or near x 0; for a right one it is one pixel before the
			// left edge. Example: (0, 36, 6, 16) as left gives (6, 44).
			var x = isLeft ? rect.Width : (rect.Left - 1);
			var y = rect.Top + rect.Height / 2;

			return new Point(x, y);
		}

		private PointF ConnectPoint(RectangleF rect, bool isLeft)
		{
			var x = isLeft ? rect.Width : (rect.Left - 1);
			var y = rect.Top + rect.Height / 2f;

			return new PointF(x, y);
		}

		/// <summary>
		/// For Deleted and Added, one side gets a solid fill and the other a diagonal hatch in the
		/// same colour, whose background combines that colour's alpha with the panel background's
		/// RGB. Changed uses the block highlight brush for its side; any other state draws nothing.
		/// </summary>
		private void DrawBlock(Graphics gr, TextCompareSampleModel.BlockState state, Rectangle rect, bool isSource)
		{
			if (state == TextCompareSampleModel.BlockState.Deleted)
			{
				if (isSource)
				{
					gr.FillRectangle(addedLineBrush, rect);
				}
				else
				{
					using var dialogBackgroundBrush = new HatchBrush(HatchStyle.LightDownwardDiagonal,
						addedLineBrush.Color,
						Color.FromArgb(addedLineBrush.Color.A, backGroundBrush.Color.R, backGroundBrush.Color.G,
							backGroundBrush.Color.B));

					gr.FillRectangle(dialogBackgroundBrush, rect);
				}
			}
			else if (state == TextCompareSampleModel.BlockState.Added)
			{
				if (isSource)
				{
					using var dialogBackgroundBrush = new HatchBrush(HatchStyle.LightDownwardDiagonal,
						removedLineBrush.Color,
						Color.FromArgb(removedLineBrush.Color.A, backGroundBrush.Color.R, backGroundBrush.Color.G,
							backGroundBrush.Color.B));

					gr.FillRectangle(dialogBackgroundBrush, rect);
				}
				else
				{
					gr.FillRectangle(removedLineBrush, rect);
				}
			}
			else if (state == TextCompareSampleModel.BlockState.Changed)
			{
				gr.FillRectangle(isSource ? addedBlockHighlightBrush : removedBlockHighlightBrush, rect);
			}
		}

		/// <summary>
		/// Same state-to-brush choice as DrawBlock, except that hatches use the control's BackColor
		/// as background and Changed uses the line brushes instead of the highlight brushes.
		/// </summary>
		private void DifferenceDrawState(Graphics gr, TextCompareSampleModel.BlockState state, Rectangle rect, bool isSource)
		{
			if (state == TextCompareSampleModel.BlockState.Deleted)
			{
				if (isSource)
				{
					gr.FillRectangle(addedLineBrush, rect);
				}
				else
				{
					using var dialogBackgroundBrush = new HatchBrush(HatchStyle.LightDownwardDiagonal,
						addedLineBrush.Color, BackColor);

					gr.FillRectangle(dialogBackgroundBrush, rect);
				}
			}
			else if (state == TextCompareSampleModel.BlockState.Added)
			{
				if (isSource)
				{
					using var dialogBackgroundBrush = new HatchBrush(HatchStyle.LightDownwardDiagonal,
						removedLineBrush.Color, BackColor);

					gr.FillRectangle(dialogBackgroundBrush, rect);
				}
				else
				{
					gr.FillRectangle(removedLineBrush, rect);
				}
			}
			else if (state == TextCompareSampleModel.BlockState.Changed)
			{
				gr.FillRectangle(isSource ? addedLineBrush : removedLineBrush, rect);
			}
		}

		private void DrawBlocks(PaintEventArgs e, List<TextCompareSampleModel.LineInfo> blockLines, List<TextCompareSampleModel.BlockInfo> infoBlocks, Rectangle pnRect,
			bool isSource)
		{
			if (infoBlocks == null)
			{
				return;
			}

			var pnPoint = new Point(0, pnRect.Top);
			using var stringFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces);
			var sz = TextUtils.GetStringSize(e.Graphics, " ", Font,
				stringFormat);

			for (var i = 0; i < blockLines.Count; i++)
			{
				// Only the first block recorded for a line is drawn; lines without a block get no
				// fill, but the row position still advances.
				var blockInfo = infoBlocks.FirstOrDefault(w => w.GetLineIndex() == i);

				if (blockInfo != null)
				{
					if (blockInfo.GetState() == TextCompareSampleModel.BlockState.Added)
					{
						DrawBlock(e.Graphics, blockInfo.GetState(), new Rectangle(pnRect.Left, pnPoint.Y, pnRect.Width, sz.Height), isSource);
					}
					else if (blockInfo.GetState() == TextCompareSampleModel.BlockState.Deleted)
					{
						DrawBlock(e.Graphics, blockInfo.GetState(), new Rectangle(pnRect.Left, pnPoint.Y, pnRect.Width, sz.Height), isSource);
					}
					else if (blockInfo.GetState() == TextCompareSampleModel.BlockState.Changed)
					{
						// The whole row is filled first, then the changed range is overlaid, with
						// X as the start column and Y as the column count. Example: range (3, 5)
						// with an 8-pixel space and padding 4 gives x = 28, width 40.
						e.Graphics.FillRectangle(isSource ? addedLineBrush : removedLineBrush, new Rectangle(pnRect.Left, pnPoint.Y, pnRect.Width, sz.Height));
						DrawBlock(e.Graphics, blockInfo.GetState(), new Rectangle(blockInfo.GetRange().X * sz.Width + padding, pnPoint.Y, blockInfo.GetRange().Y * sz.Width, sz.Height), isSource);
					}
				}

				pnPoint.Y += sz.Height;
			}
		}

		private void DrawLines(PaintEventArgs e, List<TextCompareSampleModel.LineInfo> blockLines, Rectangle pnRect, bool isSource)
		{
			if (blockLines == null)
			{
				return;
			}

			// Starts at (Left, Left); both callers pass rectangles whose Left and Top are both
			// padding, so this is the text origin.
			var pnPoint = new Point(pnRect.Left, pnRect.Left);
			using var stringFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces);
			var sz = TextUtils.GetStringSize(e.Graphics, " ", Font,
				stringFormat);
			// The selection lines are drawn before the text so the glyphs sit on top of them.
			DrawSelectedBorder(e.Graphics, pnRect, sz, isSource);

			for (var i = 0; i < blockLines.Count; i++)
			{
				foreach (TextCompareSampleModel.LinePart txt in blockLines[i])
				{
					// Parts of one line are laid out left to right by their measured widths, and
					// each row then advances by the height of a space, not by the parts' own
					// heights.
					var strSz = TextUtils.GetStringSize(e.Graphics, txt.Text, Font,
						stringFormat);
					TextUtils.DrawString(e.Graphics, txt.Text, Font, txt.GetColor(), pnPoint);
					pnPoint.X += strSz.Width;
				}

				pnPoint.X = pnRect.Left;
				pnPoint.Y += sz.Height;
			}
		}

		/// <summary>
		/// Marks the first row with top and bottom lines only, no sides; the extra 1.5 in height
		/// puts the bottom line just below the text row. DrawLine takes selRect.Width as an end x,
		/// which spans the panel because X is 0 or 1.
		/// </summary>
		private void DrawSelectedBorder(Graphics gr, Rectangle outerPnRect, Size lineSize, bool isSource)
		{
			using var pen = new Pen(selectedLineBrush, 1.5f);
			if (isSource)
			{
				var selRect = new RectangleF(1, outerPnRect.Top, outerPnRect.Width + padding, lineSize.Height + 1.5f);
				gr.DrawLine(pen, selRect.X, selRect.Y, selRect.Width, selRect.Y);
				gr.DrawLine(pen, selRect.X, selRect.Bottom, selRect.Width, selRect.Bottom);
			}
			else
			{
				var selRect = new RectangleF(0, outerPnRect.Top, outerPnRect.Width + padding - 1,
					lineSize.Height + 1.5f);
				gr.DrawLine(pen, selRect.X, selRect.Y, selRect.Width - 1, selRect.Y);
				gr.DrawLine(pen, selRect.X, selRect.Bottom, selRect.Width, selRect.Bottom);
			}
		}

		/// <summary>
		/// Outlines the first row's marker slots on both edges of the strip and joins them, so the
		/// selected row reads across source, strip and target.
		/// </summary>
		private void DifferenceDrawBorder(Graphics gr, Size lineSize)
		{
			using var pen = new Pen(selectedLineBrush, 1.5f);
			var leftRect = new RectangleF(-1, padding + 0, diffSymbolSize, lineSize.Height + 1.5f);
			gr.DrawRectangle(pen, leftRect.X, leftRect.Y, leftRect.Width, leftRect.Height);
			var p1 = ConnectPoint(leftRect, true);

			var rightRect = new RectangleF(pnDifference.Width - diffSymbolSize, padding + 0, diffSymbolSize,
				lineSize.Height + 1.5f);
			gr.DrawRectangle(pen, rightRect.X, rightRect.Y, rightRect.Width, rightRect.Height);
			var p2 = ConnectPoint(rightRect, false);

			gr.DrawLine(pen, p1, p2);
		}
	}
}
