using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using RefactorItemType = Devart.SytaTor.ZalbeLia.Refactor.RefactorItemType;

namespace gp
{
    /// <summary>
    /// Represents model for refactoring preview dialog
    /// </summary>
    internal class RefactoringPreviewModel : TreeDataModel<RefactorTreeNode>
    {
        private readonly IIocContainer iocContainer;

        private readonly RenameOptions options;

        private readonly ISchemaObjectNameConverter nameConverter;

        /// <summary>
        /// Keyed by normalized moniker, so file paths match whatever their letter case.
        /// </summary>
        private readonly Dictionary<string, List<voO>> fileResults;

        private FileServiceResultNode declarationsNode;

        private FileServiceResultNode stringsNode;

        private FileServiceResultNode commentsNode;

        private readonly IList<CodeRefactorItem> fileServiceResults;

        private int newNewLinesCount;

        private int lenDiff;

        private int linesCountDiff;

        /// <summary>
        /// Initializes a new instance of RefactoringPreviewModel
        /// </summary>
        public RefactoringPreviewModel( IIocContainer iocContainer, RenameOptions opts, RefactoringViewModel viewModel )
        {
            this.iocContainer = iocContainer;
            options           = opts;
            fileResults = new Dictionary<string, List<voO>>();
            nameConverter = iocContainer.Resolve<ISchemaObjectNameConverter>();
            // All items are fetched once here. The tree is then rebuilt from this list on each
            // refresh.
            fileServiceResults = iocContainer.Resolve<IRefactoringHelper>().GetRefactorItems( viewModel ).Cast<CodeRefactorItem>().ToList();

            CalculateNewNewLinesCount();
        }

        /// <summary>
        /// Gets the collection of file resul’s nodes
        /// </summary>
        public IList<CodeRefactorItem> FileServiceResults
        {
            get { return fileServiceResults; }
        }

        /// <summary>
        /// Gets amount of lines of code, which considers to be edited
        /// </summary>
        public int NewNewLinesCount
        {
            get { return newNewLinesCount; }
            set { newNewLinesCount = value; }
        }

        /// <summary>
        /// Gets the length of last code line to edit
        /// </summary>
        public int LenDiff
        {
            get { return lenDiff; }
            set { lenDiff = value; }
        }

        /// <summary>
        /// Gets the number of lines to add
        /// </summary>
        /// <remarks>
        /// Positive value means lines to add, negative value means lines to delete
        /// </remarks>
        public int LinesCountDiff
        {
            get { return linesCountDiff; }
            set { linesCountDiff = value; }
        }

        /// <summary>
        /// Returns the icon index for the node
        /// </summary>
        /// <param name="node">Node to get icon index</param>
        /// <param name="imageIndex">Corresponding icon index</param>
        public bool TryGetNodeIcon( RefactorTreeNode node, out int imageIndex )
        {
            imageIndex = -1;
            if ( node is FileServiceResultNode fileNode )
            {                
                if ( fileNode.NodeType == Hoi.Declaration )
                {
                    var p = iocContainer.Resolve<IDeclarationRenderer>();
                    imageIndex = p.GetImageIndex( fileNode.DeclarationType );
                    return true;
                }

                if ( fileNode.NodeType == Hoi.Content )
                {
                    imageIndex = GetFileIconIndex( fileNode.FileMoniker );
                    return true;
                }
            }

            return false;
        }

        public void StartLoading()
        {
            // The tree is built on a pool thread; LoadGradually is given the task.
            LoadGradually( Task.Run( Refresh ) );
        }

        public IEnumerable<voO> GetFileResults( string monikier )
        {
            // Throws KeyNotFoundException when the file has no results, because the indexer is
            // used rather than TryGetValue.
            return this.fileResults[NormalizeMoniker( monikier )];
        }

        private static int GetFileIconIndex( string monikier )
        {
            // An open document's icon comes first; next a project item's icon; -1 means none was
            // found.
            var doc     = ServiceManager.Documents.FindDocument( monikier );
            if ( doc is IDocumentPresentation n )
            {
                return n.ImageId;
            }

            var project = ServiceManager.IsServiceLoaded<IProjectService>() ? ServiceManager.Projects.CurrentProject : null;

            if ( project != null )
            {
                var projectItem = project.GetItemByMoniker( monikier, false );
                if ( projectItem != null )
                {
                    return projectItem.IconIndex;
                }
            }

            return -1;
        }

