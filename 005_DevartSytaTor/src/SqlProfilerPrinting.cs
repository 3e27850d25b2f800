/*
 * Shows a print preview of an IPrintable component, with an optional bold marginal header and a
 * report header made of a bold name followed by a value that wraps. Set the texts and TabSize
 * before calling ShowPrintPreview, because the two header handlers read them while the document is
 * being built. After the preview, the link and its printing system are disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraPrintingLinks;
using Devart.Shell;

namespace Devart.SytaTor
{
	public class SqlProfilerPrinting
	{
		private IPrintable _printable;
		private string _marginal;
		
		private string _repName;
		private string _repValue;

		private PrintableComponentLink _PrintableComponentLink;
		/// <summary>
		/// Number of spaces that replace each tab in the report value; the default is 4 and the
		/// setter rejects negative values.
		/// </summary>
		private int _tabSize = 4;

		public SqlProfilerPrinting(IPrintable component)
		{
			_printable = component;

			PrintingSystem ps = new PrintingSystem();
			_PrintableComponentLink = new PrintableComponentLink(ps);

			_PrintableComponentLink.Component = component;
			_PrintableComponentLink.CreateMarginalHeaderArea += _printableComponentLink_CreateMarginalHeaderArea;
			_PrintableComponentLink.CreateReportHeaderArea += _printableComponentLink_CreateReportHeaderArea;
		}

		public int TabSize
		{
			get { return _tabSize; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("TabSize", "Parameter can't be less then 0'");
				}
				
				_tabSize = value;
			}
		}

		public void SetMarginalText(string marginalText)
		{
			_marginal = marginalText;
		}

		public void SetReportText(string name, string value)
		{
			_repName = name;
			_repValue = value;
		}

		public void ShowPrintPreview()
		{
			try
			{
				_PrintableComponentLink.CreateDocument();
				_PrintableComponentLink.ShowPreviewDialog();
			}
			finally
			{
				// The printing system is read before the link is disposed, so it can still be
				// disposed afterwards.
				IDisposable ps = _PrintableComponentLink.PrintingSystem;
				_PrintableComponentLink.Dispose();
				if (ps != null)
				{
					ps.Dispose();
				}
			}
		}

		private void _printableComponentLink_CreateMarginalHeaderArea(object sender, CreateAreaEventArgs e)
		{
			if (!string.IsNullOrEmpty(_marginal))
			{
				e.Graph.Font = VisualStyleConstants.FontUIBold;
				
				// The marginal text is drawn 50 units from the top, in a band that spans the full
				// page width and is 100 units tall.
				RectangleF bounds = new RectangleF(0.0F, 50.0f, e.Graph.ClientPageSize.Width, 100.0f);
				e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Near);
				e.Graph.DrawString(_marginal, Color.Black, bounds, 0);
			}
		}

		private void _printableComponentLink_CreateReportHeaderArea(object sender, CreateAreaEventArgs e)
		{
			// Left edge for the value: 0 when there is no name, otherwise the right edge of the
			// drawn name.
			float maxX = 0;
			if (!string.IsNullOrEmpty(_repName))
			{
				e.Graph.Font = VisualStyleConstants.FontUIBold;
				SizeF repNameSize = e.Graph.MeasureString(_repName);
				RectangleF repNameBounds = new RectangleF(new PointF(0, 0), repNameSize);

				e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Near);
				e.Graph.DrawString(_repName, Color.Black, repNameBounds, 0);

				maxX = repNameBounds.Right;
			}

			if (!string.IsNullOrEmpty(_repValue))
			{
				// For example, a page width of 600 with a name 120 wide leaves 480 for the value,
				// and the value wraps at Math.Floor of that width.
				float width = e.Graph.ClientPageSize.Width - maxX;
				e.Graph.Font = VisualStyleConstants.FontUI;

				string tabSpaces = "".PadLeft(_tabSize, ' ');
				// The expanded text is written back into _repValue, so a later header pass works
				// on the already expanded value; "a\tb" with TabSize 4 becomes "a    b".
				_repValue = _repValue.Replace("\t", tabSpaces);

				SizeF repValueSize = e.Graph.MeasureString(_repValue, (int)Math.Floor(width));
				RectangleF repValueBounds = new RectangleF(new PointF(maxX, 0), repValueSize);

				e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Near);
				e.Graph.DrawString(_repValue, Color.Black, repValueBounds, 0);
			}
 		}

	}
	
}
