/*
 * Finds the declarations to show in a quick-info prompt for the name at the caret and orders them.
 * Search runs the scope search, then stable-sorts the results with a comparer from
 * IDeclarationsPriorityManager, built from the syntax context, the code context and the local
 * owners. A one-part search criterion that names a macro short-circuits to that macro. In script
 * scopes, a Columns prompt gathers table-source columns once per instance and wraps them in one
 * composite. Other prompts return the script declaration whose text span contains the position.
 * For tree matches, the search stack plus the match is aligned backwards against the search
 * criteria to pick the part at ActiveNamePartIndex, and schema-level results get member and
 * row-count loads queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;
using TablesSearcher = Devart.SytaTor.ZalbeLia.Core.Search.TableSourceColumnsSearcher;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
  class QuickInfoSearchStrategy : TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
  {
    /// <summary>
    /// Set on the first Columns search so that the columns are gathered at most once per instance,
    /// even when several script scopes are searched.
    /// </summary>
    private bool columnsSearched;
    private TablesSearcher tablesSearcher;

    /// <summary>
    /// Creates the searcher on first use and caches it in tablesSearcher.
    /// </summary>
    private TablesSearcher GetTablesSearcher()
    {
      var searcher = tablesSearcher;
      if (null == searcher)
        tablesSearcher = searcher = new TablesSearcher(this.Container, this.Resolver, this.Parameters);
      return searcher;
    }

    #region Atributes
    private readonly IQuickInfoContext quickInfoContext;
    private readonly ISyntaxContext syntaxContext;
    private readonly ICodeContext codeContext;
    private readonly IZalbeLiaEnvironmentDescriptor environment;

    /// <summary>
    /// Initializes a new instance of the <see cref="QuickInfoSearchStrategy"/> class.
    /// </summary>
    /// <param name="container">The container.</param>
    /// <param name="parameters">The parameters.</param>
    public QuickInfoSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
      : base(container, parameters)
    {
      // This is null when the syntax context is not an IQuickInfoContext; SearchDeclarations and
      // ResolveMatchedDeclaration dereference it, so they need a quick-info context.
      quickInfoContext = parameters.SyntaxContext as IQuickInfoContext;
      syntaxContext = parameters.SyntaxContext;
      codeContext = parameters.CodeContext;
      environment = parameters.Environment;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Searches the specified scopes list.
    /// </summary>
    /// <param name="scopesList">The scopes list.</param>
    /// <param name="loader">The loader.</param>
    /// <returns></returns>
    public IList<IDeclaration> Search(IList<IScope> scopesList, IIncompletesStorage loader)
    {
      IList<IDeclaration> list = SearchInScopes(scopesList, loader);

      // The local owners feed the priority comparer used for sorting.
      LocalOwners owners = ZalbeLiaExtensionUtils.GetLocalOwnersCorrelated(ServiceManager.GetService<IDeclarationRepository>(), syntaxContext, codeContext, environment).Result;

      IComparer<IDeclaration> comparer = Container.Resolve<IDeclarationsPriorityManager>().GetComparer(syntaxContext, codeContext, owners, true);
      // The stable sort keeps the search order among declarations that the comparer ranks equal.
      Algorithms.StableSortInPlace(list, comparer);

      return list;
    }

    public IList<IDeclaration> FilterResults(IList<IDeclaration> items)
    {
      return Devart.SytaTor.DeclarationRepository.DeclarationFilter.FilterBuiltInVariables(items);
    }

    #endregion

    protected override IList<IDeclaration> SearchInternal(IList<IScope> scopesList, IIncompletesStorage loader)
    {
      // Only a one-part name is checked against macros; for example, criterion "X" with a macro
      // named exactly "X" returns just that macro.
      if (this.Parameters.SyntaxContext.SearchCriteria.Count == 1)
      {
        string name = this.Parameters.SyntaxContext.SearchCriteria.First().Text;
        IDeclaration decl = this.Macroses?.FirstOrDefault(f => f.Name == name);
        if (decl != null)
        {
          return new List<IDeclaration> { decl };
        }
      }

      return base.SearchInternal(scopesList, loader);
    }

    /// <summary>
    /// Searches the declarations from the specified scope.
    /// </summary>
    /// <param name="scope">The scope.</param>
    /// <param name="loader">The loader.</param>
    /// <returns></returns>
    protected override List<IDeclaration> SearchDeclarations(IScope scope, IIncompletesStorage loader)
    {
      List<IDeclaration> declarations = new List<IDeclaration>();

      var type = this.quickInfoContext.Type;
      var sScope = scope as ScriptScope;
      if (sScope != null)
      {
        // Only the first Columns search in a script scope gathers columns; later ones add nothing.
        if (!this.columnsSearched && type == QuickInfoPromptType.Columns)
        {
          this.columnsSearched = true;
          var columnsList = this.GetTablesSearcher().GetColumns(scope, loader);

          var innerColumnsList = columnsList.Item1;
          var outerColumnsList = columnsList.Item2;
          var allColumnsList = columnsList.Item3;

          // The wrapper is created only when there are inner columns; outer and all columns are
          // then added too, so with no inner columns nothing is added even if the other lists have
          // entries. Each member is a clone made through ICloneable.
          if (innerColumnsList.Count > 0)
          {
            var innerColumnsWrapper = new CompositeDeclaration(ZalbeLiaSR.AsteriskDeclarationCaption, DeclarationType.MultiColumn, null, scope.Location);

            foreach (var column in innerColumnsList)
            {
              innerColumnsWrapper.Members.Add((IDeclaration)((ICloneable)column).Clone());
            }
            foreach (var column in outerColumnsList)
            {
              innerColumnsWrapper.Members.Add((IDeclaration)((ICloneable)column).Clone());
            }
            foreach (var column in allColumnsList)
            {
              innerColumnsWrapper.Members.Add((IDeclaration)((ICloneable)column).Clone());
            }

            declarations.Add(innerColumnsWrapper);
          }
        }
        else if (type != QuickInfoPromptType.Columns)
        {
          // For prompts other than Columns, a script declaration covering the caret takes
          // precedence over the base search.
          IDeclaration rev = this.GetScriptDeclarationForReview(sScope.GetAllDeclarations(), loader);
          if (rev != null)
          {
            return new List<IDeclaration> { rev };
          }
        }
      }

      // Columns prompts never fall through to the base search, so scopes without the wrapper give
      // empty lists.
      if (type == QuickInfoPromptType.Columns)
        return declarations;
      return base.SearchDeclarations(scope, loader);
    }

    /// <summary>
    /// A declaration counts as coming from the current script when it has properties, is not a
    /// built-in reference, has a text span or is a ScriptVirtualOwner, and its ScriptMoniker equals
    /// the initial script scope's moniker.
    /// </summary>
    private bool CheckDeclarationFromScript(IDeclaration declaration)
    {
      var properties = declaration.Properties;
      if (properties != null && !properties.IsPropertySupported("BuiltInReference") &&
        (properties.IsPropertySupported("TextSpan") || declaration is ScriptVirtualOwner))
      {
        if (properties.IsPropertySupported("ScriptMoniker"))
          return properties.GetProperty<string>("ScriptMoniker") == this.initialScriptScope.Location.Moniker;
      }
      return false;
    }

    private IDeclaration GetScriptDeclarationForReview(IList<IDeclaration> decls, IIncompletesStorage loader)
    {
      IDeclaration result = null;
      if (decls != null && decls.Count > 0)
      {
        foreach (var decl in decls)
        {
          if (CheckDeclarationFromScript(decl))
          {
            TextSpan textSpan = decl.Properties.GetProperty<TextSpan>("TextSpan");

            // Only a span whose Contains check returns 0 for the caret position selects the
            // declaration, which is resolved against the default owners before it is returned.
            if (textSpan != null && textSpan.Contains(syntaxContext.Position) == 0)
            {
              this.Resolver.Resolve(decl, this.Parameters.DefaultOwners, false, loader);
              result = decl;
              break;
            }

            var compositeDecl = decl as ICompositeDeclaration;
            // With the DeclarationExpected flag set, members of composite script declarations are
            // searched recursively, depth first, and the first hit wins.
            if (compositeDecl != null && this.Parameters.CodeContext.GetFlag("DeclarationExpected"))
            {
              result = GetScriptDeclarationForReview(compositeDecl.Members.GetAllMembers(), loader);
              if (result != null)
                break;
            }
          }
        }
      }
      return result;
    }

    protected override IList<IDeclaration> GetMembers(IDeclaration declaration, IDeclarationSearchCriteria filter_, IIncompletesStorage dataLoader)
    {
      // add column alias to search in SELECT clause
      if (declaration.Type == DeclarationType.SelectListAlias)
        filter_.TypeFilter |= DeclarationType.ColumnAlias;

      return base.GetMembers(declaration, filter_, dataLoader);
    }

    protected override void ProcessMatch(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
    {
      // Once a schema-level object is in the results, further matches are skipped;
      // ScriptVirtualOwner matches are always skipped.
      if (!resultList.Any(e => (e.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None) &&
          !(match.Declaration is ScriptVirtualOwner))
        base.ProcessMatch(resultList, match, loader);
    }

    protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
    {

      // The candidate is resolved from the full chain of owners down to the match, not from the
      // match alone.
      var tempResult = this.ResolveMatchedDeclaration(this.GetDescendingSearchStack(match.Declaration));

      if (tempResult != null)
      {
        if ((tempResult.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None)
        {
          var reference = tempResult as IDeclarationReference;
          // For a reference that is not resolved yet but has a referenced declaration, loads are
          // queued for that declaration; otherwise they are queued for the result itself if it is
          // composite. The result is added either way.
          var tdecl = reference != null && reference.State != ReferenceState.Resolved && reference.ReferencedDeclaration != null
                      ? reference.ReferencedDeclaration as ICompositeDeclaration
                      : tempResult as ICompositeDeclaration;

          if (tdecl != null)
          {
            if (tdecl.Members.NeedLoadMembers)
            {
              loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(tdecl, DeclarationUpdateReason.OnDemand, tdecl.Members.LoadUpMask));
            }

            if (tdecl.CheckPropertyStatus("RowCount", PropertyStatus.RequireOnDemand))
            {
              loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(tdecl, DeclarationUpdateReason.OnDemand, "RowCount"));
            }
          }
        }

        resultList.Add(tempResult);
      }
    }

    /// <summary>
    /// The search stack's array is reversed and the matched declaration is appended, so the match
    /// ends the chain.
    /// </summary>
    private List<IDeclaration> GetDescendingSearchStack(IDeclaration declaration)
    {
      List<IDeclaration> result = new List<IDeclaration>();
      IDeclaration[] stack = this.searchStack.ToArray();
      result.AddRange(System.Linq.Enumerable.Reverse(stack));
      result.Add(declaration);
      return result;
    }

    /// <summary>
    /// Builds the trace text: chain length, criteria count, active part index, then each chain
    /// entry's name, type constant and runtime class, then each criterion.
    /// </summary>
    private string FormatSearchStack(List<IDeclaration> list)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendFormat("GetSearchedDeclaration. fullChainCount = {0} SearchCriteriaCount = {1} ActiveNamePart = {2} \r\n",
        list.Count, syntaxContext.SearchCriteria.Count, quickInfoContext.ActiveNamePartIndex);
      sb.Append("fullChain: ");
      foreach (IDeclaration decl in list)
      {
        sb.AppendFormat("\"{0}\" ({1}) ({2}); ", decl.Name, DeclarationType.ToDbObjectConstant(decl.Type), ((Object)decl).GetType());
      }

      sb.Append("\r\nSearchCriteria: ");
      foreach (CriteriaInfo crt in syntaxContext.SearchCriteria)
      {
        sb.AppendFormat("\"{0}\"; ", crt);
      }
      return sb.ToString();
    }

    private IDeclaration ResolveMatchedDeclaration(List<IDeclaration> fullChain)
    {
      Tracer.WriteInfoLine(FormatSearchStack(fullChain));


      int index = quickInfoContext.ActiveNamePartIndex;

      var fullChainArrayList = fullChain;

      var startSearchCriteria = syntaxContext.SearchCriteria;

      var subChainResult = new List<IDeclaration>(fullChain.Count);


      // Criteria (k) and chain (j) are walked from their ends together; each step consumes one
      // chain entry and normally one criterion.
      int k = startSearchCriteria.Count - 1;
      int j = fullChainArrayList.Count - 1;

      for (; k >= 0 && j >= 0; j--)
      {

        // A macro named like the current criterion is taken as a reference; when it has reference
        // names, that many chain entries are consumed, e.g. 3 names lower j by 2 here and by 1 in
        // the loop.
        var match = this.Macroses?.FirstOrDefault(decl => decl.Name == startSearchCriteria[k].Text);
        if (match is IDeclarationReference)
        {
          var rd = match as IDeclarationReference;
          subChainResult.Insert(0, rd);

          if (rd.ReferenceNames != null)
          {
            j -= rd.ReferenceNames.Length - 1;
          }
        }
        else if (string.Compare(startSearchCriteria[k].Text, fullChainArrayList[j].Name, true) == 0 ||
            string.IsNullOrEmpty(startSearchCriteria[k].Text))
        {
          // The entry is accepted when its name matches the criterion case-insensitively, or when
          // the criterion text is empty.
          subChainResult.Insert(0, fullChainArrayList[j]);
        }
        else if (startSearchCriteria[k].Arguments != null && k > 0 && string.Compare(startSearchCriteria[--k].Text, fullChainArrayList[j].Name, true) == 0)
        {
          // When the criterion has arguments, the preceding criterion is compared instead, so k is
          // consumed twice; the active index shifts down by one if it lay after that part.
          subChainResult.Insert(0, fullChainArrayList[j]);
          if (k < index) index--;
        }
        else
          return null;

        k--;
      }

      // Success needs the criteria not to outrun the chain (k <= j) and an index inside the
      // matched subchain. Example: criteria s.t.c over chain [db, s, t, c] end with k = -1 and j =
      // 0, and index 1 picks t.
      if (k <= j && (index < subChainResult.Count))
        return subChainResult[index];
      return null;
    }
  }
}
