/*
 * Shows a list box with a caption strip under it for choosing how many undo or redo steps to
 * apply. Highlighting item N selects every item from 0 through N, and the caption reports the
 * count. The keyboard, mouse-move, wheel and scroll-bar handlers all go through
 * HighilghtListItems. The scroll field keeps the list's top index between scroll events so the
 * next event can tell which way it moved. Enter or a left mouse release raises ItemClick, and the
 * owner then reads SelectedIndex.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.Shell
{
	public class ListBoxInfoControl : PanelControl
	{
		private const int maxVisibleItemsCount = 12;
		private Label lbItemsInfo;
		private ListBoxControl lbxItems;
		private int scroll;
		private bool inMouseWheel;
		private bool isMouseWheelForward;
		private bool undo;

		public event EventHandler ItemClick;

		public ListBoxInfoControl()
		{
			this.InitializeComponent();
			this.lbxItems.ScrollInfo.VScroll_Scroll += vScrollBar_Scroll;
			this.lbxItems.ScrollInfo.VScroll_ValueChanged += vScrollBar_ValueChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.lbxItems.ScrollInfo.VScroll_Scroll -= vScrollBar_Scroll;
				this.lbxItems.ScrollInfo.VScroll_ValueChanged -= vScrollBar_ValueChanged;
			}
			base.Dispose(disposing);
		}

		public DevExpress.XtraEditors.Controls.ListBoxItemCollection Items
		{
			get { return this.lbxItems.Items; }
		}
		public int SelectedIndex
		{
			// Taken from the number of selected items, which equals the highlighted index because
			// HighilghtListItems selects a run of items starting at 0.
			get { return this.lbxItems.SelectedIndices.Count - 1; }
			set { this.HighilghtListItems(value); }
		}
		public int VisibleHeight
		{
			get
			{
				int count = this.lbxItems.Items.Count;
				// Shows at most 12 rows and never fewer than two; for example, 20 items of height
				// 14 give 12 * 14 plus the caption height.
				if (count > maxVisibleItemsCount)
				{
					count = maxVisibleItemsCount;
				}
				if (count == 1)
				{
					count++;
				}
				return count * this.lbxItems.ItemHeight + this.lbItemsInfo.Height;
			}
		}
		public bool Undo
		{
			get { return this.undo; }
			set { this.undo = value; }
		}

		private void OnItemClick()
		{
			if (this.ItemClick != null)
			{
				this.ItemClick(this, EventArgs.Empty);
			}
		}

		private void HighilghtListItems(int index)
		{
			// A negative index, such as a point outside any item, is ignored.
			if (index < 0)
			{
				return;
			}

			this.lbxItems.BeginUpdate();
			this.lbxItems.SelectedIndex = index;
			for (int i = 0; i <= index; i++)
			{
				this.lbxItems.SetSelected(i, true);
			}
			this.lbxItems.EndUpdate();

			if (this.undo)
			{
				// Index 0 uses the single-action string; otherwise the count is index + 1, so
				// index 4 reports 5 actions.
				this.lbItemsInfo.Text = index == 0 ?
					ShellSR.UndoSingleAction : string.Format(CultureInfo.CurrentCulture, ShellSR.UndoActions, index + 1);
			}
			else
			{
				this.lbItemsInfo.Text = index == 0 ?
					ShellSR.RedoSingleAction : string.Format(CultureInfo.CurrentCulture, ShellSR.RedoActions, index + 1);
			}
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lbxItems = new ListBoxControl();
			this.lbItemsInfo = new Label();
			this.SuspendLayout();
			// 
			// lbxItems
			// 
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
			this.lbxItems.PreviewKeyDown += new PreviewKeyDownEventHandler(this.lbxItems_PreviewKeyDown);
			this.lbxItems.MouseMove += new MouseEventHandler(this.lbxItems_MouseMove);
			this.lbxItems.MouseDown += new MouseEventHandler(this.lbxItems_MouseDown);
			this.lbxItems.MouseUp += new MouseEventHandler(this.lbxItems_MouseUp);
			this.lbxItems.MouseWheel += new MouseEventHandler(this.lbxItems_MouseWheel);
			this.lbxItems.KeyDown += new KeyEventHandler(this.lbxItems_KeyDown);
			// 
			// lbItemsInfo
			// 
			this.lbItemsInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lbItemsInfo.BackColor = SystemColors.ControlLight;
			this.lbItemsInfo.Dock = DockStyle.Bottom;
			this.lbItemsInfo.Name = "lbItemsInfo";
			this.lbItemsInfo.Size = new Size(167, 22);
			this.lbItemsInfo.TabIndex = 1;
			this.lbItemsInfo.TextAlign = ContentAlignment.MiddleCenter;
			this.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			// 
			// ListBoxInfoControl
			// 
			this.Controls.Add(this.lbxItems);
			this.Controls.Add(this.lbItemsInfo);
			this.ResumeLayout();

		}
		#endregion

		#region Events
		private void lbxItems_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			this.lbxItems.Focus();
			int newIndex = this.lbxItems.SelectedIndex;
			// Each key moves the index and falls through to default, which clamps it to the list.
			// With 5 items and index 3, PageDown gives 15, clamped to 4. Keys not listed here
			// re-highlight the current index.
			switch (e.KeyData)
			{
				case Keys.Down:
					newIndex++;
					goto default;
				case Keys.Up:
					newIndex--;
					goto default;
				case Keys.End:
					newIndex = lbxItems.ItemCount - 1;
					goto default;
				case Keys.Home:
					newIndex = 0;
					goto default;
				case Keys.PageDown:
					newIndex += maxVisibleItemsCount;
					goto default;
				case Keys.PageUp:
					newIndex -= maxVisibleItemsCount;
					goto default;
				case Keys.Return:
					this.OnItemClick();
					return;
				default:
					newIndex = Math.Max(0, Math.Min(lbxItems.ItemCount - 1, newIndex));
					this.HighilghtListItems(newIndex);
					scroll = lbxItems.TopIndex;
					return;
			}
		}

		private void lbxItems_MouseWheel(object sender, MouseEventArgs e)
		{
			this.inMouseWheel = true;
			// Only records the wheel direction; the ValueChanged event that follows does the
			// highlighting.
			this.isMouseWheelForward = e.Delta > 0;
		}

		private void vScrollBar_ValueChanged(object sender, EventArgs e)
		{
			if (!this.inMouseWheel)
			{
				return;
			}
			this.inMouseWheel = false;
			if (this.isMouseWheelForward)
			{
				this.HighilghtListItems(this.lbxItems.TopIndex);
			}
			else
			{
				// Counts the rows that fit the list height by integer division. Height 168 and
				// item height 14 give 12, so with TopIndex 3 the highlight runs to index 14.
				double d = Convert.ToDouble(this.lbxItems.Height / this.lbxItems.ItemHeight);
				this.HighilghtListItems(this.lbxItems.TopIndex + Convert.ToInt32(Math.Truncate(d)) - 1);
			}
			scroll = lbxItems.TopIndex;
		}

		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			// Comparing with the top index stored last time gives the scroll direction. Scrolling
			// down highlights through the last visible row, and scrolling up highlights through
			// the new top row.
			if (e.NewValue > scroll)
			{
				double d = Convert.ToDouble(this.lbxItems.Height / this.lbxItems.ItemHeight);
				this.HighilghtListItems(this.lbxItems.TopIndex + Convert.ToInt32(Math.Truncate(d)) - 1);
			}
			else if (e.NewValue < scroll)
			{
				this.HighilghtListItems(e.NewValue);
			}
			scroll = lbxItems.TopIndex;
		}

		private void lbxItems_MouseMove(object sender, MouseEventArgs e)
		{
			this.lbxItems.Focus();
			this.HighilghtListItems(this.lbxItems.IndexFromPoint(e.Location));
		}

		private void lbxItems_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.OnItemClick();
			}
		}

		private void lbxItems_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				int index = this.lbxItems.IndexFromPoint(e.Location);
				if (index >= 0)
					this.lbxItems.SetSelected(index, false);
			}
		}

		private void lbxItems_KeyDown(object sender, KeyEventArgs e)
		{
			// Marks every key as handled; navigation is done in the PreviewKeyDown handler.
			e.Handled = true;
		}
		#endregion
	}
}
