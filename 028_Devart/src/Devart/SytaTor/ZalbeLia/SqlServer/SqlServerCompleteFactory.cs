/*
 * Builds the SQL Server flavour of the ZalbeLia services on top of ZalbeLiaFactory. The static
 * constructor first adds extra declaration kinds to three context classes through
 * AddTypesToContext. CreateContext then maps a context-type string from the parser to an
 * ICodeContext whose DeclarationType masks limit which declarations it offers, and falls back to
 * the base factory for any unlisted string. CreateSearchStrategy and CreateWindowController pick
 * SQL Server search strategies and controllers for each ZalbeLiaFeature. The instance holds the
 * SQL language service, looked up once in the constructor and exposed through LanguageService.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Drawing;
using Devart.SytaTor.Logging;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Commands;
using Devart.SytaTor.ZalbeLia.Views;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.TextEditor.Core;
using Devart.TextEditor.Core.Drawing;
using Devart.TextEditor.Core.Views;
using Devart.TextEditor.Core.Windows;
using AlterSchemaContexts;
using AlterSchemaSecurableContexts;
using CursorDefaults;
using ErrorListControllers;
using HostControllers;
using KeywordComparers;
using ParameterInfoControllers;
using QuickInfoControllers;
using SchemaTables;
using SecurableContexts;
using SelectListAssignments;
using SingleValueContexts;
using TableColumnContexts;
using TableValuedFunctions;

namespace Devart.SytaTor.ZalbeLia.SqlServer {
	/// <summary>
	/// Create zalbelia instances.
	/// </summary>
	/// <seealso cref="Devart.SytaTor.ZalbeLia.ZalbeLiaFactory" />
	public class SqlServerCompleteFactory: ZalbeLiaFactory {
		/// <summary>
		/// Set once in the constructor and never reassigned, so every read of LanguageService
		/// returns the same object.
		/// </summary>
		private IDbLanguageService languageService;

		/// <summary>
		/// Initializes the <see cref="SqlServerCompleteFactory"/> class.
		/// </summary>
		static SqlServerCompleteFactory() {
			// target types
			AddTypesToContext(typeof(SelectColumnContext),
				DeclarationType.CteTable |
				DeclarationType.Schema |
				DeclarationType.TableValuedFunction | DeclarationType.SystemVariable,
				DeclarationType.LinkedServer
			);

			// These calls sit in the static constructor, so they run once, before the first
			// instance is created or any static member is used, and every context built later sees
			// the extra kinds. DefaultValueContext gains Schema and SystemVariable here, while
			// SelectColumnContext above is given two separate masks.
			AddTypesToContext(typeof(DefaultValueContext),
				DeclarationType.Schema | DeclarationType.SystemVariable);

			// SynonymCodeContext gains only Schema.
			AddTypesToContext(typeof(SynonymCodeContext), DeclarationType.Schema);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlServerCompleteFactory"/> class.
		/// </summary>
		public SqlServerCompleteFactory(IIocContainer container)
			: base(container) {
			// The lookup uses the shared SQL language-service id. The cast throws
			// InvalidCastException if the returned service does not implement IDbLanguageService,
			// and a null result stays null.
			languageService = (IDbLanguageService)ServiceManager.Languages.GetLanguageService(Constants.LanguageServiceIdSql);
		}

		/// <summary>
		/// Returns the cached field instead of repeating the ServiceManager lookup on each call.
		/// </summary>
		protected override IDbLanguageService LanguageService {
			get { return languageService; }
		}

		/// <summary>
		/// A fixed key that sets this factory's option group apart from those of other
		/// ZalbeLiaFactory subclasses.
		/// </summary>
		protected override string OptionGroupId {
			get { return "ZalbeLiaSqlServer"; }
		}

		/// <summary>
		/// Gets provider id.
		/// </summary>
		/// <value>Provider id.</value>
		public override Guid ProviderId {
			// Reports the SQL provider id from the shared Constants class.
			get { return Constants.SqlProviderId; }
		}

		/// <summary>
		/// Create context for zalbelia features.
		/// </summary>
		/// <param name="contextType">Context type.</param>
		/// <returns></returns>
		public override ICodeContext CreateContext(string contextType) {
			// Every case below assigns context, so null is returned only if the base factory
			// returns null for an unlisted key.
			ICodeContext context = null;
			// Keys are matched exactly and case-sensitively, as C# string switches compare
			// ordinally. A null contextType matches no case and goes to the default branch, so
			// base.CreateContext receives null.
			switch(contextType) {
				case "SelectListExpression":
					context = new EqualsSelectListContext(contextType);
					break;
				case "TriggerOwner":
					context = new SqlTriggerOwnerContext(contextType);
					break;
				case "InsertComplexStatement":
					context = new SqlInsertStatementComplexContext(contextType);
					break;
				case "Variable":
					// A plain CodeContext with one mask offers only the listed kinds. RaiseError
					// further down reuses this same Variable/Parameter mask.
					context = new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter);
					break;
				case "TableSource":
					context = new SqlTableSourceContext(contextType);
					break;
				case "ApplyTableSource":
					context = new SqlApplyTableSourceContext(contextType);
					break;
				case "CommonTableSource":
					context = new SqlCommonTableSourceContext(contextType);
					break;
				case "Into":
					context = new IntoContext(contextType);
					break;
				case "OrderBy":
					context = new SqlOrderByContext(contextType);
					break;
				case "DmlTargetUpdate":
					context = new SqlDmlTargetUpdateContext(contextType);
					break;
				// Both keys build the same class. The original string is still passed in, so the
				// context can tell which key it came from.
				case "DmlTarget":
				case "IntoInOutput":
					context = new SqlDmlTargetContext(contextType);
					break;
				case "InsertDmlTarget":
					context = new SqlInsertDmlTargetContext(contextType);
					break;
				case "DmlTargetLocal":
					context = new SqlDmlTargetLocalContext(contextType);
					break;
				case "CommonValue":
					context = new SqlValueContext(contextType);
					break;
				case "DmlSelectList":
					context = new SqlDmlSelectListContext(contextType);
					break;
				case "DmlSet":
					context = new SqlSetContext(contextType);
					break;
				case "SetValue":
					context = new SqlSetValueContext(contextType);
					break;
				case "ContainsTable":
					// Schema and Database sit in the same mask as Table and View, so names at all
					// four levels are offered together.
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
					break;
				case "ContainsTableColumn":
					// Three masks are passed here: Column first, the Table/View/Schema/Database
					// chain second and TableSource third. IndexColumn uses the same first two
					// masks but Table|View as the third.
					context = new CodeContext(contextType, DeclarationType.Column,
						DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database,
						DeclarationType.TableSource);
					break;
				// Three different keys share one data-type context, each keeping its own key
				// string.
				case "DataType":
				case "Returns":
				case "ParameterType":
					context = new SqlDataTypeContext(contextType);
					break;
				case "TableDataType":
					context = new SqlTableDataTypeContext(contextType);
					break;
				case "DmlColumn":
					context = new SqlDmlColumnContext(contextType);
					break;
				case "ForeignTable":
					context = new SqlForeignTableContext(contextType);
					break;
				case "Language":
					context = new SqlLanguageContext(contextType);
					break;
				case "ColumnExpression":
					context = new SqlCreateColumnContext(contextType);
					break;
				case "Execute":
					context = new ExecuteContext(contextType);
					break;
				case "XmlSchemaCollection":
					context = new SchemaObjectChangeContext(contextType, DeclarationType.XmlSchemaCollection);
					break;
				case "TableColumn":
					context = new TableSourceColumnContext(contextType);
					break;
				case "Params":
					context = new ExecuteRoutineParametersContext(contextType);
					break;
				case "ParamsAttachDb":
					// Same class as Params, with Database added through the extra constructor
					// argument.
					context = new ExecuteRoutineParametersContext(contextType, DeclarationType.Database);
					break;
				case "SingleValueExpression":
					context = new SystemVariableExpressionContext(contextType);
					break;
				case "TopClause":
					context = new TableValuedFunctionExpressionContext(contextType);
					break;
				case "Schema":
					context = new SqlSchemaContext(contextType);
					break;
				case "Table":
					context = new SchemaTableContext(contextType);
					break;
				case "Truncate":
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database);
					break;
				case "LinkedServer":
					context = new CodeContext(contextType, DeclarationType.LinkedServer);
					break;
				case "ObjectOwner":
					context = new ObjectOwnerContext(contextType, DeclarationType.Schema | DeclarationType.Database);
					break;
				case "Function":
					context = new CodeContext(contextType, DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Schema);
					break;
				case "ParameterDefaultValue":
					context = new SqlParameterDefaultValueContext(contextType);
					break;
				case "TableParameterType":
					context = new SqlTableParameterTypeContext(contextType);
					break;
				case "ClrMethod":
					context = new ClrMethodContext(contextType);
					break;
				case "SetVariable":
					context = new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.CursorVariable |  DeclarationType.CursorParameter | DeclarationType.ChangeSourceFunction);
					break;
				case "SetVariableValue":
					context = new ObjectDefaultValueContext(contextType);
					break;
				case "AlterProcName":
					// Each Alter*Name case passes the integer 4 before its mask. The Drop* cases
					// and SwitchPartitionTarget use the overload without it.
					context = new SchemaObjectChangeContext(contextType, 4, DeclarationType.Procedure);
					break;
				case "AlterFuncName":
					context = new SchemaObjectChangeContext(contextType, 4, DeclarationType.Function | DeclarationType.TableValuedFunction);
					break;
				case "AlterViewName":
					context = new SchemaObjectChangeContext(contextType, 4, DeclarationType.View);
					break;
				case "AlterTriggerName":
					context = new SchemaObjectChangeContext(contextType, 4, DeclarationType.Trigger);
					break;
				case "AlterSchemaName":
					context = new SchemaReferenceContext(contextType);
					break;
				case "AlterTableName":
					// Unlike the other Alter cases, this mask combines Table with Database, not
					// Schema.
					context = new SchemaObjectChangeContext(contextType, DeclarationType.Table | DeclarationType.Database);
					break;
				case "AlterTableColumn":
					context = new AlterTableObjectContext(contextType, DeclarationType.Column);
					break;
				// Constraints and indexes are offered together for the same ALTER TABLE position.
				case "AlterTableConstraint":
					context = new AlterTableObjectContext(contextType, DeclarationType.Constraint 
						| DeclarationType.Index);
					break;
				case "AlterTableTrigger":
					context = new AlterTableObjectContext(contextType, DeclarationType.Trigger);
					break;
				case "SwitchPartitionTarget":
					context = new SchemaObjectChangeContext(contextType, DeclarationType.Table);
					break;
				case "DropProc":
					context = new SchemaObjectChangeContext(contextType, DeclarationType.Procedure);
					break;
				case "DropFunc":
					context = new SchemaObjectChangeContext(contextType, DeclarationType.Function | DeclarationType.TableValuedFunction);
					break;
				case "DropView":
					context = new SchemaObjectChangeContext(contextType, DeclarationType.View);
					break;
				case "GoToContext":
					context = new CodeContext(contextType, DeclarationType.Label);
					break;
				case "RaiseError":
					context = new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter);
					break;
				case "TableTypeColumnExpression":
					context = new SqlTableTypeCreateColumnContext(contextType);
					break;
				case "SystemDataType":
					context = new SystemDataTypeContext(contextType);
					break;
				case "Role":
					context = new CodeContext(contextType, DeclarationType.Role);
					break;
				case "ApplicationRole":
					context = new CodeContext(contextType, DeclarationType.ApplicationRole);
					break;
				case "Assembly":
					context = new CodeContext(contextType, DeclarationType.Assembly);
					break;
				case "AsymmetricKey":
					context = new CodeContext(contextType, DeclarationType.AsymmetricKey);
					break;
				case "BrokerPriority":
					context = new CodeContext(contextType, DeclarationType.BrokerPriority);
					break;
				case "Certificate":
					context = new CodeContext(contextType, DeclarationType.Certificate);
					break;
				case "Contract":
					context = new CodeContext(contextType, DeclarationType.Contract);
					break;
				case "Credential":
					context = new CodeContext(contextType, DeclarationType.Credential);
					break;
				case "CryptographicProvider":
					context = new CodeContext(contextType, DeclarationType.CryptographicProvider);
					break;
				case "AuditSpecification":
					context = new CodeContext(contextType, DeclarationType.AuditSpecification);
					break;
				case "Default":
					context = new CodeContext(contextType, DeclarationType.Default);
					break;
				case "Endpoint":
					context = new CodeContext(contextType, DeclarationType.Endpoint);
					break;
				case "EventNotification":
					context = new CodeContext(contextType, DeclarationType.EventNotification);
					break;
				case "EventSession":
					context = new CodeContext(contextType, DeclarationType.EventSession);
					break;
				case "Queue":
					context = new CodeContext(contextType, DeclarationType.Queue | DeclarationType.Schema | DeclarationType.Database);
					break;
				case "FulltextCatalog":
					context = new CodeContext(contextType, DeclarationType.FulltextCatalog);
					break;
				case "FulltextStoplist":
					context = new CodeContext(contextType, DeclarationType.FulltextStoplist);
					break;
				// Index in the first mask, the container chain in the second and Table|View in the
				// third. IndexColumn and IndexFilter below use the same second and third masks.
				case "Index":
					context = new CodeContext(contextType,
						DeclarationType.Index,
						DeclarationType.Schema | DeclarationType.Database | DeclarationType.Table | DeclarationType.View,
						DeclarationType.Table | DeclarationType.View);
					break;
				case "IndexObjects":
					context = new SqlIndexObjectsContext(contextType);
					break;
				case "IndexParent":
					// The same four kinds as ContainsTable, given as one combined mask.
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.View |
						DeclarationType.Schema | DeclarationType.Database);
					break;
				case "IndexColumn":
					context = new CodeContext(contextType, DeclarationType.Column,
						DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database,
						DeclarationType.Table | DeclarationType.View);
					break;
				// Unlike IndexColumn, the first mask also admits Table and View next to Column.
				case "IndexFilter":
					context = new CodeContext(contextType,
						DeclarationType.Column | DeclarationType.Table | DeclarationType.View,
						DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database,
						DeclarationType.Table | DeclarationType.View);
					break;
				case "ColumnstoreIndexParent":
					// Same as the Truncate mask: Table with Schema and Database, without View.
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database);
					break;
				case "StorageObject":
					context = new CodeContext(contextType, DeclarationType.PartitionScheme | DeclarationType.FileGroup);
					break;
				case "Filegroup":
					context = new CodeContext(contextType, DeclarationType.FileGroup);
					break;
				case "Login":
					context = new CodeContext(contextType, DeclarationType.Login);
					break;
				case "MessageType":
					context = new CodeContext(contextType, DeclarationType.MessageType);
					break;
				case "PartitionFunction":
					context = new CodeContext(contextType, DeclarationType.PartitionFunction);
					break;
				case "PartitionScheme":
					context = new CodeContext(contextType, DeclarationType.PartitionScheme);
					break;
				case "RemoteServiceBinding":
					context = new CodeContext(contextType, DeclarationType.RemoteServiceBinding);
					break;
				case "ResourcePool":
					context = new CodeContext(contextType, DeclarationType.ResourcePool);
					break;
				case "Route":
					context = new CodeContext(contextType, DeclarationType.Route);
					break;
				case "Rule":
					// Schema and Database are included, so the rule name can appear after its
					// containers.
					context = new CodeContext(contextType, DeclarationType.Rule | DeclarationType.Database | DeclarationType.Schema);
					break;
				case "ServerAudit":
					context = new CodeContext(contextType, DeclarationType.ServerAudit);
					break;
				case "ServerAuditSpecification":
					context = new CodeContext(contextType, DeclarationType.ServerAuditSpecification);
					break;
				case "Service":
					context = new CodeContext(contextType, DeclarationType.Service);
					break;
				case "Sequence":
					// Two masks: Sequence|Schema first and Schema|Database second. SequenceValue
					// just below instead puts all three kinds in one mask.
					context = new CodeContext(contextType, DeclarationType.Sequence | DeclarationType.Schema,
						DeclarationType.Schema | DeclarationType.Database);
					break;
				case "SequenceValue":
					context = new CodeContext(contextType, DeclarationType.Sequence | DeclarationType.Schema | DeclarationType.Database);
					break;
				case "ModuleName":
					// This mask covers routines, triggers and assemblies together with their
					// Schema and Database containers.
					context = new CodeContext(contextType, DeclarationType.Function | DeclarationType.TableValuedFunction
					| DeclarationType.Procedure | DeclarationType.Trigger | DeclarationType.Assembly | DeclarationType.Schema
					| DeclarationType.Database);
					break;
				case "Statistic":
					context = new CodeContext(contextType, DeclarationType.Statistic | DeclarationType.Table | DeclarationType.View
					| DeclarationType.Schema | DeclarationType.Database);
					break;
				case "SymmetricKey":
					context = new CodeContext(contextType, DeclarationType.SymmetricKey);
					break;
				// The widest mask in this switch: user and built-in routines, tables, views, their
				// containers and LinkedServer.
				case "SynonymReference":
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.View
					| DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Procedure
					| DeclarationType.BuiltInFunction | DeclarationType.BuiltInTableFunction
					| DeclarationType.Schema | DeclarationType.Database | DeclarationType.LinkedServer
					);
					break;
				case "Trigger":
					// Trigger merges Schema and Database into one mask. TriggerOnly below splits
					// them into a second mask.
					context = new CodeContext(contextType, DeclarationType.Trigger | DeclarationType.Schema | DeclarationType.Database);
					break;
				case "TriggerOnly":
					context = new CodeContext(contextType, DeclarationType.Trigger | DeclarationType.Schema,
						DeclarationType.Database | DeclarationType.Schema);
					break;
				case "Type":
					context = new SqlDropTypeContext(contextType);
					break;
				case "User":
					// Users are paired with Database only, without Schema.
					context = new CodeContext(contextType, DeclarationType.User | DeclarationType.Database);
					break;
				case "View":
					context = new CodeContext(contextType, DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
					break;
				case "WorkloadGroup":
					context = new CodeContext(contextType, DeclarationType.WorkloadGroup);
					break;
				case "AvailabilityGroup":
					context = new CodeContext(contextType, DeclarationType.AvailabilityGroup);
					break;
				case "SearchPropertyList":
					context = new CodeContext(contextType, DeclarationType.SearchPropertyList);
					break;
				case "UpdateFunction":
					context = new SqlUpdateFunctionContext(contextType);
					break;
				// Each of these SQL-specific keys maps to its own dedicated context class.
				case "CursorForUpdate":
					context = new SqlCursorForUpdateContext(contextType);
					break;
				case "DefaultConstraintExpression":
					context = new DefaultConstraintContext(contextType);
					break;
				case "AlterSchemaSecurableNameContext":
					context = new DatabaseObjectsContext(contextType);
					break;
				case "Securable":
					context = new XmlSecurableContext(contextType);
					break;
				case "SecurableCommonObject":
					context = new SecurableCommonObjectContext(contextType);
					break;
				case "TableValueConstructor":
					// Reuses SelectColumnContext, which also carries the extra kinds registered in
					// the static constructor.
					context = new SelectColumnContext(contextType);
					// Set right after construction and only in this case, so SelectColumnContext
					// instances from other paths do not have CorrelatedLocalOwners set.
					context.SetProperty("CorrelatedLocalOwners", true);
					break;
				case "BackupDatabase":
					context = new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Database);
					break;
				default:
					// Unlisted keys go to the base factory, so a key listed above overrides
					// whatever the base would build for it.
					context = base.CreateContext(contextType);
					break;
			}
			return context;
		}

		/// <summary>
		/// Create search strategy object.
		/// </summary>
		/// <param name="args">Search strategy parameters.</param>
		/// <returns></returns>
		protected override IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(params object[] args) {
			// The args are positional: [0] the feature, [1] the environment, [2] the syntax
			// context and [3] the code context. Fewer than four items throws
			// IndexOutOfRangeException.
			var feature = (ZalbeLiaFeature)args[0];
			// All casts run in this initializer before the switch, so even a feature with no
			// strategy needs four args of the right types or a cast exception is thrown.
			SearchStrategyParameters parameters = new SearchStrategyParameters {
				Environment = (IZalbeLiaEnvironmentDescriptor)args[1],
				SyntaxContext = (ISyntaxContext)args[2],
				CodeContext = (ICodeContext)args[3]
			};
			// Only ListMembers and ParameterInfo get a strategy. Both receive the same parameters
			// object and the factory's container.
			switch(feature) {
				case ZalbeLiaFeature.ListMembers:
					return new SqlServerDeclarationMembersSearchStrategy(container, parameters);
				case ZalbeLiaFeature.ParameterInfo:
					return new ParameterInfoSearchStrategy(container, parameters);
			}
			// Other features get null here rather than the base implementation, unlike
			// CreateWindowController, which falls back to the base.
			return null;
		}

		/// <summary>
		/// Create window controller related to zalbelia feature.
		/// </summary>
		/// <param name="feature">The zalbelia feature.</param>
		/// <param name="host">The window host.</param>
		/// <param name="environment">Editor view to use by the zalbelia feature.</param>
		/// <param name="hostManager">Interface to editor functionality.</param>
		/// <param name="layoutManager">Layout manager.</param>
		/// <returns></returns>
		protected override IZalbeLiaController CreateWindowController(ZalbeLiaFeature feature, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager) {
			// Each listed feature gets a new SQL Server controller per call, and any other feature
			// is left to the base factory.
			switch(feature) {
				case ZalbeLiaFeature.ListMembers:
					return new SqlServerMemberListController(container, host, environment, hostManager, layoutManager);
				case ZalbeLiaFeature.ParameterInfo:
					return new SqlParameterInfoController(container, host, environment, hostManager, layoutManager);
				case ZalbeLiaFeature.QuickInfo:
					return new SqlQuickInfoController(container, host, environment, hostManager, layoutManager);
				case ZalbeLiaFeature.Navigation:
					return new SqlNavigationController(container, host, environment, hostManager, layoutManager);
				case ZalbeLiaFeature.Highlight:
					// The highlight controller takes only host, environment and hostManager,
					// without the container or layout manager.
					return new SqlHighlightController(host, environment, hostManager);
			}
			// Features not listed above, and any added later, get the base controller or whatever
			// the base decides.
			return base.CreateWindowController(feature, host, environment, hostManager, layoutManager);
		}

		/// <summary>
		/// Create new instance of <see cref="KeywordComparer"/>.
		/// </summary>
		/// <returns></returns>
		protected override KeywordComparer CreateKeywordComparer() {
			// A new CommandKeywordComparer is created on every call, and no instance is cached
			// here.
			return new CommandKeywordComparer();
		}
	}
}
