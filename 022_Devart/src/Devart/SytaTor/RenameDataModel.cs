using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using RefactorItemType = Devart.SytaTor.ZalbeLia.Refactor.RefactorItemType;

namespace Devart.SytaTor
{
	/// <summary>
	/// Represents information for a preview window of code refactoring to generate a preview tree with results.
	/// </summary>
	internal class RenameDataModel : TreeDataModel<RefactorTreeNode>
	{
		#region Fields
		private IIocContainer container;
		private readonly List<CodeRefactorItem> refactorItems;

		private RenameOptions renameOptions;

		private readonly Dictionary<string, List<CodeRefactorItemNode>> itemsByMoniker;
		private readonly ISchemaObjectNameConverter nameConverter;

		/// <summary>
		/// Root group nodes; strings and comments stay null unless looked up in the options.
		/// </summary>
		private En6M objectNode;
		private En6M stringsNode;
		private En6M commentsNode;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RenameDataModel"/> class
		/// using the specified refactoring parameters and refactoring view model.
		/// </summary>
		/// <param name="container">The object for locating services.</param>
		/// <param name="refactorParams">The code refactoring parameters.</param>
		/// <param name="model">The refactoring view model that holds the object being renamed and its locations.</param>
		public RenameDataModel(IIocContainer container, RenameOptions refactorParams, RefactoringViewModel model)
		{
			this.container = container;
			renameOptions = refactorParams;

			itemsByMoniker = new Dictionary<string, List<CodeRefactorItemNode>>();
			nameConverter = this.container.Resolve<ISchemaObjectNameConverter>();

			refactorItems = CreateRefactorItems(this.container.Resolve<IRefactoringHelper>(), model);
		}

		/// <summary>
		/// Gets the list of refactor items.
		/// </summary>
		public IList<CodeRefactorItem> GetRefactorItems()
		{
			return refactorItems;
		}

		#endregion

		#region Methods

		#region Publics

