/*
 * A title item for diagram tooltips that requires non-empty text and can take a fore color by
 * name. It draws with TextRenderer using the appearance's horizontal alignment. Like the other
 * diagram items, it exposes Bounds so the container can widen it, and it sets the text bounds too.
 */
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using System.Drawing;
using DevExpress.Utils.ViewInfo;
using System.Windows.Forms;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal class ToolTipTitleDiagramPainter : ToolTipItemPainter
    {
        public override void DrawText(DevExpress.Utils.ViewInfo.ToolTipItemInfoArgs e)
        {
            TextFormatFlags flags = (TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding);
            ToolTipTitleItemViewInfo vi = (ToolTipTitleItemViewInfo)e.ViewInfo;
            // Center and Far map to the matching TextRenderer flags; any other alignment keeps the
            // default left alignment.
            if (vi.PaintAppearance.HAlignment == DevExpress.Utils.HorzAlignment.Center)
            {
                flags |= TextFormatFlags.HorizontalCenter;
            }
            else if (vi.PaintAppearance.HAlignment == DevExpress.Utils.HorzAlignment.Far)
            {
                flags |= TextFormatFlags.Right;
            }
            TextRenderer.DrawText(e.Graphics, vi.Text, vi.PaintAppearance.Font, vi.TextBounds, vi.PaintAppearance.GetForeColor(), flags);
        }
    }

    internal class ToolTipTitleDiagram : ToolTipTitleItem, IToolTipDiagramItem
    {
        public ToolTipTitleDiagram(string text) : base()
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new System.ArgumentException("text");
            }

            Text = text;
        }

        public ToolTipTitleDiagram(string text, string foreColor)
            : this(text)
        {
            if (!string.IsNullOrEmpty(foreColor))
            {
                // The name must be a known color name for Color.FromName to produce the intended
                // color.
                this.Appearance.ForeColor = Color.FromName(foreColor);
            }
        }

        public Rectangle Bounds
        {
            get { return base.ViewInfo.Bounds; }
            set { base.ViewInfo.Bounds = value; base.ViewInfo.TextBounds = value; }
        }

        protected override BaseToolTipItem CreateInstance()
        {
            // New instances are created from the text alone, which passes the non-empty check.
            return new ToolTipTitleDiagram(Text);
        }

        protected override ObjectPainter CreatePainter()
        {
            return new ToolTipTitleDiagramPainter();
        }
    }
}
