/*
 * Renders text columns. GetText reads the cell's string through the control's View and, when a
 * formatter and case option are set, passes it through FormatWord. MeasureWidth and Draw both use
 * that same text and the font given at construction, so the measured width matches what is
 * painted.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System.Windows.Forms;
    using System.Drawing;
    using Devart.SytaTor.CodeDom;

    internal class TreeLabelControl : TreeCellControl
    {
        private Color foreColor;
        private Color selectionForeColor;
        private Font font;
        private ICodeFormatter formatter;
        private string textCaseOption;

        public TreeLabelControl(Color foreColor, Color selectionForeColor, Font font)
        {
            this.foreColor = foreColor;
            this.selectionForeColor = selectionForeColor;
            this.font = font;
        }

        /// <summary>
        /// The text is shown in the case that the formatter's option names (022's views:
        /// "TextCase_Keyword", ...); an empty option leaves it as it is.
        /// </summary>
        public TreeLabelControl(Color foreColor, Color selectionForeColor, Font font, ICodeFormatter formatter, string textCaseOption)
            : this(foreColor, selectionForeColor, font)
        {
            this.formatter = formatter;
            this.textCaseOption = textCaseOption;
        }

        /// <summary>
        /// Width and height both come from PaintUtils with the stored font, and Draw uses the
        /// height for vertical centring.
        /// </summary>
        private Size MeasureString(Graphics g, string text)
        {
            return PaintUtils.MeasureText(g, text, font);
        }
        
        private string GetText(TreeCellArgs a)
        {
            string text = (string)a.Control.View.GetValue<string>(a.Row.Item, a.Column);
            // The formatter is skipped when it is null, when the option is null or empty, or when
            // the text is null or empty, so those values reach MeasureString unchanged.
            return formatter == null || string.IsNullOrEmpty(textCaseOption) || string.IsNullOrEmpty(text) ? text : formatter.FormatWord(text, textCaseOption);
        }

        public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs)
        {
            string text = GetText(cellArgs);
            return MeasureString(g, text).Width;
        }

        public override void Draw(DrawCellArgs args)
        {
            TreeTableControl tree = args.Control;            
            string text = GetText(args);
            Size sz = MeasureString(args.Graphics, text);
            Point drawPt = GetDrawPoint(args.ClipRectangle, sz.Width, sz.Height);
            // Only the vertical position comes from centring. The rectangle keeps the clip's full
            // width from its left edge and runs from drawPt.Y to the bottom, so the text is
            // left-aligned and vertically centred.
            Rectangle rect = Rectangle.FromLTRB(args.ClipRectangle.Left, drawPt.Y,
                args.ClipRectangle.Right, args.ClipRectangle.Bottom);
            // The selection colour applies only when the row is selected and the control's
            // SelectionActive is true, so a selected row in an inactive control keeps the normal
            // colour.
            Color color = args.IsRowSelected && tree.SelectionActive ? 
                selectionForeColor : foreColor;
            // EndEllipsis cuts text that is wider than the rectangle and ends it with an ellipsis.
            PaintUtils.DrawString(args.Graphics, text, font, rect, color, TextFormatFlags.EndEllipsis);
        }
    }
}
