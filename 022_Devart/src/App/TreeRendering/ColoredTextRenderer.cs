/*
 * Draws a tree cell whose item is a ColoredTextItem made of text segments, each with its own
 * colour. Width is measured on all segments joined together. Paint either draws the joined text in
 * one selection colour or draws the segments side by side in their own colours.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Devart.SytaTor.ZalbeLia;
using App.Painting;
using App.TreeModel;
using opJVG4d4GWHHRBhgmGX;
using yPLktpWva0r9d466g0;
using zaHJB6pXhqUEtaW8JZ;

namespace App.TreeRendering
{
    internal class ColoredTextRenderer : TreeNodeBase
    {
        private Color selectedColor;
        private Font font;
        private bool useSelectedColor;

        /// <summary>
        /// Chains to the font-only constructor first, so useSelectedColor is true only for
        /// renderers built with a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ColoredTextRenderer(Color selectedColor, Font font) : this(font)
        {
            this.selectedColor = selectedColor;
            useSelectedColor = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ColoredTextRenderer(Font font)
        {
            this.font = font;
            useSelectedColor = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetText(object item)
        {
            StringBuilder builder = new StringBuilder();
            // The cast throws InvalidCastException if the row item is not a ColoredTextItem.
            var colors = ((ColoredTextItem)item).TextColors;
            for (int i = 0; i < colors.Count; i++)
            {
                builder.Append(colors[i].Text);
            }
            return builder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Drawing.Size MeasureText(System.Drawing.Graphics graphics, string text)
        {
            return PaintUtils.MeasureText(graphics, text, font);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int MeasureWidth(Graphics graphics, TreeNodeContext context)
        {
            return MeasureText(graphics, GetText(context.row.Item)).Width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Paint(TreeNodePaintArgs args)
        {
            TreeViewControl tree = args.GetTree();
            string text = GetText(args.row.Item);
            System.Drawing.Size size = MeasureText(args.graphics, text);
            System.Drawing.Point location = GetTextLocation(args.bounds, size.Width, size.Height);
            // The drawing area runs from the text's vertical position down to the bottom of the
            // cell and spans its full width.
            System.Drawing.Rectangle rect = Rectangle.FromLTRB(args.bounds.Left, location.Y, args.bounds.Right, args.bounds.Bottom);
            // The single selection colour is used only for a selected row while the tree has focus
            // and a colour was given. Otherwise each segment keeps its own colour.
            if (args.isSelected && tree.HasFocus() && useSelectedColor)
            {
                PaintUtils.DrawString(args.graphics, text, font, rect, selectedColor, TextFormatFlags.EndEllipsis);
            }
            else
            {
                var colors = ((ColoredTextItem)args.row.Item).TextColors;
                for (int i = 0; i < colors.Count; i++)
                {
                    var part = colors[i];
                    PaintUtils.DrawString(args.graphics, part.Text, font, rect, part.ForeColor, TextFormatFlags.EndEllipsis);
                    int width = MeasureText(args.graphics, part.Text).Width;
                    // Each segment moves the area right by its measured width and narrows it by
                    // the same amount. In a 100-wide cell, segments 30 and 40 wide start the next
                    // segment at 30, width 70, then at 70, width 30. EndEllipsis truncates text
                    // that does not fit.
                    rect = new System.Drawing.Rectangle(rect.X + width, rect.Y, rect.Width - width, rect.Height);
                }
            }
        }
    }
}
