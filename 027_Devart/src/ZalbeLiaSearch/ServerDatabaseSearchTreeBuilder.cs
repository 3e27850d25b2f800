/*
 * Adjusts search-tree building for server- and database-qualified names. Synonyms count as typed
 * objects. After a successful name check on a Server or Database candidate, an extra node may be
 * added for its Database or Schema child. Table sources are dropped from owner filters inside join
 * conditions, and an empty input name under a Schema candidate builds the schema subtree directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace ZalbeLiaSearch
{
	internal class ServerDatabaseSearchTreeBuilder : SearchTreeBuilder
	{
		public ServerDatabaseSearchTreeBuilder(IIocContainer container)
			: base(container)
		{
		}

		protected override bool IsTypedObject(DbObjectType type)
		{
			return base.IsTypedObject(type) || type == DbObjectType.Synonym;
		}

		protected override bool VerifyInputName(BuilderContext context, SearchTreeNode node, TypesTreeNode candidate, int chainIndex)
		{
			// An extra node is added only when the base check passes, the last input name part is
			// non-empty, the node's filter includes the candidate type, and the owner types allow
			// the next level down.
			bool result = base.VerifyInputName(context, node, candidate, chainIndex);
			if (result && candidate.Type == DbObjectType.Server && !string.IsNullOrEmpty(context.InputName[context.InputName.Count - 1].Text) &&
				(node.TypeFilter & DbObjectType.Server) == DbObjectType.Server && (context.AllowedOwnersTypes & DbObjectType.Database) == DbObjectType.Database)
			{
				var serverNode = candidate.FirstOrDefault(item => item.Type == DbObjectType.Database);

				// The node's types are the child's ChildrenMask intersected with the allowed
				// result types; an empty intersection (Unknown) adds no node.
				var types = serverNode.ChildrenMask & context.AllowedResultTypes;
				if (types != DbObjectType.Unknown)
				{
					SearchTreeNode newNode = new SearchTreeNode(null, serverNode.Type, false, false, false, false, types, true);
					node.Add(newNode);
				}
			}
			else if (result && candidate.Type == DbObjectType.Database && !string.IsNullOrEmpty(context.InputName[context.InputName.Count - 1].Text) &&
				(node.TypeFilter & DbObjectType.Database) == DbObjectType.Database && (context.AllowedOwnersTypes & DbObjectType.Schema) == DbObjectType.Schema)
			{
				var databaseNode = candidate.FirstOrDefault(item => item.Type == DbObjectType.Schema);

				var types = databaseNode.ChildrenMask & context.AllowedResultTypes;
				if (types != DbObjectType.Unknown)
				{
					// Same as the server branch, except that the fifth constructor argument is
					// true.
					SearchTreeNode newNode = new SearchTreeNode(null, databaseNode.Type, false, false, true, false, types, true);
					node.Add(newNode);
				}
			}

			return result;
		}

		protected override DbObjectType GetOwnersFilter(ICodeContext context, IList<IDeclaration> declarations)
		{
			var ownerFilter = base.GetOwnersFilter(context, declarations);

			foreach (var declaration in declarations)
			{
				// The context test does not depend on the declaration, so one table-source
				// declaration inside a JoinConditionContext is enough to clear the TableSource
				// bits; clearing them again changes nothing.
				if (((DbObjectType)declaration.Type & DbObjectType.TableSource) != DbObjectType.Unknown &&
				    context is JoinConditionContext)
				{
					ownerFilter &= ~DbObjectType.TableSource; 
				}
			}

			return ownerFilter;

		}

		protected override bool BuildDefaultOwnerSearchSubTree(
			string inputName, BuilderContext context, SearchTreeNode node, TypesTreeNode candidate, int chainIndex)
		{
			// Applies only when no input name parts exist, the candidate is a Schema and some
			// schema-level type is allowed; otherwise the base handles it.
			if (context.InputName.Count == 0 && candidate.Type == DbObjectType.Schema &&
			    (context.AllowedResultTypes & DbObjectType.SchemaLevelObjects) != DbObjectType.Unknown)
			{
				DbObjectType types = candidate.ChildrenMask & context.AllowedResultTypes;
				// typedPresent is true exactly when the candidate's children overlap the allowed
				// result types.
				bool typedPresent = types != DbObjectType.Unknown;

				SearchTreeNode newNode = new SearchTreeNode(null, candidate.Type, false, false, typedPresent, false, types, true);

				return base.BuildSearchSubTree(context, node, newNode, candidate, chainIndex);
			}

			return base.BuildDefaultOwnerSearchSubTree(inputName, context, node, candidate, chainIndex);
		}

	}
}
