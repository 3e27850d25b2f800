/*
 * Makes a DevExpress popup container editor show its text as a link. It uses an underlined font
 * and a fore color taken from the MaskItem. It shows a hand cursor over the text. LinkRectangle
 * caches the area the measured display text takes inside MaskBoxRect, placed by horizontal
 * alignment. CalcViewInfo fills it, Clear empties it, and ContentLink computes it on demand with a
 * borrowed Graphics when it is still empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;

namespace PopupContainerEditors
{
    internal sealed class PopupContainerEditViewInfoEx : PopupContainerEditViewInfo
    {
        /// <summary>
        /// Empty means either not computed yet or no display text.
        /// </summary>
        private Rectangle LinkRectangle;

        public PopupContainerEditViewInfoEx(RepositoryItem item)
            : base(item) { }

        public override Cursor GetMouseCursor(Point pt)
        {
            Rectangle r = MaskBoxRect;
            if (!r.IsEmpty)
            {
                // Standalone editors show the hand over the whole mask box; in-place editors, such
                // as grid cells, only over the text's own area.
                if (this.InplaceType == DevExpress.XtraEditors.Controls.InplaceType.Standalone)
                {
                    Rectangle rect = MaskBoxRect;
                    if (rect.Contains(pt))
                        return Cursors.Hand;
                }
                else if (ContentLink.Contains(pt))
                    return Cursors.Hand;
            }
            return base.GetMouseCursor(pt);
        }

        public override void CalcViewInfo(Graphics g)
        {
            base.CalcViewInfo(g);
            LinkRectangle = CalcLinkRectangle(g);
        }

        public override void Clear()
        {
            base.Clear();
            LinkRectangle = Rectangle.Empty;
        }

        protected override AppearanceDefault CreateDefaultAppearance()
        {
            var app = base.CreateDefaultAppearance();
            // Item must be a MaskItem, or the cast throws InvalidCastException.
            app.ForeColor = ((MaskItem)Item).SCsnpYix3s();
            // Adds Underline to the item font's existing style flags instead of replacing them.
            app.Font = ResourceCache.DefaultCache.GetFont(Item.Appearance.Font, Item.Appearance.Font.Style | FontStyle.Underline);
            return app;
        }

        internal Color GetForeColor()
        {
            // An unset appearance color falls back to the default (link) color from
            // CreateDefaultAppearance.
            if (Appearance.GetForeColor() == Color.Empty)
                return DefaultAppearance.ForeColor;
            return Appearance.GetForeColor();
        }

        /// <summary>
        /// Reads the cached field, not ContentLink, so it returns false until CalcViewInfo or
        /// ContentLink has filled it.
        /// </summary>
        internal bool IsPointInMaskBox(Point pt)
        {
            return LinkRectangle.Contains(pt);
        }

        private Rectangle ContentLink
        {
            get
            {
                if (!LinkRectangle.IsEmpty) return LinkRectangle;
                // Not cached, so the next call checks the text again.
                if (string.IsNullOrEmpty(fDisplayText)) return Rectangle.Empty;
                // The Graphics is borrowed and must be released in finally even if measuring
                // throws.
                Graphics g = GInfo.AddGraphics(null);
                try
                {
                    LinkRectangle = CalcLinkRectangle(g);
                }
                finally
                {
                    GInfo.ReleaseGraphics();
                }
                return LinkRectangle;
            }
        }

        private Rectangle CalcLinkRectangle(Graphics g)
        {
            Rectangle rect = Rectangle.Empty;
            // The text is measured with the mask box width as its limit.
            Size sz = CalcTextSizeCore(g, fDisplayText, MaskBoxRect.Width);
            rect = new Rectangle(MaskBoxRect.X, MaskBoxRect.Y, sz.Width, MaskBoxRect.Height);
            // With a box at X 10, width 100 and text width 40: Far gives X 70, Center gives 10 +
            // 30 = 40, and Near keeps 10.
            if (PaintAppearance.TextOptions.HAlignment == DevExpress.Utils.HorzAlignment.Far)
                rect.X = MaskBoxRect.X + (MaskBoxRect.Width - sz.Width);
            else if (PaintAppearance.TextOptions.HAlignment == DevExpress.Utils.HorzAlignment.Center)
                rect.X = MaskBoxRect.X + (MaskBoxRect.Width - sz.Width) / 2;
            return rect;
        }
    }
}
