/*
 * Shows an undo or redo history as a list with a count label, where choosing row n means selecting
 * every row from 0 through n. Keyboard, mouse movement, wheel and scrollbar handlers all route
 * through SelectItems, which marks that prefix and updates the label text from the Undo flag. A
 * Return key or left mouse release raises ItemsSelected, and SelectedIndex then reports the last
 * marked row. lastTopIndex and the wheel flags are shared between the scroll handlers so scrolling
 * extends or shrinks the selection to match the visible rows.
 */
using System;

using DevExpress.XtraEditors;
using Devart.Shell;

namespace im
{
    internal class PopupWindowUndoRedoHistory : DevExpress.XtraEditors.PanelControl
    {
        private System.Windows.Forms.TableLayoutPanel tlpMain;

        private DevExpress.XtraEditors.LabelControl lbItemsInfo;

        private DevExpress.XtraEditors.ListBoxControl lbxItems;

        /// <summary>
        /// Top row seen after the last selection change; VScroll_Scroll compares against it to tell
        /// scrolling down from up.
        /// </summary>
        private int lastTopIndex = 0;

        /// <summary>
        /// Set by the wheel handler and cleared by VScroll_ValueChanged, so only wheel-driven
        /// scroll changes are acted on there.
        /// </summary>
        private bool wheelScrolled = false;

        private bool wheelUp;

        private bool undo;

        public event System.EventHandler ItemsSelected;

        public PopupWindowUndoRedoHistory()
        {
            InitializeComponent();
            lbxItems.ScrollInfo.VScroll_Scroll += new System.Windows.Forms.ScrollEventHandler(this.lbxItems_VScroll_Scroll);
            lbxItems.ScrollInfo.VScroll_ValueChanged += new System.EventHandler(this.lbxItems_VScroll_ValueChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the scroll handlers added in the constructor.
                lbxItems.ScrollInfo.VScroll_Scroll -= new System.Windows.Forms.ScrollEventHandler(this.lbxItems_VScroll_Scroll);
                lbxItems.ScrollInfo.VScroll_ValueChanged -= new System.EventHandler(this.lbxItems_VScroll_ValueChanged);
            }

            base.Dispose(disposing);
        }

        public DevExpress.XtraEditors.Controls.ListBoxItemCollection Items
        {
            get
            {
                return lbxItems.Items;
            }
        }

        public int SelectedIndex
        {
            get
            {
                // Count minus one equals the last selected row because SelectItems marks rows 0
                // through n; it is -1 when nothing is selected.
                return lbxItems.SelectedIndices.Count - 1;
            }

            set
            {
                SelectItems(value);
            }
        }

        public int PreferredHeight
        {
            get
            {
                // Example: 20 items with ItemHeight 14 are capped at 12 rows, 168 pixels plus the
                // label; a single item is given two rows' height.
                int count = lbxItems.Items.Count;

                if (count > 12)
                {
                    count = 12;
                }
                if (count == 1)
                {
                    count++;
                }

                return (count * lbxItems.ItemHeight) + lbItemsInfo.Height;
            }
        }

        public bool Undo
        {
            get
            {
                return undo;
            }

            set
            {
                undo = value;
            }
        }

        private void OnItemsSelected()
        {
            if (ItemsSelected != null)
            {
                ItemsSelected(this, System.EventArgs.Empty);
            }
        }

        private void SelectItems(int lastIndex)
        {
            // Negative indexes, such as -1 from pointing outside any row, leave the selection
            // unchanged.
            if (lastIndex < 0)
            {
                return;
            }

            lbxItems.BeginUpdate();
            lbxItems.SelectedIndex = lastIndex;
            // Every row up to lastIndex is marked, so index 3 selects four rows.
            for (int i = 0; i <= lastIndex; i++)
            {
                lbxItems.SetSelected(i, true);
            }

            lbxItems.EndUpdate();
            // The label counts actions as lastIndex + 1, e.g. 4 for index 3, and uses the
            // single-action text for index 0.
            if (Undo)
            {
                lbItemsInfo.Text = lastIndex == 0 ? Devart.Shell.ShellSR.UndoSingleAction : System.String.Format(System.Globalization.CultureInfo.CurrentCulture, Devart.Shell.ShellSR.UndoActions, lastIndex + 1);
            }
            else
            {
                lbItemsInfo.Text = lastIndex == 0 ? Devart.Shell.ShellSR.RedoSingleAction : System.String.Format(System.Globalization.CultureInfo.CurrentCulture, Devart.Shell.ShellSR.RedoActions, lastIndex + 1);
            }
        }

