/*
 * Builds the SQL Server object hierarchy as a tree of TypesTreeNode values, where each node names
 * an object type and lists the types that may appear beneath it. InitializeRoot builds the tree
 * under a Server root. GetDataTypes then picks out the nodes that hold data types by walking type
 * paths through that tree with FindNode. The SQL Server search tree builder gets this structure
 * through SqlServerTypesTree.Instance and reads node types and ChildrenMask values from it, so a
 * change here alters which object kinds may follow which during name lookup.
 */
using System;
using System.Collections.Generic;

using Devart.SytaTor.DeclarationRepository.SqlServer;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	/// <summary>
	/// Represents holder of SQL tree structure
	/// </summary>
	public class SqlServerTypesTree : ServerTypesTree<SqlServerTypesTree>
	{
		/// <summary>
		/// Initializes object root node for the Sql Server types tree
		/// </summary>
		protected override TypesTreeNode InitializeRoot()
		{
			// The database branch is built first and kept in a variable because it is used twice:
			// directly under Server, and as a copy under LinkedServer. The nested collection
			// initializers depend on TypesTreeNode accepting both bare DbObjectType values, which
			// become leaf children, and nested TypesTreeNode instances, which carry their own
			// children. Trigger is listed both at database level and inside Schema, so both
			// placements exist in the tree.
			TypesTreeNode databaseNode = new TypesTreeNode(DbObjectType.Database)
				{
					DbObjectType.Assembly,
					DbObjectType.Trigger,
					DbObjectType.User,
					DbObjectType.ApplicationRole,
					DbObjectType.DatabaseRole,
					DbObjectType.EventNotification,
					DbObjectType.FileGroup,
					DbObjectType.FulltextCatalog,
					DbObjectType.FulltextStoplist,
					DbObjectType.MessageType,
					DbObjectType.Contract,
					DbObjectType.Service,
					DbObjectType.Route,
					DbObjectType.RemoteServiceBinding,
					DbObjectType.BrokerPriority,
					DbObjectType.SymmetricKey,
					DbObjectType.AsymmetricKey,
					DbObjectType.Certificate,
					DbObjectType.Signature,
					DbObjectType.SearchPropertyList,
					DbObjectType.PartitionFunction,
					DbObjectType.PartitionScheme,
					DbObjectType.Permission,
					new TypesTreeNode(DbObjectType.Schema)
					{
						DbObjectType.Trigger,
						DbObjectType.XmlSchemaCollection,
						DbObjectType.Queue,
						DbObjectType.UserDataType,
						DbObjectType.ClrDataType,
						DbObjectType.Sequence,
						DbObjectType.Rule,
						DbObjectType.Default,
						new TypesTreeNode(DbObjectType.UserTableType)
						{
							DbObjectType.Column,
							DbObjectType.ColumnKeyword,
							DbObjectType.Index,
							DbObjectType.UniqueKey,
							DbObjectType.CheckConstraint,
							DbObjectType.DefaultConstraint
						},
						new TypesTreeNode(DbObjectType.Table)
						{
							DbObjectType.Column,
							DbObjectType.ColumnKeyword,
							DbObjectType.Index,
							DbObjectType.UniqueKey,
							DbObjectType.CheckConstraint,
							DbObjectType.DefaultConstraint,
							DbObjectType.Statistic,
							DbObjectType.ForeignKey
						},
						new TypesTreeNode(DbObjectType.View)
						{
							DbObjectType.Column,
							DbObjectType.ColumnKeyword,
							DbObjectType.Statistic,
							DbObjectType.Index
						},
						new TypesTreeNode(DbObjectType.TableValuedFunction)
						{
							DbObjectType.Parameter,
							DbObjectType.Column,
							DbObjectType.ColumnKeyword,
							DbObjectType.Index,
							DbObjectType.UniqueKey,
							DbObjectType.CheckConstraint,
							DbObjectType.DefaultConstraint
						},
						new TypesTreeNode(DbObjectType.Function)
						{
							DbObjectType.Parameter
						},
						new TypesTreeNode(DbObjectType.Procedure)
						{
							DbObjectType.Parameter
						},
						new TypesTreeNode(DbObjectType.Synonym)
						{
							DbObjectType.Column,
							DbObjectType.ColumnKeyword,
							DbObjectType.Index,
							DbObjectType.UniqueKey,
							DbObjectType.CheckConstraint,
							DbObjectType.DefaultConstraint,
							DbObjectType.Statistic,
							DbObjectType.ForeignKey,
							DbObjectType.Parameter
						},
						new TypesTreeNode(DbObjectType.MappedStoredRoutine)
						{
							DbObjectType.Parameter
						}
					}
				};
			
			// The deep copy gives the linked-server branch its own nodes instead of sharing the
			// instance placed under Server. It is taken after the whole initializer above has run,
			// so every child type added to databaseNode also appears in the copy.
			TypesTreeNode internalDatabaseNode = databaseNode.GetDeepCopy();

			// Besides server-wide objects and both database branches, the root holds the built-in
			// routine and data-type groups and the local names of a batch, such as variables,
			// cursors and labels. The alias-like nodes at the end each allow only Column and
			// ColumnKeyword as children.
			return new TypesTreeNode(DbObjectType.Server)
			{
				DbObjectType.Login,
				DbObjectType.Permission,
				DbObjectType.ServerRole,
				DbObjectType.Collation,
				DbObjectType.Language,
				DbObjectType.Trigger,
				DbObjectType.Session,
				databaseNode,
				new TypesTreeNode(DbObjectType.LinkedServer)
				{
					internalDatabaseNode
				},
				DbObjectType.SystemVariable,
				new TypesTreeNode(DbObjectType.BuiltInFunction)
				{
					DbObjectType.Parameter
				},
				new TypesTreeNode(DbObjectType.BuiltInTableFunction)
				{
					DbObjectType.Parameter
				},
				new TypesTreeNode(DbObjectType.BuiltInProcedure)
				{
					DbObjectType.Parameter
				},
				new TypesTreeNode(DbObjectType.SystemDataType)
				{
					new TypesTreeNode(DbObjectType.BuiltInFunction)
					{
						// SystemDataType, Sql92DataType and SystemSuperType each repeat the same
						// three routine nodes with only Parameter children. A change made to one
						// of these groups has to be repeated in the other two to keep them alike.
						DbObjectType.Parameter
					},
					new TypesTreeNode(DbObjectType.BuiltInTableFunction)
					{
						DbObjectType.Parameter
					},
					new TypesTreeNode(DbObjectType.ChangeSourceFunction)
					{
						DbObjectType.Parameter
					}
				},
				new TypesTreeNode(DbObjectType.Sql92DataType)
				{
					new TypesTreeNode(DbObjectType.BuiltInFunction)
					{
						DbObjectType.Parameter
					},
					new TypesTreeNode(DbObjectType.BuiltInTableFunction)
					{
						DbObjectType.Parameter
					},
					new TypesTreeNode(DbObjectType.ChangeSourceFunction)
					{
						DbObjectType.Parameter
					}
				},
				new TypesTreeNode(DbObjectType.SystemSuperType)
				{
					new TypesTreeNode(DbObjectType.BuiltInFunction)
					{
						DbObjectType.Parameter
					},
					new TypesTreeNode(DbObjectType.BuiltInTableFunction)
					{
						DbObjectType.Parameter
					},
					new TypesTreeNode(DbObjectType.ChangeSourceFunction)
					{
						DbObjectType.Parameter
					}
				},
				DbObjectType.Cursor,
				DbObjectType.Variable,
				DbObjectType.Parameter,
				DbObjectType.CursorVariable,
				DbObjectType.CursorParameter,
				DbObjectType.Label,
				DbObjectType.ColumnAlias,
				new TypesTreeNode(DbObjectType.Alias)
				{
					DbObjectType.Column,
					DbObjectType.ColumnKeyword
				},
				new TypesTreeNode(DbObjectType.CteTable)
				{
					DbObjectType.Column,
					DbObjectType.ColumnKeyword
				},
				new TypesTreeNode(DbObjectType.DmlAlias)
				{
					DbObjectType.Column,
					DbObjectType.ColumnKeyword
				},
				new TypesTreeNode(DbObjectType.UnnamedQuery)
				{
					DbObjectType.Column,
					DbObjectType.ColumnKeyword
				},
				new TypesTreeNode(DbObjectType.ColumnPrefix)
				{
					DbObjectType.Column,
					DbObjectType.ColumnKeyword
				}
			};
		}

		/// <summary>
		/// Gets the <see cref="TypesTreeNode"/> items representing data types
		/// </summary>
		protected override IList<TypesTreeNode> GetDataTypes()
		{
			// Collects six data-type nodes: the three user-defined ones nested under Database and
			// Schema, and the three built-in groups placed directly below Server. Each FindNode
			// argument list follows the nesting built in InitializeRoot, so moving one of these
			// nodes in the tree means updating its path here too.
			List<TypesTreeNode> result = new List<TypesTreeNode>();
			result.Add(this.FindNode(DbObjectType.Database, DbObjectType.Schema, DbObjectType.UserDataType));
			result.Add(this.FindNode(DbObjectType.Database, DbObjectType.Schema, DbObjectType.ClrDataType));
			result.Add(this.FindNode(DbObjectType.Database, DbObjectType.Schema, DbObjectType.UserTableType));
			result.Add(this.FindNode(DbObjectType.SystemDataType));
			result.Add(this.FindNode(DbObjectType.Sql92DataType));
			result.Add(this.FindNode(DbObjectType.SystemSuperType));
			return result;
		}
	}
}
