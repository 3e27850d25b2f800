/*
 * Defines the text compare commands: merging blocks or whole text between paired units, collapsing
 * outlining regions around unchanged code, and stepping through differences. Every action works on
 * the TextCompareControl passed to its constructor. Merge actions first resolve, through
 * GetMergeInfo, the unit to merge from and the compared block at the caret, then hand these to
 * SyncText or SyncAllText. The concrete merge classes only fix a direction, a sync mode and a
 * caption. Smart collapse changes region states inside one compound editor action per unit,
 * bracketed by update calls on the draw manager. Navigation actions pass their direction and
 * conflict filter to the active unit's navigate helper.
 */
namespace Devart.SytaTor.TextComparer
{
    using System;
    using System.Windows.Forms;
    using Devart.IoC;
    using Devart.Shell;
    using Devart.Shell.Common.Utils;
    using Devart.Shell.Compare;
    using ksqU;

    using Keys = System.Windows.Forms.Keys;
    using Control = System.Windows.Forms.Control;
    using System.Collections.Generic;

    /// <summary>
    /// Base for merge commands. Description returns Caption, and GetMergeInfo resolves what a
    /// derived Execute syncs in the direction held by _toTheRight.
    /// </summary>
    public abstract class MergeAction : IAction, ICaptionProvider
    {
        /// <summary>
        /// Changes are made to the specified object.
        /// </summary>
        protected readonly TextCompareControl _compareControl;
        /// <summary>
        /// True merges toward the right; it also picks which neighbour GetMergeInfo takes and which
        /// results container it searches.
        /// </summary>
        protected readonly bool _toTheRight;

        public abstract bool Enabled { get; }

        public MergeAction(TextCompareControl compareControl, bool toTheRight)
        {
            _compareControl = compareControl;
            _toTheRight = toTheRight;
        }

        #region IAction Members

        public string Description
        {
            get { return this.Caption; }
        }

        public abstract string Caption { get; }

        public abstract bool Execute(params object[] args);

        #endregion

