/*
 * Finds the members of declarations matched by a search-tree node, for member-list completion, on
 * top of the scope search in the base class. Overrides filter candidates by static or instance
 * modifier, by parameter ownership and by the code context predicate. They add the matched owner
 * itself when it is a local owner and append macros to the results. SearchInScopeInternal records
 * the scope being searched so that MemberFilter can test parameters against it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
  using Algorithms = Wintellect.PowerCollections.Algorithms;

  public class DeclarationMembersSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
  {
    private IScope currentScope;

    public DeclarationMembersSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
      : base(container, parameters)
    { }

    protected override bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria criteria)
    {
      // Stays true unless a modifier check below runs and fails.
      bool modifierChecked = true; // or condition
      if (criteria.ScopeTypeFilter != ScriptScopeType.None || DeclarationType.BuiltInMembers.Contains(declaration.Type))
      {
        IMemberListContext memberListContext = Parameters.SyntaxContext as IMemberListContext;
        IDeclarationProperties properties = declaration.Properties;
        if (memberListContext != null && properties != null && properties.IsPropertySupported("MemberModifier"))
        {
          MemberModifier declarationMemberModifier = properties.GetProperty<MemberModifier>("MemberModifier");
          // A Select scope filter admits only static members; any other case admits instance
          // members and those with no modifier.
          modifierChecked = criteria.ScopeTypeFilter == ScriptScopeType.Select ? declarationMemberModifier.HasFlag(MemberModifier.Static) :
            declarationMemberModifier.HasFlag(MemberModifier.Instance) || declarationMemberModifier == MemberModifier.None;
        }
      }
      if(!modifierChecked)
        return false;
      return base.IsDeclarationAllowed(declaration, criteria);
    }

    /// <summary>
    /// Makes the base search treat matches as owners whose members are wanted.
    /// </summary>
    protected override bool IsLookingForMembers
    {
      get { return true; }
    }

    public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
    {
      return SearchInScopes(scopes, loader);
    }

    protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
    {
      IList<IDeclaration> result = base.SearchInternal(scopes, loader);
      // Macros are added after the scope search and do not pass the member filters.
      if (Macroses != null)
      {
        foreach (IDeclaration d in Macroses)
          result.Add(d);
      }
      return result;
    }

    protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage loader)
    {
      // Must run before the base search calls MemberFilter, which reads this field.
      currentScope = scope;
      return base.SearchInScopeInternal(scope, loader);
    }

    protected override bool MemberFilter(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
    {
      // A parameter is rejected unless it belongs to the scope being searched or the code context
      // sets "SupportsParametersAsMembers".
      if (declaration.Type == DeclarationType.Parameter && Algorithms.FindFirstWhere(currentScope.GetDeclarations(DeclarationType.Parameter),
        p => ReferenceEquals(p, declaration)) == null && !ZalbeLiaExtensionUtils.GetFlag(Parameters.CodeContext, "SupportsParametersAsMembers"))
        return false;

      return base.MemberFilter(declaration, searchCriteria) && Parameters.CodeContext.DeclarationFilterPredicate(declaration, Parameters.SyntaxContext, Parameters.Location);
    }

    private bool IsLocalOwner(IDeclaration declaration)
    {
      ICodeContext codeContext = (ICodeContext)Parameters.CodeContext;
      // Only counts when the context has a local-owner filter, the type is in that filter or is a
      // table-source reference, and the base has collected local owners.
      if (codeContext.LocalOwnersFilter != DeclarationType.None
        && (codeContext.LocalOwnersFilter.Contains(declaration.Type) || DeclarationType.TableSourceReferences.Contains(declaration.Type))
        && localOwners != null)
        return localOwners.Contains(declaration);

      return false;
    }

    private bool CanAddLocalOwner(TreeBasedDeclarationSearchStrategy.DeclarationMatch match)
    {
      IDeclaration declaration = match.Declaration;
      // The owner itself is offered only for local-owner nodes, never for variables or parameters.
      // It also needs a root node, a parent whose members filter covers its type, or an allowed
      // result type that passes MemberFilter.
      return match.Node.IsLocalOwner && declaration.Type != DeclarationType.Variable && declaration.Type != DeclarationType.Parameter && IsLocalOwner(declaration)
        && (match.Node.Parent == null || (match.Node.Parent.MembersTypeFilter & (DbObjectType)declaration.Type) != DbObjectType.Unknown
          || ((declaration.Type & Parameters.AllowedResultTypes) != BitSet.EmptySet && MemberFilter(declaration, match.Node)));
    }

    protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
    {
      IDeclaration declaration = match.Declaration;
      // Collection types are expanded only when the node marks a function call.
      if (declaration.Type != DeclarationType.CollectionType || match.Node.IsFunction)
      {
        if (CanAddLocalOwner(match))
          resultList.Add(match.Declaration);

        // Members are searched with a copy of the node whose type filter is the node's members
        // filter; the node itself stays unchanged.
        IDeclarationSearchCriteria memberCriteria = match.Node.Clone() as IDeclarationSearchCriteria;
        memberCriteria.TypeFilter = (BitSet)match.Node.MembersTypeFilter;
        AddMembersToResult(resultList, GetMembers(declaration, memberCriteria, loader));
      }
    }

    private void AddMembersToResult(List<IDeclaration> resultList, IList<IDeclaration> members)
    {
      foreach (IDeclaration declaration in members)
      {
        // Skips internal types and system-named objects; a synonym is skipped when it is a local
        // owner.
        if ((declaration.Type & DeclarationType.InternalTypes).IsZero())
        {
          var dbSystemNamedObject = declaration as IDbSystemNamedObject;
          if (dbSystemNamedObject == null || !dbSystemNamedObject.IsSystemNamed)
          {
            if (declaration.Type != DeclarationType.Synonym || !IsLocalOwner(declaration))
              resultList.Add(declaration);
          }
        }
      }
    }

    protected override bool NeedAnalyzeDeclarationReference(IDeclarationReference reference)
    {
      // Reference analysis also needs the code context flag "AnalyzeReference".
      return base.NeedAnalyzeDeclarationReference(reference) && ZalbeLiaExtensionUtils.GetFlag(Parameters.CodeContext, "AnalyzeReference");
    }
  }
}
