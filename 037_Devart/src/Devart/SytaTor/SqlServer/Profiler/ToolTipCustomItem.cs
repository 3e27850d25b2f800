/*
 * A free-text tooltip item that wraps its own text with TextLineBuilder and draws each line with
 * TextRenderer. The view info measures per-character widths through FontCache, builds the lines
 * once, and caches both the lines and the resulting size. The painter reads those cached lines and
 * draws them one under another. Bounds lets the diagram container widen the item, and it sets the
 * text bounds to the same rectangle.
 */
using System;
using DevExpress.Utils;
using DevExpress.Utils.ViewInfo;
using System.Drawing;
using DevExpress.Utils.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class ToolTipCustomItem : ToolTipItem, IToolTipDiagramItem
	{
		public ToolTipCustomItem(string text)
		{
			// Empty text is rejected. With no characters the line list would be empty, and Max in
			// CalcTextSize would throw.
			if (string.IsNullOrEmpty(text))
			{
				throw new ArgumentException("text");
			}

			base.Text = text;
		}

		protected override int DefaultMaxWidth
		{
			get { return 400; }
		}

		public Rectangle Bounds
		{
			get { return base.ViewInfo.Bounds; }
			set { base.ViewInfo.Bounds = value; base.ViewInfo.TextBounds = value; }
		}

		protected override BaseToolTipItem Clone()
		{
			// The copy carries over only the text and the font settings.
			return new ToolTipCustomItem(base.Text)
				{
					Appearance = { Font = this.Appearance.Font, Options = { UseFont = this.Appearance.Options.UseFont } }
				};
		}

		protected override DevExpress.Utils.Drawing.ObjectPainter CreatePainter()
		{
			return new ToolTipCustomItemPainter();
		}

		protected override BaseToolTipItemViewInfo CreateViewInfo()
		{
			return new ToolTipCustomItemViewInfo(this);
		}
	}


	internal class ToolTipCustomItemViewInfo : ToolTipItemViewInfo
	{
		private FontCache fontCache;
        private IEnumerable<TextLine> lines;

        private Size textSize;

		public ToolTipCustomItemViewInfo(ToolTipItem item) : base(item)
		{}

        public IEnumerable<TextLine> Lines
        {
            get { return lines; }
        }

        protected override Size CalcTextSize()
		{
			// The layout is built on the first call only; every later call returns the cached
			// size.
			if (fontCache == null)
			{
                fontCache = new FontCache(base.GInfo.Graphics, base.PaintAppearance.Font);
				// The height is unbounded, so CanAddLine never stops the builder and only the
				// width limits the layout.
				Rectangle availableTextRect = new Rectangle(0, 0, CalcAvailableTextWidth(), Int32.MaxValue);
                StringFormat stringFormat = base.PaintAppearance.GetStringFormat(TextOptions.DefaultOptionsMultiLine);

				TextLineBuilder builder = new TextLineBuilder(base.PaintAppearance.FontHeight, availableTextRect);
				lines = builder.CreateLines(base.Text, fontCache.GetCharactersWidth(base.GInfo.Graphics, base.Text, stringFormat));

                int maxWidth = lines.Max(l => l.Width);
                maxWidth = maxWidth < availableTextRect.Width ? maxWidth : availableTextRect.Width;
                textSize = new Size(maxWidth, lines.Count() * fontCache.Height);
            }
			return textSize;
		}
	}

    internal class ToolTipCustomItemPainter : ToolTipItemPainter
    {
        public override void DrawText(DevExpress.Utils.ViewInfo.ToolTipItemInfoArgs e)
        {
            ToolTipCustomItemViewInfo vi = (ToolTipCustomItemViewInfo)e.ViewInfo;

            Font font = vi.PaintAppearance.Font;
            Rectangle txtbounds = vi.TextBounds;
            string text = vi.Text;

            int i = 0;
            // Each line gets a row as tall as one measured character, stacked down from the top of
            // the text bounds.
            Size charSize = TextRenderer.MeasureText("A", font);
            foreach (TextLine line in vi.Lines)
            {
                Rectangle bounds = new Rectangle(txtbounds.X, txtbounds.Y + i * charSize.Height, txtbounds.Width, charSize.Height);
                i++;
                TextRenderer.DrawText(e.Graphics, text.Substring(line.Position, line.Length), font, bounds, e.ViewInfo.PaintAppearance.GetForeColor(), (TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding));
            }
        }
    }
}
