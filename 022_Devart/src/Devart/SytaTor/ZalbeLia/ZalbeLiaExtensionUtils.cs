using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.UI;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.ZalbeLia.Core.Analysis;
using Devart.SytaTor.ZalbeLia.Core.Features.SmartTag;

namespace Devart.SytaTor.ZalbeLia
{
  namespace Core.Features.Common.Utils // the other half of 023's ZalbeLiaExtensionUtils: one class
  {
  /// <summary>
  /// Represent extension methods 
  /// </summary>
  public static partial class ZalbeLiaExtensionUtils
  {
    #region Common

    /// <summary>
    /// Gets the index of the column.
    /// </summary>
    /// <param name="host">The host.</param>
    /// <param name="position">The position.</param>
    /// <returns></returns>
    public static int CalcColumnIndex(this IZalbeLiaWindowHost host, Point position)
    {
      // Converts a character offset into a visual column with tabs expanded. With tab size 4,
      // "\tab" at X=3 gives 4+2=6. Past the line end each extra position counts as one column, so
      // X=5 on "\ta" gives 5+3=8.
      string line = host.GetLine(position.Y);
      int actualIndex = 0;
      if (string.IsNullOrEmpty(line))
        actualIndex = position.X; //column index real
      else if (position.X > line.Length)
        actualIndex = CalcExpandedLength(line) + position.X - line.Length; //column index calulation
      else
        actualIndex = CalcExpandedLength(line.Substring(0, position.X));

      return actualIndex;
    }

    /// <summary>
    /// Determines show sytax error box or not.
    /// </summary>
    /// <param name="host">The window host.</param>
    /// <param name="message">The message.</param>
    public static bool TryShowSyntaxErrorMessage(this IZalbeLiaWindowHost host, string message)
    {
      // Shows the error box only when the code has syntax errors; the return value tells the
      // caller whether it was shown.
      if (host.CodeSource.HasSyntaxErrors)
      {
        ServiceManager.Messages.ShowMessage((IWin32Window)host, message, null, string.Empty,
                                            new[] { Devart.Shell.GlossaryRes.OkButton }, 0, 0, MessageIcon.Error);
        return true;
      }
      return false;
    }

    #endregion

#if ZALBELIA_022_LOCAL_OWNERS // these members stand in 023's half of the class (Core.Features.Common.Utils), which is built
    #region Search declarations

    /// <summary>
    /// Gets the local owners.
    /// </summary>
    /// <param name="repository">The repository.</param>
    /// <returns>Declarations from tablesource in binding scope.</returns>
    public static IRepositorySearchResult<LocalOwners> GetLocalOwnersCorrelated(this IDeclarationRepository repository, ISyntaxContext syntaxContext, ICodeContext codeContext, IZalbeLiaEnvironmentDescriptor environment)
    {
      return FindLocalOwners(repository, syntaxContext, environment, codeContext.LocalOwnersMask);
    }

    /// <summary>
    /// Gets the local owners.
    /// </summary>
    /// <param name="repository">The repository.</param>
    /// <returns>Declarations from tablesource in binding scope.</returns>
    public static IRepositorySearchResult<LocalOwners> GetLocalOwners(this IDeclarationRepository repository,
      ISyntaxContext syntaxContext, IZalbeLiaEnvironmentDescriptor environment, BitSet types)
    {
      return FindLocalOwners(repository, syntaxContext, environment, types);
    }

    /// <summary>
    /// Gets the local owners.
    /// </summary>
    /// <param name="repository">The repository.</param>
    /// <returns>Declarations from tablesource in binding scope.</returns>
    public static IRepositorySearchResult<LocalOwners> GetLocalOwners(this IDeclarationRepository repository, EntireContext context)
    {
      return GetLocalOwners(repository, context.SyntaxContext, context.Environment, context.CodeContext.LocalOwnersMask);
    }

