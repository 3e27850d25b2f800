/*
 * Defines the tree of SQL Server object types used by ServerTypesTree, rooted at Server, and lists
 * which nodes count as data types. InitializeRoot builds one database subtree and places it three
 * times: directly under the server, and as separate copies under linked servers and nested
 * servers. GetDataTypes looks up six nodes by their type paths, so those paths must match the
 * shape InitializeRoot builds.
 */
namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Core.Search;
    using Devart.Shell;
    using System;

    internal class SqlServerTypesTree : ServerTypesTree
    {
        protected override TypesTreeNode InitializeRoot()
        {
            // Database holds database-level objects such as users, roles, keys and partitions,
            // plus one Schema child for schema-scoped objects. Tables, views, table types,
            // table-valued functions and synonyms nest columns and related items, while functions,
            // procedures and mapped routines nest only Parameter. Synonym carries Table's children
            // plus Parameter. Trigger appears both at database level and inside Schema, and
            // Permission both here and under Server, so one type can sit on several paths.
            TypesTreeNode inner = new TypesTreeNode(DbObjectType.Database) {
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
                DbObjectType.ColumnMasterKey,
                DbObjectType.SearchPropertyList,
                DbObjectType.PartitionFunction,
                DbObjectType.PartitionScheme,
                DbObjectType.Permission,
                new TypesTreeNode(DbObjectType.Schema) { 
                    DbObjectType.Trigger,
                    DbObjectType.XmlSchemaCollection,
                    DbObjectType.Queue,
                    DbObjectType.UserDataType,
                    DbObjectType.ClrDataType,
                    DbObjectType.Sequence,
                    DbObjectType.Rule,
                    DbObjectType.Default,
                    new TypesTreeNode(DbObjectType.UserTableType) { DbObjectType.Column, DbObjectType.ColumnKeyword, DbObjectType.Index, DbObjectType.UniqueKey, DbObjectType.CheckConstraint, DbObjectType.DefaultConstraint },
                    new TypesTreeNode(DbObjectType.Table) { DbObjectType.Column, DbObjectType.ColumnKeyword, DbObjectType.Index, DbObjectType.UniqueKey, DbObjectType.CheckConstraint, DbObjectType.DefaultConstraint, DbObjectType.Statistic, DbObjectType.ForeignKey },
                    new TypesTreeNode(DbObjectType.View) { DbObjectType.Column, DbObjectType.ColumnKeyword, DbObjectType.Statistic, DbObjectType.Index },
                    new TypesTreeNode(DbObjectType.TableValuedFunction) { DbObjectType.Parameter, DbObjectType.Column, DbObjectType.ColumnKeyword, DbObjectType.Index, DbObjectType.UniqueKey, DbObjectType.CheckConstraint, DbObjectType.DefaultConstraint },
                    new TypesTreeNode(DbObjectType.Function) { DbObjectType.Parameter },
                    new TypesTreeNode(DbObjectType.Procedure) { DbObjectType.Parameter },
                    new TypesTreeNode(DbObjectType.Synonym) { DbObjectType.Column, DbObjectType.ColumnKeyword, DbObjectType.Index, DbObjectType.UniqueKey, DbObjectType.CheckConstraint, DbObjectType.DefaultConstraint, DbObjectType.Statistic, DbObjectType.ForeignKey, DbObjectType.Parameter },
                    new TypesTreeNode(DbObjectType.MappedStoredRoutine) { DbObjectType.Parameter },
                    new TypesTreeNode(DbObjectType.MappedTableValuedFunction) { DbObjectType.Parameter }
                }
             };
            // inner itself goes under Server, while LinkedServer and the nested Server each get
            // their own GetDeepCopy result rather than inner. SystemDataType, Sql92DataType and
            // SystemSuperType each hold built-in, table and change-source functions with
            // parameters. Alias, CteTable, DmlAlias, UnnamedQuery and ColumnPrefix hold only
            // Column and ColumnKeyword.
            return new TypesTreeNode(DbObjectType.Server) { DbObjectType.SqlServerOleDbProvider, DbObjectType.Login, DbObjectType.Permission, DbObjectType.ServerRole, DbObjectType.Collation, DbObjectType.Language, DbObjectType.Trigger, DbObjectType.Session, inner, new TypesTreeNode(DbObjectType.LinkedServer) { inner.GetDeepCopy() }, new TypesTreeNode(DbObjectType.Server) { inner.GetDeepCopy() }, DbObjectType.SystemVariable, new TypesTreeNode(DbObjectType.BuiltInFunction) { DbObjectType.Parameter }, new TypesTreeNode(DbObjectType.BuiltInTableFunction) { DbObjectType.Parameter }, new TypesTreeNode(DbObjectType.BuiltInProcedure) { DbObjectType.Parameter }, new TypesTreeNode(DbObjectType.SystemDataType) { new TypesTreeNode(DbObjectType.BuiltInFunction) { DbObjectType.Parameter }, new TypesTreeNode(DbObjectType.BuiltInTableFunction) { DbObjectType.Parameter }, new TypesTreeNode(DbObjectType.ChangeSourceFunction) { DbObjectType.Parameter } }, new TypesTreeNode(DbObjectType.Sql92DataType) { new TypesTreeNode(DbObjectType.BuiltInFunction) { DbObjectType.Parameter }, new TypesTreeNode(DbObjectType.BuiltInTableFunction) { DbObjectType.Parameter }, new TypesTreeNode(DbObjectType.ChangeSourceFunction) { DbObjectType.Parameter } }, new TypesTreeNode(DbObjectType.SystemSuperType) { new TypesTreeNode(DbObjectType.BuiltInFunction) { DbObjectType.Parameter }, new TypesTreeNode(DbObjectType.BuiltInTableFunction) { DbObjectType.Parameter }, new TypesTreeNode(DbObjectType.ChangeSourceFunction) { DbObjectType.Parameter } }, DbObjectType.Cursor, DbObjectType.Variable, DbObjectType.Parameter, DbObjectType.CursorVariable, DbObjectType.CursorParameter, DbObjectType.Label, DbObjectType.Transaction, DbObjectType.ColumnAlias, new TypesTreeNode(DbObjectType.Alias) { DbObjectType.Column, DbObjectType.ColumnKeyword }, new TypesTreeNode(DbObjectType.CteTable) { DbObjectType.Column, DbObjectType.ColumnKeyword }, new TypesTreeNode(DbObjectType.DmlAlias) { DbObjectType.Column, DbObjectType.ColumnKeyword }, new TypesTreeNode(DbObjectType.UnnamedQuery) { DbObjectType.Column, DbObjectType.ColumnKeyword }, new TypesTreeNode(DbObjectType.ColumnPrefix) { DbObjectType.Column, DbObjectType.ColumnKeyword } };
        }

        protected override System.Collections.Generic.IList<TypesTreeNode> GetDataTypes()
        {
            // Returns six nodes in a fixed order: three schema-scoped user types first, then the
            // three built-in type families.
            System.Collections.Generic.List<TypesTreeNode> nodes = new System.Collections.Generic.List<TypesTreeNode>();
            // Whatever FindNode returns is added unchecked; the list is never filtered.
            nodes.Add(base.FindNode(new DbObjectType[] { DbObjectType.Database, DbObjectType.Schema, DbObjectType.UserDataType }));
            nodes.Add(base.FindNode(new DbObjectType[] { DbObjectType.Database, DbObjectType.Schema, DbObjectType.ClrDataType }));
            nodes.Add(base.FindNode(new DbObjectType[] { DbObjectType.Database, DbObjectType.Schema, DbObjectType.UserTableType }));
            // These single-step paths name server-level children, unlike the Database, Schema
            // paths above.
            nodes.Add(base.FindNode(new DbObjectType[] { DbObjectType.SystemDataType }));
            nodes.Add(base.FindNode(new DbObjectType[] { DbObjectType.Sql92DataType }));
            nodes.Add(base.FindNode(new DbObjectType[] { DbObjectType.SystemSuperType }));
            return nodes;
        }
    }
}
