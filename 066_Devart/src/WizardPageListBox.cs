/*
 * Owner-drawn list box that shows wizard pages as clickable entries. SetPages fills it with
 * WizardPageInfo items and widens the control when needed to fit the widest text. OnDrawItem
 * paints rows with selection, hover and disabled colours, and WndProc fills the area below the
 * last item and blocks background erasing. Mouse handling tracks the item under the pointer in
 * hoverIndex and swaps to a hand cursor over navigable items. PageClicked is raised when the left
 * button is pressed and released on the same navigable item, or when Enter is pressed on a
 * navigable selected item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Events;
using Devart.Shell.Wizards;

internal class WizardPageListBox : ListBox {
	public WizardPageListBox() {
		// Fixed-height owner drawing makes OnDrawItem paint every row, and GetItemAt relies on
		// every row having the same ItemHeight.
		DrawMode = DrawMode.OwnerDrawFixed;
	}

	#region Properties
	public System.Drawing.Color TextColor {
		get { return textColor; }
		set { textColor = value; }
	}
	private System.Drawing.Color textColor = Color.Black;

	public System.Drawing.Color SelectionBackColor {
		get { return selectionBackColor; }
		set { selectionBackColor = value; }
	}
	private System.Drawing.Color selectionBackColor = Color.Black;

	public System.Drawing.Color SelectionTextColor {
		get { return selectionTextColor; }
		set { selectionTextColor = value; }
	}
	private System.Drawing.Color selectionTextColor = Color.White;

	public System.Drawing.Color DisabledTextColor {
		get { return disabledTextColor; }
		set { disabledTextColor = value; }
	}
	private System.Drawing.Color disabledTextColor = SystemColors.Control;
	#endregion

	public bool HighlightSelected {
		get { return highlightSelected; }
		set { highlightSelected = value; }
	}
	private bool highlightSelected;

	public bool UnderlineHover {
		get { return underlineHover; }
		set { underlineHover = value; }
	}
	private bool underlineHover;

	public bool HoverHighlight {
		get { return hoverHighlight; }
		set { hoverHighlight = value; }
	}
	private bool hoverHighlight;

	public bool HandCursorEnabled {
		get { return handCursorEnabled; }
		set {
			// Changing the setting restores any cursor saved during hover, so no hand cursor is
			// left behind.
			handCursorEnabled = value;
			if (savedCursor != null) {
				this.Cursor = savedCursor;
				savedCursor = null;
			}
		}
	}
	private bool handCursorEnabled = true;
	/// <summary>
	/// This is the cursor to restore later. A non-null value means HandleHover has switched the
	/// control to the hand cursor.
	/// </summary>
	private Cursor savedCursor;

	/**
	<summary>Checks whether the given pages differ from the items of this list box.</summary>
	<param name="pages">The pages to compare with the items of the listbox.</param>
	<returns>True if the pages differ from the items, false otherwise.</returns>
	*/
	public bool PagesDiffer(IList<WizardPageInfo> pages) {
		// A count mismatch returns true at once. Otherwise items are compared pairwise, in order,
		// through the item's IEquatable<WizardPageInfo> implementation.
		if (this.Items.Count != pages.Count)
			return true;
		for (int i = 0; i < this.Items.Count; ++i) {
			if (!((IEquatable<WizardPageInfo>)this.Items[i]).Equals(pages[i]))
				return true;
		}
		return false;
	}

	/**
	<summary>Sets new items of this list box.</summary>
	<param name="pages">The new items to be placed into the listbox</param>
	*/
	public void SetPages(IList<WizardPageInfo> pages) {
		this.BeginUpdate();
		this.Items.Clear();
		foreach (WizardPageInfo pageInfo in pages) {
			this.Items.Add(pageInfo);
		}
		AdjustWidth();
		this.EndUpdate();
	}

	/// <summary>
	/// The free area runs from the bottom of the last item to the control's bottom. With no items
	/// it is the whole control, since Rectangle.Empty has Bottom 0.
	/// </summary>
	protected Rectangle GetFreeArea() {
		// Get the bounds for the free area
		Rectangle freeBounds = Rectangle.Empty;
		if (this.Items.Count > 0) {
			freeBounds = GetItemRectangle(Items.Count - 1);
		}
		return new Rectangle(0, freeBounds.Bottom, this.Width, this.Height - freeBounds.Bottom);
	}

	protected virtual void PaintEmptyArea(Graphics g, Rectangle freeBounds) {
		using (SolidBrush fillBrush = new SolidBrush(this.BackColor)) {
			g.FillRectangle(fillBrush, freeBounds);
		}
	}

	protected override void OnDrawItem(DrawItemEventArgs e) {
		// Index -1 occurs when there is no item to draw, and such cases get the default drawing.
		if (e.Index == -1 || e.Index >= this.Items.Count) {
			base.OnDrawItem(e);
			return;
		}
		bool navigable = IsNavigable(e.Index);
		Color foreColor = textColor;
		bool selected = false;

		// The selection and hover fills happen only with highlightSelected. The hover fill also
		// needs hoverHighlight and the pointer over this item.
		if (highlightSelected) {
			selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
			if (selected || (hoverHighlight && hoverIndex == e.Index)) {
				using (SolidBrush highlightBackgroundBrush = new SolidBrush(SelectionBackColor)) {
					e.Graphics.FillRectangle(highlightBackgroundBrush, e.Bounds);
				}
				foreColor = SelectionTextColor;
			}
		}

		// A non-selected item without a hover fill is repainted with the plain background;
		// disabled colour only replaces the text colour of such items.
		if (!selected && !(highlightSelected && hoverHighlight && hoverIndex == e.Index)) {
			using (SolidBrush backgroundBrush = new SolidBrush(this.BackColor)) {
				e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
			}

			if (!navigable) {
				foreColor = DisabledTextColor;
			}
		}

		// Underline is used only for a navigable item under the pointer. The created Font is
		// disposed at the end because it differs from e.Font.
		Font usedFont = navigable && underlineHover && hoverIndex == e.Index ? new Font(e.Font, FontStyle.Underline) : e.Font;
		DevExpress.Utils.Drawing.GraphicsCache cache = new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics);
		StringFormat format = new StringFormat();
		format.LineAlignment = StringAlignment.Center;

		// Text starts 8 pixels from the left, matching the 8-pixel margin that AdjustWidth adds.
		Rectangle stringBounds = new Rectangle(8, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);

		using (SolidBrush brush = new SolidBrush(foreColor)) {
			cache.DrawString(this.Items[e.Index].ToString(), usedFont, brush, stringBounds, format);
		}
		cache.Dispose();
		format.Dispose();
		if (usedFont != e.Font)
			usedFont.Dispose();
	}

	protected override void WndProc(ref Message m) {
		// For message 0x000F, the area below the last item is filled with BackColor before the
		// default handling runs.
		if (m.Msg == 0x000F) {
			Rectangle freeBounds = this.GetFreeArea();
			Graphics g = Graphics.FromHwnd(m.HWnd);
			this.PaintEmptyArea(g, freeBounds);
			g.Dispose();
		}
		else if (m.Msg == 0x0014) { // Block the background erasing
			m.Result = new IntPtr(0);
			return;
		}
		base.WndProc(ref m);
	}