		/// <summary>
		/// Tries to retrieve an icon id for the specified tree node.
		/// </summary>
		/// <param name="node">The item to return the icon for.</param>
		/// <param name="index">The retrieved icon id, or -1.</param>
		/// <returns>A value indicating whether an icon id has been successfully retrieved.</returns>
		public bool TryGetNodeIcon(RefactorTreeNode node, out int index)
		{
			// -1 is returned for nodes without an icon of their own.
			index = -1;
			var item = node as En6M;
			if (item != null)
			{
				switch (item.Cn6W())
				{
					case LnB6.Object:
						IDeclarationRenderer renderer = container.Resolve<IDeclarationRenderer>();
						index = renderer.GetImageIndex(item.xn6m());
						return true;

					case LnB6.Document:
						index = GetDocumentIconIndex(item.nn66());
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Asynchronously refreshes the data model.
		/// </summary>
		public async void BeginRefresh()
		{
			// Refresh runs off the UI thread; being async void, an exception thrown there is not
			// returned to the caller.
			await Task.Run(Refresh);
		}

		/// <summary>
		/// Gets a collection of all refactor items that were found in the specified document.
		/// </summary>
		/// <param name="moniker">The moniker of the document.</param>
		/// <returns>A collection of refactor items that were found in the specified document.</returns>
		public IEnumerable<CodeRefactorItemNode> GetItems(string moniker)
		{
			// Throws when the document has no registered items; lookup uses the same normalized
			// key as RegisterItem.
			return itemsByMoniker[NormalizeMoniker(moniker)];
		}

		#endregion

		#region Privates

		private static List<CodeRefactorItem> CreateRefactorItems(IRefactoringHelper helper, RefactoringViewModel model)
		{
			var result = new List<CodeRefactorItem>();
			// A declaration item is added only when the object is defined in a file or project and
			// its owner is not virtual; its address comes from the first location.
			bool isDefinition = model.Path.Location.Type.IsOneOf(LocationType.File, LocationType.Project) && !model.IsVirtualOwner;
			
			if (isDefinition)
			{
				// handle the definition
				ITextAddress address = helper.CreateAddress(model.Path, model.Locations[0]);
				result.Add(new CodeRefactorItem(RefactorItemType.Declaration, model.FullName, model.Path.Type, model.Path.Location, address));
			}

			foreach (IScriptLocation scriptLocation in model.Locations)
			{
				// handle this item only if this is a reference
				// if this item is a definition and binding, then this item is already added as the Declaration item
				if (!((object)scriptLocation).Equals(model.Path.Location))
				{
					// handle the reference
					ITextAddress address = helper.CreateAddress(model.Path, scriptLocation);
					var renameReferenceItem = new CodeRefactorItem(RefactorItemType.Reference, model.FullName, model.Path.Type, scriptLocation, address);

					result.Add(renameReferenceItem);
				}
			}

			return result;
		}

		private static int GetDocumentIconIndex(string moniker)
		{
			IDocument document = ServiceManager.Documents.FindDocument(moniker);
			if (document != null)
			{
				var presentation = document as IDocumentPresentation;
				if (presentation != null)
					return presentation.ImageId;
			}

			IProject project = ServiceManager.IsServiceLoaded<IProjectService>() ? ServiceManager.Projects.CurrentProject : null;
			if (project != null)
			{
				INode node = project.GetItemByMoniker(moniker, false);
				if (node != null)
					return node.IconIndex;
			}

			return -1;
		}

		private static string NormalizeMoniker(string moniker)
		{
			// For document monikers, we'll convert the 
			// document names into lower case so that we 
			// don't create more than one category if the
			// moniker is in a different case but refers
			// to the same document 
			return MiscUtils.IsFileDocument(moniker) ? moniker.ToLower() : moniker;
		}

		/// <summary>
		/// Refreshes the data model.
		/// </summary>
		private void Refresh()
		{
			// The moniker index is rebuilt together with the tree so the two always match.
			itemsByMoniker.Clear();
			BeginUpdate();
			Clear();
			CreateGroupNodes(GetRefactorItems());
			var definitions = new[] { objectNode, stringsNode, commentsNode }.Where(x => x != null).ToArray();
			Add(definitions);
			
			// Tracks nodes already attached, so each document node is added under its group only
			// once.
			var ids = new HashSet<long>(definitions.Select(x => x.ID));
			// Items are grouped by normalized moniker, giving one document node per file under
			// each group.
			foreach (var items in GetRefactorItems().GroupBy(x => NormalizeMoniker(x.Address.Moniker)))
			{
				var definitionNode = FindOrCreateDocumentNode(objectNode, items.Key);
				var stringNode = FindOrCreateDocumentNode(stringsNode, items.Key);
				var commentNode = FindOrCreateDocumentNode(commentsNode, items.Key);
				
				foreach (var item in items)
				{
					// When the matching group is absent from the options, the parent here is null.
					RefactorTreeNode parentNode = GetParentNode(item, definitionNode, stringNode, commentNode);
					if (!ids.Contains(parentNode.ID))
					{
						ids.Add(parentNode.ID);
						Add(GetGroupNode(item.Type), parentNode);
					}

					var resultItem = new CodeRefactorItemNode(item, renameOptions, null);
					RegisterItem(resultItem);
					Add(parentNode, resultItem);
					ids.Add(resultItem.ID);
				}
			}

			// Empty groups stay in the tree but are renamed to say there is nothing to update.
			if (stringsNode != null && !stringsNode.Any())
			{
				stringsNode.Name = ProviderSR.NoStringsToUpdate;
			}

			if (commentsNode != null && !commentsNode.Any())
			{
				commentsNode.Name = ProviderSR.NoCommentsToUpdate;
			}

			EndUpdate();
		}

		private void CreateGroupNodes(IEnumerable<CodeRefactorItem> results)
		{
			// The object node takes its declaration type from the first item, if there is one.
			objectNode = new En6M(string.Empty, null, LnB6.Object, results.FirstOrDefault()?.DeclarationType);
			
			if(renameOptions.LookInStrings)
				stringsNode = new En6M(GlossaryRes.Strings, null, LnB6.ResultGroup, null);

			if (renameOptions.LookInComments)
				commentsNode = new En6M(GlossaryRes.Comments, null, LnB6.ResultGroup, null);
		}

		private RefactorTreeNode GetParentNode(CodeRefactorItem item, RefactorTreeNode reference, RefactorTreeNode strings, RefactorTreeNode comments)
		{
			RefactorTreeNode parentNode = null;
			switch (item.Type)
			{
				case RefactorItemType.Reference:
					parentNode = reference;
					break;
				case RefactorItemType.Declaration:
					var namePart = item.FullName.Where(n => n != "FC7E87D4-D48E-47A1-B2DE-5F801EFB786B");
					// The object node's caption is built from the declaration's full name, with
					// that marker part filtered out.
					objectNode.Name = nameConverter.Build(namePart.ToArray());
					objectNode.wn6I(item.Address.Moniker);
					parentNode = reference;
					break;
				case RefactorItemType.String:
					parentNode = strings;
					break;
				case RefactorItemType.Comment:
					parentNode = comments;
					break;
			}

			return parentNode;
		}

		private RefactorTreeNode GetGroupNode(RefactorItemType type)
		{
			if (type.IsOneOf(RefactorItemType.Declaration, RefactorItemType.Reference))
				return objectNode;

			if (type == RefactorItemType.String)
				return stringsNode;

			return commentsNode;
		}

		private void RegisterItem(CodeRefactorItemNode item)
		{
			string moniker = NormalizeMoniker(item.Address.Moniker);
			if (!itemsByMoniker.TryGetValue(moniker, out List<CodeRefactorItemNode> list))
			{
				list = new List<CodeRefactorItemNode>();
				itemsByMoniker.Add(moniker, list);
			}

			list.Add(item);
		}

		private static RefactorTreeNode FindOrCreateDocumentNode(RefactorTreeNode resultItem, string moniker)
		{
			if (resultItem == null)
				return null;

			foreach (RefactorTreeNode item in resultItem)
			{
				// Existing document nodes are matched by their Name, while new ones are named
				// after the open document when there is one.
				if (MiscUtils.CompareMonikers(moniker, item.Name))
					return item;
			}

			string name = moniker;
			IDocumentService documents = ServiceManager.Documents;
			if (MiscUtils.IsFileDocument(moniker))
			{
				var doc = documents.FindDocument(moniker);
				if (doc != null)
					name = doc.Name;
			}

			var result = new En6M(name, null, LnB6.Document, null);
			result.wn6I(moniker);
			return result;
		}
		#endregion

		#endregion
	}
}
