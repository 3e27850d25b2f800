/*
 * Merges one difference block, or the current selection, between compare panes, with the direction
 * and SyncMode fixed by the subclass. Enabled and the zero- or one-argument path of Execute derive
 * their target from GetMergeInfo; two or more arguments supply the unit and block directly.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;
using SelectionUtilities;

namespace Devart.Shell.TextCompare
{
	public abstract class MergeBlockAction : MergeAction, IAction
	{
		private readonly SyncMode _syncMode;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MergeBlockAction(TextCompareControl compareControl, bool toTheRight, SyncMode syncMode)
			: base(compareControl, toTheRight)
		{
			_syncMode = syncMode;
		}

		public override bool Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				CompareUnit mergeUnit;
				IComparedBlockResult mergeResult;
				bool selectionAvaliable, hasDifference;
				GetMergeInfo(out mergeUnit, out mergeResult, out hasDifference, out selectionAvaliable);
				// Enabled with a merge unit plus either a selection or a changed block at the
				// caret.
				return mergeUnit != null && (selectionAvaliable || mergeResult != null && mergeResult.State != ComparisonState.NoChanges);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Execute(params object[] args)
		{
			SyncMode syncMode = _syncMode;
			CompareUnit currentUnit = _compareControl.ActiveUnit;
			// With zero or one argument, the target comes from the active unit and caret, and any
			// argument is ignored.
			if (args.Length <= 1)
			{
				CompareUnit mergeUnit;
				IComparedBlockResult mergeResult;
				bool selectionAvaliable, hasDifference;
				GetMergeInfo(out mergeUnit, out mergeResult, out hasDifference, out selectionAvaliable);
				// A selection takes priority: the Selection flag is added and the block result
				// dropped, so SyncText merges the selected text.
				if (selectionAvaliable)
				{
					syncMode |= SyncMode.Selection;
					mergeResult = null;
				}
				_compareControl.SyncText(mergeUnit, _toTheRight, syncMode, mergeResult, false);
				return true;
			}
			else
			{
				CompareUnit mergeUnit = args[0] as CompareUnit;
				IComparedBlockResult mergeResult = args[1] as IComparedBlockResult;
				bool selectionAvaliable = false;
				// Arguments of the wrong type become null; a selection is checked only when no
				// block was passed.
				if (mergeResult == null && mergeUnit != null)
				{
					selectionAvaliable = SelectionHelper.HasActiveSelection(mergeUnit);
				}
				if (selectionAvaliable)
				{
					syncMode |= SyncMode.Selection;
					mergeResult = null;
				}
				// The last argument is always true in this branch, because args.Length > 1 here.
				_compareControl.SyncText(mergeUnit, _toTheRight, syncMode, mergeResult, (args.Length > 1));
				return true;
			}
		}
	}
}
