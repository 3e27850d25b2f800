/*
 * Draws CustomListBoxItem rows as side-by-side text parts and raises ItemSelected when a row is
 * double-clicked or Enter is pressed. The constructor hooks OnDrawItem, which gets each part's x
 * position from GetOffsets, fills the background, draws the focus frame and then the parts.
 * Double-click and Enter both go through OnItemSelected, which calls the handlers that the event's
 * add and remove accessors keep in itemSelected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using Devart.Windows.Forms.XtraEditors;

namespace QueryBuilderSupport
{
    internal class CustomListBoxControl : DListBoxControl
    {
        /// <summary>
        /// Backing delegate for ItemSelected; it is null while no handler is attached.
        /// </summary>
        private EventHandler<ItemSelectedEventArgs> itemSelected;

        /// <summary>
        /// The handler is attached in the constructor, so each instance custom-draws its items from
        /// the start.
        /// </summary>
        public CustomListBoxControl() => DrawItem += new ListBoxDrawItemEventHandler(OnDrawItem);

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // IndexFromPoint returns a negative index when the click hits no item, for example
            // below the last row, and then no event is raised.
            int n = IndexFromPoint(e.Location);
            if (n < 0)
                return;
            OnItemSelected(new ItemSelectedEventArgs(GetItem(n), n));
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Only Enter ('\r') selects, and only when the base class or another key handler has
            // not already marked the key handled.
            if (e.Handled || e.KeyChar != '\r')
                return;
            OnItemSelected(new ItemSelectedEventArgs(SelectedItem, SelectedIndex));
        }

        protected void OnItemSelected(ItemSelectedEventArgs e)
        {
            // Raising the event with no subscribers does nothing.
            if (itemSelected == null)
                return;
            itemSelected(this, e);
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected
        {
            add
            {
                // Compare-and-swap loop: it combines the new handler with a snapshot and publishes
                // the result only if the field still holds that snapshot; otherwise it retries
                // with the newer value.
                EventHandler<ItemSelectedEventArgs> eventHandler1 = itemSelected;
                EventHandler<ItemSelectedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler<ItemSelectedEventArgs> eventHandler3 = (EventHandler<ItemSelectedEventArgs>)Delegate.Combine((Delegate)eventHandler2, (Delegate)value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler<ItemSelectedEventArgs>>(ref itemSelected, eventHandler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
            remove
            {
                // Same loop using Delegate.Remove; removing a handler that was never added leaves
                // the list as it was.
                EventHandler<ItemSelectedEventArgs> eventHandler1 = itemSelected;
                EventHandler<ItemSelectedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler<ItemSelectedEventArgs> eventHandler3 = (EventHandler<ItemSelectedEventArgs>)Delegate.Remove((Delegate)eventHandler2, (Delegate)value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler<ItemSelectedEventArgs>>(ref itemSelected, eventHandler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
        }

        private void OnDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            // Items of other types get default drawing, because Handled is never set for them.
            if (!(e.Item is CustomListBoxItem item))
                return;
            List<string> parts = item.GetParts();
            List<float> offsets = GetOffsets(parts, e);
            Graphics graphics = ((BaseEditCustomDrawArgs)e).Graphics;
            ((BaseEditCustomDrawArgs)e).Cache.FillRectangle(((BaseEditCustomDrawArgs)e).Cache.GetSolidBrush(e.Appearance.BackColor), e.Bounds);
            // The focus frame is drawn before the text so the text stays on top of it.
            if ((e.State & DrawItemState.Focus) != DrawItemState.None)
                ((BaseEditCustomDrawArgs)e).Cache.DrawFocusRectangle(graphics, e.Bounds, e.Appearance.ForeColor, e.Appearance.BackColor);
            // Each part's rectangle starts at Bounds.X plus a scaled 2-pixel pad plus its offset,
            // and its width shrinks by that offset and a scaled 4 pixels. Example at scale 1:
            // Bounds.X 10 and offset 30 give x = 42.
            for (int index = 0; index < offsets.Count; ++index)
            {
                // The first part always uses ForeColor, and later parts are grey unless the row is
                // selected. For three parts on an unselected row, part 0 is normal and parts 1 and
                // 2 are grey.
                Color color = e.State.HasFlag((Enum)DrawItemState.Selected) || index == 0 ? e.Appearance.ForeColor : LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.GrayText);
                ((BaseEditCustomDrawArgs)e).Cache.DrawString(parts[index], e.Appearance.Font, ((BaseEditCustomDrawArgs)e).Cache.GetSolidBrush(color), new RectangleF(e.Bounds.X + ((BaseControlViewInfo)ViewInfo).ScaleInteger(2) + offsets[index], (float)e.Bounds.Y, e.Bounds.Width - offsets[index] - ((BaseControlViewInfo)ViewInfo).ScaleInteger(4), (float)e.Bounds.Height), e.Appearance.GetStringFormatInfo());
            }
            ((BaseEditCustomDrawArgs)e).Handled = true;
        }

        /// <summary>
        /// Each offset is the running sum of the widths of the parts before it. Example: widths 30
        /// and 40 give offsets 0, 30, 70.
        /// </summary>
        private List<float> GetOffsets(List<string> parts, ListBoxDrawItemEventArgs e)
        {
            List<float> offsets = new List<float>();
            // Offsets start at zero because the draw call adds Bounds.X itself.
            float num = 0f;
            foreach (string s in parts)
            {
                offsets.Add(num);
                // The text is measured with the same Graphics and font used for drawing, so the
                // offsets match the drawn widths. The last part's width is added but never used,
                // and an empty list gives no offsets.
                num += ((BaseEditCustomDrawArgs)e).Graphics.MeasureString(s, e.Appearance.Font).Width;
            }
            return offsets;
        }
    }
}
