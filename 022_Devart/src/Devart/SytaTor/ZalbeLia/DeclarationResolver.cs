/*
 * Binds declarations and references found in a script to declarations in a declaration repository.
 * Reference declarations get a target declaration, typed declarations get their type declaration,
 * and virtual owners get default members. Most lookups go through FindDeclarations, which builds a
 * ResolverSearchStrategy, queries the repository within the environment's legal scopes, and
 * resolves each hit again through Resolve; resolveChain stops a declaration from being resolved
 * inside its own resolution. Subquery references take their columns from their own script scope,
 * sorted by text position and mapped onto any alias columns. Chained IReference objects are
 * matched as a whole chain. Incomplete search results are merged into the IIncompletesStorage
 * loader.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Wintellect.PowerCollections;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia
{
    public class DeclarationResolver : IDeclarationResolver
    {
        /// <summary>
        /// Supplies the legal scopes that bound every search and the default owners for a text
        /// position.
        /// </summary>
        protected IZalbeLiaEnvironmentDescriptor environment;
        /// <summary>
        /// Taken from ServiceManager rather than from the container; its Version is stamped on
        /// every reference this class sets, and a change in it triggers a new search.
        /// </summary>
        IDeclarationRepository repository;

        /// <summary>
        /// Declarations whose Resolve call is still running, shared by all nested calls on this
        /// instance; membership is checked by a linear search.
        /// </summary>
        List<IDeclaration> resolveChain = new List<IDeclaration>();

        /// <summary>
        /// Takes the name converter and types tree from the container, but the repository from
        /// ServiceManager, so both sources must be set up before construction.
        /// </summary>
        public DeclarationResolver(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
        {
            Container = container;
            this.environment = environment;
            NameConverter = container.Resolve<ISchemaObjectNameConverter>();

            repository = ServiceManager.GetService<IDeclarationRepository>();
            TypesTree = container.Resolve<IServerTypesTree>();
        }

        protected IIocContainer Container { get; private set; }
        protected ISchemaObjectNameConverter NameConverter { get; private set; }
        protected IServerTypesTree TypesTree { get; private set; }

        /// <summary>
        /// Stands for an unknown text position; each read returns a new Point(-1, -1).
        /// </summary>
        protected Point EmptyPoint
        {
            get { return new Point(-1, -1); }
        }

        #region public methods

        /// <summary>
        /// Returns the start of the declaration's TextSpan property when one is supported, and
        /// EmptyPoint for a null declaration, missing properties or no span.
        /// </summary>
        protected Point GetPosition(IDeclaration declaration)
        {
            if (declaration != null && declaration.Properties != null && declaration.Properties.IsPropertySupported("TextSpan"))
                return declaration.Properties.GetProperty<TextSpan>("TextSpan").Start;
            return EmptyPoint;
        }

        /// <summary>
        /// Overridable hook for the referenced types given to the placeholder owner built in
        /// ResolveSubqueryColumns; the base returns the reference's own ReferencedType.
        /// </summary>
        protected virtual BitSet GetReferencedType(IDeclarationReference declaration)
        {
            return declaration.ReferencedType;
        }

        // If return false and repository is not consistent - task incomlpete. But if declaration==null - return true
        public bool Resolve(IDeclaration declaration, IDefaultNameMap defaultOwners, bool force, IIncompletesStorage loader)
        {
            // Cycle guard: if resolving A leads FindDeclarations back to A, the inner call returns
            // false, and FindDeclarations then leaves A out of that result instead of recursing
            // without end.
            if (resolveChain.Contains(declaration))
                return false;

            try
            {
                // Added before the work and removed in finally, so an exception cannot leave the
                // declaration blocked for later calls; Remove drops only the first matching entry.
                resolveChain.Add(declaration);
                return ResolveInternal(declaration, defaultOwners, loader, force);
            }
            finally
            {
                resolveChain.Remove(declaration);
            }
        }

        /// <summary>
        /// A null reference, or one already resolved while force is off, counts as success without
        /// a search; every other case runs the chain match in ResolveReference.
        /// </summary>
        public bool Resolve(IReference reference, bool force, IIncompletesStorage loader)
        {
            if (reference == null || (reference.State == ReferenceState.Resolved && !force))
                return true;

            return ResolveReference(reference, loader);
        }
        #endregion

        /// <summary>
        /// Shorthand used by the column and owner helpers; it never forces re-resolution, so
        /// declarations already resolved are reused as they are.
        /// </summary>
        bool Resolve(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            return Resolve(declaration, defaultOwners, false, loader);
        }

        /// <summary>
        /// Dispatches on the kind of declaration: reference declarations, typed declarations and
        /// ScriptVirtualOwner objects are resolved, and any other declaration counts as resolved.
        /// </summary>
        protected virtual bool ResolveInternal(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool force)
        {
            // An unresolved reference is searched again only when force is set or the repository
            // version has changed. For example, a reference left unresolved and stamped with
            // version 5 returns false at once while the repository stays at 5, and is searched
            // again once it reaches 6.
            IDeclarationReference refDecl = declaration as IDeclarationReference;
            if (refDecl != null)
            {
                // if repository version changed, then resolve task should be performed again
                if (force || (refDecl.State != ReferenceState.Resolved && refDecl.RepositoryVersion != repository.Version))
                    return ResolveReferencedDeclaration(refDecl, defaultOwners, loader);
                else
                    return refDecl.State == ReferenceState.Resolved;
            }

            // A typed declaration already marked IsResolved returns true unless force asks for a
            // new lookup.
            ITypedDeclaration typedDecl = (declaration as ITypedDeclaration);
            if (typedDecl != null)
            {
                if (typedDecl.IsResolved && !force)
                    return true;

                // force may explicitly specify the need for re-resolving
                return ResolveTypedDeclaration(typedDecl, defaultOwners, loader);
            }

            // A null cast means the declaration is of none of the three handled kinds, which the
            // || turns into true.
            ScriptVirtualOwner virtualOwner = declaration as ScriptVirtualOwner;
            return virtualOwner == null || ResolveVirtualOwner(virtualOwner, defaultOwners, loader);
        }

        #region private methods
        /// <summary>
        /// Only a root owner (no Parent) that still needs resolving is handled: it is looked up as
        /// a Database by its own name, limited to legal scopes whose repository location is a
        /// server. NeedResolve is cleared whether or not a match is found, so a failed lookup is
        /// not tried again, and the method reports success in every case.
        /// </summary>
        private bool ResolveVirtualOwner(ScriptVirtualOwner owner, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            // resolve default members
            if (owner.Parent == null && owner.NeedResolve)
            {
                // Keeps only the legal scopes that have a location and whose location type is
                // Server.
                var scopeLocations = new List<string>();
                foreach(var scope in environment.LegalScopes)
                {
                    var loc = repository.GetScopeLocation(scope);
                    if (loc != null && loc.Type == LocationType.Server)
                        scopeLocations.Add(scope);
                }
                // No text position applies, so EmptyPoint is passed and only Database declarations
                // are allowed.
                IList<IDeclaration> find = FindDeclarations(new string[] { owner.Name}, EmptyPoint, scopeLocations, defaultOwners, DeclarationType.Database, loader);
                if (find != null && find.Count > 0)
                {
                    // The first hit wins; it is cast to CompositeDeclaration, so the hit must be
                    // of that class for its members to become the owner's defaults.
                    owner.RealDeclaration = find[0];
                    owner.ResolveDefaultMembers((CompositeDeclaration)find[0], NameConverter);
                }
                owner.NeedResolve = false;
            }
            return true;
        }

        /// <summary>
        /// Packs the entered name parts, position, default owners and code context into the search
        /// parameters; the strategy also receives this resolver, so it can call back into it while
        /// searching.
        /// </summary>
        private IDeclarationSearchStrategy<IList<IDeclaration>> CreateFindDeclarationsStrategy(List<string> enteredName, Point location,
            IDefaultNameMap defaultOwners, CodeContext context, IDeclaration localOwner, bool needLoadMembers)
        {
            var parameters = new SearchStrategyParameters
            {
                SyntaxContext = new SyntaxContext(location, enteredName),
                Environment = environment,
                Location = location,
                DefaultOwners = defaultOwners,
                CodeContext = context,
            };
            
            return new ResolverSearchStrategy(Container, this, parameters, localOwner, needLoadMembers);
        }

        /// <summary>
        /// If there is no definite source, the one is chosen by some conditions.
        /// </summary>
        /// <param name="declaration"></param>
        /// <param name="candidates"></param>
        /// <returns></returns>
        protected virtual IDeclaration GetFitDeclaration(IDeclarationReference declaration, IList<IDeclaration> candidates)
        {
            // No candidates give null, which FillReference treats as not found.
            if (candidates == null || candidates.Count == 0)
                return null;

            // When the reference asks for PreferServerDeclaration, the first candidate with a
            // ServerLocation wins; otherwise, or if none has one, the first candidate in search
            // order is used.
            if (declaration != null && declaration.GetProperty<bool?>("PreferServerDeclaration") == true)
            {
                var found = candidates.Where(f => f.Location is ServerLocation).FirstOrDefault();
                if (found != null)
                    return found;
            }

            return candidates[0];
        }

        /// <summary>
        /// If searched for a database level object, then we should also search for the database.
        /// Otherwise it may not be resolved in case if the declaration was taken from a specific location,
        /// where the database can not be defined.
        /// </summary>
        /// <param name="type">BitSet of DeclarationTypes</param>
        /// <returns>BitSet of DeclarationTypes that should be used to resolve references</returns>
        protected virtual BitSet GetSourceTypes(BitSet type)
        {
            // Adds Database to the requested types when they include any database-level object,
            // then merges the result of calling itself on the added types, so an override can add
            // more source types for them. A request with no database-level types comes back
            // unchanged.
            BitSet sourceTypes = DeclarationType.None;

            // has database level object in requested types
            if (IntersectionMasks(DeclarationType.DatabaseLevelObjects, type))
                sourceTypes |= DeclarationType.Database;

            // has source object in requested types
            if (sourceTypes != DeclarationType.None)
                sourceTypes |= GetSourceTypes(sourceTypes);

            return type | sourceTypes;
        }

        /// <summary>
        /// Hook for the local owner types placed in the CodeContext; the base asks for none.
        /// </summary>
        protected virtual BitSet GetLocalOwnersTypes(BitSet type)
        {
            return DeclarationType.None;
        }
        
        /// <summary>
        /// True when the two masks share at least one bit.
        /// </summary>
        protected bool IntersectionMasks(BitSet mask1, BitSet mask2)
        {
            return (mask1 & mask2) != 0;
        }

        /// <summary>
        /// Searches the repository for a split name and returns only the hits that resolve. The
        /// CodeContext carries three masks: the allowed types, the source types from GetSourceTypes
        /// and the local owner types. The result is never null; it is empty when nothing is found
        /// or nothing resolves.
        /// </summary>
        protected IList<IDeclaration> FindDeclarations(string[] name, Point location, IList<String> legalScopes,
            IDefaultNameMap defaultOwners, BitSet allowedTypes, IIncompletesStorage loader, 
            IDeclaration localOwner = null, bool needLoadMembers = false
            )
        {
            var nameList = new List<string>(name);
            var tns = GetSourceTypes(allowedTypes);
            var context = new CodeContext(CodeContexts.Common, allowedTypes, tns, GetLocalOwnersTypes(allowedTypes));
            var strategy = CreateFindDeclarationsStrategy(nameList, location, defaultOwners, context, localOwner, needLoadMembers);
            
            var found = repository.GetDeclarations<IList<IDeclaration>>(strategy, legalScopes);
            var result = new List<IDeclaration>();

            if (found != null && found.Result.Count > 0)
            {
                foreach (var d in found.Result)
                {
                    // Each hit is resolved without force; this can re-enter FindDeclarations for
                    // the hit's own type or owner, and resolveChain ends any loop.
                    if (Resolve(d, defaultOwners, false, loader))
                        result.Add(d);
                }
            }

            // Runs even when nothing was found, so the loader learns that part of the repository
            // was incomplete for this search.
            UpdateInvalidDeclarations(found, loader);
            return result;
        }

        /// <summary>
        /// Binds a reference declaration to one declaration found by its reference text. An alias
        /// that already has members and no target is marked resolved with no target. A reference
        /// ready to create a virtual declaration that already has a target keeps it. Otherwise the
        /// text is split and searched with the reference's ReferencedType; members are loaded only
        /// for Code references, and a single hit is bound directly.
        /// </summary>
        protected bool FillReference(IDeclarationReference declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            if (declaration.Type == DeclarationType.Alias)
            {
                var compDecl = declaration as ICompositeDeclaration;
                if (compDecl != null && !compDecl.Members.IsEmpty && declaration.ReferencedDeclaration == null)
                    return SetReferencedDeclaration(null, declaration, ReferenceState.Resolved);
            }

            // if it is virtual virtualMember that is already created, then do not resolve it
            // even if it was not resolved, because all features of the same virtual virtualMember
            // will be compared in the dicrionary as equal
            if (declaration.State == ReferenceState.ReadyToCreateVirtual && declaration.ReferencedDeclaration != null)
                return SetReferencedDeclaration(declaration.ReferencedDeclaration, declaration, loader);
            
            // A null split means the text could not be parsed as a name, so no search is made.
            var nameSplit = NameConverter.Split(declaration.ReferenceText);
            if (nameSplit != null)
            {
                var location = GetPosition(declaration);
                    
                var found = FindDeclarations(nameSplit, location, environment.LegalScopes, defaultOwners, declaration.ReferencedType, loader, 
                    needLoadMembers: declaration.Kind == ReferenceKind.Code);

                // With several hits GetFitDeclaration chooses one; a null from it falls through to
                // the failure path.
                int count = found.Count;
                if (count == 1)
                    return SetReferencedDeclaration(found[0], declaration, loader);
                else if (count > 1)
                {
                    // find fit declarations
                    var fitDeclaration = GetFitDeclaration(declaration, found);
                    if (fitDeclaration != null)
                        return SetReferencedDeclaration(fitDeclaration, declaration, loader);
                }
            }

            // On failure the current target and state are kept but re-stamped with the current
            // repository version; ResolveInternal compares this stamp to skip repeated searches
            // until the repository changes.
            declaration.SetReference(declaration.ReferencedDeclaration, declaration.State, repository.Version);
            return false;
        }

        /// <summary>
        /// For Code references the source's members are copied into the target first. If the source
        /// still has members to load, the state becomes ReadyToCreateVirtual and, for a composite
        /// source with a loader, a LoadUp request for its LoadUpMask is queued; the method then
        /// returns false, since only Resolved counts as success.
        /// </summary>
        private bool SetReferencedDeclaration(IDeclaration source, IDeclarationReference target, IIncompletesStorage loader)
        {
            var state = ReferenceState.Resolved;
            if (target.Kind == ReferenceKind.Code)
            {
                CopyMembers(source, target);
                if (source.NeedLoadMembers())
                {
                    state = ReferenceState.ReadyToCreateVirtual;
                    if (source is ICompositeDeclaration && loader != null)
                        loader.AddUpdateInfo(source.GetUpdateInfo(DeclarationUpdateReason.LoadUp, ((ICompositeDeclaration)source).Members.LoadUpMask));
                }
            }

            return SetReferencedDeclaration(source, target, state);
        }

        /// <summary>
        /// Sets the target, state and current repository version together and reports whether the
        /// state is Resolved.
        /// </summary>
        private bool SetReferencedDeclaration(IDeclaration source, IDeclarationReference target, ReferenceState state)
        {
            target.SetReference(source, state, repository.Version);
            return state == ReferenceState.Resolved;
        }

        /// <summary>
        /// Clones through the concrete Declaration class and then fills the clone's members through
        /// CopyMembers, so nested members are cloned one level at a time through this same pair of
        /// methods.
        /// </summary>
        protected virtual IDeclaration CloneDeclaration(IDeclaration declaration)
        {
            var clone = (Declaration)declaration.Clone();
            CopyMembers(declaration, clone);
            return clone;
        }

        /// <summary>
        /// Copies member declarations from source to target. The source members are locked through
        /// their SyncRoot for the whole copy; the target is not locked. Columns are mapped by
        /// position when the target already has columns, so the target's column references point at
        /// the source's columns. For example, target aliases (a, b) and source columns (x, y, z)
        /// give a to x and b to y, and z is not used.
        /// </summary>
        protected virtual void CopyMembers(IDeclaration source, IDeclaration target)
        {
            var sourceToCopyMembers = GetSourceToCopyMembers(source);
            var targetToCopyMembers = target as ICompositeDeclaration;
            if (sourceToCopyMembers != null && targetToCopyMembers != null)
            {
                lock (sourceToCopyMembers.Members.SyncRoot)
                {
                    if (!sourceToCopyMembers.Members.IsEmpty)
                    {
                        foreach(var kv in sourceToCopyMembers.Members)
                        {
                            // if there is the same element in referrer - do not copy
                            IList<IDeclaration> list;
                            // A member kind other than columns is copied only when the target has
                            // none of that kind, so the target's own members always take precedence.
                            if (targetToCopyMembers.Members.IsEmpty || kv.Key == DeclarationType.Column || !targetToCopyMembers.Members.TryGetMembersOfType(kv.Key, out list))
                            {
                                // TryGetMembersOfType fills list with the target's columns only
                                // when ContainsColumns finds at least one, so an empty column list
                                // falls through to plain cloning.
                                if (kv.Key == DeclarationType.Column && this.ContainsColumns(targetToCopyMembers, out list))
                                    this.MapColumns(list, kv.Value);
                                else
                                {
                                    foreach (var dec in kv.Value)
                                    {
                                        // Each member is cloned through CloneDeclaration, which
                                        // copies that member's own members in turn.
                                        var clone = CloneDeclaration(dec);
                                        targetToCopyMembers.Members.Add(clone);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a variable or parameter with a known type, the members come from the type
        /// declaration, and none are copied if that type is not composite. Without a type
        /// declaration, or for any other kind, the source itself is used when it is composite.
        /// </summary>
        private ICompositeDeclaration GetSourceToCopyMembers(IDeclaration source)
        {
            if (source != null && (source.Type == DeclarationType.Variable || source.Type == DeclarationType.Parameter))
            {
                var declaration = source as ITypedDeclaration;
                if (declaration != null && declaration.TypeDeclaration != null)
                    return declaration.TypeDeclaration as ICompositeDeclaration;
            }

            return source as ICompositeDeclaration;
        }

        /// <summary>
        /// Hook for a declaration that owns the typed declaration locally; the base has none, so
        /// searches use only the normal scopes.
        /// </summary>
        protected virtual IDeclaration GetLocalOwner(IDeclaration declaration)
        {
            return null;
        }

        /// <summary>
        /// When NeedResolve is set, the data type's search name is split and searched with its
        /// search types, the local owner and member loading; the first hit becomes the
        /// TypeDeclaration. An unsplittable name or no hit returns false. When NeedResolve is
        /// clear, nothing is searched and the result is true.
        /// </summary>
        protected virtual bool ResolveTypedDeclaration(ITypedDeclaration typedDeclaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            if (typedDeclaration.NeedResolve)
            {
                string[] name = NameConverter.Split(typedDeclaration.DataTypeInfo.GetSearchName());
                if (name == null)
                    return false;
                Point location = GetPosition(typedDeclaration);
                IDeclaration localOwner = GetLocalOwner(typedDeclaration);
                IList<IDeclaration> found = FindDeclarations(name, location, environment.LegalScopes, defaultOwners,
                    typedDeclaration.DataTypeInfo.GetSearchTypes(), loader, localOwner, needLoadMembers: true);
                if (found != null && found.Count > 0)
                {
                    typedDeclaration.TypeDeclaration = found[0];
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Subquery references are resolved from their script scope; all other reference
        /// declarations go to the repository through FillReference.
        /// </summary>
        private bool ResolveReferencedDeclaration(IDeclarationReference declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            var decl = declaration as SubqueryReferenceDeclaration;
            if (decl == null)
                return FillReference(declaration, defaultOwners, loader);
            return ResolveSubquery(decl, defaultOwners, loader);
        }

        private bool ResolveSubquery(SubqueryReferenceDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            // A subquery with no referenced scope fails at once, without re-stamping its version.
            var scope = (ScriptScope)declaration.ReferencedScope;
            var state = ReferenceState.Resolved;
            if (scope == null)
                return false;
            // subqueries often represented as scope of some anonymous type
            if (scope.Type.HasFlag(ScriptScopeType.Type) && scope.Scopes.Count > 0)
                scope = scope.Scopes[0] as ScriptScope;
            // Maps each select-list item (a column alias or column reference) to the declarations
            // it stands for; the keys are later ordered by their position in the text.
            var resultList = new Dictionary<IDeclaration, IList<IDeclaration>>();
            IList<IDeclaration> columns;
            // True when the subquery already has Column members, as with an explicit column list.
            // In that case the found columns are mapped onto those members by position instead of
            // replacing them.
            bool aliasesAssigned = ContainsColumns(declaration, out columns);
            state = ResolveSubqueryColumns(defaultOwners, loader, scope, state, resultList, aliasesAssigned);
            // For a pivot, the first child scope also adds its columns to the same resultList; a
            // non-resolved state from that second pass does not replace the state from the first.
            var pivotTable = declaration.ReferencedDeclaration as PivotTableDeclaration;
            if (pivotTable != null)
            {
                if (scope.Scopes.Count > 0)
                    state = (ResolveSubqueryColumns(defaultOwners, loader, scope.Scopes[0] as ScriptScope, state, resultList, aliasesAssigned) == ReferenceState.Resolved) ? ReferenceState.Resolved : state;
            }
            var resolved = false;
            // A key whose declaration list is null adds a single null entry, so each entry stays
            // in line with its select-list position.
            var sortedResults = SortByTextPosition(resultList);
            if (pivotTable != null)
            {
                // Removes columns named in ExcludeColumns, ignoring case, and then moves columns
                // whose names match pivot columns to the end; Union keeps the first occurrence of
                // each, so sorted [a, p, b] with pivot column p becomes [a, b, p].
                sortedResults.RemoveAll(column => pivotTable.ExcludeColumns.Any(c => c.Equals(column?.Name, StringComparison.InvariantCultureIgnoreCase))); 
                var pivotColumns = pivotTable.Members.GetMembersOfType(DeclarationType.Column);
                sortedResults = sortedResults.Where(column => !pivotColumns.Any(c => column?.Name == c.Name)).ToList()
                    .Union(sortedResults).ToList();
            }
            // Existing alias columns are mapped by position, unless the subquery is ready to
            // create a virtual declaration; in that case it falls through to rebuilding its
            // members.
            if (aliasesAssigned && declaration.State != ReferenceState.ReadyToCreateVirtual)
            {
                MapColumns(columns, sortedResults);
                resolved = true;
            }
            else if (resultList.Count > 0)
            {
                // The members are replaced with clones of each distinct non-null column in sorted
                // order; any Column-typed reference among them is then mapped by position onto the
                // same list.
                declaration.Members.Clear();
                var addedColumns = new HashSet<IDeclaration>();
                foreach(var column in sortedResults)
                {
                    if (column != null && addedColumns.Contains(column) == false)
                    {
                        declaration.Members.Add((IDeclaration)column.Clone());
                        addedColumns.Add(column);
                    }
                }
                if (ContainsColumns(declaration, out columns))
                    MapColumns(columns, sortedResults);
                resolved = true;
            }            

            // No members, or any member reference still unresolved, leaves the subquery in
            // ForChoice rather than Resolved.
            if (declaration.Members.IsEmpty)
                state = ReferenceState.ForChoice;

            // The break leaves only the inner loop; the outer loop continues, but it can only set
            // ForChoice again.
            foreach (var kv in declaration.Members)
                foreach (var dec in kv.Value)
                {
                    var decRef = dec as IDeclarationReference;
                    if (decRef != null && decRef.State != ReferenceState.Resolved)
                    {
                        state = ReferenceState.ForChoice;
                        break;
                    }
                }

            // The subquery is stamped with no target. The return value says whether columns were
            // produced, not whether the state is Resolved; for example, columns with one
            // unresolved member return true with state ForChoice.
            declaration.SetReference(null, state, repository.Version);
            return resolved;
        }

        /// <summary>
        /// Fills resultList from one scope. Column aliases come first, each wrapped as a resolved
        /// column. Then column and multi-column references are added: unqualified columns are
        /// searched in the scope's table sources, a bare asterisk expands to all their columns,
        /// owner.column is found through its owner's members, and owner.* takes all of the owner's
        /// members. An owner that does not resolve passes its state back through the return value.
        /// </summary>
        private ReferenceState ResolveSubqueryColumns(IDefaultNameMap defaultOwners, IIncompletesStorage loader, ScriptScope scope, ReferenceState state, Dictionary<IDeclaration, IList<IDeclaration>> resultList, bool aliasesAssigned)
        {
            foreach (var alias in scope.GetDeclarations(DeclarationType.ColumnAlias))
            {
                resultList.Add(alias, new List<IDeclaration> { TryResolveColumnAlias(alias, scope, defaultOwners, loader) });
            }
            foreach (var item in scope.DeclarationReferences)
            {
                var reference = item as ReferenceDeclaration;
                if (reference != null && IsColumnDeclaration(item.Type))
                {
                    // if reference is not a valid object name, there is the only way
                    // to resolve it. This is to find column with the same name.
                    if (!IsValidObjectName(reference.ReferenceText))
                    {
                        // An invalid name is kept as itself only when alias columns exist, so
                        // positional mapping still has an entry for it; otherwise it is dropped.
                        if (aliasesAssigned)
                            resultList.Add(reference, new List<IDeclaration> { reference });
                        continue;
                    }

                    string owner, column;
                    if (NeedExpandDeclaration(reference, out owner, out column))
                    {
                        // recognize, if the reference is column or it is table.allcolumns
                        if (string.IsNullOrEmpty(owner))
                        {
                            // just column
                            if (reference.Type == DeclarationType.Column)
                                resultList.Add(reference, new List<IDeclaration> { TryResolveColumn(reference, scope, defaultOwners, loader) });
                            // z.Tn.*
                            else if (IsAsterix(reference))
                                resultList.Add(reference, GetAllColumns(scope, defaultOwners, loader));
                        }
                        // if owner is specified and reference belongs to any table source
                        else if (!string.IsNullOrEmpty(column))
                        {
                            // Tries scope aliases, table sources and the enclosing correlated
                            // query. If none match, a placeholder reference named by the owner
                            // text is resolved in its place.
                            var foundItem = FindColumnOwner(scope, owner, defaultOwners, loader);

                            if (foundItem == null)
                            {
                                foundItem = new ReferenceDeclaration(null, reference.Type, -1, reference.Location, owner, GetReferencedType(reference));
                            }

                            // A resolved owner with no member of that name adds nothing for this
                            // reference; an owner that fails adds a null list, which
                            // SortByTextPosition turns into a null entry.
                            if (Resolve(foundItem, defaultOwners, loader))
                            {
                                var members = foundItem.Members.GetMembersByMask(DeclarationType.TableSourceMembers);
                                foreach (var member in members)
                                {
                                    if (NameConverter.Compare(member.Name, column) == 0)
                                    {
                                        resultList.Add(reference, new List<IDeclaration> { member });
                                        break;
                                    }
                                }
                            }
                            else
                                resultList.Add(reference, null);
                            
                            if (foundItem.State != ReferenceState.Resolved)
                                state = foundItem.State;
                        }
                        // if owner is specified and reference is asterix. Need find table or CTE
                        else if (reference.Type == DeclarationType.MultiColumn)
                        {
                            // With no matching owner, the multi-column reference resolves itself,
                            // and its own members supply the columns.
                            var foundItem = FindColumnOwner(scope, owner, defaultOwners, loader);
                            if (foundItem == null)
                                foundItem = reference;

                            if (Resolve(foundItem, defaultOwners, loader))
                                resultList.Add(reference, foundItem.Members.GetMembersByMask(DeclarationType.TableSourceMembers));

                            if (foundItem.State != ReferenceState.Resolved)
                                state = foundItem.State;
                        }
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// Looks up the last part of the alias's reference text (a quoted last part is allowed) as
        /// a column of the scope's table sources. For example, t.col is searched as col. The result
        /// is wrapped in a resolved column named after the alias, pointing at the column found or,
        /// failing that, at the alias itself.
        /// </summary>
        private IDeclaration TryResolveColumnAlias(ReferenceDeclaration decl, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            var nameParts = NameConverter.Split(decl.ReferenceText, allowLastQuoted: true);
            var refDecl = TryResolveColumn(nameParts[nameParts.Length - 1], scope, defaultOwners, loader);
            return new ResolvedReferenceDeclaration(decl.Name, DeclarationType.Column, decl.ImageIndex, decl.Location, refDecl ?? decl, true);
        }

        /// <summary>
        /// Only single-part names are searched. The order is: aliases declared in the scope, then
        /// table-source references that resolve and whose name matches (a bound subquery matches by
        /// its target's name). For a correlated scope, the search then moves out to the next
        /// enclosing query scope. The loop body returns at once, and allowCorrelated is false
        /// there, so at most one outer scope is searched.
        /// </summary>
        protected internal ReferenceDeclaration FindColumnOwner(ScriptScope scope, string name, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool allowCorrelated = true)
        {
            if (scope != null && NameConverter.Split(name).Length == 1)
            {
                foreach (var decl in scope.GetDeclarations(DeclarationType.Alias))
                {
                    if (NameConverter.Compare(decl.Name, name) == 0)
                        return decl as ReferenceDeclaration;
                }
                // search if reference from join
                foreach (var decl in scope.DeclarationReferences)
                {
                    if ((decl.Type & TypesTree.TableSourceTypes) != 0 && Resolve(decl, defaultOwners, loader)
                        && NameConverter.Compare(GetDeclarationName(decl), name) == 0)
                        return decl as ReferenceDeclaration;
                }
                if (allowCorrelated && ScriptScopeSearchStrategy.IsCorrelatedScope(scope))
                {
                    while (ScriptScopeSearchStrategy.IsQueryStatement(scope = ScriptScopeSearchStrategy.GetNextScope(scope)))
                        return FindColumnOwner(scope, name, defaultOwners, loader, false);
                }
            }
            return null;
        }

        /// <summary>
        /// A subquery reference that has a target is known by the target's name; any other
        /// reference is known by its own name.
        /// </summary>
        private string GetDeclarationName(IDeclarationReference decl)
        {
            var subqueryReference = decl as SubqueryReferenceDeclaration;
            return subqueryReference?.ReferencedDeclaration != null ? decl.ReferencedDeclaration.Name : decl.Name;
        }

        /// <summary>
        /// True only when the declaration has at least one Column member; columnsList holds them.
        /// </summary>
        private bool ContainsColumns(ICompositeDeclaration declaration, out IList<IDeclaration> columnsList)
        {
            return declaration.Members.TryGetMembersOfType(DeclarationType.Column, out columnsList) && columnsList.Count > 0;
        }

        /// <summary>
        /// Binds alias columns to columns by index, leaving those already resolved untouched. An
        /// index past the end binds to an empty placeholder of type None, while a null entry leaves
        /// that alias unresolved. For example, aliases (a, b, c) and columns [x, null] bind a to x,
        /// leave b as it is and bind c to the placeholder.
        /// </summary>
        private void MapColumns(IList<IDeclaration> columnAliases, IList<IDeclaration> commonList)
        {
            for (int i = 0; i < columnAliases.Count; i++)
            {
                var column = columnAliases[i] as IDeclarationReference;
                if (column != null && column.State != ReferenceState.Resolved)
                {
                    var common = (i < commonList.Count) ? commonList[i] : new Declaration(string.Empty, DeclarationType.None, -1, column.Location);
                    if (common != null)
                        column.SetReference(common, ReferenceState.Resolved, repository.Version);
                }                
            }
        }

        private IDeclaration TryResolveColumn(IDeclaration column, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            // Quotes are removed before the comparison; if no column matches, the given
            // declaration itself is returned.
            var columnName = NameConverter.ClearQuotes(column.Name);
            var delc = TryResolveColumn(columnName, scope, defaultOwners, loader);
            return delc ?? column;
        }

        /// <summary>
        /// Returns the first column, in scope order, of a table source that resolves and has a
        /// column of that name. The compare ignores case with string.Compare rather than the name
        /// converter.
        /// </summary>
        private IDeclaration TryResolveColumn(string columnName, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            foreach (var item in scope.DeclarationReferences)
            {
                if ((item.Type & TypesTree.TableSourceTypes) != 0 && Resolve(item, defaultOwners, loader))
                {
                    var reference = (ICompositeDeclaration)item;
                    foreach (var column in reference.Members.GetMembersOfType(DeclarationType.Column))
                    {
                        if (string.Compare(columnName, column.Name, true) == 0)
                            return column;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Exact equality, not a mask test, so only these two types count.
        /// </summary>
        private bool IsColumnDeclaration(BitSet type)
        {
            return type == DeclarationType.Column || type == DeclarationType.MultiColumn;
        }

        /// <summary>
        /// A name is valid only when full validation returns the same text unchanged, compared
        /// case-sensitively.
        /// </summary>
        private bool IsValidObjectName(string name)
        {
            var valid = NameConverter.Validate(name, ValidateOptions.FullValidate);
            return String.Compare(name, valid) == 0;
        }

        // name expanded if is appropriate column (with and without owner) operation
        private bool NeedExpandDeclaration(ReferenceDeclaration decl, out string owner, out string column)
        {
            owner = null;
            column = null;
            bool success = false;
            if (decl.Type == DeclarationType.Column)
            {
                string[] chain = NameConverter.Split(decl.ReferenceText);
                int end = chain != null ? chain.Length - 1 : -1;
                if (end >= 0)
                {
                    if (end > 0)
                    {
                        var tmp = new string[end];
                        Array.Copy(chain, tmp, tmp.Length);
                        owner = NameConverter.Build(tmp);
                    }
                    column = chain[end];
                    success = true;
                }
            }
            else if (decl.Type == DeclarationType.MultiColumn)
            {
                owner = decl.ReferenceText;
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Reports whether any reference in the scope is a bare asterisk, and only then fills
        /// columns with every table source's columns; otherwise columns stays null.
        /// </summary>
        protected internal bool ExtractColumns(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader, out IList<IDeclaration> columns)
        {
            columns = null;
            var containsAsterix = false;
            foreach (var item in scope.DeclarationReferences)
            {
                var reference = item as IDeclarationReference;
                containsAsterix = (reference != null) && IsAsterix(reference);
                if (containsAsterix) 
                    break;
            }

            if (containsAsterix) 
                columns = GetAllColumns(scope, defaultOwners, loader);

            return containsAsterix;
        }

        /// <summary>
        /// Gathers the table-source members of every table-source reference in scope order. A
        /// reference that does not resolve is tried through the from-list item that contains it,
        /// and sources that still fail add nothing.
        /// </summary>
        private IList<IDeclaration> GetAllColumns(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            var list = new List<IDeclaration>();
            foreach (var item in scope.DeclarationReferences)
            {
                var reference = item as ReferenceDeclaration;
                if (reference != null && (reference.Type & TypesTree.TableSourceTypes) != 0)
                {
                    if (Resolve(reference, defaultOwners, loader))
                        list.AddRange(reference.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
                    else
                    {
                        var refTableSources = GetAliasFromTableSource(scope, reference);
                        if (refTableSources != null && Resolve(refTableSources, defaultOwners, loader))
                            list.AddRange(refTableSources.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Finds the first from-list item whose table-source members include this exact reference
        /// object, and returns its first table-source reference member, or null.
        /// </summary>
        private ICompositeDeclaration GetAliasFromTableSource(ScriptScope scope, IDeclaration tableSourceReference)
        {
            var tableSources = scope.DeclarationReferences.Where(item => item.Type == DeclarationType.FromListItem);
            var tableSourceAlias = tableSources.Cast<ICompositeDeclaration>().FirstOrDefault(item => item != null && item.Members.GetMembersByMask(TypesTree.TableSourceTypes).FirstOrDefault(tableSource => tableSource == tableSourceReference) != null);
            return tableSourceAlias?.Members.GetMembersByMask(DeclarationType.TableSourceReferences).Cast<ICompositeDeclaration>().FirstOrDefault();
        }

        // asterix is a special object 'table'.*
        // we do not need it
        private bool IsAsterix(IDeclarationReference decl)
        {
            // Only an unqualified asterisk has empty reference text; a qualified one such as t.*
            // carries its owner text and returns false.
            return decl.Type == DeclarationType.MultiColumn && String.IsNullOrEmpty(decl.ReferenceText);
        }

        /// <summary>
        /// Stable-sorts the keys by text position, so keys without a span keep their order, and
        /// then flattens each key's declarations into one list. A declaration that has properties
        /// but no ScriptMoniker is cloned and given the key's TextSpan and ScriptMoniker when the
        /// key has both, so the entry points at the select-list text. Declarations that have a
        /// ScriptMoniker, or no properties, are added unchanged.
        /// </summary>
        private List<IDeclaration> SortByTextPosition(Dictionary<IDeclaration, IList<IDeclaration>> inputList)
        {
            var result = new List<IDeclaration>();
            var keys = new List<IDeclaration>(inputList.Keys);
            Algorithms.StableSortInPlace(keys, TextSpanComparerDelegate);
            foreach (var key in keys)
            {
                TextSpan keySpan = null;
                string keyScriptMoniker = null;
                if (key.Properties != null)
                {
                    if (key.Properties.IsPropertySupported("TextSpan"))
                        keySpan = key.Properties.GetProperty<TextSpan>("TextSpan");
                    if (key.Properties.IsPropertySupported("ScriptMoniker"))
                        keyScriptMoniker = key.Properties.GetProperty<string>("ScriptMoniker");
                }
                if (inputList[key] != null)
                {
                    foreach (var value in inputList[key])
                    {
                        // if no one property supported - add and jump
                        if (value.Properties == null || value.Properties.IsPropertySupported("ScriptMoniker"))
                        {
                            result.Add(value);
                            continue;
                        }
                        // ColumnProperties are copied into a new DeclarationProperties on the
                        // clone before the key's span and moniker are set on it.
                        var v = (Declaration)value.Clone();
                        if (value.Properties is ColumnProperties)
                        {
                            var p = new DeclarationProperties();
                            ((ColumnProperties)value.Properties).CopyTo(p);
                            v.Properties = p;
                        }

                        if (keySpan != null && !string.IsNullOrEmpty(keyScriptMoniker))
                        {
                            v.Properties.SetProperty<TextSpan>("TextSpan", keySpan);
                            v.Properties.SetProperty<string>("ScriptMoniker", keyScriptMoniker);
                        }
                        result.Add(v);
                    }
                }
                else
                    result.Add(null);
            }

            return result;
        }

        //inplace
        private int TextSpanComparerDelegate(IDeclaration x, IDeclaration y)
        {
            // Orders by line and then by column; for example (3,10) against (3,4) gives 6, and
            // (2,50) against (3,1) gives -1. If either side has no span, they compare as equal.
            TextSpan xSpan = GetDeclarationSpan(x);
            TextSpan ySpan = GetDeclarationSpan(y);
            if (xSpan != null && ySpan != null)
            {
                Point xStart = xSpan.Start;
                Point yStart = ySpan.Start;

                if (xStart.Y == yStart.Y)
                    return xStart.X - yStart.X;
                return xStart.Y - yStart.Y;
            }
            return 0;
        }

        private TextSpan GetDeclarationSpan(IDeclaration declaration)
        {
            // Reads properties through the concrete Declaration class and returns the TextSpan or
            // null.
            var declarationObject = (Declaration)(object)declaration;
            return (declarationObject.Properties != null && declarationObject.Properties.IsPropertySupported("TextSpan")) ? declarationObject.Properties.GetProperty<TextSpan>("TextSpan") :
                                                                     null;
        }
        
        protected void UpdateInvalidDeclarations(IRepositorySearchResult<IList<IDeclaration>> declarations, IIncompletesStorage loader)
        {
            // Merges only when there is a result, it carries incomplete info marked incomplete,
            // and a loader is given.
            if (declarations != null && declarations.IncompleteInfo != null && declarations.IncompleteInfo.IsIncomplete && loader != null)
            {
                loader.CombineIncomplete(declarations.IncompleteInfo);
            }
        }

        #endregion

        #region fill reference

        /// <summary>
        /// Lays each end node and its chain of parents over the chunks, from the last chunk
        /// backwards, setting a chunk's declaration whenever the node has one. When a chain runs
        /// out, that chunk is left unchanged and the next end takes over from the chunk before it.
        /// For example, chunks [a, b, c] with one end whose parents match b and a resolve all
        /// three. Callers must pass at least one end.
        /// </summary>
        private void FillReferences(IList<IReference> refList, IList<ResolveMatchNode> resolveNode)
        {
            int nodeIndex = 0;
            ResolveMatchNode node = resolveNode[nodeIndex++];

            for (int refIndex = refList.Count - 1; refIndex >= 0 && (node != null || nodeIndex < resolveNode.Count); --refIndex)
            {
                IReference reference = refList[refIndex];
                if (node != null && node.Declaration != null)
                    reference.SetDeclaration(node.Declaration, ReferenceState.Resolved);

                if (node != null)
                    node = node.Parent;
                else
                    node = resolveNode[nodeIndex++];
            }
        }

        /// <summary>
        /// Builds the parameters from the chunks, searches the legal scopes with a
        /// ReferenceResolveSearchStrategy, merges any incomplete info into the loader and returns
        /// the root of the match tree.
        /// </summary>
        private ResolveMatchNode GetMatchNode(IList<IReference> refList, IIncompletesStorage loader)
        {
            SearchStrategyParameters parameters = GetReferenceResolveParams(refList);
            var strategy = new ReferenceResolveSearchStrategy(Container, parameters);
            IRepositorySearchResult<ResolveMatchNode> result = repository.GetDeclarations<ResolveMatchNode>(strategy, environment.LegalScopes);
            loader.CombineIncomplete(result.IncompleteInfo);
            return result.Result;
        }

        /// <summary>
        /// A node with neither children nor a declaration matched nothing.
        /// </summary>
        private bool IsEmptyNode(ResolveMatchNode matchNode)
        {
            return matchNode == null || (matchNode.Children == null && matchNode.Declaration == null);
        }

        /// <summary>
        /// Searches with the whole chain and, while nothing matches, drops trailing chunks until
        /// the requested reference is last. For example, resolving tbl in [db, tbl, col] first
        /// tries db.tbl.col, then db.tbl. Ends with declarations are preferred over any ends.
        /// Success is read from the reference's own state afterwards.
        /// </summary>
        private bool ResolveReference(IReference reference, IIncompletesStorage loader)
        {
            IList<IReference> chunkList = ChunkToList(reference);
            ResolveMatchNode matchNode = GetMatchNode(chunkList, loader);

            while (IsEmptyNode(matchNode) && chunkList[chunkList.Count - 1] != reference)
            {
                chunkList.RemoveAt(chunkList.Count - 1);
                matchNode = GetMatchNode(chunkList, loader);
            }

            var ends = ExtractEnds(matchNode, true);
            if (ends.Count == 0)
                ends = ExtractEnds(matchNode, false);

            if (ends.Count > 0)
                FillReferences(chunkList, ends);

            return reference.State == ReferenceState.Resolved;
        }

        /// <summary>
        /// Climbs to the topmost parent, then follows Child links, so the list runs from the
        /// outermost name part to the innermost.
        /// </summary>
        private IList<IReference> ChunkToList(IReference reference)
        {
            while (reference.Parent != null)
                reference = reference.Parent;

            var refList = new List<IReference>();
            while (reference != null)
            {
                refList.Add(reference);
                reference = reference.Child;
            }
            return refList;
        }

        /// <summary>
        /// The chunk texts in chain order form the name parts given to the search.
        /// </summary>
        private List<string> GetEnteredName(IList<IReference> list)
        {
            var enteredName = new List<string>(list.Count);
            foreach (IReference item in list)
                enteredName.Add(item.Text);
            return enteredName;
        }

        /// <summary>
        /// Takes the position, default owners, script moniker and context id from the last chunk;
        /// its Location must be an IScriptLocation.
        /// </summary>
        private SearchStrategyParameters GetReferenceResolveParams(IList<IReference> refList)
        {
            IReference root = refList[refList.Count - 1];
            var enteredName = GetEnteredName(refList);

            IScriptLocation location = (IScriptLocation)root.Location;
            Point point = location.Span.Start;
            var aliasContainer = environment.GetDefaultOwners(point);
            var context = Container.Resolve<IZalbeLiaFactory>().CreateContext(root.ContextId);
            var parameters = new SearchStrategyParameters
            {
                SyntaxContext = new SyntaxContext(point, enteredName),
                Environment = environment,
                ActiveScriptMoniker = location.Moniker,
                Location = point,
                DefaultOwners = aliasContainer,
                CodeContext = context
            };

            return parameters;
        }

        /// <summary>
        /// Walks the match tree depth first. A child is added when it is a chain end (with a
        /// declaration, if validEndsOnly is set), followed by the ends under it, and it is added
        /// again when its declaration is a Variable, so a node can appear twice. A childless root
        /// with a Variable declaration yields a single null entry.
        /// </summary>
        private List<ResolveMatchNode> ExtractEnds(ResolveMatchNode rootNode, bool validEndsOnly)
        {
            var result = new List<ResolveMatchNode>(); 

            // A null root yields no ends.
            if (rootNode != null && rootNode.Children != null)
            {
                foreach (var node in rootNode.Children)
                {
                    if ((!validEndsOnly || node.Declaration != null) && node.IsChainEnd)
                        result.Add(node);

                    result.AddRange(ExtractEnds(node, validEndsOnly));

                    if (node != null && node.Declaration != null && node.Declaration.Type == DeclarationType.Variable)
                        result.Add(node);
                }
            }
            else if (rootNode != null && rootNode.Declaration != null && rootNode.Declaration.Type == DeclarationType.Variable)
                result.Add(null);

            return result;
        }
        #endregion
    }
}
