/*
 * Positions popup windows next to editor text so that they follow text coordinates, stay inside
 * the screen's working area and avoid covering each other. LayoutManager keeps two lists: windows
 * queued by ShowWindow but not yet shown, and windows already displayed. Each UpdateUI pass prunes
 * the queue, then places the displayed windows and then the queued ones, each against the windows
 * placed before it. Placement is horizontal first (shift or crop to the screen), then vertical
 * (current side of the text, then the other side, then push neighbours or shrink). Locations are
 * applied and queued windows shown only after every position has been computed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using CompletionLayout;
using Devart.SytaTor.ZalbeLia;

namespace CompletionLayout
{
	/// <summary>
	/// Per-window placement state: Bounds is the requested position, read as text or screen
	/// coordinates by PositionMode, and AnchorPoint is the screen location the layout computes.
	/// </summary>
	internal class WindowLayoutInfo
	{
		public Rectangle Bounds;
		public PositionType PositionMode;
		public ILayoutWindow Window;
		/// <summary>
		/// Passed as the side flag to DetectLocationBasedOnText, where true puts the window below
		/// the text line; the vertical passes flip it when the other side works better.
		/// </summary>
		public bool IsPlacedAbove = true;
		public Point AnchorPoint;
#pragma warning disable 649
		/// <summary>
		/// Which axes the layout may move; it is set only through LayoutManager.SetFreezeMode.
		/// </summary>
		public FreezeMode FreezeMode;
#pragma warning restore 649

		public WindowLayoutInfo(ILayoutWindow window, Rectangle clientRect, PositionType type)
		{
			Window = window;
			Bounds = clientRect;
			PositionMode = type;
		}
	}
}

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Outcome of one vertical attempt: TargetY is the proposed top, HeightDelta the pixels
	/// overflowing the working area, and IntersectedWindows each placed window hit during the scan,
	/// possibly more than once.
	/// </summary>
	internal class CalculationResult
	{
		public int TargetY = 0;
		public bool IsInScreen = false;
		public int HeightDelta = 0;
		public List<WindowLayoutInfo> IntersectedWindows = new List<WindowLayoutInfo>();
	}

	/// <summary>
	/// Order aligning for displayed popup decalartion windows.
	/// </summary>
	public class LayoutManager
	{
		public bool ShowImmediately
		{
			get { return showImmediately; }
			set { showImmediately = value; }
		}

		int GetIndexByWindow(List<WindowLayoutInfo> list, ILayoutWindow window)
		{
			return list.FindIndex(match => match.Window == window);
		}

		public void ShowWindow(ILayoutWindow window, Point position, PositionType type)
		{
			ShowWindow(window, new Rectangle(position.X, position.Y, 0, 0), type);
		}

		/// <summary>
		/// A hidden window not yet queued is queued with its requested rect; otherwise only the
		/// stored Bounds are updated in whichever list holds it, and a re-layout is flagged.
		/// </summary>
		public void ShowWindow(ILayoutWindow window, Rectangle rect, PositionType type)
		{
			if (!window.Visible && GetIndexByWindow(closedWindows, window) < 0)
			{
				closedWindows.Add(new WindowLayoutInfo(window, rect, type));
			}
			else
			{
				var index = GetIndexByWindow(displayedWindows, window);
				if (index > -1)
				{
					displayedWindows[index].Bounds = rect;
				}
				index = GetIndexByWindow(closedWindows, window);
				if (index > -1)
				{
					closedWindows[index].Bounds = rect;
				}
				isLayoutChanged = true;
			}

			if (showImmediately)
			{
				UpdateUI();
			}
		}

		public void HideAllWindows()
		{
			// Walks backwards so that removing index i does not shift entries still to be visited.
			for (int i = displayedWindows.Count - 1; i >= 0; i--)
			{
				RemoveAtWindow(i);
			}
		}

		/// <summary>
		/// Hides the window of declarations.
		/// </summary>
		public void HideWindow(ILayoutWindow window)
		{
			// Dropping it from the queue keeps a pending window from being shown by the next
			// UpdateUI.
			closedWindows.RemoveAll(info => info.Window == window);
			var index = GetDisplayIndex(window);
			if (index >= 0)
			{
				RemoveAtWindow(index);
				isLayoutChanged = true;
				if (showImmediately)
				{
					UpdateUI();
				}
			}
		}

		/// <summary>
		/// Gets index position of window in displaying queue.
		/// </summary>
		/// <param name="window">Target window.</param>
		/// <returns> Window index in the list .
		/// Returns -1 if window doesn't exist in the list.</returns>
		public int GetDisplayIndex(ILayoutWindow window)
		{
			return displayedWindows.FindIndex(info => info.Window == window);
		}

		/// <summary>
		/// Display all created windows.
		/// </summary>
		void ShowCreatedWindows()
		{
			// Resize and Shown then trigger new layout passes until RemoveAtWindow detaches them.
			// The queue is cleared after the loop because a List cannot change while foreach
			// enumerates it.
			foreach (WindowLayoutInfo element in closedWindows)
			{
				displayedWindows.Add(element);
				element.Window.Resize += Window_Resize;
				element.Window.Shown += Window_Resize;
				if ((element.Window.ShowMode & WindowShowMode.TopMost) == WindowShowMode.TopMost)
					element.Window.TopMost = true;
				// AnchorPoint was computed by the layout pass before this call.
				element.Window.ShowWindow(host, element.AnchorPoint);
			}
			closedWindows.Clear();
		}

		void Window_Resize(object sender, EventArgs e)
		{
			var window = sender as ILayoutWindow;
			// UpdateUI's processing flag stops this handler from starting a pass inside a running
			// one.
			if (window != null && window.Visible)
			{
				isLayoutChanged = true;
				UpdateUI();
			}
		}

		void RemoveAtWindow(int index)
		{
			// A negative index means the window is not displayed.
			if (index < 0 || displayedWindows.Count == 0)
				throw new InvalidOperationException();
			WindowLayoutInfo window = displayedWindows[index];
			window.Window.Resize -= Window_Resize;
			window.Window.Shown -= Window_Resize;
			window.Window.HideWindow();
			displayedWindows.RemoveAt(index);
		}

		/// <summary>
		/// Leaves a single pending window sized by its parent and closes
		/// the displayed one it replaces.
		/// </summary>
		void CutWidthSizeOfSubWindows()
		{
			// Exact equality, so a ShowMode that combines ChildSizeByParent with other flags does
			// not match.
			Predicate<WindowLayoutInfo> predicat = item => item.Window.ShowMode == WindowShowMode.ChildSizeByParent;
			WindowLayoutInfo selWindow = closedWindows.Find(predicat);
			// The first matching queued window replaces everything: all displayed windows are
			// closed, and it becomes the only queued one.
			if (selWindow != null)
			{
				HideAllWindows();
				closedWindows.Clear();
				closedWindows.Add(selWindow);
			}
			bool mustClose = false;
			// Any queued window without the Overlapping flag closes the displayed
			// ChildSizeByParent window.
			foreach (WindowLayoutInfo info in closedWindows)
			{
				if (!GetSizeForShowMode(info))
				{
					mustClose = true;
					break;
				}
			}
			if (mustClose)
			{
				int index = displayedWindows.FindIndex(predicat);
				if (index >= 0 && closedWindows.Count > 0)
				{
					RemoveAtWindow(index);
				}
			}
		}

		/// <summary>
		/// Set coordinates of window position relative the screen bounds.
		/// </summary>
		void FixSubWindowPositions()
		{
			for (int i = 0; i < displayedWindows.Count; i++)
			{
				WindowLayoutInfo info = displayedWindows[i];
				// Only displayed windows move here; queued ones get their AnchorPoint through
				// ShowWindow in ShowCreatedWindows.
				info.Window.Location = info.AnchorPoint;
			}
		}

		Point DetectLocationBasedOnText(WindowLayoutInfo windInfo, bool belowParent)
		{
			Point location = windInfo.Bounds.Location;
			if (windInfo.PositionMode == PositionType.TextRelative)
			{
				location = host.TextToScreen(location.X, location.Y);
				// A non-empty Bounds places the window under the bottom of the whole span rather
				// than under its start.
				if (windInfo.Bounds.Height != 0 & belowParent)
				{
					Point p = host.TextToScreen(windInfo.Bounds.Right, windInfo.Bounds.Bottom);
					location.Y = p.Y;
				}
				// Below: one line height under the row. Above: the window's full height over it,
				// so its bottom edge meets the row.
				if (belowParent)
				{
					location = new Point(location.X, location.Y + host.GetLineHeight());
				}
				else
				{
					location = new Point(location.X, location.Y - windInfo.Window.Size.Height);
				}
			}
			Point point = location;
			point.X += windInfo.Window.HorizontalOffset;
			return point;
		}
		
		Rectangle GetAdjustedOuterBounds(WindowLayoutInfo windowInfo)
		{
			// The current computed placement, whereas GetOuterBounds rebuilds the candidate from
			// the requested Bounds.
			return new Rectangle(windowInfo.AnchorPoint, windowInfo.Window.Size);
		}

		Rectangle GetOuterBounds(WindowLayoutInfo windowInfo, bool belowParent)
		{
			if (windowInfo.PositionMode == PositionType.TextRelative)
			{
				Point point = DetectLocationBasedOnText(windowInfo, belowParent);
				return new Rectangle(point, windowInfo.Window.Size);
			}
			else
			{
				// ScreenRelative
				return new Rectangle(windowInfo.Bounds.Location, windowInfo.Window.Size);
			}
		}

		/// <summary>
		/// Crops dimension of displayable window if acceptable.
		/// </summary>
		/// <param name="windInfo">Parent window.</param>
		/// <param name="screenBounds">Bounds of datbinase screen.</param>
		/// <param name="newOuterBounds">New window bounds.</param>
		void CalculateAceeptableCropping(WindowLayoutInfo windInfo, Rectangle screenBounds, Rectangle newOuterBounds)
		{
			int crop = 0;
			// Screen-relative windows lose only the part past the right edge. Text-relative ones
			// are pinned to the left edge and, unless AutoSize, cut to the screen width, e.g.
			// width 2000 on a 1920 area becomes 1920.
			if (windInfo.PositionMode == PositionType.ScreenRelative)
				crop = newOuterBounds.Right - screenBounds.Right;
			else
			{
				windInfo.AnchorPoint = new Point(screenBounds.X, windInfo.AnchorPoint.Y);
				if (!windInfo.Window.AutoSize) crop = newOuterBounds.Width - screenBounds.Width;
			}
			windInfo.Window.Size = new Size(windInfo.Window.Size.Width - crop, windInfo.Window.Size.Height);
		}

		/// <summary>
		/// Calculate coordinates of window.
		/// It will be neighbour to parent window if screen of soport isn't fall over.
		/// </summary>
		/// <param name="info">Current window.</param>
		void CutOffRight(WindowLayoutInfo info)
		{
			if (info.PositionMode == PositionType.ScreenRelative)
				return;
			// snap to the right edge of the screen
			Rectangle screenRectangle = Screen.FromPoint(info.AnchorPoint).WorkingArea;
			Rectangle outerBounds = GetAdjustedOuterBounds(info);
			bool screenRelative = info.PositionMode == PositionType.ScreenRelative;
			bool exceededRightEdge = outerBounds.Right > screenRectangle.Right;
			bool exceededLeftEdge = outerBounds.Left < screenRectangle.Left;
			// A window narrower than the working area is shifted inside; a wider one is cropped.
			// Example: area right 1920, X 1800 and width 300 end at 2100, so X becomes 1620.
			if (exceededRightEdge)
			{
				if (screenRectangle.Width > outerBounds.Width && !screenRelative)
				{
					info.AnchorPoint.X -= outerBounds.Right - screenRectangle.Right;
				}
				else
				{
					CalculateAceeptableCropping(info, screenRectangle, outerBounds);
				}
			}
			else if (exceededLeftEdge)
			{
				if (screenRectangle.Width > outerBounds.Width && !screenRelative)
				{
					info.AnchorPoint.X = screenRectangle.Left;
				}
				else
				{
					CalculateAceeptableCropping(info, screenRectangle, outerBounds);
				}
			}
		}

		/// <summary>
		/// True for windows with the Overlapping flag; such windows may be hit without pushing the
		/// window being placed.
		/// </summary>
		bool GetSizeForShowMode(WindowLayoutInfo wind)
		{
			return (wind.Window.ShowMode & WindowShowMode.Overlapping) == WindowShowMode.Overlapping;
		}

		/// <summary>
		/// Hierarchy aligining for popup display windows.
		/// </summary>
		/// <param name="info">Current window.</param>
		/// <param name="keepVPos">True means vertical position down (False - above).</param>
		CalculationResult CalculateLayout(WindowLayoutInfo info, bool keepVPos, List<WindowLayoutInfo> adjustedWindows)
		{
			CalculationResult result = new CalculationResult();
			Rectangle adjustedOuterBounds = GetOuterBounds(info, keepVPos);
			int height = info.Window.Size.Height;
			result.TargetY = adjustedOuterBounds.Y;
			// for each window in adjustedWindows
			Rectangle screenRectangle;
			for (int i = 0; i < adjustedWindows.Count; i++)
			{
				WindowLayoutInfo windInfo = adjustedWindows[i];
				Rectangle windowOuterBounds = GetAdjustedOuterBounds(windInfo);
				// if (newWindow intersects with windInfo)
				if (windowOuterBounds.IntersectsWith(adjustedOuterBounds))
				{
					result.IntersectedWindows.Add(windInfo);
					// A non-overlapping hit moves the candidate just past it (below if keepVPos,
					// else above). The scan then restarts at the first window, since i = -1
					// becomes 0, because the new position may hit windows already checked.
					if (!GetSizeForShowMode(windInfo))
					{
						// detect new y
						result.TargetY = keepVPos ? windowOuterBounds.Bottom : windowOuterBounds.Top - height;
						// adjust adjustedOuterBounds.Y
						adjustedOuterBounds.Y = result.TargetY;
						i = -1;
					}
				}
			}
			// check that window fits in screen area
			screenRectangle = Screen.FromRectangle(adjustedOuterBounds).WorkingArea;
			// if top edge of window is above top edge of screen
			if (result.TargetY < screenRectangle.Top)
			{
				// Above the top, TargetY is clamped to the top and HeightDelta records how far it
				// was over.
				result.IsInScreen = false;
				result.HeightDelta = screenRectangle.Top - result.TargetY;
				result.TargetY = screenRectangle.Top;
			}
			// if bottom edge of window is below bottom edge of screen
			else if (result.TargetY + height > screenRectangle.Bottom)
			{
				result.IsInScreen = false;
				// Below the bottom, TargetY stays. Example: area bottom 1040, TargetY 950 and
				// height 200 give 1150 - 1040 = 110.
				result.HeightDelta = (result.TargetY + height) - screenRectangle.Bottom;
			}
			else
			{
				result.IsInScreen = true;
			}
			return result;
		}
		
		void AdjustHeight(List<WindowLayoutInfo> intersectedList, List<WindowLayoutInfo> adjustedWindows)
		{
			foreach (WindowLayoutInfo info in intersectedList)
			{
				// Only windows not yet shown are moved, and only if they fit cleanly on their
				// other side; the result is discarded.
				if (!info.Window.Visible)
				{
					CalculationResult result;
					TryAlignTop(info, !info.IsPlacedAbove, adjustedWindows, out result);
				}
			}
		}

		void TryMoveAndResize(WindowLayoutInfo info, List<WindowLayoutInfo> intersectedList)
		{
			// Takes the first intersected window without AutoSize.
			int index = intersectedList.FindIndex(item => !item.Window.AutoSize);
			if (index < 0)
			{
				return;
			}
			WindowLayoutInfo autosizedWindow = intersectedList[index];
			// The placed window takes that window's slot: its top when IsPlacedAbove is set,
			// otherwise aligned to its bottom.
			int fy = autosizedWindow.AnchorPoint.Y;
			if (!autosizedWindow.IsPlacedAbove)
			{
				fy = GetAdjustedOuterBounds(autosizedWindow).Bottom - info.Window.Size.Height;
			}
			info.AnchorPoint = new Point(info.AnchorPoint.X, fy);
			// That window and all later ones shift by the placed height, down for IsPlacedAbove
			// and up otherwise. Example: slot Y 300, height 120 gives placed Y 300 and moves the
			// other to 420.
			for (int i = index; i < intersectedList.Count; i++)
			{
				WindowLayoutInfo windInfo = intersectedList[i];
				int y = windInfo.IsPlacedAbove ? windInfo.AnchorPoint.Y + info.Window.Size.Height : windInfo.AnchorPoint.Y - info.Window.Size.Height;
				windInfo.AnchorPoint = new Point(windInfo.AnchorPoint.X, y);
			}
		}

		bool TryAlignTop(WindowLayoutInfo info, bool value, List<WindowLayoutInfo> adjustedWindows, out CalculationResult result)
		{
			result = CalculateLayout(info, value, adjustedWindows);
			// Accepted only if the window fits fully and hits nothing, overlapping windows
			// included.
			if (result.IsInScreen && result.IntersectedWindows.Count == 0)
			{
				info.AnchorPoint = new Point(info.AnchorPoint.X, result.TargetY);
				info.IsPlacedAbove = value;
				return true;
			}
			return false;
		}
		
		void CalculateTopPosition(WindowLayoutInfo info, CalculationResult firstResult, List<WindowLayoutInfo> adjustedWindows)
		{
			CalculationResult secondResult;
			if (TryAlignTop(info, !info.IsPlacedAbove, adjustedWindows, out secondResult))
			{
				return;
			}

			// Overlapping windows keep their current position.
			if (!GetSizeForShowMode(info))
			{
				// The smaller overflow wins, and ties keep the current side. Example: deltas 110
				// here and 40 opposite flip the window and, without AutoSize, trim 40 from its
				// height.
				bool mustShowAbove = secondResult.HeightDelta < firstResult.HeightDelta;
				CalculationResult result = mustShowAbove ? secondResult : firstResult;
				info.IsPlacedAbove = mustShowAbove ? !info.IsPlacedAbove : info.IsPlacedAbove;
				info.AnchorPoint = new Point(info.AnchorPoint.X, result.TargetY);
				if (info.Window.AutoSize)
				{
					TryMoveAndResize(info, result.IntersectedWindows);
				}
				else
				{
					info.Window.Size = new Size(info.Window.Size.Width, info.Window.Size.Height - result.HeightDelta);
				}
			}
		}

		void CalculateVertPosition(WindowLayoutInfo info, List<WindowLayoutInfo> adjustedWindows)
		{
			CalculationResult result;
			if (TryAlignTop(info, info.IsPlacedAbove, adjustedWindows, out result))
			{
				return;
			}

			//the result is Y axis Intersection
			if (result.IsInScreen && result.IntersectedWindows.Count > 0)
			{
				if (info.Window.AutoSize)
				{
					// A shown auto-sized window displaces neighbours; a hidden one tries the other
					// side.
					if (info.Window.Visible && !GetSizeForShowMode(info))
					{
						TryMoveAndResize(info, result.IntersectedWindows);
					}
					else if (!info.Window.Visible)
					{
						CalculateTopPosition(info, result, adjustedWindows);
					}
				}
				else
				{
					// window doesn't autosize
					AdjustHeight(result.IntersectedWindows, adjustedWindows);
					// recalculate position
					result = CalculateLayout(info, info.IsPlacedAbove, adjustedWindows);
					// Taken even if it still intersects or overflows.
					info.AnchorPoint = new Point(info.AnchorPoint.X, result.TargetY);
				}
			}
			else if (!result.IsInScreen)
			{
				CalculateTopPosition(info, result, adjustedWindows);
			}
		}

		void CalculateConnectionBetweenWindows(List<WindowLayoutInfo> windowsToAdjust, List<WindowLayoutInfo> adjustedWindows)
		{
			// for each freezeless window
			for (int i = 0; i < windowsToAdjust.Count; i++)
			{
				WindowLayoutInfo info = windowsToAdjust[i];
				// FreezeAll windows stay put but are still added to adjustedWindows, so later
				// windows avoid them.
				if (info.FreezeMode != FreezeMode.FreezeAll)
				{
					Point pos = DetectLocationBasedOnText(info, info.IsPlacedAbove);
					// FreezeX keeps X and FreezeY keeps Y; each fitting step runs only for an axis
					// that may change.
					bool posX = info.FreezeMode != FreezeMode.FreezeX;
					bool posY = info.FreezeMode != FreezeMode.FreezeY;
					if (posX & posY)
					{
						info.AnchorPoint = pos;
					}
					else if (posX)
					{
						info.AnchorPoint = new Point(pos.X, info.AnchorPoint.Y);
					}
					else if (posY)
					{
						info.AnchorPoint = new Point(info.AnchorPoint.X, pos.Y);
					}
					if (posX)
					{
						CutOffRight(info);
					}
					if (posY)
					{
						CalculateVertPosition(info, adjustedWindows);
					}
				}
				// Each window is checked only against earlier ones, so earlier windows keep their
				// places.
				adjustedWindows.Add(info);
			}
		}

		public void UpdateUI()
		{
			// && binds tighter than ||, so the pass is skipped while one runs, or when nothing is
			// flagged and both lists are empty.
			if (processing || !isLayoutChanged && closedWindows.Count == 0 && displayedWindows.Count == 0)
			{
				return;
			}
			try
			{
				processing = true;
				// Pruning first keeps closed windows out of the layout; displayed windows go
				// before queued ones.
				CutWidthSizeOfSubWindows();
				List<WindowLayoutInfo> adjustedWindows = new List<WindowLayoutInfo>();
				CalculateConnectionBetweenWindows(displayedWindows, adjustedWindows);
				CalculateConnectionBetweenWindows(closedWindows, adjustedWindows);
				FixSubWindowPositions();
				ShowCreatedWindows();
			}
			finally
			{
				// Both flags are cleared even if a step throws, so later calls still run.
				processing = false;
				isLayoutChanged = false;
			}
		}

		public void SetFreezeMode(ILayoutWindow window, FreezeMode freezeMode)
		{
			var index = GetDisplayIndex(window);
			// Queued windows are ignored.
			if (index >= 0)
			{
				displayedWindows[index].FreezeMode = freezeMode;
			}
		}

		private bool processing;
		private bool isLayoutChanged;
		private bool showImmediately = true;

		/// <summary>
		/// Supplies text-to-screen conversion, line height and the owner passed to
		/// ILayoutWindow.ShowWindow.
		/// </summary>
		private IZalbeLiaWindowHost host;

		private List<WindowLayoutInfo> displayedWindows = new List<WindowLayoutInfo>();
		/// <summary>
		/// Windows queued by ShowWindow and not yet shown; cleared when ShowCreatedWindows shows
		/// them.
		/// </summary>
		private List<WindowLayoutInfo> closedWindows = new List<WindowLayoutInfo>();

		/// <summary>
		/// Ctreates new instance for layout manager.
		/// </summary>
		/// <param name="host">Object owner.</param>
		public LayoutManager(IZalbeLiaWindowHost host)
		{
			this.host = host;
		}
	}
}
