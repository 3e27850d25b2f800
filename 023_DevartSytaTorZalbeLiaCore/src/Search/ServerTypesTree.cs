/*
 * Base for a tree of database object types. Subclasses build the root node and the list of data
 * types. The constructor caches the root, the Database child of the root, and the data types, in
 * that order. FindNode walks the tree along a path of types, GetChildrenMask ORs together every
 * descendant's type, and IsTableSource decides whether a declaration can act as a row source.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	public abstract class ServerTypesTree : IServerTypesTree
	{
		protected abstract TypesTreeNode InitializeRoot();
		protected abstract IList<TypesTreeNode> GetDataTypes();

		public ServerTypesTree()
		{
			// These abstract calls run from the base constructor, before any subclass constructor
			// body, so subclass fields set there are not yet assigned. Root must exist before
			// FindNode is called.
			this.Root = this.InitializeRoot();
			this.Database = this.FindNode(new[] { DbObjectType.Database });
			this.DataTypes = this.GetDataTypes();
		}

		public TypesTreeNode Root { get; private set; }
		public TypesTreeNode Database { get; private set; }
		public IList<TypesTreeNode> DataTypes { get; private set; }

		public virtual BitSet TableSourceTypes
		{
			get { return DeclarationType.TablesSourceTypes; }
		}

		public bool IsTableSource(IDeclaration declaration)
		{
			// Aliases, synonyms and unnamed queries count only if they are subquery references,
			// undefined aliases, or references whose target is itself a table source, checked
			// recursively.
			if (declaration.Type == DeclarationType.Alias ||
				declaration.Type == DeclarationType.Synonym ||
				declaration.Type == DeclarationType.UnnamedQuery)
			{
				if (declaration is SubqueryReferenceDeclaration)
					return true;

				var reference = declaration as ReferenceDeclaration;
				return reference != null && (reference.Type == DeclarationType.Alias && reference.State == ReferenceState.Undefined ||
					reference.ReferencedDeclaration != null && this.IsTableSource(reference.ReferencedDeclaration));
			}

			// Variables and parameters count if they are typed as a user table type or have at
			// least one member.
			if (declaration.Type == DeclarationType.Variable ||
				declaration.Type == DeclarationType.Parameter)
			{
				var typedDeclaration = declaration as ITypedDeclaration;
				var compositeDeclaration = declaration as ICompositeDeclaration;
				return typedDeclaration != null && typedDeclaration.TypeDeclaration != null &&
					typedDeclaration.TypeDeclaration.Type == DeclarationType.UserTableType ||
					compositeDeclaration != null && !compositeDeclaration.Members.IsEmpty;
			}

			// All other declarations are tested against the TableSourceTypes flags, which
			// subclasses may override.
			return (declaration.Type & this.TableSourceTypes) != DeclarationType.None;
		}

		public TypesTreeNode FindNode(params DbObjectType[] nodePath)
		{
			TypesTreeNode treeNode = null;

			if (nodePath.Length > 0)
			{
				TypesTreeNode currentNode = this.Root;
				int pathComponentIndex = 0;
				while (pathComponentIndex < nodePath.Length && currentNode != null)
				{
					DbObjectType currentNodeObjectType = nodePath[pathComponentIndex];
					// SingleOrDefault throws if two children share the type. If no child matches,
					// currentNode becomes null and the loop stops.
					currentNode = currentNode.SingleOrDefault((TypesTreeNode candidate) => { return candidate.Type == currentNodeObjectType; });
					pathComponentIndex++;
				}

				// For example, the path {Database, Table} takes Root's Database child, then that
				// node's Table child. Any failed step leaves null. An empty path returns Root.
				if (pathComponentIndex == nodePath.Length)
					treeNode = currentNode;
			}
			else
				treeNode = this.Root;

			return treeNode;
		}

		public DbObjectType GetChildrenMask(TypesTreeNode treeNode)
		{
			DbObjectType mask = DbObjectType.Unknown;
			if (treeNode != null)
				foreach (TypesTreeNode childNode in treeNode)
					mask |= childNode.Type | this.GetChildrenMask(childNode);

			return mask;
		}

		public DbObjectType GetChildrenMask(params DbObjectType[] nodePath)
		{
			TypesTreeNode treeNode = this.FindNode(nodePath);
			return this.GetChildrenMask(treeNode);
		}
	}
}