#region Focusable behavior
	
	public event PageClickedHandler PageClicked;

	protected override void OnMouseMove(MouseEventArgs e) {
		base.OnMouseMove(e);
		int index = GetItemAt(e.X, e.Y);

		// A press is cancelled once the pointer moves off the pressed item, so dragging away and
		// releasing raises no click.
		if (pressedIndex > -1) {
			if (index != pressedIndex)
				pressedIndex = -1;
		}

		HandleHover(index);
	}
	/// <summary>
	/// Index of the item that received the left-button press, or -1 when there is none or the press
	/// was cancelled.
	/// </summary>
	private int pressedIndex = -1;

	protected override void OnMouseLeave(EventArgs e) {
		base.OnMouseLeave(e);
		// Leaving the control cancels a pending press and clears hover, refreshing only if an item
		// was hovered.
		pressedIndex = -1;
		if (hoverIndex != -1) {
			hoverIndex = -1;
			Refresh();
		} else
			hoverIndex = -1;
	}

	protected override void OnMouseUp(MouseEventArgs e) {
		base.OnMouseUp(e);
		if (e.Button == MouseButtons.Left) {
			int index = GetItemAt(e.X, e.Y);
			// A click needs the release on the item that got the press. Pressing and releasing on
			// 2 raises PageClicked(2), while moving from 2 to 3 resets pressedIndex, so nothing is
			// raised.
			if (index >= 0 && index == pressedIndex && IsNavigable(index))
				OnPageClicked(index);
			pressedIndex = -1;
		}
	}

	protected override void OnMouseDown(MouseEventArgs e) {
		base.OnMouseDown(e);
		if (e.Button == MouseButtons.Left) {
			pressedIndex = GetItemAt(e.X, e.Y);
			if (pressedIndex < 0 || pressedIndex >= this.Items.Count)
				pressedIndex = -1;
		}
	}

	protected virtual void OnPageClicked(int index) {
		if (this.PageClicked != null)
			this.PageClicked(this, index);
	}

	protected virtual int GetItemAt(int x, int y) {
		// An index is kept only when the point lies inside that item's row, computed from TopIndex
		// and ItemHeight. With TopIndex 2 and ItemHeight 20, index 3 covers y 20 to 39.
		int index = this.IndexFromPoint(x, y);
		if (index >= 0) {
			using (Graphics g = this.CreateGraphics()) {
				SizeF size = g.MeasureString(this.Items[index].ToString(), this.Font);
				// Row bounds assume fixed item height and account for the scrolling offset; the
				// measured size is not used.
				Rectangle rect = new Rectangle(0, (index - this.TopIndex) * this.ItemHeight, this.Width, this.ItemHeight);
				if (!rect.Contains(x, y))
					return -1;
			}
		}
		return index;
	}

	protected override void OnKeyPress(KeyPressEventArgs e) {
		base.OnKeyPress(e);
		// Enter reports the selected index only when it is a navigable item.
		if (e.KeyChar == '\r' && this.SelectedIndex >= 0 && this.SelectedIndex < this.Items.Count && IsNavigable(this.SelectedIndex))
			OnPageClicked(this.SelectedIndex);
	}
	
	private void AdjustWidth() {
		if (this.Items.Count == 0)
			return;
		float maxWidth = 0;
		SizeF size;
		using (Graphics g = this.CreateGraphics()) {
			for (int i = 0; i < this.Items.Count; ++i) {
				size = g.MeasureString(this.Items[i].ToString(), this.Font);
				if (size.Width > maxWidth)
					maxWidth = size.Width;
			}
		}
		// The widest text is rounded up and 8 pixels of margin are added, so 101.3 becomes 110.
		// The control only grows here and never shrinks.
		int width = Convert.ToInt32(Math.Ceiling(maxWidth)) + 8;
		if (width > this.ClientSize.Width) {
			this.ClientSize = new Size(width, this.ClientSize.Height);
			this.Refresh();
		}
	}

	private void RedrawItem(int index) {
		using (Graphics graphics = CreateGraphics()) {
			// The item is redrawn outside normal painting, with a state that is only Selected or
			// None, based on SelectedIndex.
			DrawItemState state = (this.SelectedIndex == index) ?
			    DrawItemState.Selected : DrawItemState.None;
			DrawItemEventArgs e = new DrawItemEventArgs(graphics, this.Font,
			                                          this.GetItemRectangle(index), index, state);

			OnDrawItem(e);
		}
	}

	/*
	The method that actually handles the mouse being over the cell which
	value can be selected
	*/
	private void HandleHover(int index) {
		// Over an item, the cursor switches to a hand on entering a navigable item and is restored
		// on reaching a non-navigable one.
		if (index >= 0) {
			// The following code sets the cursor to a hand, however, if a cursor was 
			// set in the inside-application host, the setting will be overriden
			if (handCursorEnabled && savedCursor == null) {
				if (IsNavigable(index)) {
					savedCursor = Cursor;
					Cursor = Cursors.Hand;
				}
			} else if (handCursorEnabled && !IsNavigable(index)) {
				Cursor = savedCursor;
				savedCursor = null;
			}
			// Only a change of hovered item triggers a repaint, and only the old and new rows are
			// repainted.
			if (hoverIndex != index) {
				int oldIndex = hoverIndex;
				hoverIndex = index;
				if (oldIndex >= 0)
					RedrawItem(oldIndex);
				RedrawItem(hoverIndex);
			}
		} else {
			// Over no item, the saved cursor is restored and the previously hovered row is
			// repainted.
			if (handCursorEnabled && savedCursor != null) {
				Cursor = savedCursor;
				savedCursor = null;
			}
			if (hoverIndex != -1) {
				int oldIndex = hoverIndex;
				hoverIndex = -1;
				RedrawItem(oldIndex);
			}
		}
	}

	/// <summary>
	/// Items are cast to WizardPageInfo, the type SetPages adds.
	/// </summary>
	private bool IsNavigable(int index) {
		WizardPageInfo page = (WizardPageInfo)this.Items[index];
		return page.AllowNavigation;
	}

	/// <summary>
	/// Index of the item under the pointer, or -1 when there is none. OnDrawItem reads it for the
	/// hover fill and underline.
	/// </summary>
	private int hoverIndex = -1;
#endregion
}
