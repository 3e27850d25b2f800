using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The base class which represents the server objects tree.
    /// </summary>
    public abstract class ServerTypesTree : IServerTypesTree
    {
        #region Instance Fields

        private TypesTreeNode root;
        private TypesTreeNode database;
        private IList<TypesTreeNode> dataTypes;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the root node of the hierarchy.
        /// </summary>
        /// <value>A <see cref="TypesTreeNode"/> object.</value>
        public TypesTreeNode Root
        {
            get { return root; }
            private set { root = value; }
        }

        /// <summary>
        /// Gets the node of <see cref="DbObjectType.Database"/> type.
        /// </summary>
        /// <value>A <see cref="TypesTreeNode"/> object.</value>
        public TypesTreeNode Database
        {
            get { return database; }
            private set { database = value; }
        }

        /// <summary>
        /// Gets the list of all data types supported by the database server.
        /// </summary>
        /// <value>A <see cref="List`1"/> object.</value>
        public IList<TypesTreeNode> DataTypes
        {
            get { return dataTypes; }
            private set { dataTypes = value; }
        }
        #endregion

        #region ctor(s)
        public ServerTypesTree()
        {
            // InitializeRoot runs from the base constructor before any derived constructor body,
            // so overrides must not rely on fields the derived class sets in its own constructor.
            root = InitializeRoot();
            // Needs Root already assigned; FindNode walks from Root, and a tree without a Database
            // node directly under the root leaves this null.
            database = FindNode(DbObjectType.Database);
            // Also called from the base constructor, so the same rule applies to overrides as for
            // InitializeRoot.
            dataTypes = GetDataTypes();
        }
        #endregion

        #region Methods

        //Méthodes de création du TypesTree
        protected abstract TypesTreeNode InitializeRoot();
        protected abstract IList<TypesTreeNode> GetDataTypes();

        /// <summary>
        /// Shared by every instance; subclasses change the set by overriding TableSourceTypes
        /// rather than this field.
        /// </summary>
        private static readonly BitSet tableSourceTypes = DeclarationType.Table | DeclarationType.View | DeclarationType.MaterializedView |
            DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Synonym |
            DeclarationType.TableValuedFunction | DeclarationType.MappedTableValuedFunction | DeclarationType.BuiltInTableFunction |
            DeclarationType.CteTable | DeclarationType.DmlAlias;

        /// <summary>
        /// Gets the set of declaration types which represents table sources.
        /// </summary>
        /// <value>A <see cref="BitSet"/> value.</value>
        public virtual BitSet TableSourceTypes
        {
            get { return tableSourceTypes; }
        }

        /// <summary>
        /// Determines if a <see cref="IDeclaration"/> object represents a table source (table, view, materialized view, synonym or user-defined function.)
        /// </summary>
        /// <param name="declaration">The declaration object to check.</param>
        /// <returns>
        /// <see langword="true"/> if the specified declaration object represents a table source.
        /// </returns>
        public bool IsTableSource(IDeclaration declaration)
        {
            bool result = false;
            // Aliases, synonyms and unnamed queries are judged by what they point to, not by their
            // own type bit.
            if (declaration.Type == DeclarationType.Alias ||
                declaration.Type == DeclarationType.Synonym ||
                declaration.Type == DeclarationType.UnnamedQuery)
            {
                // A subquery reference always yields rows, so it counts without looking further.
                if (declaration is SubqueryReferenceDeclaration)
                {
                    result = true;
                }
                else
                {
                    ReferenceDeclaration reference = declaration as ReferenceDeclaration;
                    // An alias whose target could not be resolved is still treated as a table
                    // source; otherwise the check recurses into the target, which is assumed to be
                    // acyclic.
                    result = reference != null &&
                             ((reference.Type == DeclarationType.Alias &&
                              reference.State == ReferenceState.UnknownReference) ||
                              (reference.ReferencedDeclaration != null &&
                              IsTableSource(reference.ReferencedDeclaration)));
                }
            }
            else if (declaration.Type == DeclarationType.Variable ||
                    declaration.Type == DeclarationType.Parameter)
            {
                // A variable or parameter is a table source only when typed by a user table type
                // or when it has members of its own.
                ITypedDeclaration typedDeclaration = declaration as ITypedDeclaration;
                ICompositeDeclaration refDeclaration = declaration as ICompositeDeclaration;
                return (typedDeclaration != null &&
                        typedDeclaration.TypeDeclaration != null &&
                        typedDeclaration.TypeDeclaration.Type == DeclarationType.UserTableType) ||
                       (refDeclaration != null && !refDeclaration.Members.IsEmpty);
            }
            else
            {
                // Any other declaration counts when its type shares at least one bit with
                // TableSourceTypes.
                result = (declaration.Type & TableSourceTypes) != DeclarationType.None;
            }
            return result;
        }

        /// <summary>
        /// Provides the tree node with the specified path.
        /// </summary>
        /// <param name="nodePath">An array of node path components.</param>
        /// <returns>The <see cref="TypesTreeNode"/> object with the specified path.</returns>
        public TypesTreeNode FindNode(params DbObjectType[] nodePath)
        {
            TypesTreeNode result = null;

            // An empty path means the root itself.
            if (nodePath.Length > 0)
            {
                TypesTreeNode node = Root;
                int i = 0;
                for (; i < nodePath.Length && node != null; i++)
                {
                    DbObjectType type = nodePath[i];
                    // Each step must match exactly one child of that type; SingleOrDefault throws
                    // if two children share a type.
                    node = node.SingleOrDefault(candidate => candidate.Type == type);
                }
                // The loop can also stop early when no child matched, and the null node is
                // returned either way.
                if (i == nodePath.Length)
                {
                    result = node;
                }
            }
            else
            {
                result = Root;
            }
            return result;
        }

        /// <summary>
        /// Gets the mask that combines <see cref="DbObjectType"/> values of all children of the specified node.
        /// </summary>
        /// <param name="treeNode">The tree node object.</param>
        /// <returns>A <see cref="DbObjectType"/> mask.</returns>
        public DbObjectType GetChildrenMask(TypesTreeNode treeNode)
        {
            // Collects the types of all descendants, not just direct children, and gives Unknown
            // for a null or leaf node.
            DbObjectType result = DbObjectType.Unknown;
            if (treeNode != null)
            {
                foreach (TypesTreeNode child in treeNode)
                {
                    result |= child.Type | GetChildrenMask(child);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the mask that combines <see cref="DbObjectType"/> values of all children of the node with the specified path.
        /// </summary>
        /// <param name="nodePath">An array of node path components..</param>
        /// <returns>A <see cref="DbObjectType"/> mask.</returns>
        public DbObjectType GetChildrenMask(params DbObjectType[] nodePath)
        {
            TypesTreeNode node = FindNode(nodePath);
            return GetChildrenMask(node);
        }

        #endregion
    }
}