    /// <summary>
    /// Gets the local owners.
    /// </summary>
    /// <param name="repository">The repository.</param>
    /// <param name="types"></param>
    /// <returns>Declarations from tablesource in binding scope.</returns>
    static IRepositorySearchResult<LocalOwners> FindLocalOwners(IDeclarationRepository repository, ISyntaxContext context, IZalbeLiaEnvironmentDescriptor environment, BitSet types)
    {
      // A null environment gives a null result instead of an empty one, so callers must check for
      // null.
      if (environment == null) return null;

      IIocContainer container = ServiceManager.GetContainer(environment.FactoryId);

      IDeclarationResolver resolver = container.Resolve<IDeclarationResolver>(environment);

      // Aliases are always added to the mask, so table aliases are found even when the caller's
      // mask leaves them out.
      types |= DeclarationType.Alias;
      CodeContext codeContext = new CodeContext(CodeContexts.None, types, types, types);
      SearchStrategyParameters param = new SearchStrategyParameters()
      {
        SyntaxContext = context,
        Environment = environment,
        CodeContext = codeContext
      };

      LocalOwnersSearchStrategy searchStrategy = new LocalOwnersSearchStrategy(container, resolver, param);

      // The search covers only the environment's active scope.
      return repository.GetDeclarations<LocalOwners>(searchStrategy, new List<string>()
        {
          environment.ActiveScope,
        });
    }

    #endregion

    #region IDeclaration

    /// <summary>
    /// Gets underlying declaration.
    /// </summary>
    /// <param name="declaration"></param>
    /// <returns></returns>
    public static IDeclaration GetReference(this IDeclaration declaration)
    {
      // Follows reference chains recursively to the end declaration. Subquery references and
      // references with no target are returned as they are.
      IDeclaration d = declaration;
      ReferenceDeclaration reference = declaration as ReferenceDeclaration;
      if (reference != null
          && !(declaration is SubqueryReferenceDeclaration)
          && reference.ReferencedDeclaration != null)
      {
        d = GetReference(reference.ReferencedDeclaration);
      }
      return d;
    }

    #endregion

    #region Code Context

    /// <summary>
    /// Gets types which avaliable in the scope.
    /// </summary>
    /// <param name="codeContext"></param>
    /// <returns></returns>
    public static BitSet GetAvaliableTypes(this ICodeContext codeContext)
    {
      // A null context gives an empty set. Local owner types are added only when the context sets
      // the AllowLocalOwnerNameType flag.
      BitSet avaliableTypes = DeclarationType.None;
      if (codeContext != null)
      {
        avaliableTypes |= codeContext.TypeFilter;
        if (codeContext.GetFlag("AllowLocalOwnerNameType"))
          avaliableTypes |= codeContext.LocalOwnersMask;
      }
      return avaliableTypes;
    }

    /// <summary>
    /// Gets whether specify flag or not.
    /// </summary>
    /// <param name="codeContext"></param>
    /// <param name="propertyName"></param>
    /// <returns></returns>
    public static bool GetFlag(this ICodeContext codeContext, string propertyName)
    {
      if (codeContext == null)
        return false;
      return codeContext.GetProperty<bool>(propertyName);
    }

    /// <summary>
    /// Gets the type of the smart tag.
    /// </summary>
    /// <param name="codeContext">The code context.</param>
    /// <returns>Smart tag type.</returns>
    public static int GetSmartTagType(this ICodeContext codeContext)
    {
      if (codeContext == null)
        return 0;

      return codeContext.GetProperty<int>("AllowedSmartTag");
    }

    #endregion
#endif

    #region Private Methods

