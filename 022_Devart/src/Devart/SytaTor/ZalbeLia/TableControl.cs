/*
 * Lays out and paints a table of rows made of image and text cells, sizing the control to fit
 * them. Setting DataSource rebuilds _rows, which holds one list of cell rectangles per data row.
 * Each such list starts with a row-icon cell, then gets an optional image cell and a measured text
 * cell for each source cell; separator rows get a single cell 5 pixels high. Column widths are
 * then aligned across rows, and the control Size is taken from the last row's bottom and the
 * fullest row's right edge. OnPaint walks the data rows and _rows together by index, so the layout
 * must be rebuilt through the setter whenever the rows change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.Shell.Common;
using Devart.Shell.Core.Extensions;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Drawing;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.DPI;
using Wintellect.PowerCollections;
using TextFormatFlags = System.Windows.Forms.TextFormatFlags;

namespace Devart.SytaTor.ZalbeLia
{
	public class TableControl : DXtraUserControl
	{
		/// <summary>
		/// Left is the gap before each following column; Right is added on top only for cells not
		/// marked proportional, so after alignment the next column starts at the widest cell's
		/// Right + 15, or + 5 for text that follows an image.
		/// </summary>
		private static readonly Padding CellPadding = new Padding(5, 0, 10, 0);
		private static readonly Padding RowPadding = new Padding(0, 0, 0, 2);
		/// <summary>
		/// Cell rectangles per data row, at the same index as in _dataSource.
		/// </summary>
		private readonly List<List<CellData>> _rows = new List<List<CellData>>();
		private List<Row> _dataSource;
		private IContainer components;

		public TableControl()
		{
			AutoSize = false;
			InitializeComponent();
		}

		public List<Row> DataSource
		{
			get { return _dataSource; }
			set
			{
				_dataSource = value;
				AdjustLayout();
			}
		}

		/// <summary>
		/// E.g. with a 16x16 icon at 100% scale and Font.Height 13, rowHeight = max(16, 13) + 0 + 2
		/// = 18, while a separator advances Y by 5 + 2 = 7; empty data clears _rows and keeps the
		/// current size.
		/// </summary>
		private void AdjustLayout()
		{
			_rows.Clear();
			if (_dataSource == null || _dataSource.Count == 0)
				return;

			var nextLocation = new Point(Padding.Left + RowPadding.Left, Padding.Top + RowPadding.Top);
			var rowHeight = Math.Max(ScaleDPI.ScaleVertical(ImageResource.Size_16x16.Height), Font.Height) +
		                           RowPadding.Top + RowPadding.Bottom;
			var maxColumns = 0;
			foreach (var source in _dataSource)
			{
				if (source.RowType == RowType.Separator)
				{
					var rect = new Rectangle(nextLocation, new Size(0, 5));
					_rows.Add(new List<CellData>() {new CellData(rect)});
					nextLocation.Y += rect.Height + RowPadding.Top + RowPadding.Bottom;
				} 
				else
				{
					var cells = AdjustRow(source, nextLocation);
					if (maxColumns < cells.Count)
						maxColumns = cells.Count;
					_rows.Add(cells);

					nextLocation.Y += rowHeight;
				}
			}
			AdjustColumnWidth(maxColumns);
			UpdateControlSize();
		}

		/// <summary>
		/// For each inner column from 1 to columnCount - 2, every cell in that column takes the
		/// widest cell's width, and the next cell in each row moves to start after it. E.g. widths
		/// 40 and 60 at Left 21 both become 60, and the next cell starts at 81 + 15 = 96, or 86 if
		/// proportional.
		/// </summary>
		private void AdjustColumnWidth(int columnCount)
		{
			for (int column = 1; column < columnCount - 1; column++)
			{
				// Rows with more than column cells; separators have one cell, so they never take
				// part.
				var rowIndices = Algorithms.FindIndicesWhere(_rows, row => row.Count > column);
				// find index of widest row to copy left position from
				var indexCopyFrom = Algorithms.Maximum(rowIndices,
					(index1, index2) => _rows[index1][column].Width.CompareTo(_rows[index2][column].Width));
				var rowCopyFrom = _rows[indexCopyFrom][column];
				var x = rowCopyFrom.Right + CellPadding.Left + CellPadding.Right;
				var xProportional = rowCopyFrom.Right + CellPadding.Left;

				// apply new position for column for each row that contain it 
				Algorithms.ForEach(rowIndices,
					rowIndex =>
					{
						var cell = _rows[rowIndex][column];
						cell.Width = rowCopyFrom.Width;
						_rows[rowIndex][column] = cell;

						var nextColumn = column + 1;
						if (_rows[rowIndex].Count > nextColumn)
						{
							cell = _rows[rowIndex][nextColumn];
							cell.Left = cell.IsProportionalWidth ? xProportional : x;
							_rows[rowIndex][nextColumn] = cell;
						}
					});
			}
		}

		private void UpdateControlSize()
		{
			// The fullest row has the most cells; between rows with equal counts, the one whose
			// last cell is wider wins.
			var columns = Algorithms.Maximum(_rows, (lhs, rhs) =>
				{
					var count = lhs.Count - rhs.Count;
					return count != 0 ? count : lhs[lhs.Count - 1].Width - rhs[lhs.Count - 1].Width;
				});

			var bottomRow = _rows[_rows.Count - 1];
			var height = bottomRow[bottomRow.Count - 1].Bottom;
			var width = columns[columns.Count - 1].Right;
			Size = new Size(width + Padding.Right, height + Padding.Bottom);
		}

		/// <summary>
		/// Returns the icon cell, then for each source cell an image cell when it has a non-empty
		/// image, followed by its text cell.
		/// </summary>
		private List<CellData> AdjustRow(Row row, Point initial)
		{
			TextFormatFlags tff = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
			var result = new List<CellData>();

			var nextRectangle = new CellData(initial.X, initial.Y, ScaleDPI.ScaleHorizontal(ImageResource.Size_16x16.Width),
				Math.Max(ScaleDPI.ScaleVertical(ImageResource.Size_16x16.Height), Font.Height));
			result.Add(nextRectangle);

			// Together with the Width added in the loop, this places the first cell 5 pixels right
			// of the icon.
			nextRectangle.Left = nextRectangle.Left + CellPadding.Left;

			using (var graphics = CreateGraphics())
			{
				foreach (var cell in row.Cells)
				{
					// Only a text cell that directly follows an image cell is marked proportional,
					// which gives it the smaller gap in AdjustColumnWidth.
					nextRectangle.IsProportionalWidth = false;
					if (cell.Image != null && cell.Image != ImageResource.Empty)
						// __ Image cell should have no padding from left side
						// relative to previous element, as images may have their own
						// left paddings. As result, we cannot use vertical lines to 
						// precisely align elements.
						// So we split element into two sub elements. First - image,
						// second - text.
					{
						nextRectangle.Left = nextRectangle.Left + nextRectangle.Width;
						nextRectangle.Top = initial.Y;
						nextRectangle.Size = new Size(ScaleDPI.ScaleHorizontal(cell.Image.Size.Width), nextRectangle.Height);
						result.Add(nextRectangle);
						nextRectangle.IsProportionalWidth = true;
					}
					nextRectangle.Left = nextRectangle.Left + nextRectangle.Width;
					nextRectangle.Top = initial.Y;
					// Text width is measured with the same flags DrawRow uses, so the drawn text
					// fits the measured cell; with no width bound (Mono wraps at the bound it is given).
					nextRectangle.Size = new Size(TextRenderer.MeasureText(graphics, cell.Text, Font, new Size(short.MaxValue, nextRectangle.Height), tff).Width,
						nextRectangle.Height);
					result.Add(nextRectangle);
				}
			}

			return result;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_dataSource == null || _dataSource.Count == 0)
			{
				base.OnPaint(e);
				return;
			}

			var g = e.Graphics;
			for (var rowIndex = 0; rowIndex < _dataSource.Count; rowIndex++)
			{
				var row = _dataSource[rowIndex];
				var cells = _rows[rowIndex];
				if (row.RowType == RowType.Separator)
					continue;
				DrawRow(g, row, cells);
			}
		}

		/// <summary>
		/// cells[0] holds the row icon; i steps over one extra cell whenever a cell has an image,
		/// matching the image-then-text split made in AdjustRow.
		/// </summary>
		private void DrawRow(Graphics g, Row row, List<CellData> cells)
		{
			var declarationImage = CombineDeclarationImage(row.Image, row.Overlay, ScaleDPI);
			if (declarationImage != null)
				g.DrawImage(declarationImage, cells[0].Rectangle);

			var i = 1;
			foreach (var cell in row.Cells)
			{
				var cellData = cells[i++];
				var image = CombineDeclarationImage(cell.Image, null, ScaleDPI);
				if (image != null)
				{
					g.DrawImage(image, cellData.Rectangle);
					cellData = cells[i++];
				}

				// Color.Empty on a cell means the control's ForeColor is used.
				TextRenderer.DrawText(
					g, cell.Text, Font, cellData.Rectangle, cell.ForeColor == Color.Empty ? ForeColor : cell.ForeColor,
					TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
			}
		}

		/// <summary>
		/// Returns null when there is no base bitmap; otherwise the overlay, if any, is placed at
		/// the bottom right of the base.
		/// </summary>
		public static Image CombineDeclarationImage(ImageResource? image, ImageResource? overlay, ScaleHelper scaleHelper)
		{
			var backgroundImage = image?.GetBitmap(scaleHelper.ScaleHorizontal, scaleHelper.ScaleVertical);

			if (backgroundImage == null)
				return null;
			
			var overlayImage = overlay?.GetBitmap(scaleHelper.ScaleHorizontal, scaleHelper.ScaleVertical);
			backgroundImage = overlayImage != null ? backgroundImage.AddOverlay(
				overlayImage, OverlayPosition.BottomRight) : backgroundImage;
			return backgroundImage;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Name = "TableControl";
			Size = new Size(410, 377);
			ResumeLayout(false);
		}

		#endregion
		/// <summary>
		/// Being a struct, a CellData read from a list is a copy, so changes must be written back
		/// into the list, as AdjustColumnWidth does.
		/// </summary>
		private struct CellData
		{
			private int _left;
			private int _top;
			private int _width;
			private int _height;
			/// <summary>
			/// Indicates that width of cell depends on other cells width
			/// </summary>
			private bool _isProportionalWidth;

			/// <summary>
			/// Used for separator rows, which are never marked proportional.
			/// </summary>
			public CellData(Rectangle rectangle) : this()
			{
				Left = rectangle.X;
				Top = rectangle.Y;
				Width = rectangle.Width;
				Height = rectangle.Height;
				IsProportionalWidth = false;
			}
			public CellData(int left, int top, int width, int height, bool isProportionalWidth = false) : this()
			{
				Left = left;
				Top = top;
				Width = width;
				Height = height;
				IsProportionalWidth = isProportionalWidth;
			}

			public int Left
			{
				get { return _left; }
				set { _left = value; }
			}

			public int Top
			{
				get { return _top; }
				set { _top = value; }
			}

			public int Width
			{
				get { return _width; }
				set { _width = value; }
			}

			public int Height
			{
				get { return _height; }
				set { _height = value; }
			}

			public bool IsProportionalWidth
			{
				get { return _isProportionalWidth; }
				set { _isProportionalWidth = value; }
			}

			public int Right
			{
				get { return Left + Width; }
			}

			public int Bottom
			{
				get { return Top + Height; }
			}

			public Size Size
			{
				get { return new Size(Width, Height); }
				set
				{
					Width = value.Width;
					Height = value.Height;
				}
			}

			public Rectangle Rectangle
			{
				get { return new Rectangle(Left, Top, Width, Height); }
			}
		}
	}
}
