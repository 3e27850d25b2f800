/*
 * Builds the SQL Server pieces that the ZalbeLia features ask their factory for: code contexts
 * made from DeclarationType flag sets, context helpers, declaration search strategies, window
 * controllers and a keyword comparer. A static constructor first edits the type sets that
 * ZalbeLiaFactory keeps per context class. CreateContext then maps each CodeContexts value either
 * to a dedicated context class or to a plain CodeContext built from one to three flag sets. Each
 * factory method handles the values it knows and passes every other value to the base class,
 * except CreateSearchStrategy, which returns null for them. The ICodeContextsFactory entry point
 * leads into the same CreateContext.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System;
    using System.Collections.Generic;
    using Devart.Shell;
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia.Core;
    using Devart.SytaTor.ZalbeLia.Core.Contexts;
    using Devart.SytaTor.ZalbeLia.Core.Features.Common;
    using Devart.SytaTor.ZalbeLia.Core.Search;

    /// <summary>
    /// Declares no fields of its own. Each override either returns a constant or builds a new
    /// object from its arguments and the container, so instances carry only the state that the base
    /// class keeps.
    /// </summary>
    internal class SqlServerCompleteFactory : ZalbeLiaFactory, ICodeContextsFactory
    {
        /// <summary>
        /// Runs once per AppDomain, before the first instance is created or any static member is
        /// touched. It changes the type sets that ZalbeLiaFactory keeps per context class, so
        /// every user of those context classes sees the change, not only this factory.
        /// </summary>
        static SqlServerCompleteFactory()
        {
            // SelectColumnContext gains CteTable, Schema, TableValuedFunction and SystemVariable
            // in the first type-set argument and LinkedServer in the second; the last two
            // arguments are null. The CorrelatedSelectColumn and OutputColumn cases below build
            // SelectColumnContext directly.
            ZalbeLiaFactory.AddTypesToContext(typeof(SelectColumnContext),
                DeclarationType.CteTable
                | DeclarationType.Schema
                | DeclarationType.TableValuedFunction
                | DeclarationType.SystemVariable,
                DeclarationType.LinkedServer, null, null
            );

            // DefaultValueContext gains Schema and SystemVariable, in the first argument only.
            ZalbeLiaFactory.AddTypesToContext(typeof(DefaultValueContext),
                DeclarationType.Schema
                | DeclarationType.SystemVariable, null, null, null
            );

            // The key is typeof(SynonymCodeContext) itself, while the SynonymCode case below
            // builds SqlServerSynonymCodeContext.
            ZalbeLiaFactory.AddTypesToContext(typeof(SynonymCodeContext),
                DeclarationType.Schema, null, null, null
            );

            // DmlSelectListContext gains LinkedServer and Server in the first argument; the other
            // three are null.
            ZalbeLiaFactory.AddTypesToContext(typeof(DmlSelectListContext),
                DeclarationType.LinkedServer
                | DeclarationType.Server, null, null, null
            );
            
            // The first argument is null here, so only the second set of DataTypeContext is
            // touched, with Database.
            ZalbeLiaFactory.AddTypesToContext(typeof(DataTypeContext),
                null,
                DeclarationType.Database, null, null
            );

            // RemoveTypesFromContext takes three type-set arguments, one fewer than
            // AddTypesToContext. The removals run after all the additions, so they act on sets
            // that already hold this factory's additions. BuiltInTableFunction is not among the
            // types added above.
            ZalbeLiaFactory.RemoveTypesFromContext(typeof(SelectColumnContext), DeclarationType.BuiltInTableFunction, null, null);
            ZalbeLiaFactory.RemoveTypesFromContext(typeof(DataTypeContext), null, DeclarationType.Database, null);
        }

        /// <summary>
        /// Passes the container straight to the base. The helpers, strategies and controllers built
        /// below all receive the factory's container, so they share whatever services that one
        /// container resolves.
        /// </summary>
        public SqlServerCompleteFactory(IIocContainer iocContainer) : base(iocContainer)
        {
        }

        /// <summary>
        /// A constant string handed to the base factory; every instance reports the same value.
        /// </summary>
        protected override string OptionGroupId { get { return "ZalbeLiaSqlServer"; } }

        /// <summary>
        /// Ties the factory to the shared Constants.SqlProviderId rather than to a value of its
        /// own.
        /// </summary>
        public override Guid ProviderId { get { return Constants.SqlProviderId; } }

        /// <summary>
        /// Each case shown here builds a new object on every call, even for the same value. A
        /// caller can therefore change its result, as the CrudColumnListWithVariable case does,
        /// without touching contexts held by other callers.
        /// </summary>
        public override ICodeContext CreateContext(CodeContexts codeContext)
        {
            // Stays null only if the base call in the default case returns null, because every
            // listed case either assigns it or returns early.
            ICodeContext context = null;
            // The cases from OleDbProviders onward return at once instead of breaking. The result
            // is the same, since nothing after the switch changes context.
            switch (codeContext)
            {
                case CodeContexts.UserFunctions:
                    context = new UserFunctionsContext(codeContext);
                    break;
                case CodeContexts.UserOrBuiltInFunctions:
                    context = new UserOrBuiltInFunctionsContext(codeContext);
                    break;
                case CodeContexts.UserFunctionOrHybrid:
                    context = new UserFunctionOrHybridContext(codeContext);
                    break;
                case CodeContexts.Variable:
                    // LabelVariable further down builds the same Variable | Parameter set. The two
                    // differ only in the CodeContexts value they carry.
                    context = new CodeContext(codeContext, DeclarationType.Variable | DeclarationType.Parameter);
                    break;
                case CodeContexts.Cursor:
                    context = new CursorContext(codeContext);
                    break;
                case CodeContexts.ForInto:
                    context = new ForIntoContext(codeContext);
                    break;
                case CodeContexts.Schema:
                    context = new SqlSchemaContext(codeContext);
                    break;
                case CodeContexts.DataType:
                    context = new SqlDataTypeContext(codeContext);
                    break;
                case CodeContexts.UserDataType:
                    context = new UserDataTypeContext(codeContext);
                    break;
                case CodeContexts.SynonymCode:
                    context = new SqlServerSynonymCodeContext(codeContext);
                    break;
                case CodeContexts.DmlSelectList:
                    context = new SqlDmlSelectListContext(codeContext);
                    break;
                case CodeContexts.AllUserDefinedObjects:
                    // CorrelationDmlQueryTableSource and ObjectDataset use this same four-flag
                    // set, but each case builds its own context, so changing one set leaves the
                    // others as they are.
                    context = new CodeContext(codeContext, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
                    break;
                // QueryTableSource falls through to SelectColumn. Both get
                // SqlServerSelectColumnContext, which still receives the CodeContexts value it was
                // asked for.
                case CodeContexts.QueryTableSource:
                case CodeContexts.SelectColumn:
                    context = new SqlServerSelectColumnContext(codeContext);
                    break;
                case CodeContexts.Execute:
                    context = new ExecuteContext(codeContext);
                    break;
                case CodeContexts.Params:
                    context = new ExecuteRoutineParametersContext(codeContext);
                    break;
                case CodeContexts.SimpleTableSourceWithChangeSource:
                    context = new SimpleTableSourceWithChangeSourceContext(codeContext);
                    break;
                case CodeContexts.Dbcc:
                    context = new DbccContext(codeContext);
                    break;
                case CodeContexts.Trigger:
                    context = new TriggerContext(codeContext);
                    break;
                case CodeContexts.TableSourceContext:
                    context = new TableSourceContextContext(codeContext);
                    break;
                case CodeContexts.Insert:
                    context = new InsertContext(codeContext);
                    break;
                case CodeContexts.CorrelationDmlQueryTableSource:
                    context = new CodeContext(codeContext, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.Column_fnTableDefinition:
                    // Uses the same first two sets as FilteredObjectDataset, but the third
                    // argument is CodeContext.TypesTree.TableSourceTypes instead of Table | View.
                    context = new CodeContext(codeContext, DeclarationType.Column, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database, CodeContext.TypesTree.TableSourceTypes);
                    break;
                case CodeContexts.CrudColumnList:
                    context = new CrudColumnListContext(codeContext);
                    break;
                case CodeContexts.ColumnExceptList:
                    context = new ColumnExceptListContext(codeContext);
                    break;
                case CodeContexts.ConstraintColumns:
                    context = new ConstraintColumnContext(codeContext);
                    break;
                case CodeContexts.UserDataset:
                    context = new UserDatasetContext(codeContext);
                    break;
                case CodeContexts.UserDatasetInDatabase:
                    // Differs from UserDataset only by the extra Database argument.
                    context = new UserDatasetContext(codeContext, DeclarationType.Database);
                    break;
                case CodeContexts.ConstraintDatasetSource:
                    context = new CodeContext(codeContext, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.Synonym:
                    // The singular Synonym lists LinkedServer alone. The plural Synonyms case
                    // further down lists eleven flags.
                    context = new CodeContext(codeContext, DeclarationType.LinkedServer);
                    break;
                case CodeContexts.ObjectOwner:
                    context = new ObjectOwnerContext(codeContext, DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.DatabaseOwner:
                    context = new DatabaseOwnerContext(codeContext);
                    break;
                case CodeContexts.DatabaseOrSimple:
                    context = new SimpleDatabaseContext(codeContext);
                    break;
                case CodeContexts.Grant:
                    context = new GrantContext(codeContext);
                    break;
                case CodeContexts.Column:
                    context = new CodeContext(codeContext, DeclarationType.Column | DeclarationType.Database | DeclarationType.Schema | DeclarationType.Table);
                    break;
                case CodeContexts.CrudColumnListWithVariable:
                    // Builds the Column context through this same method, then adds Variable with
                    // Database as its second set. Because the recursive call passes
                    // CodeContexts.Column, the returned context carries Column and not
                    // CrudColumnListWithVariable, and any change to the Column case also changes
                    // this one. AddType acts on the new object only, so Column contexts handed to
                    // other callers are unaffected.
                    context = CreateContext(CodeContexts.Column);
                    context.AddType(DeclarationType.Variable, DeclarationType.Database);
                    break;
                case CodeContexts.XmlCollections:
                    context = new XmlCollectionContext(codeContext);
                    break;
                case CodeContexts.XmlSchemaCollection:
                    // Uses SqlNativeCommandContext with a flag set only, without the numeric
                    // argument that the sp_*option cases pass.
                    context = new SqlNativeCommandContext(codeContext, DeclarationType.XmlSchemaCollection | DeclarationType.Schema);
                    break;
                case CodeContexts.ColumnExceptList_bp:
                    context = new ColumnExceptListBpContext(codeContext);
                    break;
                case CodeContexts.AddDrop_bp:
                    context = new AddDropBpContext(codeContext);
                    break;
                case CodeContexts.ObjectType_bp:
                    context = new ObjectTypeContext(codeContext);
                    break;
                case CodeContexts.MethodWithBlackCode:
                    context = new MethodWithBlackCodeContext(codeContext);
                    break;
                case CodeContexts.SchemaBinding_bp:
                    // In the _bp object cases the first set names what is offered alongside
                    // Schema, and the second holds the owners, Schema | Database.
                    // FunctionSchemaBinding_bp is the one whose second set is Database alone.
                    context = new CodeContext(codeContext, DeclarationType.Table | DeclarationType.Schema, DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.FunctionSchemaBinding_bp:
                    context = new CodeContext(codeContext, DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Schema, DeclarationType.Database);
                    break;

                case CodeContexts.Procedure_bp:
                    context = new CodeContext(codeContext, DeclarationType.Procedure | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database);
                    break;

                case CodeContexts.FunctionTable_bp:
                    context = new CodeContext(codeContext, DeclarationType.TableValuedFunction | DeclarationType.Schema, DeclarationType.Schema | DeclarationType.Database);
                    break;

                case CodeContexts.AnsiStandardColumnList:
                    context = new AnsiStandardColumnListContext(codeContext);
                    break;
                case CodeContexts.AlterTable:
                    context = new AlterTableContext(codeContext);
                    break;
                case CodeContexts.CursorVariable:
                    // Extends the Variable case's set with CursorVariable, CursorParameter and
                    // ChangeSourceFunction.
                    context = new CodeContext(codeContext, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.CursorVariable | DeclarationType.CursorParameter | DeclarationType.ChangeSourceFunction);
                    break;
                case CodeContexts.OpenQuery:
                    context = new OpenQueryContext(codeContext);
                    break;
                case CodeContexts.Sp_procoption:
                    // Each sp_*option value comes in a pair with the same numeric argument 4 and
                    // the same flag set. The plain value builds SqlNativeCommandContext, and its
                    // _bp partner builds DotNetCommandContext.
                    context = new SqlNativeCommandContext(codeContext, 4, DeclarationType.Procedure);
                    break;
                case CodeContexts.Sp_procoption_bp:
                    context = new DotNetCommandContext(codeContext, 4, DeclarationType.Procedure);
                    break;
                case CodeContexts.Sp_funcoption:
                    context = new SqlNativeCommandContext(codeContext, 4, DeclarationType.Function | DeclarationType.TableValuedFunction);
                    break;
                case CodeContexts.Sp_funcoption_bp:
                    context = new DotNetCommandContext(codeContext, 4, DeclarationType.Function | DeclarationType.TableValuedFunction);
                    break;
                case CodeContexts.Sp_viewoption:
                    context = new SqlNativeCommandContext(codeContext, 4, DeclarationType.View);
                    break;
                case CodeContexts.Sp_viewoption_bp:
                    context = new DotNetCommandContext(codeContext, 4, DeclarationType.View);
                    break;
                case CodeContexts.Sp_triggeroption:
                    context = new SqlNativeCommandContext(codeContext, 4, DeclarationType.Trigger);
                    break;
                case CodeContexts.Sp_triggeroption_bp:
                    context = new DotNetCommandContext(codeContext, 4, DeclarationType.Trigger);
                    break;
                case CodeContexts.Sp_fulltext_table:
                    context = new Sp_fulltext_tableContext(codeContext);
                    break;
                case CodeContexts.Sp_fulltext_SetOption_T:
                    // The T variant uses SqlNativeCommandContext with Table | Database. The TC,
                    // TI, TK and TR variants each use FulltextSetOptionContext with one flag set
                    // of their own.
                    context = new SqlNativeCommandContext(codeContext, DeclarationType.Table | DeclarationType.Database);
                    break;
                case CodeContexts.Sp_fulltext_SetOption_TC:
                    context = new FulltextSetOptionContext(codeContext, DeclarationType.Column);
                    break;
                case CodeContexts.Sp_fulltext_SetOption_TI:
                    context = new FulltextSetOptionContext(codeContext, DeclarationType.Constraints | DeclarationType.Index);
                    break;
                case CodeContexts.Sp_fulltext_SetOption_TK:
                    context = new FulltextSetOptionContext(codeContext, DeclarationType.CheckConstraint | DeclarationType.ForeignKey);
                    break;
                case CodeContexts.Sp_fulltext_SetOption_TR:
                    context = new FulltextSetOptionContext(codeContext, DeclarationType.Trigger);
                    break;
                case CodeContexts.Sp_fulltext_table_bp:
                    // These _bp cases use SqlNativeCommandContext with a single flag set, unlike
                    // the sp_*option _bp cases, which use DotNetCommandContext.
                    context = new SqlNativeCommandContext(codeContext, DeclarationType.Table);
                    break;
                case CodeContexts.Sp_help_bp:
                    context = new SqlNativeCommandContext(codeContext, DeclarationType.Procedure);
                    break;
                case CodeContexts.Sp_helptext_bp:
                    context = new SqlNativeCommandContext(codeContext, DeclarationType.Function | DeclarationType.TableValuedFunction);
                    break;
                case CodeContexts.Sp_helptrigger_bp:
                    context = new SqlNativeCommandContext(codeContext, DeclarationType.View);
                    break;
                case CodeContexts.GotoLabel:
                    context = new CodeContext(codeContext, DeclarationType.Label);
                    break;
                case CodeContexts.LabelVariable:
                    context = new CodeContext(codeContext, DeclarationType.Variable | DeclarationType.Parameter);
                    break;
                case CodeContexts.Sp_columns:
                    context = new Sp_columnsContext(codeContext);
                    break;
                case CodeContexts.SystemDataType:
                    context = new SystemDataTypeContext(codeContext);
                    break;
                case CodeContexts.SystemDataLimited:
                    context = new SqlSystemDataTypeContextLimited(codeContext);
                    break;

                case CodeContexts.RolesInDatabase:
                    context = new CodeContext(codeContext, DeclarationType.Role);
                    break;
                case CodeContexts.ApplicationRolesInDatabase:
                    // Many of the cases from here on pass one flag, sometimes with Database as a
                    // second set. The contexts are otherwise alike and differ only in the flags.
                    context = new CodeContext(codeContext, DeclarationType.ApplicationRole, DeclarationType.Database);
                    break;
                case CodeContexts.Assemblies:
                    context = new CodeContext(codeContext, DeclarationType.Assembly);
                    break;
                case CodeContexts.AsymmetricKeys:
                    context = new CodeContext(codeContext, DeclarationType.AsymmetricKey);
                    break;
                case CodeContexts.BrokerPriorities:
                    context = new CodeContext(codeContext, DeclarationType.BrokerPriority);
                    break;
                case CodeContexts.Certificates:
                    context = new CodeContext(codeContext, DeclarationType.Certificate);
                    break;
                case CodeContexts.Contracts:
                    context = new CodeContext(codeContext, DeclarationType.Contract, DeclarationType.Database);
                    break;
                case CodeContexts.Credentials:
                    context = new CodeContext(codeContext, DeclarationType.Credential);
                    break;
                case CodeContexts.Cryptographic_Providers:
                    context = new CodeContext(codeContext, DeclarationType.CryptographicProvider);
                    break;
                case CodeContexts.DatabaseAuditSpecifications:
                    context = new CodeContext(codeContext, DeclarationType.AuditSpecification);
                    break;
                case CodeContexts.DatabaseDefaults:
                    // DatabaseDefaults, Rules, Sequences and Triggers share one shape: the object
                    // flag plus Schema first, then Schema and Database as the second set.
                    context = new CodeContext(codeContext, DeclarationType.Default | DeclarationType.Schema, DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.Endpoints:
                    context = new CodeContext(codeContext, DeclarationType.Endpoint);
                    break;
                case CodeContexts.EventNotificationDatabase:
                    context = new CodeContext(codeContext, DeclarationType.EventNotification);
                    break;
                case CodeContexts.EventSessions:
                    context = new CodeContext(codeContext, DeclarationType.EventSession);
                    break;
                case CodeContexts.Services_Queues:
                    context = new CodeContext(codeContext, DeclarationType.Queue | DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.FulltextCatalogs:
                    context = new CodeContext(codeContext, DeclarationType.FulltextCatalog);
                    break;
                case CodeContexts.FulltextStoplistCustom:
                    // FulltextStoplistCustom puts Database in a second argument, while
                    // FulltextStoplistAll below adds Database to the first set. Sequences and
                    // SequencesAll, and Triggers and TriggersAll, follow the same split.
                    context = new CodeContext(codeContext, DeclarationType.FulltextStoplist, DeclarationType.Database);
                    break;
                case CodeContexts.FulltextStoplistAll:
                    context = new CodeContext(codeContext, DeclarationType.FulltextStoplist | DeclarationType.Database);
                    break;
                case CodeContexts.Index:
                    // The third argument Table | View also appears in FilteredObjectDataset,
                    // TableViewCorrelation, IndexStatisticsCorrelation, Statistics and
                    // ShowStatisticsTarget.
                    context = new CodeContext(codeContext, DeclarationType.Index, DeclarationType.Schema | DeclarationType.Database | DeclarationType.Table | DeclarationType.View, DeclarationType.Table | DeclarationType.View);
                    break;
                case CodeContexts.NotForReplicationList:
                    context = new NotForReplicationListContext(codeContext);
                    break;
                case CodeContexts.ObjectDataset:
                    context = new CodeContext(codeContext, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.FilteredObjectDataset:
                    // Identical to Column_fnTableDefinition except for the third argument.
                    context = new CodeContext(codeContext, DeclarationType.Column, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Table | DeclarationType.View);
                    break;
                case CodeContexts.TableViewCorrelation:
                    context = new CodeContext(codeContext, DeclarationType.Column | DeclarationType.Table | DeclarationType.View, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Table | DeclarationType.View);
                    break;
                case CodeContexts.IndexStatisticsCorrelation:
                    // Lists View before Table in the second set. Flag order has no effect, since
                    // bitwise OR gives the same value either way.
                    context = new CodeContext(codeContext, DeclarationType.Statistic | DeclarationType.Index, DeclarationType.View | DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Table | DeclarationType.View);
                    break;
                case CodeContexts.FilterColumns:
                    context = new CodeContext(codeContext, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.PartitionSchemeAndFilegroupAll:
                    context = new CodeContext(codeContext, DeclarationType.PartitionScheme | DeclarationType.FileGroup, DeclarationType.Database);
                    break;
                case CodeContexts.SchemaOrFileGroupAll:
                    context = new CodeContext(codeContext, DeclarationType.FileGroup, DeclarationType.Database);
                    break;
                case CodeContexts.Login:
                    context = new CodeContext(codeContext, DeclarationType.Login);
                    break;
                case CodeContexts.MessageTypes:
                    context = new CodeContext(codeContext, DeclarationType.MessageType, DeclarationType.Database);
                    break;
                case CodeContexts.PartitionFunction:
                    context = new CodeContext(codeContext, DeclarationType.PartitionFunction);
                    break;
                case CodeContexts.PartitionScheme:
                    context = new CodeContext(codeContext, DeclarationType.PartitionScheme);
                    break;
                case CodeContexts.RemoteServiceBindings:
                    context = new CodeContext(codeContext, DeclarationType.RemoteServiceBinding);
                    break;
                case CodeContexts.ResourcePools:
                    context = new CodeContext(codeContext, DeclarationType.ResourcePool);
                    break;
                case CodeContexts.Routes:
                    context = new CodeContext(codeContext, DeclarationType.Route, DeclarationType.Database);
                    break;
                case CodeContexts.Rules:
                    context = new CodeContext(codeContext, DeclarationType.Rule | DeclarationType.Schema, DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.ServerAudits:
                    context = new CodeContext(codeContext, DeclarationType.ServerAudit);
                    break;
                case CodeContexts.ServerAuditSpecifications:
                    context = new CodeContext(codeContext, DeclarationType.ServerAuditSpecification);
                    break;
                case CodeContexts.Services:
                    context = new CodeContext(codeContext, DeclarationType.Service, DeclarationType.Database);
                    break;
                case CodeContexts.Sequences:
                    context = new CodeContext(codeContext, DeclarationType.Sequence | DeclarationType.Schema, DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.SequencesAll:
                    context = new CodeContext(codeContext, DeclarationType.Sequence | DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.Signatures:
                    context = new CodeContext(codeContext, DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Procedure | DeclarationType.Trigger | DeclarationType.Assembly | DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.Statistics:
                    // Unlike IndexStatisticsCorrelation, this case also puts Synonym, Table and
                    // View into the first set and adds Synonym to the second.
                    context = new CodeContext(codeContext, DeclarationType.Statistic | DeclarationType.Table | DeclarationType.View | DeclarationType.Synonym | DeclarationType.Schema, DeclarationType.Synonym | DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Table | DeclarationType.View);
                    break;
                case CodeContexts.SymmetricKeys:
                    context = new CodeContext(codeContext, DeclarationType.SymmetricKey);
                    break;
                case CodeContexts.Synonyms:
                    // The widest single set in this method, with eleven flags, including both
                    // built-in function kinds and the server-level LinkedServer and Server.
                    context = new CodeContext(codeContext, DeclarationType.Table | DeclarationType.View | DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Procedure | DeclarationType.BuiltInFunction | DeclarationType.BuiltInTableFunction | DeclarationType.Schema | DeclarationType.Database | DeclarationType.LinkedServer | DeclarationType.Server);
                    break;
                case CodeContexts.TriggersAll:
                    context = new CodeContext(codeContext, DeclarationType.Trigger | DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.Triggers:
                    // Database | Schema here equals Schema | Database in the Sequences case.
                    // Triggers differs from TriggersAll only by where Database sits.
                    context = new CodeContext(codeContext, DeclarationType.Trigger | DeclarationType.Schema, DeclarationType.Database | DeclarationType.Schema);
                    break;
                case CodeContexts.Types:
                    context = new SqlServerTypesContext(codeContext);
                    break;
                case CodeContexts.Users:
                    context = new CodeContext(codeContext, DeclarationType.User, DeclarationType.Database);
                    break;
                case CodeContexts.Views:
                    context = new CodeContext(codeContext, DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
                    break;
                case CodeContexts.WorkloadGroups:
                    context = new CodeContext(codeContext, DeclarationType.WorkloadGroup);
                    break;
                case CodeContexts.AvailabilityGroups:
                    context = new CodeContext(codeContext, DeclarationType.AvailabilityGroup);
                    break;
                case CodeContexts.SearchPropertyLists:
                    context = new CodeContext(codeContext, DeclarationType.SearchPropertyList);
                    break;
                case CodeContexts.IncludeColumns:
                    context = new IncludeColumnsContext(codeContext);
                    break;
                case CodeContexts.StatisticsColumns:
                    context = new StatisticsColumnsContext(codeContext);
                    break;
                case CodeContexts.DefaultConstraint:
                    context = new DefaultConstraintContext(codeContext);
                    break;
                case CodeContexts.SequenceOptions:
                    context = new SequenceOptionsContext(codeContext);
                    break;
                case CodeContexts.ExternalDataSources:
                    context = new ExternalDataSourceContext(codeContext);
                    break;
                case CodeContexts.TemporalTables:
                    context = new TemporalTableContext(codeContext);
                    break;
                case CodeContexts.CorrelatedSelectColumn:
                    // Uses the base SelectColumnContext, not SqlServerSelectColumnContext, and
                    // then sets CorrelatedLocalOwners. The cast needs SelectColumnContext to be a
                    // CodeContext; otherwise it throws InvalidCastException at run time.
                    context = new SelectColumnContext(codeContext);
                    ((CodeContext)context).SetProperty("CorrelatedLocalOwners", true);
                    break;
                case CodeContexts.VariableOrDatabase:
                    context = new CodeContext(codeContext, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Database);
                    break;
                case CodeContexts.AggregateFunction:
                    context = new AggregateFunctionContext(codeContext);
                    break;
                case CodeContexts.OleDbProviders:
                    // Returns straight away. No shared step follows the switch, so skipping the
                    // final return changes nothing.
                    return new CodeContext(codeContext, DeclarationType.SqlServerOleDbProvider);
                case CodeContexts.OutputColumn:
                    // The same class as CorrelatedSelectColumn, but without the
                    // CorrelatedLocalOwners property.
                    return new SelectColumnContext(codeContext);
                case CodeContexts.UsersOrRoles:
                    return new CodeContext(codeContext, DeclarationType.User | DeclarationType.Role, DeclarationType.Database);
                case CodeContexts.ShowStatistics:
                    return new ShowStatisticsContext(codeContext);
                case CodeContexts.ShowStatisticsTarget:
                    // ShowStatisticsTarget is a plain three-set CodeContext, while ShowStatistics
                    // above has its own class.
                    return new CodeContext(codeContext, DeclarationType.Index | DeclarationType.Statistic | DeclarationType.Column, DeclarationType.Database | DeclarationType.Schema | DeclarationType.Table | DeclarationType.View, DeclarationType.Table | DeclarationType.View);
                case CodeContexts.ColumnMasterKeys:
                    return new CodeContext(codeContext, DeclarationType.ColumnMasterKey, DeclarationType.Database);
                default:
                    // Any value not listed here, including values that only the base class knows,
                    // goes to ZalbeLiaFactory.CreateContext. What happens to a value neither knows
                    // is decided there.
                    context = base.CreateContext(codeContext);
                    break;
            }
            return context;
        }

        /// <summary>
        /// The contexts factory of the SQL provider's container (023's collector, resolver and parameter info
        /// resolve it): the same contexts, for any language of the script.
        /// </summary>
        ICodeContext ICodeContextsFactory.CreateContext(CodeContexts contextType, string languageName)
        {
            // languageName is ignored. The call goes through the virtual CreateContext, so a
            // subclass override of it would apply here as well.
            return CreateContext(contextType);
        }

        /// <summary>
        /// Picks a helper from the controller's feature. In the cases shown, args is only forwarded
        /// to the base.
        /// </summary>
        protected override object CreateContextHelper(IZalbeLiaController controller, params object[] args)
        {
            switch (controller.Feature)
            {
                case ZalbeLiaFeature.CodeCompletion:
                    // Only the completion helper also receives the controller. The QuickInfo and
                    // ParameterInfo helpers get the container alone.
                    return new CompletionContextHelper(container, controller);
                case ZalbeLiaFeature.QuickInfo:
                    return new Core.Features.QuickInfo.QuickInfoContextHelper(container);
                case ZalbeLiaFeature.ParameterInfo:
                    return new Core.Features.ParameterInfo.ParameterInfoContextHelper(container);
                default:
                    // Features other than the three above, ColumnPicker and ObjectNavigation among
                    // them, get whatever the base factory builds.
                    return base.CreateContextHelper(controller, args);
            }
        }

        /// <summary>
        /// Expects args in a fixed order: feature, environment descriptor, syntax context, code
        /// context. Fewer than four elements throws IndexOutOfRangeException. A wrong type in a
        /// slot throws InvalidCastException.
        /// </summary>
        protected override IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(params object[] args)
        {
            // Unboxes to the enum, so a null first element throws NullReferenceException. A null
            // in any of the other three slots passes its cast as null.
            ZalbeLiaFeature feature = (ZalbeLiaFeature)args[0];
            // All four arguments are read and cast before the switch, so even an unsupported
            // feature needs a full, correctly typed args array.
            SearchStrategyParameters parameters = new SearchStrategyParameters
            {
                Environment = (IZalbeLiaEnvironmentDescriptor)args[1],
                SyntaxContext = (ISyntaxContext)args[2],
                CodeContext = (ICodeContext)args[3]
            };
            switch (feature)
            {
                case ZalbeLiaFeature.CodeCompletion:
                    return new SqlServerCompletionSearchStrategy(container, parameters);
                case ZalbeLiaFeature.ParameterInfo:
                    return new ParameterInfoSearchStrategy(container, parameters);
                default:
                    // Unlike the other factory methods, unknown features don't fall back to the
                    // base class. Callers get null for QuickInfo and for any feature other than
                    // CodeCompletion and ParameterInfo, and must handle it.
                    return null;
            }
        }

        /// <summary>
        /// Builds a new controller on every call. Each controller shares the factory's container
        /// together with the host, environment and managers it was given.
        /// </summary>
        protected override IZalbeLiaController CreateWindowController(ZalbeLiaFeature feature, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
        {
            switch (feature)
            {
                case ZalbeLiaFeature.CodeCompletion:
                    return new CompletionWindowController(container, host, environment, hostManager, layoutManager);
                case ZalbeLiaFeature.ParameterInfo:
                    return new ParameterInfoController(container, host, environment, hostManager, layoutManager);
                case ZalbeLiaFeature.ColumnPicker:
                    return new ColumnPickerWindowController(container, host, environment, hostManager, layoutManager);
                case ZalbeLiaFeature.ObjectNavigation:
                    // The ObjectNavigation controller is built without the layoutManager that the
                    // other three receive.
                    return new ObjectNavigationController(container, host, environment, hostManager);
                default:
                    // Any other feature, QuickInfo among them, falls back to the base factory.
                    return base.CreateWindowController(feature, host, environment, hostManager, layoutManager);
            }
        }

        protected override KeywordComparer CreateKeywordComparer()
        {
            // Returns a new SqlServerKeywordComparer on each call. Nothing is cached here, so any
            // reuse is up to the caller.
            return new SqlServerKeywordComparer();
        }
    }
}
