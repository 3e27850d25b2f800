/*
 * Lays out and paints a grid of rows, each an icon slot followed by text cells, and sizes the
 * control to fit. Assigning DataSource drives the whole layout. CalculateRowRects measures each
 * row, AlignColumns gives each middle column its widest width and moves the next column after it,
 * and UpdateSize sets Size from the result. The rectangles are kept in cellRects, one list per row
 * in data order, and OnPaint and DrawRow only draw from that cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	public class TableControl : UserControl
	{
		private List<Row> dataSource;

		private IImageRepository imageRepository;

		private IContainer components;

		/// <summary>
		/// Left is the gap between the icon slot and the first text cell; Left plus Right (15 by
		/// default) is the gap AlignColumns leaves after each widened column.
		/// </summary>
		public Padding columnMargin = new Padding(5, 0, 10, 0);

		/// <summary>
		/// Left and Top offset the first row inside the padding; Top plus Bottom is added to every
		/// row's pitch and to the space a separator takes.
		/// </summary>
		public Padding rowMargin = new Padding(0, 0, 0, 2);

		/// <summary>
		/// Entry i holds row i's rectangles: index 0 is the icon slot and index j+1 is cell j,
		/// while a separator row holds one zero-width rectangle 5 pixels high. OnPaint indexes this
		/// by row number, so it must be rebuilt whenever the data changes.
		/// </summary>
		private List<List<Rectangle>> cellRects = new List<List<Rectangle>>();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public TableControl()
		{
			InitializeComponent();
			imageRepository = ServiceManager.Images;
		}

		public List<Row> DataSource
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return dataSource;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				dataSource = value;
				// Layout uses the Font and Padding in effect at this moment; changing them later
				// does not re-measure until DataSource is assigned again.
				CalculateLayout();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CalculateLayout()
		{
			cellRects.Clear();
			// With no rows the cache stays empty and the control keeps its previous size.
			if (dataSource == null || dataSource.Count == 0)
			{
				return;
			}
			Point point = new Point(
				base.Padding.Left + rowMargin.Left,
				base.Padding.Top + rowMargin.Top);
			// Row pitch, e.g. a 16-pixel icon, a 13-pixel font and the default margins give
			// max(16, 13) + 0 + 2 = 18.
			int num = Math.Max(imageRepository.ImageSize.Height, base.Font.Height) + rowMargin.Top + rowMargin.Bottom;
			int num2 = 0;
			for (int i = 0; i < dataSource.Count; i++)
			{
				Row row = dataSource[i];
				if (row.RowType == RowType.Separator)
				{
					Rectangle item = new Rectangle(point, new Size(0, 5));
					cellRects.Add(new List<Rectangle> { item });
					// With default margins a separator advances Y by 5 + 0 + 2 = 7 and is never
					// drawn, leaving a blank gap.
					point.Y += item.Height + rowMargin.Top + rowMargin.Bottom;
					continue;
				}
				List<Rectangle> list = CalculateRowRects(row, point);
				if (num2 < list.Count)
				{
					num2 = list.Count;
				}
				cellRects.Add(list);
				point.Y += num;
			}
			AlignColumns(num2);
			UpdateSize();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AlignColumns(int maxColumnsInRow)
		{
			// columnIndex is shared by both delegates and the loop, so the delegates always read
			// the column being aligned now.
			int columnIndex = 1;
			Comparison<int> comparison = delegate(int index1, int index2)
			{
				Rectangle rectangle = cellRects[index1][columnIndex];
				int width = rectangle.Width;
				return width.CompareTo(cellRects[index2][columnIndex].Width);
			};
			Predicate<List<Rectangle>> predicate = (List<Rectangle> row) => row.Count > columnIndex;
			// Columns 1 through the second-to-last are aligned, and the last keeps each row's
			// measured width. Rows lacking a column, separators included, are skipped by the
			// predicate, and with one text cell the loop never runs.
			for (columnIndex = 1; columnIndex < maxColumnsInRow - 1; columnIndex++)
			{
				IEnumerable<int> enumerable = Algorithms.FindIndicesWhere(cellRects, predicate);
				int index = Algorithms.Maximum(enumerable, comparison);
				Rectangle maxColumnRect = cellRects[index][columnIndex];
				// Example: a column at x 27 whose widest cell is 60 wide puts the next column at
				// 27 + 60 + 5 + 10 = 102 in every row that has it.
				int nextColumnX = maxColumnRect.Left + maxColumnRect.Width + columnMargin.Left + columnMargin.Right;
				Algorithms.ForEach(
					enumerable,
					delegate(int rowIndex)
					{
						Rectangle rectangle = cellRects[rowIndex][columnIndex];
						rectangle.Width = maxColumnRect.Width;
						cellRects[rowIndex][columnIndex] = rectangle;
						int num = columnIndex + 1;
						if (cellRects[rowIndex].Count > num)
						{
							rectangle = cellRects[rowIndex][num];
							rectangle.X = nextColumnX;
							cellRects[rowIndex][num] = rectangle;
						}
					});
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateSize()
		{
			// Takes the row with the most rectangles, ties broken by the width of its last one,
			// and uses that last right edge as the content width.
			List<Rectangle> list = Algorithms.Maximum(
				cellRects,
				(List<Rectangle> lhs, List<Rectangle> rhs) => lhs.Count != rhs.Count
						? (lhs.Count - rhs.Count)
						: (lhs[lhs.Count - 1].Width - rhs[lhs.Count - 1].Width));
			List<Rectangle> list2 = cellRects[cellRects.Count - 1];
			int bottom = list2[list2.Count - 1].Bottom;
			int right = list[list.Count - 1].Right;
			base.Size = new Size(right + base.Padding.Right, bottom + base.Padding.Bottom);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private List<Rectangle> CalculateRowRects(Row row, Point loc)
		{
			TextFormatFlags textFormatFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
			List<Rectangle> list = new List<Rectangle>();
			// The icon slot is added even when the row has no image, so cell j always sits at
			// index j + 1.
			Rectangle rectangle = new Rectangle(
				loc.X,
				loc.Y,
				imageRepository.ImageSize.Width,
				Math.Max(imageRepository.ImageSize.Height, base.Font.Height));
			list.Add(rectangle);
			rectangle.X += columnMargin.Left;
			using (Graphics graphics = base.CreateGraphics())
			{
				for (int i = 0; i < row.Cells.Count; i++)
				{
					Cell cell = row.Cells[i];
					// Cells are packed edge to edge here; the gaps between text columns come from
					// AlignColumns.
					rectangle.X += rectangle.Width;
					rectangle.Size = new Size(TextRenderer.MeasureText(graphics, cell.Text, base.Font, rectangle.Size, textFormatFlags).Width, rectangle.Height);
					list.Add(rectangle);
				}
			}
			return list;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnPaint(PaintEventArgs e)
		{
			if (dataSource == null || dataSource.Count == 0)
			{
				base.OnPaint(e);
				return;
			}
			Graphics graphics = e.Graphics;
			for (int i = 0; i < dataSource.Count; i++)
			{
				Row row = dataSource[i];
				List<Rectangle> columnDisplayRects = cellRects[i];
				if (row.RowType != RowType.Separator)
				{
					DrawRow(graphics, row, columnDisplayRects);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Image GetRowImage(Row row)
		{
			return imageRepository.GetImage(row.ImageIndex, row.OverlayIndex);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void DrawRow(Graphics graphics, Row row, List<Rectangle> columnDisplayRects)
		{
			if (row.ImageIndex >= 0)
			{
				graphics.DrawImageUnscaled(GetRowImage(row), columnDisplayRects[0]);
			}
			for (int i = 0; i < row.Cells.Count; i++)
			{
				Cell cell = row.Cells[i];
				Rectangle rectangle = columnDisplayRects[i + 1];
				// Uses the same flags as CalculateRowRects so the text fits its measured
				// rectangle; a cell color of Color.Empty falls back to the control's ForeColor.
				TextRenderer.DrawText(
					graphics,
					cell.Text,
					base.Font,
					rectangle,
					cell.ForeColor == Color.Empty ? base.ForeColor : cell.ForeColor,
					TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
			}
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

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			base.SuspendLayout();
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Name = "TableControl";
			base.Size = new Size(410, 377);
			base.ResumeLayout(false);
		}
	}
}
