/*
 * Draws a scaled, centred preview of a paper page with a drop shadow, a dashed margin frame and a
 * faint grid inside the margins. Page sizes and margins are stored in millimetres, and the public
 * margin and page-size properties convert to inches when IsMetric is false. GetRealPageSize picks
 * the size for the format and orientation, and GetZoom scales it to the control. The Paint handler
 * and DrawMargins use both to place every rectangle, and each setter calls Invalidate so the next
 * paint picks up the change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using Devart.SytaTor.DataExport;

namespace Devart.SytaTor.Controls
{
	public class PagePreviewControl : UserControl
	{
		#region Enums

		private enum PageUnit
		{
			Inch,
			Millimeter
		}

		#endregion

		#region Constants

		/// <summary>
		/// Millimetre sizes, width by height in portrait; GetRealPageSize swaps them for landscape.
		/// </summary>
		private static readonly Size A4 = new Size(210, 297);
		private static readonly Size A3 = new Size(297, 420);
		private static readonly Size Executive = new Size(184, 267);
		private static readonly Size Legal = new Size(216, 356);
		private static readonly Size Letter = new Size(216, 280);

		#endregion

		#region Fields

		private PageOrientation pageOrientation;
		private PageFormat pageFormat;

		private int shadowSize = 6;
		/// <summary>
		/// This only sets how the properties read and write values; flipping it does not convert
		/// the stored margins, so 15 mm then reads as about 0.59 inches.
		/// </summary>
		private bool isMetric = true;

		private float leftMargin = 15;
		private float rightMargin = 15;
		private float topMargin = 15;
		private float bottomMargin = 15;

		#endregion

		#region Constructors

		public PagePreviewControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		public bool IsMetric
		{
			get { return this.isMetric; }
			set { this.isMetric = value; }
		}

		public PageOrientation PageOrientation
		{
			get { return this.pageOrientation; }
			set
			{
				// The margins are rotated only on a real change, because a repeated assignment
				// would otherwise move them one more side around the page. The field is set first
				// because UpdateMargins switches on the new orientation.
				bool changed = this.pageOrientation != value;
				this.pageOrientation = value;
				if (changed)
				{
					UpdateMargins();
				}
				this.Invalidate();
			}
		}

		public PageFormat PageFormat
		{
			get { return this.pageFormat; }
			set
			{
				this.pageFormat = value;
				this.Invalidate();
			}
		}

		public float LeftMargin
		{
			get
			{
				if (!this.isMetric)
				{
					return PagePreviewControl.MillimetersToInch(this.leftMargin);
				}
				else
				{
					return this.leftMargin;
				}
			}
			set
			{
				// In inch mode the value is converted before it is stored, so 1 is stored as 25.4
				// mm.
				this.leftMargin = this.isMetric ? value : PagePreviewControl.InchToMillimeters(value);
				this.Invalidate();
			}
		}

		public float RightMargin
		{
			get
			{
				if (!this.isMetric)
				{
					return PagePreviewControl.MillimetersToInch(this.rightMargin);
				}
				else
				{
					return this.rightMargin;
				}
			}
			set
			{
				this.rightMargin = this.isMetric ? value : PagePreviewControl.InchToMillimeters(value);
				this.Invalidate();
			}
		}

		public float TopMargin
		{
			get
			{
				if (!this.isMetric)
				{
					return PagePreviewControl.MillimetersToInch(this.topMargin);
				}
				else
				{
					return this.topMargin;
				}
			}
			set
			{
				this.topMargin = this.isMetric ? value : PagePreviewControl.InchToMillimeters(value);
				this.Invalidate();
			}
		}

		public float BottomMargin
		{
			get
			{
				if (!this.isMetric)
				{
					return PagePreviewControl.MillimetersToInch(this.bottomMargin);
				}
				else
				{
					return this.bottomMargin;
				}
			}
			set
			{
				this.bottomMargin = this.isMetric ? value : PagePreviewControl.InchToMillimeters(value);
				this.Invalidate();
			}
		}

		public float PageWidth
		{
			get
			{
				Size pageSize = GetRealPageSize();
				if (!this.isMetric)
				{
					return MillimetersToInch(pageSize.Width);
				}
				else
				{
					return pageSize.Width;
				}
			}
		}

		public float PageHeight
		{
			get
			{
				Size pageSize = GetRealPageSize();
				if (!this.isMetric)
				{
					return MillimetersToInch(pageSize.Height);
				}
				else
				{
					return pageSize.Height;
				}
			}
		}

		#endregion

		public static float MillimetersToInch(float millimeters)
		{
			return millimeters / (float)25.4;
		}

		public static float InchToMillimeters(float inch)
		{
			return inch * (float)25.4;
		}

		#region Methods

		/// <summary>
		/// Converts the millimetre size to pixels using GetZoom and truncation. For A4 portrait in
		/// a 178×201 control, zoom is (178 − 12) / 297 ≈ 0.559, giving a 117×166 page.
		/// </summary>
		private Size GetPageSize()
		{
			Size pageSize = GetRealPageSize();
			float zoom = GetZoom();
			pageSize.Width = (int)(pageSize.Width * zoom);
			pageSize.Height = (int)(pageSize.Height * zoom);
			return pageSize;
		}

		/// <summary>
		/// Turns the four margins one side around the page so they stay with the same paper edges.
		/// Going to landscape, right becomes top, bottom becomes right, left becomes bottom and top
		/// becomes left; going to portrait turns them the other way.
		/// </summary>
		private void UpdateMargins()
		{
			float tempTopMargin = this.topMargin;
			float tempRightMargin = this.rightMargin;
			float tempBottomMargin = this.bottomMargin;
			float tempLeftMargin = this.leftMargin;
			switch (pageOrientation)
			{
				case PageOrientation.Portrait:
					topMargin = tempLeftMargin;
					rightMargin = tempTopMargin;
					bottomMargin = tempRightMargin;
					leftMargin = tempBottomMargin;
					break;
				case PageOrientation.Landscape:
					topMargin = tempRightMargin;
					rightMargin = tempBottomMargin;
					bottomMargin = tempLeftMargin;
					leftMargin = tempTopMargin;
					break;
			}
		}

		private Size GetRealPageSize()
		{
			// A format the switch does not list leaves the size at 0×0.
			Size pageSize = new Size();

			switch (pageFormat)
			{
				case PageFormat.A3:
					pageSize = A3;
					break;
				case PageFormat.A4:
					pageSize = A4;
					break;
				case PageFormat.Executive:
					pageSize = Executive;
					break;
				case PageFormat.Legal:
					pageSize = Legal;
					break;
				case PageFormat.Letter:
					pageSize = Letter;
					break;
			}
			if (this.pageOrientation == PageOrientation.Landscape)
			{
				int temp = pageSize.Width;
				pageSize.Width = pageSize.Height;
				pageSize.Height = temp;
			}

			return pageSize;
		}

		private float GetZoom()
		{
			const int OFFSET = 12;
			Size pageSize = GetRealPageSize();
			// In landscape the size is already swapped, so Width holds the long side, and the
			// scale stays the same when the page turns. The 12 pixels leave room around the page.
			float pageHeight = (this.pageOrientation == PageOrientation.Landscape) ? pageSize.Width : pageSize.Height;
			return (Math.Min((float)this.Width, (float)this.Height) - OFFSET) / pageHeight;
		}

		private void DrawMargins(Graphics g, Rectangle pageRect)
		{
			float zoom = GetZoom();

			Rectangle marginsRect = new Rectangle(
				pageRect.Left + (int)(this.leftMargin * zoom),
				pageRect.Top + (int)(this.topMargin * zoom),
				pageRect.Width - (int)(this.rightMargin * zoom) - (int)(this.leftMargin * zoom),
				pageRect.Height - (int)(this.bottomMargin * zoom) - (int)(this.topMargin * zoom));

			using (Pen dotPen = new Pen(Color.Gray, 1))
			{
				dotPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				g.DrawRectangle(dotPen, marginsRect);
			}

			// The dashed frame is already drawn; only the grid is skipped when the margins exceed
			// the page.
			if (marginsRect.Width < 0 || marginsRect.Height < 0)
			{
				return;
			}

			const int HCELL_SIZE = 4;
			const int WCELL_SIZE = 10;

			// Lines run 10 pixels apart across and 4 down, inclusive of the count. A
			// 100-pixel-wide area gets 11 vertical lines, the last on its right edge.
			int hCount = marginsRect.Width / WCELL_SIZE;
			int vCount = marginsRect.Height / HCELL_SIZE;

			int x = marginsRect.Left;
			int y = marginsRect.Top;

			using (Pen linePen = new Pen(Color.FromArgb(20, 100, 100, 100), 1))
			{
				for (int i = 0; i <= hCount; ++i)
				{
					g.DrawLine(linePen, x, y, x, y + marginsRect.Height);
					x += WCELL_SIZE;
				}

				// x was moved by the first loop, but y is still at the top.
				x = marginsRect.Left;
				for (int i = 0; i <= vCount; ++i)
				{
					g.DrawLine(linePen, x, y, x + marginsRect.Width, y);
					y += HCELL_SIZE;
				}
			}
		}

		#endregion

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Name = "PagePreviewControl";
			this.Size = new Size(178, 201);
			this.Paint += new PaintEventHandler(this.tablePreviewControl_Paint);
			this.ResumeLayout(false);
		}

		private void tablePreviewControl_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// The rectangle starts at the origin and is centred below. The shadow copy gets the
			// same centring plus a 6-pixel shift down and right.
			Rectangle pageRect = new Rectangle(new Point(0), this.GetPageSize());

			Rectangle pageShadowRect = pageRect;
			pageShadowRect.Offset((this.Width / 2) - (pageRect.Width / 2), (this.Height / 2) - (pageRect.Height / 2));
			pageShadowRect.X += this.shadowSize;
			pageShadowRect.Y += this.shadowSize;
			// The shadow is filled first so the page covers all of it except a lower-right strip.
			using (SolidBrush shadowBrush = new SolidBrush(Color.FromKnownColor(KnownColor.ControlDark)))
			{
				g.FillRectangle(shadowBrush, pageShadowRect);
			}

			pageRect.Offset((this.Width / 2) - (pageRect.Width / 2), (this.Height / 2) - (pageRect.Height / 2));
			using (SolidBrush pageBrush = new SolidBrush(Color.White))
			{
				g.FillRectangle(pageBrush, pageRect);
			}
			using (Pen pagePen = new Pen(Color.Black))
			{
				// Inset alignment keeps the border inside the white page.
				pagePen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
				g.DrawRectangle(pagePen, pageRect);
			}

			DrawMargins(g, pageRect);
		}
	}
}