        private static string NormalizeMoniker( string moniker )
        {
            // Only file monikers are lowercased; other monikers keep their case as a key.
            return MiscUtils.IsFileDocument( moniker ) ? moniker.ToLower() : moniker;
        }

        /// <summary>
        /// Refresh's the object's model
        /// </summary>
        private void Refresh()
        {
            fileResults.Clear();
            // Clears both the result map and the tree before rebuilding, so calling this again
            // does not duplicate nodes.
            Clear();
            AddInitialNodes( FileServiceResults );
            //Collections to control handling nodes and refactor results
            var rootNodes = new[] { declarationsNode, stringsNode, commentsNode }.Where( x => x != null ).ToArray();
            Add( rootNodes );
            // IDs of nodes already in the tree, so each file folder is attached to its root only
            // once, however many items it holds.
            var addedResults = new HashSet<long>( rootNodes.Select( x => x.ID ) );
            //Add refactor items
            foreach (var fileGroup in this.FileServiceResults.GroupBy( x => NormalizeMoniker( x.Address.Moniker ) ))
            {
                // These calls search the root for an existing folder and create a detached one
                // otherwise. The folder is attached only below, when its first item arrives, so
                // empty file folders never appear.
                var declarationNode = FindOrCreateFileNode( declarationsNode, fileGroup.Key );
                var stringNode      = FindOrCreateFileNode( stringsNode, fileGroup.Key );
                var commentNode     = FindOrCreateFileNode( commentsNode, fileGroup.Key );

                foreach ( var item in fileGroup )
                {
                    var leftNode = GetParentNode( item, declarationNode, stringNode, commentNode );
                    // A null parent here, such as a string item when strings are off, throws on
                    // ID.
                    if ( !addedResults.Contains( leftNode.ID ) )
                    {
                        addedResults.Add( leftNode.ID );
                        this.Add( GetRootNode( item.Type ), leftNode );
                    }
                    var refactoringResult = new voO( item, options, null );
                    SaveResult( refactoringResult );
                    Add( leftNode, refactoringResult );
                    addedResults.Add( refactoringResult.ID );
                }
            }

            //Update root node if it has no child
            if ( this.stringsNode != null && !this.stringsNode.Any() )
            {
                this.stringsNode.Name = ProviderSR.NoStringsToUpdate;
            }

            if ( this.commentsNode != null && !this.commentsNode.Any() )
            {
                this.commentsNode.Name = ProviderSR.NoCommentsToUpdate;
            }
        }

        /// <summary>
        /// Add initial nodes to the model
        /// </summary>
        private void AddInitialNodes( IEnumerable<CodeRefactorItem> results )
        {
            // Throws when there are no items, because First is used. The declarations root gets
            // its name only once a declaration item is seen.
            declarationsNode = new FileServiceResultNode( string.Empty, null, Hoi.Declaration, results.First().DeclarationType );
            if ( options.LookInStrings )
            {
                stringsNode = new FileServiceResultNode( GlossaryRes.Strings, null, Hoi.String );
            }

            if ( options.LookInComments )
            {
                commentsNode = new FileServiceResultNode( GlossaryRes.Comments, null, Hoi.String );
            }
        }

        /// <summary>
        /// Calculate amount of new lines, lenth of last new line and difference between old and new
        /// </summary>
        private void CalculateNewNewLinesCount()
        {
            // The names are split on Environment.NewLine only. For example, "a\r\nbc" replacing
            // "x" gives 2 lines, a last-line length of 2, and a line difference of +1.
            var newMinorParts = options.NewName.Split( new[] { Environment.NewLine }, StringSplitOptions.None );
            var oldMinorParts = options.OldName.Split( new[] { Environment.NewLine }, StringSplitOptions.None );

            NewNewLinesCount = newMinorParts.Length;
            LenDiff          = newMinorParts.Last().Length;
            LinesCountDiff   = newMinorParts.Length - oldMinorParts.Length;
        }

