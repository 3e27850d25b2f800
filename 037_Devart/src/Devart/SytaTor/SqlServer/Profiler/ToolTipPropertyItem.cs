/*
 * A name-and-value tooltip row. The name is drawn in bold at the left, and the value goes either
 * on the same line, aligned right, or wrapped onto lines below. The item stores the two strings
 * and creates a view info and a painter. The view info measures once, chooses the layout, and
 * caches the size and the value lines. The painter uses the name size, the bold font and the value
 * lines to draw, then draws a separator under every item except the container's last.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using System.Drawing;
using DevExpress.Utils.Text;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal class ToolTipPropertyItemViewInfo : ToolTipItemViewInfo
    {
        public ToolTipPropertyItemViewInfo(ToolTipItem item, string name, string value)
            : base(item)
        {
            this.PropertyName = name;
            this.PropertyValue = value;
        }

        public Font FontForName { get; private set; }

        public string PropertyName { get; private set; }

        public string PropertyValue { get; private set; }

        public Size PropertyNameTextSize { get; private set; }

        public System.Collections.IList PropertyValueLines { get; private set; }

        private string name;
        private string value;
        private FontCache fontCache;
        private Size textSize;

        /// <summary>
        /// Bold fonts are shared across all instances, keyed by name, size, style, unit and
        /// character set, so each distinct bold font is created once. The lock guards this shared
        /// dictionary.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, Font> boldFonts = new System.Collections.Generic.Dictionary<string, Font>();

        private static Font GetBoldFont(Font font)
        {
            string key = string.Format("{0}|{1}|{2}|{3}|{4}", font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet);
            lock (boldFonts)
            {
                Font bold;
                if (!boldFonts.TryGetValue(key, out bold))
                {
                    bold = new Font(font, FontStyle.Bold);
                    boldFonts.Add(key, bold);
                }
                return bold;
            }
        }

        protected override Size CalcTextSize()
        {
            // fontCache also serves as the computed flag: once it is set, the cached size is
            // returned.
            if (fontCache != null)
                return textSize;

            Graphics gr = base.GInfo.Graphics;
            int textWidth = CalcAvailableTextWidth();
            TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;

            Font font = base.PaintAppearance.GetFont();
            // The bold font and the character-width cache are created together on the first
            // measurement.
            if (FontForName == null)
            {
                FontForName = GetBoldFont(font);
                fontCache = new FontCache(gr, font);
            }
            Size calc = new Size(textWidth, 0);
            // The bold name is measured with word wrapping against the full available width.
            this.PropertyNameTextSize = TextRenderer.MeasureText(gr, this.PropertyName, this.FontForName, calc, flags);

            calc = new Size(textWidth - this.PropertyNameTextSize.Width, 0);
            // The value is measured in the width left after the name.
            Size tmpSize = TextRenderer.MeasureText(gr, this.PropertyValue, font, calc, flags);

            // A value taller than one font line would wrap beside the name, so it is instead laid
            // out on lines of its own below the name.
            if (tmpSize.Height > font.Height)
            {
                StringFormat format = base.PaintAppearance.GetStringFormat(TextOptions.DefaultOptionsMultiLine);

				Rectangle availableValueTextRect = new Rectangle(0, 0, textWidth - this.PropertyNameTextSize.Width, Int32.MaxValue);
                TextLineBuilder builder = new TextLineBuilder(font.Height, availableValueTextRect);
                System.Collections.IList colValueLines = (System.Collections.IList)builder.CreateLines(this.PropertyValue, fontCache.GetCharactersWidth(base.GInfo.Graphics, this.PropertyValue, format));
                
                this.PropertyValueLines = colValueLines;

                //value at new line (wordbreak)
                Rectangle availableTextRect = new Rectangle(new Point(0, 0), new Size(textWidth, Int32.MaxValue));
                // The value is rebuilt against the full width, because in this layout it starts
                // below the name.
                builder = new TextLineBuilder(font.Height, availableTextRect);
                colValueLines = (System.Collections.IList)builder.CreateLines(this.PropertyValue, fontCache.GetCharactersWidth(base.GInfo.Graphics, this.PropertyValue, format));

                // Height is the name's height plus one font line per value line. For example, a
                // name 15 high and 3 value lines at 13 give 54. The width is the whole available
                // width. This is computed before any placeholder is inserted.
                Size resultSize = new Size(textWidth, this.PropertyNameTextSize.Height + colValueLines.Count * font.Height);
                
                // When the value fits on one full-width line, a placeholder entry is added so the
                // count is not 1. The painter reads a count of 1 as the same-line layout, and it
                // skips zero-length entries.
                if (colValueLines.Count == 1)
                {
                    colValueLines.Insert(0, new TextLine());
                }

                this.PropertyValueLines = colValueLines;
                textSize = resultSize;
            }
            else
            {
                // For a single-line value, one entry covers the whole value. The width is the name
                // plus the value plus a fixed 30 of spacing, and the height is the name's height.
                this.PropertyValueLines = new System.Collections.Generic.List<TextLine>();
                this.PropertyValueLines.Add(new TextLine(0, this.PropertyValue.Length, tmpSize.Width));

                textSize = new Size(this.PropertyNameTextSize.Width + tmpSize.Width + 30, this.PropertyNameTextSize.Height);
            }


            return textSize;
        }
    }

    internal class ToolTipPropertyItemPainter : ToolTipItemPainter
    {
        public ToolTipPropertyItemPainter()
        {
        }

        public override void DrawText(DevExpress.Utils.ViewInfo.ToolTipItemInfoArgs e)
        {
            ToolTipPropertyItemViewInfo vi = (ToolTipPropertyItemViewInfo)e.ViewInfo;
            TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
            Point pt = vi.TextBounds.Location;
            Font fontForName = vi.FontForName;
            Font font = vi.PaintAppearance.GetFont();
            // height tracks the bottom of the drawn text; the skin separator is placed there.
            int height = pt.Y + vi.PropertyNameTextSize.Height;

            flags = flags | TextFormatFlags.Default;
            TextRenderer.DrawText(e.Graphics, vi.PropertyName, fontForName, new Rectangle(pt, vi.PropertyNameTextSize), e.ViewInfo.PaintAppearance.GetForeColor(), flags);

            // One entry means the same-line layout: the value is drawn right-aligned across the
            // full item width, on the name's row.
            if (vi.PropertyValueLines.Count == 1)
            {
                flags = flags | TextFormatFlags.Right;
                TextRenderer.DrawText(e.Graphics, vi.PropertyValue, font, new Rectangle(pt.X, pt.Y, e.Bounds.Width, vi.PropertyNameTextSize.Height), e.ViewInfo.PaintAppearance.GetForeColor(), flags);
            }
            else
            {
                // Value rows start one font height below the top of the text bounds, under the
                // name.
                int i = 1;
                foreach (TextLine line in vi.PropertyValueLines)
                {
                    // Zero-length entries, including the placeholder, are skipped without
                    // advancing the row.
                    if (line.Length == 0)
                        continue;

                    Rectangle bounds = new Rectangle(pt.X, pt.Y + i * font.Height, e.Bounds.Width, font.Height);
                    i++;
                    height = bounds.Bottom;
                    TextRenderer.DrawText(e.Graphics, vi.PropertyValue.Substring(line.Position, line.Length), font, bounds, e.ViewInfo.PaintAppearance.GetForeColor(), (TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding));
                }
            }

            SuperToolTip container = e.ViewInfo.Item.Container;
            // Every item except the container's last gets a separator below it.
            if (container.Items[container.Items.Count - 1] != e.ViewInfo.Item)
            {
                // With a skin, the skin's tooltip separator is drawn one pixel high at height.
                // Otherwise, two lines in the control and dark control colors are drawn just below
                // the text bounds.
                if (e.ViewInfo.LookAndFeel.ActiveStyle == DevExpress.LookAndFeel.ActiveLookAndFeelStyle.Skin)
                {
                    DevExpress.Skins.SkinElementInfo info = new DevExpress.Skins.SkinElementInfo(DevExpress.Skins.CommonSkins.GetSkin(vi.LookAndFeel)[DevExpress.Skins.CommonSkins.SkinToolTipSeparator], vi.Bounds);
                    info.Bounds = new Rectangle(e.Bounds.X, height, e.Bounds.Width, 1);
                    info.State = e.State;
                    info.Cache = e.Cache;
                    DevExpress.Skins.SkinElementPainter.Default.DrawObject(info);
                }
                else
                {
                    Rectangle bounds = vi.TextBounds;
                    e.Paint.DrawLine(e.Graphics, e.Cache.GetPen(SystemColors.Control), new Point(bounds.Left, bounds.Bottom + 1), new Point(bounds.Right, bounds.Bottom + 1));
                    e.Paint.DrawLine(e.Graphics, e.Cache.GetPen(SystemColors.ControlDark), new Point(bounds.Left, bounds.Bottom + 2), new Point(bounds.Right, bounds.Bottom + 2));
                }
            }
        }
    }

    internal class ToolTipPropertyItem : ToolTipItem, IToolTipDiagramItem
    {
        private string name;
        private string value;

        /// <summary>
        /// Both strings must be non-empty. Text holds them joined by a space, while measuring and
        /// drawing use the separate strings.
        /// </summary>
        public ToolTipPropertyItem(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }

            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("value");
            }

            this.name = name;
            this.value = value;

            base.Text = string.Format("{0} {1}", name, value);
        }

        public Rectangle Bounds
        {
            get { return base.ViewInfo.Bounds; }
            set { base.ViewInfo.Bounds = value; base.ViewInfo.TextBounds = value; }
        }

        protected override BaseToolTipItem Clone()
        {
            return this;
        }

        protected override DevExpress.Utils.Drawing.ObjectPainter CreatePainter()
        {
            return new ToolTipPropertyItemPainter();
        }

        protected override BaseToolTipItemViewInfo CreateViewInfo()
        {
            return new ToolTipPropertyItemViewInfo(this, this.name, this.value);
        }
    }
}
