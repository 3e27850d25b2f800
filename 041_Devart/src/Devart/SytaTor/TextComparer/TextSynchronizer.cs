/*
 * Copies text between two compare units so that chosen differences become equal, and keeps the
 * destination unit's comparison results aligned with the edited lines. Synchronize picks source
 * and destination through the control's UnitsMapping and hands off to SynchronizeSelection or
 * SynchronizeBlock. Both end in ReplaceLines, which edits the destination editor, and ShiftBlocks
 * then moves the destination's block lists by the line difference from CalculateShift. Paired
 * blocks in two units are found through one shared result object, which GetBlockByResult looks up
 * on each side. Whole-text copies reset both sides to one Equal block.
 */
using System;
using System.Collections.Generic;
using Devart.Common;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
    internal sealed class TextSynchronizer : ITextSynchronizer
    {
        /// <summary>
        /// Owner control that supplies the unit mapping, update suspension and the active unit.
        /// </summary>
        private readonly TextCompareControl control;

        public TextSynchronizer(TextCompareControl control)
        {
            this.control = control;
        }

        public void Synchronize(CompareUnit emitterUnit, bool toRight, IComparedBlockResult blockResult, SyncMode mode, bool activate)
        {
            if (emitterUnit == null)
            {
                throw new ArgumentNullException("emitterUnit");
            }

            CompareUnit destinationUnit = this.control.UnitsMapping.GetDestinationUnit(emitterUnit, toRight);
            // The Selection flag only selects the selection path, so it is stripped and the
            // remaining mode can be compared with single values.
            bool selectionOnly = (mode & SyncMode.Selection) != SyncMode.None;
            mode &= ~SyncMode.Selection;

            // Remove deletes from the unit the call came from: the roles are swapped so that this
            // unit becomes the destination and the unit on the other side becomes the source. With
            // no block and no unit in the requested direction, the opposite direction is tried.
            if (mode == SyncMode.Remove)
            {
                if (blockResult == null && destinationUnit == null)
                {
                    toRight = !toRight;
                }

                destinationUnit = this.control.UnitsMapping.GetDestinationUnit(emitterUnit, toRight);
                CompareUnit swapUnit = emitterUnit;
                emitterUnit = destinationUnit;
                destinationUnit = swapUnit;
            }

            // After the Remove swap the destination is the emitter already checked for null, so
            // this return only happens in the other modes when no unit lies in that direction.
            if (destinationUnit == null)
            {
                return;
            }

            if (selectionOnly)
            {
                this.SynchronizeSelection(emitterUnit, destinationUnit, mode, activate);
                return;
            }

            if (blockResult == null)
            {
                // Both branches read the caret of the unit the call came from, because after the
                // Remove swap that unit is destinationUnit.
                blockResult = ((mode != SyncMode.Remove) ? this.GetBlockResultAtCaret(emitterUnit, toRight) : this.GetBlockResultAtCaret(destinationUnit, toRight));
            }

            if (blockResult != null)
            {
                this.SynchronizeBlock(emitterUnit, destinationUnit, blockResult, mode, activate);
            }
        }

        public void SynchronizeAll(CompareUnit emitterUnit, bool toRight)
        {
            CompareUnit destinationUnit = this.control.UnitsMapping.GetDestinationUnit(emitterUnit, toRight);
            if (emitterUnit == null || destinationUnit == null)
            {
                return;
            }

            this.GetResultsContainers(emitterUnit, destinationUnit, out var sourceContainer, out var destinationContainer, out var _);
            this.CopyWholeText(emitterUnit, destinationUnit, sourceContainer, destinationContainer);
        }

        private void CopyWholeText(CompareUnit source, CompareUnit destination, ResultsContainer sourceContainer, ResultsContainer destinationContainer, bool goToCaret = true)
        {
            // Replaces text from the start of the first line to the end of the last line; when the
            // editor rejects the edit, the results are left untouched.
            if (!destination.Editor.ReplaceText(new System.Drawing.Point(0, 0), 
                    new System.Drawing.Point(destination.Editor.GetLineLength(destination.Editor.LinesCount - 1), destination.Editor.LinesCount - 1), source.Editor.Text))
            {
                return;
            }

            sourceContainer.Clear();
            destinationContainer.Clear();
            ComparedBlockResult comparedBlockResult = new ComparedBlockResult(ComparisonState.Equal);
            // The scope is end-exclusive and covers every line. For example, 10 lines give scope 0..10.
            BlockScope scope = new BlockScope(0, source.Editor.LinesCount);
            // Both sides get the same new Equal result instance, which keeps the two blocks
            // paired.
            sourceContainer.Results.Add(new ComparedBlock(scope, comparedBlockResult));
            destinationContainer.Results.Add(new ComparedBlock(scope, comparedBlockResult));
            source.Editor.ResetSelection();
            if (goToCaret)
            {
                destination.GoTo(source.Editor.CaretPosition.Y);
            }
        }

        private void SynchronizeSelection(CompareUnit source, CompareUnit destination, SyncMode mode, bool activate)
        {
            // Remove reads the lines selected in destination, which after the swap in Synchronize
            // is the unit the call came from.
            mode &= ~SyncMode.Selection;
            int begin;
            int end;

            if (mode == SyncMode.Remove)
            {
                SelectionHelper.GetSelectedLines(destination, out begin, out end);
            }
            else
            {
                SelectionHelper.GetSelectedLines(source, out begin, out end);
            }

            if (begin == -1 || end == -1)
            {
                return;
            }

            this.GetResultsContainers(source, destination, out var sourceContainer, out var destinationContainer, out var otherContainer);
            List<IComparedBlock> list = null;
            bool allSelected = SelectionHelper.IsAllSelected(source);
            // Remove, InsertBefore and InsertAfter make one edit for the whole selected range, and
            // any other mode except None returns without an edit; None replaces each changed block
            // separately.
            if (mode != SyncMode.None)
            {
                IBlockScope srcBlockScope;
                IBlockScope dstBlockScope;
                if (mode == SyncMode.Remove)
                {
                    dstBlockScope = new BlockScope(begin, end);
                    srcBlockScope = BlockScope.Empty;
                }
                else
                {
                    // Passing takeFirst makes GetChangedBlocks fall back to the first or last
                    // block of the range when none is changed, so an insert still has an anchor
                    // block.
                    list = this.GetChangedBlocks(sourceContainer, begin, end, mode == SyncMode.InsertBefore);
                    if (list.Count == 0)
                    {
                        return;
                    }

                    IComparedBlock firstBlock = list[0];
                    IComparedBlock lastBlock = list[list.Count - 1];
                    // Clips the selection, made end-exclusive as end + 1, to the lines of the
                    // changed blocks; for example, selection 3..7 with blocks spanning 2..10 gives
                    // 3..8.
                    srcBlockScope = new BlockScope(Math.Max(begin, firstBlock.Scope.StartLine), Math.Min(end + 1, lastBlock.Scope.EndLine));
                    if (mode == SyncMode.InsertBefore)
                    {
                        IComparedBlock firstDestinationBlock = destinationContainer.Results.GetBlockByResult(firstBlock.Result);
                        if (firstDestinationBlock == null)
                        {
                            return;
                        }

                        // A zero-length scope at the start of the paired destination block inserts
                        // before that block and replaces nothing.
                        dstBlockScope = new BlockScope(firstDestinationBlock.Scope.StartLine, firstDestinationBlock.Scope.StartLine);
                    }
                    else if (mode == SyncMode.InsertAfter)
                    {
                        IComparedBlock lastDestinationBlock = destinationContainer.Results.GetBlockByResult(lastBlock.Result);
                        if (lastDestinationBlock == null)
                        {
                            return;
                        }

                        dstBlockScope = new BlockScope(lastDestinationBlock.Scope.EndLine, lastDestinationBlock.Scope.EndLine);
                    }
                    else
                    {
                        return;
                    }
                }

                // The shift is computed from the scopes as they are before the edit, and blocks
                // move only when the edit succeeded.
                this.CalculateShift(srcBlockScope, dstBlockScope, out var linesShift, out var linesCount);
                if (this.ReplaceLines(source, destination, srcBlockScope, dstBlockScope, mode, activate))
                {
                    this.ShiftBlocks(destinationContainer, otherContainer, linesShift, linesCount);
                }

                return;
            }

            list = this.GetChangedBlocks(sourceContainer, begin, end);
            if (list.Count == 0 && !allSelected)
            {
                source.Editor.ResetSelection();
                return;
            }

            // Comparison and drawing are suspended and the edits are grouped as one compound
            // action; the finally block undoes these in reverse order, also on the early return.
            this.control.SuspendComparison();
            this.control.DrawManager.BeginUpdate(true);
            destination.Editor.StartCompoundAction("Replace Selected");
            try
            {
                if (allSelected)
                {
                    // activate is passed as goToCaret, so the destination follows the source caret
                    // only when it is to be activated.
                    this.CopyWholeText(source, destination, sourceContainer, destinationContainer, activate);
                    return;
                }

                if (list.Count > 0)
                {
                    foreach (IComparedBlock item in list)
                    {
                        // Replace is not None, so SynchronizeBlock moves blocks but does not mark
                        // the pairs Equal. Blocks are looked up by result, so each pass sees
                        // destination scopes already shifted by the passes before it.
                        this.SynchronizeBlock(source, destination, item.Result, SyncMode.Replace, activate);
                    }
                }

                source.Editor.ResetSelection();
            }
            finally
            {
                destination.Editor.FinishCompoundAction();
                this.control.DrawManager.EndUpdate();
                this.control.ResumeComparison();
            }
        }

        private void GetResultsContainers(CompareUnit source, CompareUnit destination, out ResultsContainer sourceContainer, out ResultsContainer destinationContainer, out ResultsContainer otherContainer)
        {
            // Picks, on each unit, the container on the side that GetDirection reports for the
            // pair; otherContainer is the destination's opposite side, which is shifted as well
            // because the destination's lines move.
            this.control.UnitsMapping.GetDirection(source, destination, out var sourceToRight, out var destinationToRight);
            sourceContainer = (sourceToRight ? source.RightResultsContainer : source.LeftResultsContainer);
            if (destinationToRight)
            {
                destinationContainer = destination.RightResultsContainer;
                otherContainer = destination.LeftResultsContainer;
            }
            else
            {
                destinationContainer = destination.LeftResultsContainer;
                otherContainer = destination.RightResultsContainer;
            }
        }

        private void CalculateShift(IBlockScope sourceScope, IBlockScope destinationScope, out int linesShift, out int linesCount)
        {
            // linesCount is the number of lines the destination gains (negative when it loses
            // lines), and linesShift is the end line of the replaced range after the edit; for
            // example, source 3..8 and destination 10..12 give linesCount 3 and linesShift 15.
            linesShift = destinationScope.EndLine;
            linesCount = sourceScope.EndLine - sourceScope.StartLine - (destinationScope.EndLine - destinationScope.StartLine);
            linesShift += linesCount;
        }

        private void ShiftBlocks(ResultsContainer first, ResultsContainer second, int linesShift, int linesCount)
        {
            // Results and MoveResults of both destination containers are adjusted, since each of
            // them indexes the destination's lines.
            first.Results.ModifyBlocks(linesShift, linesCount);
            first.MoveResults.ModifyBlocks(linesShift, linesCount);
            second.Results.ModifyBlocks(linesShift, linesCount);
            second.MoveResults.ModifyBlocks(linesShift, linesCount);
        }

        private List<IComparedBlock> GetChangedBlocks(ResultsContainer container, int startLine, int endLine, bool? takeFirst = null)
        {
            IComparedBlocks results = container.Results;
            // Only blocks from the one holding startLine to the one holding endLine are scanned;
            // an inverted index pair yields an empty list.
            int startIndex = results.GetBlockIndexByLine(startLine);
            int endIndex = results.GetBlockIndexByLine(endLine);
            List<IComparedBlock> list = new List<IComparedBlock>();
            if (endIndex >= startIndex)
            {
                for (int i = startIndex; i <= endIndex; i++)
                {
                    IComparedBlock comparedBlock = results[i];
                    if (this.IsChanged(comparedBlock.Result))
                    {
                        list.Add(comparedBlock);
                    }
                }

                if (takeFirst.HasValue && list.Count == 0)
                {
                    // takeFirst true takes the range's first block, and false takes its last.
                    list.Add(results[takeFirst ?? false ? startIndex : endIndex]);
                }
            }

            return list;
        }

        private void SynchronizeBlock(CompareUnit source, CompareUnit destination, IComparedBlockResult blockResult, SyncMode mode, bool activate)
        {
            this.GetResultsContainers(source, destination, out var sourceContainer, out var destinationContainer, out var otherContainer);
            IComparedBlocks results = destinationContainer.Results;
            IComparedBlocks moveResults = destinationContainer.MoveResults;
            IComparedBlock destinationBlock = results.GetBlockByResult(blockResult);
            // Equal or unpaired destination blocks need no copying.
            if (destinationBlock == null || destinationBlock.Result.State == ComparisonState.Equal)
            {
                return;
            }

            // SwitchTrack(false) in the finally block runs even when the edit throws.
            destination.SwitchTrack(true);
            try
            {
                IBlockScope destinationScope = destinationBlock.Scope;
                IComparedBlock sourceBlock = null;
                IBlockScope sourceScope;
                if (mode != SyncMode.Remove)
                {
                    // Insert modes collapse the destination scope to a zero-length point at its
                    // start or end, so the source lines are added and nothing in the destination
                    // is replaced.
                    if (mode == SyncMode.InsertBefore)
                    {
                        destinationScope = new BlockScope(destinationScope.StartLine, destinationScope.StartLine);
                    }
                    else if (mode == SyncMode.InsertAfter)
                    {
                        destinationScope = new BlockScope(destinationScope.EndLine, destinationScope.EndLine);
                    }

                    sourceBlock = sourceContainer.Results.GetBlockByResult(blockResult);
                    sourceScope = sourceBlock.Scope;
                }
                else
                {
                    // Remove copies nothing, so the destination block's lines are deleted.
                    sourceScope = BlockScope.Empty;
                }

                this.CalculateShift(sourceScope, destinationScope, out var linesShift, out var linesCount);
                if (this.ReplaceLines(source, destination, sourceScope, destinationScope, mode, activate))
                {
                    // Only None marks the pair as synced: both blocks get one new shared Equal
                    // result, so they stay paired, and cached drawing data is reset.
                    if (mode == SyncMode.None)
                    {
                        ComparedBlockResult newResult = new ComparedBlockResult(ComparisonState.Equal);
                        this.ReplaceBlockResult(sourceContainer.Results, sourceBlock, newResult);
                        this.ReplaceBlockResult(results, destinationBlock, newResult);
                        source.ResetDrawInfoCache();
                        destination.ResetDrawInfoCache();
                    }

                    this.ShiftBlocks(destinationContainer, otherContainer, linesShift, linesCount);
                }
            }
            finally
            {
                destination.SwitchTrack(false);
            }
        }

        private void ReplaceBlockResult(IComparedBlocks blocks, IComparedBlock block, ComparedBlockResult newResult)
        {
            // Detailed blocks also hold per-line sub-results, which are set to Equal before the
            // block is swapped for a plain one at the same index.
            if (block is DetailedComparedBlock detailedBlock)
            {
                for (int line = block.Scope.StartLine; line < block.Scope.EndLine; line++)
                {
                    for (int count = detailedBlock.GetLineResults().GetCount(line), i = 0; i < count; i++)
                    {
                        detailedBlock.GetLineResults().SetState(line, i, ComparisonState.Equal);
                    }
                }
            }

            IComparedBlock value = new ComparedBlock(block.Scope, newResult);
            blocks[blocks.IndexOf(block)] = value;
        }

        private string GetNewLine(ITextEditor editor)
        {
            // The line ending is detected from the first line's text, which includes its
            // terminator unless it is the only line; an editor with no lines yields null.
            return (editor.LinesCount == 0) 
                ? null : EncodingHelper.GetNewLine(this.GetLinesText(editor, 0, 1), false);
        }

        private bool ReplaceLines(CompareUnit source, CompareUnit destination, IBlockScope sourceScope, IBlockScope destinationScope, SyncMode mode, bool activate)
        {
            ITextEditor sourceEditor = source.Editor;
            ITextEditor destinationEditor = destination.Editor;
            int sourceLastLine = sourceEditor.LinesCount - 1;
            int destinationLastLine = destinationEditor.LinesCount - 1;
            string text = string.Empty;
            // Remove replaces the destination lines with empty text, and an empty destination
            // scope leaves nothing to delete.
            if (mode == SyncMode.Remove)
            {
                if (destinationScope.IsEmpty)
                {
                    return true;
                }

                sourceScope = BlockScope.Empty;
            }
            else if (!sourceScope.IsEmpty)
            {
                text = this.GetLinesText(sourceEditor, sourceScope.StartLine, sourceScope.EndLine);
            }

            string newLineText = "\r\n";
            string newLine = this.GetNewLine(destinationEditor);
            string newLine2 = this.GetNewLine(sourceEditor);
            // Copied text takes the destination's line ending when both editors have lines and
            // their endings differ; for example, with LF in the source and CRLF in the
            // destination, "a\nb\n" becomes "a\rb\r" and then "a\r\nb\r\n". An editor without
            // lines takes the other's ending, and CRLF is used when both are empty.
            if (newLine != null)
            {
                newLineText = newLine;
                if (newLine2 != null && newLine2 != newLine)
                {
                    text = text.Replace("\r\n", "\r");
                    text = text.Replace("\n", "\r");
                    text = text.Replace("\r", newLine);
                }
            }
            else if (newLine2 != null)
            {
                newLineText = newLine2;
            }

            // Keeps the destination range and puts the copied text after it for InsertAfter or
            // before it for InsertBefore; a piece taken from the end of its editor has no final
            // line break, so one is added where it would otherwise run into the next piece.
            if ((mode == SyncMode.InsertAfter || mode == SyncMode.InsertBefore) && !destinationScope.IsEmpty)
            {
                if (sourceScope.IsEmpty)
                {
                    return true;
                }

                string destinationText = this.GetLinesText(destinationEditor, destinationScope.StartLine, destinationScope.EndLine);
                string head;
                string tail;
                if (mode == SyncMode.InsertAfter)
                {
                    head = destinationText;
                    tail = text;
                    if (destinationScope.EndLine > destinationLastLine)
                    {
                        head += newLineText;
                    }
                    else if (sourceScope.EndLine > sourceLastLine)
                    {
                        tail += newLineText;
                    }
                }
                else
                {
                    head = text;
                    if (sourceScope.EndLine > sourceLastLine)
                    {
                        head += newLineText;
                    }

                    tail = destinationText;
                }

                text = head + tail;
            }
            else if (sourceScope.EndLine > sourceLastLine && destinationScope.EndLine <= destinationLastLine)
            {
                text += newLineText;
            }

            // When the destination range reaches the end of the document but the source text ends
            // with a line break, one trailing CR, LF or CRLF is removed so that no extra empty
            // last line appears.
            if (destinationScope.EndLine > destinationLastLine && sourceScope.EndLine <= sourceLastLine && text.Length > 0)
            {
                int trimLength = 0;
                if (text[text.Length - 1] == '\r')
                {
                    trimLength = 1;
                }
                else if (text[text.Length - 1] == '\n')
                {
                    trimLength = 1;
                    if (text.Length > 1 && text[text.Length - 2] == '\r')
                    {
                        trimLength = 2;
                    }
                }

                if (trimLength > 0)
                {
                    text = text.Substring(0, text.Length - trimLength);
                }
            }

            this.control.BeginUpdate(true);
            try
            {
                bool result;
                // A start past the last line appends at the end, after a line break.
                if (destinationScope.StartLine > destinationLastLine)
                {
                    result = destinationEditor.AppendText(newLineText + text);
                }
                else if (destinationScope.EndLine > destinationLastLine)
                {
                    if (sourceScope.StartLine == sourceScope.EndLine && destinationScope.StartLine > 0)
                    {
                        destinationScope = new BlockScope(destinationScope.StartLine - 1, destinationScope.EndLine);
                        result = destinationEditor.ReplaceText(new System.Drawing.Point(destinationEditor.GetLineLength(destinationScope.StartLine), destinationScope.StartLine), new System.Drawing.Point(destinationEditor.GetLineLength(destinationLastLine), destinationLastLine), text);
                    }
                    else
                    {
                        result = destinationEditor.ReplaceText(new System.Drawing.Point(0, destinationScope.StartLine), new System.Drawing.Point(destinationEditor.GetLineLength(destinationLastLine), destinationLastLine), text);
                    }
                }
                else
                {
                    // Otherwise whole lines are replaced, from column 0 of the start line to
                    // column 0 of the end-exclusive end line.
                    result = destinationEditor.ReplaceText(new System.Drawing.Point(0, destinationScope.StartLine), new System.Drawing.Point(0, destinationScope.EndLine), text);
                }

                // The caret goes to the start line, which for the widened deletion above is the
                // line before the deleted ones.
                destinationEditor.CaretPosition = new System.Drawing.Point(0, destinationScope.StartLine);
                if (activate && this.control.ActiveUnit.Editor != destinationEditor)
                {
                    destination.Activate();
                }

                return result;
            }
            finally
            {
                this.control.SwitchEditor(null);
                this.control.EndUpdate();
            }
        }

        private IComparedBlockResult GetBlockResultAtCaret(CompareUnit unit, bool toRight)
        {
            // toRight picks which of the unit's containers the block is looked up in; null is
            // returned when no block is found at the caret line.
            IComparedBlocks results = (!toRight) 
                ? unit.LeftResultsContainer.Results : unit.RightResultsContainer.Results;
            IComparedBlock comparedBlock = this.control.FindBlockByLine(results, unit.Editor.CaretPosition.Y, true);
            if (comparedBlock == null)
            {
                return null;
            }

            return comparedBlock.Result;
        }

        private bool IsChanged(IComparedBlockResult result)
        {
            // NotEqual, NetChange and ChangeLeft count as changed, and every other state does not.
            if (result.State != ComparisonState.NotEqual 
                && result.State != ComparisonState.NetChange)
            {
                return result.State == ComparisonState.ChangeLeft;
            }

            return true;
        }

        private string GetLinesText(ITextEditor editor, int startLine, int endLine)
        {
            TextSpan span;
            if (endLine == editor.LinesCount)
            {
                span = new TextSpan(0, startLine, editor.GetLineLength(endLine - 1), endLine - 1);
            }
            else
            {
                span = new TextSpan(0, startLine, 0, endLine);
            }

            return editor.GetSpanText(span);
        }
    }
}
