/*
 * Matches a tree of expected name patterns (SearchTreeNode) against the declarations in a set of
 * scopes, descends into the members of each match, and collects the declarations whose node asks
 * for action. SearchInScopes sorts the scopes by location and lets subclasses expand them through
 * PrepareScopeSearch. SearchInternal then builds the tree, searches each scope and may drop
 * virtual owners. SearchMatches recurses depth-first: FindMatches pairs declarations with child
 * nodes, and each match is resolved, has its members queued for loading, and has those members
 * searched against the node's children. Filtering runs through IsDeclarationAllowed, MemberFilter
 * and IsMemberForbidden, which subclasses may override.
 */
using System;
using System.Collections.Generic;

using Wintellect.PowerCollections;

using Devart.Shell;
using Devart.Shell.Common;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.ZalbeLia
{
  public abstract class TreeBasedDeclarationSearchStrategy
  {
    /// <summary>
    /// Pairs a declaration with the tree node it matched. CaseEquals records whether the names
    /// match with exact case, and FindMatches uses it to prefer exact-case matches.
    /// </summary>
    protected struct DeclarationMatch
    {
      public IDeclaration Declaration;
      public bool CaseEquals;
      public SearchTreeNode Node;
      public DeclarationMatch(IDeclaration declaration, bool caseEquals, SearchTreeNode node)
      {
        this.Declaration = declaration;
        this.CaseEquals = caseEquals;
        this.Node = node;
      }

      /// <summary>
      /// Reads Node directly, so a match whose Node is null would throw here.
      /// </summary>
      public bool NeedToProcess
      {
        get { return Node.PerformAction; }
      }
    }

    private ISchemaObjectNameConverter nameConverter;
    private IDeclarationResolver resolver;
    private SearchTreeNode searchTree;
    private BitSet allDeclarationFilter;
    private SearchTreeBuilder treeBuilder;
    private IIocContainer container;
    private SearchStrategyParameters parameters;
    /// <summary>
    /// Holds the declarations on the current descent path. A declaration is pushed before its
    /// members are fetched and searched, and popped before ProcessMatch runs.
    /// </summary>
    protected Stack<IDeclaration> searchStack = new Stack<IDeclaration>();

    /// <summary>
    /// Sort key for scopes. A location type missing from this list gets index -1 and sorts before
    /// Initializer.
    /// </summary>
    private static List<LocationType> LocationOrder = new List<LocationType>() { LocationType.Initializer, LocationType.Embedded, LocationType.Body, LocationType.Outside };

    public TreeBasedDeclarationSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
    {
      this.Container = container;
      this.Parameters = parameters;
      // Used as the member type filter when descending, so members are fetched whether they are
      // intermediate owners or final results.
      this.allDeclarationFilter = parameters.AllowedOwnersTypes | parameters.AllowedResultTypes;
      // Only the builder is resolved here; the tree itself is rebuilt on each SearchInternal call.
      treeBuilder = container.Resolve<SearchTreeBuilder>();
    }

    #region Properties

    protected IIocContainer Container
    {
      get { return container; }
      private set { container = value; }
    }

    protected SearchStrategyParameters Parameters
    {
      get { return parameters; }
      private set { parameters = value; }
    }

    protected IDeclarationResolver Resolver
    {
      get
      {
        // Resolved lazily for Parameters.Environment on first use; the setter can replace it.
        if (resolver == null)
          resolver = Container.Resolve<IDeclarationResolver>(Parameters.Environment);
        return resolver;
      }
      set { this.resolver = value; }
    }

    protected ISchemaObjectNameConverter NameConverter
    {
      get
      {
        if (this.nameConverter == null)
          nameConverter = Container.Resolve<ISchemaObjectNameConverter>();
        return this.nameConverter;
      }
    }

    protected virtual bool IsLookingForMembers
    {
      get { return false; }
    }

    protected virtual bool AutoFilterVirtualOwners
    {
      get { return true; }
    }

    #endregion

    #region Search tree operations...

    protected virtual SearchTreeNode BuildSearchTree(SearchTreeBuilder treeBuilder)
    {
      return treeBuilder.BuildSearchTree(Parameters, null, IsLookingForMembers);
    }

    /// <summary>
    /// Each scope goes through PrepareScopeSearch, which by default adds it unchanged; an override
    /// may add, replace or drop scopes.
    /// </summary>
    protected IList<IScope> PrepareSearch(IList<IScope> scopes, IIncompletesStorage loader)
    {
      List<IScope> result = new List<IScope>(scopes.Count);

      //have to search in all scopes, because
      //we don't know in which scope declaration can be found
      foreach (IScope scope in scopes)
      {
        PrepareScopeSearch(result, scope, loader);
      }

      return result;
    }

    protected virtual void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
    {
      scopes.Add(scope);
    }

    protected IList<IDeclaration> SearchInScopes(IList<IScope> scopes, IIncompletesStorage loader)
    {
      // Compares by index difference: Body (2) against Embedded (1) gives 1, so Embedded comes
      // first. The sort runs before PrepareSearch, so scopes an override adds are not re-sorted.
      Algorithms.SortInPlace<IScope>(scopes, (first, second) => LocationOrder.IndexOf(first.Location.Type) - LocationOrder.IndexOf(second.Location.Type));

      scopes = PrepareSearch(scopes, loader);

      return SearchInternal(scopes, loader);
    }

    protected void FilterVirtualDeclarations(List<IDeclaration> result, IIncompletesStorage loader)
    {
      if (result != null)
      {
        // Removes a virtual owner when its name is empty or it has resolved to a real declaration;
        // named, unresolved owners stay. Resolving first lets RealDeclaration get filled in before
        // the test.
        Algorithms.RemoveWhere<IDeclaration>(result, d =>
          {
            var virtualOwner = d as ScriptVirtualOwner;
            if (virtualOwner != null)
            {
              if (virtualOwner.NeedResolve)
              {
                Resolver.Resolve(virtualOwner, Parameters.DefaultOwners, false, loader);
              }
              return String.IsNullOrEmpty(virtualOwner.Name) || virtualOwner.RealDeclaration != null;
            }
            return false;
          });
      }
    }

    protected virtual bool MemberFilter(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
    {
      return IsDeclarationAllowed(declaration, searchCriteria);
    }

    /// <summary>
    /// Starts the recursion from the root node. When the root itself performs an action, every
    /// scope declaration that passes the root's MembersTypeFilter is also added.
    /// </summary>
    protected virtual List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage loader)
    {
      List<IDeclaration> scopeMatches = new List<IDeclaration>();

      IList<IDeclaration> declarations = scope.GetAllDeclarations();

      if (declarations != null && declarations.Count > 0)
      {
        // The marker has no declaration; FindMatches only reads its Node.
        var marker = new DeclarationMatch(null, true, searchTree);
        SearchMatches(scopeMatches, declarations, marker, loader);
        if (searchTree.PerformAction)
        {
          scopeMatches.AddRange(FilterDeclarations(declarations, new DeclarationSearchCriteria(searchTree.MembersTypeFilter), loader));
        }
      }

      return scopeMatches;
    }

    protected virtual List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage loader)
    {
      return SearchInScopeInternal(scope, loader);
    }

    /// <summary>
    /// searchTree is a shared field that SearchInScopeInternal reads, so a search in a scope
    /// depends on this method having built the tree first.
    /// </summary>
    protected virtual IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
    {
      if (treeBuilder != null)
      {
        searchTree = BuildSearchTree(treeBuilder);
      }

      List<IDeclaration> result = new List<IDeclaration>();

      foreach (IScope scope in scopes)
      {
        List<IDeclaration> scopeMatches = SearchInScope(scope, loader);
        result.AddRange(scopeMatches);
      }

      if (AutoFilterVirtualOwners)
      {
        FilterVirtualDeclarations(result, loader);
      }

      return result;
    }

    /// <summary>
    /// Queues an update only for member kinds that are both still unloaded and requested; for
    /// example, LoadUpMask Table|View with mask View queues View. It recurses into the type
    /// declaration and the referenced declaration, so a typed item also gets its type's members
    /// queued. Nothing is queued when loader is null.
    /// </summary>
    protected static void LoadMembers(IDeclaration declaration, BitSet membersMask, IIncompletesStorage loader)
    {
      if (loader == null)
        return;

      var compositeDecl = declaration as ICompositeDeclaration;
      if (compositeDecl != null)
      {
        if (compositeDecl.Members.NeedLoadMembers)
        {
          BitSet loadMask = compositeDecl.Members.LoadUpMask & membersMask;
          if (loadMask != DeclarationType.None)
          {
            DeclarationUpdateInfo info = ZalbeLiaUtils.GetUpdateInfo(declaration, DeclarationUpdateReason.ObjectMembers, loadMask);
            loader.AddUpdateInfo(info);
          }
        }
      }

      var typedDecl = declaration as ITypedDeclaration;
      if ((typedDecl != null) && (typedDecl.TypeDeclaration != null))
      {
        LoadMembers(typedDecl.TypeDeclaration, membersMask, loader);
      }

      var declRef = declaration as IDeclarationReference;
      if (declRef != null && declRef.ReferencedDeclaration != null)
      {
        LoadMembers(declRef.ReferencedDeclaration, membersMask, loader);
      }
    }

    /// <summary>
    /// Depth-first: matches found under a declaration are handled before ProcessMatch adds that
    /// declaration, so deeper results precede their owner in the list.
    /// </summary>
    protected void SearchMatches(List<IDeclaration> result, IList<IDeclaration> source, DeclarationMatch parentMatch, IIncompletesStorage loader)
    {
      ICollection<DeclarationMatch> matchedDeclarations = FindMatches(source, parentMatch);
      foreach (DeclarationMatch match in matchedDeclarations)
      {
        IDeclaration declaration = match.Declaration;
        Resolver.Resolve(declaration, Parameters.DefaultOwners, false, loader);
        LoadMembers(declaration, allDeclarationFilter, loader);

        // Cloning keeps the TypeFilter override from changing the shared tree node.
        IDeclarationSearchCriteria searchCriteria = (IDeclarationSearchCriteria)match.Node.Clone();
        searchCriteria.TypeFilter = allDeclarationFilter;

        searchStack.Push(declaration);
        IList<IDeclaration> declarationMembers;
        // Members of typed items, procedures, parameters, aliases and system data types are taken
        // without MemberFilter or IsMemberForbidden; other declarations go through the overridable
        // GetMembers.
        if (StackAllowedFilters.Contains(declaration.Type) || DeclarationType.SystemDataType.Contains(declaration.Type))
        {
          declarationMembers = declaration.GetMembers(searchCriteria.TypeFilter, loader, Resolver, Parameters.DefaultOwners);
        }
        else
        {
          declarationMembers = GetMembers(declaration, searchCriteria, loader);
        }

        SearchMatches(result, declarationMembers, match, loader);

        searchStack.Pop();

        if (match.NeedToProcess)
        {
          ProcessMatch(result, match, loader);
        }
      }
    }

    /// <summary>
    /// By default only null nodes are skipped; overrides can reject further node and declaration
    /// pairs.
    /// </summary>
    protected virtual bool SkipNodeMatch(SearchTreeNode node, IDeclaration declaration)
    {
      return node == null;
    }

    /// <summary>
    /// Returns nothing when the node has no children. Nodes that accept any object of a type
    /// collect every allowed declaration. Named nodes keep one match each: the first one found,
    /// unless it is replaced under the rule below. Any-type matches come first in the result,
    /// followed by the dictionary's values.
    /// </summary>
    ICollection<DeclarationMatch> FindMatches(IList<IDeclaration> source, DeclarationMatch parentMatch)
    {
      List<DeclarationMatch> result = new List<DeclarationMatch>();

      SearchTreeNode node = parentMatch.Node;
      if (node.HasChildren)
      {
        var found = new Dictionary<SearchTreeNode, DeclarationMatch>();
        // One clone is reused for every candidate; only its TypeFilter changes per child.
        var declarationSearchCriteria = node.Clone() as IDeclarationSearchCriteria;
        foreach (IDeclaration decl in source)
        {
          IEnumerator<SearchTreeNode> enumerator = node.Find(decl.Name, true).GetEnumerator();
          while (enumerator.MoveNext())
          {
            SearchTreeNode nodeChild = enumerator.Current;
            if (SkipNodeMatch(nodeChild, decl))
              continue;
            declarationSearchCriteria.TypeFilter = nodeChild.TypeFilter;
            // InternalMember is always admitted in addition to the child's own filter.
            declarationSearchCriteria.TypeFilter |= DeclarationType.InternalMember;
            if (IsDeclarationAllowed(decl, declarationSearchCriteria))
            {
              if (nodeChild.IsAnyObjectOfType)
              {
                result.Add(new DeclarationMatch(decl, true, nodeChild));
              }
              else
              {
                // Case-sensitive comparison: node name "Emp" against declaration "EMP" gives
                // false.
                bool caseEquals = string.Equals(nodeChild.Name, decl.Name, StringComparison.InvariantCulture);
                DeclarationMatch existing;
                if (found.TryGetValue(nodeChild, out existing))
                {
                  var localOwnersFilter = Parameters.CodeContext != null
                    ? Parameters.CodeContext.LocalOwnersFilter
                    : DeclarationType.None;

                  // A later candidate replaces the kept one when it matches case exactly and the
                  // kept one does not, or when its type is a local owner type and the kept one's
                  // is not. With no CodeContext the local filter is None, so only the case rule
                  // applies.
                  if ((caseEquals && !existing.CaseEquals) ||
                    ((decl.Type & localOwnersFilter) != BitSet.Zero && (existing.Declaration.Type & localOwnersFilter) == BitSet.Zero))
                  {
                    found[nodeChild] = new DeclarationMatch(decl, caseEquals, nodeChild);
                  }
                }
                else
                {
                  found.Add(nodeChild, new DeclarationMatch(decl, caseEquals, nodeChild));
                }
              }
            }
          }
        }

        result.AddRange(found.Values);
      }

      return result;
    }

    /// <summary>
    /// Delegates to MatchedDeclarationHandler only for nodes that perform an action.
    /// </summary>
    protected virtual void ProcessMatch(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
    {
      if (match.Node.PerformAction)
      {
        MatchedDeclarationHandler(resultList, match, loader);
      }
    }

    /// <summary>
    /// The modifier comes from the MemberModifier property and is None when the property is
    /// unsupported; members with neither the Instance nor the Static flag are never forbidden. With
    /// an empty search name, an instance member is forbidden when the scope type lacks Static, and
    /// a static member when it lacks Instance. With a name, an instance member is forbidden when
    /// the owner's type is in InstanceAllowedMemberFilters, and a static member when it is not.
    /// </summary>
    protected bool IsMemberForbidden(IDeclaration declaration, IDeclaration member, ScriptScopeType initialScopeType)
    {
      var modifier = MemberModifier.None;
      if (member.Properties != null && member.Properties.IsPropertySupported("MemberModifier"))
      {
        modifier = member.Properties.GetProperty<MemberModifier>("MemberModifier");
      }
      bool result = false;
      if ((modifier & MemberModifier.Instance) != 0)
      {
        if (Parameters.IsNameEmpty)
        {
          result = (initialScopeType & ScriptScopeType.Static) == ScriptScopeType.None;
        }
        else
        {
          result = InstanceAllowedMemberFilters.Contains(declaration.Type);
        }
      }
      else if ((modifier & MemberModifier.Static) != 0)
      {
        if (Parameters.IsNameEmpty)
        {
          result = (initialScopeType & ScriptScopeType.Instance) == ScriptScopeType.None;
        }
        else
        {
          result = !InstanceAllowedMemberFilters.Contains(declaration.Type);
        }
      }

      return result;
    }

    #endregion

    #region Actions...

    /// <summary>
    /// Owner types whose members SearchMatches fetches without the member filters.
    /// </summary>
    protected virtual BitSet StackAllowedFilters
    {
      get { return DeclarationType.TypedItems | DeclarationType.Procedure | DeclarationType.Parameter | DeclarationType.Alias; }
    }

    /// <summary>
    /// Owner types that IsMemberForbidden checks when a search name is given.
    /// </summary>
    protected virtual BitSet InstanceAllowedMemberFilters
    {
      get { return DeclarationType.TypedItems | DeclarationType.Synonym; }
    }

    protected virtual void MatchedDeclarationHandler(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
    {
      // Owners matched only so that their members could be searched are added only if their type
      // also overlaps AllowedResultTypes.
      if ((Parameters.AllowedResultTypes & match.Declaration.Type) != BitSet.Zero)
      {
        resultList.Add(match.Declaration);
      }
    }

    /// <summary>
    /// Fetches members by the criteria's TypeFilter and keeps those that pass MemberFilter and are
    /// not forbidden, with ScopeTypeFilter as the initial scope type.
    /// </summary>
    protected virtual IList<IDeclaration> GetMembers(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
    {
      List<IDeclaration> members = new List<IDeclaration>();

      IList<IDeclaration> foundMembers = declaration.GetMembers(searchCriteria.TypeFilter, loader, Resolver, Parameters.DefaultOwners);
      foreach (IDeclaration member in foundMembers)
      {
        if (MemberFilter(member, searchCriteria) && !IsMemberForbidden(declaration, member, searchCriteria.ScopeTypeFilter))
        {
          members.Add(member);
        }
      }

      return members;
    }

    protected virtual IList<IDeclaration> FilterDeclarations
    (IList<IDeclaration> declarations, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
    {
      // Null or empty input is returned as the same reference, so null stays null.
      if (ZalbeLiaExtensionUtils.IsNullOrEmpty<IDeclaration>(declarations))
        return declarations;

      IList<IDeclaration> result = new List<IDeclaration>(declarations.Count);
      foreach (IDeclaration declaration in declarations)
      {
        // Resolving happens before filtering, so the filter sees resolved types.
        Resolver.Resolve(declaration, Parameters.DefaultOwners, false, loader);
        if (MemberFilter(declaration, searchCriteria))
        {
          result.Add(declaration);
        }
      }
      return result;
    }

    /// <summary>
    /// A declaration must first pass the type check. References that need analysis are then judged
    /// by their referenced type: an alias with no referenced type counts as TableSource, and a null
    /// referenced type is rejected. Otherwise the reference is allowed when the criteria is an
    /// intermediate tree node (has children, no action) or when its referenced type overlaps
    /// AllowedResultTypes.
    /// </summary>
    protected virtual bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
    {
      if (!IsTypeAllowed(declaration, searchCriteria))
        return false;

      IDeclarationReference reference = declaration as IDeclarationReference;
      if (NeedAnalyzeDeclarationReference(reference))
      {
        BitSet referencedType = reference.ReferencedType;

        if (referencedType == null && reference.Type == DeclarationType.Alias) 
        {
          referencedType = DeclarationType.TableSource;
        }

        var searchTreeNode = searchCriteria as SearchTreeNode;
        return referencedType != null && ((searchTreeNode != null && searchTreeNode.HasChildren && !searchTreeNode.PerformAction) ||
            ((Parameters.AllowedResultTypes & referencedType) != BitSet.Zero));
      }

      return true;
    }

    bool IsTypeAllowed(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
    {
      return searchCriteria.TypeFilter.Contains(declaration.Type);
    }

    /// <summary>
    /// References to mapped objects, column aliases (on either side) and cursors are accepted on
    /// their type check alone.
    /// </summary>
    protected virtual bool NeedAnalyzeDeclarationReference(IDeclarationReference reference)
    {
      return reference != null &&
        (reference.Type & DeclarationType.MappedObjects) == BitSet.Zero &&
        reference.Type != DeclarationType.ColumnAlias &&
        reference.ReferencedType != DeclarationType.ColumnAlias &&
        reference.Type != DeclarationType.Cursor;
    }
    #endregion
  }
}
