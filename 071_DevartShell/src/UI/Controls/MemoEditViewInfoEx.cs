/*
 * Extends the DevExpress memo view info to lay out and hit-test HTML-formatted text with
 * StringPainter. AllowHtmlString follows TextEditEx's per-item setting. GetPaintStringInfo caches
 * the computed layout in StringInfo and reuses it until the display text changes, and GetLink
 * reads links from that cache. It also holds helpers that split text into words and separators and
 * append positioned string blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;
using DevExpress.Utils.Text;
using DevExpress.Utils.Text.Internal;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Repository;

namespace Devart.Shell.UI.Controls
{
    internal class MemoEditViewInfoEx : MemoEditViewInfo
    {
        public MemoEditViewInfoEx(RepositoryItem item) : base(item)
        {
        }

        /// <summary>
        /// MemoExPainter checks this to choose the HTML drawing path.
        /// </summary>
        public override bool AllowHtmlString => TextEditEx.IsHtmlAllowed(Item);

        /// <summary>
        /// Returns the run starting at index and ending before the next whitespace or return
        /// character, then moves index past it. A separator at index comes back as a one-character
        /// piece, so index always advances. Example: "ab cd" gives "ab" (index 2), " " (index 3),
        /// then "cd" (index 5).
        /// </summary>
        private string StringPortion(string s, ref int index)
        {
            var start = index;
            var end = index;
            for (var length = s.Length; end < length; end++)
            {
                var ch = s[end];
                if (char.IsWhiteSpace(ch) || FontCache.IsReturn(ch))
                {
                    break;
                }
            }

            if (end == start)
            {
                end = start + 1;
            }

            var res = s.Substring(start, end - start);
            index = end;
            return res;
        }

        /// <summary>
        /// Splits the whole string into words and single separator characters, in order; an empty
        /// string yields an empty list.
        /// </summary>
        private List<string> ParceText(string s)
        {
            var buffer = new List<string>();
            var pos = 0;

            while (pos < s.Length)
            {
                var word = StringPortion(s, ref pos);
                buffer.Add(word);
            }

            return buffer;
        }

        /// <summary>
        /// Builds a block that copies the type, link and font of linkBlock; the font settings are
        /// copied through their non-public Assign method via reflection.
        /// </summary>
        private StringBlock AddBlockCore(StringInfo info, string blockText, Rectangle bounds, int lineIndex, StringBlock linkBlock)
        {
            var block = new StringBlock();
            block.Text = blockText;
            block.LineNumber = lineIndex;
            block.Type = linkBlock.Type;
            block.Link = linkBlock.Link;
            block.SetFontInfo(linkBlock.Font, linkBlock.FontHeight, linkBlock.FontAscentHeight);
            block.FontSettings.GetType().GetMethod("Assign", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(block.FontSettings, new object[] { linkBlock.FontSettings });

            var newBounds = bounds;
            if (info.BlocksBounds.Count > 0)
            {
                var prevBounds = info.BlocksBounds[info.BlocksBounds.Count - 1];
                // A new block goes below the previous one when the line number changes, otherwise
                // to its right. Example: previous bounds (10,0,40,15) on the same line give X 50,
                // Y 0; on a new line they give bounds.X, Y 15. Width and height always come from
                // bounds.
                newBounds =
                    info.Blocks[info.Blocks.Count - 1].LineNumber != block.LineNumber ?
                        new Rectangle(bounds.X, prevBounds.Bottom, bounds.Width, bounds.Height) :
                        new Rectangle(prevBounds.Right, prevBounds.Y, bounds.Width, bounds.Height);
            }

            info.Blocks.Add(block);
            info.BlocksBounds.Add(newBounds);

            return block;
        }

        private Size CalcPureTextSize(Graphics g, string s, Font font)
        {
            return XPaint.Graphics.CalcTextSizeInt(g, s, font, Appearance.GetStringFormat(), 0);
        }

        private StringInfo CalcStringInfo(Graphics g, Rectangle bounds)
        {
            return StringPainter.Default.Calculate(g, Appearance, Appearance.GetTextOptions(), DisplayText, bounds, null,
                GetHtmlContext());
        }

        public StringInfo GetPaintStringInfo(ControlGraphicsInfoArgs e)
        {
            var painter = StringPainter.Default;
            var bounds = MaskBoxRect;
            // Full layout runs only when there is no cached layout or the text changed; otherwise
            // the cached layout is moved to the current MaskBoxRect.
            if (StringInfo == null || StringInfo.SourceString != DisplayText)
            {
                StringInfo = CalcStringInfo(e.Graphics, bounds);
            }
            else
            {
                painter.UpdateLocation(StringInfo, bounds, -1);
            }

            StringInfo.UpdateAppearanceColors(e.ViewInfo.PaintAppearance);
            return StringInfo;
        }

        public string GetLink(Point point)
        {
            // Returns null when no layout has been computed yet or no link block is under the
            // point.
            var block = StringInfo?.GetLinkByPoint(point);
            return block?.Link;
        }

        protected override Size CalcHtmlTextSize(GraphicsCache graphics, string text, int textMaxWidth)
        {
            // Zero height with the maximum width lets the text wrap to that width, and the
            // calculated bounds give the size.
            return StringPainter.Default.Calculate(graphics.Graphics, Appearance, Appearance.GetTextOptions(), text,
                new Rectangle(0, 0, textMaxWidth, 0), null, GetHtmlContext()).Bounds.Size;
        }
    }
}
