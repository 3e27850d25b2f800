/*
 * Supplies the SQL Server-specific parts of a ZalbeLiaFactory: it turns context-type strings into
 * code context objects that say which declaration kinds apply at a point in SQL text, builds
 * search strategies and window controllers for each ZalbeLiaFeature, and provides a keyword
 * comparer. A static constructor first registers extra declaration kinds for three context classes
 * through the base type's static AddTypesToContext, before any instance exists. The instance
 * constructor hands the IoC container to the base and fetches the SQL language service once. Any
 * context type or controller feature not matched here falls through to the base implementation.
 * CreateSearchStrategy instead returns null for features it does not handle.
 */
using System;

using Devart.SytaTor;

using Devart.Shell;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;

namespace Devart.SytaTor.ZalbeLia.SqlServer {

	/// <summary>
	/// Overrides the base factory's hooks for the SQL Server provider. Every creation method
	/// returns a new object per call, and nothing here is cached except the language service.
	/// </summary>
	internal class SqlServerCompleteFactory : ZalbeLiaFactory {

		#region Fields

		/// <summary>
		/// Assigned only in the constructor and returned unchanged by LanguageService. It is never
		/// reassigned, so every caller sees the same service object for the life of the factory.
		/// </summary>
		private IDbLanguageService languageService;

		#endregion Fields

		#region Initialization

		/// <summary>
		/// The runtime runs a static constructor once, before the first instance is created or a
		/// static member is used. These registrations are therefore in place before CreateContext
		/// can run on any SqlServerCompleteFactory. They go through the base class's static method
		/// rather than instance state, so they are not repeated per instance.
		/// </summary>
		static SqlServerCompleteFactory() {
			// SelectColumnContext gets CteTable, Schema, TableValuedFunction and SystemVariable,
			// combined into one flags value, plus LinkedServer passed as a separate third
			// argument. CreateContext also builds a SelectColumnContext for TableValueConstructor,
			// so whatever this registration adds applies there too.
			ZalbeLiaFactory.AddTypesToContext(
				typeof(SelectColumnContext),
				DeclarationType.CteTable | DeclarationType.Schema | DeclarationType.TableValuedFunction | DeclarationType.SystemVariable,
				DeclarationType.LinkedServer);
			// DefaultValueContext and SynonymCodeContext each get a single flags argument and no
			// third argument, unlike the SelectColumnContext call above.
			ZalbeLiaFactory.AddTypesToContext(typeof(DefaultValueContext),
				DeclarationType.Schema | DeclarationType.SystemVariable);
			ZalbeLiaFactory.AddTypesToContext(typeof(SynonymCodeContext),
				DeclarationType.Schema);
			}

		/// <summary>
		/// The container goes to the base constructor. The strategy and controller factories below
		/// read it back through the inherited container field and pass it to every object they
		/// build, except SqlHighlightController.
		/// </summary>
		public SqlServerCompleteFactory(IIocContainer container)
			: base(container) {
			// The lookup uses the fixed SQL language service id. The explicit cast throws
			// InvalidCastException if the returned service exists but does not implement
			// IDbLanguageService. A null result is stored as null without an error.
			this.languageService = (IDbLanguageService)ServiceManager.Languages.GetLanguageService(Constants.LanguageServiceIdSql);
			}
		#endregion

		protected override IDbLanguageService LanguageService {
			get { return this.languageService; }
			}

		/// <summary>
		/// A fixed identifier returned on every call, so every instance of this factory reports the
		/// same option group.
		/// </summary>
		protected override string OptionGroupId {
			get { return "ZalbeLiaSqlServer"; }
			}

		/// <summary>
		/// Reports the shared SQL provider id constant, not a value computed per instance.
		/// </summary>
		public override Guid ProviderId {
			get { return Constants.SqlProviderId; }
			}

		#region Methods

