/*
 * Drives a completion list window together with a quick-info hint table shown beside it. Named
 * navigation-key and mouse-wheel events are passed to the list as emulated key presses or wheel
 * messages. Each selection change closes the hint and restarts a 500 ms timer. When the timer
 * fires, the hint is built from the selected item and placed next to the list inside the screen
 * working area. Moving, resizing, scrolling or hiding the list closes the hint, and _tokenSource
 * links the pieces: CloseHint cancels it, and each timer tick replaces it before showing a hint.
 */
using Devart.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.Shell;
using Devart.Shell.Core.Utils;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
	public abstract class ObjectListController : ControllerBase
	{
		readonly ObjectListWindow objectListWindow;
		readonly StatementHintTable statementHintTable;
		readonly IQuickInfoDataProvider quickInfoDataProvider;
		/// <summary>
		/// One-shot delay between a selection change and the hint: the tick handler disables it,
		/// and each selection change restarts it.
		/// </summary>
		readonly System.Windows.Forms.Timer quickHintDelayTimer;
		protected abstract void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e);

		/// <summary>
		/// Replaced on each timer tick and cancelled by every CloseHint, so a hint request started
		/// before a close sees its token cancelled.
		/// </summary>
		private CancellationTokenSource _tokenSource = new CancellationTokenSource();

		public ObjectListController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager, WindowShowMode showMode)
			: base(container, host, environment, hostManager, layoutManager)
		{
			// Both windows are created inside a system-aware DPI scope; GetHintLocation measures
			// them inside the same scope so the sizes and positions agree.
			using (DpiHelper.EnterDpiAwarenessScope(DpiAwarenessContext.DPI_AWARENESS_CONTEXT_SYSTEM_AWARE))
			{
				statementHintTable = new StatementHintTable(container, host);
				objectListWindow = new ObjectListWindow(container, showMode, Feature);
			}
			// Both windows share the font stored in the options; the as-cast yields null if the
			// stored value is not a Font.
			objectListWindow.Font = statementHintTable.Font = (Options.GetValue("Font") as Font);
			quickInfoDataProvider = container.Resolve<IQuickInfoDataProvider>(environment);
			// With 500 ms the hint appears only after the selection has stayed on one item for
			// half a second.
			quickHintDelayTimer = new System.Windows.Forms.Timer { Interval = 500 };
			// Handlers are attached last, after every field they use has been assigned.
			SubscribeEvents(true);
		}

		protected override ILayoutWindow Window
		{
			get { return objectListWindow; }
		}

		protected ILayoutWindow Hint
		{
			get { return statementHintTable; }
		}

		private void SubscribeEvents(bool subscribed)
		{
			if (subscribed)
			{
				quickHintDelayTimer.Tick += OnQuickHintDelayTimerTick;
				objectListWindow.AddCompletionAcceptedHandler(OnCompletionAccepted);
				objectListWindow.SelectionChanged += OnObjectListWindowSelectionChanged;
				objectListWindow.Resize += CloseQuickInfo;
				objectListWindow.VisibleChanged += OnWindowVisibleChanged;
				objectListWindow.LocationChanged += CloseQuickInfo;
				objectListWindow.Scroll += CloseQuickInfo;
				statementHintTable.Resize += OnQuickInfoResize;
			}
			else
			{
				quickHintDelayTimer.Tick -= OnQuickHintDelayTimerTick;
				objectListWindow.RemoveCompletionAcceptedHandler(OnCompletionAccepted);
				objectListWindow.SelectionChanged -= OnObjectListWindowSelectionChanged;
				objectListWindow.Resize -= CloseQuickInfo;
				objectListWindow.VisibleChanged -= OnWindowVisibleChanged;
				objectListWindow.LocationChanged -= CloseQuickInfo;
				objectListWindow.Scroll -= CloseQuickInfo;
				statementHintTable.Resize -= OnQuickInfoResize;
			}
		}

		/// <summary>
		/// Computes the hint's top-left corner in screen coordinates, starting at the list's right
		/// edge and VisibleItemHeight below the list's top.
		/// </summary>
		private Point GetHintLocation()
		{
			using (DpiHelper.EnterDpiAwarenessScope(DpiAwarenessContext.DPI_AWARENESS_CONTEXT_SYSTEM_AWARE))
			{
				Rectangle workingArea = Screen.FromPoint(objectListWindow.Location).WorkingArea;
				int topLocation = objectListWindow.Top + objectListWindow.VisibleItemHeight;
				Point checkRightPoint = new Point(objectListWindow.Right, topLocation);
				Point hintPoint = checkRightPoint;
				// The hint moves to the left side only if it would overflow the right edge and the
				// left position still lies inside the working area; otherwise it stays on the
				// right even if clipped. Example: list right 1800, hint width 300, area right 1920
				// gives 2100 > 1920, so with the list's left edge at 1500 the hint goes to X 1200.
				if (checkRightPoint.X + statementHintTable.Width > workingArea.Right)
				{
					Point checkLeftPoint = new Point(objectListWindow.Left - statementHintTable.Width, topLocation);
					if (checkLeftPoint.X > workingArea.Left)
					{
						hintPoint = checkLeftPoint;
					}
				}

				int hintBottom = topLocation + statementHintTable.Height;
				// The hint is shifted up just enough to end at the working-area bottom, but never
				// above its top. Example: top 920, height 300, area bottom 1040 gives a bottom of
				// 1220, so Y becomes 920 - 180 = 740.
				if (hintBottom > workingArea.Bottom)
				{
					topLocation -= hintBottom - workingArea.Bottom;
					if (topLocation < workingArea.Top)
					{
						topLocation = workingArea.Top;
					}

					hintPoint.Y = topLocation;
				}
				return hintPoint;
			}
		}

		/// <summary>
		/// Returns this controller's priority for an event. Enter gets 300 only while the list is
		/// visible and has items. Navigation keys and the wheel get 100 plus the list's display
		/// index while the list is active. Otherwise 0 is returned, and other events go to the base
		/// controller.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			int priority;
			switch (eventArgs.EventId)
			{
				case "Enter":
					priority = objectListWindow.Visible && objectListWindow.ItemsExist ? 300 : 0;
					break;
				case "Space":
				case "LeftArrow":
				case "DownArrow":
				case "RightArrow":
				case "MouseWheel":
				case "UpArrow":
				case "PageUp":
				case "Insert":
				case "PageDown":
					priority = objectListWindow.Active ? 100 + layoutManager.GetDisplayIndex(objectListWindow) : 0;
					break;
				default:
					priority = base.InnerPreviewEvent(eventArgs);
					break;
			}
			return priority;
		}

		/// <summary>
		/// Keys become virtual-key presses on the list, the wheel becomes a wheel message, and
		/// every other event goes to the base controller.
		/// </summary>
		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			bool result;
			switch (eventArgs.EventId)
			{
				case "Enter":
					result = EmulateListKeyPress(eventArgs, (int)Keys.Return);
					break;
				case "UpArrow":
					result = EmulateListKeyPress(eventArgs, (int)Keys.Up);
					break;
				case "DownArrow":
					result = EmulateListKeyPress(eventArgs, (int)Keys.Down);
					break;
				case "LeftArrow":
					result = EmulateListKeyPress(eventArgs, (int)Keys.Left);
					break;
				case "RightArrow":
					result = EmulateListKeyPress(eventArgs, (int)Keys.Right);
					break;
				case "PageUp":
					result = EmulateListKeyPress(eventArgs, (int)Keys.PageUp);
					break;
				case "PageDown":
					result = EmulateListKeyPress(eventArgs, (int)Keys.PageDown);
					break;
				case "Space":
					result = EmulateListKeyPress(eventArgs, (int)Keys.Space);
					break;
				case "Insert":
					result = EmulateListKeyPress(eventArgs, (int)Keys.Insert);
					break;
				case "MouseWheel":
					result = OnMouseWheel((ZalbeLiaEventArgs<MouseEventArgs>)eventArgs);
					break;
				default:
					result = base.ProcessEvent(eventArgs);
					break;
			}
			return result;
		}

		/// <summary>
		/// Builds quick info for the selected item at the caret, looking up proxy declarations by
		/// their original declaration. A null view model or a cancelled token only closes any open
		/// hint.
		/// </summary>
		protected void ShowHint(CancellationToken token)
		{
			ICompletionItem selectedItem = objectListWindow.SelectedItem;
			QuickInfoViewModel viewModel;
			ProxyDeclaration proxyDeclaration = selectedItem as ProxyDeclaration;
			viewModel = proxyDeclaration != null
				? quickInfoDataProvider.GetData(proxyDeclaration.OriginalDeclaration, host.CaretPosition)
				: quickInfoDataProvider.GetData(selectedItem, host.CaretPosition);

			if (viewModel == null || token.IsCancellationRequested)
			{
				CloseHint();
				return;
			}
			// The previous hint is hidden before the new data is loaded, then the table is shown
			// at a freshly computed location.
			CloseHint();
			statementHintTable.UpdateData(viewModel);
			layoutManager.ShowWindow(statementHintTable, GetHintLocation(), PositionType.ScreenRelative);
		}

		/// <summary>
		/// Cancels the pending hint request even when no hint is visible, and resets transparency
		/// before hiding so the next show does not start transparent.
		/// </summary>
		protected void CloseHint()
		{
			_tokenSource.Cancel();
			if (statementHintTable.Visible)
			{
				SetWindowTransparency(statementHintTable, false);
				layoutManager.HideWindow(statementHintTable);
			}
		}

		/// <summary>
		/// Packs the current modifier keys and mouse buttons into a bit mask, one bit per key or
		/// button, and combines it with the wheel delta through GetWord. Example: Ctrl held with
		/// the left button down gives 8 | 1 = 9.
		/// </summary>
		private int GetMouseWnParam(MouseEventArgs mouseEventArgs)
		{
			int wParam = 0;
			Keys modifierKeys = Control.ModifierKeys;
			if ((modifierKeys & Keys.Control) != 0)
			{
				wParam |= 8;
			}
			if ((modifierKeys & Keys.Shift) != 0)
			{
				wParam |= 4;
			}

			MouseButtons mouseButtons = Control.MouseButtons;
			if ((mouseButtons & MouseButtons.Left) != 0)
			{
				wParam |= 1;
			}
			if ((mouseButtons & MouseButtons.Middle) != 0)
			{
				wParam |= 16;
			}
			if ((mouseButtons & MouseButtons.Right) != 0)
			{
				wParam |= 2;
			}
			if ((mouseButtons & MouseButtons.XButton1) != 0)
			{
				wParam |= 32;
			}
			if ((mouseButtons & MouseButtons.XButton2) != 0)
			{
				wParam |= 64;
			}
			return UnsafeNativeMethods.GetWord(mouseEventArgs.Delta, wParam);
		}

		/// <summary>
		/// Combines the pointer's Y and X coordinates into one value with GetWord, passing Y first.
		/// </summary>
		private int GetMouseLParam(MouseEventArgs mouseEventArgs)
		{
			return UnsafeNativeMethods.GetWord(mouseEventArgs.Location.Y, mouseEventArgs.Location.X);
		}

		/// <summary>
		/// Handled is set to the list's own result, so the event is marked handled only when the
		/// list consumed the key.
		/// </summary>
		private bool EmulateListKeyPress(ZalbeLiaEventArgs eventArgs, int vKye)
		{
			return eventArgs.Handled = objectListWindow.ProcessListKeyPress(vKye);
		}

		/// <summary>
		/// Forwards the wheel to the list, closes the hint and always reports the event as handled.
		/// </summary>
		private bool OnMouseWheel(ZalbeLiaEventArgs<MouseEventArgs> eventArgs)
		{
			int wParam = GetMouseWnParam(eventArgs.Data);
			int lParam = GetMouseLParam(eventArgs.Data);
			objectListWindow.ProcessMouseWheel(new IntPtr(wParam), new IntPtr(lParam));
			CloseHint();
			eventArgs.Handled = true;
			return true;
		}

		/// <summary>
		/// The hint takes the same transparency state before the base class handles the main
		/// window.
		/// </summary>
		protected override bool OnTransparent(ZalbeLiaEventArgs eventArgs, bool on)
		{
			SetWindowTransparency(statementHintTable, on);
			return base.OnTransparent(eventArgs, on);
		}

		void OnQuickHintDelayTimerTick(object sender, EventArgs e)
		{
			// Disabling first makes each countdown fire once; only another selection change starts
			// a new one.
			quickHintDelayTimer.Enabled = false;
			// A hint is shown only while the list is visible, has hints enabled and holds items.
			if (objectListWindow.Visible && objectListWindow.IsHintEnabled && objectListWindow.ItemsExist)
			{
				// A fresh token source replaces the one CloseHint cancelled, so this request
				// starts uncancelled.
				ShowHint((_tokenSource = new CancellationTokenSource()).Token);
			}
		}
		void OnObjectListWindowSelectionChanged(object sender, EventArgs e)
		{
			CloseHint();
			quickHintDelayTimer.Enabled = false;
			// Switching Enabled off and on restarts the countdown, so rapid selection changes keep
			// postponing the hint.
			quickHintDelayTimer.Enabled = true;
		}

		void CloseQuickInfo(object sender, EventArgs e)
		{
			CloseHint();
		}

		/// <summary>
		/// Any visibility change closes the hint, and hiding the list also resets its feature
		/// parameters; derived controllers can override this to react further.
		/// </summary>
		protected virtual void OnWindowVisibleChanged(object sender, EventArgs e)
		{
			CloseHint();
			if (!objectListWindow.Visible)
			{
				objectListWindow.ResetFeatureWithParameters();
			}
		}

		/// <summary>
		/// When the hint changes size while shown, it is moved again using the same placement
		/// rules.
		/// </summary>
		void OnQuickInfoResize(object sender, EventArgs e)
		{
			if (statementHintTable.Visible)
			{
				statementHintTable.Location = GetHintLocation();
			}
		}

		/// <summary>
		/// Handlers are detached before the timer and the hint table are disposed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			SubscribeEvents(false);
			quickHintDelayTimer.Dispose();
			statementHintTable.Dispose();
		}
	}
}
