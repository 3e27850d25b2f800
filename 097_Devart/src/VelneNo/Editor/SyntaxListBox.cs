/*
 * An owner-drawn, sorted ListBox that shows the rows of an ISyntaxList as columns of styled text,
 * with an optional image per row and an optional case-insensitive prefix filter. RebuildItems
 * fills Items with IndexedItem wrappers that remember each row's source index. It then measures
 * every visible column to fill columnWidths and totalWidth, and calls UpdateLayout to set item
 * height and horizontal extent and raise the layout-changed handler. OnDrawItem maps each list
 * position back to its source row through ToSourceIndex and draws the visible columns with their
 * StyledItem colors and styles. Changing the syntax list, the filter flag or the prefix rebuilds
 * the list; editing styled items does not, so widths stay stale until ReloadItems runs.
 */
namespace VelneNo.Editor {
    using Common;
    using Syntax;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ToolboxItem(false), DesignTimeVisible(false)]
    internal class SyntaxListBox : ListBox {
        private bool filterEnabled;
        private string filterPrefix = string.Empty;
        private ISyntaxList syntaxList;
        private IStyledItemList styledItems;
        /// <summary>
        /// Up, Down, Page Up and Page Down; OnKeyDown leaves these to the base ListBox.
        /// </summary>
        private Keys[] navigationKeys;
        /// <summary>
        /// Holds one boxed int per column of the syntax list, with 0 for hidden columns, so
        /// OnDrawItem can index it by column number.
        /// </summary>
        private ArrayList columnWidths;
        /// <summary>
        /// The sum of columnWidths, used as the horizontal scroll extent.
        /// </summary>
        private int totalWidth;
        private GraphicsContext graphicsContext;
        private SyntaxTextRenderer renderer;
        private EventHandler layoutChanged;
        private ImageList imageList;

        public SyntaxListBox() {
            this.navigationKeys = new Keys[] { Keys.Up, Keys.Down, Keys.Prior, Keys.Next };
            this.styledItems = new StyledItemList();
            this.columnWidths = new ArrayList();
            this.graphicsContext = new GdiDrawContext();
            this.graphicsContext.SetFont(this.Font);
            this.renderer = new SyntaxTextRenderer(this.graphicsContext, null);
            // OwnerDrawVariable routes sizing and painting through OnMeasureItem and OnDrawItem.
            this.DrawMode = DrawMode.OwnerDrawVariable;
            this.BorderStyle = BorderStyle.None;
            this.HorizontalScrollbar = true;
            // Sorting reorders Items by display text, which is why each entry carries its source
            // index.
            this.Sorted = true;
        }

        /// <summary>
        /// Sets the style on the context first so that measurement uses it. Highlighting may
        /// rewrite text and fills attrs, and then the whole string is measured. Null text measures
        /// 0.
        /// </summary>
        private int MeasureCell(string text, FontStyle style) {
            if (text != null) {
                this.graphicsContext.SetStyle(style);
                short[] attrs = null;
                this.renderer.ApplyHighlighting(0, style, ref text, ref attrs);
                return this.renderer.MeasureTextWidth(text, attrs, 0, text.Length);
            }
            return 0;
        }

        private void DrawCell(Rectangle bounds, string text, Color color, FontStyle style) {
            if (text != null) {
                this.graphicsContext.SetTextColor(color);
                // Auto-measure is turned off and the style and color are set before highlighting
                // and drawing the segments.
                this.graphicsContext.SetAutoMeasure(false);
                this.graphicsContext.SetStyle(style);
                short[] attrs = null;
                this.renderer.ApplyHighlighting(0, style, ref text, ref attrs);
                // The cell's top-left corner and its rectangle are passed to DrawSegments.
                this.renderer.DrawSegments(0, text, attrs, bounds.Location, bounds);
            }
        }

        protected internal int GetSelectedSourceIndex() {
            return this.ToSourceIndex(this.SelectedIndex);
        }

        /// <summary>
        /// Returns the index unchanged when neither filtering nor sorting is on, or when it is out
        /// of range, so -1 for no selection stays -1. Otherwise it reads the stored source index.
        /// Example: source ["b","a"] sorted gives Items[0] = "a" with Index 1.
        /// </summary>
        protected internal int ToSourceIndex(int index) {
            if ((!this.filterEnabled && !this.Sorted) || ((index < 0) || (index >= this.Items.Count))) {
                return index;
            }
            return ((IndexedItem) this.Items[index]).Index;
        }

        protected virtual void RebuildItems() {
            // BeginUpdate and EndUpdate, the latter in finally, suppress repainting while Items is
            // cleared and refilled.
            this.BeginUpdate();
            try {
                this.Items.Clear();
                this.columnWidths.Clear();
                this.totalWidth = 0;
                // The renderer receives the list before measuring, so highlighting matches the
                // current syntax list.
                this.renderer.SetSyntax(this.syntaxList);
                if (this.syntaxList != null) {
                    for (int itemIndex = 0; itemIndex < this.syntaxList.Count; itemIndex++) {
                        string text = this.syntaxList.GetItemText(itemIndex);
                        if (this.MatchesFilter(text)) {
                            this.Items.Add(new IndexedItem(text, itemIndex));
                        }
                    }
                    for (int column = 0; column < this.syntaxList.GetColumnCount(); column++) {
                        int width = 0;
                        // Columns beyond the styled items have no settings and fall back to
                        // visible, regular style and ForeColor.
                        IStyledItem styledItem = (column < this.styledItems.Count) ? this.GetStyledItem(column) : null;
                        if (((styledItem == null) || styledItem.GetIsVisible()) && this.syntaxList.IsColumnVisible(column)) {
                            for (int row = 0; row < this.syntaxList.Count; row++) {
                                if (this.MatchesFilter(this.syntaxList.GetItemKeys()[row])) {
                                    // A column's width is the widest cell among rows that pass
                                    // MatchesFilter.
                                    width = Math.Max(width, this.MeasureCell(this.syntaxList.GetCellText(row, column), (styledItem != null) ? ((FontStyle) styledItem.GetStyle()) : FontStyle.Regular));
                                }
                            }
                            // Spacing from EditorConstants.dr is added once per visible column.
                            // Example: cells measuring 40 and 55 give 55 plus that spacing. Hidden
                            // columns stay at 0.
                            width += EditorConstants.dr;
                        }
                        this.totalWidth += width;
                        // Added for every column, visible or not, so list positions line up with
                        // column numbers.
                        this.columnWidths.Add(width);
                    }
                }
                this.UpdateLayout();
            } finally {
                this.EndUpdate();
            }
        }

        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            this.graphicsContext.Reset();
            this.graphicsContext.SetFont(this.Font);
            // Re-measures with the new font and then restores the same list position when it is
            // still in range.
            this.RefreshAndSelect(this.SelectedIndex);
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            // Keys in EditorConstants.dy that are not navigation keys are marked handled, except
            // Tab, before the base ListBox processes the event.
            if ((Array.IndexOf(EditorConstants.dy, e.KeyCode) >= 0) && (Array.IndexOf(this.navigationKeys, e.KeyCode) < 0)) {
                e.Handled = e.KeyCode != Keys.Tab;
            }
            base.OnKeyDown(e);
        }

        protected virtual bool MatchesFilter(string text) {
            // Everything passes when filtering is off or the prefix is null or empty. Otherwise
            // the match is a case-insensitive starts-with, so a prefix of "SEL" matches "select".
            return (!this.filterEnabled || ((this.filterPrefix == null) || (this.filterPrefix == string.Empty)) || text.ToLower().StartsWith(this.filterPrefix.ToLower()));
        }

        protected internal void UpdateLayout() {
            // Rows are MaxStyleLevel plus EditorConstants.ds high, raised to the image height when
            // an ImageList is set.
            int height = this.graphicsContext.MaxStyleLevel() + EditorConstants.ds;
            if (this.imageList != null) {
                height = Math.Max(height, this.imageList.ImageSize.Height);
            }
            this.ItemHeight = height;
            // The extent is the column total when the list has columns. Otherwise it is the image
            // width plus EditorConstants.dr when there are images, and 0 when there are none.
            this.HorizontalExtent = ((this.syntaxList != null) && (this.syntaxList.GetColumnCount() > 0)) ? this.totalWidth : ((this.imageList != null) ? (this.imageList.ImageSize.Width + EditorConstants.dr) : 0);
            if (this.GetLayoutChanged() != null) {
                this.GetLayoutChanged()(this, EventArgs.Empty);
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e) {
            base.OnMeasureItem(e);
            if (this.imageList != null) {
                // Ensures that a row is never shorter than its image.
                e.ItemHeight = Math.Max(e.ItemHeight, this.imageList.ImageSize.Height);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e) {
            int sourceIndex = this.ToSourceIndex(e.Index);
            // Without a list, or with a position that maps outside it, drawing is left to the base
            // ListBox.
            if (((this.syntaxList == null) || (sourceIndex < 0)) || (sourceIndex >= this.syntaxList.Count)) {
                base.OnDrawItem(e);
            } else {
                bool disabled = (e.State & DrawItemState.Disabled) > 0;
                // A focus rectangle is drawn only when the item has focus and the NoFocusRect flag
                // is not set.
                bool focused = ((e.State & DrawItemState.Focus) != 0) && ((e.State & DrawItemState.NoFocusRect) == 0);
                bool selected = (e.State & DrawItemState.Selected) > 0;
                // The image column's width includes EditorConstants.dr spacing; without an
                // ImageList it is zero in both dimensions.
                Size imageSize = (this.imageList == null) ? new Size(0, 0) : new Size(this.imageList.ImageSize.Width + EditorConstants.dr, this.imageList.ImageSize.Height);
                Rectangle rectangle;
                if (this.imageList != null) {
                    int imageIndex = ((SyntaxList) this.syntaxList).GetImageIndex(sourceIndex);
                    // An image is drawn only for an index inside the ImageList. It is centered
                    // vertically: with bounds 20 high and an image 16 high, the image sits 2 below
                    // the top.
                    if ((imageIndex >= 0) && (imageIndex < this.imageList.Images.Count)) {
                        rectangle = e.Bounds;
                        int left = rectangle.Left;
                        rectangle = e.Bounds;
                        int top = rectangle.Top;
                        rectangle = e.Bounds;
                        this.imageList.Draw(e.Graphics, left, top + ((rectangle.Height - imageSize.Height) / 2), imageIndex);
                    }
                    e.Graphics.TranslateTransform((float) imageSize.Width, 0f);
                }
                e.DrawBackground();
                if (focused) {
                    e.DrawFocusRectangle();
                }
                rectangle = e.Bounds;
                int cellLeft = rectangle.Left + imageSize.Width;
                this.graphicsContext.Attach(e.Graphics);
                try {
                    for (int column = 0; column < this.syntaxList.GetColumnCount(); column++) {
                        IStyledItem styledItem = (column < this.styledItems.Count) ? this.GetStyledItem(column) : null;
                        if (((styledItem == null) || styledItem.GetIsVisible()) && this.syntaxList.IsColumnVisible(column)) {
                            Color color = (styledItem != null) ? styledItem.GetColor() : this.ForeColor;
                            // Relies on RebuildItems having run for the current column count,
                            // otherwise this lookup is out of range.
                            int width = (int) this.columnWidths[column];
                            rectangle = new Rectangle(cellLeft, e.Bounds.Top, width, e.Bounds.Height);
                            // A disabled state overrides selection, and either state overrides the
                            // styled color.
                            if (disabled) {
                                color = EditorConstants.ag;
                            } else if (selected) {
                                color = EditorConstants.al;
                            }
                            this.DrawCell(rectangle, this.syntaxList.GetCellText(sourceIndex, column), color, (styledItem != null) ? ((FontStyle) styledItem.GetStyle()) : FontStyle.Regular);
                            // Advances only past visible columns, so hidden columns take no
                            // horizontal space.
                            cellLeft += width;
                        }
                    }
                } finally {
                    this.graphicsContext.Detach();
                }
            }
        }

        public void RefreshAndSelect(int index) {
            this.BeginUpdate();
            try {
                // Rebuilding clears Items and with it the selection, so the index is reapplied
                // afterwards only if it fits the new count.
                this.ReloadItems();
                if ((index >= 0) && (index < this.Items.Count)) {
                    this.SelectedIndex = index;
                }
            } finally {
                this.EndUpdate();
            }
        }

        public void ReloadItems() {
            this.RebuildItems();
        }

        public IStyledItem GetStyledItem(int index) {
            return this.styledItems.GetItem(index);
        }

        public void ClearStyledItems() {
            this.styledItems.Clear();
        }

        /// <summary>
        /// The new item is appended but the list is not rebuilt, so column widths change only on
        /// the next ReloadItems.
        /// </summary>
        public IStyledItem AddStyledItem() {
            IStyledItem styledItem = new StyledItem();
            this.styledItems.Add(styledItem);
            return styledItem;
        }

        public IStyledItem InsertStyledItem(int index) {
            IStyledItem styledItem = new StyledItem();
            this.styledItems.Insert(index, styledItem);
            return styledItem;
        }

        public void RemoveStyledItemAt(int index) {
            this.styledItems.RemoveAt(index);
        }

        protected internal IStyledItemList GetStyledItems() {
            return this.styledItems;
        }

        public bool GetFilterEnabled() {
            return this.filterEnabled;
        }

        public void SetFilterEnabled(bool value) {
            if (this.filterEnabled != value) {
                this.filterEnabled = value;
                // Any change of the flag rebuilds the list and selects the first row.
                this.RefreshAndSelect(0);
            }
        }

        public string GetFilterPrefix() {
            return this.filterPrefix;
        }

        public void SetFilterPrefix(string value) {
            // Prefixes are compared by value. A new prefix rebuilds the list only while filtering
            // is on; otherwise it is just stored for later.
            if (this.filterPrefix != value) {
                this.filterPrefix = value;
                if (this.filterEnabled) {
                    this.RefreshAndSelect(0);
                }
            }
        }

        public int GetStyledItemCount() {
            return this.styledItems.Count;
        }

        public ISyntaxList GetSyntaxList() {
            return this.syntaxList;
        }

        public void SetSyntaxList(ISyntaxList value) {
            // Any different reference, including null, triggers a full rebuild.
            if (this.syntaxList != value) {
                this.syntaxList = value;
                this.RebuildItems();
            }
        }

        public int GetTotalWidth() {
            return this.totalWidth;
        }

        public ImageList GetImageList() {
            return this.imageList;
        }

        public void SetImageList(ImageList value) {
            if (this.imageList != value) {
                this.imageList = value;
                // Images affect only row height and extent, so a layout update is enough and
                // columns are not re-measured.
                this.UpdateLayout();
            }
        }

        public Keys[] GetNavigationKeys() {
            return this.navigationKeys;
        }

        public EventHandler GetLayoutChanged() {
            return this.layoutChanged;
        }

        public void SetLayoutChanged(EventHandler value) {
            this.layoutChanged = value;
        }
    }
}