        /// <summary>
        /// Converuts refactor result to refactor's tree node
        /// </summary>
        /// <param name="sourceModel">Refactor result to wrap</param>
        /// <param name="declarationNode">Declaratins node</param>
        /// <param name="stringNode">Strings node</param>
        /// <param name="commentNode">Comments node</param>
        /// <returns>Corresponding refactor tree node</returns>
        private RefactorTreeNode GetParentNode( CodeRefactorItem sourceModel, RefactorTreeNode declarationNode, RefactorTreeNode stringNode,
                                  RefactorTreeNode commentNode )
        {
            RefactorTreeNode model = null;

            switch ( sourceModel.Type )
            {
                case RefactorItemType.Reference:
                    model = declarationNode;
                    break;
                case RefactorItemType.Declaration:
                    // The parts equal to this fixed marker string are dropped before the name is
                    // built.
                    var nameItems = sourceModel.FullName.Where( namePart => namePart != "FC7E87D4-D48E-47A1-B2DE-5F801EFB786B" );
                    declarationsNode.Name = nameConverter.Build( nameItems.ToArray() );
                    declarationsNode.FileMoniker = sourceModel.Address.Moniker;
                    model = declarationNode;
                    break;
                case RefactorItemType.String:
                    model = stringNode;
                    break;
                case RefactorItemType.Comment:
                    model = commentNode;
                    break;
            }

            return model;
        }

        /// <summary>
        /// Defines root node by refactor result type
        /// </summary>
        /// <param name="itemType">Refactor result type</param>
        /// <returns>Node to add refactor result's node</returns>
        private RefactorTreeNode GetRootNode( RefactorItemType itemType )
        {
            if ( itemType.IsOneOf( RefactorItemType.Declaration, RefactorItemType.Reference ) )
            {
                return declarationsNode;
            }

            // Anything other than a string item, including unknown types, goes under the comments
            // root.
            return itemType != RefactorItemType.String ? (RefactorTreeNode) commentsNode : stringsNode;
        }

        /// <summary>
        /// Save's refactoring result to dictionary (file moniker <-> refactor item list)
        /// </summary>
        /// <param name="refactoringResult">Refactor result to save</param>
        private void SaveResult( voO refactoringResult )
        {
            var moniker = NormalizeMoniker( refactoringResult.Address.Moniker );
            if (!this.fileResults.TryGetValue(moniker, out var list))
            {
                list = new List<voO>();
                this.fileResults.Add(moniker, list);
            }
            
            list.Add( refactoringResult );
        }

        /// <summary>
        /// Gets the node in case it's existed in the specified collection
        /// </summary>
        /// <param name="treeModelRoot">The collectio to find node in</param>
        /// <param name="fileMoniker">The file moniker to find the node</param>
        /// <returns>Founded node</returns>
        private static RefactorTreeNode FindOrCreateFileNode( RefactorTreeNode treeModelRoot, string fileMoniker )
        {
            if ( treeModelRoot == null )
            {
                return null;
            }

            // Only the direct children are searched, by comparing the moniker with each child's
            // name.
            foreach ( var primaryGroupNode in treeModelRoot )
            {
                if ( MiscUtils.CompareMonikers( fileMoniker, primaryGroupNode.Name ) )
                {
                    return primaryGroupNode;
                }
            }

            // The caption is the open document's name when there is one, otherwise the raw
            // moniker. Folders are matched by name, so captioned folders may not be found by a
            // later search.
            var fileName = fileMoniker;
            var documentService = ServiceManager.Documents;
            if ( MiscUtils.IsFileDocument( fileMoniker ) )
            {
                var doc = documentService.FindDocument( fileMoniker );
                if ( doc != null )
                {
                    fileName = doc.Name;
                }
            }

            //Root node don't exist. Add node per document
            var fileGroupNode = new FileServiceResultNode( fileName, null, Hoi.Content );
            fileGroupNode.FileMoniker = fileMoniker;

            // The new node is not attached to the root here; the caller adds it.
            return fileGroupNode;
        }
    }
}
