/*
 * Shows one item at a time from an item collection, drawn by a SegmentRenderer, and lets the user
 * page through the items by clicking or by calling Step. Each index change runs SetIndex, then
 * ApplyIndex, then renderer.SetSourceAndIndex, then RefreshIfTextChanged and RefreshLayout.
 * RefreshLayout recomputes the preferred size, invokes the stored selection handler and
 * invalidates the control. OnPaint hands the whole segment list to the renderer between canvas
 * calls, and the closing call sits in a finally block so it runs even if drawing throws.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System;

namespace VelneNo.Editor
{
	[DesignTimeVisible(false), ToolboxItem(false)]
	internal class ItemPager: Control
	{
		/// <summary>
		/// Position of the shown item; ResetIndex sets it to 0 whenever a different collection is
		/// assigned.
		/// </summary>
		private int index = 1;
		private VelneNo.Syntax.IItemCollection items;
		
		private VelneNo.Common.Canvas canvas;
		
		private SegmentRenderer renderer;
		
		private System.Drawing.Size preferredSize;
		/// <summary>
		/// A single stored delegate rather than an event, so SetSelectionChanged replaces any
		/// earlier handler.
		/// </summary>
		private System.EventHandler selectionChanged;
		public ItemPager()
		{
			canvas = new VelneNo.Common.DrawContext();
			canvas.v(Font);
			renderer = new SegmentRenderer(canvas, this);
			preferredSize = Size;
			// Opaque skips background painting, so OnPaint must cover the whole client area, which
			// DrawLines does by filling the rectangle first.
			SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint, true);
		}
		
		protected internal void RefreshLayout()
		{
			preferredSize = renderer.CalculateSize();
			// Runs on every layout refresh, including font changes, and not only when the index
			// moves.
			if (SelectionChanged() != null) SelectionChanged()(this, EventArgs.Empty);
			Invalidate();
		}
		
		protected override bool IsInputKey(Keys keyData)
		{
			Keys keys = keyData & Keys.KeyCode;
			// Masking with KeyCode drops modifiers, so Shift or Ctrl with a navigation key still
			// counts as input for this control.
			if (System.Array.IndexOf(Defaults.NavigationKeys, keys) >= 0) return true;
			return base.IsInputKey(keyData);
		}
		
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			canvas.al();
			canvas.v(Font);
			RefreshLayout();
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Only the left arrow box is hit-tested, so a left click inside it steps back and a
			// left click anywhere else steps forward; with one item or none, clicks do nothing.
			if (e.Button == MouseButtons.Left && HasMultiplePages()) Step(!renderer.GetIndicatorBounds().Contains(e.X, e.Y));
		}
		
		protected override void OnPaint(PaintEventArgs pe)
		{
			canvas.oi(pe.Graphics);
			try
			{
				renderer.DrawLines(canvas, 0, renderer.GetSegments().Count - 1, new Point(0, 0), ClientRectangle, false);
			}
			finally
			{
				canvas.oj();
			}
		}
		
		protected void ApplyIndex()
		{
			renderer.SetSourceAndIndex(items, index);
			RefreshIfTextChanged();
			RefreshLayout();
		}
		
		protected virtual void ResetIndex()
		{
			index = 0;
			ApplyIndex();
		}
		
		protected internal bool HasMultiplePages()
		{
			return renderer.HasMultipleItems();
		}
		
		protected internal bool RefreshIfTextChanged()
		{
			if (items != null && index < items.Count && renderer.TextChanged(items, index))
			{
				RefreshLayout();
				return true;
			}
			return false;
		}
		
		public void ResetToFirst()
		{
			ResetIndex();
		}
		
		public void Step(bool forward)
		{
			if (items == null) return;
			int i = index;
			if (forward)
			{
				i = i + 1;
				// Wraps at both ends: with Count 3, going forward from 2 gives 0 and going back
				// from 0 gives 2; with Count 0, Max keeps the result at 0.
				if (i >= items.Count) i = 0;
			}
			else
			{
				i = i - 1;
				if (i < 0) i = System.Math.Max(items.Count - 1, 0);
			}
			SetIndex(i);
		}
		
		protected internal RendererBase GetLayout()
		{
			return renderer;
		}
		
		public VelneNo.Syntax.IItemCollection Items()
		{
			return items;
		}
		
		public void SetItems(VelneNo.Syntax.IItemCollection value)
		{
			// Assigning the same collection again keeps the current index.
			if (items != value)
			{
				items = value;
				ResetIndex();
			}
		}
		
		public int Index()
		{
			return index;
		}
		
		public void SetIndex(int value)
		{
			// An unchanged value returns early, so no relayout and no handler call.
			if (index != value)
			{
				index = value;
				ApplyIndex();
			}
		}
		
		public System.Drawing.Size PreferredSize()
		{
			return preferredSize;
		}
		
		public System.EventHandler SelectionChanged()
		{
			return selectionChanged;
		}
		
		public void SetSelectionChanged(System.EventHandler value)
		{
			selectionChanged = value;
		}
	}
}
