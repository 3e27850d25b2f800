/*
 * Drives a completion list window and a quick-info hint that appears beside the selected row. The
 * constructor builds both windows, a data builder and a 500 ms timer, then wires their events. A
 * selection or filter change closes the hint and restarts the timer. When the timer fires and a
 * declaration is still selected, ShowHint builds the data and places the hint next to that row.
 * Editor events are first rated by InnerPreviewEvent and then routed by ProcessEvent to the list
 * window. Moving, resizing, scrolling or hiding the list closes the hint, and subclasses decide
 * what accepting a completion does.
 */
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Properties;
using Devart.Shell;
using System;
using System.Windows.Forms;
using Devart.Shell.Common;
using CompletionLists;
using Hinting;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class ObjectListController : ControllerBase
	{
		private ListWindow control;
		private QuickInfoWindow hint;
		private QuickInfoDataBuilder dataBuilder;
		private Timer tmrDescriptionHint;
		protected ICompletionItem hintItem;

		#region Constructor and Dispose
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ObjectListController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager, LayoutManager layoutManager, WindowShowMode showMode)
			: base(container, host, environment, hostManager, layoutManager)
		{
			IDeclarationRenderer renderer = container.Resolve<IDeclarationRenderer>();
			this.control = new ListWindow(showMode, renderer, Options);
			this.hint = new QuickInfoWindow(host);
			// Both windows share the font from the options; the "as" cast yields null when that
			// option does not hold a Font.
			this.control.Font = this.hint.Font = this.Options.GetValue("Font") as System.Drawing.Font;
			this.dataBuilder = new QuickInfoDataBuilder(this.NameConverter, this.Formatter, renderer);
			// The timer is created stopped; only a selection or filter change starts it, so the
			// hint waits for the selection to rest for half a second.
			this.tmrDescriptionHint = new Timer() { Interval = 500 };
			// Subscribing has to come after the list, the hint and the timer exist, because it
			// attaches handlers to each of them.
			SubscribeEvents(true);
		}

		/// <summary>
		/// Attaching and detaching are kept symmetric so that Dispose can undo exactly what the
		/// constructor wired. Filter changes share the selection handler, and resize, move and
		/// scroll share the close-hint handler.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SubscribeEvents(bool subscribe)
		{
			if (subscribe)
			{
				this.tmrDescriptionHint.Tick += tmrDescriptionHint_Tick;
				this.control.CompletionAccepted += OnCompletionAccepted;
				this.control.ListItemSelectionChanged += control_ListItemSelectionChanged;
				this.control.ListFilterChanged += control_ListItemSelectionChanged;
				this.control.Resize += ObjectListControllerResize;
				this.control.VisibleChanged += OnWindowVisibleChanged;
				this.control.LocationChanged += ObjectListControllerResize;
				this.control.Scroll += ObjectListControllerResize;
				this.hint.Resize += HintWindowResizeHandler;
			}
			else
			{
				this.tmrDescriptionHint.Tick -= tmrDescriptionHint_Tick;
				this.control.CompletionAccepted -= OnCompletionAccepted;
				this.control.ListItemSelectionChanged -= control_ListItemSelectionChanged;
				this.control.ListFilterChanged -= control_ListItemSelectionChanged;
				this.control.Resize -= ObjectListControllerResize;
				this.control.VisibleChanged -= OnWindowVisibleChanged;
				this.control.LocationChanged -= ObjectListControllerResize;
				this.control.Scroll -= ObjectListControllerResize;
				this.hint.Resize -= HintWindowResizeHandler;
			}
		}

		/// <summary>
		/// Places the hint to the right of the list at the selected row's height, flipping it to
		/// the left when it would pass the screen's right edge. Example: working area 0–1920, list
		/// spanning 1500–1800, hint 300 wide: 1800+300 &gt; 1920, so X becomes 1200. If the left
		/// position would not be past the left edge, the hint stays on the right. Vertically, with
		/// row top 900, hint height 200 and bottom edge 1040, the overflow of 60 moves Y up to 840,
		/// clamped at the top edge.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private System.Drawing.Point CalculateHintPosition(int selectedIndex)
		{
			System.Drawing.Rectangle workingArea = Screen.FromPoint(control.Location).WorkingArea;
			System.Drawing.Rectangle itemRect = control.GetItemRectAt(selectedIndex);
			int top = control.Top + itemRect.Top;
			System.Drawing.Point anchor = new System.Drawing.Point(control.Right, top);
			System.Drawing.Point point = anchor;
			if (anchor.X + hint.Width > workingArea.Right)
			{
				System.Drawing.Point leftPoint = new System.Drawing.Point(control.Left - hint.Width, top);
				if (leftPoint.X > workingArea.Left)
				{
					point = leftPoint;
				}
			}
			int bottom = top + hint.Height;
			if (bottom > workingArea.Bottom)
			{
				top -= bottom - workingArea.Bottom;
				if (top < workingArea.Top)
				{
					top = workingArea.Top;
				}
				point.Y = top;
			}
			return point;
		}
		#endregion

		protected override ILayoutWindow Window
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return control; }
		}

		protected ILayoutWindow Hint
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return hint; }
		}

		/// <summary>
		/// Called both from the list's CompletionAccepted event and from ProcessEnter, which passes
		/// Handled already set to true; an implementation can clear it to leave the Enter key
		/// unhandled.
		/// </summary>
		protected abstract void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e);

		#region Processing events
		/// <summary>
		/// Enter rates 300 only while the list is visible and a declaration is selected. Navigation
		/// keys and the wheel rate 100 plus the list's display index, so index 2 gives 102. A
		/// hidden list rates 0, and other events fall through to the base class.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			string eventId = eventArgs.EventId;
			switch (eventId)
			{
				case "Enter":
					if (!control.Visible)
					{
						return 0;
					}
					if ((control.GetSelectedIndex() < 0) || !control.IsDeclarationSelected())
					{
						return 0;
					}
					return 300;
				case "LeftArrow":
				case "RightArrow":
				case "UpArrow":
				case "DownArrow":
				case "PageUp":
				case "PageDown":
				case "Space":
				case "Insert":
				case "MouseWheel":
					if (!control.Visible)
					{
						return 0;
					}
					return 100 + this.layoutManager.GetDisplayIndex(control);
				default:
					break;
			}
			return base.InnerPreviewEvent(eventArgs);
		}

		/// <summary>
		/// Each navigation event is turned into the matching Keys code and forwarded to the list.
		/// The MouseWheel cast throws if the arguments do not carry MouseEventArgs.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			string eventId = eventArgs.EventId;
			switch (eventId)
			{
				case "Enter":
					return this.ProcessEnter(eventArgs);
				case "UpArrow":
					return this.ProcessKey(eventArgs, (int) Keys.Up);
				case "DownArrow":
					return this.ProcessKey(eventArgs, (int) Keys.Down);
				case "LeftArrow":
					return this.ProcessKey(eventArgs, (int) Keys.Left);
				case "RightArrow":
					return this.ProcessKey(eventArgs, (int) Keys.Right);
				case "PageUp":
					return this.ProcessKey(eventArgs, (int) Keys.PageUp);
				case "PageDown":
					return this.ProcessKey(eventArgs, (int) Keys.PageDown);
				case "Space":
					return this.ProcessKey(eventArgs, (int) Keys.Space);
				case "Insert":
					return this.ProcessKey(eventArgs, (int) Keys.Insert);
				case "MouseWheel":
					return this.ProcessMouseWheel((ZalbeLiaEventArgs<MouseEventArgs>) eventArgs);
			}
			return base.ProcessEvent(eventArgs);
		}

		/// <summary>
		/// Collects the current modifiers and mouse buttons as bit flags: Ctrl 8, Shift 4, left 1,
		/// right 2, middle 0x10, extra buttons 0x20 and 0x40. Ctrl held with the left button gives
		/// 9. The flags are then combined with the wheel delta by GetWord.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int GetEventDetailedInfo(MouseEventArgs e)
		{
			int wParam = 0;
			Keys modifierKeys = Control.ModifierKeys;
			if ((modifierKeys & (Keys.ControlKey | Keys.Control)) != Keys.None)
			{
				wParam |= 8;
			}
			if ((modifierKeys & (Keys.Shift | Keys.ShiftKey)) != Keys.None)
			{
				wParam |= 4;
			}
			MouseButtons mouseButtons = Control.MouseButtons;
			if ((mouseButtons & MouseButtons.Left) != MouseButtons.None)
			{
				wParam |= 1;
			}
			if ((mouseButtons & MouseButtons.Middle) != MouseButtons.None)
			{
				wParam |= 0x10;
			}
			if ((mouseButtons & MouseButtons.Right) != MouseButtons.None)
			{
				wParam |= 2;
			}
			if ((mouseButtons & MouseButtons.XButton1) != MouseButtons.None)
			{
				wParam |= 0x20;
			}
			if ((mouseButtons & MouseButtons.XButton2) != MouseButtons.None)
			{
				wParam |= 0x40;
			}
			return UnsafeNativeMethods.GetWord(e.Delta, wParam);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int GetMouseCoords(MouseEventArgs e)
		{
			return UnsafeNativeMethods.GetWord(e.Location.Y, e.Location.X);
		}

		/// <summary>
		/// Whether the list consumed the key becomes both the event's Handled flag and the return
		/// value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ProcessKey(ZalbeLiaEventArgs eventArgs, int keyCode)
		{
			return (eventArgs.Handled = this.control.ProcessKey(keyCode));
		}
		
		/// <summary>
		/// Always reports the event as processed. Only Handled, which the subclass may reset, tells
		/// whether the key is swallowed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ProcessEnter(ZalbeLiaEventArgs eventArgs)
		{
			ZalbeLiaEventArgs<ICompletionItem> e = new ZalbeLiaEventArgs<ICompletionItem>(this.control.GetSelectedItem(), eventArgs.EventId);
			e.Handled = true;
			this.OnCompletionAccepted(this, e);
			eventArgs.Handled = e.Handled;
			return true;
		}

		/// <summary>
		/// The hint is closed after scrolling because its position is tied to the selected row,
		/// which the scroll moves.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ProcessMouseWheel(ZalbeLiaEventArgs<MouseEventArgs> eventArgs)
		{
			int wParam = this.GetEventDetailedInfo(eventArgs.Data);
			int lParam = this.GetMouseCoords(eventArgs.Data);
			this.control.ProcessMouseWheel(new IntPtr(wParam), new IntPtr(lParam));
			this.CloseHint();
			eventArgs.Handled = true;
			return true;
		}
		#endregion

		/// <summary>
		/// Gives the hint the same transparency state as the list, which the base class handles.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool OnTransparent(ZalbeLiaEventArgs eventArgs, bool on)
		{
			SetWindowTransparency(this.hint, on);
			return base.OnTransparent(eventArgs, on);
		}

		#region Show display hint
		/// <summary>
		/// Disabling first makes the timer fire once per change. Visibility and selection are
		/// checked again because the list may have changed during the delay.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void tmrDescriptionHint_Tick(object sender, EventArgs e)
		{
			this.tmrDescriptionHint.Enabled = false;
			if (this.control.Visible && this.control.IsIndexCorrect(this.control.GetSelectedIndex()) && this.control.IsDeclarationSelected())
			{
				this.hintItem = this.control.GetSelectedItem();
				this.ShowHint();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void control_ListItemSelectionChanged(object sender, EventArgs e)
		{
			this.CloseHint();
			this.tmrDescriptionHint.Enabled = false;
			// Disabling and then enabling the timer restarts its countdown, so the hint appears
			// only 500 ms after the last change.
			this.tmrDescriptionHint.Enabled = true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ObjectListControllerResize(object sender, EventArgs e)
		{
			this.CloseHint();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual void OnWindowVisibleChanged(object sender, EventArgs e)
		{
			this.CloseHint();
			// Emptying the list when it hides means no old items remain when it is shown again.
			if (!this.control.Visible)
			{
				this.control.Clear();
			}
		}

		/// <summary>
		/// The hint can change size after SetQuickInfo, so it is repositioned to keep it on screen,
		/// but only while it is visible.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void HintWindowResizeHandler(object sender, EventArgs e)
		{
			if (this.hint.Visible)
			{
				this.hint.Location = this.CalculateHintPosition(this.control.GetSelectedIndex());
			}
		}

		/// <summary>
		/// Reads the current selection directly rather than hintItem. When the builder returns no
		/// data, only the close path runs.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual void ShowHint()
		{
			ICompletionItem completionItem = this.control.GetSelectedItem();
			int selectedIndex = this.control.GetSelectedIndex();
			QuickInfoData data = this.dataBuilder.BuildData(completionItem);

			if (data != null)
			{
				// CloseHint clears hintItem, so hintItem has to be assigned after it.
				this.CloseHint();
				this.hintItem = completionItem;
				this.hint.SetQuickInfo(data);
				this.layoutManager.ShowWindow(this.hint, this.CalculateHintPosition(selectedIndex), PositionType.ScreenRelative);
			}
			else
			{
				this.CloseHint();
			}
		}

		/// <summary>
		/// hintItem is cleared even when the hint is already hidden. Transparency is reset before
		/// hiding so the next hint shows opaque.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CloseHint()
		{
			this.hintItem = null;
			if (this.hint.Visible)
			{
				SetWindowTransparency(this.hint, false);
				this.layoutManager.HideWindow(this.hint);
			}
		}
		#endregion

		#region IDisposable Implementation
		/// <summary>
		/// Handlers are detached before the timer and the two windows this controller created are
		/// disposed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Dispose()
		{
			base.Dispose();
			this.SubscribeEvents(false);
			this.tmrDescriptionHint.Dispose();
			this.control.Dispose();
			this.hint.Dispose();
		}
		#endregion
	}
}