        /// <summary>
        /// Resolves the unit whose text is merged, the compared block at the caret, whether any
        /// block in the searched results is not Identical, and whether the active unit has a
        /// selection. With a selection it returns at once with the active unit, no block and no
        /// difference.
        /// </summary>
        protected void GetMergeInfo(out CompareUnit mergeUnit, out IComparedBlockResult mergeResult, out bool hasDifference, out bool selectionAvaliable)
        {
            CompareUnit activeUnit = _compareControl.ActiveUnit;

            mergeUnit = activeUnit;
            mergeResult = null;
            hasDifference = false;
            selectionAvaliable = activeUnit.HasSelection();
            if (!selectionAvaliable)
            {
                // Set when the merge unit lies opposite the merge direction, which flips the
                // results container chosen below.
                bool changesIgnored = false;
                CompareUnit leftUnit = _compareControl.UnitsMapping.GetLeftUnit(activeUnit);
                CompareUnit rightUnit = _compareControl.UnitsMapping.GetRightUnit(activeUnit);
                bool existBothSides = leftUnit != null && rightUnit != null;
                // The top unit counts as the source unless the layout puts Unit1 at the bottom.
                bool isTopUnitSource = _compareControl.LayoutManager.LayoutInfo.BottomUnitIndex != PairedUnitIndex.Unit1;

                // Toward the right: with no right neighbour the left one is used. With both
                // neighbours, the right one is used only when the top unit is the source. With
                // only a right neighbour, the active unit stays the merge unit.
                if (_toTheRight)
                {
                    if (rightUnit == null)
                    {
                        mergeUnit = leftUnit;
                        changesIgnored = true;
                    }
                    else
                        if (existBothSides)
                        {
                            if (isTopUnitSource)
                            {
                                mergeUnit = rightUnit;
                            }
                            else
                            {
                                mergeUnit = leftUnit;
                                changesIgnored = true;
                            }
                        }
                }
                else
                {
                    // Mirror of the right-hand case with left and right swapped.
                    if (leftUnit == null)
                    {
                        mergeUnit = rightUnit;
                        changesIgnored = true;
                    }
                    else
                        if (existBothSides)
                        {
                            if (isTopUnitSource)
                            {
                                mergeUnit = leftUnit;
                            }
                            else
                            {
                                mergeUnit = rightUnit;
                                changesIgnored = true;
                            }
                        }
                }

                // A unit with neither neighbour leaves mergeUnit null here, so the active unit is
                // used and no flip applies.
                if (mergeUnit == null)
                {
                    mergeUnit = activeUnit;
                    changesIgnored = false;
                }

                if (mergeUnit.Editor != null && activeUnit.Editor != null)
                {
                    // Worked cases: toward the right without the flip reads the right results,
                    // toward the right with the flip reads the left ones, and toward the left
                    // without the flip reads the left ones.
                    IComparedBlocks blocks = _toTheRight != changesIgnored ? activeUnit.RightResultsContainer.Results : activeUnit.LeftResultsContainer.Results;
                    var position = activeUnit.Editor.CaretPosition;
                    // Blocks come from the active unit's containers even when the merge unit is a
                    // neighbour; the lookup uses the caret line.
                    IComparedBlock comparedBlock = _compareControl.FindBlock(blocks, position.Y, true);

                    // hasDifference covers the whole container, not only the block at the caret;
                    // the loop stops at the first block that is not Identical.
                    foreach (IComparedBlock block in blocks)
                    {
                        if (block.Result.State != ComparisonState.Identical)
                        {
                            hasDifference = true;
                            break;
                        }
                    }

                    if (comparedBlock != null)
                    {
                        mergeResult = comparedBlock.Result;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Merges the block at the caret, or the selection, using the SyncMode fixed by the subclass.
    /// </summary>
    public abstract class MergeBlockAction : MergeAction, IAction
    {
        private readonly SyncMode _mode;

        public MergeBlockAction(TextCompareControl compareControl, bool toTheRight, SyncMode syncMode)
            : base(compareControl, toTheRight)
        {
            _mode = syncMode;
        }

        public override bool Enabled
        {
            get
            {
                CompareUnit mergeUnit;
                IComparedBlockResult mergeResult;
                bool hasDifference;
                bool selectionAvaliable;

                this.GetMergeInfo(out mergeUnit, out mergeResult, out selectionAvaliable, out hasDifference);

                // A found block counts only when its state is not Identical.
                return mergeUnit != null && (hasDifference || (mergeResult != null && mergeResult.State != ComparisonState.Identical));
            }
        }

        /// <summary>
        /// Callers may pass a unit and a block result as the first two arguments to skip
        /// caret-based resolution. With fewer than two arguments the values come from GetMergeInfo.
        /// </summary>
        public override bool Execute(params object[] args)
        {
            var mode = _mode;
            var activeUnit = _compareControl.ActiveUnit;
            CompareUnit mergeUnit;
            IComparedBlockResult mergeResult;
            bool hasDifference = false;
            bool selectionAvaliable = false;

            if (args.Length > 1)
            {
                // Arguments of the wrong type become null through as; the selection is consulted
                // only when no result was passed.
                mergeUnit = args[0] as CompareUnit;
                mergeResult = args[1] as IComparedBlockResult;
                if (mergeResult == null && mergeUnit != null)
                {
                    selectionAvaliable = mergeUnit.HasSelection();
                }
            }
            else
            {
                this.GetMergeInfo(out mergeUnit, out mergeResult, out hasDifference, out selectionAvaliable);
            }

            // A selection adds the Selection flag and drops the block, so SyncText is given the
            // selection mode with no block.
            if (selectionAvaliable)
            {
                mode = mode | SyncMode.Selection;
                mergeResult = null;
            }

            // The last argument tells SyncText whether unit and result came from the caller.
            // Execute returns true in every case.
            _compareControl.SyncText(mergeUnit, _toTheRight, mode, mergeResult, args.Length > 1);

            return true;
        }
    }

    /// <summary>
    /// The concrete block merges below only choose a direction and a SyncMode for MergeBlockAction
    /// and supply a caption.
    /// </summary>
    public class MergeInsertAfterToLeftAction : MergeBlockAction
    {
        public MergeInsertAfterToLeftAction(TextCompareControl compareControl)
            : base(compareControl, false, SyncMode.InsertAfter)
        {
        }

        public override string Caption
        {
            get { return "Insert After to Left"; }
        }
    }

    public class MergeInsertAfterToRightAction : MergeBlockAction
    {
        public MergeInsertAfterToRightAction(TextCompareControl compareControl)
            : base(compareControl, true, SyncMode.InsertAfter)
        {
        }

        public override string Caption
        {
            get { return "Insert After to Right"; }
        }
    }

    public class MergeInsertBeforeToLeftAction : MergeBlockAction
    {
        public MergeInsertBeforeToLeftAction(TextCompareControl compareControl)
            : base(compareControl, false, SyncMode.InsertBefore)
        {
        }

        public override string Caption
        {
            get { return "Insert Before to Left"; }
        }
    }

    public class MergeInsertBeforeToRightAction : MergeBlockAction
    {
        public MergeInsertBeforeToRightAction(TextCompareControl compareControl)
            : base(compareControl, true, SyncMode.InsertBefore)
        {
        }

        public override string Caption
        {
            get { return "Insert Before to Right"; }
        }
    }

    /// <summary>
    /// Uses the Remove mode. The public constructor merges toward the left; the protected one lets
    /// the two subclasses fix either direction while sharing the caption.
    /// </summary>
    public class MergeRemoveCurrentBlockAction : MergeBlockAction
    {
        public MergeRemoveCurrentBlockAction(TextCompareControl compareControl)
            : this(compareControl, false)
        {
        }

        protected MergeRemoveCurrentBlockAction(TextCompareControl compareControl, bool toTheRight)
            : base(compareControl, toTheRight, SyncMode.Remove)
        {
        }

        public override string Caption
        {
            get { return "Remove Current Block"; }
        }
    }

    public class MergeRemoveCurrentBlockToLeftAction : MergeRemoveCurrentBlockAction
    {
        public MergeRemoveCurrentBlockToLeftAction(TextCompareControl compareControl)
            : base(compareControl, false)
        {
        }
    }

    public class MergeRemoveCurrentBlockToRightAction : MergeRemoveCurrentBlockAction
    {
        public MergeRemoveCurrentBlockToRightAction(TextCompareControl compareControl)
            : base(compareControl, true)
        {
        }
    }

    /// <summary>
    /// Syncs the entire text through SyncAllText instead of a single block.
    /// </summary>
    public abstract class MergeReplaceAllAction : MergeAction, IAction
    {
        public MergeReplaceAllAction(TextCompareControl compareControl, bool toTheRight)
            : base(compareControl, toTheRight)
        {
        }

        public override bool Enabled
        {
            get
            {
                CompareUnit mergeUnit;
                IComparedBlockResult mergeResult;
                bool hasDifference;
                bool selectionAvaliable;

                this.GetMergeInfo(out mergeUnit, out mergeResult, out selectionAvaliable, out hasDifference);

                return mergeUnit != null && selectionAvaliable;
            }
        }

        public override bool Execute(params object[] args)
        {
            CompareUnit mergeUnit;
            IComparedBlockResult mergeResult;
            bool hasDifference;
            bool selectionAvaliable;

            this.GetMergeInfo(out mergeUnit, out mergeResult, out selectionAvaliable, out hasDifference);
            // Only the merge unit from GetMergeInfo is used; the block, difference and selection
            // results are discarded.
            _compareControl.SyncAllText(mergeUnit, _toTheRight);

            return true;
        }
    }

    public class MergeReplaceAllToLeftAction : MergeReplaceAllAction
    {
        public MergeReplaceAllToLeftAction(TextCompareControl compareControl)
            : base(compareControl, false)
        {
        }

        public override string Caption
        {
            get { return "Replace All to Left"; }
        }
    }

    public class MergeReplaceAllToRightAction : MergeReplaceAllAction
    {
        public MergeReplaceAllToRightAction(TextCompareControl compareControl)
            : base(compareControl, true)
        {
        }

        public override string Caption
        {
            get { return "Replace All to Right"; }
        }
    }

    public class MergeReplaceToLeftAction : MergeBlockAction
    {
        public MergeReplaceToLeftAction(TextCompareControl compareControl)
            : base(compareControl, false, SyncMode.Replace)
        {
        }

        public override string Caption
        {
            get { return "Replace to Left"; }
        }
    }

    public class MergeReplaceToRightAction : MergeBlockAction
    {
        public MergeReplaceToRightAction(TextCompareControl compareControl)
            : base(compareControl, true, SyncMode.Replace)
        {
        }

        public override string Caption
        {
            get { return "Replace to Right"; }
        }
    }

    /// <summary>
    /// Sets each outlining region's collapsed state from whether it overlaps a modified difference
    /// scope, or expands every region, in each visible unit.
    /// </summary>
    public class SmartCollapseAction : IAction
    {
        private readonly TextCompareControl m_compareControl;

        public SmartCollapseAction(TextCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        /// <summary>
        /// Returns null when the unit's editor has no outlining support, and otherwise the editor's
        /// list, which may be empty.
        /// </summary>
        private IList<ICollapsableRegion> GetCollapsableRegions(CompareUnit blockUnit)
        {
            var outlineEditor = blockUnit.Editor as ICollapsableEditor;

            if (outlineEditor == null)
                return null;

            return outlineEditor.GetCollapsableRegions();
        }

        /// <summary>
        /// Collapses each multi-line region that overlaps no modified scope and expands each one
        /// that does. Returns true only if some region changed state.
        /// </summary>
        private bool AutoCollapseBlocks(CompareUnit blockUnit)
        {
            IList<ICollapsableRegion> allRegions = GetCollapsableRegions(blockUnit);

            if (allRegions == null || allRegions.Count == 0)
                return false;

            List<CompareNavigateHelper.NavigateScope> diffScopes = blockUnit.NavigateHelper.NavigateScopes;
            // A copy is sorted, so the editor's own list keeps its order.
            List<ICollapsableRegion> regions = new List<ICollapsableRegion>(allRegions);

            regions.Sort(CompareBlocks);

            bool updated = false;

            // Index of the first scope that does not end above the current region. It only moves
            // forward because regions are visited by ascending Top.
            int firstDiffScope = 0;

            m_compareControl.DrawManager.BeginUpdate();
            try
            {
                foreach (ICollapsableRegion block in regions)
                {
                    while (firstDiffScope < diffScopes.Count &&
                           diffScopes[firstDiffScope].Scope.EndLine < block.Span.Top)
                        firstDiffScope++;

                    // A region whose Bottom is not below its Top gets needCollapse false, so it is
                    // left or made expanded.
                    bool needCollapse = block.Span.Bottom > block.Span.Top;

                    if (needCollapse)
                    {
                        for (int i = firstDiffScope; i < diffScopes.Count; i++)
                        {
                            // A scope starting below the region ends the scan for this region.
                            if (diffScopes[i].Scope.StartLine > block.Span.Bottom)
                                break;

                            if (diffScopes[i].IsModified)
                            {
                                int scopeEndLine = diffScopes[i].Scope.EndLine;
                                // For a single-line scope the end line is pulled back by one.
                                // Example: scope 10..11 becomes 10..10, and a region with Top 10
                                // gives 10 < 10 false, so a change on the region's first line
                                // alone does not keep it open; a region 5..12 still overlaps.
                                if (diffScopes[i].IsSingleLine)
                                {
                                    scopeEndLine--;
                                }
                                // Overlap test: region 10..20 against a modified scope 15..16
                                // gives 20 >= 15 and 10 < 16, so the region stays expanded.
                                if (block.Span.Bottom >= diffScopes[i].Scope.StartLine
                                    && block.Span.Top < scopeEndLine)
                                {
                                    needCollapse = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (block.IsCollapsed != needCollapse)
                    {
                        // The compound action starts only on the first real change, so nothing is
                        // recorded when every region already matches; all changes of this pass
                        // then form one compound action.
                        if (!updated)
                        {
                            updated = true;
                            blockUnit.Editor.StartCompoundAction("Smart Collapse");
                        }

                        block.IsCollapsed = needCollapse;
                    }
                }
            }
            finally
            {
                // The nested finally ends the draw update even if finishing the compound action
                // throws.
                try
                {
                    if (updated)
                        blockUnit.Editor.FinishCompoundAction();
                }
                finally
                {
                    m_compareControl.DrawManager.EndUpdate();
                }
            }

            // Refresh runs after EndUpdate and only when a region changed.
            if (updated)
                m_compareControl.DrawManager.Refresh(blockUnit, true);

            return updated;
        }

        /// <summary>
        /// Expands every collapsed region with the same lazy compound action and update bracketing
        /// as AutoCollapseBlocks; no sorting is needed since all regions are treated alike.
        /// </summary>
        private bool ExpandAll(CompareUnit blockUnit)
        {
            IList<ICollapsableRegion> allRegions = GetCollapsableRegions(blockUnit);

            if (allRegions == null || allRegions.Count == 0)
                return false;

            bool updated = false;

            m_compareControl.DrawManager.BeginUpdate(true);

            try
            {
                foreach (ICollapsableRegion block in allRegions)
                {
                    if (block.IsCollapsed)
                    {
                        if (!updated)
                        {
                            updated = true;
                            blockUnit.Editor.StartCompoundAction("Smart Expand");
                        }
                        block.IsCollapsed = false;
                    }
                }
            }
            finally
            {
                try
                {
                    if (updated)
                        blockUnit.Editor.FinishCompoundAction();
                }
                finally
                {
                    m_compareControl.DrawManager.EndUpdate();
                }
            }

            if (updated)
                m_compareControl.DrawManager.Refresh(blockUnit, true);

            return updated;
        }

        /// <summary>
        /// Orders by Top, then by Bottom, so of two regions starting on the same line the shorter
        /// one comes first.
        /// </summary>
        private int CompareBlocks(ICollapsableRegion block1, ICollapsableRegion block2)
        {
            if (block1.Span.Top != block2.Span.Top)
                return block1.Span.Top.CompareTo(block2.Span.Top);

            return block1.Span.Bottom.CompareTo(block2.Span.Bottom);
        }

        #region IAction Members

        /// <summary>
        /// Needs the outlining option and at least one visible unit whose editor supports
        /// collapsing.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (!m_compareControl.Options.UseOutlining)
                    return false;

                foreach (CompareUnit unit in m_compareControl.UnitsContainer.VisibleUnits)
                {
                    if (unit.Editor is ICollapsableEditor)
                        return true;    
                }
                return false;
            }
        }

        public string Description
        {
            get { return "Expand Code Differences"; }
        }

        public virtual bool Execute(params object[] args)
        {
            // Anything other than a single SmartCollapseBehavior argument, including no arguments,
            // selects Auto.
            SmartCollapseBehavior mode =
                args.Length == 1 && args[0] is SmartCollapseBehavior ?
                    (SmartCollapseBehavior)args[0] : SmartCollapseBehavior.Auto;
            m_compareControl.BeginUpdate();
            try
            {
                bool updated = false;

                switch (mode)
                {
                    case SmartCollapseBehavior.Collapse:
                        // Collapse runs only when every visible unit has a collapsable editor with
                        // at least one region; with no visible units the check passes.
                        if (Execute(unit =>
                                    {
                                        var outlineEditor = unit.Editor as ICollapsableEditor;
                                        if (outlineEditor == null)
                                            return false;
                                        IList<ICollapsableRegion> allRegions = outlineEditor.GetCollapsableRegions();
                                        return allRegions != null && allRegions.Count > 0;
                                    }))
                        {
                            // updated is true only if every visible unit reports a change.
                            updated = Execute(AutoCollapseBlocks);
                        }
                        break;
                    case SmartCollapseBehavior.Expand:
                        // As with Collapse, true only when every visible unit had a region to
                        // expand.
                        updated = Execute(ExpandAll);
                        break;

                    case SmartCollapseBehavior.Auto:
                        // Auto collapses first and expands everything only when collapsing changed
                        // nothing in any visible unit.
                        foreach (var visibleUnit in m_compareControl.UnitsContainer.VisibleUnits)
                            updated |= AutoCollapseBlocks(visibleUnit);
                        if (!updated)
                            updated = Execute(ExpandAll);
                        break;
                }

                // After a change, the active unit's caret line and column are passed to its
                // navigate helper's GoTo.
                if (updated && m_compareControl.ActiveUnit != null && m_compareControl.ActiveUnit.Editor != null)
                {
                    var caretPos = m_compareControl.ActiveUnit.Editor.CaretPosition;
                    m_compareControl.ActiveUnit.NavigateHelper.GoTo(caretPos.Y, caretPos.X);
                }
                // Returns true whether or not anything changed; EndUpdate runs in the finally
                // either way.
                return true;
            }
            finally
            {
                m_compareControl.EndUpdate();
            }
        }

        /// <summary>
        /// Runs the predicate on each visible unit with a non-short-circuit AND, so every unit is
        /// processed. The result is true only if all calls return true, and true when there are no
        /// units.
        /// </summary>
        private bool Execute(Predicate<CompareUnit> action)
        {
            var updated = true;
            foreach (var unit in m_compareControl.UnitsContainer.VisibleUnits)
            {
                updated &= action(unit);
            }
            return updated;
        }

        #endregion
    }

    public class NavigateToNextAction : NavigateAction
    {
        public NavigateToNextAction(TextCompareControl compareControl)
            : base(compareControl, true, false)
        {
        }

        protected override bool IsEnabled
        {
            get { return CompareControl.IsNextDifferenceAvailable; }
        }
    }

    /// <summary>
    /// Shown only while the control shows merge commands.
    /// </summary>
    public class NavigateToNextConflictAction : NavigateAction, IVisibleAction
    {
        public NavigateToNextConflictAction(TextCompareControl compareControl)
            : base(compareControl, true, true)
        {
        }

        protected override bool IsEnabled
        {
            get { return CompareControl.IsNextConflictAvailable; }
        }

        #region IVisibleAction Members

        public bool Visible { get { return CompareControl.ShowMergeCommands; } }
        #endregion
    }

    public class NavigateToPreviousAction : NavigateAction
    {
        public NavigateToPreviousAction(TextCompareControl compareControl)
            : base(compareControl, false, false)
        {
        }

        protected override bool IsEnabled
        {
            get { return CompareControl.IsPreviousDifferenceAvailable; }
        }
    }

    public class NavigateToPreviousConflictAction : NavigateAction, IVisibleAction
    {
        public NavigateToPreviousConflictAction(TextCompareControl compareControl)
            : base(compareControl, false, true)
        {
        }

        protected override bool IsEnabled
        {
            get { return CompareControl.IsPreviousConflictAvailable; }
        }

        #region IVisibleAction Members

        public bool Visible { get { return CompareControl.ShowMergeCommands; } }

        #endregion
    }

    /// <summary>
    /// Base for navigation commands. Execute moves the active unit to the next or previous
    /// difference, optionally only conflicts, and Enabled comes from the subclass's IsEnabled.
    /// </summary>
    public abstract class NavigateAction : IAction
    {
        private readonly TextCompareControl _compareControl;
        private readonly bool _isNext;
        private readonly bool _onlyConflicts;

        public NavigateAction(TextCompareControl compareControl, bool isNext, bool onlyConflicts)
        {
            _compareControl = compareControl;
            _isNext = isNext;
            _onlyConflicts = onlyConflicts;
        }

        protected abstract bool IsEnabled { get; }

        protected TextCompareControl CompareControl
        {
            get { return _compareControl; }
        }

        #region IAction Members

        /// <summary>
        /// Explicit interface implementation, reachable only through IAction. Returns false without
        /// navigating when there is no active unit.
        /// </summary>
        bool IAction.Execute(params object[] args)
        {
            if (this._compareControl.ActiveUnit != null)
            {
                this._compareControl.ActiveUnit.NavigateHelper.NavigateToDifferent(_isNext, true, _onlyConflicts);
                return true;
            }

            return false;
        }

        public bool Enabled
        {
            get { return IsEnabled; }
        }

        public string Description
        {
            get { return "Navigate Action"; }
        }
        #endregion
    }
}
