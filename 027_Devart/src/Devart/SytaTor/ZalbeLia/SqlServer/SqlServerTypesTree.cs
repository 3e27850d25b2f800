/*
 * Builds the SQL Server tree of object types for the base ServerTypesTree. InitializeRoot
 * assembles nested TypesTreeNode initializers, in which each listed type is a child that its
 * enclosing node can own. GetDataTypes then looks up the nodes that act as data types. One
 * Database subtree is built and placed under the server root directly, with deep copies of it
 * under the LinkedServer and nested Server nodes.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    /// <summary>
    /// Represents tree of objects like database which server can be the owner of
    /// according the SQL Server dialect
    /// </summary>
    internal class SqlServerTypesTree : ServerTypesTree<SqlServerTypesTree>
    {
        /// <summary>
        /// Returns a Server root. The database subtree is built first and held in a local, so it
        /// can be inserted once directly and copied twice. Collection initializers call
        /// TypesTreeNode.Add for each entry: a bare DbObjectType becomes a leaf, and a nested
        /// TypesTreeNode brings its own children.
        /// </summary>
        protected override TypesTreeNode InitializeRoot()
        {
            // Database directly owns 23 leaf types, from Assembly to Permission, plus one Schema
            // node. Schema owns eight leaf types and eight object nodes, and each object node's
            // children are the members that can follow that object's name. Trigger is listed under
            // Database, Schema and Server. Synonym lists Table's eight children plus Parameter, so
            // a synonym can take either table members or routine parameters.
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
                        DbObjectType.Parameter,
                    },
                    new TypesTreeNode(DbObjectType.Procedure)
                    {
                        DbObjectType.Parameter,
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
            // The Server root owns server-wide leaves such as Login and Session and the original
            // databaseNode. It also owns LinkedServer and nested Server nodes, and each gets its
            // own GetDeepCopy of the database node. A path such as server.database.schema.table
            // therefore has the same database shape without one node instance sitting under two
            // parents.
            TypesTreeNode rootNode = new TypesTreeNode(DbObjectType.Server)
            {
                DbObjectType.Login, DbObjectType.Permission, DbObjectType.ServerRole, 
                DbObjectType.Collation, DbObjectType.Language, DbObjectType.Trigger,
                DbObjectType.Session, 
                databaseNode,
                new TypesTreeNode(DbObjectType.LinkedServer){databaseNode.GetDeepCopy()},
                new TypesTreeNode(DbObjectType.Server){databaseNode.GetDeepCopy()},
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
                        // SystemDataType, Sql92DataType and SystemSuperType each own the same
                        // three function nodes (built-in, built-in table and change-source), and
                        // each of these takes only Parameter children. All nine nodes are written
                        // out separately, so each group changes on its own.
                        DbObjectType.Parameter,
                    },
                    new TypesTreeNode(DbObjectType.BuiltInTableFunction)
                    {
                        DbObjectType.Parameter,
                    },
                    new TypesTreeNode(DbObjectType.ChangeSourceFunction)
                    {
                        DbObjectType.Parameter,
                    }
                },
                new TypesTreeNode(DbObjectType.Sql92DataType)
                {
                    new TypesTreeNode(DbObjectType.BuiltInFunction)
                    {
                        // The same three function nodes as under SystemDataType, here for the
                        // Sql92DataType group.
                        DbObjectType.Parameter,
                    },
                    new TypesTreeNode(DbObjectType.BuiltInTableFunction)
                    {
                        DbObjectType.Parameter,
                    },
                    new TypesTreeNode(DbObjectType.ChangeSourceFunction)
                    {
                        DbObjectType.Parameter,
                    }
                },
                new TypesTreeNode(DbObjectType.SystemSuperType)
                {
                    new TypesTreeNode(DbObjectType.BuiltInFunction)
                    {
                        // The same again for SystemSuperType. GetDataTypes returns all three of
                        // these group nodes.
                        DbObjectType.Parameter,
                    },
                    new TypesTreeNode(DbObjectType.BuiltInTableFunction)
                    {
                        DbObjectType.Parameter,
                    },
                    new TypesTreeNode(DbObjectType.ChangeSourceFunction)
                    {
                        DbObjectType.Parameter,
                    }
                },
                DbObjectType.Cursor,
                DbObjectType.Variable,
                DbObjectType.Parameter,
                DbObjectType.CursorVariable,
                DbObjectType.CursorParameter,
                DbObjectType.Label,
                DbObjectType.Transaction,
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
                    DbObjectType.ColumnKeyword,
                },
            };
            // The root ends with query-local leaves such as Cursor, Variable and Label. It also
            // holds five nodes, Alias, CteTable, DmlAlias, UnnamedQuery and ColumnPrefix, and each
            // of them owns only Column and ColumnKeyword.
            return rootNode;
        }

        /// <summary>
        /// Collects six data-type nodes: first three user-defined kinds reached through Database
        /// and Schema, then the three system type groups directly under the root. Each FindNode
        /// call lists a path in the nesting that InitializeRoot builds, for example Database,
        /// Schema, UserDataType. The copies under LinkedServer and the nested Server are not
        /// included.
        /// </summary>
        protected override IList<TypesTreeNode> GetDataTypes()
        {
            List<TypesTreeNode> dataTypes =new List<TypesTreeNode>();
            dataTypes.Add(FindNode(DbObjectType.Database, DbObjectType.Schema, DbObjectType.UserDataType));
            dataTypes.Add(FindNode(DbObjectType.Database, DbObjectType.Schema, DbObjectType.ClrDataType));
            dataTypes.Add(FindNode(DbObjectType.Database, DbObjectType.Schema, DbObjectType.UserTableType));
            dataTypes.Add(FindNode(DbObjectType.SystemDataType));
            dataTypes.Add(FindNode(DbObjectType.Sql92DataType));
            dataTypes.Add(FindNode(DbObjectType.SystemSuperType));
            return dataTypes;
        }
    }
}
