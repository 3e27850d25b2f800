/*
 * An owner-drawn list box that shows WizardPageInfo steps as clickable rows. Hovering an enabled
 * row can underline or highlight it and shows a hand cursor. A left button pressed and released on
 * the same enabled row, or Enter, raises ItemClick with the row index. Update replaces the items
 * and widens the control to fit the longest text, and NeedToUpdate lets callers skip this when the
 * list is unchanged. The empty area below the last item is painted on WM_PAINT, while
 * WM_ERASEBKGND is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Devart.Shell.Wizards
{
	internal class WizardListBox : ListBox
	{
		#region Fields

		private bool drawSelectedBackground;
		private bool underlineCandidate;
		private bool moveSelection;
		private Color textColor = Color.Black;
		private Color selectedItemBackgroundColor = Color.Black;
		private Color selectedTextColor = Color.White;
		private Color disabledTextColor = SystemColors.Control;
		/// <summary>
		/// Non-null only while the hand cursor is shown; it holds the cursor to restore.
		/// </summary>
		private Cursor oldCursor;
		private bool useHandCursor = true;

		/// <summary>
		/// The row the left button went down on, and the hovered row; -1 means none.
		/// </summary>
		private int mouseDownItemIndex = -1;
		private int underlinedItem = -1;

		private ItemClickedHandler onItemClicked;

		#endregion Fields

		#region Constructors

		public WizardListBox()
			: base()
		{
			this.DrawMode = DrawMode.OwnerDrawFixed;
		}

		#endregion Constructors

		#region Properties

		public bool UseHandCursor
		{
			get { return useHandCursor; }
			set
			{
				useHandCursor = value;
				// Changing the setting restores any saved cursor at once.
				if (oldCursor != null)
				{
					this.Cursor = oldCursor;
					oldCursor = null;
				}
			}
		}

		public bool UnderlineCandidate
		{
			get { return underlineCandidate; }
			set { underlineCandidate = value; }
		}

		public bool MoveSelection
		{
			get { return moveSelection; }
			set { moveSelection = value; }
		}

		public Color TextColor
		{
			get { return textColor; }
			set { textColor = value; }
		}

		public Color SelectedItemBackgroundColor
		{
			get { return selectedItemBackgroundColor; }
			set { selectedItemBackgroundColor = value; }
		}

		public bool DrawSelectedBackground
		{
			get { return drawSelectedBackground; }
			set { drawSelectedBackground = value; }
		}

		public Color SelectedTextColor
		{
			get { return selectedTextColor; }
			set { selectedTextColor = value; }
		}
		
		public Color DisabledTextColor
		{
			get { return disabledTextColor; }
			set { disabledTextColor = value; }
		}

		#endregion Properties

		#region Public methods

		/// <summary>
		/// Compares item by item, in order, through the items' IEquatable&lt;WizardPageInfo&gt;; a
		/// count difference alone returns true.
		/// </summary>
		public bool NeedToUpdate(IList<WizardPageInfo> steps)
		{
			if (this.Items.Count != steps.Count)
			{
				return true;
			}

			for (int i = 0; i < this.Items.Count; i++)
			{
				if (!((IEquatable<WizardPageInfo>)this.Items[i]).Equals(steps[i]))
				{
					return true;
				}
			}

			return false;
		}

		public void Update(IList<WizardPageInfo> steps)
		{
			BeginUpdate();
			Items.Clear();
			foreach (WizardPageInfo info in steps)
			{
				Items.Add(info);
			}
			FitToSize();
			this.EndUpdate();
		}

		#endregion Public methods

		#region Protected methods

		/// <summary>
		/// The area from the last item's bottom to the control's bottom. Example: height 100, last
		/// item bottom 60 gives y 60, height 40; with no items, Rectangle.Empty gives bottom 0, so
		/// the whole height is covered.
		/// </summary>
		protected Rectangle GetBackroundRect()
		{
			Rectangle itemRect = Rectangle.Empty;
			if (Items.Count > 0)
			{
				itemRect = this.GetItemRectangle(Items.Count - 1);
			}
			return new Rectangle(0, itemRect.Bottom, this.Width, this.Height - itemRect.Bottom);
		}

		protected virtual void PaintBackground(Graphics g, Rectangle bounds)
		{
			using (SolidBrush br = new SolidBrush(this.BackColor))
			{
				g.FillRectangle(br, bounds);
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index == -1 || e.Index >= this.Items.Count)
			{
				base.OnDrawItem(e);
				return;
			}
			bool enabled = IsEnabled(e.Index);
			Color textColor = this.textColor;

			bool selected = false;

			// A row is highlighted only when DrawSelectedBackground is on and the row is selected
			// or, with MoveSelection, hovered.
			if (drawSelectedBackground)
			{
				selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
				if (selected || (moveSelection && underlinedItem == e.Index))
				{
					using (SolidBrush br = new SolidBrush(this.SelectedItemBackgroundColor))
					{
						e.Graphics.FillRectangle(br, e.Bounds);
					}
					textColor = this.SelectedTextColor;
				}
			}

			// Background is repainted for every unselected row, except a hovered row under
			// MoveSelection, which keeps the highlight just drawn.
			if (!selected && !(drawSelectedBackground && moveSelection && underlinedItem == e.Index))
			{
				using (SolidBrush br = new SolidBrush(this.BackColor))
				{
					e.Graphics.FillRectangle(br, e.Bounds);
				}

				// The disabled colour applies only to rows that are not highlighted.
				if (!enabled)
				{
					textColor = this.DisabledTextColor;
				}
			}

			// Only an enabled, hovered row with UnderlineCandidate on gets an underlined font;
			// that font is created here and disposed below.
			Font font = enabled && underlineCandidate && underlinedItem == e.Index
				? new Font(e.Font, FontStyle.Underline)
				: e.Font;

			DevExpress.Utils.Drawing.GraphicsCache cache = new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics);
			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			// Text is inset 8 pixels, matching the 8 added in FitToSize.
			Rectangle itemRect = new Rectangle(8, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
			using (SolidBrush br = new SolidBrush(textColor))
			{
				cache.DrawString(Items[e.Index].ToString(), font, br, itemRect, sf);
			}

			cache.Dispose();
			sf.Dispose();
			if (font != e.Font)
			{
				font.Dispose();
			}
		}

		#endregion Protected methods

		#region Overrides

		protected override void WndProc(ref Message m)
		{
			// The area below the items is painted before the base paints the rows. The default
			// erase is skipped, since rows and this area paint their own backgrounds.
			if (m.Msg == 0xF) // WM_PAINT
			{
				Rectangle backgroundRect = GetBackroundRect();
				Graphics g = Graphics.FromHwnd(m.HWnd);
				PaintBackground(g, backgroundRect);
				g.Dispose();
			}
			else if (m.Msg == 0x14) // WM_ERASEBKGND
			{
				m.Result = new IntPtr(0);
				return;
			}

			base.WndProc(ref m);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int itemIndex = IndexFromPointCustom(e.X, e.Y);

			// Moving off the pressed row cancels the pending click.
			if (mouseDownItemIndex > -1 && itemIndex != mouseDownItemIndex)
			{
				mouseDownItemIndex = -1;
			}

			UpdateUnderlined(itemIndex);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			mouseDownItemIndex = -1;
			// Refresh is called only when a row was underlined, to remove the underline.
			if (underlinedItem != -1)
			{
				underlinedItem = -1;
				this.Refresh();
			}
			else
			{
				underlinedItem = -1;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left)
			{
				int itemIndex = IndexFromPointCustom(e.X, e.Y);
				// A click counts only when release and press hit the same enabled row.
				if (itemIndex >= 0 && itemIndex == mouseDownItemIndex && IsEnabled(itemIndex))
				{
					OnItemClicked(itemIndex);
				}
				mouseDownItemIndex = -1;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
			{
				mouseDownItemIndex = IndexFromPointCustom(e.X, e.Y);
				// A press outside any row is stored as -1, so its release raises nothing.
				if (mouseDownItemIndex < 0 || mouseDownItemIndex >= this.Items.Count)
				{
					mouseDownItemIndex = -1;
				}
			}
		}

		protected virtual void OnItemClicked(int itemIndex)
		{
			if (onItemClicked != null)
				onItemClicked(this, itemIndex);
		}

		#endregion Overrides

		#region Helpers

		private void FitToSize()
		{
			if (Items.Count == 0)
				return;

			float maxWidth = 0;
			using (Graphics g = this.CreateGraphics())
			{
				for (int i = 0; i < Items.Count; i++)
				{
					SizeF size = g.MeasureString(Items[i].ToString(), this.Font);
					if (size.Width > maxWidth)
					{
						maxWidth = size.Width;
					}
				}
			}

			// The 8 matches the text inset. The control only widens, never shrinks.
			int newClientWidth = Convert.ToInt32(Math.Ceiling(maxWidth)) + 8;

			if (newClientWidth > ClientSize.Width)
			{
				ClientSize = new Size(newClientWidth, ClientSize.Height);
				this.Refresh();
			}
		}

		/// <summary>
		/// Redraws one row by calling OnDrawItem with a fresh Graphics, marking it selected when it
		/// matches SelectedIndex.
		/// </summary>
		private void UpdateItem(int index)
		{
			using (Graphics g = this.CreateGraphics())
			{
				DrawItemState state = SelectedIndex == index ? DrawItemState.Selected : DrawItemState.None;
				DrawItemEventArgs e = new DrawItemEventArgs(g, this.Font, this.GetItemRectangle(index), index, state);
				this.OnDrawItem(e);
			}
		}

		/// <summary>
		/// The hand cursor is set only on entering an enabled row while none is saved, so moving on
		/// to a disabled row keeps it until the pointer leaves all rows. The old and new hovered
		/// rows are both redrawn.
		/// </summary>
		private void UpdateUnderlined(int itemIndex)
		{
			if (itemIndex >= 0)
			{
				if (useHandCursor && oldCursor == null)
				{
					if(IsEnabled(itemIndex))
					{
						oldCursor = Cursor;
						Cursor = Cursors.Hand;
					}
				}
				
				if (underlinedItem != itemIndex)
				{
					int item = underlinedItem;
					underlinedItem = itemIndex;
					if (item >= 0)
					{
						UpdateItem(item);
					}
					UpdateItem(underlinedItem);
				}
			}
			else
			{
				if (useHandCursor && oldCursor != null)
				{
					Cursor = oldCursor;
					oldCursor = null;
				}
				if (underlinedItem != -1)
				{
					int temp = underlinedItem;
					underlinedItem = -1;
					UpdateItem(temp);
				}
			}
		}

		private bool IsEnabled(int index)
		{
			return ((WizardPageInfo)Items[index]).AllowNavigation;
		}

		/// <summary>
		/// The index is kept only when the point lies inside that row's rectangle, computed from
		/// TopIndex and ItemHeight; otherwise -1. Example: ItemHeight 20, TopIndex 2, index 5 gives
		/// a row from y 60 to 80.
		/// </summary>
		protected virtual int IndexFromPointCustom(int x, int y)
		{
			int ind = IndexFromPoint(x, y);

			if(ind >= 0)
			{
				using (Graphics g = this.CreateGraphics())
				{
					SizeF size = g.MeasureString(Items[ind].ToString(), this.Font);
					Rectangle boundRect = new Rectangle(0, (ind - TopIndex) * ItemHeight, Width, ItemHeight);
					if (!boundRect.Contains(x, y))
						return -1;
				}
			}

			return ind;
		}

		#endregion Helpers

		public event ItemClickedHandler ItemClick
		{
			add { this.onItemClicked += value; }
			remove { this.onItemClicked -= value; }
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// Enter passes SelectedIndex as it is, with no enabled check; it is -1 when nothing is
			// selected.
			if (e.KeyChar == '\r')
			{
				OnItemClicked(this.SelectedIndex);
			}
		}
	}
}
