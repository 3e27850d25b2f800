/*
 * Moves the caret and scroll position of one compare unit between changed and conflicted regions.
 * NavigateScopes merges the unit's left and right comparison results, moved blocks included, into
 * a line-ordered list of scopes on first read. That list and the cached first/last matching
 * indexes are kept until ResetScopes clears both. Next/previous requests find the current scope
 * from the caret or the visible rows, step to the next scope flagged modified (and conflicted when
 * asked), and wrap to the first or last one. Two buttons in the editor's corner panel run the same
 * stepping, and UpdateButtonsState enables them from the scroll position.
 */
using Devart.Shell;
using Devart.SytaTor.TextComparer.Helpers;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Compare;
using Devart.Shell.UI;
using Devart.Shell.Resources;
using System.Collections.Generic;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.TextComparer
{
    /// <summary>
    /// Represents a helper class for navigating between changes in compare unit.
    /// </summary>
    public sealed class CompareNavigateHelper
    {
        /// <summary>
        /// Represents a scope to navigate. Contains changes or conflicts.
        /// </summary>
        public struct NavigateScope
        {
            /// <summary>
            /// All four values are fixed at construction; NavigateScopes derives them from the
            /// running totals of its sweep over block boundaries.
            /// </summary>
            private readonly IBlockScope scope;
            private readonly bool isModified;
            private readonly bool isConflict;
            private readonly bool isSingleLine;

            /// <summary>
            /// Initializes a new navigate scope.
            /// </summary>
            public NavigateScope(IBlockScope scope, bool isModified, bool isConflict, bool isSingleLine)
            {
                this.scope = scope;
                this.isModified = isModified;
                this.isConflict = isConflict;
                this.isSingleLine = isSingleLine;
            }

            /// <summary>
            /// Gets scope with changes or conflicts.
            /// </summary>
            public readonly IBlockScope Scope
            {
                get { return scope; }
            }

            /// <summary>
            /// Gets whether block is modified
            /// </summary>
            public readonly bool IsModified
            {
                get { return isModified; }
            }

            /// <summary>
            /// Gets whether block is in a conflict
            /// </summary>
            public readonly bool IsConflict
            {
                get { return isConflict; }
            }

            /// <summary>
            /// Gets whether block is consist only of one-line changes
            /// </summary>
            public readonly bool IsSingleLine
            {
                get { return isSingleLine; }
            }
        }

        /// <summary>
        /// One boundary event of a compared block. Line is where it applies. Delta adds or removes
        /// the block's weight: +1/-1 for a single-line block, plus or minus the line count for a
        /// longer non-equal block, and 0 for a longer equal one. Conflict adds or removes 1 for a
        /// conflicted block.
        /// </summary>
        private struct HashEntry
        {
            private readonly int line;
            private readonly int delta;
            private readonly int conflict;

            public HashEntry(int line, int delta, int conflict)
            {
                this.line = line;
                this.delta = delta;
                this.conflict = conflict;
            }

            public readonly int Line
            {
                get { return line; }
            }

            public readonly int Delta
            {
                get { return delta; }
            }

            public readonly int Conflict
            {
                get { return conflict; }
            }
        }

        /// <summary>
        /// Key of CachedResults, pairing the search direction with whether only conflicts count;
        /// two keys are equal only when both flags match.
        /// </summary>
        private struct SearchBlockType : IEquatable<SearchBlockType>
        {
            private bool isConflict;
            private bool isForward;

            public SearchBlockType(bool isForward, bool isConflict)
                : this()
            {
                this.IsForwardSeearch = isForward;
                this.IsConflictSearch = isConflict;
            }

            public bool IsConflictSearch
            {
                readonly get
                {
                    return this.isConflict;
                }
                set
                {
                    this.isConflict = value;
                }
            }

            public bool IsForwardSeearch
            {
                readonly get
                {
                    return this.isForward;
                }
                set
                {
                    this.isForward = value;
                }
            }

            public static bool operator ==(SearchBlockType a, SearchBlockType b)
            {
                return a.Equals(b);
            }

            public static bool operator !=(SearchBlockType a, SearchBlockType b)
            {
                return !a.Equals(b);
            }

            public override int GetHashCode()
            {
                // bool.GetHashCode gives 1 for true and 0 for false, so the four flag combinations
                // hash to 0, 1, 2 and 3.
                return IsForwardSeearch.GetHashCode() + IsConflictSearch.GetHashCode() * 2;
            }

            public override bool Equals(object obj)
            {
                if (obj is SearchBlockType)
                {
                    SearchBlockType type = (SearchBlockType)obj;
                    return Equals(type);
                }

                return false;
            }

            public bool Equals(SearchBlockType other)
            {
                return IsForwardSeearch == other.IsForwardSeearch && IsConflictSearch == other.IsConflictSearch;
            }
        }
        

        private readonly CompareUnit compareUnit;
        private SimpleButton nextDifferenceButton;
        private SimpleButton previousDifferenceButton;
        /// <summary>
        /// Built on the first read of NavigateScopes and kept until ResetScopes sets it back to
        /// null.
        /// </summary>
        private List<NavigateScope> scopes;
        /// <summary>
        /// Maps each direction/conflict pair to the index of the first or last matching scope. Only
        /// found indexes are stored, and ResetScopes empties it together with scopes.
        /// </summary>
        private readonly Dictionary<SearchBlockType, int> CachedResults = new Dictionary<SearchBlockType, int>();
        private ITextEditorEx CompareEditor
        {
            get { return compareUnit.Editor; }
        }

        #region Constructor (unit)
        public CompareNavigateHelper(CompareUnit compareUnit)
        {
            this.compareUnit = compareUnit;
        }
        #endregion

        // Gets a List of scopes to navigate.
        /// <summary>
        /// Gets a List of scopes to navigate.
        /// </summary>
        public List<NavigateScope> NavigateScopes
        {
            get
            {
                if (this.scopes == null)
                {
                    #region Fill sortedLines
                    // Each block of both results containers, moved blocks included, adds a start
                    // entry and an end entry, so a line changed on either side can open a scope.
                    List<HashEntry> sortedLines = new List<HashEntry>();
                    InitDictionary(sortedLines, compareUnit.LeftResultsContainer.Results);
                    InitDictionary(sortedLines, compareUnit.LeftResultsContainer.MoveResults);
                    InitDictionary(sortedLines, compareUnit.RightResultsContainer.Results);
                    InitDictionary(sortedLines, compareUnit.RightResultsContainer.MoveResults);

                    // Orders entries by line. At the same line the entry with the larger absolute
                    // Delta comes first, so a multi-line block's opening or closing entry is
                    // handled before single-line +1/-1 entries on that line.
                    sortedLines.Sort(
                        delegate (HashEntry x, HashEntry y)
                        {
                            int compare = x.Line.CompareTo(y.Line);
                            if (compare == 0)
                                compare = Math.Abs(y.Delta).CompareTo(Math.Abs(x.Delta));

                            return compare;
                        });
                    #endregion

                    #region Create scopes List
                    this.scopes = new List<NavigateScope>();
                    // currentDelta is the running sum of Delta and stays positive while a
                    // non-equal block is open. insert counts open multi-line blocks. begin is the
                    // start line of the scope being collected, or -1. conflict counts open
                    // conflicted blocks.
                    int currentDelta = 0;
                    int insert = 0;
                    int begin = -1;
                    int conflict = 0;
                    
                    for (int i = 0; i < sortedLines.Count; i++)
                    {
                        HashEntry line = sortedLines[i];
                        // A -1 entry ends a single-line block. It is skipped while a multi-line
                        // block is still open, so single-line changes inside a longer block do not
                        // split it into several scopes.
                        if (line.Delta != -1 || insert == 0)
                        {
                            if (begin >= 0 && line.Line != sortedLines[i - 1].Line)
                            {
                                scopes.Add(new NavigateScope(new BlockScope(begin, line.Line), currentDelta > 0, conflict > 0, currentDelta > 0 && insert == 0));
                                begin = -1;
                            }

                            if (Math.Abs(line.Delta) > 1)
                                insert += Math.Sign(line.Delta);
                        }

                        currentDelta += line.Delta;
                        conflict += line.Conflict;

                        // A positive entry starts a scope only when none is open; overlapping
                        // blocks extend the scope already being collected.
                        if (line.Delta > 0 && begin < 0)
                            begin = line.Line;
                    }
                    #endregion
                }
                return this.scopes;
            }
        }
        #region IsDifferenceAvailable
        // Gets a Boolean value indicating whether it is possible to navigate to navigate to a previous modified line
        /// <summary>
        /// Gets a Boolean value indicating whether it is possible to navigate to navigate to a previous modified line
        /// </summary>
        public bool IsPreviousDifferenceAvailable
        {
            get { return IsPreviousChangeAvailable(false); }
        }
        // Gets a Boolean value indicating whether it is possible to navigate to navigate to a next modified line
        /// <summary>
        /// Gets a Boolean value indicating whether it is possible to navigate to navigate to a next modified line
        /// </summary>
        public bool IsNextDifferenceAvailable
        {
            get { return IsNextChangeAvailable(false); }
        }
        #endregion
        
        #region IsConflictAvailable
        // Gets a Boolean value indicating whether it is possible to navigate to navigate to a previous conflict
        /// <summary>
        /// Gets a Boolean value indicating whether it is possible to navigate to navigate to a previous conflict
        /// </summary>
        public bool IsPreviousConflictAvailable
        {
            get { return IsPreviousChangeAvailable(true); }
        }
        // Gets a Boolean value indicating whether it is possible to navigate to navigate to a next conflict
        /// <summary>
        /// Gets a Boolean value indicating whether it is possible to navigate to navigate to a next conflict
        /// </summary>
        public bool IsNextConflictAvailable
        {
            get { return IsNextChangeAvailable(true); }
        }

        public bool IsPreviousChangeAvailable(bool isConflict)
        {
            // A negative index is raised by one. For -1, which means no scopes, this gives 0,
            // before which no scope exists, so the answer then rests on IsIntersectionAvailable.
            int currentScope = GetCurrentScopeIndex(true, false);

            if (currentScope < 0)
                currentScope++;

            // A previous change also counts as available when the first matching scope starts
            // above the visible rows, even if no scope lies before the caret.
            return IsCurrentScopeValue(GetPreviousChangedScopeIndex(currentScope, isConflict))
                || IsIntersectionAvailable(true, isConflict);
        }

        public bool IsNextChangeAvailable(bool isConflict)
        {
            // A next change is available when a matching scope follows the caret's scope, or when
            // the last matching scope starts below the visible rows.
            return IsCurrentScopeValue(GetNextChangedScopeIndex(GetCurrentScopeIndex(true, true), isConflict))
                || IsIntersectionAvailable(false, isConflict);
        }
        #endregion

        #region Buttons
        internal void ResetScopes()
        {
            // The scope list and the cached first/last indexes are both derived from the
            // comparison results, so they are cleared together and rebuilt on the next read.
            scopes = null;
            CachedResults.Clear();
        }

        internal void UpdateButtonsState()
        {
            if (previousDifferenceButton != null && nextDifferenceButton != null)
            {
                // Both buttons stay disabled while the vertical scroll bar counts characters.
                // Otherwise each is enabled only when a change lies beyond the visible rows in its
                // direction.
                bool isScrollBarInChars = compareUnit.IsVerticalScrollBarInChars;
                previousDifferenceButton.Enabled = !isScrollBarInChars && IsScrollButtonEnabled(true, false);
                nextDifferenceButton.Enabled = !isScrollBarInChars && IsScrollButtonEnabled(false, false);
            }
        }

        internal void CreateButtons()
        {
            // Each tooltip is the command's text followed by its TextComparer shortcut in
            // parentheses.
            ICommand command = ServiceManager.Commands.FindCommand("NavigateNextDifference", "TextCompare");
            nextDifferenceButton = CreateButton(ServiceManager.Images.GetImageIndex(4401), new EventHandler(OnNextDifferenceClick), command.Text + " (" + SytaTorUtils.GetShortcut("TextComparer", command) + ")");
            command = ServiceManager.Commands.FindCommand("NavigatePreviousDifference", "TextCompare");
            previousDifferenceButton = CreateButton(ServiceManager.Images.GetImageIndex(4400), new EventHandler(OnPreviousDifferenceClick), command.Text + " (" + SytaTorUtils.GetShortcut("TextComparer", command) + ")");
        }

        internal void DisposeButtons()
        {
            if (nextDifferenceButton != null)
            {
                // The image list set in CreateButton comes from ServiceManager and is the same one
                // on both buttons; it is detached before each button is disposed.
                nextDifferenceButton.ImageList = null;
                nextDifferenceButton.Dispose();
                nextDifferenceButton = null;
            }
            if (previousDifferenceButton != null)
            {
                previousDifferenceButton.ImageList = null;
                previousDifferenceButton.Dispose();
                previousDifferenceButton = null;
            }
        }

        private bool IsScrollButtonEnabled(bool fromStart, bool isConflict)
        {
            // position is the scroll position of the first change (fromStart) or the last change;
            // -1 means no change matches.
            int position = GetFirstChangedScopePosition(fromStart, isConflict);
            if (position == -1)
                return false;

            int minPosition, maxPosition, firstVisible, visibleCount;
            CompareEditor.GetScrollInfo(true, out minPosition, out maxPosition, out firstVisible, out visibleCount);
            // Next is enabled when the view is not already at its bottom and the last change
            // starts below the visible rows. Previous is enabled when the view is not at its top
            // and the first change starts above the bottom visible row.
            if (!fromStart)
                return maxPosition != firstVisible && position > firstVisible + visibleCount;

            return minPosition != firstVisible && position < firstVisible + visibleCount;
        }

        private SimpleButton CreateButton(int imageIndex, EventHandler handler, string toolTip)
        {
            NavigateButton button = new NavigateButton()
            {
                ImageLocation = ImageLocation.MiddleCenter,
                Text = string.Empty,
                ImageList = ServiceManager.Images.ImageList,
                ImageIndex = imageIndex,
                TabStop = false,
                Dock = DockStyle.Fill,
                ToolTip = toolTip
            };
            button.AddClickHandler(handler);

            // The button fills a square panel one scroll-button height on each side. The panel is
            // docked at the top of the editor's corner panel, which is fetched through
            // IPropertyProvider.
            Panel panel = new FixedPanel()
            {
                Size = new Size(global::SystemMetricsHelper.ScrollButtonHeight, global::SystemMetricsHelper.ScrollButtonHeight),
                Dock = DockStyle.Top
            };
            panel.Controls.Add(button);
            ((Control)((IPropertyProvider)CompareEditor).GetProperty("CornerPanel")).Controls.Add(panel);
            return button;
        }

        private void OnNextDifferenceClick(object sender, EventArgs e)
        {
            // Button clicks only scroll the view, leaving the caret in place (keepSelection
            // false), and count every modified scope, not just conflicts.
            GoToNextChange(true, false);
        }

        private void OnPreviousDifferenceClick(object sender, EventArgs e)
        {
            GoToNextChange(false, false);
        }
        #endregion

        #region GoTo
        public void GoTo(int lineNum)
        {
            GoToPosition(lineNum, 0);
        }

        public void GoTo(int lineNum, int colNum)
        {
            GoToPosition(lineNum, colNum);
        }

        internal void ScrollToLine(int line)
        {
            // In character mode the value is used as given; otherwise the line is centered.
            if (!compareUnit.IsVerticalScrollBarInChars)
            {
                int minPosition, maxPosition, firstVisible, visibleCount;
                CompareEditor.GetScrollInfo(true, out minPosition, out maxPosition, out firstVisible, out visibleCount);
                line -= visibleCount / 2;
                line = line < 0 ? 0 : line;
                line = line > maxPosition ? maxPosition : line;
            }
            // The horizontal scroll is reset to column 0 before the vertical position is set.
            CompareEditor.SetScrollPosition(false, 0);
            CompareEditor.SetScrollPosition(true, line);
        }

        internal void NavigateToFirstChange()
        {
            // Moves the caret, not just the view, to the first scope flagged modified; if none is
            // flagged, nothing changes.
            if (NavigateScopes != null)
            {
                for (int i = 0; i < NavigateScopes.Count; i++)
                {
                    if (NavigateScopes[i].IsModified)
                    {
                        NavigateToScope(i);
                        return;
                    }
                }
            }
        }
        #endregion

        #region InitDictionary
        // Initializes the dictionary of positions
        private void InitDictionary(List<HashEntry> sortedLines, IComparedBlocks comparedBlocks)
        {
            foreach (IComparedBlock block in comparedBlocks)
            {
                // A conflicted block adds +1 to the running conflict count at its start and -1 at
                // its end.
                int conflict = (block.Result.IsConflicted ? 1 : 0);
                // A single-line block ends at EndLine + 1, so its scope spans one line. Longer
                // blocks end on EndLine itself.
                if (block.Scope.StartLine == block.Scope.EndLine)
                {
                    sortedLines.Add(new HashEntry(block.Scope.StartLine, 1, conflict));
                    sortedLines.Add(new HashEntry(block.Scope.EndLine + 1, -1, -conflict));
                }
                else
                {
                    int delta = (block.Result.State != ComparisonState.Equal) ? block.Scope.EndLine - block.Scope.StartLine + 1 : 0;
                    sortedLines.Add(new HashEntry(block.Scope.StartLine, delta, conflict));
                    sortedLines.Add(new HashEntry(block.Scope.EndLine, -delta, -conflict));
                }
            }
        }
        #endregion

        #region GoToNextChange
        internal void GoToNextChange(bool isForward, bool keepSelection)
        {
            GoToNextChange(isForward, keepSelection, false);
        }

        internal void GoToNextChange(bool isForward, bool keepSelection, bool isConflict)
        {
            this.compareUnit.Activate();
            // startIndex is the scope at the caret or, when only scrolling, at the edge of the
            // visible rows in the direction of travel.
            int startIndex = GetCurrentScopeIndex(keepSelection, isForward);

            int index = startIndex;
            bool haveWeTried = false;

            do
            {
                // Steps from the last scope tried to the next or previous scope flagged modified,
                // and also conflicted when isConflict is set.
                index = (isForward) ? GetNextChangedScopeIndex(index, isConflict) : GetPreviousChangedScopeIndex(index, isConflict);

                // Stepping past either end wraps to the first matching scope (forward) or the last
                // (backward). haveWeTried limits this to one attempt, and if no scope matches at
                // all nothing moves.
                if (!IsCurrentScopeValue(index))
                {
                    index = GetFirstChangedScopeIndex(isForward, isConflict);
                    haveWeTried = true;
                    if (!IsCurrentScopeValue(index))
                        return;
                }

                // With keepSelection the caret moves into the scope; otherwise only the view
                // scrolls to it.
                if (keepSelection)
                    NavigateToScope(index);
                else
                    ScrollToScope(NavigateScopes[index]);

                // If the current index still equals startIndex after the move, the view or caret
                // did not leave the starting scope, so the loop tries the following one.
                if (haveWeTried)
                    return;

            } while (startIndex == GetCurrentScopeIndex(keepSelection, isForward));
        }
        #endregion

        #region Utils
        // Checks whether the scope is a current scope (>= 0 and < scopes.Count)
        internal bool IsCurrentScopeValue(int scopeIndex)
        {
            return NavigateScopes != null && scopeIndex < NavigateScopes.Count && !(scopeIndex < 0);
        }

        internal void NavigateToScope(int scopeIndex)
        {
            // Drawing and the host control are suspended while the caret moves. The inner finally
            // ends the host update, refreshes availability info for this unit, redraws the
            // navigate map and refreshes availability info with null, and only then does drawing
            // resume.
            compareUnit.HostControl.DrawManager.BeginUpdate();
            try
            {
                compareUnit.HostControl.BeginUpdate();
                try
                {
                    MoveCaretToScope(scopeIndex);
                }
                finally
                {
                    compareUnit.HostControl.EndUpdate();
                    compareUnit.HostControl.UpdateAvailabilityInfo(compareUnit);
                    compareUnit.HostControl.UpdateNavigateMap(true);
                    compareUnit.HostControl.UpdateAvailabilityInfo(null);
                }
            }
            finally
            {
                compareUnit.HostControl.DrawManager.EndUpdate();
            }
        }
        #endregion

        internal int GetCurrentScopeIndex(bool keepSelection, bool isForward)
        {

            // -1 means there are no scopes to search.
            if (NavigateScopes == null || NavigateScopes.Count == 0)
                return -1;

            if (keepSelection)
            {
                // With keepSelection the caret line is looked up against each scope's StartLine.
                int index = BinarySearchHelper.Search(NavigateScopes, CompareEditor.CaretPosition.Y, navigateScope => navigateScope.Scope.StartLine);

                // When searching backwards, a scope whose end lies above the caret line (its
                // start, if single-line) is already passed. The index is raised by one so
                // GetPreviousChangedScopeIndex can still return that scope.
                if (!isForward && index < NavigateScopes.Count && index >= 0 && (NavigateScopes[index].IsSingleLine ? NavigateScopes[index].Scope.StartLine : NavigateScopes[index].Scope.EndLine) < CompareEditor.CaretPosition.Y)
                    index++;

                return index;
            }
            else
            {
                // Not keepSelection
                int firstVisible, visibleCount, minPosition, maxPosition;
                CompareEditor.GetScrollInfo(true, out minPosition, out maxPosition, out firstVisible, out visibleCount);

                int index;
                if (isForward)
                {
                    // lastVisible is the row just past the visible area, clamped to the range
                    // 0..maxPosition.
                    int lastVisible = Math.Min(Math.Max(firstVisible + visibleCount, 0), maxPosition);

                    index = BinarySearchHelper.Search(NavigateScopes, lastVisible, navigateScope => GetCurrentScopeIndexPosition(navigateScope.Scope, lastVisible));

                    // A scope starting at or below lastVisible has not been reached yet. The index
                    // steps back one so the forward search from it returns that scope.
                    if (index < NavigateScopes.Count && index >= 0 && NavigateScopes[index].Scope.StartLine >= lastVisible)
                        index--;
                }
                else
                {
                    index = BinarySearchHelper.Search(NavigateScopes, firstVisible, navigateScope => GetCurrentScopeIndexPosition(navigateScope.Scope, firstVisible));

                    if (index < NavigateScopes.Count && index >= 0)
                    {
                        NavigateScope scope = NavigateScopes[index];
                        // A scope ending at or above firstVisible (starting there, if single-line)
                        // is already passed. The index steps forward so a backward search can
                        // return it.
                        if ((scope.IsSingleLine ? scope.Scope.StartLine : scope.Scope.EndLine) <= firstVisible)
                            index++;
                    }
                }

                return index;
            }
        }

        private void GoToPosition(int line, int column)
        {
            // Places the caret, centers its line in the view and activates the editor.
            SetCaretPosition(line, column);
            ScrollToLine(LineToScrollPosition(line));
            CompareEditor.Activate();
        }

        private void SetCaretPosition(int line, int column)
        {
            if (CompareEditor != null)
                CompareEditor.CaretPosition = new Point(column, line);
        }

        private int GetMatchingLine(ResultsContainer source, ResultsContainer target, int line)
        {
            // Finds the block holding line in source and returns the start line of the target
            // block that shares the same Result object. Returns -1 when either lookup fails.
            int blockIndex = source.Results.GetBlockIndexByLine(line);
            if (blockIndex >= 0 && blockIndex < ((ICollection<IComparedBlock>)source.Results).Count)
            {
                IComparedBlock block = ((IList<IComparedBlock>)source.Results)[blockIndex];
                if (block != null && block.Result != null)
                {
                    IComparedBlock targetBlock = target.Results.GetBlockByResult(block.Result);
                    if (targetBlock != null)
                        return targetBlock.Scope.StartLine;
                }
            }
            return -1;
        }

        private void MoveCaretToScope(int scopeIndex)
        {
            if (!IsCurrentScopeValue(scopeIndex))
                return;

            // Scrolls first, then puts the caret on the scope's first line at the leftmost column
            // where any side reports a modified symbol.
            NavigateScope scope = NavigateScopes[scopeIndex];
            ScrollToScope(scope);
            int line = scope.Scope.StartLine;
            // int.MaxValue marks that no modified column has been found yet; each
            // FindFirstDifferenceColumn call can only lower it.
            int column = int.MaxValue;
            int lineLength = CompareEditor.GetLineLength(line);
            FindFirstDifferenceColumn(compareUnit.LeftResultsContainer, lineLength, line, ref column);
            FindFirstDifferenceColumn(compareUnit.RightResultsContainer, lineLength, line, ref column);

            // Neighbour units are checked on the matching line through their facing results
            // container, so the caret lands at the earliest difference shown on either side.
            CompareUnit leftUnit = compareUnit.HostControl.UnitsMapping.GetLeftUnit(compareUnit);
            if (leftUnit != null)
            {
                int leftLine = GetMatchingLine(compareUnit.LeftResultsContainer, leftUnit.RightResultsContainer, line);
                if (leftLine >= 0)
                    FindFirstDifferenceColumn(leftUnit.RightResultsContainer, leftUnit.Editor.GetLineLength(leftLine), leftLine, ref column);
            }

            CompareUnit rightUnit = compareUnit.HostControl.UnitsMapping.GetRightUnit(compareUnit);
            if (rightUnit != null)
            {
                int rightLine = GetMatchingLine(compareUnit.RightResultsContainer, rightUnit.LeftResultsContainer, line);
                if (rightLine >= 0)
                    FindFirstDifferenceColumn(rightUnit.LeftResultsContainer, rightUnit.Editor.GetLineLength(rightLine), rightLine, ref column);
            }

            // With no modified symbol found, column becomes 0. A column taken from a longer
            // neighbour line is clamped to this line's length; a difference at column 30 on a
            // 20-character line gives 20.
            if (column == int.MaxValue)
                column = 0;
            else if (column > lineLength)
                column = lineLength;

            // With word wrap on, the caret is set directly. Otherwise NavigateToPosition may move
            // it 6 columns to the right.
            if ((bool)((IPropertyProvider)CompareEditor).GetProperty("WordWrap"))
            {
                SetCaretPosition(line, column);
                return;
            }

            NavigateToPosition(new Point(column, line), 6);
        }

        private void FindFirstDifferenceColumn(ResultsContainer container, int lineLength, int line, ref int firstColumn)
        {
            // Only IModifiedComparedBlock blocks carry per-symbol states. The scan stops at the
            // first Modified column, and firstColumn changes only when that column is smaller.
            int blockIndex = container.Results.GetBlockIndexByLine(line);
            if (blockIndex >= 0)
            {
                IModifiedComparedBlock block = ((IList<IComparedBlock>)container.Results)[blockIndex] as IModifiedComparedBlock;
                if (block != null)
                {
                    for (int column = 0; column < lineLength; column++)
                    {
                        if (block.GetSymbolState(line, column) == ComparisonState.Modified)
                        {
                            if (column < firstColumn)
                                firstColumn = column;
                            return;
                        }
                    }
                }
            }
        }

        private bool IsIntersectionAvailable(bool fromStart, bool isConflict)
        {
            // Unlike IsScrollButtonEnabled, this does not check whether the view is already at its
            // top or bottom. Backwards it requires the first change to start above firstVisible.
            int position = GetFirstChangedScopePosition(fromStart, isConflict);
            if (position == -1)
                return false;

            int minPosition, maxPosition, firstVisible, visibleCount;
            CompareEditor.GetScrollInfo(true, out minPosition, out maxPosition, out firstVisible, out visibleCount);
            if (!fromStart)
                return position > firstVisible + visibleCount;

            return position < firstVisible;
        }

        private int GetFirstChangedScopeIndex(bool fromStart, bool isConflict)
        {
            // fromStart searches forward from -1 for the first matching scope; otherwise it
            // searches backward from Count for the last.
            int index = -1;
            if (NavigateScopes != null)
            {
                SearchBlockType searchType = new SearchBlockType(fromStart, isConflict);
                int cachedIndex;
                // Hits come from the cache until ResetScopes. A miss (-1) is never stored, so it
                // is searched again on every call.
                if (CachedResults.TryGetValue(searchType, out cachedIndex))
                    return cachedIndex;

                index = fromStart ? GetNextChangedScopeIndex(-1, isConflict) : GetPreviousChangedScopeIndex(NavigateScopes.Count, isConflict);
                if (index != -1)
                    CachedResults[searchType] = index;
            }
            return index;
        }

        private int GetFirstChangedScopePosition(bool fromStart, bool isConflict)
        {
            // Returns -1 when there is no editor or no matching scope.
            if (CompareEditor == null)
                return -1;

            int index = GetFirstChangedScopeIndex(fromStart, isConflict);
            if (index != -1)
                return LineToScrollPosition(NavigateScopes[index].Scope.StartLine);

            return -1;
        }

        private int GetPreviousChangedScopeIndex(int scopeIndex, bool isConflict)
        {
            if (NavigateScopes == null)
                return -1;

            // Scans strictly before scopeIndex, so passing Count covers the whole list. Only
            // scopes flagged modified count, and with isConflict they must be conflicted too.
            for (int i = scopeIndex - 1; i >= 0; i--)
            {
                if (NavigateScopes[i].IsModified && (!isConflict || NavigateScopes[i].IsConflict))
                    return i;
            }
            return -1;
        }

        private int GetNextChangedScopeIndex(int scopeIndex, bool isConflict)
        {
            if (NavigateScopes == null)
                return -1;

            // Scans strictly after scopeIndex, so passing -1 covers the whole list.
            for (int i = scopeIndex + 1; i < NavigateScopes.Count; i++)
            {
                if (NavigateScopes[i].IsModified && (!isConflict || NavigateScopes[i].IsConflict))
                    return i;
            }
            return -1;
        }

        private int LineToScrollPosition(int line)
        {
            // In character mode the scroll bar counts lines directly.
            if (compareUnit.IsVerticalScrollBarInChars)
                return line;

            Point linePoint = CompareEditor.PosToClient(line, 0);
            Point originPoint = CompareEditor.PosToClient(0, 0);
            return (int)((linePoint.Y - originPoint.Y) / CompareEditor.GetLineHeight());
        }

        private void ScrollToScope(NavigateScope scope)
        {
            ScrollToLine(LineToScrollPosition(scope.Scope.StartLine));
        }

        private int GetCurrentScopeIndexPosition(IBlockScope scope, int position)
        {
            // Adds the scope's vertical offset, converted from pixels to lines, to position. With
            // an offset of 32 pixels and 16-pixel lines, 100 becomes 102. The binary search
            // compares scopes by this value.
            int offset = compareUnit.GetLineVerticalOffset(scope.StartLine, true, false);
            return (int)(position + offset / (double)CompareEditor.GetLineHeight());
        }

        #region NavigateToPosition
        // Navigates to the specific line and column positions with the specified position offset by horizontal. 
        /// <summary>
        /// Navigates to the specific line and column positions with the specified position offset by horizontal.
        /// </summary>
        /// <param name="position">A System.Drawing.Point whose X is the column and Y is the line to navigate to.</param>
        /// <param name="offsetByHorizontal">A horizontal value added to the column when it is not left of the first visible column.</param>
        public void NavigateToPosition(Point position, int offsetByHorizontal = 6)
        {
            // A column of 0 is applied as it is.
            if (position.X == 0)
            {
                CompareEditor.CaretPosition = position;
                return;
            }

            int firstVisible, visibleCount, ignored1, ignored2;
            // Horizontal scroll info is read only for firstVisible, the first visible column; the
            // other values are not used.
            CompareEditor.GetScrollInfo(false, out ignored1, out ignored2, out firstVisible, out visibleCount);
            if (position.X < firstVisible)
            {
                CompareEditor.CaretPosition = new Point(position.X, position.Y);
                return;
            }
            CompareEditor.CaretPosition = new Point(position.X + offsetByHorizontal, position.Y);
        }
        #endregion
    }
}
