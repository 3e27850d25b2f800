/*
 * Narrows declaration lookup in a script to what is visible from the position in
 * Parameters.Location. PrepareScopeSearch picks the active script scope, descends to the innermost
 * nested scope containing the position, and loads macro variables once. SearchInternal then builds
 * the local owner list from that scope. SearchInScopeInternal searches that scope and then each
 * enclosing script scope in turn. The fields searchedScope, localOwners and availableLocalOwners
 * carry state between these calls, and IsDeclarationAllowed, FilterDeclarations and MemberFilter
 * read them to drop hidden owners, declarations out of position, repeated variable names and
 * unavailable subquery aliases or CteTable declarations.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
  public abstract class ScriptScopeSearchStrategy : TreeBasedDeclarationSearchStrategy
  {
    #region Fields

    /// <summary>
    /// Owner declarations for the current code context, taken from availableLocalOwners in
    /// SearchInternal; IsAvaliableLocalOwner treats null or empty as allowing every owner.
    /// </summary>
    protected IList<IDeclaration> localOwners;
    /// <summary>
    /// Compares declarations through NameConverter; used to test membership in localOwners.
    /// </summary>
    protected DeclarationEqualityComparer declarationEquatable;
    /// <summary>
    /// Innermost script scope containing Parameters.Location, set in PrepareScopeSearch;
    /// SearchInternal computes local owners only when it is set.
    /// </summary>
    protected ScriptScope initialScriptScope;
    /// <summary>
    /// Result of ScriptScopeWithFilters; null when the incoming scope is neither a modifications
    /// scope nor the active project.
    /// </summary>
    private ScriptScope currentScriptScope;
    /// <summary>
    /// Scope being searched; SearchInScopeInternal overwrites it at every level, and
    /// IsDeclarationAllowed and FilterDeclarations read it.
    /// </summary>
    private IScriptScope searchedScope;
    private LocalOwners availableLocalOwners;
    /// <summary>
    /// When true, IsDeclarationAllowed skips the span-versus-position test.
    /// </summary>
    protected bool skipLocationCheck;
    /// <summary>
    /// Variables already returned by this instance; nothing in this class clears it, so a name
    /// found in an inner scope suppresses same-named variables from outer scopes searched later.
    /// </summary>
    private List<IDeclaration> processedVariables = new List<IDeclaration>();

    #endregion Fields

    #region Properties

    /// <summary>
    /// Type of the initial scope, or the zero ScriptScopeType value when PrepareScopeSearch found
    /// none.
    /// </summary>
    protected ScriptScopeType InitialScopeType
    {
      get { return initialScriptScope != null ? initialScriptScope.Type : 0; }
    }

    #endregion Properties

    #region Constructors

    protected ScriptScopeSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
      : base(container, parameters)
    {
      declarationEquatable = new DeclarationEqualityComparer(NameConverter);
    }

    #endregion Constructors

    #region Overrides

    /// <summary>
    /// Rejects declarations hidden by the cached local owners, then declarations carrying a
    /// ScriptMoniker property whose spans fail CheckDeclarationSpanContainsLocation. The span test
    /// is skipped in project and query scopes and when skipLocationCheck is set.
    /// </summary>
    protected override bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
    {
      if (availableLocalOwners != null && availableLocalOwners.IsHidden(declaration))
        return false;

      if (declaration.Properties != null && declaration.Properties.IsPropertySupported("ScriptMoniker")
        && !skipLocationCheck && !(searchedScope is ProjectScope) && !IsQueryStatement(searchedScope) && !CheckDeclarationSpanContainsLocation(declaration))
        return false;

      return base.IsDeclarationAllowed(declaration, searchCriteria);
    }

    /// <summary>
    /// Replaces the incoming scope with the innermost script scope containing the position before
    /// the base prepares the search. A scope that is not a qualifying script scope reaches the base
    /// unchanged, and macros are not loaded for it.
    /// </summary>
    protected override void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
    {
      currentScriptScope = ScriptScopeWithFilters(scope);
      if (currentScriptScope != null)
      {
        initialScriptScope = FindScope(currentScriptScope, Parameters.Location) as ScriptScope;
        // A scope with an expression body is entered through its first child, so the search starts
        // inside the body.
        if (initialScriptScope != null && initialScriptScope.Type.HasFlag(ScriptScopeType.WithExpressionBody) && initialScriptScope.Scopes.Count > 0)
          initialScriptScope = initialScriptScope.Scopes[0] as ScriptScope;

        scope = initialScriptScope;
      }
      base.PrepareScopeSearch(scopes, scope, loader);

      // Macroses is non-null after the first MacrosCheck, even when empty, so macros load and the
      // entered name is rewritten only once per instance.
      if (currentScriptScope != null && Macroses == null)
      {
        MacrosCheck(currentScriptScope);
      }
    }

    /// <summary>
    /// Searches the scope, then recurses into the nearest enclosing script scope and appends its
    /// results, so results run from innermost to outermost. For a non-correlated scope, Alias and
    /// MappedLabel are excluded at every enclosing level and enclosing query scopes are skipped. A
    /// correlated scope keeps both. The finally block restores AllowedResultTypes on every exit,
    /// including the early return when no parent remains.
    /// </summary>
    protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage loader)
    {
      // Assigned before the base search so that IsDeclarationAllowed and FilterDeclarations, which
      // read it, see this scope.
      searchedScope = scope as IScriptScope;
      List<IDeclaration> result = base.SearchInScopeInternal(scope, loader);
      BitSet currAllowedResultTypes = Parameters.AllowedResultTypes;
      bool isCorrelatedScope = IsCorrelatedScope(searchedScope);
      if (!isCorrelatedScope)
        Parameters.AllowedResultTypes &= ~(DeclarationType.Alias | DeclarationType.MappedLabel);

      try
      {
        // Example: from a non-correlated scope whose parent is a query and whose grandparent is
        // not, the query is passed over and the grandparent is searched next.
        do
        {
          searchedScope = GetNextScope(searchedScope);
          if (searchedScope == null)
            return result;

        } while (!isCorrelatedScope && IsQueryStatement(searchedScope));

        result.AddRange(SearchInScopeInternal(searchedScope, loader));
      }
      finally
      {
        Parameters.AllowedResultTypes = currAllowedResultTypes;
      }
      return result;
    }

    /// <summary>
    /// Builds local owners before the base search so that BuildSearchTree and the member filters
    /// can use them. Without an initial scope, localOwners and availableLocalOwners keep their
    /// earlier values, which are null on a fresh instance.
    /// </summary>
    protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
    {
      if (initialScriptScope != null)
      {
        availableLocalOwners = GetLocalOwners(initialScriptScope, loader);
        localOwners = availableLocalOwners != null ? availableLocalOwners.GetOwnersForContext(Parameters.CodeContext) : null;
        // Drops subquery aliases and CteTable owners that are not visible at the position.
        FilterLocalSubqueries(localOwners, Parameters.AllowedOwnersTypes, loader);
      }

      return base.SearchInternal(scopes, loader);
    }

    /// <summary>
    /// localOwners may be null here; the tree builder receives it as is.
    /// </summary>
    protected override SearchTreeNode BuildSearchTree(SearchTreeBuilder treeBuilder)
    {
      return treeBuilder.BuildSearchTree(Parameters, localOwners, IsLookingForMembers);
    }

    #endregion Overrides

    #region Public methods

    /// <summary>
    /// Returns the innermost script scope whose span contains the position. A non-script scope is
    /// returned unchanged. A project scope delegates to its child whose moniker matches the
    /// project's active script, or returns itself if no child matches. Any other script scope
    /// binary-searches its children.
    /// </summary>
    public static IScope FindScope(IScope parentScope, Point textPosition)
    {
      ScriptScope scriptScope = parentScope as ScriptScope;
      if (scriptScope == null)
        return parentScope;

      ScriptScope result = scriptScope;
      ProjectScope projectScope = scriptScope as ProjectScope;
      if (projectScope != null)
      {
        string activeScriptMoniker = projectScope.ActiveScriptMoniker;
        foreach (ScriptScope childScriptScope in projectScope.Scopes.ToList())
        {
          if (activeScriptMoniker != (childScriptScope as IScriptScope).Location.Moniker)
            continue;

          return FindScope(childScriptScope, textPosition);
        }

        return result;
      }

      // The probe is a zero-width scope at the position; the scope itself is the fallback when no
      // child contains it.
      result = FindScopeOwner(scriptScope.Scopes, new ScopePosition(textPosition), new ScopeComparer()) ?? scriptScope;

      return result;
    }

    /// <summary>
    /// Descends level by level, searching each match's own children and returning the deepest
    /// match. Binary search requires each Scopes list to be ordered by position. PowerCollections'
    /// BinarySearch returns the count of equal items and the first index, so a count above 0 means
    /// a containing scope was found.
    /// </summary>
    private static ScriptScope FindScopeOwner(IList<IScriptScope> scopes, ScriptScope position, IComparer<IScriptScope> comparer)
    {
      if (scopes == null || scopes.Count == 0)
        return null;

      int index;
      if (Algorithms.BinarySearch<IScriptScope>(scopes, position, comparer, out index) > 0)
      {
        ScriptScope owner = scopes[index] as ScriptScope;
        return FindScopeOwner(owner.Scopes, position, comparer) ?? owner;
      }

      return null;
    }

    /// <summary>
    /// Returns null for a non-script scope or a non-script parent, which ends the upward walks in
    /// this class.
    /// </summary>
    public static ScriptScope GetNextScope(IScope scope)
    {
      ScriptScope scriptScope = scope as ScriptScope;
      if (scriptScope == null)
        return null;

      return scriptScope.ParentScope as ScriptScope;
    }

    /// <summary>
    /// This and IsCorrelatedScope return false for null, so results of GetNextScope can be passed
    /// in directly.
    /// </summary>
    public static bool IsQueryStatement(IScriptScope scope)
    {
      return scope != null && (scope.Type & ScriptScopeType.Query) != 0;
    }

    public static bool IsCorrelatedScope(IScriptScope scope)
    {
      return scope != null && (scope.Type & ScriptScopeType.Correlation) != 0;
    }

    #endregion Public methods

    #region Protected methods

    /// <summary>
    /// Only a Modifications scope, or a Project scope whose moniker equals the active script
    /// moniker, qualifies; anything else yields null. For a project-located scope, the child
    /// matching a moniker is returned. That moniker is the project's own ActiveScriptMoniker when
    /// the parameters name the project itself, compared case-insensitively, and the parameters'
    /// moniker otherwise. If no child matches, the scope itself is returned.
    /// </summary>
    private ScriptScope ScriptScopeWithFilters(IScope scope)
    {
      ScriptScope s = scope as ScriptScope;
      if (s == null || !(s.Type == ScriptScopeType.Modifications || s.Type == ScriptScopeType.Project && s.Location.Moniker == Parameters.ActiveScriptMoniker))
        return null;

      if (s.Location.Type == LocationType.Project)
      {
        string moniker = Parameters.ActiveScriptMoniker;
        if (moniker.Equals(s.Location.Moniker, StringComparison.InvariantCultureIgnoreCase))
          moniker = (s as ProjectScope).ActiveScriptMoniker;

        foreach (ScriptScope childScope in s.Scopes)
        {
          if (moniker != childScope.Location.Moniker)
            continue;

          return childScope;
        }
      }

      return s;
    }

    /// <summary>
    /// True when the scope's moniker is the active one, or when its root ancestor is the active
    /// project and that project's active script is this scope.
    /// </summary>
    protected bool IsActiveScriptScope(IScope scope)
    {
      bool result = false;
      ScriptScope scriptScope = scope as ScriptScope;
      if (scriptScope != null)
      {
        result = scriptScope.Location.Moniker == Parameters.ActiveScriptMoniker;
        if (!result)
        {
          IScriptScope currScope = scriptScope;
          while (currScope.ParentScope != null)
            currScope = currScope.ParentScope;

          result = currScope.Location.Type == LocationType.Project && currScope.Location.Moniker == Parameters.ActiveScriptMoniker
            && (currScope as ProjectScope).ActiveScriptMoniker == scriptScope.Location.Moniker;
        }
      }

      return result;
    }

    /// <summary>
    /// Computed only for script scopes, and only when the code context requests owners through
    /// LocalOwnersMask.
    /// </summary>
    protected LocalOwners GetLocalOwners(IScope scope, IIncompletesStorage loader)
    {
      ScriptScope scriptScope = scope as ScriptScope;
      return scriptScope != null && (Parameters.CodeContext.LocalOwnersMask != DeclarationType.None) ? GetAvailableLocalOwners(scriptScope, Parameters.DefaultOwners, loader) : null;
    }

    /// <summary>
    /// Collects the owner declarations visible from the scope and caches them on the scope under
    /// the repository version and owner type mask; a cache hit only refreshes context-dependent
    /// state. Owners are stored by level: linked default owners and the scope's own owners at level
    /// 0. For a correlated scope, each enclosing query scope adds the next level, so a correlated
    /// subquery inside two nested queries yields levels 0, 1 and 2.
    /// </summary>
    protected virtual LocalOwners GetAvailableLocalOwners(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      BitSet owners = TypesTree.TableSourceTypes;
      BitSet ownersMask = owners | DeclarationType.TableSourceReferences;
      BitSet ownersMap = Parameters.CodeContext.LocalOwnersMask;
      // When the context asks for table sources or their references, the allowed owner types of
      // those kinds are added as well.
      if ((ownersMap & ownersMask) != DeclarationType.None)
      {
        BitSet exceptType = Parameters.AllowedOwnersTypes & DeclarationType.TableSourceReferences;
        BitSet allowedOwnersDeclarations = Parameters.AllowedOwnersTypes & owners;
        ownersMap = ownersMap | exceptType | allowedOwnersDeclarations;
      }

      IEnumerable<IDeclaration> defaultIDeclarations = GetDefaultOwners(scope);
      BitSet availableDefaultOwners = GetAvailableDefaultOwners(defaultIDeclarations);
      // Side effect: the default owners' types are also added to Parameters.AllowedOwnersTypes.
      if (availableDefaultOwners != DeclarationType.None)
      {
        Parameters.AllowedOwnersTypes |= availableDefaultOwners;
        ownersMap |= availableDefaultOwners;
      }

      var localOwnersKey = new OwnersKey(loader.RepositoryVersion, ownersMap);
      LocalOwners localOwners = scope?.GetLocalOwners(localOwnersKey) as LocalOwners;
      if (localOwners != null)
      {
        localOwners.UpdateLocalOwnersDependentOnContext(Parameters);
        return localOwners;
      }

      int lev = 0;
      localOwners = Container.Resolve<LocalOwners>();
      localOwners.Add(defaultIDeclarations, lev);
      // Registered in the cache before being filled; the same instance is filled below.
      scope.AddLocalOwners(localOwnersKey, localOwners);

      bool isCorrelatedScope = IsCorrelatedScope(scope);
      ScriptScope currScope;
      do
      {
        var listOwners = GetOwners(scope, defaultOwners, ownersMap, loader);
        if (listOwners != null && listOwners.Count > 0)
          localOwners.Add(listOwners, lev);

        lev++;
        if (!isCorrelatedScope)
          break;

        currScope = GetNextScope(scope);
        scope = currScope;

      } while (IsQueryStatement(currScope));

      if (localOwners != null)
        localOwners.UpdateLocalOwnersDependentOnContext(Parameters);

      return localOwners;
    }

    /// <summary>
    /// Linked declarations of an extended scope; an empty array otherwise.
    /// </summary>
    private static IEnumerable<IDeclaration> GetDefaultOwners(IScope scope)
    {
      IExtendedScope extendedScope = scope as IExtendedScope;
      if (extendedScope == null)
        return new IDeclaration[0];

      return extendedScope.GetLinkedDeclarations();
    }

    /// <summary>
    /// Bitwise OR of all declaration types; None for an empty sequence.
    /// </summary>
    private static BitSet GetAvailableDefaultOwners(IEnumerable<IDeclaration> declarations)
    {
      BitSet availableMask = DeclarationType.None;

      foreach (var d in declarations)
      {
        availableMask = availableMask | d.Type;
      }

      return availableMask;
    }

    /// <summary>
    /// Only references whose type lies in ownersMap are resolved. Such a reference returns true
    /// whatever the resolver's outcome, so it is still listed as an owner.
    /// </summary>
    private bool Resolve(IDeclarationReference reference, IDefaultNameMap defaultOwners, BitSet ownersMap, IIncompletesStorage loader)
    {
      if (reference != null && (reference.Type & ownersMap) != 0)
      {
        Resolver.Resolve(reference, defaultOwners, false, loader);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Collects owners in two passes. First, owner references of table-source reference types that
    /// pass Resolve are added, and their normalized texts are counted in aliasMap. Second,
    /// table-source declaration references are added as their referenced declarations, except those
    /// matched by a counted text. Returns null instead of an empty list.
    /// </summary>
    private List<IDeclaration> GetOwners(IScope currScope, IDefaultNameMap defaultOwners, BitSet ownersMap, IIncompletesStorage loader)
    {
      ScriptScope currScriptScope = currScope as ScriptScope;

      if (currScriptScope == null)
        return null;

      var scopeDecls = new List<IDeclaration>();
      // Keys compare through NameConverter rather than ordinally.
      Dictionary<string, int> aliasMap = new Dictionary<string, int>(new ReferenceNameComparer(NameConverter));

      var ownerTypes = ownersMap & DeclarationType.TableSourceReferences;
      if (ownerTypes != 0)
      {
        FillReferences(scopeDecls, currScopeDecls: currScriptScope.GetDeclarations(ownerTypes), aliasMap: aliasMap,
                       predicate: (reference) => Resolve(reference, defaultOwners, ownersMap, loader));
      }

      var declarationReferencesType = ownersMap & TypesTree.TableSourceTypes;
      FillReferenceDeclarations(scopeDecls, currScriptScope.DeclarationReferences, declarationReferencesType, aliasMap,
                                (reference) => CheckDeclarationReference(reference, loader));

      return scopeDecls.Count > 0 ? scopeDecls : null;
    }

    /// <summary>
    /// Adds each reference the predicate accepts. A reference that is not a column prefix and has a
    /// referenced declaration increments the count of its normalized text, so two such references
    /// with text t give aliasMap["t"] = 2.
    /// </summary>
    private void FillReferences(List<IDeclaration> scopeDecls, IEnumerable<IDeclaration> currScopeDecls, Dictionary<string, int> aliasMap,
                                Func<IDeclarationReference, bool> predicate)
    {
      foreach (IDeclaration d in currScopeDecls)
      {
        var reference = d as IDeclarationReference;
        // A declaration that is not an IDeclarationReference arrives as null; Resolve rejects
        // null.
        if (!predicate(reference))
          continue;

        scopeDecls.Add(reference);
        if ((reference.Type & DeclarationType.ColumnPrefix) == 0 && reference.ReferencedDeclaration != null)
        {
          string refText = CutQuotes(reference.ReferenceText);
          if (!aliasMap.TryGetValue(refText, out int count))
            aliasMap.Add(refText, 1);
          else
            aliasMap[refText] = ++count;
        }
      }
    }

    /// <summary>
    /// When owner references exist, a declaration reference whose normalized text is still counted
    /// consumes one count instead of being added. With aliasMap["t"] = 2, the first two references
    /// with text t are consumed and the key is removed; a third is checked by the predicate and
    /// added. References with null or empty text are skipped only in this branch.
    /// </summary>
    private void FillReferenceDeclarations(List<IDeclaration> scopeDecls, IEnumerable<IDeclarationReference> currScopeDecls, BitSet declarationReferencesType, 
                                           Dictionary<string, int> aliasMap, Func<IDeclarationReference, bool> predicate)
    {
      bool hasOwnerReferences = scopeDecls.Count > 0;
      foreach (IDeclarationReference declarationReference in currScopeDecls)
      {
        if ((declarationReference.Type & declarationReferencesType) == DeclarationType.None)
          continue;

        if (hasOwnerReferences)
        {
          var refText = CutQuotes(declarationReference.ReferenceText);
          if (string.IsNullOrEmpty(refText))
            continue;

          int count;
          if (!aliasMap.TryGetValue(refText, out count))
          {
            if (predicate(declarationReference))
              scopeDecls.Add(declarationReference.ReferencedDeclaration);
          }
          else
          {
            if (--count <= 0)
              aliasMap.Remove(refText);
            else
              aliasMap[refText] = count;
          }
        }
        else if (predicate(declarationReference))
          scopeDecls.Add(declarationReference.ReferencedDeclaration);
      }
    }

    /// <summary>
    /// Unquotes each part of a multipart name, rebuilds it and lower-cases it invariantly; null
    /// stays null.
    /// </summary>
    private string CutQuotes(string str)
    {
      return str != null ? NameConverter.Build(NameConverter.Split(str).Select(cutValue => NameConverter.ClearQuotes(cutValue))).ToLowerInvariant() : null;
    }

    /// <summary>
    /// When the code context names a property in AllowOnlyMarkedLocalOwners, only references with
    /// that boolean property set pass. Macros in the reference text are substituted before
    /// resolving, and the referenced declaration and its ScriptVirtualOwner parents must all
    /// resolve.
    /// </summary>
    private bool CheckDeclarationReference(IDeclarationReference reference, IIncompletesStorage loader)
    {
      string types = Parameters.CodeContext.GetProperty<string>("AllowOnlyMarkedLocalOwners");
      if (!string.IsNullOrEmpty(types) && !reference.Properties.GetProperty<bool>(types))
        return false;

      SubstituteMacroses(reference);
      return Resolver.Resolve(reference, Parameters.DefaultOwners, false, loader) && reference.ReferencedDeclaration != null
        && MultiResolve(reference.ReferencedDeclaration, loader);
    }

    /// <summary>
    /// Resolves the owner, then each consecutive ScriptVirtualOwner parent. It stops at the first
    /// failure or the first non-virtual parent and returns the last outcome.
    /// </summary>
    private bool MultiResolve(IDeclaration owner, IIncompletesStorage loader)
    {
      bool isResolved;
      do
      {
        isResolved = Resolver.Resolve(owner, Parameters.DefaultOwners, false, loader);
        owner = owner.Parent;
      } while (owner != null && owner is ScriptVirtualOwner && isResolved);

      return isResolved;
    }

    #endregion Protected methods

    #region Macroses

    /// <summary>
    /// Macro variable declarations from the root script scope; null until MacrosCheck runs.
    /// </summary>
    protected IList<IDeclaration> Macroses
    {
      get;
      private set;
    }

    /// <summary>
    /// Acts only while a script scope is searched. When variables are requested, a variable whose
    /// name was already returned is removed. The comparison is case-sensitive if the new
    /// declaration is marked IsQuoted and case-insensitive otherwise. Enclosing scopes are searched
    /// after inner ones, so the innermost variable of a name wins.
    /// </summary>
    protected override IList<IDeclaration> FilterDeclarations(IList<IDeclaration> declarations, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
    {
      if (searchedScope is ScriptScope && !declarations.IsNullOrEmpty())
      {
        if ((searchCriteria.TypeFilter & DeclarationType.Variable) != 0)
        {
          for (int i = 0; i < declarations.Count; i++)
          {
            IDeclaration declaration = declarations[i];
            if (declaration.Type != DeclarationType.Variable)
              continue;

            var comparisonMode = (declaration.Properties != null && declaration.Properties.IsPropertySupported("IsQuoted") && declaration.Properties.GetProperty<bool>("IsQuoted")) ?
                                  StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase;
            if (processedVariables.FindIndex(decl => string.Compare(decl.Name, declaration.Name, comparisonMode) == 0) < 0)
              processedVariables.Add(declaration);
            else
              declarations.RemoveAt(i--);
          }
        }

        // Also drops subquery aliases and CteTable declarations not visible at the position.
        FilterLocalSubqueries(declarations, searchCriteria.TypeFilter, loader);
      }
      return base.FilterDeclarations(declarations, searchCriteria, loader);
    }

    /// <summary>
    /// Does nothing unless the search type includes Alias or CteTable. It then removes matching
    /// subquery reference declarations that IsAvailableAlias rejects. The same list serves as the
    /// owner list for the CteTable check.
    /// </summary>
    private void FilterLocalSubqueries(IList<IDeclaration> declarations, BitSet searchType, IIncompletesStorage loader)
    {
      BitSet forCheck = DeclarationType.Alias | DeclarationType.CteTable;
      if (declarations == null || (searchType & forCheck) == 0)
        return;

      for (int i = 0; i < declarations.Count; i++)
      {
        SubqueryReferenceDeclaration declaration = declarations[i] as SubqueryReferenceDeclaration;
        if (declaration == null || (declaration.Type & forCheck) == 0)
          continue;

        if (!IsAvailableAlias(declarations, declaration))
          declarations.RemoveAt(i--);
      }
    }

    /// <summary>
    /// Decides by the sign of the referenced scope span's Contains result for the position. A
    /// positive result keeps both aliases and CteTable declarations. A negative result keeps only
    /// aliases. Zero keeps a CteTable only when its scope has WithBodyFinisher. A CteTable is also
    /// dropped when an alias in the same list references it. A declaration without a scope or
    /// script location is kept.
    /// </summary>
    private bool IsAvailableAlias(IList<IDeclaration> selectedOwners, SubqueryReferenceDeclaration alias)
    {
      IScriptScope scope = alias.ReferencedScope;
      var location = scope?.Location as IScriptLocation;
      if (scope == null || location == null)
        return true;

      int result = location.Span.Contains(Parameters.Location);
      bool isCteTable = alias.Type == DeclarationType.CteTable;
      return (result > 0 || (result < 0 && !isCteTable) || result == 0 && isCteTable && scope.Type.HasFlag(ScriptScopeType.WithBodyFinisher)) 
                            && (!isCteTable || !selectedOwners.Any(x => x.Type == DeclarationType.Alias && (x as ReferenceDeclaration).ReferencedDeclaration == alias));
    }

    #endregion Macroses

    #region MemberFilter

    /// <summary>
    /// Column and Label declarations, and declarations without properties, pass. Otherwise the
    /// declaration is rejected by a TextSpan property giving a negative Contains result, or by a
    /// StatementSpan giving zero.
    /// </summary>
    private bool CheckDeclarationSpanContainsLocation(IDeclaration declaration)
    {
      if (declaration != null && !CheckDeclarationType(declaration.Type) && declaration.Properties != null)
      {
        if (declaration.Properties.IsPropertySupported("TextSpan") && declaration.Properties.GetProperty<TextSpan>("TextSpan").Contains(Parameters.Location) < 0)
          return false;

        if (declaration.Properties.IsPropertySupported("StatementSpan"))
        {
          TextSpan statementSpan = declaration.Properties.GetProperty<TextSpan>("StatementSpan");
          if (statementSpan != null && statementSpan.Contains(Parameters.Location) == 0)
            return false;
        }
      }

      return true;
    }

    private bool CheckDeclarationType(BitSet type)
    {
      return type == DeclarationType.Column || type == DeclarationType.Label;
    }

    /// <summary>
    /// Local owner hiding is checked before the base filter.
    /// </summary>
    protected override bool MemberFilter(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
    {
      if (IsHiddenByLocalOwners(declaration))
        return false;

      return base.MemberFilter(declaration, searchCriteria);
    }

    #endregion MemberFilter

    #region Macroses

    /// <summary>
    /// Loads macros, rewrites the entered name, and replaces Parameters.DefaultOwners with a clone
    /// even when there are no macros. Each current owner name is substituted as a single part, and
    /// only the first resulting part is kept.
    /// </summary>
    protected void MacrosCheck(IScope scope)
    {
      Macroses = InitializeMacroses(scope);
      SubstituteMacroses(Parameters.EnteredName);

      IDefaultNameMap defaultOwners = (IDefaultNameMap)((ICloneable)Parameters.DefaultOwners).Clone();
      if (Macroses.Count > 0)
      {
        foreach (var item in Parameters.DefaultOwners.GetCurrentOwners())
        {
          List<CriteriaInfo> list = new List<CriteriaInfo>() { new CriteriaInfo(item.Value, MemberModifier.None) };
          SubstituteMacroses(list);
          defaultOwners.SetCurrentOwner(item.Key, list[0].Text);
        }
      }
      Parameters.DefaultOwners = defaultOwners;
    }

    /// <summary>
    /// Macro variables are read from the root scope, so the walk climbs to the top first; a
    /// non-script scope yields an empty list.
    /// </summary>
    public static IList<IDeclaration> InitializeMacroses(IScope scope)
    {
      IScriptScope s = scope as IScriptScope;
      if (s != null)
      {
        while (s.ParentScope != null)
          s = s.ParentScope;

        return s.GetDeclarations(DeclarationType.MacrosVariable).ToList();
      }
      else
        return new List<IDeclaration>();
    }

    /// <summary>
    /// Splits the reference text into parts, expands macros, and writes the parts back in raw
    /// format for ReferenceDeclaration instances; other reference kinds are left unchanged.
    /// </summary>
    protected void SubstituteMacroses(IDeclarationReference referencedDeclaration)
    {
      string[] names = NameConverter.Split(referencedDeclaration.ReferenceText, true);

      if (Macroses == null || Macroses.Count == 0 || names == null || names.Length == 0)
        return;

      List<CriteriaInfo> natural = names.Select(e => new CriteriaInfo(e, MemberModifier.None)).ToList();

      SubstituteMacroses(natural);

      ReferenceDeclaration r = referencedDeclaration as ReferenceDeclaration;
      if (r != null)
        r.SetReferenceText(NameConverter.Build(SchemaObjectNameFormat.Raw, natural.Select(e => e.Text)));
    }

    /// <summary>
    /// Replaces each part equal to a macro name with the parts of that macro's reference text,
    /// cutting unquoted parts at their first '('. Example: [m, t], where macro m's text splits into
    /// db and f(x), gives [db, f, t]. i then moves past the inserted parts, so they are not
    /// expanded again. If the macro's text splits into no parts, the part is removed, and i += -1
    /// makes the loop revisit the item that shifted into its place.
    /// </summary>
    private void SubstituteMacroses(List<CriteriaInfo> naturals)
    {
      if (naturals == null || naturals.Count <= 0 || Macroses == null || Macroses.Count <= 0)
        return;

      for (int i = 0; i < naturals.Count; i++)
      {
        string s = naturals[i].Text;
        IDeclarationReference macro = Algorithms.FindFirstWhere(Macroses, decl => decl.Name == s) as IDeclarationReference;
        if (macro == null)
          continue;

        string[] values = NameConverter.Split(macro.ReferenceText, true);
        if (values == null)
          continue;

        naturals.RemoveAt(i);
        for (int j = 0; j < values.Length; j++)
        {
          if (NameConverter.IsQuoted(values[j]))
            continue;

          int index = values[j].IndexOf('(');
          if (index >= 0)
            values[j] = values[j].Substring(0, index);
        }

        var inserting = values.Select(e => new CriteriaInfo(e, MemberModifier.None));
        naturals.InsertRange(i, inserting);
        i += values.Length - 1;
      }
    }

    /// <summary>
    /// Available when the type is outside the context's LocalOwnersFilter, when no local owners are
    /// known, or when the declaration is among them.
    /// </summary>
    protected virtual bool IsAvaliableLocalOwner(IDeclaration declaration, BitSet type)
    {
      return (type & Parameters.CodeContext.LocalOwnersFilter) == 0 || localOwners == null || localOwners.Count == 0 || localOwners.Contains(declaration, declarationEquatable);
    }

    /// <summary>
    /// Uses the referenced type for references. Non-table-source variables and parameters, and data
    /// types, are not hidden. With no entered name, only aliases or constraints of a table-source
    /// type survive. With one entered name, a non-constraint table source is hidden only if its
    /// name equals that name ignoring case. With more names nothing is hidden.
    /// </summary>
    private bool IsHiddenByLocalOwners(IDeclaration d)
    {
      BitSet type = d.Type;
      IDeclarationReference reference = d as IDeclarationReference;
      if (reference != null && reference.ReferencedType != null)
        type = reference.ReferencedType;

      if (IsAvaliableLocalOwner(d, type))
        return false;

      if (d.Type == DeclarationType.Variable || d.Type == DeclarationType.Parameter)
      {
        if (!TypesTree.IsTableSource(d))
          return false;
      }

      if ((d.Type & DeclarationType.AllDataTypes) != 0)
        return false;

      if (Parameters.EnteredName.Count == 0)
        return (d.Type != DeclarationType.Alias && !DeclarationType.Constraints.Contains(d.Type)) || (type & DeclarationType.TableSource) == 0;

      if (Parameters.EnteredName.Count == 1)
      {
        if ((type & DeclarationType.TableSource) != 0 && !DeclarationType.Constraints.Contains(d.Type))
          return (String.Compare(Parameters.EnteredName[0].Text, d.Name, true) == 0);

        return false;
      }
      return false;
    }

    #endregion MemberFilter

    #region Nested types

    /// <summary>
    /// Orders scopes for the binary search by testing y's start against x's effective span and
    /// negating Contains; zero means x contains the position.
    /// </summary>
    private class ScopeComparer : IComparer<IScriptScope>
    {
      public int Compare(IScriptScope x, IScriptScope y)
      {
        return GetScopeSpan(x).Contains(y.TextSpan.Start) * -1;
      }

      private TextSpan GetScopeSpan(IScriptScope scope)
      {
        return new TextSpan() { Start = scope.TextSpan.Start, End = GetScopeEnd(scope) };
      }

      /// <summary>
      /// A closed scope ends at its own end. An open scope ends where its next sibling starts, and
      /// when it counts as last it ends where its parent ends. Open Project and Modifications
      /// scopes that count as last reach int.MaxValue.
      /// </summary>
      private Point GetScopeEnd(IScriptScope scope)
      {
        Point end = new Point(int.MaxValue, int.MaxValue);
        if (scope.Closed)
          return scope.TextSpan.End;

        int index;
        if (IsLastInParent(scope, out index))
        {
          if (scope.Type != ScriptScopeType.Project && scope.Type != ScriptScopeType.Modifications)
            return GetScopeEnd(scope.ParentScope);
        }
        else
          return scope.ParentScope.Scopes[index + 1].TextSpan.Start;

        return end;
      }

      /// <summary>
      /// Scopes without a parent, and children of a Modifications scope, count as last with index
      /// -1.
      /// </summary>
      private bool IsLastInParent(IScriptScope scope, out int index)
      {
        index = -1;
        IScriptScope parent = scope.ParentScope;
        if (parent != null && parent.Type != ScriptScopeType.Modifications)
        {
          index = parent.Scopes.IndexOf(scope);
          return index == parent.Scopes.Count - 1;
        }

        return true;
      }
    }

    /// <summary>
    /// Zero-width scope at one point, used only as the key in FindScopeOwner.
    /// </summary>
    private class ScopePosition : ScriptScope
    {
      public ScopePosition(Point position)
        : base(default(ScriptScopeType), new ScriptLocation(string.Empty, new TextSpan(position, position), Guid.Empty))
      {
      }
    }

    /// <summary>
    /// Equality goes through NameConverter.Compare, and hashes are taken on unquoted text so that
    /// quoted and unquoted forms of a name share a bucket.
    /// </summary>
    private class ReferenceNameComparer : IEqualityComparer<string>
    {
      private readonly ISchemaObjectNameConverter nameConverter;

      public ReferenceNameComparer(ISchemaObjectNameConverter nameConverter)
      {
        Guard.ArgumentNotNull(nameConverter, "NameConverter is null");
        this.nameConverter = nameConverter;
      }

      public bool Equals(string x, string y)
      {
        return nameConverter.Compare(x, y) == 0;
      }

      public int GetHashCode(string obj)
      {
        return nameConverter.ClearQuotes(obj).GetHashCode();
      }
    }

    #endregion Nested types
  }
}
