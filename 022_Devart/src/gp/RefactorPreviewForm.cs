/*
 * Shows a rename preview: the tree is bound to a RefactoringPreviewModel, and each file's text is
 * shown with every rename already applied. OnLoad starts the model's background loading. When the
 * model's structure changes, the tree is expanded, fully checked and initialization is finished.
 * Selecting a node loads that file into the preview editor, replaces every result span and places
 * a bracket marker over each new span, computed by CalculateResultSpan. Changing check states sets
 * PerformRenaming on each result and queues results of the shown file, which EndUpdateAfterCheck
 * reorders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor.Rename;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace gp
{
    /// <summary>
    /// Represents the form of the refactorings' preview dialog
    /// </summary>
    internal class RefactorPreviewForm : RenamePreviewForm
    {
        private readonly RefactoringPreviewModel previewModel;

        private static readonly qoY resultComparer = new qoY();

        /// <summary>
        /// Results of the file currently shown in the editor; their markers are deleted before
        /// another file is loaded.
        /// </summary>
        private IEnumerable<voO> currentFileResults;

        /// <summary>
        /// Starts empty so the first file selected is always loaded.
        /// </summary>
        private string currentMoniker = string.Empty;

        public RefactorPreviewForm( RefactoringPreviewModel model, RenameOptions args ) : base( ServiceManager.GetService<ILanguageService>(), false )
        {
            tlChanges.Data = model;
            this.previewModel = model;
            // The handler is removed again in Dispose.
            tlChanges.Data.StructureChanged += OnDataStructureChanged;

            var oldName = languageService.NameConverter.ClearQuotes( args.OldName );
            var newName = languageService.NameConverter.ClearQuotes( args.NewName );

            var sb = new System.Text.StringBuilder();
            sb.Append( DbEditorsRes.ObjectRefactorPreviewForm_lbPreview_Text );
            sb.Append( " " );
            sb.AppendFormat( System.Globalization.CultureInfo.CurrentCulture, DbEditorsSR.RenameTo, oldName, newName );
            sb.Append( "." );
            this.lbRename.Text = sb.ToString();
        }

        /// <summary>
        /// Gets the name of the keyword to perform operatoin
        /// </summary>
        protected override string HelpKeyword
        {
            get { return DbHelpKeywords.CodeRefactoringPreviewDialog; }
        }

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );
            this.btApply.Enabled = false;
            // Runs the model's Refresh on a worker task and loads the tree gradually;
            // StructureChanged then drives OnDataStructureChanged.
            previewModel.StartLoading();
        }

        protected override void Dispose( bool disposing )
        {
            tlChanges.Data.StructureChanged -= OnDataStructureChanged;
            base.Dispose( disposing );
        }

        /// <summary>
        /// Compare refactor result items
        /// </summary>
        protected override int GetCompareResult( RefactorTreeNode a, RefactorTreeNode b, int column )
        {
            // The shared comparer decides only when both nodes are results, whatever the column;
            // any other pair falls back to the base ordering.
            if ( a is voO resA )
            {
                if ( b is voO resB )
                {
                    return resultComparer.Compare( resA, resB );
                }
            }

            return base.GetCompareResult( a, b, column );
        }

        private void OnDataStructureChanged( object sender, EventArgs e )
        {
            // Every result starts checked, so by default all found occurrences are renamed.
            tlChanges.ExpandAll();
            tlChanges.CheckAll();
            FinishInitialization();
        }

        protected override int? GetNodeIcon( TreeListNode node )
        {
            var model = GetRefactorNode( node );
            if ( previewModel.TryGetNodeIcon( model, out int imageIndex ) )
            {
                return imageIndex;
            }

            return base.GetNodeIcon( node );
        }

        protected override void NodeCheckStateChanged( TreeListNode node )
        {
            // Group and file nodes carry no rename flag, so only result records go on.
            if ( tlChanges.GetDataRecordByNode( node ) is not voO refactoringResult )
            {
                return;
            }

            // An indeterminate state also counts as selected for renaming.
            refactoringResult.PerformRenaming = node.CheckState.IsOneOf( CheckState.Checked,
                                                                         CheckState.Indeterminate );

            // Only results of the file open in the editor are queued, since only their markers are
            // visible.
            if ( MiscUtils.CompareMonikers( refactoringResult.Address.Moniker, currentMoniker ) )
            {
                toUpdateResultsList.Add( refactoringResult );
            }
        }

        protected override void EndUpdateAfterCheck()
        {
            // Every queued item must be a voO, or the cast throws.
            var sortedResult = toUpdateResultsList.ConvertAll( new Converter<IRefactorItem,voO>( a => ( voO ) a ) );
            sortedResult.Sort( new qoY() );

            // Writes the sorted items back in reverse: sorted [a, b, c] gives j = 2, so slots 2,
            // 1, 0 get a, b, c and the list becomes [c, b, a].
            var j = sortedResult.Count - 1;
            for ( var i = 0; i < sortedResult.Count; i++ )
            {
                toUpdateResultsList[ j - i ] = sortedResult[ i ];
            }

            base.EndUpdateAfterCheck();
        }

        protected override void AfterSelect( TreeListNode node )
        {
            base.AfterSelect( node );

            // For a node that is not a result, navigationItem is null.
            var refactorNode = ( RefactorTreeNode ) tlChanges.GetDataRecordByNode( node );

            var navigationItem = refactorNode as voO;
            
            UpdateContent( refactorNode );

            NavigateToResult( navigationItem );
        }

        protected override void Apply()
        {
            base.Apply();
            this.DialogResult = DialogResult.OK;
        }

        private void UpdateContent( RefactorTreeNode node )
        {
            if ( node is not ContentProvidingRefactorTreeNode cNode )
            {
                return;
            }

            var nodeMoniker = cNode.Moniker;
            // Empty monikers, non-file documents and the file already shown are skipped, so a
            // selection within the same file only navigates.
            if ( string.IsNullOrEmpty( nodeMoniker ) || !MiscUtils.IsFileDocument( nodeMoniker ) || MiscUtils.CompareMonikers( currentMoniker, nodeMoniker ) )
            {
                return;
            }

            currentResult = null;
            //Clear markers of the previously loaded content
            if ( currentFileResults != null )
            {
                foreach ( var iri in currentFileResults )
                {
                    if ( iri.TextMarker != null )
                    {
                        iri.TextMarker.Delete();
                        iri.TextMarker = null;
                    }
                }
            }

            currentMoniker = nodeMoniker;
            var fileRefactorItems = previewModel.GetFileResults( currentMoniker );

            //Content loading and markers preparing
            currentFileResults = fileRefactorItems;

            var content = cNode.FetchContent();

            // Without content the editor is cleared and no markers are created for this file.
            if ( content == null )
            {
                ServiceManager.Messages.ShowError( null, ZalbeLiaSR.CannotAccessFileToRename, currentMoniker );
                previewEditor.Text = null;
            }
            else
            {
                previewEditor.Text = content;

                var offset = 0;
                var lastStart = new Point();
                var lastEnd = new Point();

                // Ascending start offsets; this deferred query is enumerated twice below.
                var fileMarkers = currentFileResults.OrderBy( f => f.Address.StartOffset );

                previewEditor.ReadOnly = false;
                // Replacing from the last span backward keeps the earlier spans' coordinates valid
                // while the text changes.
                previewEditor.MultiReplace( fileMarkers.Reverse().Select( s => new KeyValuePair<TextSpan, string>( s.Address.TextSpan, s.RenameWithText ) ) );
                previewEditor.ReadOnly = true;

                previewEditor.Markers.BeginUpdate();

                foreach ( var fileMarker in fileMarkers )
                {
                    // Must run in ascending order because the running line and column shifts build
                    // up from the top of the file.
                    var span = CalculateResultSpan( fileMarker, ref lastStart, ref lastEnd, ref offset );
                    fileMarker.TextMarker = previewEditor.Markers.Add( TextMarkerType.Bracket, span );
                }

                previewEditor.Markers.EndUpdate();
            }
        }

        private TextSpan CalculateResultSpan( voO refactorResult, ref Point lastTargetItemEnd, ref Point lastOriginalItemEnd, ref int totalLenDiff )
        {
            var start = new Point();
            var end = new Point();

            //Set start point coords
            start.X = refactorResult.Address.TextSpan.Start.Y == lastOriginalItemEnd.Y
                          ? lastTargetItemEnd.X + ( refactorResult.Address.TextSpan.Start.X - lastOriginalItemEnd.X )
                          : refactorResult.Address.TextSpan.Start.X;
            // Moves the line down by the line-count change of all earlier results.
            start.Y = refactorResult.Address.TextSpan.Start.Y + totalLenDiff;

            //Set end point coords
            end.Y = start.Y + ( previewModel.NewNewLinesCount - 1 );

            // A multi-line new name ends on a line that starts at column 0, so the end column is
            // just that line's length.
            if ( previewModel.NewNewLinesCount > 1 )
            {
                end.X = previewModel.LenDiff;
            }
            else
            {
                end.X = start.X + previewModel.LenDiff;
            }

            lastTargetItemEnd = end;
            lastOriginalItemEnd = refactorResult.Address.TextSpan.End;
            // Adds this result's line-count change for the results after it.
            totalLenDiff += previewModel.LinesCountDiff;

            return new TextSpan( start, end );
        }
    }
}
