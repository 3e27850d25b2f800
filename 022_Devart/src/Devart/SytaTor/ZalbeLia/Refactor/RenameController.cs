/*
 * Builds the tree model behind the rename preview from the refactoring items that
 * IRefactoringHelper classifies. The items are grouped by normalized document moniker, and each
 * becomes a RenameItem under a file node inside a declarations, strings or comments root. A
 * per-moniker map of the created results lets the preview form mark them. Line counts derived from
 * the new name let it place those markers. Refresh rebuilds the map and the model on a background
 * task. The strings and comments roots exist only when the options ask to search them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Views;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
	internal class RenameController : TreeDataModel<RefactorTreeNode>
	{
		#region Fields

		private readonly IIocContainer container;
		private readonly RenameOptions options;

		private readonly ISchemaObjectNameConverter schemaObjectNameConverter;

		/// <summary>
		/// Keys are normalized monikers, with file monikers lower-cased. PerformRefresh clears the
		/// map before refilling it.
		/// </summary>
		private readonly Dictionary<string, List<RenameItem>> actualResultItemsMap;

		private DeclarationNode declarationsNode;
		private DeclarationNode stringsNode;
		private DeclarationNode commentsNode;
		private readonly IList<CodeRefactorItem> classifiedRefactoringItems;

		/// <summary>
		/// These three values are derived from the old and new names in InitializeLinesShift.
		/// </summary>
		private int newNameLinesCount;
		private int newNameLastRowLength;
		private int linesChanged;
		#endregion

		public RenameController(IIocContainer container, RenameOptions renameOptions, RefactoringViewModel refactoringViewModel)
		{
			this.container = container;
			this.options = renameOptions;

			actualResultItemsMap = new Dictionary<string, List<RenameItem>>();
			schemaObjectNameConverter = container.Resolve<ISchemaObjectNameConverter>();
			classifiedRefactoringItems = container.Resolve<IRefactoringHelper>().GetRefactorItems(refactoringViewModel).Cast<CodeRefactorItem>().ToList();
			InitializeLinesShift();
		}

		#region Properties
		public IList<CodeRefactorItem> AllRefactorItems
		{
			get { return classifiedRefactoringItems; }
		}

		public int NewNameLinesCount
		{
			get { return newNameLinesCount; }
			set { newNameLinesCount = value; }
		}

		public int NewNameLastLineLength
		{
			get { return newNameLastRowLength; }
			set { newNameLastRowLength = value; }
		}

		public int LinesChanged
		{
			get { return linesChanged; }
			set { linesChanged = value; }
		}
		#endregion

		#region Methods
		public bool TryGetImageIndex(RefactorTreeNode node, out int imageIndex)
		{
			// Anything other than a declaration or file DeclarationNode gives -1 and false, so the
			// caller falls back to its default icon.
			imageIndex = -1;
			if (node is DeclarationNode task)
			{
				if (task.NodeType == RefactorNodeType.Declaration)
				{
					var renderer = container.Resolve<IDeclarationRenderer>();
					imageIndex = renderer.GetImageIndex(task.Flags);
					return true;
				}
				else if (task.NodeType == RefactorNodeType.File)
				{
					imageIndex = GetDocumentDuImageIndex(task.Moniker);
					return true;
				}
			}
			return false;
		}

		public void Refresh()
		{
			LoadGradually(Task.Run(() => PerformRefresh()));
		}

		public IEnumerable<RenameItem> GetResultItemsForMoniker(string moniker)
		{
			// The Dictionary indexer throws KeyNotFoundException for a moniker with no registered
			// results.
			return actualResultItemsMap[NormalizeMoniker(moniker)];
		}
		#endregion
		/// <summary>
		/// Returns the open document's image if there is one, otherwise the current project item's
		/// icon, otherwise -1.
		/// </summary>
		private static int GetDocumentDuImageIndex(string moniker)
		{
			var doc = ServiceManager.Documents.FindDocument(moniker);
			if (doc != null)
			{
				var documentPresentation = doc as IDocument;
				if (documentPresentation != null)
					return documentPresentation.ImageId;
			}

			var proj = ServiceManager.IsServiceLoaded<IProjectService>()
				? ServiceManager.Projects.CurrentProject
				: null;
			if (proj != null)
			{
				var node = proj.GetItemByMoniker(moniker, false);
				if (node != null)
					return node.IconIndex;
			}

			return -1;
		}

		private static string NormalizeMoniker(string moniker)
		{
			// Only file monikers are lower-cased, so file paths differing only in case fall into
			// one group.
			if (!MiscUtils.IsFileDocument(moniker))
				return moniker;

			return moniker.ToLower();
		}

		private void PerformRefresh()
		{
			actualResultItemsMap.Clear();
			Clear();
			CreateRootNodes(AllRefactorItems);

			// Null roots are dropped because the strings and comments roots are optional.
			var rootNodes = new[]
			{
				declarationsNode,
				stringsNode,
				commentsNode
			}.Where(x => x != null).ToArray();
			Add(rootNodes);

			// Tracks the IDs of nodes already in the model, so each file node is attached only
			// once.
			var nodesIds = new HashSet<long>(rootNodes.Select(x => x.ID));

			foreach (var z in AllRefactorItems.GroupBy(x => NormalizeMoniker(x.Address.Moniker)))
			{
				// FindNodeByMoniker returns an existing child or a new, unattached file node for
				// each root.
				var declarationsRoot = FindNodeByMoniker(declarationsNode, z.Key);
				var stringsRoot = FindNodeByMoniker(stringsNode, z.Key);
				var commentsRoot = FindNodeByMoniker(commentsNode, z.Key);

				foreach (var item in z)
				{
					RefactorTreeNode rootNode = GetRootNode(item, declarationsRoot, stringsRoot, commentsRoot);

					// The first item that uses a file node attaches that node under its category
					// root.
					if (!nodesIds.Contains(rootNode.ID))
					{
						nodesIds.Add(rootNode.ID);
						Add(GetRootNodeByType(item.Type), rootNode);
					}

					RenameItem r = new RenameItem(item, this.options, null);
					RegisterResultItem(r);

					Add(rootNode, r);
					nodesIds.Add(r.ID);
				}
			}

			// An empty optional root is renamed to a caption saying there is nothing to update.
			if (stringsNode != null && !stringsNode.Any())
				stringsNode.Name = ProviderSR.NoStringsToUpdate;

			if (commentsNode != null && !commentsNode.Any())
				commentsNode.Name = ProviderSR.NoCommentsToUpdate;
		}

		private void CreateRootNodes(IEnumerable<CodeRefactorItem> items)
		{
			// The declarations node takes its declaration type from the first item, if there is one.
			declarationsNode = new DeclarationNode(string.Empty, null, RefactorNodeType.Declaration,
				items.FirstOrDefault()?.DeclarationType);

			if (options.LookInStrings)
				stringsNode = new DeclarationNode(GlossaryRes.Strings, null, RefactorNodeType.Category);

			if (options.LookInComments)
				commentsNode = new DeclarationNode(GlossaryRes.Comments, null, RefactorNodeType.Category);
		}

		private void InitializeLinesShift()
		{
			// Splits both names on Environment.NewLine. Example: new name "a" + NewLine + "bcd"
			// and old name "x" give 2 lines, a last-line length of 3, and LinesChanged = 1.
			var lines = options.NewName.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
			var oldLines = options.OldName.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
			NewNameLinesCount = lines.Length;
			NewNameLastLineLength = lines.Last().Length;
			LinesChanged = lines.Length - oldLines.Length;
		}

		/// <summary>
		/// The node parameters are the per-file nodes, which shadow the fields of the same names.
		/// Only the Declaration case writes to the top-level root through this.
		/// </summary>
		private RefactorTreeNode GetRootNode(CodeRefactorItem item, RefactorTreeNode declarationsNode, RefactorTreeNode stringsNode,
			RefactorTreeNode commentsNode)
		{
			RefactorTreeNode result = null;
			switch (item.Type)
			{
				case RefactorItemType.Reference:
					result = declarationsNode;
					break;
				case RefactorItemType.Declaration:
					// Name parts equal to the fixed marker string are dropped before the root's
					// caption is built. Each Declaration item overwrites the caption and moniker
					// of the declarations root.
					var values = item.FullName.Where(namePart => namePart != "FC7E87D4-D48E-47A1-B2DE-5F801EFB786B");
					this.declarationsNode.Name = this.schemaObjectNameConverter.Build(values.ToArray());
					this.declarationsNode.DocumentMoniker = item.Address.Moniker;
					result = declarationsNode;
					break;
				case RefactorItemType.String:
					result = stringsNode;
					break;
				case RefactorItemType.Comment:
					result = commentsNode;
					break;
			}
			// Item types not listed above give null.
			return result;
		}

		private RefactorTreeNode GetRootNodeByType(RefactorItemType type)
		{
			// Every type other than Declaration, Reference or String maps to the comments root.
			if (type.IsOneOf(RefactorItemType.Declaration, RefactorItemType.Reference))
				return this.declarationsNode;
			else if (type != RefactorItemType.String)
				return this.commentsNode;

			return this.stringsNode;
		}

		private void RegisterResultItem(RenameItem item)
		{
			string moniker = NormalizeMoniker(item.Address.Moniker);
			if (!actualResultItemsMap.TryGetValue(moniker, out var items))
			{
				items = new List<RenameItem>();
				actualResultItemsMap.Add(moniker, items);
			}
			items.Add(item);
		}

		/// <summary>
		/// Children are matched by comparing the moniker with their names.
		/// </summary>
		private static RefactorTreeNode FindNodeByMoniker(RefactorTreeNode rootNode, string moniker)
		{
			if (rootNode == null)
				return null;

			foreach (var subTask in rootNode)
			{
				if (MiscUtils.CompareMonikers(moniker, subTask.Name))
					return subTask;
			}

			// The display name is the moniker, unless it is a file open as a document, in which
			// case the document's name is used.
			var url = moniker;
			var docService = ServiceManager.Documents;
			if (MiscUtils.IsFileDocument(moniker))
			{
				var document = docService.FindDocument(moniker);
				if (document != null)
				{
					url = document.Name;
				}
			}

			// The new node is returned without being attached; PerformRefresh adds it on first
			// use.
			var newTask = new DeclarationNode(url, null, RefactorNodeType.File, null);
			newTask.DocumentMoniker = moniker;

			return newTask;
		}
	}
}
