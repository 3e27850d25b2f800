using System;
using System.Linq;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.Localization;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	/// <summary>
    /// Represents a search tree builder for SQL Server
	/// </summary>
	public class SqlSearchTreeBuilder : SearchTreeBuilder
	{
		/// <summary>
		/// Gets the types tree.
		/// </summary>
		protected override IServerTypesTree GetTypesTree()
		{
			// One shared tree instance serves every builder, so the tree must not be modified
			// after it is built.
			return SqlServerTypesTree.Instance;
		}

		/// <summary>
		/// Determines whether the specified object type is a typed object.
		/// </summary>
		/// <param name="type">The object type to check.</param>
		/// <returns>
		/// <c>true</c> if the specified type is a typed object; otherwise, <c>false</c>.
		/// </returns>
		protected override bool IsTypedObject(DbObjectType type)
		{
			// Synonyms count as typed objects because they can expose columns and parameters like
			// the tables and routines they stand for.
			return base.IsTypedObject(type) || type == DbObjectType.Synonym;
		}

		/// <summary>
		/// Verifies the input name for the specified types node.
		/// </summary>
		/// <param name="context">Context of the building details (builder context).</param>
		/// <param name="parentSearchNode">The parent <see cref="SearchTreeNode"/>.</param>
		/// <param name="typesNode">The <see cref="TypesTreeNode"/>.</param>
		/// <param name="nameIndex">Index of the search string.</param>
		/// <returns>
		/// <c>true</c> if the name is verified; otherwise, <c>false</c>.
		/// </returns>
		protected override bool VerifyInputName(BuilderContext context, Devart.SytaTor.ZalbeLia.SearchTreeNode parentSearchNode, TypesTreeNode typesNode, int nameIndex)
		{
			// The extra schema node is added only after the base check passes, so a rejected name
			// never gains children.
			bool result = base.VerifyInputName(context, parentSearchNode, typesNode, nameIndex);

			// db allows nested databases
			if(result && typesNode.Type == DbObjectType.Database && !String.IsNullOrEmpty(context.InputName[context.InputName.Count - 1].Text) && 
				(parentSearchNode.TypeFilter & DbObjectType.Database) == DbObjectType.Database && 
				(context.AllowedOwnersTypes & DbObjectType.Schema) == DbObjectType.Schema)
			{
				// Every database node built by the types tree contains a Schema child, so this
				// lookup does not return null for it.
				TypesTreeNode schemaNode = typesNode.FirstOrDefault(candidate => candidate.Type == DbObjectType.Schema);
				// Example: if only tables and views are allowed, the mask keeps just those of the
				// schema's children; Unknown means no schema child is worth adding.
				DbObjectType allowedChildrenTypes = schemaNode.ChildrenMask & context.AllowedResultTypes;

				if(allowedChildrenTypes != DbObjectType.Unknown)
				{
					// The unnamed schema node stands for an omitted schema, as in db..table, and
					// lists only the allowed children.
					SearchTreeNode schemaSearchNode = new SearchTreeNode(null, schemaNode.Type, false, false, true, false, allowedChildrenTypes, true);

					parentSearchNode.Add(schemaSearchNode);
				}
			}

			return result;
		}

		/// <summary>
		/// Builds the "dbo" subtree.
		/// </summary>
		/// <param name="context">Context of the building details (builder context).</param>
		/// <param name="parentSearchNode">The parent <see cref="SearchTreeNode"/>.</param>
		/// <param name="childTypeNode">The <see cref="TypesTreeNode"/> for the child object.</param>
		/// <param name="nameIndex">Index of the search string.</param>
		protected override bool BuildDefaultOwnerSearchSubTree(BuilderContext context, Devart.SytaTor.ZalbeLia.SearchTreeNode parentSearchNode, TypesTreeNode childTypeNode, int nameIndex)
		{
			// With nothing typed yet, schema-level objects are offered through an unnamed schema
			// node instead of the default owner.
			if (context.InputName.Count == 0 && childTypeNode.Type == DbObjectType.Schema && 
				(context.AllowedResultTypes & DbObjectType.SchemaLevelObjects) != DbObjectType.Unknown)
			{
				DbObjectType allowedChildrenTypes = childTypeNode.ChildrenMask & context.AllowedResultTypes;
				bool showChildren = allowedChildrenTypes != DbObjectType.Unknown;
				// Children are shown only when at least one allowed type remains; the node itself
				// is still built either way.
				SearchTreeNode schemaSearchNode = new SearchTreeNode(null, childTypeNode.Type, false, false, showChildren, false, allowedChildrenTypes, true);

				return base.BuildSearchSubTree(context, parentSearchNode, schemaSearchNode, childTypeNode, nameIndex);
			}
			return base.BuildDefaultOwnerSearchSubTree(context, parentSearchNode, childTypeNode, nameIndex);
		}
	}
}