		/// <summary>
		/// Maps a context-type string to a context object through one switch. Most cases build
		/// either a dedicated Sql* context class or a generic CodeContext whose DeclarationType
		/// flags are OR-combined. CodeContext is called with one, two or three flag sets, passed
		/// exactly as written. The contextType string itself is always handed to the new object, so
		/// one class shared by several cases can still tell which case built it.
		/// </summary>
		public override ICodeContext CreateContext(string contextType) {
			// Every branch below assigns this variable, and the default branch delegates to the
			// base. Whether null is ever returned therefore depends only on base.CreateContext for
			// unknown strings.
			ICodeContext context = null;
			// A C# switch on a string needs constant case labels and matches them ordinally and
			// case-sensitively, so the ContextType members are constant strings. Because duplicate
			// labels do not compile, each label used here is a distinct value.
			switch(contextType) {
				case ContextType.TriggerOwner:
					context = new SqlTriggerOwnerContext(contextType);
					break;
				case ContextType.SelectListExpression:
					context = new SqlSelectListExpressionContext(contextType);
					break;
				case ContextType.InsertComplexStatement:
					context = new SqlInsertStatementComplexContext(contextType);
					break;
				case ContextType.Variable:
					// Offers only variables and parameters. RaiseError further down uses the same
					// two flags through a separate CodeContext instance.
					context = new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter);
					break;
				case ContextType.TableSource:
					context = new SqlTableSourceContext(contextType);
					break;
				case ContextType.ApplyTableSource:
					context = new SqlApplyTableSourceContext(contextType);
					break;
				case ContextType.CommonTableSource:
					context = new SqlCommonTableSourceContext(contextType);
					break;
				case ContextType.Into:
					context = new IntoContext(contextType);
					break;
				case ContextType.OrderBy:
					context = new SqlOrderByContext(contextType);
					break;
				case ContextType.DmlTargetUpdate:
					context = new SqlDmlTargetUpdateContext(contextType);
					break;
				case ContextType.InsertDmlTarget:
					context = new SqlInsertDmlTargetContext(contextType);
					break;
				case ContextType.BulkInsert:
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
					break;
				// DmlTarget and IntoInOutput fall into one branch and share SqlDmlTargetContext.
				// The instance still receives whichever of the two strings matched.
				case ContextType.DmlTarget:
				case ContextType.IntoInOutput:
					context = new SqlDmlTargetContext(contextType);
					break;
				case ContextType.DmlTargetLocal:
					context = new SqlDmlTargetLocalContext(contextType);
					break;
				case ContextType.CommonValue:
					context = new SqlValueContext(contextType);
					break;
				case ContextType.CrossApply:
					context = new CrossApplyContext(contextType);
					break;
				case ContextType.DmlSet:
					context = new SqlSetContext(contextType);
					break;
				case ContextType.SetValue:
					context = new SqlSetValueContext(contextType);
					break;
				case ContextType.ContainsTable:
					// ContainsTable lists only containers (table, view, schema, database).
					// ContainsTableColumn below adds Column as the first set, moves the containers
					// to the second argument and passes TableSource as a third.
					context = new CodeContext(contextType,
						DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.ContainsTableColumn:
					context = new CodeContext(contextType, DeclarationType.Column,
						DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database, DeclarationType.TableSource);
					break;
				case ContextType.DmlSelectList:
					context = new SqlDmlSelectListContext(contextType);
					break;
				case ContextType.DmlColumn:
					context = new SqlDmlColumnContext(contextType);
					break;
				case ContextType.Language:
					context = new SqlLanguageContext(contextType);
					break;
				case ContextType.Execute:
					context = new ExecuteContext(contextType);
					break;
				case ContextType.Params:
					context = new ExecuteRoutineParametersContext(contextType);
					break;
				case ContextType.ParamsAttachDb:
					// Same class as Params, with Database passed as an extra argument. It is the
					// only ExecuteRoutineParametersContext built with a declaration kind.
					context = new ExecuteRoutineParametersContext(contextType, DeclarationType.Database);
					break;
				case ContextType.Truncate:
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.LinkedServer:
					context = new CodeContext(contextType, DeclarationType.LinkedServer);
					break;
				case ContextType.ObjectOwner:
					context = new ObjectOwnerContext(contextType, DeclarationType.Schema | DeclarationType.Database);
					break;
				// DataType, Returns and ParameterType all produce SqlDataTypeContext. They differ
				// only in the contextType string stored in the instance.
				case ContextType.DataType:
				case ContextType.Returns:
				case ContextType.ParameterType:
					context = new SqlDataTypeContext(contextType);
					break;
				case ContextType.TableDataType:
					context = new SqlTableDataTypeContext(contextType);
					break;
				case ContextType.ForeignTable:
					context = new SqlForeignTableContext(contextType);
					break;
				case ContextType.TableColumn:
					context = new SqlTableColumnContext(contextType);
					break;
				case ContextType.ColumnExpression:
					context = new SqlCreateColumnContext(contextType);
					break;
				case ContextType.XmlSchemaCollection:
					// Uses the SchemaObjectChangeContext overload that takes only flags. The
					// Alter*Name cases below use the overload that also takes
					// CodeContextScopes.Database.
					context = new SchemaObjectChangeContext(contextType, DeclarationType.XmlSchemaCollection | DeclarationType.Schema);
					break;
				case ContextType.SingleValueExpression:
					context = new SqlSingleValueExpression(contextType);
		            break;
				case ContextType.TopClause:
					context = new TopClauseContext(contextType);
					break;
				case ContextType.Schema:
					context = new SqlSchemaContext(contextType);
					break;
				case ContextType.Table:
					context = new SqlTableContext(contextType);
					break;
				case ContextType.SecurityPolicyTarget:
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.Schema,
						DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.Function:
					context = new CodeContext(contextType, DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Schema);
					break;
				case ContextType.TableFunction:
					context = new CodeContext(contextType, DeclarationType.TableValuedFunction | DeclarationType.Schema, DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.ParameterDefaultValue:
					context = new SqlParameterDefaultValueContext(contextType);
					break;
				case ContextType.TableParameterType:
					context = new SqlTableParameterTypeContext(contextType);
					break;
				case ContextType.ClrMethod:
					context = new ClrMethodContext(contextType);
					break;
				case ContextType.SetVariable:
					context = new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.CursorVariable |
						DeclarationType.CursorParameter | DeclarationType.ChangeSourceFunction);
					break;
				case ContextType.SetVariableValue:
					context = new SqlSetVariableValueContext(contextType);
					break;
				case ContextType.AlterProcName:
					// AlterProcName, AlterFuncName, AlterViewName and AlterTriggerName pass
					// CodeContextScopes.Database. AlterTableName, SwitchPartitionTarget and the
					// Drop* cases call SchemaObjectChangeContext without a scope argument.
					context = new SchemaObjectChangeContext(contextType, CodeContextScopes.Database, DeclarationType.Procedure);
					break;
				case ContextType.AlterFuncName:
					context = new SchemaObjectChangeContext(contextType, CodeContextScopes.Database, DeclarationType.Function | DeclarationType.TableValuedFunction);
					break;
				case ContextType.AlterViewName:
					context = new SchemaObjectChangeContext(contextType, CodeContextScopes.Database, DeclarationType.View);
					break;
				case ContextType.AlterTriggerName:
					context = new SchemaObjectChangeContext(contextType, CodeContextScopes.Database, DeclarationType.Trigger);
					break;
				case ContextType.AlterSchemaName:
					context = new SqlAlterSchemaContext(contextType);
					break;
				case ContextType.AlterTableName:
					context = new SchemaObjectChangeContext(contextType, DeclarationType.Table | DeclarationType.Database);
					break;
				case ContextType.AlterTableColumn:
					// The ALTER TABLE sub-object cases share AlterTableObjectContext and differ
					// only in kinds: Column, Constraint|Index, or Trigger.
					context = new AlterTableObjectContext(contextType, DeclarationType.Column);
					break;
				case ContextType.AlterTableConstraint:
					context = new AlterTableObjectContext(contextType, DeclarationType.Constraint | DeclarationType.Index);
					break;
				case ContextType.AlterTableTrigger:
					context = new AlterTableObjectContext(contextType, DeclarationType.Trigger);
					break;
				case ContextType.SwitchPartitionTarget:
					context = new SchemaObjectChangeContext(contextType, DeclarationType.Table);
					break;
				case ContextType.DropProc:
					context = new SchemaObjectChangeContext(contextType, DeclarationType.Procedure);
					break;
				case ContextType.DropFunc:
					context = new SchemaObjectChangeContext(contextType, DeclarationType.Function | DeclarationType.TableValuedFunction);
					break;
				case ContextType.DropView:
					context = new SchemaObjectChangeContext(contextType, DeclarationType.View);
					break;
				case ContextType.GoToContext:
					context = new CodeContext(contextType, DeclarationType.Label);
					break;
				case ContextType.RaiseError:
					context = new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter);
					break;
				case ContextType.TableTypeColumnExpression:
					context = new SqlTableTypeCreateColumnContext(contextType);
					break;
				case ContextType.SystemDataType:
					context = new SystemDataTypeContext(contextType);
					break;
				case ContextType.Role:
					context = new CodeContext(contextType, DeclarationType.Role);
					break;
				case ContextType.ApplicationRole:
					context = new CodeContext(contextType, DeclarationType.ApplicationRole, DeclarationType.Database);
					break;
				case ContextType.Assembly:
					context = new CodeContext(contextType, DeclarationType.Assembly);
					break;
				case ContextType.AsymmetricKey:
					context = new CodeContext(contextType, DeclarationType.AsymmetricKey);
					break;
				case ContextType.BrokerPriority:
					context = new CodeContext(contextType, DeclarationType.BrokerPriority);
					break;
				case ContextType.Certificate:
					context = new CodeContext(contextType, DeclarationType.Certificate);
					break;
				case ContextType.Contract:
					context = new CodeContext(contextType, DeclarationType.Contract);
					break;
				case ContextType.Credential:
					context = new CodeContext(contextType, DeclarationType.Credential);
					break;
				case ContextType.CryptographicProvider:
					context = new CodeContext(contextType, DeclarationType.CryptographicProvider);
					break;
				case ContextType.AuditSpecification:
					context = new CodeContext(contextType, DeclarationType.AuditSpecification);
					break;
				case ContextType.Default:
					context = new CodeContext(contextType, DeclarationType.Default | DeclarationType.Schema, DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.Endpoint:
					context = new CodeContext(contextType, DeclarationType.Endpoint);
					break;
				case ContextType.EventNotification:
					context = new CodeContext(contextType, DeclarationType.EventNotification);
					break;
				case ContextType.EventSession:
					context = new CodeContext(contextType, DeclarationType.EventSession);
					break;
				case ContextType.Queue:
					context = new CodeContext(contextType, DeclarationType.Queue | DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.FulltextCatalog:
					context = new CodeContext(contextType, DeclarationType.FulltextCatalog);
					break;
				case ContextType.FulltextStoplist:
					// FulltextStoplist passes Database as a separate second argument.
					// FulltextStoplistSource on the next case merges Database into the first flags
					// set instead, which produces a different CodeContext call.
					context = new CodeContext(contextType, DeclarationType.FulltextStoplist, DeclarationType.Database);
					break;
				case ContextType.FulltextStoplistSource:
					context = new CodeContext(contextType, DeclarationType.FulltextStoplist | DeclarationType.Database);
					break;
				case ContextType.Index:
					// One of the three-argument CodeContext calls: Index kinds first, then schema,
					// database, table and view, then table and view again. IndexColumn and
					// IndexFilter follow the same shape with Column, or Column|Table|View, as the
					// first set.
					context = new CodeContext(contextType, DeclarationType.Index,
						DeclarationType.Schema | DeclarationType.Database | DeclarationType.Table | DeclarationType.View,
						DeclarationType.Table | DeclarationType.View);
					break;
				case ContextType.IndexObjects:
					context = new SqlIndexObjectsContext(contextType);
					break;
				case ContextType.IndexParent:
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.IndexColumn:
					context = new CodeContext(contextType, DeclarationType.Column,
						DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database,
						DeclarationType.Table | DeclarationType.View);
					break;
				case ContextType.IndexFilter:
					context = new CodeContext(contextType, DeclarationType.Column | DeclarationType.Table | DeclarationType.View,
						DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database,
						DeclarationType.Table | DeclarationType.View);
					break;
				case ContextType.ColumnstoreIndexParent:
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.StorageObject:
					context = new CodeContext(contextType, DeclarationType.PartitionScheme | DeclarationType.FileGroup, DeclarationType.Database);
					break;
				case ContextType.Filegroup:
					context = new CodeContext(contextType, DeclarationType.FileGroup, DeclarationType.Database);
					break;
				case ContextType.Login:
					context = new CodeContext(contextType, DeclarationType.Login);
					break;
				case ContextType.MessageType:
					context = new CodeContext(contextType, DeclarationType.MessageType);
					break;
				case ContextType.PartitionFunction:
					context = new CodeContext(contextType, DeclarationType.PartitionFunction);
					break;
				case ContextType.PartitionScheme:
					context = new CodeContext(contextType, DeclarationType.PartitionScheme);
					break;
				case ContextType.RemoteServiceBinding:
					context = new CodeContext(contextType, DeclarationType.RemoteServiceBinding);
					break;
				case ContextType.ResourcePool:
					context = new CodeContext(contextType, DeclarationType.ResourcePool);
					break;
				case ContextType.Route:
					context = new CodeContext(contextType, DeclarationType.Route);
					break;
				case ContextType.Rule:
					context = new CodeContext(contextType, DeclarationType.Rule | DeclarationType.Database | DeclarationType.Schema);
					break;
				case ContextType.ServerAudit:
					context = new CodeContext(contextType, DeclarationType.ServerAudit);
					break;
				case ContextType.ServerAuditSpecification:
					context = new CodeContext(contextType, DeclarationType.ServerAuditSpecification);
					break;
				case ContextType.Service:
					context = new CodeContext(contextType, DeclarationType.Service);
					break;
				case ContextType.Sequence:
					context = new CodeContext(contextType, DeclarationType.Sequence | DeclarationType.Schema, DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.SequenceValue:
					context = new CodeContext(contextType, DeclarationType.Sequence | DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.ModuleName:
					context = new CodeContext(contextType, DeclarationType.Database | DeclarationType.Schema |
						DeclarationType.Assembly | DeclarationType.Function | DeclarationType.Procedure | DeclarationType.TableValuedFunction | DeclarationType.Trigger);
					break;
				case ContextType.Statistic:
					// Statistic lists Synonym in both flag sets. It is the only case here that
					// includes Synonym.
					context = new CodeContext(contextType, DeclarationType.Statistic | DeclarationType.Table | DeclarationType.View | DeclarationType.Synonym | DeclarationType.Schema,
						DeclarationType.Synonym | DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.SymmetricKey:
					context = new CodeContext(contextType, DeclarationType.SymmetricKey);
					break;
				case ContextType.SynonymReference:
					// The widest single set in the switch. It spans table-like objects, routines,
					// built-in functions and name qualifiers up to Server and LinkedServer, all
					// passed as one first argument.
					context = new CodeContext(contextType, DeclarationType.Table | DeclarationType.View | DeclarationType.Function |
						DeclarationType.TableValuedFunction | DeclarationType.Procedure | DeclarationType.BuiltInFunction | DeclarationType.BuiltInTableFunction |
						DeclarationType.Schema | DeclarationType.Database | DeclarationType.LinkedServer | DeclarationType.Server);
					break;
				case ContextType.Trigger:
					context = new CodeContext(contextType, DeclarationType.Trigger | DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.TriggerOnly:
					context = new CodeContext(contextType, DeclarationType.Trigger | DeclarationType.Schema, DeclarationType.Database | DeclarationType.Schema);
					break;
				case ContextType.Type:
					context = new SqlDropTypeContext(contextType);
					break;
				case ContextType.User:
					context = new CodeContext(contextType, DeclarationType.User | DeclarationType.Database);
					break;
				case ContextType.View:
					context = new CodeContext(contextType, DeclarationType.View | DeclarationType.Schema | DeclarationType.Database);
					break;
				case ContextType.WorkloadGroup:
					context = new CodeContext(contextType, DeclarationType.WorkloadGroup);
					break;
				case ContextType.AvailabilityGroup:
					context = new CodeContext(contextType, DeclarationType.AvailabilityGroup);
					break;
				case ContextType.SearchPropertyList:
					context = new CodeContext(contextType, DeclarationType.SearchPropertyList);
					break;
				case ContextType.UpdateFunction:
					context = new SqlUpdateFunctionContext(contextType);
					break;
				case ContextType.CursorForUpdate:
					context = new SqlCursorForUpdateContext(contextType);
					break;
				case ContextType.DefaultConstraintExpression:
					context = new DefaultConstraintContext(contextType);
					break;
				case ContextType.AlterSchemaSecurableNameContext:
					context = new AlterSchemaSecurableNameContext(contextType);
					break;
				case ContextType.Securable:
					context = new SqlSecurableContext(contextType);
					break;
				case ContextType.SecurableCommonObject:
					context = new SecurableCommonObjectContext(contextType);
					break;
				case ContextType.TableValueConstructor:
					// Reuses SelectColumnContext, so it also carries the kinds registered for that
					// type in the static constructor. CorrelatedLocalOwners is set to true right
					// after construction, and the caller only ever receives the object with the
					// property already set.
					context = new SelectColumnContext(contextType);
					context.SetProperty(PropertyName.CorrelatedLocalOwners, true);
					break;
				case ContextType.BackupDatabase:
					// Passes the ContextType.BackupDatabase constant rather than the contextType
					// argument. The case matched, so both hold the same string.
					context = new CodeContext(ContextType.BackupDatabase, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Database);
					break;
				default:
					// Every string not listed above, including null, goes to the base
					// implementation, which decides the result.
					context = base.CreateContext(contextType);
					break;
			}
			return context;
			}

		/// <summary>
		/// Reads its inputs by position: args[0] a ZalbeLiaFeature, args[1] the environment,
		/// args[2] the syntax context, args[3] the code context. All four are read before the
		/// feature is checked, so even unsupported features need an array of at least four
		/// elements. A shorter array throws IndexOutOfRangeException, and a mistyped element throws
		/// InvalidCastException.
		/// </summary>
		protected override IDeclarationSearchStrategy<System.Collections.Generic.IList<IDeclaration>> CreateSearchStrategy(params object[] args) {
			// Unboxing to the enum throws NullReferenceException if args[0] is null. The interface
			// casts on the next lines accept null and pass it into the parameters object.
			ZalbeLiaFeature value = (ZalbeLiaFeature)args[0];
			SearchStrategyParameters parameters = new SearchStrategyParameters() {
				Environment = (IZalbeLiaEnvironmentDescriptor)args[1],
				SyntaxContext = (ISyntaxContext)args[2],
				CodeContext = (ICodeContext)args[3]
				};

			// Only MemberList and ParameterInfo get a strategy. Both receive the inherited
			// container and the same parameters object built above.
			switch(value) {
				case ZalbeLiaFeature.MemberList:
					return new SqlServerDeclarationMembersSearchStrategy(this.container, parameters);
				case ZalbeLiaFeature.ParameterInfo:
					return new ParameterInfoSearchStrategy(this.container, parameters);
				default:
					// There is no fallback to the base here. QuickInfo, Navigation, Highlight and
					// any other feature get null.
					return null;
				}
			}

		/// <summary>
		/// Picks a controller per feature. Four controllers take the container, host, environment,
		/// hostManager and layoutManager. Highlight takes fewer, and unmatched features go to the
		/// base with all arguments forwarded unchanged.
		/// </summary>
		protected override IZalbeLiaController CreateWindowController(ZalbeLiaFeature feature, 
			IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager) {
			switch(feature) {
				case ZalbeLiaFeature.MemberList: 
					return new SqlServerMemberListController(this.container, host, environment, hostManager, layoutManager);
				case ZalbeLiaFeature.ParameterInfo: 
					return new SqlServerParameterInfoController(this.container, host, environment, hostManager, layoutManager);
				case ZalbeLiaFeature.QuickInfo: 
					return new SqlServerQuickInfoController(this.container, host, environment, hostManager, layoutManager);
				case ZalbeLiaFeature.Navigation:
				    return new SqlServerNavigationController(this.container, host, environment, hostManager, layoutManager);
				case ZalbeLiaFeature.Highlight: 
					// SqlHighlightController is built from host, environment and hostManager only.
					// It gets neither the container nor the layoutManager, unlike the other
					// controllers here.
					return new SqlHighlightController(host, environment, hostManager);
				default: 
					return base.CreateWindowController(feature, host, environment, hostManager, layoutManager);
				}
			}

		/// <summary>
		/// Returns a new SqlServerKeywordComparer on each call. Nothing is cached in this class, so
		/// any reuse is up to the caller.
		/// </summary>
		protected override KeywordComparer CreateKeywordComparer() {
			return new SqlServerKeywordComparer();
			}

		#endregion
		}

	}
