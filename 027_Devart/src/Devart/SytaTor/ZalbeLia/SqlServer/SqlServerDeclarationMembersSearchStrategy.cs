/*
 * Member-search strategy that runs the base search and then removes virtual declarations from the
 * list itself, instead of letting the base filter virtual owners automatically.
 */
using System;
using System.Collections.Generic;
using Antlr.Runtime.Tree;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlServerDeclarationMembersSearchStrategy : DeclarationMembersSearchStrategy
  {
    /// <summary>
    /// True when the syntax context has no search criteria at all, meaning either null or empty.
    /// </summary>
    private bool emptyName;

    public SqlServerDeclarationMembersSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
      : base(container, parameters)
    {
      emptyName = parameters.SyntaxContext.SearchCriteria == null ||
        parameters.SyntaxContext.SearchCriteria.Count == 0;
    }

    /// <summary>
    /// Returns false so that the base skips its own filtering; SearchInternal filters virtual
    /// declarations after the search instead.
    /// </summary>
    protected override bool AutoFilterVirtualOwners
    {
      get
      {
        return false;
      }
    }

    protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
    {
      // The cast relies on the base returning a List, because the filter removes items from it in
      // place.
      var result = (List<IDeclaration>)base.SearchInternal(scopes, loader);

      FilterVirtualDeclarations(result, loader);

      return result;
    }

    protected override void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
    {
      base.PrepareScopeSearch(scopes, scope, loader);
    }

    /// <summary>
    /// ORs the types of all declarations together; a null or empty sequence yields None.
    /// </summary>
    private BitSet GetDeclarationsTypeFilter(IEnumerable<IDeclaration> declarations)
    {
      BitSet result = DeclarationType.None;

      if(declarations != null)
        foreach(var decl in declarations)
          result |= decl.Type;

      return result;
    }

    /// <summary>
    /// Also skips matches that come from an any-object-type node when the declaration's priority is
    /// zero.
    /// </summary>
    protected override bool SkipNodeMatch(SearchTreeNode node, IDeclaration declaration)
    {
      return base.SkipNodeMatch(node, declaration) || ((node != null) && node.IsAnyObjectOfType &&
        (declaration.Priority == 0)); // no priority: a declaration's default
    }
  }
}
