/*
 * A custom-painted control that shows an ISyntaxList through a ListLayout and keeps a selected
 * index into it. Assigning items or changing the index hands both to the layout and tries to
 * activate the current entry. It then recomputes the content size, raises the layout-changed
 * handler and invalidates the control. Painting asks the layout to draw all of its lines into the
 * client rectangle. One GraphicsContext serves both measuring and painting, and it is attached to
 * the paint Graphics only for the duration of OnPaint.
 */
namespace VelneNo.Editor {
    using Common;
    using Syntax;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ToolboxItem(false), DesignTimeVisible(false)]
    internal class ItemListControl : Control {
        private ISyntaxList items;
        private ListLayout layout;
        private GraphicsContext graphicsContext;
        /// <summary>
        /// SetItems resets this to 0 whenever a different list is assigned.
        /// </summary>
        private int selectedIndex = 1;
        private Size contentSize;
        /// <summary>
        /// A single handler rather than an event; setting a new one replaces the previous one.
        /// </summary>
        private EventHandler layoutChanged;

        public ItemListControl() {
            this.graphicsContext = new GdiDrawContext();
            this.graphicsContext.SetFont(this.Font);
            this.layout = new ListLayout(this.graphicsContext, this);
            this.contentSize = this.Size;
            // With UserPaint, Opaque and AllPaintingInWmPaint, OnPaint draws everything and the
            // background is never erased separately.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// The handler runs before Invalidate, so a listener can resize the control to the new
        /// content size before the repaint.
        /// </summary>
        protected internal void UpdateLayout() {
            this.contentSize = this.layout.g();
            if (this.GetLayoutChanged() != null) {
                this.GetLayoutChanged()(this, EventArgs.Empty);
            }
            this.Invalidate();
        }

        protected override bool IsInputKey(Keys keyData) {
            Keys keyCode = keyData & Keys.KeyCode;
            // Keys found in EditorConstants.dy are reported as input keys, so they reach this
            // control's key events instead of the form's dialog-key processing.
            if (Array.IndexOf(EditorConstants.dy, keyCode) >= 0) {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            // The context is reset before the new font is set, so cached metrics from the old font
            // are not reused.
            this.graphicsContext.Reset();
            this.graphicsContext.SetFont(this.Font);
            this.UpdateLayout();
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            if ((e.Button == MouseButtons.Left) && this.CanSelect()) {
                // Only a left click acts, and only when the layout allows selection. Clicking
                // outside the region from layout.e() steps forward; clicking inside it steps
                // backward.
                this.MoveSelection(!this.layout.e().Contains(e.X, e.Y));
            }
        }

        protected override void OnPaint(PaintEventArgs pe) {
            this.graphicsContext.Attach(pe.Graphics);
            try {
                this.layout.DrawLines(this.graphicsContext, 0, this.layout.h().Count - 1, new Point(0, 0), base.ClientRectangle, false);
            } finally {
                // Detaching in finally releases the paint Graphics even if drawing throws.
                this.graphicsContext.Detach();
            }
        }

        protected void RefreshSelection() {
            this.layout.a(this.items, this.selectedIndex);
            // Activation runs after the layout has received the new index, so it works on the
            // current selection.
            this.TryActivateCurrent();
            this.UpdateLayout();
        }

        protected virtual void ResetSelection() {
            // Assigned directly, not through SetSelectedIndex, so the refresh always runs even
            // when the index is already 0.
            this.selectedIndex = 0;
            this.RefreshSelection();
        }

        protected internal new bool CanSelect() {
            return this.layout.d();
        }

        protected internal bool TryActivateCurrent() {
            // Returns false without calling the layout when there are no items or the index is
            // past the end. The layout is recalculated only when activation succeeds.
            if (((this.items != null) && (this.selectedIndex < this.items.Count)) && this.layout.b(this.items, this.selectedIndex)) {
                this.UpdateLayout();
                return true;
            }
            return false;
        }

        public void SelectFirst() {
            this.ResetSelection();
        }

        /// <summary>
        /// True steps forward and false steps backward, wrapping at both ends. Example with 3
        /// items: forward from 2 goes to 0, and backward from 0 goes to 2.
        /// </summary>
        public void MoveSelection(bool fromFirst) {
            if (this.items != null) {
                int index = this.selectedIndex;
                if (fromFirst) {
                    index++;
                    if (index >= this.items.Count) {
                        index = 0;
                    }
                } else {
                    index--;
                    if (index < 0) {
                        // Max with 0 keeps an empty list at index 0 instead of -1.
                        index = Math.Max(this.items.Count - 1, 0);
                    }
                }
                this.SetSelectedIndex(index);
            }
        }

        protected internal LayoutBase GetLayout() {
            return this.layout;
        }

        public ISyntaxList GetItems() {
            return this.items;
        }

        public void SetItems(ISyntaxList value) {
            // The comparison is by reference, so assigning the same list again does not reset the
            // selection.
            if (this.items != value) {
                this.items = value;
                this.ResetSelection();
            }
        }

        public int GetSelectedIndex() {
            return this.selectedIndex;
        }

        public void SetSelectedIndex(int value) {
            // No range check is made here; only an actual change triggers a refresh.
            if (this.selectedIndex != value) {
                this.selectedIndex = value;
                this.RefreshSelection();
            }
        }

        public Size GetContentSize() {
            return this.contentSize;
        }

        public EventHandler GetLayoutChanged() {
            return this.layoutChanged;
        }

        public void SetLayoutChanged(EventHandler value) {
            this.layoutChanged = value;
        }
    }
}
