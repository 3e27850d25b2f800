/*
 * Finds the script scope around the search location and gathers the table-like declarations
 * visible there as local owners for a declaration search. PrepareScopeSearch picks the active
 * script, either directly or through a project's active moniker. It then descends to the innermost
 * child scope containing Parameters.Location and hands that scope to the base search.
 * SearchInternal builds LocalOwners for that scope and filters them for the current code context.
 * Owners are collected from parent query scopes only when the starting scope carries the
 * correlated flag, and results are cached on the scope. The shared fields are filled in that
 * order, so SearchInternal and CreateTreeBuilder read what the earlier step left behind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Search;
namespace Devart.SytaTor.ZalbeLia;

public abstract class OwnersBasedSearchStrategy : TreeBasedDeclarationSearchStrategy
{
    /// <summary>
    /// Every owner gathered for the initial scope by the last SearchInternal call;
    /// CreateTreeBuilder uses this unfiltered set.
    /// </summary>
    private LocalOwners currentLocalOwners;

    /// <summary>
    /// The part of currentLocalOwners accepted for Parameters.CodeContext by the location
    /// predicate; null when GetLocalOwners returned null.
    /// </summary>
    protected IList<IDeclaration> localOwners;

    /// <summary>
    /// Active script chosen by FindActiveScriptScope; null when the given scope is neither the
    /// active script nor a project holding it.
    /// </summary>
    protected ScriptScope rootScriptScope;

    /// <summary>
    /// Innermost scope holding the search location, or the first child of a CTE scope; it replaces
    /// the scope given to the base search.
    /// </summary>
    protected ScriptScope initialScriptScope;

    protected IScope activeScope;

    protected OwnersBasedSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
        : base(container, parameters)
    {
    }

    /// <summary>
    /// Yields the enum's default value until PrepareScopeSearch has set an initial scope.
    /// </summary>
    protected ScriptScopeType InitialScopeType
    {
        get
        {
            if (initialScriptScope == null)
            {
                return default(ScriptScopeType);
            }
            return initialScriptScope.Type;
        }
    }

    protected override void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
    {
        rootScriptScope = FindActiveScriptScope(scope);
        if (rootScriptScope != null)
        {
            // Narrow to the deepest nested scope whose effective span holds the search location.
            initialScriptScope = FindScope(rootScriptScope, Parameters.Location) as ScriptScope;
            // A CTE scope with children is searched from its first child rather than from the CTE
            // scope itself.
            if (initialScriptScope != null && initialScriptScope.Type.HasFlag(ScriptScopeType.CTE) && initialScriptScope.Scopes.Count > 0)
            {
                initialScriptScope = initialScriptScope.Scopes[0] as ScriptScope;
            }
            // When no active script is found, the caller's scope passes to the base search
            // unchanged.
            scope = initialScriptScope;
        }
        base.PrepareScopeSearch(scopes, scope, loader);
    }

    protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
    {
        if (initialScriptScope != null)
        {
            // Relies on initialScriptScope from PrepareScopeSearch. The full owner set is kept for
            // CreateTreeBuilder, while localOwners keeps only owners that match the code context
            // and the allowed owner types.
            currentLocalOwners = GetLocalOwners(initialScriptScope, loader);
            localOwners = ((currentLocalOwners != null) ? currentLocalOwners.GetOwnersForContext(Parameters.CodeContext, new PropertyLocationPredicate(Parameters, Parameters.AllowedOwnersTypes)) : null);
        }
        return base.SearchInternal(scopes, loader);
    }

    protected virtual SearchTreeBuilder CreateTreeBuilder(IList<IScope> scopes)
    {
        // The tree builder receives every collected owner, not the context-filtered list, together
        // with the default owners.
        IList<IDeclaration> allOwners = ((currentLocalOwners != null) ? currentLocalOwners.GetAllOwners() : null);
        return Container.Resolve<SearchTreeBuilder>(Parameters.DefaultOwners, allOwners, IsLookingForMembers);
    }

    protected static bool CheckDynamicTable(IDeclaration declaration, IScope scope)
    {
        // Only table declarations are tested. A subquery reference passes when there is no script
        // scope to compare against, or when its recorded text start falls inside the scope span. A
        // zero from Contains is the same outcome the containment comparer counts as a match.
        if (declaration.Type == DeclarationType.Table)
        {
            SubqueryReferenceDeclaration subquery = declaration as SubqueryReferenceDeclaration;
            ScriptScope scriptScope = scope as ScriptScope;
            return subquery == null || scriptScope == null || scriptScope.TextSpan.Contains(((Declaration)subquery).Properties.GetProperty<TextSpan>("TextSpan").Start) == 0;
        }
        return true;
    }

    public static IScope FindScope(IScope parentScope, Point textPosition)
    {
        // Non-script scopes come back as they are. A project recurses into the child whose moniker
        // equals its active moniker, and returns itself when no child matches. Any other script
        // scope uses binary search for the deepest containing child, falling back to itself.
        ScriptScope scriptScope = parentScope as ScriptScope;
        if (scriptScope == null)
        {
            return parentScope;
        }
        ScriptScope result = scriptScope;
        IProjectScope projectScope = scriptScope as IProjectScope;
        if (projectScope != null)
        {
            string activeMoniker = projectScope.ActiveScriptMoniker;
            foreach (ScriptScope child in projectScope.Scopes)
            {
                if (activeMoniker == ((Scope)child).Location.Moniker)
                {
                    return FindScope(child, textPosition);
                }
            }
        }
        else
        {
            result = FindChildScope(scriptScope.Scopes, new PositionScope(textPosition), new ScopeContainmentComparer()) ?? scriptScope;
        }
        return result;
    }

    /// <summary>
    /// Binary search needs the children ordered by position. A hit recurses into that child's own
    /// children, so the deepest containing scope wins; a miss returns null so the caller keeps the
    /// parent.
    /// </summary>
    private static ScriptScope FindChildScope(IList<IScriptScope> childs, ScriptScope probe, IComparer<IScriptScope> comparer)
    {
        if (childs == null || childs.Count == 0)
        {
            return null;
        }
        if (Algorithms.BinarySearch(childs, (IScriptScope)probe, comparer, out int index) > 0)
        {
            ScriptScope child = childs[index] as ScriptScope;
            return FindChildScope(child.Scopes, probe, comparer) ?? child;
        }
        return null;
    }

    public static ScriptScope NextScope(IScope scope)
    {
        ScriptScope scriptScope = scope as ScriptScope;
        if (scriptScope == null)
        {
            return null;
        }
        return scriptScope.ParentScope as ScriptScope;
    }

    /// <summary>
    /// Tests a single flag bit of the scope type; anything that is not a ScriptScope never
    /// qualifies.
    /// </summary>
    public static bool IsQueryStatement(IScope scope)
    {
        ScriptScope scriptScope = scope as ScriptScope;
        if (scriptScope != null)
        {
            return ((int)scriptScope.Type & 8) != 0;
        }
        return false;
    }

    /// <summary>
    /// Accepts any IScriptScope, unlike IsQueryStatement, which needs the concrete ScriptScope.
    /// </summary>
    public static bool IsCorrelatedScope(IScope scope)
    {
        IScriptScope scriptScope = scope as IScriptScope;
        if (scriptScope != null)
        {
            return ((int)scriptScope.Type & 0x10) != 0;
        }
        return false;
    }

    /// <summary>
    /// For a project, the parameter moniker is used unless it is empty or names the project itself;
    /// in those cases the project's own active moniker is used. The child is then matched by exact,
    /// case-sensitive equality. A non-project scope qualifies only as a Script scope whose moniker
    /// equals the parameter moniker.
    /// </summary>
    private ScriptScope FindActiveScriptScope(IScope scope)
    {
        ScriptScope scriptScope = scope as ScriptScope;
        if (scriptScope == null)
        {
            return null;
        }
        if (((Scope)scriptScope).Location.Type == LocationType.Project)
        {
            string moniker = Parameters.ActiveScriptMoniker;
            if (string.IsNullOrEmpty(moniker) || moniker.Equals(((Scope)scriptScope).Location.Moniker, StringComparison.InvariantCultureIgnoreCase))
            {
                moniker = (scriptScope as IProjectScope).ActiveScriptMoniker;
            }
            foreach (ScriptScope child in scriptScope.Scopes)
            {
                if (moniker == ((Scope)child).Location.Moniker)
                {
                    return child;
                }
            }
        }
        else if (scriptScope.Type == ScriptScopeType.Script && ((Scope)scriptScope).Location.Moniker == Parameters.ActiveScriptMoniker)
        {
            return scriptScope;
        }
        return null;
    }

    /// <summary>
    /// A scope is active when its own moniker equals the parameter moniker. Otherwise it is active
    /// when its root is the project named by that moniker and that project's active script moniker
    /// equals this scope's moniker.
    /// </summary>
    protected bool IsActiveScriptScope(IScope scope)
    {
        bool isActive = false;
        ScriptScope scriptScope = scope as ScriptScope;
        if (scriptScope != null)
        {
            isActive = ((Scope)scriptScope).Location.Moniker == Parameters.ActiveScriptMoniker;
            if (!isActive)
            {
                // Walk up to the outermost scope; the loop body is empty because only the final
                // root is used.
                IScriptScope root = scriptScope;
                for (; root.ParentScope != null; root = root.ParentScope)
                {
                }
                isActive = ((IScope)root).Location.Type == LocationType.Project && ((IScope)root).Location.Moniker == Parameters.ActiveScriptMoniker && ((IProjectScope)root).ActiveScriptMoniker == ((Scope)scriptScope).Location.Moniker;
            }
        }
        return isActive;
    }

    protected LocalOwners GetLocalOwners(IScope scope, IIncompletesStorage loader)
    {
        ScriptScope scriptScope = scope as ScriptScope;
        // No owners are gathered for a non-script scope, or when the code context asks for no
        // local owner types.
        if (scriptScope == null || !(Parameters.CodeContext.LocalOwnersMask != DeclarationType.None))
        {
            return null;
        }
        return GetAvailableLocalOwners(scriptScope, Parameters.DefaultOwners, loader);
    }

    /// <summary>
    /// The owner mask joins the context's local mask, the allowed table-source and
    /// table-source-reference types, and the types of declarations linked to the scope.
    /// </summary>
    protected virtual LocalOwners GetAvailableLocalOwners(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
        BitSet ownersMask = Parameters.CodeContext.LocalOwnersMask;
        BitSet referenceTypes = Parameters.AllowedOwnersTypes & DeclarationType.TableSourceReferences;
        BitSet sourceTypes = Parameters.AllowedOwnersTypes & DeclarationType.TableSource;
        ownersMask |= referenceTypes | sourceTypes;
        IEnumerable<IDeclaration> linkedDeclarations = GetLinkedDeclarations(scope);
        BitSet linkedTypes = CombineDeclarationTypes(linkedDeclarations);
        if (linkedTypes != DeclarationType.None)
        {
            // Linked types are written back into the shared Parameters.AllowedOwnersTypes, so
            // SearchInternal's later filter accepts them; this happens even when the cache below
            // answers.
            Parameters.AllowedOwnersTypes |= linkedTypes;
            ownersMask |= linkedTypes;
        }
        // Anonymous types compare by value, so a cached entry is reused only for the same
        // repository version and the same mask; a change in either yields a new entry.
        var key = new
        {
            RepositoryVersion = loader.RepositoryVersion,
            OwnersTypes = ownersMask
        };
        LocalOwners cached = ((scope != null) ? (scope.GetLocalOwners(key) as LocalOwners) : null);
        if (cached != null)
        {
            return cached;
        }
        int level = 0;
        LocalOwners owners = new LocalOwners(Container);
        owners.Add(linkedDeclarations, level);
        // The owners object is stored in the scope cache before the loop below fills that same
        // instance.
        scope.AddLocalOwners(key, owners);
        // Correlation is decided once, from the starting scope only.
        bool correlated = IsCorrelatedScope(scope);
        List<IDeclaration> scopeOwners;
        ScriptScope nextScope;
        // Level 0 holds the linked declarations plus the starting scope's owners. An uncorrelated
        // scope stops after one pass. A correlated one moves to each parent and repeats while that
        // parent is a query statement, adding one level per step. Example: a correlated scope S
        // inside query A inside query B yields levels 0 (S), 1 (A) and 2 (B), then stops at B's
        // non-query parent.
        do
        {
            scopeOwners = CollectScopeOwners(scope, defaultOwners, ownersMask, loader);
            if (scopeOwners != null && scopeOwners.Count > 0)
            {
                owners.Add(scopeOwners, level);
            }
            level++;
            if (!correlated)
            {
                break;
            }
            nextScope = NextScope(scope);
            scope = nextScope;
        }
        while (IsQueryStatement(nextScope));
        return owners;
    }

    private static IEnumerable<IDeclaration> GetLinkedDeclarations(IScope scope)
    {
        IExtendedScope extendedScope = scope as IExtendedScope;
        if (extendedScope == null)
        {
            return System.Linq.Enumerable.Empty<IDeclaration>();
        }
        return extendedScope.GetLinkedDeclarations();
    }

    private static BitSet CombineDeclarationTypes(IEnumerable<IDeclaration> linkedDeclarations)
    {
        BitSet types = DeclarationType.None;
        foreach (IDeclaration declaration in linkedDeclarations)
        {
            types |= declaration.Type;
        }
        return types;
    }

    /// <summary>
    /// A reference qualifies when its type is in the mask and it is already loaded, resolves now,
    /// or is still pending. Resolution is tried only when it is not loaded, and the pending check
    /// runs after a failed attempt.
    /// </summary>
    protected virtual bool IsValidLocalOwner(IDeclarationReference reference, IDefaultNameMap defaultOwners, BitSet avaliableTypes, IIncompletesStorage loader)
    {
        if (reference != null)
        {
            return (((IDeclaration)reference).Type & avaliableTypes) != DeclarationType.None && (reference.State == ReferenceState.Loaded || Resolver.Resolve((IDeclaration)reference, defaultOwners, false, loader) || reference.State == ReferenceState.Pending);
        }
        return false;
    }

    /// <summary>
    /// Two passes build the list. The first adds valid table-source references and counts them by
    /// reference text. The second adds resolved table sources, skipping those already represented
    /// by a counted reference.
    /// </summary>
    private List<IDeclaration> CollectScopeOwners(IScope scope, IDefaultNameMap defaultOwners, BitSet ownersTypes, IIncompletesStorage loader)
    {
        ScriptScope scriptScope = scope as ScriptScope;
        if (scriptScope == null)
        {
            return null;
        }
        List<IDeclaration> result = new List<IDeclaration>();
        // Counts resolved, non-column-prefix references per reference text, so matching table
        // sources in the second pass can be skipped one for one.
        Dictionary<string, int> referenceCounts = new Dictionary<string, int>();
        BitSet referenceTypes = ownersTypes & DeclarationType.TableSourceReferences;
        if (referenceTypes != DeclarationType.None)
        {
            IList<IDeclaration> declarations = ((Scope)scriptScope).GetDeclarations(referenceTypes);
            foreach (IDeclaration declaration in declarations)
            {
                IDeclarationReference reference = declaration as IDeclarationReference;
                if (IsValidLocalOwner(reference, defaultOwners, referenceTypes, loader))
                {
                    result.Add((IDeclaration)reference);
                    if ((((IDeclaration)reference).Type & DeclarationType.ColumnPrefix) == DeclarationType.None && reference.ReferencedDeclaration != null)
                    {
                        string referenceText = reference.ReferenceText;
                        if (!referenceCounts.TryGetValue(referenceText, out var count))
                        {
                            referenceCounts.Add(referenceText, 1);
                            continue;
                        }
                        referenceCounts[referenceText] = ++count;
                    }
                }
            }
        }
        BitSet sourceTypes = ownersTypes & DeclarationType.TableSource;
        bool hasReferences = result.Count > 0;
        foreach (IDeclaration item in scriptScope.DeclarationReferences)
        {
            if (item is ReferenceDeclaration referenceDeclaration && (((Declaration)referenceDeclaration).Type & sourceTypes) != DeclarationType.None)
            {
                // When references exist, a source whose text matches a counted reference uses up
                // one count and is not added. Sources with empty text are dropped, and unmatched
                // ones are resolved and their target added. Example: two references "T" give a
                // count of 2, so of three sources "T" the first lowers it to 1, the second to 0
                // and removes the key, and the third is resolved and added.
                if (hasReferences)
                {
                    string text = ((IDeclarationReference)referenceDeclaration).ReferenceText;
                    if (!string.IsNullOrEmpty(text))
                    {
                        if (!referenceCounts.TryGetValue(text, out var remaining))
                        {
                            if (CheckReferencedDeclaration(referenceDeclaration, loader))
                            {
                                result.Add(((IDeclarationReference)referenceDeclaration).ReferencedDeclaration);
                            }
                        }
                        else if ((remaining = --remaining) <= 0)
                        {
                            referenceCounts.Remove(text);
                        }
                        else
                        {
                            referenceCounts[text] = remaining;
                        }
                    }
                }
                else if (CheckReferencedDeclaration(referenceDeclaration, loader))
                {
                    result.Add(((IDeclarationReference)referenceDeclaration).ReferencedDeclaration);
                }
            }
        }
        // An empty list is reported as null, which GetAvailableLocalOwners treats as nothing to
        // add.
        if (result.Count <= 0)
        {
            return null;
        }
        return result;
    }

    /// <summary>
    /// The reference must resolve and point at a declaration; that target and its chain of virtual
    /// owner parents must then resolve as well.
    /// </summary>
    protected virtual bool CheckReferencedDeclaration(ReferenceDeclaration referencedDeclaration, IIncompletesStorage loader)
    {
        if (Resolver.Resolve((IDeclaration)referencedDeclaration, Parameters.DefaultOwners, false, loader) && ((IDeclarationReference)referencedDeclaration).ReferencedDeclaration != null)
        {
            return ResolveDeclaration(((IDeclarationReference)referencedDeclaration).ReferencedDeclaration, loader);
        }
        return false;
    }

    /// <summary>
    /// Resolves decl, then keeps climbing while the parent is a ScriptVirtualOwner and the previous
    /// step succeeded. The result is that of the last resolution, so any failure in the chain
    /// returns false; the first non-virtual parent is never resolved.
    /// </summary>
    private bool ResolveDeclaration(IDeclaration decl, IIncompletesStorage loader)
    {
        bool result = false;
        do
        {
            result = Resolver.Resolve(decl, Parameters.DefaultOwners, false, loader);
            decl = decl.Parent;
        }
        while (decl != null && decl is ScriptVirtualOwner && result);
        return result;
    }

    /// <summary>
    /// Lets the binary search treat a child scope as a match when the probe's start lies inside the
    /// child's effective span; the result is the negated Contains value.
    /// </summary>
    private class ScopeContainmentComparer : IComparer<IScriptScope>
    {
        public int Compare(IScriptScope scope, IScriptScope probe)
        {
            return GetEffectiveSpan(scope).Contains(probe.TextSpan.Start) * -1;
        }

        private Devart.Shell.TextSpan GetEffectiveSpan(IScriptScope scope)
        {
            return new Devart.Shell.TextSpan
            {
                Start = scope.TextSpan.Start,
                End = GetScopeEnd(scope)
            };
        }

        /// <summary>
        /// A closed scope ends at its own text end, and an unclosed one ends where its next sibling
        /// starts. An unclosed last sibling takes its parent's effective end, unless it is itself a
        /// Script or Project scope, which is left open-ended at int.MaxValue. Example: an unclosed
        /// scope at index 1 of three siblings ends where sibling 2 starts.
        /// </summary>
        private Point GetScopeEnd(IScriptScope scope)
        {
            Point end = new Point(int.MaxValue, int.MaxValue);
            if (scope.Closed)
            {
                return scope.TextSpan.End;
            }
            int index;
            if (IsLastSibling(scope, out index))
            {
                if (scope.Type != ScriptScopeType.Script && scope.Type != ScriptScopeType.Project)
                {
                    return GetScopeEnd(scope.ParentScope);
                }
            }
            else
            {
                return scope.ParentScope.Scopes[index + 1].TextSpan.Start;
            }
            return end;
        }

        private bool IsLastSibling(IScriptScope scope, out int index)
        {
            // A scope with no parent, or one directly under a project, counts as last with index
            // -1, so its end never comes from a sibling.
            index = -1;
            IScriptScope parent = scope.ParentScope;
            if (parent != null && parent.Type != ScriptScopeType.Project)
            {
                index = parent.Scopes.IndexOf(scope);
                return index == parent.Scopes.Count - 1;
            }
            return true;
        }
    }

    /// <summary>
    /// Zero-width probe at the search position; the comparer reads only its start.
    /// </summary>
    private class PositionScope : ScriptScope
    {
        public PositionScope(Point position) : base(default(ScriptScopeType), new Devart.SytaTor.ScriptSupport.ScriptLocation(string.Empty, new Devart.Shell.TextSpan(position, position), Guid.Empty))
        {
        }
    }
}