    private static int CalcExpandedLength(string line)
    {
      int actualIndex = 0;
      // The tab size is read from the options on every call.
      int tabSize = (int) ServiceManager.Options.GetValue("Text", "TabSize");
      foreach (char c in line)
      {
        if (c != '\t')
          actualIndex++;
        else
        {
          // Moves to the next tab stop. With tab size 4 and actualIndex 5, the tab adds 3 and the
          // column becomes 8.
          actualIndex += tabSize - actualIndex % tabSize;
        }
      }
      return actualIndex;
    }

#if ZALBELIA_PARAMETERS_SORTED // a second copy of ICompositeDeclaration.GetParameters(), which every instance call reaches; ParameterDeclaration holds no Index
    public static IList<IDeclaration> GetParameters(this ICompositeDeclaration composite)
    {
      // The stable sort keeps the member order for parameters that share the same Index.
      var parameters = composite.Members.GetMembersByMask(DeclarationType.Parameters);
      if (parameters.Count > 0)
        Algorithms.StableSortInPlace(parameters,
          (decl1, decl2) => ((ParameterDeclaration)decl1).Index - ((ParameterDeclaration)decl2).Index);
      return parameters;
    }
#endif

    #endregion

    #region IDataTypeInfo

    /// <summary>
    /// Determines whether data types are same.
    /// </summary>
    /// <param name="source">Source type.</param>
    /// <param name="target">Type to compare with.</param>
    /// <returns>Returns <b>true</b> if source and target types are same; otherwise return <b>false</b>.</returns>
    public static bool IsSameAs(this IDataTypeInfo source, IDataTypeInfo target)
    {
      if (source == null && target == null)
        return true;
      if (source == null || target == null)
        return false;

      // A case-insensitive comparison of names only, so "INT" and "int" are equal. Two null infos
      // count as the same.
      return string.Compare(source.Name, target.Name, true) == 0;
    }

    #endregion

    #region IMemberListContext

    public static bool NeedForceQuote(this IMemberListContext memberContext)
    {
      // A typed opening or closing quote forces quoting of the inserted name.
      return memberContext != null && (memberContext.IsStartQuoteTyped || memberContext.IsEndQuoteTyped);
    }

    /// <summary>
    /// Gets the kind of the quotes.
    /// </summary>
    /// <param name="memberContext">The member context.</param>
    /// <returns>Kind of quotes.(force kind from member context or <see cref="QuoteKind.Double"/> by default)</returns>
    public static QuoteKind GetQuotesKind(this IMemberListContext memberContext)
    {
      QuoteKind quoteKind = QuoteKind.Double;

      if (memberContext != null)
      {
        // The opening quote wins over the closing one. If neither is typed, Double is used.
        if (memberContext.StartQuote != QuoteKind.None)
          quoteKind = memberContext.StartQuote;
        else if (memberContext.EndQuote != QuoteKind.None)
          quoteKind = memberContext.EndQuote;
      }

      return quoteKind;
    }

    #endregion

    #region Collections

    public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
    {
      return collection == null || collection.Count == 0;
    }

    public static bool IsNullOrEmpty(this System.Collections.ICollection collection)
    {
      return collection == null || collection.Count == 0;
    }

    #endregion
  }
  }

  /// <summary>
  /// Zalbelia factory base.
  /// </summary>
  public abstract class ZalbeLiaFactory : IZalbeLiaFactory
  {
    /// <summary>
    /// IoC Container
    /// </summary>
    protected readonly IIocContainer container;
    /// <summary>
    /// Gets identifier of provier.
    /// </summary>
    /// <value>The provider id.</value>
    public abstract Guid ProviderId { get; }
    /// <summary>
    /// Gets provider specific option group identifier.
    /// </summary>
    /// <value>Provider specific option group identifier.</value>
    protected abstract string OptionGroupId { get; }

    /// <summary>
    /// Creates provider specific search strategy.
    /// </summary>
    protected abstract IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(params object[] args);

    /// <summary>
    /// Initializes a new instance of the <see cref="ZalbeLiaFactory"/> class.
    /// </summary>
    /// <param name="container">The container.</param>
    protected ZalbeLiaFactory(IIocContainer container)
    {
      this.container = container;
      // Sets the static types tree used by every CodeContext, so the factory built last decides it
      // for all of them.
      CodeContext.TypesTree = container.Resolve<IServerTypesTree>();
    }

