/*
 * Searches declaration members for SQL Server and moves virtual-owner filtering to the end. The
 * automatic pass is switched off, and FilterVirtualDeclarations runs over the base search result
 * instead. Node matching also drops low-priority declarations wherever a node accepts any object
 * of a type.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using Devart.Shell;
using System.Runtime.CompilerServices;


namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  public class SqlServerDeclarationMembersSearchStrategy : DeclarationMembersSearchStrategy
  {
    /// <summary>
    /// Set once from the syntax context; a null criteria list and an empty one both count as empty.
    /// </summary>
    bool isSearchCriteriaEmpty;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlServerDeclarationMembersSearchStrategy(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
    {
      isSearchCriteriaEmpty = (parameters.SyntaxContext.SearchCriteria == null || parameters.SyntaxContext.SearchCriteria.Count == 0);
    }

    protected override bool AutoFilterVirtualOwners
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return false;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
    {
      // The explicit cast requires the base search to return a List<IDeclaration>; any other list
      // type throws InvalidCastException.
      var list = (List<IDeclaration>)base.SearchInternal(scopes, loader);
      FilterVirtualDeclarations(list, loader);

      return list;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
    {
      base.PrepareScopeSearch(scopes, scope, loader);
    }

    /// <summary>
    /// ORs every declaration's type into one bit set; null or empty input gives
    /// DeclarationType.None.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    BitSet CollectDeclarationTypes(IEnumerable<IDeclaration> declarations)
    {
      BitSet retBits = DeclarationType.None;
      if (declarations != null)
      {
        foreach (var declaration in declarations)
        {
          retBits |= declaration.Type;
        }
      }

      return retBits;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool SkipNodeMatch(SearchTreeNode node, IDeclaration declaration)
    {
      return base.SkipNodeMatch(node, declaration) || (node != null && node.IsAnyObjectOfType && declaration.Priority == DeclarationPriority.Low);
    }
  }
}
