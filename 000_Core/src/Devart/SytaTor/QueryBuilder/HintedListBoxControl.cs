using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>
    /// The operand editor's column and function lists: each entry is a list view item whose first
    /// sub-item is the name and whose second, if any, is a grey hint (a column's source, a
    /// function's arguments); plain strings (aggregates) show as they are. A double-click on an
    /// entry raises DoubleClick with its row.
    /// </summary>
    public class HintedListBoxControl : ListBoxControl
    {
        private bool hintColumn;

        public new event EventHandler<IndexedEventArgs> DoubleClick;

        /// <summary>True puts the hints in a column of their own at the right; false right after the name.</summary>
        public void AddingColumn(bool adding)
        {
            hintColumn = adding;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int index = IndexFromPoint(e.Location);
            if (index >= 0 && DoubleClick != null)
                DoubleClick(this, new IndexedEventArgs(index, Items[index]));
        }

        protected override void DrawDefaultItem(DrawItemEventArgs e)
        {
            ListViewItem item = Items[e.Index] as ListViewItem;
            if (item == null)
            {
                base.DrawDefaultItem(e);
                return;
            }
            e.DrawBackground();
            const TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            string name = item.SubItems[0].Text;
            TextRenderer.DrawText(e.Graphics, name, e.Font, e.Bounds, e.ForeColor, flags);
            if (item.SubItems.Count < 2)
                return;
            int left = hintColumn ? e.Bounds.Left + e.Bounds.Width / 2 : e.Bounds.Left + TextRenderer.MeasureText(e.Graphics, name + " ", e.Font, e.Bounds.Size, flags).Width;
            Rectangle hint = new Rectangle(left, e.Bounds.Top, Math.Max(0, e.Bounds.Right - left), e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, item.SubItems[1].Text, e.Font, hint, SystemColors.GrayText, flags);
        }
    }
}
