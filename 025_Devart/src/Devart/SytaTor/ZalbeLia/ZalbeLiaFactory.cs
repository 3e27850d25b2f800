/*
 * Abstract factory that builds the editor-assistance pieces for one language service. It creates
 * code contexts chosen by a context name, and through CreateObject it creates window controllers
 * per feature, a declaration search strategy and a keyword comparer. Subclasses supply the
 * language service, provider id, option group id and search strategy, and they may override how
 * controllers or the comparer are created. The IoC container given to the constructor is passed on
 * to most controllers. Two static helpers attach declaration-type metadata to context types
 * through TypeDescriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.SytaTor.DeclarationRepository.Data;
using Devart.Shell.Resources;

namespace Devart.SytaTor.ZalbeLia
{
  public abstract class ZalbeLiaFactory : IZalbeLiaFactory
  {
    /// <summary>
    /// Passed to most of the window controllers created below.
    /// </summary>
    protected IIocContainer container;

    protected ZalbeLiaFactory(IIocContainer container)
    {
      this.container = container;
    }

    protected abstract IDbLanguageService LanguageService { get; }

    public Guid LanguageServiceId
    {
      // LanguageService must also implement ILanguageService, or this cast throws.
      get { return ((ILanguageService)LanguageService).Id; }
    }

    public abstract Guid ProviderId { get; }

    protected abstract string OptionGroupId { get; }

    public IOptionGroup Options
    {
      get
      {
        // The group is looked up by OptionGroupId on every access and is not cached here.
        return ServiceManager.Options.GetOptionGroup(OptionGroupId);
      }
    }

    /// <summary>
    /// Maps a context name to a context object. Most names give a plain CodeContext with
    /// declaration-type flags OR-ed together, while names that need extra behavior get a dedicated
    /// subclass. Matching is case-sensitive, and unknown names never throw.
    /// </summary>
    public virtual ICodeContext CreateContext(string contextType)
    {
      switch (contextType)
      {
        case "Collation":
          return new CollationContext(contextType);
        case "Database":
          return new CodeContext(contextType, DeclarationType.Database);
        case "Table":
          return new TableContext(contextType);
        case "View":
          return new CodeContext(contextType, DeclarationType.View | DeclarationType.Database);
        case "Function":
          return new CodeContext(contextType, DeclarationType.Function | DeclarationType.Database);
        case "Event":
          return new CodeContext(contextType, DeclarationType.Event | DeclarationType.Database);
        case "Procedure":
          return new CodeContext(contextType, DeclarationType.Procedure | DeclarationType.Database);
        case "Trigger":
          return new CodeContext(contextType, DeclarationType.Trigger | DeclarationType.Database);
        case "TriggerOnly":
          // Unlike Trigger, this case passes Database as a separate argument instead of OR-ing it
          // into the first flag set.
          return new CodeContext(contextType, DeclarationType.Trigger, DeclarationType.Database);
        case "TriggerOwner":
          return new TriggerOwnerContext(contextType);
        case "Tablespace":
          return new CodeContext(contextType, DeclarationType.Tablespace);
        case "Variable":
          return new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter);
        case "CursorVariable":
          return new CodeContext(contextType, DeclarationType.Cursor | DeclarationType.CursorVariable | DeclarationType.CursorParameter);
        case "Index":
          return new CodeContext(contextType, DeclarationType.Index | DeclarationType.Database);
        case "ConstantExpression":
          return new ConstantExpressionContext(contextType);
        case "BuiltInFunctions":
          return new BuiltInFunctionContext(contextType);
        case "TableSource":
          return new TableSourceContext(contextType);
        case "InsertDmlTarget":
          return new InsertDmlTargetContext(contextType);
        case "CommonValue":
          return new ExpressionContext(contextType);
        case "SetVariableValue":
        // SetVariableValue and DefaultValue share one context type, and each instance keeps its
        // own name.
        case "DefaultValue":
          return new DefaultValueContext(contextType);
        case "ParamValue":
          return new CodeContext(contextType, DeclarationType.Variable | DeclarationType.SystemVariable | DeclarationType.Parameter);
        case "TableColumn":
          return new TableColumnContext(contextType);
        case "TableColumnExpression":
          return new TableColumnExpressionContext(contextType);
        case "TableIndex":
          // TableIndex is the one case here that passes three flag sets, and Table appears in both
          // of the trailing ones.
          return new CodeContext(contextType, DeclarationType.Index, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table);
        case "ColumnExpression":
          return new CreateColumnContext(contextType);
        case "SetValue":
          return new SetValueContext(contextType);
        case "SetVariable":
          return new SetVariableContext(contextType);  
        case "Principal":
          return new PrincipalContext(contextType);
        case "ObjectOwner":
          return new ObjectOwnerContext(contextType, DeclarationType.Database);
        case "ColumnsOwners":
          return new CodeContext(contextType, DeclarationType.Table | DeclarationType.View | DeclarationType.Database);
        case "DmlTarget":
          return new DmlTargetContext(contextType);
        case "DmlAlias":
          return new DmlAliasContext(contextType);
        case "DmlColumn":
          return new DmlColumnContext(contextType);
        case "DmlSet":
          return new SetContext(contextType);
        case "Column":
          return new SelectColumnContext(contextType);
        case "SelectList":
          return new SelectListContext(contextType);
        case "SelectListExpression":
          return new SelectListExpressionContext(contextType);
        case "GroupBy":
          return new GroupByContext(contextType);
        case "OrderBy":
          return new OrderByContext(contextType);
        case "Having":
          return new HavingContext(contextType);
        case "JoinCondition":
          return new JoinConditionContext(contextType);
        case "DataType":
        // DataType, Returns and ParameterType all produce a DataTypeContext, told apart only by
        // the stored name.
        case "Returns":
        case "ParameterType":
          return new DataTypeContext(contextType);
        case "UserDataType":
          return new CodeContext(contextType, DeclarationType.UserDataTypes | DeclarationType.Database);
        case "SystemDataType":
          return new SystemDataTypeContext(contextType);
        case "LocalTableColumns":
          return new LocalTableColumnsContext(contextType);
        case "ForeignTable":
          return new ForeignTableContext(contextType);
        case "AlterTableConstraint":
          return new AlterTableConstraintContext(contextType);
        case "Synonym":
          return new SynonymCodeContext(contextType);
        case "Label":
          return new CodeContext(contextType, DeclarationType.Label);
        case "Transaction":
          return new CodeContext(contextType, DeclarationType.Transaction);
        case "Empty":
        // Empty and any unrecognised name fall back to a CodeContext built from the name alone,
        // with no declaration flags.
        default:
          return new CodeContext(contextType);
      }
    }

    protected abstract IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(params object[] args);

    /// <summary>
    /// Routes to the creator for objectType, and each case reads args positionally in its own way.
    /// </summary>
    public object CreateObject(ZalbeLiaObjectType objectType, params object[] args)
    {
      switch (objectType)
      {
        case ZalbeLiaObjectType.WindowController:
          // Expects args as feature, window host, environment, host manager and layout manager, in
          // that order. A shorter array throws IndexOutOfRangeException, and a wrongly typed entry
          // throws InvalidCastException.
          return CreateWindowController((ZalbeLiaFeature)args[0], (IZalbeLiaWindowHost)args[1], (IZalbeLiaEnvironmentDescriptor)args[2], (IHostManager)args[3], (LayoutManager)args[4]);
        case ZalbeLiaObjectType.DeclarationSearchStrategy:
          // The whole argument array is forwarded unchanged, so its layout is up to the subclass's
          // CreateSearchStrategy.
          return CreateSearchStrategy(args);
        case ZalbeLiaObjectType.KeywordComparer:
          // Any args are ignored when creating the keyword comparer.
          return CreateKeywordComparer();
        default:
          // Every unhandled object type throws, so a new ZalbeLiaObjectType value needs a case
          // here.
          throw new ArgumentException();
      }
    }

    /// <summary>
    /// Virtual so subclasses can add or replace controllers. An unlisted feature throws
    /// ArgumentException.
    /// </summary>
    protected virtual IZalbeLiaController CreateWindowController(ZalbeLiaFeature feature, 
      IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
    {
      switch (feature)
      {
        case ZalbeLiaFeature.MemberListCompletion:
          return new MemberListController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.ParameterInfo:
          return new ParameterInfoController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.QuickInfo:
          return new QuickInfoController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.ErrorInfo:
          // The error controller needs the errors host, so the host passed for ErrorInfo must
          // implement IZalbeLiaErrorsHost or the cast throws.
          return new ErrorInfoController(container, (IZalbeLiaErrorsHost)host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.CodeSnippet:
          return new CodeSnippetController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.CodeSnippetList:
          return new ListCodeSnippetController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.SmartTag:
          return new SmartTagController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.SqlNavigation:
          return new NavigationController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.OccurrenceHighlight:
          // The highlight controller is the one built without the container and the layout
          // manager.
          return new HighlightController(host, environment, hostManager);
        case ZalbeLiaFeature.Refactoring:
          return new Refactor.RefactoringConroller(container, host, environment, hostManager, layoutManager);
        default:
          throw new ArgumentException();
      }
    }

    /// <summary>
    /// Overridable hook; the base version returns a new default KeywordComparer on each call.
    /// </summary>
    protected virtual KeywordComparer CreateKeywordComparer()
    {
      return new KeywordComparer();
    }

    /// <summary>
    /// Wraps the flag sets and the keyword filter in a CodeContextTypes whose flag is true. It
    /// attaches that to contextType as a DeclarationTypesAttribute through
    /// TypeDescriptor.AddAttributes, so it changes what TypeDescriptor reports for the type as a
    /// whole, not for one instance.
    /// </summary>
    protected static void AddTypesToContext(Type contextType, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes, Predicate<KeywordItem> keywordsFilter)
    {
      var codeContextTypes = new CodeContextTypes(types, ownerTypes, localOwnersTypes, null, keywordsFilter, true);
      TypeDescriptor.AddAttributes(contextType, new DeclarationTypesAttribute(codeContextTypes));
    }

    /// <summary>
    /// Works like AddTypesToContext, but it attaches a CodeContextTypes with no keyword filter and
    /// its flag set to false, again through TypeDescriptor.AddAttributes on the whole type.
    /// </summary>
    protected static void RemoveTypesFromContext(Type contextType, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes)
    {
      var codeContextTypes = new CodeContextTypes(types, ownerTypes, localOwnersTypes, null, null, false);
      TypeDescriptor.AddAttributes(contextType, new DeclarationTypesAttribute(codeContextTypes));
    }
  }
}
