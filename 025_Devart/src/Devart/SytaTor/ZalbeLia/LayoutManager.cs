/*
 * Positions popup windows near the host's text, keeping them on screen and, where possible, clear
 * of each other. ShowWindow queues hidden windows in windowsToShow or updates the rectangle of
 * known ones, and HideWindow removes them. UpdateUI runs after those calls when ShowImmediately is
 * set, and also when a shown window resizes or is shown. Each pass enforces single-mode windows,
 * then places visible windows followed by queued ones, each against the windows already placed. It
 * then moves the visible windows and shows the queued ones, which join visibleWindows. isUpdating
 * keeps resize events raised during a pass from starting a nested pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
    public class LayoutManager
    {
        /// <summary>
        /// Shown windows, each subscribed to Resize and Shown. Their order is the placement order,
        /// and earlier windows are placed before later ones.
        /// </summary>
        private List<LayoutWindowInfo> visibleWindows = new List<LayoutWindowInfo>();
        /// <summary>
        /// Windows waiting to be shown by the next UpdateUI. The list is cleared when they are
        /// shown.
        /// </summary>
        private List<LayoutWindowInfo> windowsToShow = new List<LayoutWindowInfo>();
        private bool isUpdating;
        /// <summary>
        /// Lets UpdateUI run even when both lists are empty. It is reset after every pass.
        /// </summary>
        private bool updatePositions;
        private IZalbeLiaWindowHost host;
        /// <summary>
        /// When false, callers must call UpdateUI themselves after ShowWindow or HideWindow.
        /// </summary>
        private bool showImmediately = true;
        public LayoutManager(IZalbeLiaWindowHost host)
        {
            this.host = host;
        }
        public bool ShowImmediately
        {
            get { return showImmediately; }
            set { showImmediately = value; }
        }
        int IndexOf (List<LayoutWindowInfo> list, ILayoutWindow window)
        {
            return list.FindIndex(match => match.Window == window);
        }
    


        /// <summary>
        /// A zero-size rectangle. Its zero height makes the text-relative position use only this
        /// point.
        /// </summary>
        public void ShowWindow(ILayoutWindow window, Point position, PositionType type)
        {
            ShowWindow(window, new Rectangle(position.X, position.Y, 0, 0), type);
        }


        public void ShowWindow(ILayoutWindow window, Rectangle rect, PositionType type)
        {
            // A hidden window is queued once only. A second call before UpdateUI gives the queued
            // or visible entry the new rectangle.
            if (!window.Visible && IndexOf(windowsToShow, window) < 0)
               windowsToShow.Add(new LayoutWindowInfo(window, rect, type));
            else
            {
               // updatePositions is set so the next pass re-places the entry with its new
               // rectangle.
               int index = IndexOf(visibleWindows, window);
               if (index > -1)
                  visibleWindows[index].Rect = rect;
               index = IndexOf(windowsToShow, window);
               if (index > -1)
                  windowsToShow[index].Rect = rect;
               updatePositions = true;
            }
            if (showImmediately)
               UpdateUI();
        }

        /// <summary>
        /// Iterates backwards because each call removes the entry at that index. Queued windows are
        /// left in windowsToShow.
        /// </summary>
        public void HideAllWindows()
        {
            for (int i = visibleWindows.Count - 1; i >= 0; i--)
            {
                HideAndRemoveWindow(i);
            }
        }

        /// <summary>
        /// Queued entries are dropped silently. Only a visible window triggers hiding and an
        /// update.
        /// </summary>
        public void HideWindow(ILayoutWindow window)
        {
            windowsToShow.RemoveAll(info => info.Window == window);
            int index = GetDisplayIndex(window);
            if (index >= 0)
            {
                HideAndRemoveWindow(index);
                updatePositions = true;
                if (showImmediately)
                    UpdateUI();
            }
        }

        public int GetDisplayIndex(ILayoutWindow window)
        {
            return visibleWindows.FindIndex(info => info.Window == window);
        }

        /// <summary>
        /// Shown and Resize both re-run the layout. Windows with the TopMost show-mode bit are made
        /// topmost before being shown at their computed screen position.
        /// </summary>
        void ShowWindows()
        {
            foreach (LayoutWindowInfo info in windowsToShow)
            {
                visibleWindows.Add(info);
                info.Window.Resize += Window_Resize;
                info.Window.Shown += Window_Resize;
                if ((info.Window.ShowMode & WindowShowMode.TopMost) == WindowShowMode.TopMost)
                    info.Window.TopMost = true;
                info.Window.ShowWindow(host, info.ScreenPosition);
            }
            windowsToShow.Clear();
        }

        /// <summary>
        /// Hidden senders are ignored. During a pass UpdateUI returns at once, so a resize caused
        /// by layout does not recurse.
        /// </summary>
        void Window_Resize(object sender, EventArgs e)
        {
            ILayoutWindow window = sender as ILayoutWindow;
            if (window != null && window.Visible)
            {
                updatePositions = true;
                UpdateUI();
            }
        }

        /// <summary>
        /// Throws for a negative index or an empty list. The handlers are detached before the
        /// window is hidden and removed.
        /// </summary>
        void HideAndRemoveWindow(int index)
        {
            if (index < 0 || visibleWindows.Count == 0) 
                throw new InvalidOperationException();

            LayoutWindowInfo info = visibleWindows[index];
            info.Window.Resize -= Window_Resize;
            info.Window.Shown -= Window_Resize;
            info.Window.HideWindow();
            visibleWindows.RemoveAt(index);
        }

        /// <summary>
        /// If a queued window's ShowMode equals Single, every visible window is hidden and the
        /// queue is cut to that one window.
        /// </summary>
        void CheckSingleWindows()
        {
            Predicate<LayoutWindowInfo> singleTypePredicate =
                item => item.Window.ShowMode == WindowShowMode.Single;

            LayoutWindowInfo info = windowsToShow.Find(singleTypePredicate);
            if (info != null)
            {
                HideAllWindows();
                windowsToShow.Clear();
                windowsToShow.Add(info);
            }

            // If any queued window is arranged (lacks NotArranged), a visible Single window is
            // hidden.
            bool arrangedWindowFound = false;
            foreach (LayoutWindowInfo item in windowsToShow)
            {
                var showMode = item.Window.ShowMode;
                if (!IsNotArranged(item))
                {
                    arrangedWindowFound = true;
                    break;
                }
            }
            if (arrangedWindowFound)
            {
                int index = visibleWindows.FindIndex(singleTypePredicate);
                if (index >= 0 && windowsToShow.Count > 0)
                {
                    HideAndRemoveWindow(index);
                }
            }
        }

        /// <summary>
        /// Only visible windows are moved here. Queued windows receive their position when
        /// ShowWindow shows them.
        /// </summary>
        void UpdateLocations()
        {
            for (int i = 0; i < visibleWindows.Count; i++)
            {
                LayoutWindowInfo info = visibleWindows[i];
                info.Window.Location = info.ScreenPosition;
            }
        }

        /// <summary>
        /// For text-relative windows the rectangle's start is converted to screen coordinates.
        /// Example: text at screen Y 300, line height 16, window height 200. Showing down gives
        /// 316, and showing up gives 100.
        /// </summary>
        Point TextToWindowPos(LayoutWindowInfo info, bool showDown)
        {
            Point tp = info.Rect.Location;
            if (info.PositionType == PositionType.TextRelative)
            {
                tp = host.TextToScreen(tp.X, tp.Y);
                // With a non-zero height and showing down, Y is taken from the rectangle's end, so
                // the window goes below the last line.
                if (info.Rect.Height != 0 && showDown)
                    tp.Y = host.TextToScreen(info.Rect.Right, info.Rect.Bottom).Y;
                if (showDown)
                    tp.Y += host.GetLineHeight();
                else
                    tp.Y -= info.Window.Size.Height;
            }
            // The horizontal offset is applied for every position type.
            tp.X += info.Window.HorizontalOffset;
            return tp;
        }

        Rectangle GetBounds(LayoutWindowInfo info)
        {
            return new Rectangle(info.ScreenPosition, info.Window.Size);
        }

        /// <summary>
        /// Unlike TextToWindowPos, a non-text-relative window uses its rectangle location with no
        /// horizontal offset.
        /// </summary>
        Rectangle CalculateBounds(LayoutWindowInfo info, bool showDown)
        {
            Point position = info.Rect.Location;
            if (info.PositionType == PositionType.TextRelative)
                position = TextToWindowPos(info, showDown);
            return new Rectangle(position, info.Window.Size);
        }

        /// <summary>
        /// A screen-relative window shrinks by how far it overhangs on the right. Any other window
        /// moves to the screen's left edge and, unless AutoSize, shrinks by its excess width; for
        /// example, width 900 on an 800-wide area becomes 800.
        /// </summary>
        void DecreaseWidth(LayoutWindowInfo info, Rectangle screenBounds, Rectangle windowBounds)
        {
            int decWidth = 0;
            if (info.PositionType == PositionType.ScreenRelative)
                decWidth = windowBounds.Right - screenBounds.Right;
            else
            {
                info.ScreenPosition.X = screenBounds.X;
                if (!info.Window.AutoSize)
                    decWidth = windowBounds.Width - screenBounds.Width;
            }
            info.Window.Size = new Size(info.Window.Size.Width - decWidth, info.Window.Size.Height);
        }

        /// <summary>
        /// Screen-relative windows keep their X. Example: working area 0–1920 with a window at X
        /// 1800 and width 300 (Right 2100) shifts to X 1620. A window wider than the area goes
        /// through DecreaseWidth instead.
        /// </summary>
        void AdjustXCoordinate (LayoutWindowInfo info)
        {
            if (info.PositionType == PositionType.ScreenRelative)
                return;

            Rectangle screenBounds = Screen.FromPoint(info.ScreenPosition).WorkingArea;
            Rectangle windowBounds = GetBounds(info);

            bool isScreenRel = info.PositionType == PositionType.ScreenRelative;
            bool rightExceed = windowBounds.Right > screenBounds.Right;
            bool leftExceed = windowBounds.Left < screenBounds.Left;

            if (rightExceed)
            {
                if (screenBounds.Width > windowBounds.Width && !isScreenRel)
                    info.ScreenPosition.X -= windowBounds.Right - screenBounds.Right;
                else DecreaseWidth(info, screenBounds, windowBounds);
            }
            else if (leftExceed)
            {
                if (screenBounds.Width > windowBounds.Width && !isScreenRel)
                    info.ScreenPosition.X = screenBounds.Left;
                else DecreaseWidth(info, screenBounds, windowBounds);
            }
        }

        /// <summary>
        /// NotArranged windows are still recorded as overlapping, but other windows are not pushed
        /// past them.
        /// </summary>
        bool IsNotArranged(LayoutWindowInfo info)
        {
            return (info.Window.ShowMode & WindowShowMode.NotArranged) == WindowShowMode.NotArranged;
        }

        /// <summary>
        /// Computes a Y and on-screen status without changing the window.
        /// </summary>
        CalculationResult CalculateShow(LayoutWindowInfo info, bool showDown, List<LayoutWindowInfo> adjustedWindows)
        {
            CalculationResult calculation = new CalculationResult();
            Rectangle bounds = CalculateBounds(info, showDown);
            int wndHeight = info.Window.Size.Height;
            calculation.Y = bounds.Y;
            for (int i = 0; i < adjustedWindows.Count; i++)
            {
                LayoutWindowInfo adjInfo = adjustedWindows[i];
                Rectangle adjBounds = GetBounds(adjInfo);
                // Overlapping an arranged window moves the candidate just below it (or above it
                // when showing up). The scan then restarts so earlier windows are checked against
                // the new position, and the same window can be recorded more than once.
                if (adjBounds.IntersectsWith(bounds))
                {
                    calculation.IntersectedWindows.Add (adjInfo);
                    if (!IsNotArranged(adjInfo))
                    {
                        calculation.Y = showDown ?
                            adjBounds.Bottom : adjBounds.Top - wndHeight;
                        bounds.Y = calculation.Y;
                        i = -1;
                    }
                }
            }

            // Above the top, Y is clamped and HeightDelta is the overflow. Below the bottom, Y is
            // kept and HeightDelta is the overflow; for example, Y 1000, height 200 and bottom
            // 1040 give a HeightDelta of 160. IsInScreen can be true while overlaps exist.
            Rectangle screenBounds = Screen.FromRectangle(bounds).WorkingArea;
            if (calculation.Y < screenBounds.Top)
            {
                calculation.IsInScreen = false;
                calculation.HeightDelta = screenBounds.Top - calculation.Y;
                calculation.Y = screenBounds.Top;
            }
            else if (calculation.Y + wndHeight > screenBounds.Bottom)
            {
                calculation.IsInScreen = false;
                calculation.HeightDelta = 
                    calculation.Y + wndHeight - screenBounds.Bottom;
            }
            else calculation.IsInScreen = true;
            return calculation;
        }

        /// <summary>
        /// Only windows not yet visible are retried in the opposite direction. Each one moves only
        /// if it then fits with no overlap.
        /// </summary>
        void TryChangeDirection (List<LayoutWindowInfo> intersectedList, List<LayoutWindowInfo> adjustedWindows)
        {
            foreach (LayoutWindowInfo wndInfo in intersectedList)
            {
                if (!wndInfo.Window.Visible)
                {
                    CalculationResult calculation;
                    AdjustYCoordinate(wndInfo, !wndInfo.ShowsDown, adjustedWindows, out calculation);
                }
            }
        }

        /// <summary>
        /// Does nothing unless some overlapping window is not AutoSize. Example: that window shows
        /// down at Y 300 and info is 100 high, so info takes Y 300 and the window moves to 400.
        /// </summary>
        void TryMoveAndResize (LayoutWindowInfo info, List<LayoutWindowInfo> intersectedList)
        {
            int arIndex = intersectedList.FindIndex(
                item => !item.Window.AutoSize);
            if (arIndex < 0) return;

            LayoutWindowInfo arInfo = intersectedList[arIndex];
            int arY = arInfo.ScreenPosition.Y;
            // When that window shows up, info is aligned so the two bottoms match.
            if (!arInfo.ShowsDown)
                arY = GetBounds(arInfo).Bottom - info.Window.Size.Height;
            info.ScreenPosition = 
                new Point(info.ScreenPosition.X, arY);

            // That window and every later one in the list move by info's height in their own
            // direction.
            for (int i = arIndex; i < intersectedList.Count; i++)
            {
                LayoutWindowInfo ii = intersectedList[i];
                int newY = ii.ShowsDown ?
                    ii.ScreenPosition.Y + info.Window.Size.Height :
                    ii.ScreenPosition.Y - info.Window.Size.Height;
                ii.ScreenPosition = new Point(ii.ScreenPosition.X, newY);
            }
        }

        /// <summary>
        /// Commits Y and direction only when the window fits on screen with no overlap, returning
        /// true. Otherwise info is unchanged. calculateResult is always set.
        /// </summary>
        bool AdjustYCoordinate(
            LayoutWindowInfo info, bool showDown, List<LayoutWindowInfo> adjustedWindows,
            out CalculationResult calculateResult)
        {
            calculateResult = CalculateShow(info, showDown, adjustedWindows);
            if (calculateResult.IsInScreen && calculateResult.IntersectedWindows.Count == 0)
            {
                info.ScreenPosition = new Point(info.ScreenPosition.X, calculateResult.Y);
                info.ShowsDown = showDown;
                return true;
            }
            return false;
        }

        /// <summary>
        /// If the opposite direction also fails and the window is arranged, the direction with the
        /// smaller HeightDelta is kept, and a tie keeps the current one. AutoSize windows then push
        /// others; fixed-size windows lose HeightDelta from their height.
        /// </summary>
        void AdjustYOposite(LayoutWindowInfo info, CalculationResult calculation, List<LayoutWindowInfo> adjustedWindows)
        {
            CalculationResult oppositeCalcResult;
            if (!AdjustYCoordinate(info, !info.ShowsDown, adjustedWindows, out oppositeCalcResult) &&
                !IsNotArranged(info))
            {
                bool changeDirection = oppositeCalcResult.HeightDelta < calculation.HeightDelta;
                CalculationResult result = changeDirection ? oppositeCalcResult : calculation;
                info.ShowsDown = changeDirection ? !info.ShowsDown : info.ShowsDown;
                info.ScreenPosition = new Point(info.ScreenPosition.X, result.Y);
                if (info.Window.AutoSize)
                    TryMoveAndResize(info, result.IntersectedWindows);
                else
                    info.Window.Size = new Size(
                        info.Window.Size.Width, info.Window.Size.Height - result.HeightDelta);
            }
        }

        /// <summary>
        /// Fitting ends here. On screen but overlapping: a visible arranged AutoSize window pushes
        /// others, and a hidden one tries the opposite direction. A visible NotArranged AutoSize
        /// window stays. Off screen, the opposite direction is tried.
        /// </summary>
        void AdjustYCoordinate(LayoutWindowInfo info, List<LayoutWindowInfo> adjustedWindows)
        {
            CalculationResult calculation;
            if (AdjustYCoordinate(info, info.ShowsDown, adjustedWindows, out calculation))
                return;

            if (calculation.IsInScreen &&
                calculation.IntersectedWindows.Count > 0)
            {
                if (info.Window.AutoSize)
                {
                    if (info.Window.Visible && !IsNotArranged(info))
                    {
                        TryMoveAndResize(info, calculation.IntersectedWindows);
                        return;
                    }
                    else if (!info.Window.Visible)
                    {
                        AdjustYOposite(info, calculation, adjustedWindows);
                        return;
                    }
                }
                else
                {
                    // A fixed-size window first tries to flip the hidden windows it overlaps, then
                    // takes the recomputed Y even if overlaps remain.
                    TryChangeDirection(calculation.IntersectedWindows, adjustedWindows);
                    calculation = CalculateShow(info, info.ShowsDown, adjustedWindows);
                    info.ScreenPosition = new Point(info.ScreenPosition.X, calculation.Y);
                    return;
                }
            }
            else if (!calculation.IsInScreen)
                AdjustYOposite(info, calculation, adjustedWindows);
        }

        /// <summary>
        /// Each window is appended to adjustedWindows after its own placement, so later windows
        /// avoid it.
        /// </summary>
        void AdjustWindows(List<LayoutWindowInfo> windowsToAdjust, List<LayoutWindowInfo> adjustedWindows)
        {
            for (int i = 0; i < windowsToAdjust.Count; i++)
            {
                LayoutWindowInfo info = windowsToAdjust[i];
                // FreezeAll windows keep their position but are still appended, so later windows
                // avoid them.
                if (info.FreezeMode != FreezeMode.FreezeAll)
                {
                    Point textPosition = TextToWindowPos(info, info.ShowsDown);
                    // FreezeX keeps X and adjusts only Y. FreezeY does the reverse.
                    bool updX = !(info.FreezeMode == FreezeMode.FreezeX);
                    bool updY = !(info.FreezeMode == FreezeMode.FreezeY);
                    if (updX && updY)
                        info.ScreenPosition = textPosition;
                    else if (updX)
                        info.ScreenPosition = new Point(textPosition.X, info.ScreenPosition.Y);
                    else if (updY)
                        info.ScreenPosition = new Point(info.ScreenPosition.X, textPosition.Y);
                    if (updX)
                        AdjustXCoordinate(info);
                    if (updY)
                        AdjustYCoordinate(info, adjustedWindows);
                }
                adjustedWindows.Add(info);
            }
        }

        public void UpdateUI()
        {
            // Skipped during a pass, and when there is nothing to show, move or re-place.
            if (isUpdating || (!updatePositions && windowsToShow.Count == 0 && visibleWindows.Count == 0))
                return;
            try
            {
                isUpdating = true;
                    // Visible windows are placed first among themselves. Queued ones are then
                    // placed against all of them, and locations are applied before the queued
                    // windows are shown.
                    CheckSingleWindows();

                    List<LayoutWindowInfo> adjustedWindows = new List<LayoutWindowInfo>();
                    AdjustWindows(visibleWindows, adjustedWindows);
                    AdjustWindows(windowsToShow, adjustedWindows);

                    UpdateLocations();
                    ShowWindows();

            }
            finally
            {
                isUpdating = false;
                updatePositions = false; 
            }
        }
        /// <summary>
        /// Affects only visible windows. Queued windows are not found here and are left unchanged.
        /// </summary>
        public void SetFreezeMode(ILayoutWindow window, FreezeMode freezeMode)
        {
            int index = GetDisplayIndex(window);
            if (index >= 0)
                visibleWindows[index].FreezeMode = freezeMode;
        }
    }
}
