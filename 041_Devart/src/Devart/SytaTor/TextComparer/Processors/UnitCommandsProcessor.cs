/*
 * Copies text between neighbouring compare units of a text-comparison control and keeps each
 * unit's block lists in line with the edit. Synchronize finds the destination through
 * UnitsMapping. It then works on the selected lines, or on one compared block, which is found at
 * the caret when no result is given. SynchronizeAll overwrites the whole destination. Edits go
 * through ApplyText (or ReplaceAllText for whole texts), which writes the new text with the
 * destination's line endings; afterwards the destination's block lists are shifted by the change
 * in line count. Blocks in two units are paired by sharing one result object, which
 * GetBlockByResult looks up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Common;
using Devart.SytaTor.TextComparer;


namespace Devart.SytaTor.TextComparer.Processors
{
    internal sealed class UnitCommandsProcessor : IUnitCommandsProcessor
    {
        /// <summary>
        /// Supplies the UnitsMapping, editors and update methods that every operation here uses;
        /// set once by the constructor.
        /// </summary>
        private readonly TextCompareControl compareControl;

        public UnitCommandsProcessor( TextCompareControl control )
        {
            compareControl = control;
        }


        /// <summary>
        /// Syncs one compared block, or the selected lines when the Selection flag is set, from
        /// emitterUnit to its neighbour on the chosen side; a null result is replaced by the block
        /// under the caret.
        /// </summary>
        public void Synchronize( CompareUnit emitterUnit, bool toTheRight, IComparedBlockResult result, SyncMode syncMode, bool activateUnitAfter )
        {
            if( emitterUnit == null )
                throw new ArgumentNullException("emitterUnit");

            var destinationUnit = compareControl.UnitsMapping.GetDestinationUnit( emitterUnit, toTheRight );

            // The Selection bit is recorded and then stripped, so the remaining mode can be
            // compared with single values such as Remove.
            var syncSelectionSpecified = ( syncMode & SyncMode.Selection ) != 0;
            syncMode &= ~SyncMode.Selection;

            // Remove works the other way round: the neighbour becomes the source, and an empty
            // emitted block deletes lines in the unit that asked for the removal.
            if( syncMode == SyncMode.Remove )
            {
                // With no block given and no neighbour on the requested side, the other side is
                // used; for example, the right-most unit removing towards the right falls back to
                // its left neighbour.
                if( result == null && destinationUnit == null )
                    toTheRight = !toTheRight;

                destinationUnit = compareControl.UnitsMapping.GetDestinationUnit( emitterUnit, toTheRight );
                var buf = emitterUnit;
                emitterUnit = destinationUnit;
                destinationUnit = buf;
            }

            if( destinationUnit == null )
                return;

            if( syncSelectionSpecified )
            {
                SyncSelection( emitterUnit, destinationUnit, syncMode, activateUnitAfter );
                return;
            }

            if( result == null )
            {
                // After the Remove swap, the unit whose caret counts is destinationUnit, so the
                // block is looked up there.
                if( syncMode == SyncMode.Remove )
                    result = GetResultAtCaret( destinationUnit, toTheRight );
                else
                    result = GetResultAtCaret( emitterUnit, toTheRight );
            }

            // Stays null when no block is found at the caret, and then nothing is changed.
            if( result != null )
                SyncComparedBlock( emitterUnit, destinationUnit, result, syncMode, activateUnitAfter );
        }

        /// <summary>
        /// Replaces the neighbour's whole text with this unit's text; returns without effect when
        /// either unit is missing.
        /// </summary>
        public void SynchronizeAll( CompareUnit unit, bool toTheRight )
        {
            var destUnit = compareControl.UnitsMapping.GetDestinationUnit( unit, toTheRight );
            if( unit == null || destUnit == null )
                return;

            ResultsContainer resultsContainer, toResultsContainer, toResultsContainerNoLayout;
            GetResultsContainers( unit, destUnit, out resultsContainer, out toResultsContainer, out toResultsContainerNoLayout );

            ReplaceAllText( unit, destUnit, resultsContainer, toResultsContainer, true );
        }

        private void ReplaceAllText( 
            CompareUnit emitterUnit, 
            CompareUnit destinationUnit, 
            ResultsContainer emitterResultsContainer,
            ResultsContainer destinationResultsContainer,
            bool activateUnitAfter )
        {
            if( !destinationUnit.Editor.ReplaceText( new Point( 0, 0 ), new Point( destinationUnit.Editor.GetLineLength( destinationUnit.Editor.LinesCount - 1 ), destinationUnit.Editor.LinesCount - 1 ), emitterUnit.Editor.Text ) )
                return;

            // Both texts are now equal, so old results are dropped and each side gets one
            // unchanged block over all emitter lines, both sharing one result object; a 40-line
            // emitter gives block (0,40) on both sides.
            emitterResultsContainer.Clear();
            destinationResultsContainer.Clear();

            var result = new ComparedBlockResult( ComparisonState.None );
            var blockScope = new BlockScope( 0, emitterUnit.Editor.LinesCount );

            emitterResultsContainer.Results.Add( new ComparedBlock( blockScope, result ) );
            destinationResultsContainer.Results.Add( new ComparedBlock( blockScope, result ) );

            emitterUnit.Editor.ResetSelection();

            if( activateUnitAfter )
                destinationUnit.GoTo( emitterUnit.Editor.CaretPosition.Y );
        }

        /// <summary>
        /// Replace syncs each changed block touched by the selection one by one, while Remove and
        /// the insert modes make a single ApplyText call and shift the destination blocks once.
        /// </summary>
        private void SyncSelection( 
            CompareUnit emitterUnit, 
            CompareUnit destinationUnit, 
            SyncMode syncMode, 
            bool activateUnitAfter )
        {
            syncMode &= ~SyncMode.Selection;

            int selectionStart, selectionEnd;
            // In Remove mode the lines are deleted from destinationUnit, so its selection is read.
            if( syncMode == SyncMode.Remove )
                SelectionHelper.GetSelectedLines( destinationUnit, out selectionStart, out selectionEnd );
            else
                SelectionHelper.GetSelectedLines( emitterUnit, out selectionStart, out selectionEnd );

            if( selectionStart == -1 || selectionEnd == -1 )
                return;

            ResultsContainer resultsContainer, toResultsContainer, toResultsContainerNoLayout;
            GetResultsContainers( emitterUnit, destinationUnit, out resultsContainer, out toResultsContainer, out toResultsContainerNoLayout );

            List<IComparedBlock> comparedBlocks = null;

            if( syncMode != SyncMode.Replace )
            {
                IBlockScope destScopeToDelete, destModifiedBlockScope;

                if( syncMode == SyncMode.Remove )
                {
                    // Remove deletes the selected destination lines and inserts nothing; the end
                    // line is used exactly as GetSelectedLines returns it.
                    destModifiedBlockScope = new BlockScope( selectionStart, selectionEnd );
                    destScopeToDelete = BlockScope.Empty;
                }
                else
                {
                    // Only changed blocks are collected, but for an insert with none in range the
                    // block at the selection's first or last line is returned as an anchor.
                    comparedBlocks = GetComparedBlocks( resultsContainer, selectionStart, selectionEnd, syncMode == SyncMode.InsertBefore );
                    if( comparedBlocks.Count == 0 )
                        return;

                    var first = comparedBlocks.First();
                    var last = comparedBlocks.Last();

                    // The emitted lines are the selection clipped to the span of those blocks, the
                    // inclusive selection end becoming an exclusive end by +1; selection 4–6 with
                    // blocks spanning 3–9 gives scope (4,7).
                    destScopeToDelete = new BlockScope(
                        Math.Max( selectionStart, first.Scope.StartLine ),
                        Math.Min( selectionEnd + 1, last.Scope.EndLine ) );

                    if( syncMode == SyncMode.InsertBefore )
                    {
                        // The paired destination block is found through the shared result, and the
                        // text goes in as an empty scope at its start, so no destination line is
                        // overwritten.
                        var block = toResultsContainer.Results.GetBlockByResult( first.Result );
                        if( block == null )
                            return;

                        destModifiedBlockScope = new BlockScope( block.Scope.StartLine, block.Scope.StartLine );
                    }
                    else if( syncMode == SyncMode.InsertAfter )
                    {
                        var block = toResultsContainer.Results.GetBlockByResult( last.Result );
                        if( block == null )
                            return;// если был пустой, destBlock может не найтись

                        // For InsertAfter the empty scope sits at the paired block's end instead.
                        destModifiedBlockScope = new BlockScope( block.Scope.EndLine, block.Scope.EndLine );
                    }
                    else
                        return;
                }

                int destUpdatePositionStartLine, destUpdateOffset;

                GetUpdateOffsets( destScopeToDelete, destModifiedBlockScope, out destUpdatePositionStartLine, out destUpdateOffset );

                // Blocks are shifted only when the editor accepted the edit.
                if( ApplyText( emitterUnit, destinationUnit, destScopeToDelete, destModifiedBlockScope, syncMode, activateUnitAfter ) )
                    ModifyBlocks( toResultsContainer, toResultsContainerNoLayout, destUpdatePositionStartLine, destUpdateOffset );

                return;
            }

            // A selected final newline makes the whole text be copied instead of block by block.
            var hasOnlyTail = SelectionHelper.IsFinalNewLineSelected( emitterUnit );

            comparedBlocks = GetComparedBlocks( resultsContainer, selectionStart, selectionEnd );
            // With no changed block in the selection, the selection is dropped and no edit is
            // made.
            if( comparedBlocks.Count == 0 && !hasOnlyTail )
            {
                emitterUnit.Editor.ResetSelection();
                return;
            }

            // Comparison and drawing are paused and the replacements are grouped in one compound
            // editor action named Replace Selected; the finally block ends all three even when a
            // replacement throws or the whole-text path returns early.
            compareControl.SuspendComparison();
            compareControl.DrawManager.BeginUpdate(true);
            destinationUnit.Editor.StartCompoundAction( "Replace Selected" );
            try
            {
               
                if( hasOnlyTail )
                {
                    ReplaceAllText( emitterUnit, destinationUnit, resultsContainer, toResultsContainer, activateUnitAfter );
                    return;
                }

                if( comparedBlocks.Count > 0 && !hasOnlyTail )
                {
                    // Each block is looked up again by result inside SyncComparedBlock, so scopes
                    // shifted by earlier replacements are read afresh.
                    foreach( var comparedBlock in comparedBlocks )
                        SyncComparedBlock( emitterUnit, destinationUnit, comparedBlock.Result, SyncMode.Replace, activateUnitAfter );
                }

                emitterUnit.Editor.ResetSelection();
            }
            finally
            {
                destinationUnit.Editor.FinishCompoundAction();
                compareControl.DrawManager.EndUpdate();
                compareControl.ResumeComparison();
            }
        }

        /// <summary>
        /// Each unit's Right or Left list is chosen by the direction flag GetDirection gives for
        /// it; the destination's list on the other side is returned too, because moving destination
        /// lines moves blocks in both of its lists.
        /// </summary>
        private void GetResultsContainers( 
            CompareUnit firstUnit,
            CompareUnit secondUnit,
            out ResultsContainer emitterResultsContainer,
            out ResultsContainer destinationResultsContainer,
            out ResultsContainer destinationResultsContainerNoLayout )
        {
            bool firstToTheRight, secondToTheRight;
            compareControl.UnitsMapping.GetDirection( firstUnit, secondUnit, out firstToTheRight, out secondToTheRight );

            emitterResultsContainer = firstToTheRight ? firstUnit.RightResultsContainer : firstUnit.LeftResultsContainer;

            if( secondToTheRight )
            {
                destinationResultsContainer = secondUnit.RightResultsContainer;
                destinationResultsContainerNoLayout = secondUnit.LeftResultsContainer;
            }
            else
            {
                destinationResultsContainer = secondUnit.LeftResultsContainer;
                destinationResultsContainerNoLayout = secondUnit.RightResultsContainer;
            }
        }

        /// <summary>
        /// updateOffset is the emitted line count minus the replaced line count, and the start line
        /// is the replaced range's end moved by that amount; emitted (3,7) over destination (10,12)
        /// gives offset 4-2=2 and start 12+2=14.
        /// </summary>
        private void GetUpdateOffsets( IBlockScope removedScope, IBlockScope addedScope, out int updatePositionStartLine, out int updateOffset )
        {
            updatePositionStartLine = addedScope.EndLine;
            updateOffset = ( removedScope.EndLine - removedScope.StartLine ) - ( addedScope.EndLine - addedScope.StartLine );
            updatePositionStartLine = updatePositionStartLine + updateOffset;
        }

        /// <summary>
        /// Gives the same start line and line delta, in the order GetUpdateOffsets produces them,
        /// to both the results and the move results of both destination lists.
        /// </summary>
        private void ModifyBlocks( ResultsContainer toResultsContainer, ResultsContainer toResultsContainerNoLayout, int offset, int moveLines )
        {
            toResultsContainer.Results.ModifyBlocks( offset, moveLines );
            toResultsContainer.MoveResults.ModifyBlocks( offset, moveLines );

            toResultsContainerNoLayout.Results.ModifyBlocks( offset, moveLines );
            toResultsContainerNoLayout.MoveResults.ModifyBlocks( offset, moveLines );
        }

        /// <summary>
        /// Scans from the block holding startLine to the block holding endLine and keeps Deleted,
        /// Inserted and Modified blocks; if the second index is below the first, the list is empty.
        /// </summary>
        private List<IComparedBlock> GetComparedBlocks( ResultsContainer resultsContainer, int startLine, int endLine, bool? insertBefore = null )
        {
            var block1Index = resultsContainer.Results.GetBlockIndexByLine( startLine );
            var block2Index = resultsContainer.Results.GetBlockIndexByLine( endLine );

            var comparedBlocks = new List<IComparedBlock>();

            if( block2Index >= block1Index )
            {
                for( var i = block1Index; i <= block2Index; i++ )
                {
                    var comparedBlock = resultsContainer.Results[i];
                    if( IsChangedResult( comparedBlock.Result ) )
                        comparedBlocks.Add( comparedBlock );
                }

                // Inserts need an anchor even when only unchanged blocks are selected: the range's
                // first block for InsertBefore, its last otherwise; Replace passes null and gets
                // changed blocks only.
                if( insertBefore != null && comparedBlocks.Count == 0 )
                    comparedBlocks.Add( resultsContainer.Results[insertBefore.Value ? block1Index : block2Index] );
            }

            return comparedBlocks;
        }

        /// <summary>
        /// Copies, inserts or removes one block pair. Results that match no destination block, and
        /// unchanged (None) blocks, are skipped; the destination layout is locked for the edit and
        /// unlocked in finally.
        /// </summary>
        private void SyncComparedBlock( CompareUnit emitterUnit, CompareUnit destinationUnit, IComparedBlockResult comparedBlockResult, SyncMode syncMode, bool activateUnitAfter )
        {
            ResultsContainer emitterResultsContainer, destinationResultsContainer, destinationResultsContainerNoLayout;
            GetResultsContainers( emitterUnit, destinationUnit, out emitterResultsContainer, out destinationResultsContainer, out destinationResultsContainerNoLayout );

            var destinationComparedBlocks = destinationResultsContainer.Results;

            var comparedBlock = destinationComparedBlocks.GetBlockByResult( comparedBlockResult );
            if( comparedBlock == null || comparedBlock.Result.State == ComparisonState.None )
                return;

            destinationUnit.LockLayout( true );
            try
            {
                var destinationScope = comparedBlock.Scope;
                IBlockScope emitterBlockScope;
                IComparedBlock emitterBlock = null;
                // Remove inserts nothing, so the destination block is simply deleted; insert modes
                // shrink the destination scope to an empty point at its start or end, so the
                // emitter text is added without overwriting.
                if( syncMode == SyncMode.Remove )
                    emitterBlockScope = BlockScope.Empty;
                else
                {
                    if( syncMode == SyncMode.InsertBefore )
                        destinationScope = new BlockScope( destinationScope.StartLine, destinationScope.StartLine );
                    else if( syncMode == SyncMode.InsertAfter )
                        destinationScope = new BlockScope( destinationScope.EndLine, destinationScope.EndLine );

                    emitterBlock = emitterResultsContainer.Results.GetBlockByResult( comparedBlockResult );
                    emitterBlockScope = emitterBlock.Scope;
                }

                int destUpdatePositionStartLine, destOffset;
                GetUpdateOffsets( emitterBlockScope, destinationScope, out destUpdatePositionStartLine, out destOffset );

                if( ApplyText( emitterUnit, destinationUnit, emitterBlockScope, destinationScope, syncMode, activateUnitAfter ) )
                {
                    // After a replace both blocks hold the same text, so both are reset to one
                    // shared None result and both units recolour their unchanged blocks.
                    if( syncMode == SyncMode.Replace )
                    {
                        var emptyResult = new ComparedBlockResult( ComparisonState.None );
                        ResetBlock( emitterResultsContainer.Results, emitterBlock, emptyResult );
                        ResetBlock( destinationComparedBlocks, comparedBlock, emptyResult );

                        emitterUnit.UpdateNoneBlockColor();
                        destinationUnit.UpdateNoneBlockColor();
                    }

                    // The destination lists are then shifted by the delta worked out from the
                    // scopes before the edit.
                    ModifyBlocks( destinationResultsContainer, destinationResultsContainerNoLayout, destUpdatePositionStartLine, destOffset );
                }
            }
            finally
            {
                destinationUnit.LockLayout( false );
            }
        }

        /// <summary>
        /// For word-level blocks, every word on lines StartLine up to but not including EndLine is
        /// set to None first; the block is then swapped, at its index, for a plain ComparedBlock
        /// with the same scope and the new result.
        /// </summary>
        private void ResetBlock( IComparedBlocks comparedBlocks, IComparedBlock block, ComparedBlockResult newResult )
        {
            var wordBlock = block as WordComparedBlock;
            if( wordBlock != null )
            {
                for( var line = block.Scope.StartLine; line < block.Scope.EndLine; line++ )
                {
                    var wordCount = wordBlock.GetWordResults().GetWordCount( line );
                    for( var wordIndex = 0; wordIndex < wordCount; wordIndex++ )
                        wordBlock.GetWordResults().SetWordState( line, wordIndex, ComparisonState.None );
                }
            }

            var newBlock = new ComparedBlock( block.Scope, newResult );

            comparedBlocks[comparedBlocks.IndexOf( block )] = newBlock;
        }

        private string GetNewLine( ITextEditor editor )
        {
            if( editor.LinesCount == 0 )
                return null;

            return EncodingHelper.GetNewLine( GetLinesText( editor, 0, 1 ), false );
        }

        /// <summary>
        /// Writes the emitter lines of emittedBlock over destBlock and returns whether the editor
        /// accepted the edit. An EndLine past the last line index means the range reaches the
        /// document end, whose text from GetLinesText has no trailing terminator, so one is added
        /// or trimmed to keep lines apart.
        /// </summary>
        private bool ApplyText( CompareUnit emitterUnit, CompareUnit destinationUnit, IBlockScope emittedBlock, IBlockScope destBlock, SyncMode syncMode, bool activateUnitAfter )
        {
            var source = emitterUnit.Editor;
            var dest = destinationUnit.Editor;

            var sourceLastLine = source.LinesCount - 1;
            var destLastLine = dest.LinesCount - 1;

            string text = string.Empty;

            if( syncMode == SyncMode.Remove )
            {
                // There is nothing to delete for an empty destination scope, so it reports
                // success.
                if( destBlock.IsEmpty )
                    return true;

                emittedBlock = BlockScope.Empty;
            }
            else if( !emittedBlock.IsEmpty )
                text = GetLinesText( source, emittedBlock.StartLine, emittedBlock.EndLine );

            // "\r\n" is used only when both editors are empty; otherwise the destination's
            // terminator wins, then the source's.
            var newLine = "\r\n";
            var destNewLine = GetNewLine( dest );
            var sourceNewLine = GetNewLine( source );

            if( destNewLine != null ) // если destination/target документ не пустой
            {
                newLine = destNewLine;
                if( sourceNewLine != null && sourceNewLine != destNewLine ) // если source документ не пустой и их EOL-ы не совпадают
                {
                    // в source может быть смешанный Eol
                    text = text.Replace( "\r\n", "\r" );
                    // Because \r\n was first folded to \r, each break is now one \r and becomes
                    // exactly one destNewLine; a\r\nb\n with destination \n becomes a\rb\n, then
                    // a\rb\r, then a\nb\n.
                    text = text.Replace( "\n", "\r" );
                    text = text.Replace( "\r", destNewLine );
                }
            }
            else if( sourceNewLine != null ) // если destination/target документ пустой
                newLine = sourceNewLine;

            // For inserts into a non-empty destination range, the destination text and the emitted
            // text are joined and written back over that range.
            if( ( syncMode == SyncMode.InsertAfter || syncMode == SyncMode.InsertBefore ) && !destBlock.IsEmpty )
            {
                // With nothing to insert, it succeeds without editing.
                if( emittedBlock.IsEmpty )
                    return true;

                var destText = GetLinesText( dest, destBlock.StartLine, destBlock.EndLine );
                string text1, text2;
                if( syncMode == SyncMode.InsertAfter )
                {
                    text1 = destText;
                    text2 = text;
                    // A destination part that reaches its document end gets the terminator between
                    // the two parts; otherwise an emitted part that reaches its end needs one,
                    // since existing destination lines follow it.
                    if( destBlock.EndLine > destLastLine )
                        text1 = text1 + newLine;
                    else if( emittedBlock.EndLine > sourceLastLine )
                        text2 = text2 + newLine;
                }
                else
                {
                    // For InsertBefore the emitted text comes first and gets a terminator when it
                    // ends at its document end.
                    text1 = text;
                    if( emittedBlock.EndLine > sourceLastLine )
                        text1 = text1 + newLine;

                    text2 = destText;
                }

                text = text1 + text2;
            }
            else if( emittedBlock.EndLine > sourceLastLine && destBlock.EndLine <= destLastLine )
                text = text + newLine;

            // если текст не пустой, и в emitter-документе нету последней строки, то её быть не должно и в destination-докоментее
            if( destBlock.EndLine > destLastLine && emittedBlock.EndLine <= sourceLastLine && text.Length > 0 )
            {
                // One character is stripped for a final \r or \n, and two for \r\n, so the
                // destination still ends without a terminator.
                var charsToRemove = 0;
                if( text[text.Length - 1] == '\r' )
                    charsToRemove = 1;
                else if( text[text.Length - 1] == '\n' )
                {
                    charsToRemove = 1;

                    if( text.Length > 1 && text[text.Length - 2] == '\r' ) // \r\n
                        charsToRemove = 2;
                }

                if( charsToRemove > 0 )
                    text = text.Substring( 0, text.Length - charsToRemove ); //remove last \n
            }

            compareControl.BeginUpdate( true );
            try
            {
                var res = false;
                // A scope starting past the last line is appended after a fresh terminator; one
                // reaching the end is replaced up to the end of the last line; any other is
                // replaced from column 0 of StartLine to column 0 of EndLine, terminators
                // included.
                if( destBlock.StartLine > destLastLine )
                    res = dest.AppendText( newLine + text );
                else if( destBlock.EndLine > destLastLine )
                {
                    if( emittedBlock.StartLine == emittedBlock.EndLine && destBlock.StartLine > 0 )
                    {
                        destBlock = new BlockScope( destBlock.StartLine - 1, destBlock.EndLine );
                        res = dest.ReplaceText( new Point( dest.GetLineLength( destBlock.StartLine ), destBlock.StartLine ), new Point( dest.GetLineLength( destLastLine ), destLastLine ), text );
                    }
                    else
                        res = dest.ReplaceText( new Point( 0, destBlock.StartLine ), new Point( dest.GetLineLength( destLastLine ), destLastLine ), text );
                }
                else
                    res = dest.ReplaceText( new Point( 0, destBlock.StartLine ), new Point( 0, destBlock.EndLine ), text );

                // Point takes column then line, so the caret goes to column 0 of the first
                // affected line.
                dest.CaretPosition = new Point( 0, destBlock.StartLine );
                if( activateUnitAfter && compareControl.ActiveUnit.Editor != dest )
                {
                    destinationUnit.Activate();
                }
                return res;
            }
            finally
            {
                // The edited unit is cleared and the update is closed even when the editor throws.
                compareControl.SetEditedUnit( null );
                compareControl.EndUpdate();
            }
        }

        private IComparedBlockResult GetResultAtCaret( CompareUnit unit, bool toTheRightBlocks )
        {
            // Looks in the unit's right or left block list, as the flag selects, at the caret's
            // line.
            var comparedBlock = compareControl.BlockFromPosition( toTheRightBlocks ? unit.RightResultsContainer.Results : unit.LeftResultsContainer.Results, unit.Editor.CaretPosition.Y, true );
            if( comparedBlock == null )
                return null;

            return comparedBlock.Result;
        }

        /// <summary>
        /// Only these three states count as differences; selection syncing skips blocks in any
        /// other state.
        /// </summary>
        private bool IsChangedResult( IComparedBlockResult result )
        {
            return result.State == ComparisonState.Deleted || result.State == ComparisonState.Inserted || result.State == ComparisonState.Modified;
        }

        private string GetLinesText( ITextEditor textEditor, int fromLine, int toLine )
        {
            TextSpan selection;
            if( toLine == textEditor.LinesCount )
                selection = new TextSpan( 0, fromLine, textEditor.GetLineLength( toLine - 1 ), toLine - 1 );
            else
                selection = new TextSpan( 0, fromLine, 0, toLine );

            return textEditor.GetSpanText( selection );
        }
    }
}