    /// <summary>
    /// Attaches the extra types to the context type through TypeDescriptor at run time, so this
    /// affects every instance of that context type.
    /// </summary>
    protected static void AddTypesToContext(Type contextType, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes, Predicate<KeywordItem> keywordsFilter)
    {
      CodeContextTypes contextTypes = new CodeContextTypes(types, ownerTypes, localOwnersTypes, null, keywordsFilter, true);
      TypeDescriptor.AddAttributes(contextType, new DeclarationTypesAttribute(contextTypes));
    }

    /// <summary>
    /// The same attribute mechanism as AddTypesToContext, but the last argument marks the types for
    /// removal and no keyword filter is given.
    /// </summary>
    protected static void RemoveTypesFromContext(Type contextType, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes)
    {
      CodeContextTypes contextTypes = new CodeContextTypes(types, ownerTypes, localOwnersTypes, null, null, false);
      TypeDescriptor.AddAttributes(contextType, new DeclarationTypesAttribute(contextTypes));
    }

    /// <summary>
    /// Gets the options group.
    /// </summary>
    /// <value>
    /// The options group.
    /// </value>
    public IOptionGroup Options
    {
      get { return ServiceManager.Options.GetOptionGroup(OptionGroupId); }
    }

    /// <summary>
    /// Creates provider specifiec code context.
    /// </summary>
    /// <param name="contextType">Type of the context.</param>
    /// <returns>Provider specific code context implements <see cref="ICodeContext"/> interface.</returns>
    public virtual ICodeContext CreateContext(CodeContexts contextType)
    {
      switch (contextType)
      {
        case CodeContexts.TriggerCondition:
          return new CodeContext(contextType, DeclarationType.Trigger, DeclarationType.Database);
        case CodeContexts.Collate:
          return new CollationContext(contextType);
        case CodeContexts.ConstantExpression:
          return new ConstantExpressionContext(contextType);
        case CodeContexts.DefaultDatabaseSource:
          return new CodeContext(contextType, DeclarationType.Database);
        case CodeContexts.TableSource:
          return new TableContext(contextType);
        case CodeContexts.CTESource:
          return new TableSourceContext(contextType, null);
        case CodeContexts.CteName:
          return new CommonTableSourceContext(contextType);
        case CodeContexts.CteColumnList:
          {
            CommonTableSourceContext cteContext = new CommonTableSourceContext(contextType);
            // A CTE column list names new columns, so alias generation is turned off for it.
            cteContext.SetProperty("AllowAliasGenerating", false);
            return cteContext;
          }
        case CodeContexts.FunctionSource:
          return new CodeContext(contextType, DeclarationType.Function | DeclarationType.Database);
        case CodeContexts.EventSource:
          return new CodeContext(contextType, DeclarationType.Event | DeclarationType.Database);
        case CodeContexts.ProcedureName:
          return new CodeContext(contextType, DeclarationType.Procedure | DeclarationType.Database);
        case CodeContexts.TriggerName:
          return new CodeContext(contextType, DeclarationType.Trigger | DeclarationType.Database);
        case CodeContexts.TriggerOwner:
          return new TriggerOwnerContext(contextType);
        case CodeContexts.DataType:
          return new DataTypeContext(contextType);
        case CodeContexts.TypeSize:
          return new CodeContext(contextType, DeclarationType.Variable | DeclarationType.Parameter);
        case CodeContexts.CursorName:
          return new CodeContext(contextType, DeclarationType.Cursor | DeclarationType.CursorVariable | DeclarationType.CursorParameter);
        case CodeContexts.Target:
          return new DmlTargetContext(contextType, null);
        case CodeContexts.INSERTStatementTarget:
          return new InsertDmlTargetContext(contextType);
        case CodeContexts.UPDATEStatementSet:
          return new SetContext(contextType);
        case CodeContexts.UPDATEStatementSetValue:
          return new SetValueContext(contextType);
        case CodeContexts.SetVariable:
          return new SetVariableContext(contextType);
        case CodeContexts.IndexName:
          return new CodeContext(contextType, DeclarationType.Index | DeclarationType.Database);
        case CodeContexts.SelectList:
          return new SelectListContext(contextType);
        case CodeContexts.TargetSelectList:
          return new DmlSelectListContext(contextType);
        case CodeContexts.TargetInsertColumns:
          return new DmlColumnContext(contextType);
        case CodeContexts.BuiltInFunction:
          return new BuiltInFunctionContext(contextType);
        case CodeContexts.DotName:
          return new ObjectOwnerContext(contextType, DeclarationType.Database);
        case CodeContexts.State:
          return new CodeContext(contextType, DeclarationType.Variable | DeclarationType.SystemVariable | DeclarationType.Parameter);
        case CodeContexts.OrderBy:
          return new OrderByContext(contextType);
        case CodeContexts.GroupBy:
          return new GroupByContext(contextType, null);
        case CodeContexts.Having:
          return new HavingContext(contextType);
        case CodeContexts.Expression:
          return new ExpressionContext(contextType);
        case CodeContexts.SelectListExpression:
          return new SelectListExpressionContext(contextType);
        case CodeContexts.SelectColumn:
          return new SelectColumnContext(contextType);
        case CodeContexts.JoinCondition:
          return new JoinConditionContext(contextType);
        case CodeContexts.DefaultValueSingleRow:
        case CodeContexts.DefaultValue:
          return new DefaultValueContext(contextType);
        case CodeContexts.TableColumn:
          return new TableColumnContext(contextType);
        case CodeContexts.TableColumnAlterContext:
          return new TableColumnExpressionContext(contextType);
        case CodeContexts.DeclareVariable:
          return new CodeContext(contextType, DeclarationType.Variable);
        case CodeContexts.IndexTable:
          // Index names use table and database owners, and the table is the only local owner.
          return new CodeContext(contextType, DeclarationType.Index, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table);
        case CodeContexts.SystemDataType:
          return new SystemDataTypeContext(contextType);
        case CodeContexts.ForeignTable:
          return new ForeignTableContext(contextType);
        case CodeContexts.CreateColumn:
          return new CreateColumnContext(contextType);
        case CodeContexts.AlterTableConstraint:
          return new AlterTableConstraintContext(contextType);
        case CodeContexts.Synonym:
          return new SynonymCodeContext(contextType);
        case CodeContexts.ViewName:
          return new CodeContext(contextType, DeclarationType.View | DeclarationType.Database);
        case CodeContexts.Label:
          return new CodeContext(contextType, DeclarationType.Label);
        case CodeContexts.Transaction:
          return new CodeContext(contextType, DeclarationType.Transaction | DeclarationType.Variable);
        case CodeContexts.Tablespace:
          return new CodeContext(contextType, DeclarationType.Tablespace);
        case CodeContexts.DmlAlias:
          return new DmlAliasContext(contextType);
        case CodeContexts.Principal:
          return new PrincipalContext(contextType);
        case CodeContexts.TableOrViewName:
          return new CodeContext(contextType, DeclarationType.Table | DeclarationType.View | DeclarationType.Database);
        case CodeContexts.QualifiedTableSource:
          {
            // The mask includes table source types plus aliases so qualified names can resolve
            // through an alias, and it adds database and schema for prefixes. It has no owner
            // mask.
            BitSet tableSourceTypes = CodeContext.TypesTree.TableSourceTypes | DeclarationType.Alias;
            return new CodeContext(contextType, tableSourceTypes | DeclarationType.Database | DeclarationType.Schema, (BitSet)null, tableSourceTypes);
          }
        case CodeContexts.ObjectReference:
          return new ObjectReferenceContext(contextType);
      }

      // Unlisted contexts get the default context (no declaration types) instead of null.
      return new DefaultContext();
    }

