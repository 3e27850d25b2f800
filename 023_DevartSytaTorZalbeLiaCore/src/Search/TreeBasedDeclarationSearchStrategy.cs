/*
 * Finds the declarations visible at a text position by matching scope declarations against a
 * search tree built from the search parameters. SearchInScopes sorts the scopes by location
 * priority. PrepareSearch then maps each scope to the innermost script scope at
 * Parameters.Location and applies macro substitution. SearchInternal computes local owners for the
 * initial script scope, builds the tree, searches every scope and finally drops virtual owners.
 * CheckDeclarations walks matches depth-first, loading members and recursing into them. Parameters
 * is shared, mutable state: result and owner masks, entered names and default owners are changed
 * along the way, so calls must follow this order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.ComponentModel;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
  public abstract class TreeBasedDeclarationSearchStrategy
  {
    #region Static Fields

    /// <summary>
    /// Sort order used by SearchInScopes: Project, then Script, then System, then File. A location
    /// type missing from the list gets IndexOf -1, so it sorts ahead of Project.
    /// </summary>
    private static readonly List<LocationType> PriorityLocationTypeList = new List<LocationType>
    {
      LocationType.Project,
      LocationType.Script,
      LocationType.System,
      LocationType.File,
    };

    #endregion Static Fields

    #region Instance Fields

    /// <summary>
    /// Built with the name converter. Every membership test against localOwners uses it, and so
    /// does the identity check in IsResolvedLocalOwnerReference.
    /// </summary>
    protected DeclarationEqualityComparer declarationEquatable;
    /// <summary>
    /// Set by PrepareScopeSearch whenever a scope yields an active statement, so the last such
    /// scope in the sorted list wins. While it is null, ProcessInitialScriptScope is skipped and
    /// localOwners stays null.
    /// </summary>
    protected ScriptScope initialScriptScope;
    /// <summary>
    /// Owners narrowed to the current code context. Null or empty makes IsAvaliableLocalOwner
    /// accept everything, which turns off local-owner filtering.
    /// </summary>
    protected IList<IDeclaration> localOwners;
    /// <summary>
    /// Holds the chain of matched ancestors while their members are checked. CheckDeclarations
    /// pushes before recursing and pops before ProcessMatch, so a match is not on the stack when it
    /// is processed.
    /// </summary>
    protected Stack<IDeclaration> searchStack = new Stack<IDeclaration>();

    /// <summary>
    /// Created on first use in FilterDeclarations and then reused. UpdateCompositeFilter adds
    /// filters to it on every call.
    /// </summary>
    private CompositeFilter compositeFilter;
    private IScriptScope currentActiveScriptScope;
    /// <summary>
    /// Root of the search tree built in SearchInternal. SearchDeclarations dereferences it, so it
    /// must be built before any scope is searched.
    /// </summary>
    private SearchTreeNode currentSearchTree;
    private IScope scope;
    /// <summary>
    /// Union of the allowed owner and result types, captured once in the constructor and passed to
    /// LoadMembers. Later changes to Parameters do not affect it.
    /// </summary>
    private readonly BitSet stopDefinitionRequests;
    private readonly SearchTreeBuilder treeBuilder;
    private IIocContainer iocContainer;
    private SearchStrategyParameters parameters;
    /// <summary>
    /// Local-owner sets keyed by repository version, owner mask and scope span. The dictionary is
    /// created lazily on the first insert.
    /// </summary>
    private Dictionary<LocalOwnersKey, LocalOwners> localOwnersCache;
    /// <summary>
    /// Full local-owner set kept for the IsHidden test in IsDeclarationAllowed. localOwners holds
    /// only the context-filtered subset.
    /// </summary>
    private LocalOwners currentLocalOwners;
    private ISchemaObjectNameConverter nameConverter;
    /// <summary>
    /// When true, IsDeclarationAllowed skips the ScriptMoniker location test.
    /// </summary>
    protected bool skipLocationCheck;
    /// <summary>
    /// Null until MacrosCheck runs. While null, BypassSubstituteCollection returns its input
    /// unchanged.
    /// </summary>
    private IList<IDeclaration> macroses;


    /// <summary>
    /// Set just before each SearchDeclarations call. UpdateCompositeFilter and IsDeclarationAllowed
    /// read it to judge the scope being searched.
    /// </summary>
    protected IScope CurrentScope
    {
      get => this.scope;
      private set => this.scope = value;
    }

    private IDeclarationResolver resolver;

    protected ScriptScopeType InitialScopeType => this.initialScriptScope?.Type ?? ScriptScopeType.None;

    #endregion Instance Fields

    #region Computed Properties

    #region Protected Properties

    /// <summary>
    /// Replaces a scope by the innermost script scope at Parameters.Location when the scope has an
    /// active statement. Otherwise it adds the scope unchanged. Macros are loaded once per
    /// strategy, from the first active statement found.
    /// </summary>
    protected virtual void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
    {
      this.currentActiveScriptScope = this.GetActiveStatement(scope);
      if (this.currentActiveScriptScope != null)
      {
        this.initialScriptScope = FindScope(this.currentActiveScriptScope, this.Parameters.Location, this.Parameters) as ScriptScope;
        // A compound scope is replaced by its first child only; its other children are not used as
        // the starting scope.
        if (this.initialScriptScope != null && this.initialScriptScope.Type.HasFlag(ScriptScopeType.CompoundScope) && this.initialScriptScope.ChildCount > 0)
          this.initialScriptScope = this.initialScriptScope.GetScope(0) as ScriptScope;

        scope = this.initialScriptScope;
      }

      scopes.Add(scope);

      if (this.currentActiveScriptScope != null && this.Macroses == null)
        MacrosCheck(this.currentActiveScriptScope);
    }

    /// <summary>
    /// Script scopes go through SearchInScriptScope, which also walks outward through parent
    /// scopes. Any other scope is searched on its own.
    /// </summary>
    protected virtual List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage loader)
    {
      var scriptScope = scope as IScriptScope;
      if (scriptScope != null)
        return this.SearchInScriptScope(scriptScope, loader);

      this.CurrentScope = scope;
      return this.SearchDeclarations(scope, loader);
    }

    private List<IDeclaration> SearchInScriptScope(IScriptScope scriptScope, IIncompletesStorage loader)
    {
      List<IDeclaration> declarations;
      // DoSearchInScriptScope narrows AllowedResultTypes for outer levels. The finally block
      // restores it even on an exception, so the root search and later scopes see the original
      // mask.
      var allowedResultTypes = this.Parameters.AllowedResultTypes;
      try
      {
        declarations = this.DoSearchInScriptScope(scriptScope, loader);
      }
      finally
      {
        this.Parameters.AllowedResultTypes = allowedResultTypes;
      }

      // After the narrowed walk, the outermost ancestor is searched once more with the restored
      // mask, so root-level declarations are not cut by the narrowing.
      var parent = scriptScope.ParentScope;
      if (parent != null)
      {
        while (parent.ParentScope != null)
        {
          parent = parent.ParentScope;
        }

        this.CurrentScope = parent;
        declarations.AddRange(this.SearchDeclarations(parent, loader));
      }

      return declarations;
    }

    /// <summary>
    /// Searches a scope, then recurses into its parent. Each step narrows
    /// Parameters.AllowedResultTypes further, and nothing widens the mask again until the caller
    /// restores it.
    /// </summary>
    private List<IDeclaration> DoSearchInScriptScope(IScriptScope scriptScope, IIncompletesStorage loader)
    {
      this.CurrentScope = scriptScope;
      var declarations = this.SearchDeclarations(scriptScope, loader);
      // Recursion stops at the outermost scope or below a File scope. That scope is left to the
      // root search in SearchInScriptScope.
      if (scriptScope.ParentScope == null || scriptScope.ParentScope.Type.HasFlag(ScriptScopeType.File))
        return declarations;

      // Outer scopes never supply select-list aliases.
      this.Parameters.AllowedResultTypes &= ~DeclarationType.SelectListAlias;
      // Only a correlated subquery keeps the outer query's table sources visible. For any other
      // inner scope, outer levels are cut down to variables, parameters, cursors, types,
      // constants, CTEs and DML aliases. Because the mask is only ANDed, a correlated scope
      // further out cannot widen it back.
      if (!IsCorrelatedScope(scriptScope))
        this.Parameters.AllowedResultTypes &= DeclarationType.Parameters | DeclarationType.UserVariable | DeclarationType.Cursor | DeclarationType.UserDataTypes
                                             | DeclarationType.CursorVariable | DeclarationType.CollectionType | DeclarationType.Record | DeclarationType.Exception
                                             | DeclarationType.Constant | DeclarationType.CteTable | DeclarationType.DmlAlias;

      declarations.AddRange(this.DoSearchInScriptScope(scriptScope.ParentScope, loader));
      return declarations;
    }

    /// <summary>
    /// The builder reads localOwners, so ProcessInitialScriptScope must run before this, as
    /// SearchInternal does.
    /// </summary>
    protected virtual SearchTreeNode BuildSearchTree(SearchTreeBuilder treeBuilder)
    {
      return treeBuilder.BuildSearchTree(this.Parameters, this.localOwners, this.IsLookingForMembers);
    }

    /// <summary>
    /// For a project scope, picks the active script by moniker and recurses into it. If the project
    /// has no such script, the project scope itself is returned. For other script scopes, returns
    /// the nested scope at textPosition, or the scope itself when nothing is nested there.
    /// Non-script scopes are returned as given.
    /// </summary>
    public static IScope FindScope(IScope parentScope, Point textPosition, SearchStrategyParameters parameters)
    {
      var scriptScope = parentScope as ScriptScope;
      if (scriptScope == null)
        return parentScope;

      var result = scriptScope;
      var projectScriptScope = scriptScope as IProjectScope;
      if (projectScriptScope != null)
      {
        var document = parameters.Environment as IDocument;
        // When the active moniker names the project's own location (case-insensitive), the
        // document's moniker selects the script. Otherwise the active moniker is used directly.
        var scriptHash = document != null && parameters.ActiveScriptMoniker.Equals(scriptScope.Location.Moniker, StringComparison.InvariantCultureIgnoreCase) ? document.Moniker : parameters.ActiveScriptMoniker;
        var activeScript = projectScriptScope.GetScriptScope(scriptHash);
        if (activeScript != null)
          return FindScope(activeScript, textPosition, parameters);
      } 
      else
      {
        result = (ScriptScope)scriptScope.GetNestedScope(textPosition, null) ?? scriptScope;
      }
      return result;
    }

    /// <summary>
    /// Returns null when the parent is missing or is not a ScriptScope, which ends the outward walk
    /// in GetAvailableLocalOwners.
    /// </summary>
    public static ScriptScope GetNextScope(IScope scope)
    {
      var scriptScope = scope as ScriptScope;
      return scriptScope?.ParentScope as ScriptScope;
    }

    public static bool IsQueryStatement(IScriptScope scope)
    {
      return scope != null && (scope.Type & ScriptScopeType.Query) != 0;
    }

    public static bool IsCorrelatedScope(IScriptScope scope)
    {
      return scope != null && (scope.Type & ScriptScopeType.CorrelatedSubquery) != 0;
    }

    #endregion Protected Properties

    #region Private Properties

    /// <summary>
    /// Only a root of exactly type Script, or of type File whose moniker equals the active moniker
    /// (ordinal ==), yields an active statement; anything else gives null. For project roots, the
    /// active script is chosen as in FindScope, falling back to the root itself.
    /// </summary>
    private IScriptScope GetActiveStatement(IScope scope)
    {
      var rootScope = scope as ScriptScope;
      if (rootScope == null || (rootScope.Type != ScriptScopeType.Script && (rootScope.Type != ScriptScopeType.File || rootScope.Location.Moniker != this.Parameters.ActiveScriptMoniker)))
        return null;

      var document = this.Parameters.Environment as IDocument;
      var projectScriptScope = rootScope as IProjectScope;
      if (projectScriptScope != null)
      {
        var scriptHash = document != null && this.Parameters.ActiveScriptMoniker.Equals(rootScope.Location.Moniker, StringComparison.InvariantCultureIgnoreCase) ? document.Moniker : this.Parameters.ActiveScriptMoniker;
        var activeScript = projectScriptScope.GetScriptScope(scriptHash);
        if (activeScript == null)
          activeScript = rootScope;

        return activeScript;
      }

      return rootScope;
    }

    /// <summary>
    /// Walks up the parent chain and returns true if any ancestor's moniker equals the active
    /// moniker. It ends false at a null or non-script parent.
    /// </summary>
    protected bool IsActiveScriptScope(IScope scope)
    {
      var currentScope = scope as IScriptScope;
      return currentScope != null && (currentScope.Location.Moniker == this.Parameters.ActiveScriptMoniker || this.IsActiveScriptScope(currentScope.ParentScope));
    }

    #endregion Private Properties

    /// <summary>
    /// Returns default owners for declarations in Local scope or null otherwise.
    /// </summary>
    /// <param name="scope">Source scope</param>
    protected LocalOwners GetLocalOwners(IScope scope, IIncompletesStorage loader)
    {
      // No local owners are collected outside script scopes, or when the code context asks for
      // none (LocalOwnersMask is None).
      var scriptScope = scope as ScriptScope;
      if (scriptScope == null || this.Parameters.CodeContext.LocalOwnersMask == DeclarationType.None)
        return null;

      return this.GetAvailableLocalOwners(scriptScope, this.Parameters.DefaultOwners, loader);
    }

    /// <summary>
    /// Override this method if the logic of collecting LocalOwners is different, for example without outer/projection/correlated scopes.
    /// </summary>
    /// <param name="scope">The script scope which local owners need to collect.</param>
    /// <returns>Local owners collection</returns>
    protected virtual LocalOwners GetAvailableLocalOwners(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      var tableSourceTypes = this.TypesTree.TableSourceTypes;
      var localOwnerTypes = tableSourceTypes | DeclarationType.TableSourceReferences;
      var localOwnersMask = this.Parameters.CodeContext.LocalOwnersMask;

      // If the context wants any table-source kind, the mask also takes every table-source and
      // row-source owner type that Parameters allows.
      if ((localOwnersMask & localOwnerTypes) != DeclarationType.None)
      {
        var allowedTableSourceOwners = this.Parameters.AllowedOwnersTypes & DeclarationType.TableSourceReferences;
        var allowedRowsourceOwners = this.Parameters.AllowedOwnersTypes & tableSourceTypes;
        localOwnersMask |= allowedTableSourceOwners | allowedRowsourceOwners;
      }

      // Declarations linked to the scope become level-0 owners. Their types are added to the mask
      // and also, persistently, to Parameters.AllowedOwnersTypes.
      var linkedDeclarations = GetLinkedDeclarations(scope);
      var defaultLocalOwnerTypes = GetTypes(linkedDeclarations);

      if (defaultLocalOwnerTypes != DeclarationType.None)
      {
        this.Parameters.AllowedOwnersTypes |= defaultLocalOwnerTypes;
        localOwnersMask |= defaultLocalOwnerTypes;
      }

      // A cache hit needs the same repository version, the same final mask and the same scope
      // span. A hit is still refreshed for the current parameters before it is returned.
      var key = new LocalOwnersKey(loader.RepositoryVersion, localOwnersMask, ((IScriptLocation)scope.Location).Span);

      var cached = GetLocalOwnersFromCache(key);
      if (cached != null)
      {
        cached.UpdateLocalOwnersDependentOnContext(this.Parameters);
        return cached;
      }

      var scopeLevel = 0;
      var localOwners = this.Container.Resolve<LocalOwners>();
      localOwners.Add(linkedDeclarations, scopeLevel);

      // The set is cached before it is filled. It is then filled in place, so the cached entry
      // ends up complete.
      AddToLocalOwnersCache(key, localOwners);

      bool isCorrelated = false, loadedCorrelated = false;

      // Walks outward while the scope just processed is correlated. For example, a correlated
      // subquery is level 0, and its enclosing query is level 1 and ends the walk. A null next
      // scope gives no sources, since IsCorrelatedScope and GetScopeSources both handle null.
      do
      {
        isCorrelated = IsCorrelatedScope(scope);
        // This stays true once set. Since the loop continues only past correlated scopes, it is
        // true exactly when the starting scope is correlated.
        if (!loadedCorrelated)
          loadedCorrelated = isCorrelated;

        // Past the first level the CTE bit is cleared and stays cleared for all outer levels.
        if (scopeLevel > 0)
          localOwnersMask = localOwnersMask & ~DeclarationType.CteTable;

        var sourceList = GetScopeSources(scope, defaultOwners, localOwnersMask, loader);
        if (sourceList != null && sourceList.Count > 0)
          localOwners.Add(sourceList, scopeLevel);

        scopeLevel++;
        scope = GetNextScope(scope);
      } while (isCorrelated);

      localOwners.AreCorrelatedLocalOwnersLoaded = loadedCorrelated;
      localOwners.UpdateLocalOwnersDependentOnContext(Parameters);
      return localOwners;
    }

    private void AddToLocalOwnersCache(LocalOwnersKey key, LocalOwners localOwners)
    {
      if (this.localOwnersCache == null)
        this.localOwnersCache = new Dictionary<LocalOwnersKey, LocalOwners>();

      this.localOwnersCache[key] = localOwners;
    }

    private LocalOwners GetLocalOwnersFromCache(LocalOwnersKey key)
    {
      LocalOwners localOwners;
      if (this.localOwnersCache != null && this.localOwnersCache.TryGetValue(key, out localOwners))
        return localOwners;

      return null;
    }

    private static IEnumerable<IDeclaration> GetLinkedDeclarations(IScope scope)
    {
      var extendedScope = scope as IExtendedScope;
      if (extendedScope == null)
        return Array.Empty<IDeclaration>();

      return extendedScope.GetLinkedDeclarations();
    }

    private static BitSet GetTypes(IEnumerable<IDeclaration> linkedDeclarations)
    {
      var linkedTypes = DeclarationType.None;
      foreach (var declaration in linkedDeclarations)
      {
        linkedTypes |= declaration.Type;
      }

      return linkedTypes;
    }

    /// <summary>
    /// Resolves only references whose type is in tableTypes. It returns true for them whatever the
    /// resolution result, so unresolved declared sources are still collected.
    /// </summary>
    private bool AddScopeSource(IDeclarationReference declarationReference, IDefaultNameMap defaultOwners, BitSet tableTypes, IIncompletesStorage loader)
    {
      if (declarationReference != null && (declarationReference.Type & tableTypes) != DeclarationType.None)
      {
        this.Resolver.Resolve(declarationReference, defaultOwners, false, loader);
        return true;
      }

      return false;
    }

    /// <summary>
    /// First collects the scope's own declared table-source references and counts their name hints.
    /// Then it adds resolved DeclarationReferences of row-source types, skipping those already
    /// represented by a declared source of the same name. It returns null rather than an empty
    /// list.
    /// </summary>
    private List<IDeclaration> GetScopeSources(IScope scope, IDefaultNameMap defaultOwners, BitSet localOwnerTypes, IIncompletesStorage loader)
    {
      var scriptScope = scope as ScriptScope;
      if (scriptScope == null)
        return null;

      var result = new List<IDeclaration>();
      // механизм получения предварительно найденных владельцев
      var hints = new Dictionary<string, int>(new HintsEqualityComparer(this.NameConverter));
      var tableSourceTypes = localOwnerTypes & DeclarationType.TableSourceReferences;
      if (tableSourceTypes != DeclarationType.None)
      {
        AddScopeSources(result, ((Scope)scriptScope).GetDeclarations(tableSourceTypes), hints,
                      decl => this.AddScopeSource(decl, defaultOwners, tableSourceTypes, loader));
      }

      AddScopeSources(result, scriptScope.DeclarationReferences, localOwnerTypes & this.TypesTree.TableSourceTypes, hints, decl => this.CacheScopeSource(decl, loader));
      return result.Count > 0 ? result : null;
    }

    /// <summary>
    /// Adds each reference that passes the predicate. A non-column-prefix reference with a resolved
    /// target also bumps its name hint. For example, two declared sources named t give hints[t] =
    /// 2. A non-reference declaration becomes null, which the predicate rejects.
    /// </summary>
    private void AddScopeSources(List<IDeclaration> collector, IEnumerable<IDeclaration> source, Dictionary<string, int> hints, Func<IDeclarationReference, bool> predicate)
    {
      foreach (var declaration in source)
      {
        var tableSource = declaration as IDeclarationReference;
        if (predicate(tableSource))
        {
          collector.Add(tableSource);
          if ((tableSource.Type & DeclarationType.ColumnPrefix) == DeclarationType.None && tableSource.ReferencedDeclaration != null)
          {
            var hint = this.GetNameHint(tableSource);
            int usesCount;
            if (!hints.TryGetValue(hint, out usesCount))
              hints.Add(hint, 1);
            else
              hints[hint] = usesCount + 1;
          }
        }
      }
    }

    /// <summary>
    /// Hints apply only if the first pass collected something. Each reference whose hint is present
    /// consumes one count and is skipped. For example, with hints[t] = 2, the first two references
    /// to t are skipped and the third is resolved and added. With hints active, references with an
    /// empty hint are skipped outright.
    /// </summary>
    private void AddScopeSources(List<IDeclaration> collector, IEnumerable<IDeclarationReference> source, BitSet types, Dictionary<string, int> hints, Func<IDeclarationReference, bool> predicate)
    {
      bool haveHints = collector.Count > 0;
      foreach (IDeclarationReference item in source)
      {
        if ((item.Type & types) == DeclarationType.None)
          continue;

        if (haveHints)
        {
          var hint = this.GetNameHint(item);
          if (!string.IsNullOrEmpty(hint))
          {
            int usesCount;
            if (!hints.TryGetValue(hint, out usesCount))
            {
              if (predicate(item))
                collector.Add(item.ReferencedDeclaration);
            }
            else if (--usesCount <= 0)
            {
              hints.Remove(hint);
            }
            else
            {
              hints[hint] = usesCount;
            }
          }
        }
        else if (predicate(item))
          collector.Add(item.ReferencedDeclaration);
      }
    }

    private string GetNameHint(IDeclarationReference item)
    {
      // With parsed name parts, the hint is the converted full name in lower case. Otherwise it is
      // the raw reference text, also in lower case.
      return item.ReferenceNames != null ? this.NameConverter.Build(item.ReferenceNames).ToLowerInvariant() : item.ReferenceText?.ToLowerInvariant();
    }

    /// <summary>
    /// If the code context names a marker property under AllowOnlyMarkedLocalOwners, only
    /// references with that boolean property set pass. Macro names are substituted before
    /// resolution. The reference must resolve, have a target, and have its virtual-owner chain
    /// resolve too.
    /// </summary>
    private bool CacheScopeSource(IDeclarationReference declarationReference, IIncompletesStorage loader)
    {
      var props = this.Parameters.CodeContext.GetProperty<string>("AllowOnlyMarkedLocalOwners");
      if (!string.IsNullOrEmpty(props) && !declarationReference.Properties.GetProperty<bool>(props))
        return false;

      this.SubstituteMacroses(declarationReference);

      return this.Resolver.Resolve(declarationReference, this.Parameters.DefaultOwners, false, loader)
             && declarationReference.ReferencedDeclaration != null
             && this.ResolveInner(declarationReference.ReferencedDeclaration, loader);
    }

    /// <summary>
    /// Resolves the declaration, then keeps resolving upward while the parent is a
    /// ScriptVirtualOwner and the last resolve succeeded. The result is that of the last resolve
    /// attempted.
    /// </summary>
    private bool ResolveInner(IDeclaration decl, IIncompletesStorage loader)
    {
      var handled = false;
      do
      {
        handled = this.Resolver.Resolve(decl, this.Parameters.DefaultOwners, false, loader);
        decl = decl.Parent;
      } while (decl != null && decl is ScriptVirtualOwner && handled);

      return handled;
    }

    /// <summary>
    /// Returns null when no local owners were computed.
    /// </summary>
    protected IDeclaration GetLocalOwner(Func<IDeclaration, bool> predicate = null)
    {
      if (predicate == null)
        return this.localOwners?.FirstOrDefault();

      return this.localOwners?.FirstOrDefault(predicate);
    }

    private void UpdateCompositeFilter(CompositeFilter filter, IDeclarationSearchCriteria searchCriteria)
    {
      // Extra filters apply only when a script scope is being searched.
      if (!(this.CurrentScope is ScriptScope))
        return;

      if ((searchCriteria.TypeFilter & DeclarationType.Variable) != DeclarationType.None)
        filter.AddFilter(new OutputVariableFilter());

      filter.AddFilter(new PropertyLocationPredicate(this.Parameters, searchCriteria.TypeFilter));
    }

    protected IList<IDeclaration> Macroses
    {
      get => this.macroses;
      private set => this.macroses = value;
    }

    /// <summary>
    /// Columns and labels always pass. Other declarations are rejected when their
    /// TextSpan.Contains(location) is negative, or their StatementSpan.Contains(location) is zero.
    /// Declarations without these properties pass.
    /// </summary>
    private bool NeedToPassDeclaration(IDeclaration declaration)
    {
      if (declaration != null && !this.IsLocationIndependentType(declaration.Type) && declaration.Properties != null)
      {
        if (declaration.Properties.IsPropertySupported("TextSpan") && declaration.Properties.GetProperty<TextSpan>("TextSpan").Contains(this.Parameters.Location) < 0)
          return false;

        if (declaration.Properties.IsPropertySupported("StatementSpan"))
        {
          var statementSpan = declaration.Properties.GetProperty<TextSpan>("StatementSpan");
          if (statementSpan != null && statementSpan.Contains(this.Parameters.Location) == 0)
            return false;
        }
      }

      return true;
    }

    private bool IsLocationIndependentType(BitSet type)
    {
      return type == DeclarationType.Column || type == DeclarationType.Label;
    }

    /// <summary>
    /// Loads the macro declarations, then rewrites both the entered name parts and the current
    /// default owners through them. Parameters.DefaultOwners is replaced by a modified clone, so
    /// the original map is left as it was.
    /// </summary>
    protected void MacrosCheck(IScope scope)
    {
      Macroses = InitializeMacroses(scope);

      if (Macroses.Count > 0)
      {
        // Each entered name whose text matches a macro expands into one CriteriaInfo per macro
        // reference name, keeping the original's Access.
        var enteredNames = this.BypassSubstituteCollection(Parameters.EnteredName, (name, original) => new CriteriaInfo(name, original.Access, null), name => name.Text);
        // BypassSubstituteCollection returns its own argument when nothing matched, so reference
        // equality tells whether the list must be rewritten in place.
        if (!ReferenceEquals(enteredNames, Parameters.EnteredName))
        {
          this.Parameters.EnteredName.Clear();
          this.Parameters.EnteredName.AddRange(enteredNames);
        }

        var currentOwners = this.Parameters.DefaultOwners.GetCurrentOwners();
        var localOwners = this.BypassSubstituteCollection(currentOwners, (name, item) => new KeyValuePair<BitSet, string>(item.Key, name), p => p.Value);
        if (!ReferenceEquals(currentOwners, localOwners))
        {
          var defaultOwners = (IDefaultNameMap)((ICloneable)this.Parameters.DefaultOwners).Clone();
          LinqExtensions.ForEach(localOwners, _ => defaultOwners.SetCurrentOwner(_.Key, _.Value));
          this.Parameters.DefaultOwners = defaultOwners;
        }
      }
    }

    /// <summary>
    /// Climbs to the topmost script scope below any project scope and returns its macro variable
    /// declarations. A non-script scope yields an empty list.
    /// </summary>
    public static IList<IDeclaration> InitializeMacroses(IScope scope)
    {
      var currentScope = scope as IScriptScope;
      if (currentScope != null)
      {
        while (currentScope.ParentScope != null && !(currentScope.ParentScope is IProjectScope))
        {
          currentScope = currentScope.ParentScope;
        }

        return currentScope.GetDeclarations(DeclarationType.MacrosVariable).ToList();
      }

      return new List<IDeclaration>();
    }

    /// <summary>
    /// Only ReferenceDeclaration instances get their name parts replaced. Name parts are matched
    /// against macros by ToString.
    /// </summary>
    protected void SubstituteMacroses(IDeclarationReference referencedDeclaration)
    {
      if (referencedDeclaration.ReferenceNames != null)
      {
        var referenceDeclaration = referencedDeclaration as ReferenceDeclaration;
        if (referenceDeclaration != null)
          referenceDeclaration.SetReferenceNames(this.BypassSubstituteCollection(referencedDeclaration.ReferenceNames, (name, original) => name));
      }
    }

    /// <summary>
    /// Expands every item whose selected string equals a macro's Name (ordinal) into that macro's
    /// reference names. For example, names [m, x] with macro m mapped to [a, b] become [a, b, x].
    /// ToArray forces the lazy SelectMany before found is read. Without any match, the original
    /// source object is returned.
    /// </summary>
    private IEnumerable<T> BypassSubstituteCollection<T>(IEnumerable<T> source, Func<string, T, T> creator, Func<T, string> selector = null)
    {
      if (this.Macroses == null)
        return source;

      if (selector == null)
        selector = item => item.ToString();

      bool found = false;
      var result = source
        .SelectMany(item =>
        {
          var macro = this.Macroses?.FirstOrDefault(decl => decl.Name == selector(item)) as IDeclarationReference;
          if (macro != null && macro.ReferenceNames != null)
          {
            found = true;
            return macro.ReferenceNames.Select(itemName => creator(itemName, item));
          }

          return new[] { item };
        }).ToArray();

      return found ? result : source;
    }

    /// <summary>
    /// True only when local-owner types are configured, the declaration is of such a type or a
    /// table-source reference, and it is in localOwners.
    /// </summary>
    protected bool IsLocalOwner(IDeclaration declaration)
    {
      if (this.Parameters.AllowedLocalOwnersTypes != DeclarationType.None
          && (this.Parameters.AllowedLocalOwnersTypes.Contains(declaration.Type) || DeclarationType.TableSourceReferences.Contains(declaration.Type))
          && this.localOwners != null)
        return this.localOwners.Contains(declaration, this.declarationEquatable);

      return false;
    }

    /// <summary>
    /// Permissive by default. A declaration is accepted when its type is not a local-owner kind or
    /// no local owners exist. Otherwise it must be a local owner itself, or a resolved reference to
    /// one.
    /// </summary>
    protected virtual bool IsAvaliableLocalOwner(IDeclaration declaration, BitSet type)
    {
      return (type & this.Parameters.AllowedLocalOwnersTypes) == DeclarationType.None
             || this.localOwners == null
             || this.localOwners.Count == 0
             || this.localOwners.Contains(declaration, this.declarationEquatable)
             || this.IsResolvedLocalOwnerReference(declaration);
    }

    /// <summary>
    /// The reference must be resolved and, by the comparer, identical to its target, and that
    /// target must be among the local owners.
    /// </summary>
    private bool IsResolvedLocalOwnerReference(IDeclaration declaration)
    {
      var reference = declaration as IDeclarationReference;
      return reference != null
             && reference.State == ReferenceState.Resolved
             && this.declarationEquatable.AreIdentical(reference, reference.ReferencedDeclaration)
             && this.localOwners.Contains(reference.ReferencedDeclaration, this.declarationEquatable);
    }

    /// <summary>
    /// Decides whether local-owner rules hide a declaration. References are judged by their
    /// referenced type. Available owners, plain or row-typed variables and parameters, data types
    /// and columns are kept. With no entered name, only table-source aliases and constraints
    /// survive. With exactly one entered name, a non-constraint table source is hidden when its
    /// name equals that text, ignoring case. Two or more entered names keep everything.
    /// </summary>
    private bool IsFilteredOutByLocalOwners(IDeclaration declaration)
    {
      var type = declaration.Type;
      var reference = declaration as IDeclarationReference;
      if (reference != null && reference.ReferencedType != null)
        type = reference.ReferencedType;

      if (this.IsAvaliableLocalOwner(declaration, type))
        return false;

      if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
      {
        if (!this.TypesTree.IsTableSource(declaration))
          return false;

        var dataTypeInfo = (declaration as TypedDeclaration)?.DataTypeInfo as DataTypeInfo;
        if (dataTypeInfo != null && dataTypeInfo.IsRowType)
          return false;
      }

      if ((declaration.Type & DeclarationType.AllDataTypes) != DeclarationType.None || declaration.Type == DeclarationType.Column)
        return false;

      if (this.Parameters.EnteredName.Count == 0)
        return (declaration.Type != DeclarationType.Alias && !DeclarationType.Constraints.Contains(declaration.Type)) || (type & DeclarationType.TableSource) == DeclarationType.None;

      if (this.Parameters.EnteredName.Count == 1)
      {
        if ((type & DeclarationType.TableSource) != DeclarationType.None && !DeclarationType.Constraints.Contains(declaration.Type))
          return string.Compare(this.Parameters.EnteredName[0].Text, declaration.Name, true) == 0;

        return false;
      }

      return false;
    }

    #endregion Computed Properties

    #region Constructors

    /// <summary>
    /// Parameters must be assigned before anything touches Resolver. The comparer gets its name
    /// converter through the lazy NameConverter property.
    /// </summary>
    protected TreeBasedDeclarationSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
    {
      this.Container = container;
      this.Parameters = parameters;
      this.stopDefinitionRequests = parameters.AllowedOwnersTypes | parameters.AllowedResultTypes;

      this.treeBuilder = container.Resolve<SearchTreeBuilder>();
      this.TypesTree = this.Container.Resolve<IServerTypesTree>();
      this.declarationEquatable = new DeclarationEqualityComparer(this.NameConverter);
    }

    #endregion Constructors

    #region Properties

    protected IIocContainer Container
    {
      get => this.iocContainer;
      private set => this.iocContainer = value;
    }

    protected SearchStrategyParameters Parameters
    {
      get => this.parameters;
      private set => this.parameters = value;
    }

    protected IDeclarationResolver Resolver
    {
      // Resolved lazily from the container for the parameters' environment on first use. The
      // setter can replace it.
      get => this.resolver ?? (this.resolver = this.Container.Resolve<IDeclarationResolver>(this.Parameters.Environment));
      set => this.resolver = value;
    }

    protected ISchemaObjectNameConverter NameConverter => this.nameConverter ?? (this.nameConverter = this.Container.Resolve<ISchemaObjectNameConverter>());
    protected virtual bool IsLookingForMembers => false;
    protected virtual bool AutoFilterVirtualOwners => true;

    protected IServerTypesTree TypesTree { get; private set; }

    #endregion

    /// <summary>
    /// Each input scope contributes exactly one entry to the new list, through PrepareScopeSearch.
    /// </summary>
    protected IList<IScope> PrepareSearch(IList<IScope> scopes, IIncompletesStorage loader)
    {
      var prepared = new List<IScope>(scopes.Count);
      foreach (var scope in scopes)
        this.PrepareScopeSearch(prepared, scope, loader);

      return prepared;
    }
    protected IList<IDeclaration> SearchInScopes(IList<IScope> scopes, IIncompletesStorage loader)
    {
      // Sorts the caller's list in place by PriorityLocationTypeList before preparation.
      Algorithms.SortInPlace(scopes, (scope1, scope2) => PriorityLocationTypeList.IndexOf(scope1.Location.Type) - PriorityLocationTypeList.IndexOf(scope2.Location.Type));
      scopes = this.PrepareSearch(scopes, loader);
      return this.SearchInternal(scopes, loader);
    }

    /// <summary>
    /// Removes virtual owners that are invisible, have an empty name, or map to a real declaration,
    /// resolving them first when needed. Invisible project owners are removed too. All other
    /// declarations are kept.
    /// </summary>
    protected void FilterVirtualDeclarations(List<IDeclaration> result, IIncompletesStorage loader)
    {
      if (result != null)
        Algorithms.RemoveWhere(result, _ =>
        {
          var decl = _ as ScriptVirtualOwner;
          if (decl != null)
          {
            if (decl.Invisible)
              return true;

            if (decl.NeedResolve)
              this.Resolver.Resolve(decl, this.Parameters.DefaultOwners, false, loader);

            return decl.Name == string.Empty || decl.RealDeclaration != null;
          }

          var projOwner = _ as IProjectOwnerDeclaration;
          return projOwner != null && projOwner.IsInvisible;
        });
    }

    /// <summary>
    /// Matches the scope's declarations against the search tree, using as root match the scope's
    /// server (System locations only). If the root node itself acts, the filtered local
    /// declarations are appended as well. Empty or null declaration lists give an empty result.
    /// </summary>
    protected virtual List<IDeclaration> SearchDeclarations(IScope scope, IIncompletesStorage loader)
    {
      var enteredDeclarations = new List<IDeclaration>();
      var localDeclarations = scope.GetAllDeclarations();
      if (localDeclarations != null && localDeclarations.Count > 0)
      {
        var match = new DeclarationMatch(this.GetScopeServer(scope), true, this.currentSearchTree);

        this.CheckDeclarations(enteredDeclarations, localDeclarations, match, loader);
        if (this.currentSearchTree.PerformAction)
        {
          // filter declarations for search tree root node
          enteredDeclarations.AddRange(this.FilterDeclarations(localDeclarations, new DeclarationSearchCriteria(this.currentSearchTree.MembersTypeFilter), loader));
        }
      }

      return enteredDeclarations;
    }

    /// <summary>
    /// Order matters: local owners first, then the tree (the builder reads localOwners), then the
    /// per-scope searches, then virtual-owner cleanup.
    /// </summary>
    protected virtual IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
    {
      if (this.initialScriptScope != null)
        this.ProcessInitialScriptScope(loader);

      if (this.treeBuilder != null)
        this.currentSearchTree = this.BuildSearchTree(this.treeBuilder);

      var result = new List<IDeclaration>();
      foreach (var scope in scopes)
      {
        var declarations = this.SearchInScope(scope, loader);
        result.AddRange(declarations);
      }

      if (this.AutoFilterVirtualOwners)
        this.FilterVirtualDeclarations(result, loader);

      return result;
    }

    #region Private Methods
    private void ProcessInitialScriptScope(IIncompletesStorage loader)
    {
      this.currentLocalOwners = this.GetLocalOwners(this.initialScriptScope, loader);
      this.localOwners = this.currentLocalOwners?.GetOwnersForContext(this.Parameters.CodeContext, new PropertyLocationPredicate(this.Parameters, this.Parameters.AllowedOwnersTypes));
    }

    /// <summary>
    /// Depth-first over tree matches. Each match is resolved, its members are fetched under a
    /// criteria clone typed to the allowed owner types, and those members are checked recursively.
    /// The match itself is processed afterwards, so deeper results are added before their owner.
    /// </summary>
    private void CheckDeclarations(List<IDeclaration> resultList, IList<IDeclaration> declarations, DeclarationMatch searchMatch, IIncompletesStorage loader)
    {
      foreach (var match in this.GetMatches(declarations, searchMatch))
      {
        var currentMatch = match.Declaration;
        this.Resolver.Resolve(currentMatch, this.Parameters.DefaultOwners, false, loader);

        if (match.Node.HasChildren)
          currentMatch.LoadMembers(this.stopDefinitionRequests, loader);

        IDeclarationSearchCriteria propertiesSearchCriteria = (IDeclarationSearchCriteria)match.Node.Clone();
        propertiesSearchCriteria.TypeFilter = this.Parameters.AllowedOwnersTypes;

        this.searchStack.Push(currentMatch);
        IList<IDeclaration> members = null;
        // Typed items, procedures, parameters, aliases and system data types get members directly,
        // without criteria filtering. Others are fetched and filtered only when the node has
        // children.
        if (this.StackAllowedFilters.Contains(currentMatch.Type) || DeclarationType.SystemDataType.Contains(currentMatch.Type))
          members = currentMatch.GetMembers(propertiesSearchCriteria.TypeFilter, loader, this.Resolver, this.Parameters.DefaultOwners);
        else if (match.Node.HasChildren)
          members = this.GetMembers(currentMatch, propertiesSearchCriteria, loader);

        this.CheckDeclarations(resultList, members, match, loader);
        this.searchStack.Pop();
        if (match.NeedToProcess)
          this.ProcessMatch(resultList, match, loader);
      }
    }

    /// <summary>
    /// The default skips only missing nodes; derived strategies can reject more.
    /// </summary>
    protected virtual bool SkipNodeMatch(SearchTreeNode node, IDeclaration declaration)
    {
      return node == null;
    }

    /// <summary>
    /// For each declaration, finds the child nodes of the current node matching its name, with the
    /// case sensitivity of the parent match. Any-object nodes take every allowed declaration. Named
    /// nodes keep per-node matches merged by MergeMatches. Union then drops equal match values.
    /// </summary>
    private IEnumerable<DeclarationMatch> GetMatches(IList<IDeclaration> declarations, DeclarationMatch searchMatch)
    {
      var currentSearchTree = searchMatch.Node;

      if (!currentSearchTree.HasChildren)
        return Enumerable.Empty<DeclarationMatch>();

      var caseSensitive = searchMatch.CaseSensitive;
      var matches = new List<DeclarationMatch>();
      var byName = new Dictionary<SearchTreeNode, List<DeclarationMatch>>();

      var newFilter = currentSearchTree.Clone() as IDeclarationSearchCriteria;
      foreach (var declaration in declarations)
      {
        // An unreal owner (no name of its own) stands for the current default owner of its kind, as the tree builder reads it.
        foreach (var node in currentSearchTree.Find(declaration.IsUnreal() ? this.Parameters.DefaultOwners.GetCurrentOwner(declaration.Type) ?? declaration.Name : declaration.Name, caseSensitive))
        {
          if (this.SkipNodeMatch(node, declaration))
            continue;

          // Type filtering uses the node's own filter plus internal members.
          newFilter.TypeFilter = node.TypeFilter;
          newFilter.TypeFilter |= DeclarationType.InternalMember;

          if (!this.IsDeclarationAllowed(declaration, newFilter))
            continue;

          if (node.IsAnyObjectOfType)
            matches.Add(new DeclarationMatch(declaration, true, node));
          else
          {
            var caseEquals = node.IsNameEqualTo(declaration.Name, StringComparison.InvariantCulture);
            List<DeclarationMatch> found;
            if (byName.TryGetValue(node, out found))
              this.MergeMatches(caseEquals, found, declaration, node);
            else
              byName.Add(node, new List<DeclarationMatch>(1) { new DeclarationMatch(declaration, caseEquals, node) });
          }
        }
      }

      return matches.Union(byName.SelectMany(pair => pair.Value));
    }

    /// <summary>
    /// A new declaration replaces an existing match when its name matches the node in exact case
    /// and the old one did not. It also replaces one when it is of a LocalOwnersFilter type and the
    /// old one is not. Otherwise it is appended if the types differ. For example, a stored match
    /// emp is replaced by Emp for node Emp. An entry appended during the loop is visited too, but,
    /// being the same declaration, it neither replaces nor appends.
    /// </summary>
    private void MergeMatches(bool caseEquals, List<DeclarationMatch> found, IDeclaration declaration, SearchTreeNode node)
    {
      for (var i = 0; i < found.Count; i++)
      {
        var match = found[i];
        var scope = this.Parameters.CodeContext != null ? this.Parameters.CodeContext.LocalOwnersFilter : DeclarationType.None;
        if ((caseEquals && !match.CaseEquals) || ((declaration.Type & scope) != 0 && (match.Declaration.Type & scope) == 0))
          found[i] = new DeclarationMatch(declaration, caseEquals, node);
        else if (declaration.Type != match.Declaration.Type)
          found.Add(new DeclarationMatch(declaration, caseEquals, node));
      }
    }

    protected virtual void ProcessMatch(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
    {
      if (match.Node.PerformAction)
        this.MatchedDeclarationHandler(resultList, match, loader);
    }

    /// <summary>
    /// Members without a modifier are never skipped. With an empty entered name, static members are
    /// skipped outside VALUES queries and instance members outside WHERE queries. With a name,
    /// static members are skipped under parents of the instance-allowed kinds, and instance members
    /// under all other parents.
    /// </summary>
    private bool NeedToSkipMemberType(IDeclaration parent, IDeclaration member, ScriptScopeType type)
    {
      var select = (MemberModifier)0;
      if (member.Properties != null && member.Properties.IsPropertySupported("MemberModifier"))
      {
        select = member.Properties.GetProperty<MemberModifier>("MemberModifier");
      }

      bool result = false;
      if ((select & MemberModifier.Static) != 0)
      {
        if (this.Parameters.IsNameEmpty)
          result = (type & ScriptScopeType.ValuesQuery) == 0;
        else
          result = this.InstanceAllowedMemberFilters.Contains(parent.Type);
      }
      else if ((select & MemberModifier.Instance) != 0)
      {
        if (this.Parameters.IsNameEmpty)
        {
          result = (type & ScriptScopeType.WhereQuery) == 0;
        }
        else
        {
          result = !this.InstanceAllowedMemberFilters.Contains(parent.Type);
        }
      }

      return result;
    }

    protected virtual BitSet StackAllowedFilters => DeclarationType.TypedItems | DeclarationType.Procedure | DeclarationType.Parameter | DeclarationType.Alias;
    protected virtual BitSet InstanceAllowedMemberFilters => DeclarationType.TypedItems | DeclarationType.Synonym;

    /// <summary>
    /// Adds the match only when its type is among AllowedResultTypes.
    /// </summary>
    protected virtual void MatchedDeclarationHandler(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
    {
      if ((this.Parameters.AllowedResultTypes & match.Declaration.Type) != DeclarationType.None)
        resultList.Add(match.Declaration);
    }

    /// <summary>
    /// Function criteria fetch typed-declaration members, other criteria plain members. Each member
    /// must pass IsDeclarationAllowed and the modifier check. A null member list gives an empty
    /// result.
    /// </summary>
    protected virtual IList<IDeclaration> GetMembers(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
    {
      var members = searchCriteria.IsFunction
        ? declaration.GetTypedDeclarationMembers(searchCriteria.TypeFilter, loader, this.Resolver, this.Parameters.DefaultOwners)
        : declaration.GetMembers(searchCriteria.TypeFilter, loader, this.Resolver, this.Parameters.DefaultOwners);
      var result = new List<IDeclaration>();
      if (members != null)
      {
        foreach (IDeclaration member in members)
        {
          if (this.IsDeclarationAllowed(member, searchCriteria) && !this.NeedToSkipMemberType(declaration, member, searchCriteria.ScopeTypeFilter))
            result.Add(member);
        }
      }

      return result;
    }

    /// <summary>
    /// A null or empty input is returned as is. The composite filter is initialised with the whole
    /// list before items are tested, and each item is resolved before its own test.
    /// </summary>
    private IList<IDeclaration> FilterDeclarations(IList<IDeclaration> searchFor, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
    {
      if (LinqExtensions.IsNullOrEmpty(searchFor))
        return searchFor;

      if (this.compositeFilter == null)
        this.compositeFilter = new CompositeFilter();

      this.UpdateCompositeFilter(this.compositeFilter, searchCriteria);
      this.compositeFilter.Init(searchFor);
      var result = new List<IDeclaration>(searchFor.Count);
      foreach (var item in searchFor)
      {
        this.Resolver.Resolve(item, this.Parameters.DefaultOwners, false, loader);
        if (this.compositeFilter.IsAllowed(item) && this.IsDeclarationAllowed(item, searchCriteria))
          result.Add(item);
      }

      return result;
    }

    #endregion

    /// <summary>
    /// Checks, in order: local-owner filtering and the context predicate; hidden local owners; the
    /// location test for script-moniker declarations; the criteria type filter; and, for analysed
    /// references, the referenced type.
    /// </summary>
    protected virtual bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
    {
      if (this.IsFilteredOutByLocalOwners(declaration) || !this.Parameters.CodeContext.DeclarationFilterPredicate(declaration, this.Parameters))
        return false;

      if (this.currentLocalOwners != null && this.currentLocalOwners.IsHidden(declaration))
        return false;

      if (declaration.Properties != null && declaration.Properties.IsPropertySupported("ScriptMoniker") && !this.skipLocationCheck)
      {
        // A declaration from the same non-Script location as the current scope, outside a query
        // statement, must also pass the text-span checks of NeedToPassDeclaration.
        if (this.CurrentScope.Location.Type != LocationType.Script && this.CurrentScope != null && this.CurrentScope.Location.Moniker == declaration.Location.Moniker &&
            !IsQueryStatement(this.CurrentScope as IScriptScope) && !this.NeedToPassDeclaration(declaration))
          return false;
      }

      if (!searchCriteria.TypeFilter.Contains(declaration.Type))
        return false;

      var declarationReference = declaration as IDeclarationReference;
      bool needAnalyzeDeclaration = this.NeedAnalyzeDeclarationReference(declarationReference);

      if (!needAnalyzeDeclaration)
        return true;

      // The referenced type comes from the target, or from ReferencedType when unresolved. An
      // untyped alias is treated as any table source.
      var referencedType = declarationReference.ReferencedDeclaration?.Type ?? declarationReference.ReferencedType;
      if (referencedType == null && declaration.Type == DeclarationType.Alias)
        referencedType = this.TypesTree.TableSourceTypes;

      var searchTree = searchCriteria as SearchTreeNode;
      // Allowed when the node still has children to descend into and does not act itself, or when
      // the referenced type is an allowed result type.
      return referencedType != null && ((searchTree != null && searchTree.HasChildren && !searchTree.PerformAction) || (this.Parameters.AllowedResultTypes & referencedType) != 0);
    }

    /// <summary>
    /// Only references that are not mapped objects, DML aliases, column aliases (on either side),
    /// cursors or user table types need their target checked. A null reference does not.
    /// </summary>
    protected virtual bool NeedAnalyzeDeclarationReference(IDeclarationReference reference)
    {
      return (object)reference != null && (reference.Type & DeclarationType.MappedObjects) == DeclarationType.None
             && reference.Type != DeclarationType.DmlAlias
             && reference.Type != DeclarationType.ColumnAlias && reference.ReferencedType != DeclarationType.ColumnAlias
             && reference.Type != DeclarationType.Cursor && reference.Type != DeclarationType.UserTableType;
    }

    /// <summary>
    /// Only System locations have a server, which is the first Server declaration. Other locations
    /// give null.
    /// </summary>
    private IDeclaration GetScopeServer(IScope scope)
    {
      if (scope.Location.Type != LocationType.System)
        return null;

      return scope.GetDeclarations(DeclarationType.Server).FirstOrDefault();
    }

    /// <summary>
    /// Pairs a declaration with the tree node it matched. The CaseSensitive value is taken from the
    /// declaration when the match is built, and it is used for name lookups among that
    /// declaration's children.
    /// </summary>
    protected struct DeclarationMatch
    {
      private IDeclaration declaration;
      private bool caseEquals;
      private readonly bool caseSensitive;
      private SearchTreeNode node;

      public IDeclaration Declaration { readonly get => this.declaration;
        set => this.declaration = value;
      }
      public bool CaseEquals { readonly get => this.caseEquals;
      set => this.caseEquals = value; }

      public readonly bool CaseSensitive => this.caseSensitive;

      public SearchTreeNode Node
      {
        readonly get => this.node;
        set => this.node = value;
      }

      public DeclarationMatch(IDeclaration declaration, bool caseEquals, SearchTreeNode node)
      {
        // A struct constructor must assign every field before calling the property setters, so the
        // fields are cleared first.
        this.declaration = null;
        this.caseEquals = false;
        this.node = null;
        this.Declaration = declaration;
        this.CaseEquals = caseEquals;
        this.Node = node;
        this.caseSensitive = IsCaseSensitive(declaration);
      }

      public bool NeedToProcess => this.Node.PerformAction;

      /// <summary>
      /// Walks up the parents until one supports IsCaseSensitive and returns its value. The walk
      /// stops with false at a Database declaration, at a declaration without a parent, or at null.
      /// </summary>
      private static bool IsCaseSensitive(IDeclaration declaration)
      {
        if (declaration == null || !declaration.Properties.IsPropertySupported("IsCaseSensitive"))
          return declaration?.Parent != null && declaration.Type != DeclarationType.Database ? IsCaseSensitive(declaration?.Parent) : false;
        return declaration.Properties.GetProperty<bool>("IsCaseSensitive");
      }
    }

    #region Nested types

    /// <summary>
    /// Comparer decribing string values are equals from SQL language point of view.
    /// </summary>
    private class HintsEqualityComparer : IEqualityComparer<string>
    {
      /// <summary>
      /// Equality follows the name converter's Compare. The hash is taken from the ClearQuotes
      /// form, so names that Compare treats as equal must also give the same ClearQuotes text.
      /// </summary>
      private readonly ISchemaObjectNameConverter nameConverter;

      public HintsEqualityComparer(ISchemaObjectNameConverter nameConverter)
      {
        Argument.VerifyNotNull(nameConverter, "NameConverter is null");
        this.nameConverter = nameConverter;
      }

      public bool Equals(string x, string y)
      {
        return this.nameConverter.Compare(x, y) == 0;
      }

      /// <summary>
      /// Returns a hash code for the specified object.
      /// </summary>
      /// <param name="obj">The <see cref="T:System.Object"/> for which a hash code is to be returned.</param>
      /// <returns>
      /// A hash code for the specified object.
      /// </returns>
      public int GetHashCode(string obj)
      {
        return nameConverter.ClearQuotes(obj).GetHashCode();
      }
    }

    /// <summary>
    /// Dictionary key for localOwnersCache. Dictionary uses the overridden Equals and GetHashCode
    /// below.
    /// </summary>
    private struct LocalOwnersKey
    {
      private readonly BitSet mask;
      private readonly int version;
      private readonly TextSpan textSpan;

      public LocalOwnersKey(int version, BitSet mask, TextSpan scriptScope)
      {
        this.version = version;
        this.mask = mask;
        this.textSpan = scriptScope;
      }

      public BitSet Mask => this.mask;
      int Version => this.version;
      TextSpan Span => this.textSpan;

      /// <summary>
      /// The hash mixes version, span and mask. Equality compares the same three values.
      /// </summary>
      public override int GetHashCode()
      {
        return HashCodeBuilder.BuildHashCode(this.Version, this.Span, this.Mask);
      }

      public bool Equals(LocalOwnersKey other)
      {
        // Equality compares version, mask and the text span, matching the hash code inputs.
        return this.Version == other.Version && this.Mask == other.Mask && object.Equals(this.Span, other.Span);
      }

      public override bool Equals(object obj)
      {
        return this.Equals((LocalOwnersKey)obj);
      }
    }
    #endregion
  }
}
