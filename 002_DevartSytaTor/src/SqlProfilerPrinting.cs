/*
 * Prints a printable component through a DevExpress PrintableComponentLink and shows the result in
 * a preview. It adds an optional marginal header line and a report header made of a bold name
 * followed by a value. The constructor creates the printing system and the link and subscribes two
 * header handlers. SetMarginalText and SetReportText only store strings, which the handlers read
 * when ShowPrintPreview calls CreateDocument, so the setters must be called before the preview.
 * Dispose releases the link and its printing system.
 */
using System;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor
{
    public class SqlProfilerPrinting : IDisposable
    {
        private IPrintable component;
	    /// <summary>
	    /// Spaces per tab in the report value; defaults to 4.
	    /// </summary>
	    private int tabSize = 4;

	    private string marginalText;
	    private string reportTextName;
	    private string reportTextValue;

	    /// <summary>
	    /// Set to null by Dispose.
	    /// </summary>
	    PrintableComponentLink link;

        public SqlProfilerPrinting(IPrintable component)
        {
		    this.component = component;

            PrintingSystem system = new PrintingSystem();

		    link = new PrintableComponentLink(system);
            link.Component = component;
            // Both handlers run during CreateDocument and draw with whatever strings are stored at
            // that moment.
            link.CreateMarginalHeaderArea += new CreateAreaEventHandler(link_CreateMarginalHeaderArea);
		    link.CreateReportHeaderArea += new CreateAreaEventHandler(link_CreateReportHeaderArea);
	    }

        /// <summary>
        /// Gets or sets the number of spaces used seplace tab symbol.
        /// </summary>
        public int TabSize
        {
            get 
            { 
                return this.tabSize; 
            }
            set 
            {
                // Zero is allowed and makes tabs disappear from the report value.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("TabSize", "Parameter can't be less then 0'");
                
                this.tabSize = value; 
            }
        }

        /// <summary>Sets the specified string to be painted in the marginal header.</summary>
        /// <param name="marginalText">The string to be painted in the marginal header.</param>
        public void SetMarginalText(string marginalText)
        {
            this.marginalText = marginalText;
        }

        /// <summary>Sets the specified string to be painted in the report header.</summary>
        /// <param name="value">The string to be painted in the report header.</param>
        public void SetReportText(string name, string value)
        {
            this.reportTextName = name;
            this.reportTextValue = value;
        }

        ///<summary> 
        /// Creates and opens print preview window.
        ///</summary>
        public void ShowPrintPreview()
        {
            // Builds the pages, which raises the header area events.
            link.CreateDocument();
	        link.ShowPreviewDialog();
        }

        /// <summary>
        /// Releases the link and its printing system.
        /// </summary>
        public void Dispose()
        {
            if (link == null)
                return;

            // Read before the link is disposed so that the printing system can still be disposed
            // after it.
            IDisposable system = link.PrintingSystem;
            link.Dispose();
            if (system != null)
                system.Dispose();
            // Lets a second Dispose call return early.
            link = null;
        }

        void link_CreateMarginalHeaderArea(object sender, CreateAreaEventArgs e)
        {
            if (!String.IsNullOrEmpty(marginalText))
            {
                e.Graph.Font = VisualStyleConstants.FontUIBold;

                // Starts 50 units down the page, spans the full client width and is 100 units
                // high.
                RectangleF rect = new RectangleF(0, 50, e.Graph.ClientPageSize.Width, 100);
                e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Near);
                e.Graph.DrawString(marginalText, Color.Black, rect, BorderSide.None);
            }
        }

        void link_CreateReportHeaderArea(object sender, CreateAreaEventArgs e)
        {
            // Stays 0 when there is no name, so the value then starts at the left edge.
            float nameRight = 0;

            if (!String.IsNullOrEmpty(this.reportTextName))
            {
                e.Graph.Font = VisualStyleConstants.FontUIBold;

                SizeF nameSize = e.Graph.MeasureString(this.reportTextName);
                RectangleF nameRect = new RectangleF(new PointF(0, 0), nameSize);

                e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Near);
                e.Graph.DrawString(this.reportTextName, Color.Black, nameRect, BorderSide.None);
                nameRight = nameRect.Right;
            }

            if (!String.IsNullOrEmpty(this.reportTextValue))
            {
                // Width left for the value; for example, a page 600 wide minus a name ending at
                // 120 leaves 480.
                float availableWidth = e.Graph.ClientPageSize.Width - nameRight;

                e.Graph.Font = VisualStyleConstants.FontUI;

                // With TabSize 4, "a\tb" becomes "a    b".
                String tabReplacer = "".PadLeft(this.tabSize, ' ');
                // The replaced text is stored back in the field, so a later CreateDocument finds
                // no tabs left to replace.
                this.reportTextValue = this.reportTextValue.Replace("\t", tabReplacer);

                // The width limit is rounded down to an integer, so the text wraps within it and
                // its height grows as needed.
                SizeF valueSize = e.Graph.MeasureString(this.reportTextValue, (Int32)Math.Floor(availableWidth));
                RectangleF valueRect = new RectangleF(new PointF(nameRight, 0), valueSize);

                e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Near);
                e.Graph.DrawString(reportTextValue, Color.Black, valueRect, BorderSide.None);
            }
        }
    }
}