    /// <summary>
    /// Creates the object.
    /// </summary>
    /// <param name="objectType">Type of the object.</param>
    /// <param name="args">The args.</param>
    /// <returns></returns>
    public object CreateObject(ZalbeLiaObjectType objectType, params object[] args)
    {
      switch (objectType)
      {
        case ZalbeLiaObjectType.Controller:
          // The args must be given in this exact order and these types, or the casts throw.
          return CreateWindowController((ZalbeLiaFeature) args[0], (IZalbeLiaWindowHost) args[1],
                                        (IZalbeLiaEnvironmentDescriptor) args[2], (IHostManager) args[3],
                                        (LayoutManager) args[4]);
        case ZalbeLiaObjectType.KeywordComparer:
          return CreateKeywordComparer();
        case ZalbeLiaObjectType.ControllerContext:
          // The first argument is the controller; the rest are passed on unchanged to the
          // feature-specific helper.
          return CreateContextHelper((IZalbeLiaController) args[0], args.Skip(1).ToArray());
        default:
          throw new ArgumentException();
      }
    }

    protected virtual object CreateContextHelper(IZalbeLiaController controller, params object[] args)
    {
      switch (controller.Feature)
      {
        case ZalbeLiaFeature.MemberList:
          ContextHelperCreationSettings settings = new ContextHelperCreationSettings();
          controller.FillSettings(settings);
          return new Core.Features.MemberList.MemberListContextHelper(container, settings.IsSelectionExists);
        case ZalbeLiaFeature.Highlight:
          return new U3FA.WordUnderCursorContextHelper(container, controller, (IZalbeLiaWindowHost) args[0], (IList<Core.Features.Highlight.HighlightItem>) args[1]);
        case ZalbeLiaFeature.DataTypeCompletion:
        case ZalbeLiaFeature.Snippet:
          return new DataTypeContextHelper(container, controller, (IZalbeLiaWindowHost) args[0]);
        case ZalbeLiaFeature.QuickInfo:
        case ZalbeLiaFeature.Navigation:
          return new Core.Features.QuickInfo.QuickInfoContextHelper(container);
        case ZalbeLiaFeature.ParameterInfo:
          return new Core.Features.ParameterInfo.ParameterInfoContextHelper(container);
        case ZalbeLiaFeature.SmartTag:
          return new SmartTagContextHelper(container);
      }
      // Features with no helper get null.
      return null;
    }

