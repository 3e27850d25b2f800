/*
 * Serves as the abstract base for a provider's factory. It turns context names into code-context
 * objects, and object-type requests into search strategies, window controllers or keyword
 * comparers; it also exposes the provider's ids and options. Subclasses supply the provider id,
 * language service, option group id and search strategy, while the container given to the
 * constructor is shared with most controllers it builds. CreateObject is the general entry point
 * and routes to the protected creation methods, and the two static helpers attach declaration-type
 * attributes to context types at run time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.DeclarationRepository;
using Snippets.Completion.List;
using RenameSnippets;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class ZalbeLiaFactory : IZalbeLiaFactory
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ZalbeLiaFactory(IIocContainer container)
		{
			this.container = container;
		}

		#region IZalbeLiaFactory implementation

		public abstract Guid ProviderId { get; }

		/// <summary>
		/// Read through the abstract LanguageService property on every access, so it follows
		/// whatever service the subclass returns.
		/// </summary>
		public Guid LanguageServiceId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return LanguageService.Id; }
		}

		/// <summary>
		/// Looked up anew from the shared option store on every read, using the subclass's
		/// OptionGroupId; nothing is cached here, so repeated reads repeat the lookup.
		/// </summary>
		public IOptionGroup Options
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ServiceManager.Options.GetOptionGroup(OptionGroupId); }
		}

		/// <summary>
		/// Matching is an exact, case-sensitive comparison of the whole string, so "table" falls
		/// through to the default branch. Several names share one context class: SetVariableValue
		/// and DefaultValue both yield DefaultValueContext, and DataType, Returns and ParameterType
		/// all yield DataTypeContext. Because the method is virtual, a subclass can handle extra
		/// names and call this one for the rest.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual ICodeContext CreateContext(string contextType)
		{
			switch (contextType)
			{
				case "Database": return new CodeContext(contextType, DeclarationType.Database);
				case "Table": return new TableContext(contextType);
				case "View": return new CodeContext(contextType, DeclarationType.View | DeclarationType.Database);
				case "Function": return new CodeContext(contextType, DeclarationType.Function | DeclarationType.Database);
				case "Event": return new CodeContext(contextType, DeclarationType.Event | DeclarationType.Database);
				case "Procedure": return new CodeContext(contextType, DeclarationType.Procedure | DeclarationType.Database);
				case "Trigger": return new CodeContext(contextType, DeclarationType.Trigger | DeclarationType.Database);
				// Unlike Trigger, Database is passed here as a separate argument rather than OR'd
				// into the first type set.
				case "TriggerOnly": return new CodeContext(contextType, DeclarationType.Trigger, DeclarationType.Database);
				case "TriggerOwner": return new TriggerOwnerContext(contextType);
				case "Tablespace": return new CodeContext(contextType, DeclarationType.Tablespace);
				case "Variable": return new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter);
				case "CursorVariable": return new CodeContext(contextType, DeclarationType.Cursor | DeclarationType.CursorVariable | DeclarationType.CursorParameter);
				case "Index": return new CodeContext(contextType, DeclarationType.Index | DeclarationType.Database);
				case "ConstantExpression": return new ConstantExpressionContext(contextType);
				case "BuiltInFunctions": return new BuiltInFunctionContext(contextType);
				case "TableSource": return new TableSourceContext(contextType);
				case "InsertDmlTarget": return new InsertDmlTargetContext(contextType);
				case "CommonValue": return new ExpressionContext(contextType);
				case "SetVariableValue":
				case "DefaultValue": return new DefaultValueContext(contextType);
				case "ParamValue": return new CodeContext(contextType, DeclarationType.Variable | DeclarationType.SystemVariable | DeclarationType.Parameter);
				case "TableColumn": return new TableColumnContext(contextType);
				case "TableColumnExpression": return new TableColumnExpressionContext(contextType);
				// TableIndex is the only entry passing three type sets, with Table appearing in
				// both the second and the third.
				case "TableIndex": return new CodeContext(contextType, DeclarationType.Index, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table);
				case "ColumnExpression": return new CreateColumnContext(contextType);
				case "SetValue": return new SetValueContext(contextType);
				case "SetVariable": return new SetVariableContext(contextType);
				case "Principal": return new PrincipalContext(contextType);
				case "ObjectOwner": return new ObjectOwnerContext(contextType, DeclarationType.Database);
				case "ColumnsOwners": return new CodeContext(contextType, DeclarationType.Table | DeclarationType.View | DeclarationType.Database);
				case "DmlTarget": return new DmlTargetContext(contextType);
				case "DmlAlias": return new DmlAliasContext(contextType);
				case "DmlColumn": return new DmlColumnContext(contextType);
				case "DmlSet": return new SetContext(contextType);
				case "Column": return new SelectColumnContext(contextType);
				case "SelectList": return new SelectSmartTags.SelectColumnSmartTagContext(contextType);
				case "SelectListExpression": return new SelectListExpressionContext(contextType);
				case "GroupBy": return new GroupByContext(contextType, null);
				case "OrderBy": return new OrderByContext(contextType);
				case "Having": return new HavingContext(contextType);
				case "JoinCondition": return new JoinConditionContext(contextType);
				case "DataType":
				case "Returns":
				case "ParameterType": return new DataTypeContext(contextType);
				case "UserDataType": return new CodeContext(contextType, DeclarationType.UserDataTypes | DeclarationType.Database);
				case "SystemDataType": return new SystemDataTypeContext(contextType);
				case "LocalTableColumns": return new ColumnSources.ColumnSourceContext(contextType);
				case "ForeignTable": return new ForeignTableContext(contextType);
				case "AlterTableConstraint": return new AlterTableConstraintContext(contextType);
				case "Synonym": return new SynonymCodeContext(contextType);
				case "Label": return new CodeContext(contextType, DeclarationType.Label);
				case "Collation": return new CollationContext(contextType);
				case "Empty":
				// Empty and every unrecognised name produce a plain CodeContext with no
				// declaration-type bits set and null for the remaining sets, so an unknown name
				// yields a context instead of throwing.
				default: return new CodeContext(contextType, (BitSet)0ul, null, null);
			}
		}

		protected abstract IDbLanguageService LanguageService { get; }

		/// <summary>
		/// Arguments are positional. For WindowController, args must hold at least five elements in
		/// the order feature, host, environment, host manager, layout manager; fewer elements make
		/// the indexing throw IndexOutOfRangeException, and a wrong type makes a cast throw.
		/// SearchStrategy forwards the whole array unchanged to the subclass, and KeywordComparer
		/// ignores args.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object CreateObject(ZalbeLiaObjectType objectType, params object[] args)
		{
			switch (objectType)
			{
				case ZalbeLiaObjectType.SearchStrategy:
					return CreateSearchStrategy(args);

				case ZalbeLiaObjectType.WindowController:
					return CreateWindowController((ZalbeLiaFeature)args[0], (IZalbeLiaWindowHost)args[1],
						(IZalbeLiaEnvironmentDescriptor)args[2], (IHostManager)args[3], (LayoutManager)args[4]);

				case ZalbeLiaObjectType.KeywordComparer:
					return CreateKeywordComparer();

				default:
					// An unknown object type raises an ArgumentException that carries no message
					// or parameter name.
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Maps an editor feature to its controller. ErrorInfo needs a host that also implements
		/// IZalbeLiaErrorsHost or the cast throws; Highlights takes neither the container nor
		/// the layout manager.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual IZalbeLiaController CreateWindowController(ZalbeLiaFeature feature, IZalbeLiaWindowHost host,
			IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
		{
			switch (feature)
			{
				case ZalbeLiaFeature.MemberList:
					return new MemberListController(container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.ParameterInfo:
					return new ParameterInfoController(container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.QuickInfo:
					return new QuickInfoController(container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.ErrorInfo:
					return new ErrorInfoController(container, (IZalbeLiaErrorsHost)host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.CodeSnippets:
					return new CodeSnippetController(container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.CodeTemplates:
					return new SnippetListController(container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.SmartTags:
					return new SmartTagController(container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.Navigation:
					return new NavigationController(container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.Highlights:
					return new HighlightController(host, environment, hostManager);

				case ZalbeLiaFeature.ErrorHighlighting:
					return new RenameSnippetController(container, host, environment, hostManager, layoutManager);

				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Returns a new instance on each call; because the method is virtual, a subclass may
		/// return its own comparer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual KeywordComparer CreateKeywordComparer()
		{
			return new KeywordComparer();
		}

		protected abstract IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(params object[] args);

		/// <summary>
		/// Attaches a DeclarationTypesAttribute to contextType through TypeDescriptor, which
		/// affects attribute lookups made via TypeDescriptor rather than plain reflection. The
		/// CodeContextTypes carries the keywords filter and a true flag. RemoveTypesFromContext
		/// builds the same structure with no filter and false, so both operations work by adding an
		/// attribute rather than deleting one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected static void AddTypesToContext(Type contextType, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes, Predicate<KeywordItem> keywordsFilter)
		{
			CodeContextTypes codeContextTypes = new CodeContextTypes(types, ownerTypes, localOwnersTypes, null, keywordsFilter, true);
			TypeDescriptor.AddAttributes(contextType, new DeclarationTypesAttribute(codeContextTypes));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected static void RemoveTypesFromContext(Type contextType, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes)
		{
			CodeContextTypes codeContextTypes = new CodeContextTypes(types, ownerTypes, localOwnersTypes, null, null, false);
			TypeDescriptor.AddAttributes(contextType, new DeclarationTypesAttribute(codeContextTypes));
		}
		#endregion

		#region Protected members

		protected abstract string OptionGroupId { get; }

		#endregion  // Protected members

		#region Protected fields

		/// <summary>
		/// Handed to every controller that CreateWindowController builds except
		/// HighlightController.
		/// </summary>
		protected IIocContainer container;

		#endregion   // Protected fields
	}
}
