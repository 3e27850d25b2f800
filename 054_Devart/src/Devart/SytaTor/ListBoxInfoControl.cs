/*
 * A borderless panel that pairs a multi-select list with a footer label reporting how many undo or
 * redo actions are chosen. Selection is set by marking every item from the first one up to a
 * chosen index. That index comes from hovering, from arrow, Home, End and paging keys, from the
 * mouse wheel or from the scroll bar. Enter or a left-button release raises ItemClick. Wheel input
 * is handled in two steps: OnMouseWheel only records the direction, and the scroll bar's
 * ValueChanged handler then picks the row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.SytaTor
{
    public class ListBoxInfoControl : PanelControl
    {
        private const int VisibleItems = 12;

        private Label lbItemsInfo;

        private ListBoxControl lbxItems;

        private ScrollBarBase scrollBar;

        /// <summary>
        /// List TopIndex saved after each keyboard or scroll change; OnScroll compares against it
        /// to tell the scroll direction.
        /// </summary>
        private int prevIndex;

        /// <summary>
        /// Set by a wheel turn and cleared by OnValueChanged, so only wheel-driven scrolls change
        /// the selection there.
        /// </summary>
        private bool itemsScrolled;

        private bool scrollUp;

        private bool undo;

        /// <summary>
        /// Backing delegate for ItemClick, invoked on Enter or on a left-button release.
        /// </summary>
        private EventHandler itemClick;

        #region Properties

        public ListBoxInfoControl()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it reads the scroll bar from the list
            // created there.
            scrollBar = lbxItems.ViewInfo.GetVScrollBar();
            scrollBar.Scroll += new ScrollEventHandler(OnScroll);
            scrollBar.ValueChanged += new EventHandler(OnValueChanged);
        }

        public ListBoxItemCollection Items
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
                // Relies on SetSelectedIndex marking items 0 through index, so the count of
                // selected items minus one gives that index.
                return lbxItems.SelectedIndices.Count - 1;
            }
            set
            { 
                SetSelectedIndex(value);
            }
        }

        public int VisibleHeight
        {
            get
            {
                int itemsCount = lbxItems.Items.Count;

                if (itemsCount > VisibleItems)
                    itemsCount = VisibleItems;

                // Caps the height at 12 rows, so 20 items at 14 pixels with a 22-pixel label gives
                // 12*14+22 = 190.
                return itemsCount * lbxItems.ItemHeight + lbItemsInfo.Height;
            }
        }

		public bool Undo
		{
			get { return undo; }
			set { undo = value; }
		}
        
		#endregion

        #region events

        public event EventHandler ItemClick
        {
            add
            {
                itemClick += value;
            }
            remove
            {
                itemClick -= value;
            }
        }

        #endregion

        #region Methods

        private void RaiseItemClicked()
        {
            if (itemClick != null)
            itemClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// Negative input, such as IndexFromPoint missing every item, is ignored.
        /// </summary>
        private void SetSelectedIndex(int index)
        {
            if (index < 0)
                return;

            lbxItems.BeginUpdate();
            lbxItems.SelectedIndex = index;

            for (int i = 0; i <= index; i++)
            {
                lbxItems.SetSelected(i, true);
            }

            lbxItems.EndUpdate();

			if (undo)
                lbItemsInfo.Text = index == 0
                    ? ShellSR.UndoSingleAction
                    : string.Format(ShellSR.UndoActions, index + 1);
			else
                lbItemsInfo.Text = index == 0
                    ? ShellSR.RedoSingleAction
                    : string.Format(ShellSR.RedoActions, index + 1);
        }

        private void InitializeComponent()
        {
            this.lbxItems = new ListBoxControl();
            this.lbItemsInfo = new Label();
            this.SuspendLayout();

            this.lbxItems.Appearance.Options.UseFont = true;
            this.lbxItems.BorderStyle = BorderStyles.NoBorder;
            this.lbxItems.Dock = DockStyle.Fill;
            this.lbxItems.ItemHeight = 14;
            this.lbxItems.Name = "lbxItems";
            this.lbxItems.Location = new Point(0, 0);
            this.lbxItems.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.lbxItems.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lbxItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lbxItems.ShowToolTips = false;
            this.lbxItems.Size = new Size(167, 168);
            this.lbxItems.TabIndex = 0;
            this.lbxItems.PreviewKeyDown += new PreviewKeyDownEventHandler(OnPreviewKeyDown);
            this.lbxItems.MouseMove += new MouseEventHandler(OnMouseMove);
            this.lbxItems.MouseDown += new MouseEventHandler(OnMouseDown);
            this.lbxItems.MouseUp += new MouseEventHandler(OnMouseUp);
            this.lbxItems.MouseWheel += new MouseEventHandler(OnMouseWheel);
            this.lbxItems.KeyDown += new KeyEventHandler(OnKeyDown);

            this.lbItemsInfo.BorderStyle = BorderStyle.None;
            this.lbItemsInfo.BackColor = SystemColors.ControlLight;
            this.lbItemsInfo.Dock = DockStyle.Bottom;
            this.lbItemsInfo.Name = "lbItemsInfo";
            this.lbItemsInfo.Size = new Size(167, 22);
            this.lbItemsInfo.TabIndex = 1;
            this.lbItemsInfo.TextAlign = ContentAlignment.MiddleCenter;
            this.BorderStyle = BorderStyles.NoBorder;
            this.Controls.Add(this.lbxItems);
            this.Controls.Add(this.lbItemsInfo);
            this.ResumeLayout();
        }

        private void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            lbxItems.Focus();

            int index = lbxItems.SelectedIndex;

            switch (e.KeyData)
            {
                case Keys.Down: index++; goto default;
                case Keys.Up: index--; goto default;
                case Keys.End: index = lbxItems.ItemCount - 1; goto default;
                case Keys.Home: index = 0; goto default;
                // Keys.Next and Keys.Prior are PageDown and PageUp, which move 12 rows.
                case Keys.Next: index = index + VisibleItems; goto default;
                case Keys.Prior: index = index - VisibleItems; goto default;

                case Keys.Return:
                    // Returns before prevIndex is updated, since Enter does not scroll.
                    RaiseItemClicked();
                    return;

                default:
                    // Clamps into range: with 20 items, 25 becomes 19 and -3 becomes 0.
                    index = Math.Max(0, Math.Min(lbxItems.ItemCount - 1, index));
                    SetSelectedIndex(index);
                    break;
            }

            prevIndex = lbxItems.TopIndex;
        }

        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            itemsScrolled = true;
            scrollUp = (e.Delta > 0);
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (!itemsScrolled)
                return;

            itemsScrolled = false;

            if (scrollUp)
            {
                // Scrolling up selects the new top row; scrolling down selects the last whole
                // visible row.
                SetSelectedIndex(lbxItems.TopIndex);
            }
            else
            {
                // Integer division gives the number of whole rows that fit, so a height of 170
                // with 14-pixel rows gives 12, and the row TopIndex+11 is selected.
                double pageSize = Convert.ToDouble(lbxItems.Height / lbxItems.ItemHeight);
                SetSelectedIndex(lbxItems.TopIndex + Convert.ToInt32(Math.Truncate(pageSize)) - 1);
            }

            prevIndex = lbxItems.TopIndex;
        }

        private void OnScroll(object sender, ScrollEventArgs e)
        {
            if (e.NewValue > prevIndex)
            {
                double pageSize = Convert.ToDouble(lbxItems.Height / lbxItems.ItemHeight);
                SetSelectedIndex(lbxItems.TopIndex + Convert.ToInt32(Math.Truncate(pageSize)) - 1);
            }
            else if (e.NewValue < prevIndex)
            {
                // Scrolling up selects the new top row; an unchanged value leaves the selection
                // alone.
                SetSelectedIndex(e.NewValue);
            }

            prevIndex = lbxItems.TopIndex;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            lbxItems.Focus();
            // Hovering moves the selection, so it follows the pointer before any click.
            SetSelectedIndex(lbxItems.IndexFromPoint(e.Location));
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                RaiseItemClicked();
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                lbxItems.SetSelected(lbxItems.IndexFromPoint(e.Location), false);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // prevent closing dropdown lists
            e.Handled = true;
        }

        #endregion
    }
}