    /// <summary>
    /// Creates the window controller.
    /// </summary>
    /// <param name="feature">The feature.</param>
    /// <param name="host">The host.</param>
    /// <param name="environment">The environment.</param>
    /// <param name="hostManager"></param>
    /// <param name="layoutManager">The layout manager.</param>
    /// <returns></returns>
    protected virtual IZalbeLiaController CreateWindowController(ZalbeLiaFeature feature,
                                                                    IZalbeLiaWindowHost host,
                                                                    IZalbeLiaEnvironmentDescriptor environment,
                                                                    IHostManager hostManager, LayoutManager layoutManager)
    {
      switch (feature)
      {
        case ZalbeLiaFeature.MemberList:
          return new MemberListController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.ParameterInfo:
          return new ParameterInfoController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.QuickInfo:
          return new QuickInfoController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.SyntaxErrors:
          // SyntaxErrors needs the host to also implement IZalbeLiaErrorsHost, or the cast
          // throws.
          return new Internal.ErrorTooltipController(container, (IZalbeLiaErrorsHost) host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.Statistics:
          return new DatabaseStatisticsController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.Snippet:
          return new MemberList.CodeSnippetController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.SmartTag:
          return new SmartTagController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.Navigation:
          return new NavigationController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.Highlight:
          // Highlight does not use the layout manager because it shows no popup window.
          return new Devart.SytaTor.ZalbeLia.Highlight.HighlightController(container, host, hostManager);
        case ZalbeLiaFeature.DataTypeCompletion:
          return new DataTypeController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.SuggestionBox:
          return new NavigateToBeginEndController(container, host, environment, hostManager, layoutManager);
        case ZalbeLiaFeature.Rename:
          return new global::j6.RenameController(container, host, environment, hostManager, layoutManager);
      }

      throw new ArgumentException();
    }

    /// <summary>
    /// Creates the keyword comparer.
    /// </summary>
    /// <returns></returns>
    protected virtual KeywordComparer CreateKeywordComparer()
    {
      return new KeywordComparer();
    }
  }
}