        /// <summary>
        /// Builds a one-column table: the list fills the top row and the label sits in an
        /// auto-sized row under it. MultiSimple selection lets rows 0 through n stay selected
        /// together.
        /// </summary>
        private void InitializeComponent()
        {
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.lbxItems = new DevExpress.XtraEditors.ListBoxControl();
            this.lbItemsInfo = new DevExpress.XtraEditors.LabelControl();
            ((System.Windows.Forms.Control)this).SuspendLayout();
            this.tlpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
            this.tlpMain.Controls.Add((System.Windows.Forms.Control)this.lbxItems, 0, 0);
            this.tlpMain.Controls.Add((System.Windows.Forms.Control)this.lbItemsInfo, 0, 1);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 2;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.Size = new System.Drawing.Size(565, 368);
            this.tlpMain.TabIndex = 0;
            this.lbxItems.Appearance.Options.UseFont = true;
            this.lbxItems.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lbxItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbxItems.ItemHeight = 14;
            this.lbxItems.Name = "lbxItems";
            this.lbxItems.Location = new System.Drawing.Point(0, 0);
            this.lbxItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lbxItems.ShowToolTips = false;
            this.lbxItems.Size = new System.Drawing.Size(167, 22);
            this.lbxItems.TabIndex = 0;
            this.lbxItems.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.lbxItems_PreviewKeyDown);
            this.lbxItems.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lbxItems_MouseMove);
            this.lbxItems.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbxItems_MouseDown);
            this.lbxItems.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbxItems_MouseUp);
            this.lbxItems.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.lbxItems_MouseWheel);
            this.lbxItems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxItems_KeyDown);
            this.lbItemsInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lbItemsInfo.Name = "lbItemsInfo";
            this.lbItemsInfo.Size = new System.Drawing.Size(167, 22);
            this.lbItemsInfo.TabIndex = 1;
            this.lbItemsInfo.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lbItemsInfo.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            ((System.Windows.Forms.Control)this).Controls.Add((System.Windows.Forms.Control)this.tlpMain);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            ((System.Windows.Forms.Control)this).ResumeLayout();
        }

        private void lbxItems_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            lbxItems.Focus();

            int index = lbxItems.SelectedIndex;
            // Return raises ItemsSelected without moving; Page Down and Page Up move by 12 rows,
            // matching PreferredHeight's 12-row cap, and other keys reselect the current row.
            switch (e.KeyData)
            {
                case System.Windows.Forms.Keys.Return:
                    this.OnItemsSelected();
                    return;
                case System.Windows.Forms.Keys.Down:
                    index++;
                    break;
                case System.Windows.Forms.Keys.Up:
                    index--;
                    break;
                case System.Windows.Forms.Keys.End:
                    index = lbxItems.ItemCount - 1;
                    break;
                case System.Windows.Forms.Keys.Home:
                    index = 0;
                    break;
                case System.Windows.Forms.Keys.Next:
                    index += 12;
                    break;
                case System.Windows.Forms.Keys.Prior:
                    index -= 12;
                    break;
            }

            // Example: at index 5 of 8 rows, Page Down gives 17, clamped to 7.
            index = System.Math.Max(0, System.Math.Min(lbxItems.ItemCount - 1, index));
            SelectItems(index);
            lastTopIndex = lbxItems.TopIndex;
        }

        private void lbxItems_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            wheelScrolled = true;
            wheelUp = e.Delta > 0;
        }

        /// <summary>
        /// Acts only on scroll changes caused by the wheel: scrolling up selects to the new top
        /// row, scrolling down to the row just past the visible area, or the last row if none.
        /// </summary>
        private void lbxItems_VScroll_ValueChanged(object sender, System.EventArgs e)
        {
            if (!wheelScrolled)
            {
                return;
            }

            wheelScrolled = false;
            if (wheelUp)
            {
                SelectItems(lbxItems.TopIndex);
            }
            else
            {
                // Example: a 168-pixel list with 14-pixel rows holds 12 rows, so with TopIndex 3
                // row 15 is selected, capped at the last row.
                double visibleCount = (System.Convert.ToDouble(lbxItems.Height) / lbxItems.ItemHeight);
                SelectItems(System.Math.Min(lbxItems.ItemCount - 1, lbxItems.TopIndex + System.Convert.ToInt32(System.Math.Truncate(visibleCount))));
            }

            lastTopIndex = lbxItems.TopIndex;
        }

        private void lbxItems_VScroll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // Scrolling down selects the last fully visible row, e.g. TopIndex 4 and 12 visible
            // rows give 15; scrolling up selects the new top row; no change does nothing.
            if (e.NewValue > lastTopIndex)
            {
                double visibleCount = (System.Convert.ToDouble(lbxItems.Height) / lbxItems.ItemHeight);
                SelectItems(lbxItems.TopIndex + System.Convert.ToInt32(System.Math.Truncate(visibleCount)) - 1);
            }
            else
            {
                if (e.NewValue < lastTopIndex)
                {
                    SelectItems(e.NewValue);
                }
            }

            lastTopIndex = lbxItems.TopIndex;
        }

        private void lbxItems_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            lbxItems.Focus();
            // Hovering selects from the first row to the row under the pointer.
            SelectItems(lbxItems.IndexFromPoint(e.Location));
        }

        private void lbxItems_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                OnItemsSelected();
            }
        }

        private void lbxItems_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A left press clears the row under the pointer before the release raises
                // ItemsSelected.
                lbxItems.SetSelected(lbxItems.IndexFromPoint(e.Location), false);
            }
        }

        private void lbxItems_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Marks every key as handled so the list box's own key handling does not move the
            // selection again after PreviewKeyDown.
            e.Handled = true;
        }
    }
}
