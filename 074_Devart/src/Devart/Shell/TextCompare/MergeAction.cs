/*
 * Defines the commands of the text compare control: merging whole files between panes, jumping
 * between conflicts, and collapsing or expanding outline regions so that only differences stay
 * open. MergeAction.GetMergeInfo is the shared step. It picks the unit to merge, finds the diff
 * block at the caret, and reports whether any difference exists. Derived Enabled getters and
 * Execute methods call it anew on every use. SmartCollapseAction sorts each visible editor's
 * regions, steps through them against the unit's navigate scopes, and wraps its changes in one
 * compound editor action inside a draw-manager update bracket.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;
using SelectionUtilities;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Base class for actions that merges differences between source and target.
	/// </summary>
	public abstract class MergeAction : IAction, ICaptionProvider
	{
		/// <summary>
		/// Target diff text container
		/// </summary>
		protected readonly TextCompareControl _compareControl;

		/// <summary>
		/// Merging direction
		/// </summary>
		protected readonly bool _toTheRight;

		/// <summary>
		/// Gets a value indicating whether merge action is enabled.
		/// </summary>
		public abstract bool Enabled { get; }

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="compareControl"></param>
		/// <param name="toTheRight"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MergeAction(TextCompareControl compareControl, bool toTheRight)
		{
			_compareControl = compareControl;
			_toTheRight = toTheRight;
		}

		/// <summary>
		/// Gets the caption.
		/// </summary>
		/// <value>The caption.</value>
		public abstract string Caption { get; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Description always mirrors the subclass caption.
				return Caption;
			}
		}

		/// <summary>
		/// Executes an action for the whole file.
		/// </summary>
		/// <param name="args">The args.</param>
		/// <returns>true if operation was performed.</returns>
		public abstract bool Execute(params object[] args);

		/// <summary>
		/// With an active selection in the current unit, only selectionAvaliable is set: mergeUnit
		/// stays the current unit, mergeResult stays null and hasDifference stays false. Otherwise
		/// it picks a neighbour as the merge unit from the direction and layout, then reads the
		/// chosen diff list of the current unit for the block at the caret and for any change at
		/// all.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void GetMergeInfo(out CompareUnit mergeUnit, out IComparedBlockResult mergeResult, out bool hasDifference, out bool selectionAvaliable)
		{
			CompareUnit currentUnit = _compareControl.ActiveUnit;
			mergeUnit = currentUnit;
			mergeResult = null;
			hasDifference = false;
			selectionAvaliable = SelectionHelper.HasActiveSelection(currentUnit);
			if (!selectionAvaliable)
			{
				bool reverseSelected = false;
				CompareUnit left = _compareControl.UnitsMapping.GetLeftUnit(currentUnit);
				CompareUnit right = _compareControl.UnitsMapping.GetRightUnit(currentUnit);
				// True only when the unit has neighbours on both sides, which means it sits
				// between two other units.
				bool isLeftCurrent = left != null && right != null;
				// A nonzero bottom unit index decides which neighbour a middle unit merges with.
				bool hasBottom = _compareControl.LayoutManager.LayoutInfo.BottomUnitIndex != 0;
				// Trace for merging to the right: with no right neighbour, the left neighbour is
				// used and reversed. A middle unit uses its right neighbour when there is a bottom
				// unit, and otherwise its left neighbour, reversed. A unit with only a right
				// neighbour keeps itself as mergeUnit.
				if (_toTheRight)
				{
					if (right == null)
					{
						mergeUnit = left;
						reverseSelected = true;
					}
					else if (isLeftCurrent)
					{
						if (hasBottom)
							mergeUnit = right;
						else
						{
							mergeUnit = left;
							reverseSelected = true;
						}
					}
				}
				else
				{
					if (left == null)
					{
						mergeUnit = right;
						reverseSelected = true;
					}
					else if (isLeftCurrent)
					{
						if (hasBottom)
							mergeUnit = left;
						else
						{
							mergeUnit = right;
							reverseSelected = true;
						}
					}
				}
				// With no usable neighbour, for example a unit with neither left nor right, the
				// current unit is used without reversal.
				if (mergeUnit == null)
				{
					mergeUnit = currentUnit;
					reverseSelected = false;
				}
				if (mergeUnit.Editor != null && currentUnit.Editor != null)
				{
					IComparedBlocks diffOwner;
					// The right results are used when direction and reversal differ, for example
					// right without reversal or left with reversal; in every other case the left
					// results are used.
					if (_toTheRight != reverseSelected)
						diffOwner = currentUnit.RightResultsContainer.Results;
					else
						diffOwner = currentUnit.LeftResultsContainer.Results;
					IComparedBlock mergedDiff = _compareControl.FindBlockAtLine(diffOwner, ((ITextEditor)currentUnit.Editor).CaretPosition.Y, true);
					// hasDifference looks at every block in the list, not only the one at the
					// caret, so it can be true while mergeResult is null.
					foreach (IComparedBlock item in diffOwner)
					{
						if (item.Result.State != ComparisonState.NoChanges)
						{
							hasDifference = true;
							break;
						}
					}
					if (mergedDiff != null)
						mergeResult = mergedDiff.Result;
				}
			}
		}
	}

	/// <summary>
	/// Base abstract class for "Replace All" action
	/// </summary>
	public abstract class MergeReplaceAllAction : MergeAction, Devart.IoC.IAction
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MergeReplaceAllAction(TextCompareControl compareControl, bool toTheRight) : base(compareControl, toTheRight) { }

		/// <summary>
		/// Gets a value indicating whether action is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public override bool Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				CompareUnit mergeUnit;
				IComparedBlockResult mergeResult;
				bool _, hasDifference;
				GetMergeInfo(out mergeUnit, out  mergeResult, out hasDifference, out _);
				// Replace All is offered whenever some difference exists in the chosen list,
				// whatever the caret position; a selection leaves hasDifference false and so
				// disables it.
				return mergeUnit != null && hasDifference;
			}
		}

		/// <summary>
		/// Executes an action for the whole file.
		/// </summary>
		/// <param name="args">The args.</param>
		/// <returns>true if operation was performed.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Execute(params object[] args)
		{
			CompareUnit mergeUnit;
			IComparedBlockResult mergeResult;
			bool hasDifference, _;
			// Only the merge unit is used here; the other outputs are discarded.
			GetMergeInfo(out mergeUnit, out mergeResult, out hasDifference, out _);
			// Execute reports true whatever SyncAllText does.
			_compareControl.SyncAllText(mergeUnit, _toTheRight);
			return true;
		}
	}

	/// <summary>
	/// "Replace All" action to the right.
	/// </summary>
	public class MergeReplaceAllToRightAction : MergeReplaceAllAction
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MergeReplaceAllToRightAction(TextCompareControl compareControl) : base(compareControl, true) { }

		/// <summary>
		/// Gets the caption.
		/// </summary>
		/// <value>The caption.</value>
		public override string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Replace All to Right";
			}
		}
	}

	/// <summary>
	/// "Replace All" action to the left.
	/// </summary>
	public class MergeReplaceAllToLeftAction : MergeReplaceAllAction
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MergeReplaceAllToLeftAction(TextCompareControl compareControl) : base(compareControl, false) { }

		/// <summary>
		/// Gets the caption.
		/// </summary>
		/// <value>The caption.</value>
		public override string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Replace All to Left";
			}
		}
	}

	/// <summary>
	/// Navigate to next conflict action.
	/// </summary>
	public class NavigateToNextConflictAction : NavigateAction, IVisibleAction
	{
		/// <summary>
		/// Passes isNext = true and onlyConflicts = true, so the base Execute steps forward and
		/// stops only at conflicting blocks.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NavigateToNextConflictAction(TextCompareControl compareControl) : base(compareControl, true, true) { }

		protected override bool IsEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return CompareControl.IsNextConflictAvailable;
			}
		}

		#region IVisibleAction Members

		/// <summary>
		/// The conflict commands are shown only while the control shows its merge commands.
		/// </summary>
		public bool Visible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return CompareControl.ShowMergeCommands;
			}
		}

		#endregion
	}

	/// <summary>
	/// Navigate to previous conflict action.
	/// </summary>
	public class NavigateToPreviousConflictAction : NavigateAction, IVisibleAction
	{
		/// <summary>
		/// Same as the next-conflict action, but isNext = false, so it steps backward.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NavigateToPreviousConflictAction(TextCompareControl compareControl) : base(compareControl, false, true) { }

		protected override bool IsEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return CompareControl.IsPreviousConflictAvailable;
			}
		}

		#region IVisibleAction Members

		public bool Visible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return CompareControl.ShowMergeCommands;
			}
		}
		#endregion
	}

	/// <summary>
	/// Action for smart collapsing/expanding source and target editors to show only difference blocks.
	/// </summary>
	public class SmartCollapseAction : IAction
	{
		private readonly TextCompareControl _compareControl;

		/// <summary>
		/// Initializes a new instance of the <see cref="SmartCollapseAction" /> class.
		/// </summary>
		/// <param name="compareControl">The compare control.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SmartCollapseAction(TextCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		/// <summary>
		/// Returns null when the unit's editor has no outlining support; callers treat null the
		/// same as an empty list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.Collections.Generic.IList<ICollapsableRegion> GetCollapsableRegions(CompareUnit unit)
		{
			ICollapsableEditor collapsableEditor = unit.Editor as ICollapsableEditor;
			if (collapsableEditor == null)
				return null;
			return collapsableEditor.GetCollapsableRegions();
		}

		/// <summary>
		/// Collapses each multi-line region that does not overlap a modified navigate scope and
		/// expands each region that does. It returns true only if at least one region changed
		/// state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CollapseUnit(CompareUnit unit)
		{
			System.Collections.Generic.IList<ICollapsableRegion> regions = GetCollapsableRegions(unit);
			if (regions == null || regions.Count == 0)
				return false;
			System.Collections.Generic.List<CompareUnit.CompareNavigateHelper.NavigateScope> scopes = unit.NavigateHelper.NavigateScopes;
			System.Collections.Generic.List<ICollapsableRegion> sortedRegions = new System.Collections.Generic.List<ICollapsableRegion>(regions);
			// Sorting by top line lets the scope cursor below move only forward across all
			// regions.
			sortedRegions.Sort(CompareRegions);
			int currentScope = 0;
			bool isCompound = false;
			_compareControl.DrawManager.BeginUpdate();
			try
			{
				foreach (ICollapsableRegion region in sortedRegions)
				{
					// A scope that ends above this region's top also ends above every later
					// region's top, so it is skipped for good.
					while (currentScope < scopes.Count && scopes[currentScope].Scope.EndLine < region.Span.Top)
						currentScope++;
					// Single-line regions (bottom equal to top) are never collapsed; if one is
					// collapsed, it gets expanded.
					bool shouldCollapse = region.Span.Bottom > region.Span.Top;
					if (shouldCollapse)
					{
						for (int j = currentScope; j < scopes.Count; j++)
						{
							// This early exit relies on later scopes starting no earlier than this
							// one.
							if (scopes[j].Scope.StartLine > region.Span.Bottom)
								break;
							if (scopes[j].IsModified)
							{
								int lastLine = scopes[j].Scope.EndLine;
								// A single-line scope has its end pulled back by one. For scope
								// 10..11, lastLine becomes 10, so a region whose top is 10 fails
								// Top < lastLine and can still collapse.
								if (scopes[j].IsSingleLine)
									lastLine--;
								if (region.Span.Bottom >= scopes[j].Scope.StartLine && region.Span.Top < lastLine)
								{
									shouldCollapse = false;
									break;
								}
							}
						}
					}
					// Only regions whose state actually changes are touched, and the compound
					// action opens lazily at the first change, so a run with nothing to do opens
					// none.
					if (region.IsCollapsed != shouldCollapse)
					{
						if (!isCompound)
						{
							isCompound = true;
							((ITextEditor)unit.Editor).StartCompoundAction("Smart Collapse");
						}
						region.IsCollapsed = shouldCollapse; 
					}
				}
			}
			finally
			{
				// The nested finally makes EndUpdate run even if FinishCompoundAction throws.
				try
				{
					if (isCompound)
						((ITextEditor)unit.Editor).FinishCompoundAction();
				}
				finally
				{
					_compareControl.DrawManager.EndUpdate();
				}
			}
			if (isCompound) // Если ничего не скрылось - то и изменений на экране вроде как нету
			{
				// The refresh is issued only after the update bracket has closed.
				_compareControl.DrawManager.Refresh(unit, true);
			}
			return isCompound;
		}

		/// <summary>
		/// Expands every collapsed region in the editor's own order, because no overlap test is
		/// needed. It returns true only if something was expanded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ExpandUnit(CompareUnit unit)
		{
			System.Collections.Generic.IList<ICollapsableRegion> regions = GetCollapsableRegions(unit);
			if (regions == null || regions.Count == 0)
				return false;
			bool result = false;
			_compareControl.DrawManager.BeginUpdate(true);
			try
			{
				foreach (ICollapsableRegion region in regions)
				{
					if (region.IsCollapsed)
					{
						if (!result)
						{
							result = true;
							((ITextEditor)unit.Editor).StartCompoundAction("Smart Expand");
						}
						region.IsCollapsed = false;
					}
				}
			}
			finally
			{
				try
				{
					if (result)
						((ITextEditor)unit.Editor).FinishCompoundAction();
				}
				finally
				{
					_compareControl.DrawManager.EndUpdate();
				}
			}
			if (result) // Если ничего не раскрылось - то и изменений на экране вроде как нету
			{
				_compareControl.DrawManager.Refresh(unit, true);
			}
			return result;
		}

		/// <summary>
		/// Orders by top line, then by bottom line when tops are equal, so (5,8) sorts before
		/// (5,20).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int CompareRegions(ICollapsableRegion a, ICollapsableRegion b)
		{
			if (a.Span.Top != b.Span.Top)
				return a.Span.Top.CompareTo(b.Span.Top);
			return a.Span.Bottom.CompareTo(b.Span.Bottom);
		}

		/// <summary>
		/// Runs the action on every visible unit with no short-circuit, because &amp;= on bool
		/// evaluates both sides. It returns true only if every call returned true, and it also
		/// returns true when there are no visible units.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ProcessChanges(Predicate<CompareUnit> action)
		{
			bool result = true;
			foreach (CompareUnit unit in _compareControl.UnitsContainer.VisibleUnits)
			{
				result &= action(unit);
			}
			return result;
		}
	
		/// <summary>
		/// Gets a value indicating whether action is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public bool Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Disabled while outlining is off; otherwise enabled as soon as one visible unit's
				// editor supports collapsing.
				if (!_compareControl.Options.UseOutlining)
					return false;
				foreach (CompareUnit unit in _compareControl.UnitsContainer.VisibleUnits)
				{
					ICollapsableEditor collapsableEditor = unit.Editor as ICollapsableEditor;
					if (collapsableEditor != null)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Expand Code Differences";
			}
		}

		/// <summary>
		/// Executes an action for the whole file.
		/// </summary>
		/// <param name="args">The args.</param>
		/// <returns>true if operation was performed.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool Execute(params object[] args)
		{
			// The mode comes only from a single SmartCollapseBehavior argument; no arguments,
			// extra arguments or a wrong type all mean Auto.
			SmartCollapseBehavior behavior = args.Length == 1 && args[0] is SmartCollapseBehavior ? (SmartCollapseBehavior)args[0] : SmartCollapseBehavior.Auto;
			_compareControl.BeginUpdate();
			try
			{
				bool anyChanges = false;
				switch (behavior)
				{
					case SmartCollapseBehavior.Collapse:
						// Collapse proceeds only when every visible unit has a non-empty region
						// list, and then anyChanges is true only if every unit changed something.
						if (ProcessChanges(unit => { ICollapsableEditor editor = unit.Editor as ICollapsableEditor; if (editor == null) return false; var regions = editor.GetCollapsableRegions(); return regions != null && regions.Count > 0; }))
						{
							anyChanges = ProcessChanges(CollapseUnit);
						}
						break;
					case SmartCollapseBehavior.Expand:
						// anyChanges is true only if every visible unit expanded at least one
						// region.
						anyChanges = ProcessChanges(ExpandUnit);
						break;
					case SmartCollapseBehavior.Auto:
						// Auto collapses each unit and ORs the results, so any single change
						// counts; if nothing changed, everything is expanded instead, which makes
						// repeated calls toggle.
						foreach (CompareUnit visibleUnit in _compareControl.UnitsContainer.VisibleUnits)
							anyChanges |= CollapseUnit(visibleUnit);
						if(!anyChanges)
							anyChanges = ProcessChanges(ExpandUnit);
						break;
				}
				// After any change, the caret position is re-applied through the navigate helper
				// so the active view lands on it again.
				if (anyChanges && _compareControl.ActiveUnit != null && _compareControl.ActiveUnit.Editor != null)
				{
					System.Drawing.Point carretPosition = ((ITextEditor)_compareControl.ActiveUnit.Editor).CaretPosition;
					_compareControl.ActiveUnit.NavigateHelper.GoTo(carretPosition.Y, carretPosition.X);
				}
				return true;
			}
			finally
			{
				// EndUpdate in the finally block pairs with BeginUpdate even when collapsing
				// throws.
				_compareControl.EndUpdate();
			}
		}

	}
}
