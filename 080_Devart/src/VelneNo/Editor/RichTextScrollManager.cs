/*
 * Keeps an editor host's vertical and horizontal scroll offsets, works out scroll ranges from the
 * host's layout, and sends them either to DisplayHelper calls on the host handle or to VScrollBar
 * and HScrollBar child controls that it creates when first needed, depending on the cn.e flag.
 * Scroll input from either source reaches ProcessVerticalScroll or ProcessHorizontalScroll, which
 * move the offsets through SetVerticalOffset and SetHorizontalOffset; those clamp the value,
 * resync the bars, call the host and raise the change events. ApplyScrollState is the central
 * refresh: it reclamps both offsets, recomputes ranges, lays out bars, panes and splitters, and
 * resyncs values. It is skipped while BeginUpdate calls are not yet matched by EndUpdate calls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using VelneNo.Common;
using VelneNo.Editor;

namespace VelneNo.Editor
{
	//******************************************************************************

	internal partial class RichTextScrollManager : IItemOwner
	{


		// -----------------------------------------------------------------------
		// Fields Class RichTextScrollManager
		// -----------------------------------------------------------------------

		private const int WM_LBUTTONDOWN = 0x0201;

		/// <summary>
		/// GetScrollBarOptions turns this mode into vertical, horizontal and forced booleans;
		/// changing it through SetScrollBars triggers a refresh with relayout.
		/// </summary>
		private RichTextBoxScrollBars scrollBars = RichTextBoxScrollBars.Both;

		/// <summary>
		/// GetHorizontalExtent returns this when a forced horizontal mode is on and the value is
		/// positive, or when the character width it divides by is zero; HasCustomExtent compares it
		/// with its default.
		/// </summary>
		private int fallbackExtent = Defaults.MaxByteValue;

		/// <summary>
		/// Read throughout: cn.e picks DisplayHelper calls over the child ScrollBar controls, cn.b
		/// and cn.c change ThumbTrack and EndScroll handling, cn.g and cn.h enable splitters, cn.i
		/// and cn.j enable panes, and a change in cn.f calls SetNativeScrolling.
		/// </summary>
		private cn flags = Defaults.DefaultScrollFlags;

		/// <summary>
		///     Vertical scroll position. Stores lines, or pixels in pixel layout.
		/// </summary>
		private int verticalOffset;

		/// <summary>
		///     Horizontal scroll position. Stores columns, or pixels in pixel layout.
		/// </summary>
		private int horizontalOffset;

		/// <summary>
		///     Counter set while the scroll bars are being updated from the
		///     current position, so that their scroll events are ignored.
		/// </summary>
		private int scrollSyncCount;

		/// <summary>
		///     Horizontal scroll bar. Only used if the native scroll bars are off.
		/// </summary>
		private ScrollBar horizontalScrollBar;
		/// <summary>
		///     Vertical scroll bar. Only used if the native scroll bars are off.
		/// </summary>
		private ScrollBar verticalScrollBar;

		/// <summary>
		/// LayoutPanes places each pane's control in a square beside the matching scroll bar.
		/// </summary>
		private IPaneCollection horizontalPanes;
		private IPaneCollection verticalPanes;

		/// <summary>
		/// The splitter items are created only by GetHorizontalSplitter and GetVerticalSplitter,
		/// and only when the matching Has...Splitter check passes.
		/// </summary>
		private IListItem horizontalSplitter;

		private IListItem verticalSplitter;

		/// <summary>
		/// Nesting depth of BeginUpdate; while it is above zero ApplyScrollState returns at once,
		/// and EndUpdate commits when it drops back to zero.
		/// </summary>
		private int updateCount;
		/// <summary>
		/// Holds the result of DisplayHelper.b(host.Handle) from SetNativeScrolling and is passed
		/// to every DisplayHelper call, so that all of them work in the same mode.
		/// </summary>
		private bool nativeScrolling;
		/// <summary>
		/// The finalizer sets this to null, after which the methods that check for a null host do
		/// nothing.
		/// </summary>
		private EditorHost2 host;

		/// <summary>
		/// The offset events are raised with the host as sender; paneActivated is raised with the
		/// matching pane as sender.
		/// </summary>
		private EventHandler verticalOffsetChanged;
		private EventHandler horizontalOffsetChanged;
		private EventHandler paneActivated;

		// -----------------------------------------------------------------------
		// Constructors Class RichTextScrollManager
		// -----------------------------------------------------------------------

		public RichTextScrollManager(EditorHost2 control)
		{
			host = control;
			horizontalPanes = new NotifyingItemList(this);
			verticalPanes = new NotifyingItemList(this);
		}

		~RichTextScrollManager()
		{
			// The finalizer empties both pane lists. The host is let go first: its canvas may be
			// finalized already, and the commit that each Clear makes would measure text on it.
			host = null;
			horizontalPanes.Clear();
			verticalPanes.Clear();
		}

		// -----------------------------------------------------------------------
		// Private Methods Class RichTextScrollManager
		// -----------------------------------------------------------------------

		/// <returns>
		///     The vertical scroll range of the editor.
		/// </returns>
		private int GetVerticalExtent()
		{
			// Without a host there is nothing to measure, so the range is zero.
			if (host == null) return 0;
			return (host.apj().ayd() == LayoutMode.c) ? host.apj().ayo() : host.ao6().arv();
		}

		/// <returns>
		///     The horizontal scroll range of the editor.
		/// </returns>
		private int GetHorizontalExtent()
		{
			if (host == null) return 0;

			// Modes b and c return at once; only the other modes reach the forced, fallback and
			// longest-line logic below.
			switch (host.apj().ayd())
			{
				case LayoutMode.b:
					return host.aol(host.apj().ayn());
				case LayoutMode.c:
					return host.apj().ayn();
			}
			// First, if they have forced the scroll bar on, and have set a
			// column width, return that

			if (scrollBars == RichTextBoxScrollBars.ForcedBoth || scrollBars == RichTextBoxScrollBars.ForcedHorizontal)
			{
				if (fallbackExtent > 0)
					return fallbackExtent;
			}

			// When host.al1() is true, the result is host.apb().sn() or host.aok(), chosen by
			// host.al3(), and the longest-line measurement is skipped.
			if (host.al1())
			{
				return host.al3() ? host.apb().sn() : host.aok();
			}
			// Otherwise, return the width of the longest line, translated into
			// its 'width' by dividing by the number of chars per line.
			int maxLine = host.ao6().GetMaxLineWidth();

			// The division rounds up, so a partly visible column still counts. Example: maxLine
			// 250 and a divisor of 8 give 31 with remainder 2, so the method returns 32. A zero
			// divisor falls through to fallbackExtent.
			if (host.apd().aj() != 0)
			{
				int width = maxLine / host.apd().aj();
				if ((maxLine % host.apd().aj()) != 0) width++;

				return width;
			}

			return fallbackExtent;
		}

		/// <summary>
		///     Converts the scroll bars value to a triplet of
		///     boolean values.
		/// </summary>
		/// <param name="vertBar">  True if Vert or Forced Vert Scroll Bars.</param>
		/// <param name="horzBar"> True if Horz or Forced Horz Scroll Bars.</param>
		/// <param name="forced">  True if Forced Scroll Bars.</param>
		private void GetScrollBarOptions(out bool vertBar, out bool horzBar, out bool forced)
		{
			// All three outputs start false, so a mode not listed below, such as None, asks for no
			// bars at all.
			vertBar = false;
			horzBar = false;
			forced = false;
			switch (scrollBars)
			{
				case RichTextBoxScrollBars.Both:
					vertBar = true;
					horzBar = true;
					break;
				case RichTextBoxScrollBars.Horizontal:
					horzBar = true;
					break;
				case RichTextBoxScrollBars.Vertical:
					vertBar = true;
					break;
				case RichTextBoxScrollBars.ForcedBoth:
					horzBar = true;
					vertBar = true;
					forced = true;
					break;
				case RichTextBoxScrollBars.ForcedHorizontal:
					horzBar = true;
					forced = true;
					break;
				case RichTextBoxScrollBars.ForcedVertical:
					vertBar = true;
					forced = true;
					break;
			}
		}

		/// <summary>
		///     Sets the maximum and page size of the vertical or horizontal
		///     scroll bar. A negative page size hides the bar.
		/// </summary>
		private void SetScrollRange(int maxValue, int displayedLines, bool vertical)
		{
			// The DisplayHelper branch gets maxValue minus one, floored at 0 (100 becomes 99, 0
			// stays 0), while the control branch gets maxValue unchanged.
			if ((flags & cn.e) != 0)
			{
				DisplayHelper.a(host.Handle, nativeScrolling, Math.Max(maxValue - 1, 0), displayedLines, vertical);
			}
			else
			{
				ScrollBar scrollBar = vertical ? verticalScrollBar : horizontalScrollBar;

				// A negative page size is the hide signal from UpdateScrollBars. Only a bar that
				// already exists is hidden and shrunk to zero along its length; none is created
				// here.
				if (displayedLines < 0)
				{
					// Nothing to scroll, so hide the scroll bar
					if (scrollBar != null)
					{
						scrollBar.Visible = false;

						if (vertical)
							scrollBar.Height = 0;
						else
							scrollBar.Width = 0;
					}
				}
				else
				{
					// The getters create the control the first time a bar has a range to show.
					scrollBar = vertical ? GetVerticalScrollBar() : GetHorizontalScrollBar();
					scrollBar.Visible = true;

					scrollBar.Maximum = maxValue;
					scrollBar.SmallChange = 1;
					scrollBar.LargeChange = displayedLines;

					// Example: maxValue 40 with a page of 50 disables the bar, and equal values
					// keep it enabled. UpdateScrollBars hides an unforced bar in that case, so a
					// disabled bar only appears in the forced modes.
					if (maxValue < displayedLines)
						scrollBar.Enabled = false;
					else
						scrollBar.Enabled = true;
				}
			}
		}

		/// <summary>
		///     Sets either the current Vertical or Horizontal
		///     scroll position.
		/// </summary>
		/// <param name="vertical">
		///     If <c>true</c>, set vertical position, otherwise,
		///     set horizontal position.
		/// </param>
		/// <param name="position">
		///     The value to set the scroll bar to.
		/// </param>
		private void SetScrollPosition(bool vertical, int position)
		{
			// ScrollBar.Value raises ArgumentOutOfRangeException above Maximum, so the position is
			// capped at it; offsets are already non-negative from the offset setters. A bar that
			// does not exist yet is skipped.
			if ((flags & cn.e) != 0)
			{
				DisplayHelper.a(host.Handle, nativeScrolling, position, vertical);
			}
			else
			{
				ScrollBar scrollBar = vertical ? verticalScrollBar : horizontalScrollBar;
				if (scrollBar != null)
					scrollBar.Value = Math.Min(position, scrollBar.Maximum);
			}
		}

		/// <summary>
		/// Needs both the cn.h flag and a true result from host.IsRightSplitterHiddenLeft().
		/// </summary>
		protected bool HasVerticalSplitter()
		{
			if ((flags & cn.h) != 0)
				return host.IsRightSplitterHiddenLeft();
			return false;
		}

		/// <summary>
		/// Needs both the cn.g flag and a true result from host.IsRightSplitterHidden().
		/// </summary>
		protected bool HasHorizontalSplitter()
		{
			if ((flags & cn.g) != 0)
				return host.IsRightSplitterHidden();
			return false;
		}

		/// <summary>
		/// The client rectangle is first shrunk by the thickness of each visible bar, and
		/// tempBounds keeps that text area. Example: a 500x300 client with 17-pixel bars leaves
		/// 483x283, and the vertical bar is placed at x 483.
		/// </summary>
		protected void LayoutScrollBars()
		{
			Rectangle clientBounds = host.ClientRectangle;
			if (IsVerticalScrollBarVisible()) clientBounds.Width -= GetVerticalScrollBar().Width;
			if (IsHorizontalScrollBarVisible()) clientBounds.Height -= GetHorizontalScrollBar().Height;
			Rectangle tempBounds = clientBounds;

			// The vertical pass lays out the horizontal splitter above the bar and the panes below
			// it, trimming clientBounds, so the bar's top and height take only what is left.
			this.LayoutPanes(verticalPanes, true, ref clientBounds);
			if (IsVerticalScrollBarVisible()) GetVerticalScrollBar().Bounds = new Rectangle(tempBounds.Right, clientBounds.Top, GetVerticalScrollBar().Width, clientBounds.Height);

			// This reset makes the horizontal pass start from the full text area rather than from
			// the rectangle trimmed by the vertical pass.
			clientBounds = tempBounds;
			this.LayoutPanes(horizontalPanes, false, ref clientBounds);
			if (IsHorizontalScrollBarVisible()) GetHorizontalScrollBar().Bounds = new Rectangle(clientBounds.Left, tempBounds.Bottom, clientBounds.Width, GetHorizontalScrollBar().Height);
		}

		protected void UpdateScrollBars(bool relayout)
		{
			if (host == null || !host.IsHandleCreated) return;

			int maxText;
			int editorSize;
			bool vertBar;
			bool horzBar;
			bool forced;

			this.GetScrollBarOptions(out vertBar, out horzBar, out forced);

            // Visibility is taken before the ranges change, so that the check at the end can tell
            // whether a bar appeared or disappeared.
            bool vertScrollVisible = IsVerticalScrollBarVisible();
            bool horzScrollVisible = IsHorizontalScrollBarVisible();
            if (vertBar)
            {
                maxText = this.GetVerticalExtent();
                editorSize = (host.apj().ayd() == LayoutMode.c) ? host.GetTextBounds().Height : host.aom();
            
                // Example: 30 lines of content with 40 visible hides an unforced bar through the
                // -1 page size. A forced bar stays with page 40, and SetScrollRange disables it
                // because 30 < 40.
                if (!forced && maxText <= editorSize)
					editorSize = -1;

                this.SetScrollRange(maxText, editorSize, true);
            }
            else
				this.SetScrollRange(0, -1, true);

            if (horzBar)
            {
                  maxText = this.GetHorizontalExtent();
                  editorSize = (host.apj().ayd() == LayoutMode.c) ? host.GetTextBounds().Width : host.aok();

                  if (!forced && maxText <= editorSize)
					  editorSize = -1;

                  this.SetScrollRange(maxText, editorSize, false);
            }
            else
				this.SetScrollRange(0, -1, false);

			// Lay the scroll bars out again if asked to or if their
			// visibility changed
			if ((flags & cn.e) == 0)
			{
				// Layout applies only to the child controls; the DisplayHelper branch has none to
				// place.
				if (relayout || vertScrollVisible != IsVerticalScrollBarVisible() || horzScrollVisible != IsHorizontalScrollBarVisible())
					this.LayoutScrollBars();
			}
		}

		/// <summary>
		///     Synchronizes the scroll bar values with
		///     our current scrolling coordinates.
		/// </summary>
		protected void SyncScrollBarValues()
		{
			if (host == null || !host.IsHandleCreated) return;

			// While the count is above zero, ProcessVerticalScroll and ProcessHorizontalScroll
			// return at once; the finally keeps the count balanced if a position call throws.
			scrollSyncCount++;
			try
			{
				bool vertBar;
				bool horzBar;
				bool forced;

				this.GetScrollBarOptions(out vertBar, out horzBar, out forced);

				// Only an axis whose bar the current mode allows is positioned.
				if (vertBar)
					this.SetScrollPosition(true, verticalOffset);

				if (horzBar)
					this.SetScrollPosition(false, horizontalOffset);
			}
			finally
			{
				scrollSyncCount--;
			}
		}

		/// <summary>
		/// The sender is matched against each splitter item's control. The host is asked to show
		/// the matching pane, and the host's own splitter is then fetched.
		/// </summary>
		protected void OnSplitterMouseDown(object sender, MouseEventArgs e)
		{
			Splitter splitter = null;

			if (verticalSplitter != null && sender == (object)((IHostedPane)verticalSplitter).d())
			{
				host.ShowRightPane();
				splitter = host.ant();
			}
			else if (horizontalSplitter != null && sender == (object)((IHostedPane)horizontalSplitter).d())
			{
				host.ShowBottomPane();
				splitter = host.anu();
			}

			// The host and both bars are updated first, and then WM_LBUTTONDOWN with zero wParam
			// and lParam is passed to the host splitter's handle through DisplayHelper.c. Nothing
			// happens when the sender matches neither splitter or the splitter has no handle.
			if ((splitter != null) && splitter.IsHandleCreated)
			{
                if (host.IsHandleCreated)
                {
					host.Update();
					if (verticalScrollBar != null) verticalScrollBar.Update();
                    if (horizontalScrollBar != null) horizontalScrollBar.Update();
                }

                DisplayHelper.c(splitter.Handle, WM_LBUTTONDOWN, global::System.IntPtr.Zero, global::System.IntPtr.Zero);
			}
		}

		/// <summary>
		/// The vertical list is searched first, and the event is raised at most once, for the first
		/// pane whose control is the sender. With no subscribers, or no matching pane, nothing
		/// happens.
		/// </summary>
		protected internal void OnPaneEvent(object sender, EventArgs e)
		{
			if (paneActivated != null)
			{
				foreach (IHostedPane pane in verticalPanes)
				{
					if (sender == (object)pane.d())
					{
						paneActivated.Invoke((object)pane, e);
						return;
					}
				}
				foreach (IHostedPane pane2 in horizontalPanes)
				{
					if (sender == (object)pane2.d())
					{
						paneActivated.Invoke((object)pane2, e);
						break;
					}
				}
			}
		}

		// -----------------------------------------------------------------------
		// Protected Methods Class RichTextScrollManager
		// -----------------------------------------------------------------------

		protected virtual IListItem CreateSplitter(bool vertical)
		{
			// azz receives false here, as it does in LayoutSplitter for a splitter that is not
			// laid out. Dock is None because LayoutSplitter sets location and size itself, and
			// MouseDown is routed to OnSplitterMouseDown.
			SplitterBar splitterBar = new SplitterBar();
			splitterBar.azz(false);

			VelneNo.Common.r control = splitterBar.d();
			if (vertical)
			{
				control.Cursor = Cursors.VSplit;
				control.Width = Defaults.SixDotCount;
			}
			else
			{
				control.Cursor = Cursors.HSplit;
				control.Height = Defaults.SixDotCount;
			}

            control.Parent = (Control)host;
            control.BringToFront();
			control.Dock = DockStyle.None;
			control.MouseDown += new MouseEventHandler(this.OnSplitterMouseDown);

			return splitterBar;
		}

		/// <summary>
		/// The names cross over: the horizontal pass places the vertical splitter at x 0 in front
		/// of the horizontal bar, and the vertical pass places the horizontal splitter at y 0 above
		/// the vertical bar.
		/// </summary>
		protected virtual void LayoutSplitter(bool vertical, ref Rectangle bounds)
		{
			ScrollBar scrollBar = vertical ? verticalScrollBar : horizontalScrollBar;
			bool horizontal = !vertical;
			IListItem splitterItem;
			// If the bar is missing or hidden, or the splitter for this pass is disabled, an
			// existing splitter is given azz(false) and bounds stay as they are.
			if (scrollBar == null || !scrollBar.Visible || (horizontal && !HasVerticalSplitter() || !horizontal && !HasHorizontalSplitter()))
			{
				splitterItem = horizontal ? verticalSplitter : horizontalSplitter;
				if (splitterItem != null)
					splitterItem.azz(false);
				return;
			}
			// The assignment inside the condition fetches the splitter, creating it if needed, and
			// tests it for null in one step.
			if (horizontal && this.HasVerticalSplitter() && (splitterItem = this.GetVerticalSplitter()) != null)
			{
				VelneNo.Common.r control = ((IHostedPane)splitterItem).d();
				control.Height = scrollBar.Height;
				control.Location = new Point(0, bounds.Bottom);

				// Example: bounds at X 0 with width 483 and a splitter of width w leave X at w and
				// width at 483 minus w, so the bar starts after the splitter.
				bounds.X += control.Width;
				bounds.Width -= control.Width;

				control.Visible = true;
			}

			if (!horizontal && this.HasHorizontalSplitter() && (splitterItem = this.GetHorizontalSplitter()) != null)
			{
				VelneNo.Common.r control2 = ((IHostedPane)splitterItem).d();
				control2.Width = scrollBar.Width;
				control2.Location = new Point(bounds.Right, 0);

				bounds.Y += control2.Height;
				bounds.Height -= control2.Height;

				control2.Visible = true;
			}
		}

		protected virtual void LayoutPanes(IPaneCollection panes, bool vertical, ref Rectangle bounds)
		{
			LayoutSplitter(vertical, ref bounds);

			ScrollBar scrollBar = vertical ? verticalScrollBar : horizontalScrollBar;

			foreach (IHostedPane pane in panes)
			{
				VelneNo.Common.r paneControl = pane.d();
				// The same value is computed for every pane: panes show only when the bar is
				// visible and cn.j (vertical) or cn.i (horizontal) is set.
				bool flag = scrollBar != null && scrollBar.Visible && ((vertical && (flags & cn.j) != 0) || (!vertical && (flags & cn.i) != 0));

				if (flag)
				{
					// Vertical panes are stacked upward from the bottom as squares of the bar's
					// width. Example: two panes, bar width 17, bounds bottom 283 place the first
					// at y 266 and the second at y 249, and bounds.Height shrinks by 34.
					if (vertical)
					{
						paneControl.Width = scrollBar.Width;
						paneControl.Height = scrollBar.Width;
						paneControl.Location = new Point(bounds.Right, bounds.Bottom - paneControl.Height);
						bounds.Height -= paneControl.Height;
					}
					else
					{
						// Horizontal panes are placed left to right as squares of the bar's
						// height, pushing bounds.X right past each one.
						paneControl.Height = scrollBar.Height;
						paneControl.Width = scrollBar.Height;
						paneControl.Location = new Point(bounds.X, bounds.Bottom);
						bounds.X += paneControl.Width;
						bounds.Width -= paneControl.Width;
					}
				}

				// Every pane gets the value, so panes that were not placed receive false.
				pane.azz(flag);
			}
		}

		/// <summary>
		/// Refreshes without forcing a relayout; LayoutScrollBars still runs if a bar's visibility
		/// changes.
		/// </summary>
		protected internal void RefreshScrollState()
		{
			this.ApplyScrollState(false);
		}

		protected internal void ApplyScrollState(bool relayout)
		{
			if (updateCount > 0) return;

			// Setting the offsets again reclamps them against the current content size; for
			// example, if the text shrinks, a vertical offset past the new end is pulled back. The
			// ranges are set next, and the bar values are synced last.
			this.SetVerticalOffset(verticalOffset);
			this.SetHorizontalOffset(horizontalOffset);
			this.UpdateScrollBars(relayout);
			this.SyncScrollBarValues();
			
			if (host != null)
				((SyntaxEditor)host).UpdateResizeRedraw();
		}

		/// <summary>
		/// These assign the field directly, with no clamping, bar sync, host call or change event.
		/// </summary>
		protected internal void AssignVerticalOffset(int value) => verticalOffset = value;

		protected internal void AssignHorizontalOffset(int value) => horizontalOffset = value;

		protected void OnVerticalOffsetChanged()
		{
			if (verticalOffsetChanged != null) verticalOffsetChanged.Invoke(host, EventArgs.Empty);
		}

		protected void OnHorizontalOffsetChanged()
		{
			if (horizontalOffsetChanged != null) horizontalOffsetChanged.Invoke(host, EventArgs.Empty);
		}

		protected internal void HandleNativeScroll(int wParam, bool vertical)
		{
			// DisplayHelper.a decodes the event type from wParam, and DisplayHelper.b reads the
			// current position for the host handle and this axis.
			if (vertical)
				this.ProcessVerticalScroll(DisplayHelper.a(wParam), DisplayHelper.b(host.Handle, nativeScrolling, true));
			else
				this.ProcessHorizontalScroll(DisplayHelper.a(wParam), DisplayHelper.b(host.Handle, nativeScrolling, false));
		}

		protected internal void ScrollVerticalThumb(int position) => this.ProcessVerticalScroll(ScrollEventType.ThumbPosition, position);

		protected void OnVerticalScroll(object sender, ScrollEventArgs e) => this.ProcessVerticalScroll(e.Type, e.NewValue);

		protected void OnHorizontalScroll(object sender, ScrollEventArgs e) => this.ProcessHorizontalScroll(e.Type, e.NewValue);

		protected internal void ProcessVerticalScroll(ScrollEventType type, int value)
		{
			if (scrollSyncCount > 0 || host == null) return;

			switch (type)
			{
				// EndScroll refreshes the state when host.al1() is true and calls host.aoj() when
				// cn.c is set.
				case ScrollEventType.EndScroll:
					if (host.al1())
						this.RefreshScrollState();
					if ((flags & cn.c) != 0)
						host.aoj();
					break;
				case ScrollEventType.First:
					SetVerticalOffset(0);
					break;
				// A page is the text height in mode c, otherwise host.aom(), the same page size
				// UpdateScrollBars uses. Example: offset 100 and page 30 give 70;
				// SetVerticalOffset floors any negative result at 0.
				case ScrollEventType.LargeDecrement:
					SetVerticalOffset(GetVerticalOffset() - ((host.apj().ayd() == LayoutMode.c) ? host.GetTextBounds().Height : host.aom()));
					break;
				case ScrollEventType.LargeIncrement:
					SetVerticalOffset(GetVerticalOffset() + ((host.apj().ayd() == LayoutMode.c) ? host.GetTextBounds().Height : host.aom()));
					break;
				case ScrollEventType.Last:
					// Last asks for the whole extent, and SetVerticalOffset clamps that back to
					// its end position.
					SetVerticalOffset(this.GetVerticalExtent());
					break;
				case ScrollEventType.SmallDecrement:
					// One step is host.apd().ak() in mode c, otherwise 1.
					SetVerticalOffset(GetVerticalOffset() - ((host.apj().ayd() == LayoutMode.c) ? host.apd().ak() : 1));
					break;
				case ScrollEventType.SmallIncrement:
					SetVerticalOffset(GetVerticalOffset() + ((host.apj().ayd() == LayoutMode.c) ? host.apd().ak() : 1));
					break;
				case ScrollEventType.ThumbPosition:
                    SetVerticalOffset(value);
					break;
				case ScrollEventType.ThumbTrack:
					// The offset follows the thumb live only when cn.b is set. With cn.c, host.aoi
					// receives the clamped offset if cn.b is set, or the raw thumb value
					// otherwise.
					if ((flags & cn.b) != 0)
						SetVerticalOffset(value);
					if ((flags & cn.c) != 0)
					{
						value = ((flags & cn.b) != 0) ? GetVerticalOffset() : value;
						host.aoi(value);
					}

					break;
			}
		}

		protected internal void ScrollHorizontalThumb(int position) => this.ProcessHorizontalScroll(ScrollEventType.ThumbPosition, position);

		protected internal void ProcessHorizontalScroll(ScrollEventType type, int value)
		{
			// Mirrors the vertical handler with host.aok() and host.apd().aj() as step sizes, but
			// EndScroll does nothing here and ThumbTrack only moves the offset.
			if (scrollSyncCount > 0 || host == null) return;

			switch (type)
			{
				case ScrollEventType.First:
					SetHorizontalOffset(0);
					break;
				case ScrollEventType.LargeDecrement:
					SetHorizontalOffset(GetHorizontalOffset() - ((host.apj().ayd() == LayoutMode.c) ? host.GetTextBounds().Width : host.aok()));
					break;
				case ScrollEventType.LargeIncrement:
					SetHorizontalOffset(GetHorizontalOffset() + ((host.apj().ayd() == LayoutMode.c) ? host.GetTextBounds().Width : host.aok()));
					break;
				case ScrollEventType.Last:
					SetHorizontalOffset(this.GetHorizontalExtent());
					break;
				case ScrollEventType.SmallDecrement:
					SetHorizontalOffset(GetHorizontalOffset() - ((host.apj().ayd() == LayoutMode.c) ? host.apd().aj() : 1));
					break;
				case ScrollEventType.SmallIncrement:
					SetHorizontalOffset(GetHorizontalOffset() + ((host.apj().ayd() == LayoutMode.c) ? host.apd().aj() : 1));
					break;
				case ScrollEventType.ThumbPosition:
					SetHorizontalOffset(value);
					break;
				case ScrollEventType.ThumbTrack:
					if ((flags & cn.b) != 0)
					{
						SetHorizontalOffset(value);
					}
					break;
			}
		}

		protected internal void SetScrollBarsActive(bool useNative)
		{
			if (useNative)
			{
				// Without a window handle the DisplayHelper branch does nothing.
				if (!host.IsHandleCreated)
				{
					return;
				}
				// When using native scroll bars, hide both native bars
				// until their ranges are set again
				DisplayHelper.a(host.Handle, nativeScrolling, 0, -1, false);
				DisplayHelper.a(host.Handle, nativeScrolling, 0, -1, true);
			}
			else
			{
				// When we're using windows scroll bars, we dispose of the
				// existing scroll bar controls
				if (verticalScrollBar != null)
				{
					verticalScrollBar.Dispose();
					verticalScrollBar = null;
				}

				if (horizontalScrollBar != null)
				{
					horizontalScrollBar.Dispose();
					horizontalScrollBar = null;
				}

				// Both bars are gone, so LayoutSplitter hides any splitter and LayoutPanes gives
				// every pane false; the empty rectangle is never used for placement.
				Rectangle clientBounds = Rectangle.Empty;
				this.LayoutPanes(verticalPanes, true, ref clientBounds);
				this.LayoutPanes(horizontalPanes, false, ref clientBounds);
			}
		}


		protected internal void SetNativeScrolling(bool enable)
		{
			// Without a window handle nativeScrolling is left unchanged. Turning it off calls
			// DisplayHelper.a(host.Handle) only when it was on.
			if (host.IsHandleCreated)
			{
				if (enable)
				{
					nativeScrolling = DisplayHelper.b(host.Handle);
				}
				else if (nativeScrolling)
				{
					DisplayHelper.a(host.Handle);
					nativeScrolling = false;
				}
			}
		}

		// -----------------------------------------------------------------------
		// Public Instance Methods Class RichTextScrollManager
		// -----------------------------------------------------------------------

		public int BeginUpdate()
		{
			// Returns the new depth.
			this.updateCount++;
			return this.updateCount;
		}

		public int EndUpdate()
		{
			this.updateCount--;
			// Reaching zero commits with relayout; the returned value is the remaining depth.
			if (this.updateCount == 0)
				this.CommitUpdate();
			return this.updateCount;
		}

		public void CommitUpdate()
		{
			// ApplyScrollState still returns at once if updateCount is above zero.
			this.ApplyScrollState(true);
		}

		public void CopyFrom(IItemOwner source)
		{
			// Each setter's ApplyScrollState is held back, and a single commit runs in the
			// finally, even if a setter throws. The offset setters are not held back by the count,
			// so they still clamp, call the host and raise their events at once.
			this.BeginUpdate();
			try
			{
				this.SetScrollBars(source.GetScrollBars());
				this.SetFallbackExtent(source.GetFallbackExtent());
				this.SetHorizontalOffset(source.GetHorizontalOffset());
				this.SetVerticalOffset(source.GetVerticalOffset());
				this.SetFlags(source.GetFlags());
				this.horizontalPanes.ReplaceAll(source.GetHorizontalPanes());
				this.verticalPanes.ReplaceAll(source.GetVerticalPanes());
			}
			finally
			{
				this.EndUpdate();
			}
		}

		/// <summary>
		///     Resets the fallback extent to its default.
		/// </summary>
		public virtual void ResetFallbackExtent()
		{
			this.SetFallbackExtent(Defaults.MaxByteValue);
		}

		/// <summary>
		///     Resets the scroll bars to the default of Both.
		/// </summary>
		public virtual void ResetScrollBars()
		{
			this.SetScrollBars(RichTextBoxScrollBars.Both);
		}

		/// <summary>
		///     Resets the flags to their default.
		/// </summary>
		public virtual void ResetFlags()
		{
			this.SetFlags(Defaults.DefaultScrollFlags);
		}

		public bool HasCustomFlags()
		{
			// True when the flags differ from Defaults.DefaultScrollFlags in any bit.
			return flags != Defaults.DefaultScrollFlags;
		}

		public bool HasCustomExtent()
		{
			return fallbackExtent != Defaults.MaxByteValue;
		}

		public EditorHost2 GetHost()
		{
			return host;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public RichTextBoxScrollBars GetScrollBars()
		{
			return scrollBars;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetScrollBars(RichTextBoxScrollBars value)
		{
			// Assigning the current value does nothing; a new mode refreshes with relayout.
			if (scrollBars != value)
			{
				scrollBars = value;
				this.ApplyScrollState(true);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetFallbackExtent()
		{
			return fallbackExtent;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFallbackExtent(int value)
		{
			// Refreshes without forcing a relayout.
			if (fallbackExtent != value)
			{
				fallbackExtent = value;
				this.ApplyScrollState(false);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetVerticalOffset()
		{
			return verticalOffset;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetVerticalOffset(int value)
		{
			// Negative requests become 0. With a null host nothing further happens and the offset
			// is left unchanged.
			value = Math.Max(value, 0);

			if (host != null)
			{
				// In mode c the end is ayo() minus the text height; for example 1000 − 300 = 700,
				// so a request for 850 becomes 700. When the content is shorter than the view the
				// end is negative and no upper clamp applies.
				if (host.apj().ayd() == LayoutMode.c)
				{
					int maxValue = host.apj().ayo();
					Rectangle displayRect = host.GetTextBounds();
					int endScrollPosition = maxValue - displayRect.Height;

					if (value >= endScrollPosition && endScrollPosition >= 0)
						value = endScrollPosition;
				}
				else if ((2 & (int)host.GetSelectionFlags()) == 0)
				{
					// When bit 2 of the host's selection flags is clear, the end is arv() minus
					// aom() plus 1; for example 100 lines with 30 visible give 71, and a negative
					// end floors at 0. When the bit is set there is no upper clamp.
					int endScrollPosition = host.ao6().arv() - host.aom() + 1;
					if (value >= endScrollPosition)
						value = Math.Max(endScrollPosition, 0);
				}

				// Only a real change resyncs the bars, passes the previous vertical offset and the
				// current horizontal offset to the host's c method, and raises the event.
				if (verticalOffset != value)
				{
					int old = verticalOffset;
					verticalOffset = value;
					SyncScrollBarValues();
					((SyntaxEditor)host).c(old, horizontalOffset);
					OnVerticalOffsetChanged();
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetHorizontalOffset()
		{
			return horizontalOffset;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetHorizontalOffset(int value)
		{
			value = Math.Max(value, 0);

			if (host != null)
			{
				if (host.apj().ayd() == LayoutMode.c)
				{
					int maxValue = host.apj().ayn();
					Rectangle displayRect = host.GetTextBounds();
					int endScrollPosition = maxValue - displayRect.Width;

					if (value >= endScrollPosition && endScrollPosition >= 0)
						value = endScrollPosition;
				}
				else if ((1 & (int)host.GetSelectionFlags()) == 0)
				{
					// The upper clamp applies only when ai() is true, aj() is nonzero and the text
					// editor reports CanScrollHorizontally. Example: a longest line of 800 with
					// aj() 8 gives 100, minus aok() 60 leaves an end of 40.
					if (host.apd().ai() && host.apd().aj() != 0 && ((TextEditor)(object)host.ao6()).CanScrollHorizontally())
					{
						int endScrollPosition = (host.ao6().GetMaxLineWidth() / host.apd().aj()) - host.aok();

						if (value >= endScrollPosition)
							value = Math.Max(endScrollPosition, 0);
					}
				}
			}

			if (horizontalOffset != value)
			{
				// The host's c method receives the current vertical offset and the previous
				// horizontal offset.
				int old = horizontalOffset;
				horizontalOffset = value;
				SyncScrollBarValues();
				((SyntaxEditor)host).c(verticalOffset, old);
				OnHorizontalOffsetChanged();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public cn GetFlags() => flags;

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFlags(cn value)
		{
			if (flags != value)
			{
				// True when cn.e differs between the old and new flags.
				bool flag = ((flags ^ value) & cn.e) != 0;
				if (flag)
				{
					// Turning cn.e on strips cn.g, cn.h, cn.j and cn.i, so no splitters or panes
					// are requested, and disposes the child bars. Turning it off strips cn.f and
					// hides the DisplayHelper bars.
					if ((value & cn.e) != 0)
					{
						if ((value & cn.g) != 0)
							value &= ~cn.g;
						if ((value & cn.h) != 0)
							value &= ~cn.h;
						if ((value & cn.j) != 0)
							value &= ~cn.j;
						if ((value & cn.i) != 0)
							value &= ~cn.i;

						this.SetScrollBarsActive(false);
					}
					else
					{
						if ((value & cn.f) != 0)
							value &= ~cn.f;

						this.SetScrollBarsActive(true);
					}
				}

				// Compared after the stripping above, so a stripped cn.f is not counted as a
				// change.
				bool modeChanged = ((flags ^ value) & cn.f) != 0;
				flags = value;

				// Once flags holds the new value, the activation runs again with the same argument
				// as the call above.
				if (flag)
					SetScrollBarsActive((flags & cn.e) == 0);
				// SetNativeScrolling runs only when cn.f actually changed, and a refresh with
				// relayout follows for any change of flags.
				if (modeChanged)
					SetNativeScrolling(((flags & cn.f) != 0));
				this.ApplyScrollState(true);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ScrollBar GetVerticalScrollBar()
		{
			// Created hidden and with zero height; LayoutScrollBars gives it its bounds once
			// SetScrollRange makes it visible.
			if (verticalScrollBar == null)
			{
				verticalScrollBar = new VScrollBar();
				verticalScrollBar.Visible = false;
				verticalScrollBar.Height = 0;
				verticalScrollBar.Cursor = Cursors.Default;
				verticalScrollBar.Parent = (Control)host;
				verticalScrollBar.Scroll += new ScrollEventHandler(this.OnVerticalScroll);
				verticalScrollBar.BringToFront();
			}

			return verticalScrollBar;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ScrollBar GetHorizontalScrollBar()
		{
			if (horizontalScrollBar == null)
			{
				// Created hidden and with zero width; LayoutScrollBars gives it its bounds once
				// SetScrollRange makes it visible.
				horizontalScrollBar = new HScrollBar();
				horizontalScrollBar.Visible = false;
				horizontalScrollBar.Width = 0;
				horizontalScrollBar.Cursor = Cursors.Default;
				horizontalScrollBar.Parent = (Control)host;
				horizontalScrollBar.Scroll += new ScrollEventHandler(this.OnHorizontalScroll);
				horizontalScrollBar.BringToFront();
			}

			return horizontalScrollBar;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsHorizontalScrollBarVisible()
		{
			if (horizontalScrollBar != null)
				return horizontalScrollBar.Visible;
			return false;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsVerticalScrollBarVisible()
		{
			if (verticalScrollBar != null)
				return verticalScrollBar.Visible;
			return false;
		}

		/// <summary>
		///     Determines whether the content can be scrolled vertically.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsVerticallyScrollable()
		{
			// In cn.e mode the result is whether DisplayHelper.a returns more than zero for this
			// axis, and false without a handle; otherwise it is the visibility of the child bar.
			if ((flags & cn.e) != 0)
			{
				if (host.IsHandleCreated)
					return DisplayHelper.a(host.Handle, nativeScrolling, true) > 0;
				return false;
			}
			return this.IsVerticalScrollBarVisible();
		}

		/// <summary>
		///     Determines whether the content can be scrolled horizontally.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsHorizontallyScrollable()
		{
			// In cn.e mode the result is whether DisplayHelper.a returns more than zero for this
			// axis, and false without a handle; otherwise it is the visibility of the child bar.
			if ((flags & cn.e) != 0)
			{
				if (host.IsHandleCreated)
					return DisplayHelper.a(host.Handle, nativeScrolling, false) > 0;
				return false;
			}
			return this.IsHorizontalScrollBarVisible();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IPaneCollection GetHorizontalPanes() => horizontalPanes;

		[System.Runtime.CompilerServices.SpecialName]
		public IPaneCollection GetVerticalPanes() => verticalPanes;

		/// <summary>
		/// The cast holds because the constructor stores NotifyingItemList instances, and CopyFrom
		/// only calls ReplaceAll on them.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public NotifyingItemList HorizontalPaneList() => (NotifyingItemList)(object)horizontalPanes;

		[System.Runtime.CompilerServices.SpecialName]
		public NotifyingItemList VerticalPaneList() => (NotifyingItemList)(object)verticalPanes;

		[System.Runtime.CompilerServices.SpecialName]
		public IListItem GetVerticalSplitter()
		{
			// Once created, the splitter is returned even if HasVerticalSplitter later turns
			// false.
			if (verticalSplitter == null && HasVerticalSplitter())
				verticalSplitter = this.CreateSplitter(true);
			return verticalSplitter;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IListItem GetHorizontalSplitter()
		{
			if (horizontalSplitter == null && HasHorizontalSplitter())
				horizontalSplitter = this.CreateSplitter(false);
			return horizontalSplitter;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public object CreateMemento() => new RichTextSettingsBinder(this);

		/// <summary>
		/// Anything other than a RichTextSettingsBinder makes the cast throw InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void RestoreMemento(object memento) => ((RichTextSettingsBinder)memento).Attach(this);

		/// <summary>
		/// Synchronized locks on the instance for the add and remove methods only; raising the
		/// events takes no lock.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddVerticalOffsetChanged(EventHandler handler)
		{
			verticalOffsetChanged += handler;
		}

		[System.Runtime.CompilerServices.SpecialName]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveVerticalOffsetChanged(EventHandler handler)
		{
			verticalOffsetChanged -= handler;
		}

		[System.Runtime.CompilerServices.SpecialName]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddHorizontalOffsetChanged(EventHandler handler)
		{
			horizontalOffsetChanged += handler;
		}

		[System.Runtime.CompilerServices.SpecialName]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveHorizontalOffsetChanged(EventHandler handler)
		{
			horizontalOffsetChanged -= handler;
		}

		[System.Runtime.CompilerServices.SpecialName]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddPaneActivated(EventHandler handler) => paneActivated += handler;

		[System.Runtime.CompilerServices.SpecialName]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemovePaneActivated(EventHandler handler)
		{
			paneActivated -= handler;
		}
	}
}
