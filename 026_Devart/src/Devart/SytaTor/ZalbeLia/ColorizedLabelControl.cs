/*
 * Draws a tree-grid cell whose value is an array of coloured text fragments, placing each fragment
 * right after the previous one in its own colour. Both measuring and drawing read the fragments
 * from the grid view for the cell's row item and column. Each fragment's text passes through the
 * optional case formatter before it is measured or drawn. When the control was built with a
 * selection colour, a selected row in an active selection is drawn as one string in that colour.
 */
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia {
    internal class ColorizedLabelControl : TreeCellControl {
        /// <summary>
        /// Used only when HasSelectionEffect is true; the constructors that take no selection
        /// colour leave it at its default.
        /// </summary>
        private Color selectionForeColor;
        private Font font;
        /// <summary>
        /// Only the constructors that receive a selection colour set this to true, so the
        /// single-colour selected look is an opt-in.
        /// </summary>
        private bool HasSelectionEffect;
        /// <summary>
        /// Together with textCaseOption this is set only by the overloads that take a formatter;
        /// with either missing, ApplyCase returns text unchanged.
        /// </summary>
        private ICodeFormatter formatter;
        private string textCaseOption;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ColorizedLabelControl(Color selectionForeColor, Font font) : this(font) {
            this.selectionForeColor = selectionForeColor;
            this.HasSelectionEffect = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ColorizedLabelControl(Font font) {
            this.font = font;
            this.HasSelectionEffect = false;
        }

        /// <summary>
        /// The fragments are shown in the case that the formatter's option names (022's views:
        /// "TextCase_DataType"); an empty option leaves them as they are.
        /// </summary>
        public ColorizedLabelControl(Color selectionForeColor, Font font, ICodeFormatter formatter, string textCaseOption) : this(selectionForeColor, font) {
            this.formatter = formatter;
            this.textCaseOption = textCaseOption;
        }

        /// <summary>
        /// The same as the four-argument overload but without a selection colour, so selected rows
        /// keep their per-fragment colours.
        /// </summary>
        public ColorizedLabelControl(Font font, ICodeFormatter formatter, string textCaseOption) : this(font) {
            this.formatter = formatter;
            this.textCaseOption = textCaseOption;
        }

        private string ApplyCase(string text) {
            // Returns the text untouched when there is no formatter, no case option or no text, so
            // FormatWord is only ever called with a non-empty word and option.
            return formatter == null || string.IsNullOrEmpty(textCaseOption) || string.IsNullOrEmpty(text) ? text : formatter.FormatWord(text, textCaseOption);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TextColor[] GetColoredText(TreeCellArgs cellArgs) {
            // The cell value is expected to be a TextColor array; both width measuring and drawing
            // go through here, so they see the same fragments.
            return cellArgs.Control.View.GetValue<TextColor[]>(cellArgs.Row.Item, cellArgs.Column);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPlainText(TreeCellArgs cellArgs) {
            StringBuilder sb = new StringBuilder();
            TextColor[] textColors = GetColoredText(cellArgs);
            for (int i = 0; i < textColors.Length; i++) {
                // Case is applied per fragment, in the same way Draw does, so the measured width
                // matches what is painted.
                sb.Append(ApplyCase(textColors[i].Text));
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Size GetPlainTextSize(Graphics g, string text) {
            return PaintUtils.MeasureText(g, text, font);
        }

        /// <summary>
        /// Override this method to determine how big the cell will be when the grid needs to show it as a normal cell
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs) {
            // The width is measured on the concatenated, case-adjusted text in a single call, not
            // as a sum of per-fragment widths.
            return GetPlainTextSize(g, GetPlainText(cellArgs)).Width;
        }

        /// <summary>
        /// Override this method to allow your control to draw itself.
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Draw(DrawCellArgs args) {            
            TreeTableControl control = args.Control;
            string text = GetPlainText(args);
            Size textSize = GetPlainTextSize(args.Graphics, text);
            Point labelDrawPoint = GetDrawPoint(args.ClipRectangle, textSize.Width, textSize.Height);
            // The label area spans the full clip width and runs from the computed text top down to
            // the clip bottom.
            Rectangle labelRectangle = Rectangle.FromLTRB(args.ClipRectangle.Left, labelDrawPoint.Y, args.ClipRectangle.Right, args.ClipRectangle.Bottom);
            // All three conditions must hold; otherwise the row is drawn in the fragments' own
            // colours even when it is selected.
            if (args.IsRowSelected && control.SelectionActive && HasSelectionEffect) {
                // The whole text is drawn in one colour and the method returns, so the fragment
                // loop below is skipped.
                PaintUtils.DrawString(args.Graphics, text, font, labelRectangle, selectionForeColor, TextFormatFlags.EndEllipsis);
                return;
            }
            foreach(var part in GetColoredText(args)) {
                PaintUtils.DrawString(args.Graphics, ApplyCase(part.Text), font, labelRectangle, part.ForeColor, TextFormatFlags.EndEllipsis);
                // The width is measured on the same case-adjusted text that was just drawn, so the
                // next fragment starts where this one ends.
                int partWidth = GetPlainTextSize(args.Graphics, ApplyCase(part.Text)).Width;
                // Shifts the area right and narrows it by the fragment width: at X 10 and width
                // 200, a 30-pixel fragment leaves X 40 and width 170 for the next one, and
                // EndEllipsis trims whatever overflows the space left.
                labelRectangle = new Rectangle(labelRectangle.X + partWidth, labelRectangle.Y, labelRectangle.Width - partWidth, labelRectangle.Height);
            }
        }
    }
}
