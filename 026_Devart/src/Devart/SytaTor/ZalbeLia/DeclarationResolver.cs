using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The base class for resolving declarations.
    /// </summary>
    public abstract class DeclarationResolver : IDeclarationResolver
    {
        private List<IDeclaration> resolveChain = new List<IDeclaration>();
        private IDeclarationRepository repository;
        protected IZalbeLiaEnvironmentDescriptor environment;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeclarationResolver"/> class.
        /// </summary>
        /// <param name="container">The IoC container.</param>
        /// <param name="environment">The ZalbeLia enviroment.</param>
        public DeclarationResolver(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
        {
            this.Container = container;
            this.environment = environment;
            this.NameConverter = this.Container.Resolve<ISchemaObjectNameConverter>();
            this.repository = ServiceManager.GetService<IDeclarationRepository>();
        }

        /// <summary>
        /// Gets the Ioc container.
        /// </summary>
        /// <value>The IoC container.</value>
        protected IIocContainer Container { get; private set; }

        /// <summary>
        /// Gets the name converter.
        /// </summary>
        /// <value>The name converter.</value>
        protected ISchemaObjectNameConverter NameConverter { get; private set; }

        /// <summary>
        /// Gets the point with negative initial coordinates.
        /// </summary>
        /// <value>The point with negative initial coordinates.</value>
        protected Point EmptyPoint 
        {
            get {  return new Point(-1, -1); }
        }

        /// <summary>
        /// Gets the position of the declaration.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <returns>
        /// If declaration's properties are not null and the TextSpan property is supported returns TextSpan property value; otherwise EmptyPoint.
        /// </returns>
        protected Point GetPosition(IDeclaration declaration)
        {
            if (declaration != null && declaration.Properties != null && declaration.Properties.IsPropertySupported("TextSpan")) 
                return declaration.Properties.GetProperty<TextSpan>("TextSpan").Start;

            return EmptyPoint;
        }

        /// <summary>
        /// Gets the referenced type.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <returns>The reference type.</returns>
        protected virtual BitSet GetReferencedType(IDeclarationReference declaration)
        {
            return declaration.ReferencedType;
        }

        /// <summary>
        /// Tries to resolve declaration by calling internal ResolveInternal method.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <param name="defaultOwners">The default owners.</param>
        /// <param name="force">if set to <c>true</c> tries to resolve the declaration once again.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns><c>true</c> if declaration was successfully resolved; <c>false</c> otherwise.</returns>
        public bool Resolve(IDeclaration declaration, IDefaultNameMap defaultOwners, bool force, IIncompletesStorage loader)
        {
            // The resolve chain guards against recursion: resolving a declaration can resolve its
            // owners and types, which may lead back to the same declaration. A declaration already
            // being resolved on this path returns false instead of looping.
            if (resolveChain.Contains(declaration))
                return false;

            resolveChain.Add(declaration);

            try
            {
                return ResolveInternal(declaration, defaultOwners, loader, force);
            }
            finally
            {
                // Removing in finally keeps the chain balanced even if a resolution throws, so a
                // later call for the same declaration is not wrongly treated as recursive.
                resolveChain.Remove(declaration);
            }
        }

        /// <summary>
        /// Resolves the specified reference to their declarations.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="force">if set to <c>true</c> forcibly tries to resolve the reference; therwise try resolve only unresolved references.</param>
        /// <param name="loader">The incompletes storage</param>
        /// <returns><c>true</c> if reference successfully resolves; <c>false</c> otherwise.</returns>
        public bool Resolve(IReference reference, bool force, IIncompletesStorage loader)
        {
            if (reference == null || (reference.State == ReferenceState.Resolved && !force))
                return true;

            return ResolveReference(reference, loader);
        }

        /// <summary>
        /// Tries to resolve declaration (es).
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <param name="defaultOwners">The default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns><c>true</c> if declaration was successfully resolved; <c>false</c> otherwise.</returns>
        private bool Resolve(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            return Resolve(declaration, defaultOwners, false, loader);
        }

        /// <summary>
        /// Resolves the declaration.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <param name="defaultOwners">The default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <param name="force">if set to <c>true</c> forse resolving of declarations.</param>
        /// <returns><c>true</c> if declaration was successfully resolved; <c>false</c> otherwise.</returns>
        protected virtual bool ResolveInternal(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool force)
        {
            IDeclarationReference reference;
            ITypedDeclaration typedDeclaration;

            if ((reference = declaration as IDeclarationReference) != null) 
            {
                // An unresolved reference is retried only if the repository version changed since
                // the last attempt, since the same repository state would give the same failure. A
                // resolved reference is redone only when forced.
                if (force || (reference.State != ReferenceState.Resolved && reference.RepositoryVersion != repository.Version)) 
                    return ResolveReferencedDeclaration(reference, defaultOwners, loader);

                // Without force and with an unchanged version, the cached state decides the
                // result; Incomplete and Unresolved both count as failure.
                return reference.State == ReferenceState.Resolved; 
            }
            else if ((typedDeclaration = declaration as ITypedDeclaration) != null)
            {
                if (typedDeclaration.IsResolved && !force) 
                    return true;

                return ResolveTypedDeclaration(typedDeclaration, defaultOwners, loader);
            }
            else
                if (declaration is ScriptVirtualOwner) 
                    return ResolveVirtualOwner((ScriptVirtualOwner)declaration, defaultOwners, loader);

            // Declarations that are neither references, typed declarations nor virtual owners have
            // nothing to resolve and count as resolved.
            return true;
        }

        /// <summary>
        /// Resolves the virtual owner.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="defaultOwners">The default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns><c>true</c> if virtual owner resolved; <c>false</c> otherwise.</returns>
        private bool ResolveVirtualOwner(ScriptVirtualOwner owner, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            // A virtual owner is looked up once, and only at the top level. NeedResolve is cleared
            // even when nothing is found, so a missing database is not searched for again on every
            // call.
            if (owner.Parent == null && owner.NeedResolve)
            {
                List<string> list = new List<string>();
                foreach (string legalScope in environment.LegalScopes)
                {
                    Devart.SytaTor.ILocation location = repository.GetScopeLocation(legalScope);
                    // Only legal scopes whose location is a container are searched for the
                    // database named by the owner.
                    if (location != null && location.Type == Devart.SytaTor.LocationType.Container) 
                        list.Add(legalScope);
                }

                IList<IDeclaration> list2 = FindDeclarations(new[]
                            {
                                owner.Name
                            }, EmptyPoint, list, defaultOwners, DeclarationType.Database, loader);
                if (list2 != null && list2.Count > 0)
                {
                    owner.RealDeclaration = list2[0];
                    // The first match is taken as the real database. It is cast to
                    // CompositeDeclaration, so a match of any other kind throws here.
                    owner.ResolveDefaultMembers((CompositeDeclaration)list2[0], NameConverter);
                }

                owner.NeedResolve = false;
            }

            return true;
        }

        /// <summary>
        /// Creates the find declarations strategy.
        /// </summary>
        /// <param name="enteredName">The entered name.</param>
        /// <param name="location">The location in text.</param>
        /// <param name="defaultOwners">The default owners.</param>
        /// <param name="context">The code context.</param>
        /// <param name="localOwner">The local owner.</param>
        /// <param name="needLoadMembers">if set to <c>true</c> need load members; otherwise, <c>false</c>.</param>
        /// <returns>The declaration search strategy.</returns>
        private IDeclarationSearchStrategy<IList<IDeclaration>> CreateFindDeclarationsStrategy(List<string> enteredName, Point location, IDefaultNameMap defaultOwners, CodeContext context, IDeclaration localOwner, bool needLoadMembers)
        {
            var syntaxContext = new SyntaxContext(location, enteredName);
            var parameters = new SearchStrategyParameters {SyntaxContext = syntaxContext, Environment = environment, Location = location, DefaultOwners = defaultOwners, CodeContext = context};
            var resolverSearchStrategy = new ResolverSearchStrategy(Container, this, parameters, localOwner, needLoadMembers);
            return resolverSearchStrategy;
        }

        /// <summary>
        /// Gets the declaration which is the best match the reference.
        /// </summary>
        /// <param name="declaration">The reference.</param>
        /// <param name="candidates">The candidates for the desired declaration.</param>
        /// <returns>The declaration which is the best match the reference.</returns>
        protected virtual IDeclaration GetFitDeclaration(IDeclarationReference declaration, IList<IDeclaration> candidates)
        {
            // Null or empty candidates give null. Otherwise the base rule picks the first
            // candidate, and subclasses can pick a better fit.
            if (candidates == null || candidates.Count == 0) 
                return null;

            return candidates[0];
        }


        /// <summary>
        /// Gets types of the source to search for.
        /// </summary>
        /// <param name="type">The requested type.</param>
        /// <returns>Types of the source to search for.</returns>
        protected virtual BitSet GetSourceTypes(BitSet type)
        {
            var src = DeclarationType.None;
            // Objects at database level can only be found inside a database, so the database type
            // is added to the types searched.
            if (IntersectionMasks(DeclarationType.DatabaseLevelObjects, type))
                src |= DeclarationType.Database;

            // Recurses once on the added source types, so that the sources of a database are
            // included as well. The recursion stops once no new database-level bit is added.
            if (src != DeclarationType.None)
                src |= GetSourceTypes(src);

            return type | src;
        }

        /// <summary>
        /// Gets types of the local owners.
        /// </summary>
        /// <param name="type">The requested type.</param>
        /// <returns>Types of the local owners.</returns>
        protected virtual BitSet GetLocalOwnersTypes(BitSet type)
        {
            return DeclarationType.None;
        }

        /// <summary>
        /// Determines if there is an intersection between the declarations masks.
        /// </summary>
        /// <param name="mask1">The mask1.</param>
        /// <param name="mask2">The mask2.</param>
        /// <returns><c>true</c> if there is an intersection between the declarations masks; <c>false</c> otherwise.</returns>
        protected bool IntersectionMasks(BitSet mask1, BitSet mask2)
        {
            return (mask1 & mask2) != (BitSet)0ul;
        }

        /// <summary>
        /// Finds the referenced declarations.
        /// </summary>
        /// <param name="name">The referenced name parts.</param>
        /// <param name="location">The referenced location.</param>
        /// <param name="legalScopes">The legal scopes.</param>
        /// <param name="defaultOwners">The set of default owners.</param>
        /// <param name="allowedTypes">The allowed types of declaration.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <param name="localOwner">The local owner.</param>
        /// <param name="needLoadMembers">if set to <c>true</c> need load members; otherwise, <c>false</c>.</param>
        /// <returns>List of declarations.</returns>
        protected IList<IDeclaration> FindDeclarations(string[] name, Point location, IList<string> legalScopes, IDefaultNameMap defaultOwners, BitSet allowedTypes, IIncompletesStorage loader, IDeclaration localOwner = null, bool needLoadMembers = false)
        {
            var nameList = new List<string>(name);
            BitSet sourceTypes = GetSourceTypes(allowedTypes);
            BitSet localOwnersTypes = GetLocalOwnersTypes(allowedTypes);
            var context = new CodeContext(string.Empty, allowedTypes, sourceTypes, localOwnersTypes);
            IDeclarationSearchStrategy<IList<IDeclaration>> strategy = CreateFindDeclarationsStrategy(nameList, location, defaultOwners, context, localOwner, needLoadMembers);
            IRepositorySearchResult<IList<IDeclaration>> result = repository.GetDeclarations(strategy, legalScopes);
            IList<IDeclaration> resultList = new List<IDeclaration>();
            
            if (result != null && result.Result.Count > 0) 
            {
                foreach (IDeclaration decl in result.Result) 
                {
                    // Each candidate is resolved before it is returned. One that fails or is
                    // already on the resolve chain is dropped from the result.
                    if (Resolve(decl, defaultOwners, false, loader))
                        resultList.Add(decl);
                }
            }

            // Runs even when nothing was found, so that incomplete repository info from the search
            // still reaches the loader.
            UpdateInvalidDeclarations(result, loader);
            return resultList;
        }

        /// <summary>
        /// Fills the reference with references to actual declaration.
        /// </summary>
        /// <param name="declaration">The reference.</param>
        /// <param name="defaultOwners">The map of default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns><c>true</c> if reference successfully resolved else <c>false</c>.</returns>
        protected bool FillReference(IDeclarationReference declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            // An alias whose members are already filled but which points to no declaration counts
            // as resolved as it stands, with a null target. This keeps an alias with its own
            // member list, such as one over a derived table, from being searched for by name.
            if (declaration.Type == DeclarationType.Alias)
            {
                var compositeDeclaration = declaration as ICompositeDeclaration;
                if (compositeDeclaration != null && !compositeDeclaration.Members.IsEmpty && declaration.ReferencedDeclaration == null)
                    return SetReferencedDeclaration(null, declaration, ReferenceState.Resolved);
            }
            
            // An Incomplete reference that already has a target is finished again from that
            // target, which copies the members again, instead of searching by name.
            if (declaration.State == ReferenceState.Incomplete && declaration.ReferencedDeclaration != null)
                return SetReferencedDeclaration(declaration.ReferencedDeclaration, declaration);

            string[] referenceText = NameConverter.Split(declaration.ReferenceText);
            
            if (referenceText != null)
            {
                Point location = GetPosition(declaration);
                // Members are loaded only for full-name references, because only those copy
                // members from the target.
                IList<IDeclaration> refs = FindDeclarations(referenceText, location, environment.LegalScopes, defaultOwners, declaration.ReferencedType, loader, null, declaration.Kind == ReferenceKind.FullName);
                int count = refs.Count;

                if (count == 1) 
                    return SetReferencedDeclaration(refs[0], declaration);
                else if (count > 1) 
                {
                    // With several matches the choice goes to GetFitDeclaration. If it returns
                    // null, the reference falls through and stays unresolved.
                    IDeclaration declaration2 = GetFitDeclaration(declaration, refs);
                    
                    if (declaration2 != null) 
                        return SetReferencedDeclaration(declaration2, declaration);
                }
            }

            //set reference for unresolved ref
            declaration.SetReference(declaration.ReferencedDeclaration, declaration.State, repository.Version);
            return false;
        }

        private bool SetReferencedDeclaration(IDeclaration source, IDeclarationReference target)
        {
            var state = ReferenceState.Resolved;
            // A full-name reference takes a copy of its target's members. If the target still
            // needs its members loaded, the reference is marked Incomplete and counts as not
            // resolved, so it is filled again later.
            if (target.Kind == ReferenceKind.FullName)
            {
                CopyMembers(source, target);
                if (source.NeedLoadMembers())
                    state = ReferenceState.Incomplete;
            }

            return SetReferencedDeclaration(source, target, state);
        }

        private bool SetReferencedDeclaration(IDeclaration source, IDeclarationReference target, ReferenceState state)
        {
            target.SetReference(source, state, repository.Version);
            // Only the Resolved state counts as success; Incomplete returns false although the
            // target is set.
            return state == ReferenceState.Resolved;
        }

        /// <summary>
        /// Clones the specified declaration.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <returns>The clone of the declaration.</returns>
        protected virtual IDeclaration CloneDeclaration(IDeclaration declaration)
        {
            return (IDeclaration)declaration.Clone();
        }

        /// <summary>
        /// Copies the members of the specified declaration to the target declaration.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        protected virtual void CopyMembers(IDeclaration source, IDeclaration target)
        {
            var compositeDeclaration = GetSourceToCopyMembers(source);
            var compositeDeclaration2 = target as ICompositeDeclaration;
            IList<IDeclaration> members2 = null;

            if (compositeDeclaration != null && compositeDeclaration2 != null)
            {
                // Reads the source members under their SyncRoot lock, so another thread cannot
                // change them while they are copied.
                lock (compositeDeclaration.Members.SyncRoot)
                {
                    if (!compositeDeclaration.Members.IsEmpty)
                    {
                        foreach (var keyValuePair3 in compositeDeclaration.Members)
                        {
                            // Copies only member types the target lacks; columns the target already
                            // holds are mapped below. Other types the target has are left alone, so
                            // existing target members are never overwritten or duplicated.
                            if (keyValuePair3.Key == DeclarationType.Column || compositeDeclaration2.Members.IsEmpty || !compositeDeclaration2.Members.TryGetMembersOfType(keyValuePair3.Key, out members2))
                            {
                                // When the target already holds columns, such as aliases from a
                                // column list, those columns are bound to the source columns by
                                // position instead of having clones added.
                                if (keyValuePair3.Key == DeclarationType.Column && ContainsColumns(compositeDeclaration2, out members2))
                                {
                                    MapColumns(members2, keyValuePair3.Value);
                                }
                                else
                                {
                                    foreach (IDeclaration declaration in keyValuePair3.Value)
                                    {
                                        // Members are cloned, so the target never shares
                                        // declaration objects with the repository source.
                                        compositeDeclaration2.Members.Add(CloneDeclaration(declaration));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private ICompositeDeclaration GetSourceToCopyMembers(IDeclaration source)
        {
            if (source != null)
            {
                // For a variable or parameter, the members come from its resolved type, as with a
                // table-typed variable. Without a resolved type, the declaration itself is used if
                // it is composite.
                if (source.Type == DeclarationType.Variable || source.Type == DeclarationType.Parameter)
                {
                    ITypedDeclaration typedDeclaration = source as ITypedDeclaration;
                    if (typedDeclaration != null && typedDeclaration.TypeDeclaration != null)
                        return typedDeclaration.TypeDeclaration as ICompositeDeclaration;
                }
            }

            return source as ICompositeDeclaration;
        }

        /// <summary>
        /// Gets the local owner of the specified declaration.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <returns>The local owner of the specified declaration.</returns>
        protected virtual IDeclaration GetLocalOwner(IDeclaration declaration)
        {
            return null;
        }

        /// <summary>
        /// Resolves the typed declaration.
        /// </summary>
        /// <param name="typedDeclaration">The declaration.</param>
        /// <param name="defaultOwners">The default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns><c>true</c> if declaration successfully resolved; <c>false</c> otherwise.</returns>
        protected virtual bool ResolveTypedDeclaration(ITypedDeclaration typedDeclaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            // Declarations that don't need resolving succeed at once. Otherwise the first
            // declaration found for the data type name becomes the type, and none found means
            // failure.
            if (typedDeclaration.NeedResolve)
            {
                string[] dataTypeInfo = NameConverter.Split(typedDeclaration.DataTypeInfo.GetSearchName());
                Point position = GetPosition(typedDeclaration);
                IDeclaration localOwner = GetLocalOwner(typedDeclaration);
                IList<IDeclaration> declarations = FindDeclarations(dataTypeInfo, position, environment.LegalScopes, defaultOwners, typedDeclaration.DataTypeInfo.GetSearchTypes(), loader, localOwner);
                if (declarations != null && declarations.Count > 0)
                {
                    typedDeclaration.TypeDeclaration = declarations[0];
                    return true;
                }

                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Resolves the referenced declaration.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <param name="defaultOwners">The default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns><c>true</c> if reference successfully resolved; <c>false</c> otherwise.</returns>
        private bool ResolveReferencedDeclaration(IDeclarationReference declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            var subqueryDeclaration = declaration as SubqueryReferenceDeclaration;
            if (subqueryDeclaration == null)
                return FillReference(declaration, defaultOwners, loader);
            
            return ResolveSubquery(subqueryDeclaration, defaultOwners, loader);
        }
        
        /// <summary>
        /// Resolves the subquery.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <param name="defaultOwners">The default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns><c>true</c> if subquery was successfully resolved; <c>false</c> otherwise.</returns>
        private bool ResolveSubquery(SubqueryReferenceDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            // For a set operator such as UNION, the columns come from the first query only,
            // matching how SQL names the columns of a union.
            var subquery = (ScriptScope)declaration.ReferencedScope;
            if (subquery == null)
                return false;

            // If the first child scope is not a ScriptScope, the cast gives null and the lookups
            // below throw.
            if (subquery.Type.HasFlag(ScriptScopeType.SetOperator) && subquery.Scopes.Count > 0)
                subquery = subquery.Scopes[0] as ScriptScope;

            // The map is keyed by each source declaration in the subquery's select list and holds
            // the columns it expands to. It is later ordered by text position to give the
            // subquery's column order.
            Dictionary<IDeclaration, IList<IDeclaration>> map = new Dictionary<IDeclaration, IList<IDeclaration>>();

            IList<IDeclaration> columnAliases = null;
            // True when the subquery reference already has columns from a column list, as in
            // "(...) AS t(a, b)". Those then get bound by position instead of the members being
            // rebuilt.
            bool containsColumns = this.ContainsColumns(declaration, out columnAliases);

            foreach (ReferenceDeclaration columnAlias in subquery.GetDeclarations(DeclarationType.ColumnAlias))
            {
                // Each column alias becomes a column wrapping the resolved source column, or the
                // alias itself when the source isn't found.
                map.Add(columnAlias, new List<IDeclaration>()
                {
                    this.TryResolveColumnAlias(columnAlias, subquery, defaultOwners, loader)
                });
            }

            foreach (IDeclaration subDeclaration in subquery.DeclarationReferences)
            {
                var decl = subDeclaration as ReferenceDeclaration;

                if (decl == null || !IsColumnDeclaration(subDeclaration.Type))
                    continue;

                bool isValidObjectName = IsValidObjectName(decl.ReferenceText);

                // An expression or otherwise invalid name can't be looked up. It keeps its place
                // only when it will be bound by position to a declared column list, so that the
                // later positions stay aligned.
                if (!isValidObjectName)
                {
                    if (containsColumns)
                        map.Add(decl, new List<IDeclaration>() {decl});

                    continue;
                }
                
                string owner;
                string column;
                bool needExpandDecl = NeedExpandDeclaration(decl, out owner, out column);

                if (needExpandDecl)
                {
                    // An unqualified name is resolved against the subquery's own sources, and a
                    // bare asterisk expands to all their columns.
                    if (String.IsNullOrEmpty(owner))
                    {
                        if (decl.Type == DeclarationType.Column)
                        {
                            /* Case
                            SELECT c1 FROM (SELECT COLUMN_NAME AS c1 FROM tb1 AS x)tb1
                            */
                            map.Add(subDeclaration, new List<IDeclaration>() { TryResolveColumn(subDeclaration, subquery, defaultOwners, loader)});
                        }
                        else if (IsAsterix(decl))
                        {
                            map.Add(subDeclaration, GetAllColumns(subquery, defaultOwners, loader));
                        }

                        continue;
                    }
                    if (!String.IsNullOrEmpty(column))
                    {
                        // A qualified column first looks for an alias or source in the subquery.
                        // Failing that, a temporary reference to the owner name is resolved
                        // through the repository.
                        var ownerDecl = FindColumnOwner(subquery, owner, defaultOwners, loader);
                        if (ownerDecl == null)
                            ownerDecl = new ReferenceDeclaration(null, decl.Type, -1, decl.Location, owner, GetReferencedType(decl));

                        if (Resolve(ownerDecl, defaultOwners, loader))
                        {
                            // Takes only the first member whose name matches the column part. If
                            // nothing matches, the column is left out of the map.
                            foreach (IDeclaration subMemeber in ((CompositeDeclaration)ownerDecl).Members.GetMembersByMask(DeclarationType.TableSourceMembers))
                            {
                                if (NameConverter.Compare(subMemeber.Name, column, false) == 0)
                                {
                                    map.Add(subDeclaration, new List<IDeclaration>() { subMemeber });
                                    break;
                                }
                            }
                        }
                        else
                            map.Add(subDeclaration, null);

                        continue;
                    }
                    if (decl.Type == DeclarationType.MultiColumn)
                    {
                        /*

                        WITH xxx(1, 2)
                        select yyy from (select * from xxx)tb1
                        
                        */
                        IDeclaration multiColumnOwner = FindColumnOwner(subquery, owner, defaultOwners, loader);
                        // A "t.*" with no source in the subquery is resolved as a reference in
                        // itself.
                        if (multiColumnOwner == null)
                            multiColumnOwner = decl;

                        if (Resolve(multiColumnOwner, defaultOwners, loader))
                        {
                            map.Add(subDeclaration, ((CompositeDeclaration)multiColumnOwner).Members.GetMembersByMask(DeclarationType.TableSourceMembers));
                        }
                    }
                }
            }

            bool success = false;
            // Sorting by text position restores select-list order, which positional column binding
            // depends on, since a dictionary gives no order.
            IList<IDeclaration> sortedColumns = SortByTextPosition(map);
            if (containsColumns)
            {
                /*

                SELECT xxx
                FROM (SELECT * FROM tb1) c_1

                or

                SELECT xxx
                FROM (SELECT *, 123 AS Column_1 FROM tb1) c_1

                */
                MapColumns(columnAliases, sortedColumns);
                success = true;
            }
            else if (map.Count > 0)
            {
                /*
                SELECT xxx
                FROM (SELECT COLUMN_NAME AS xxx FROM m) c_1

                or

                SELECT xxx
                FROM (SELECT * FROM m) c_1

                or

                SELECT xxx
                FROM (SELECT COALESCE(COLUMN_NAME, SIN(2)) AS xxx FROM tb1)c_1

                or

                WITH xxx(1, 2)
                select yyy from (select * from xxx)tb1

                or
                
                SELECT xxx
                FROM (SELECT COLUMN_NAME = (CASE COLUMN_NAME WHEN 123 THEN 1 ELSE a END) 
                FROM (SELECT 1 As COLUMN_NAME UNION SELECT 2 As COLUMN_NAME, 'a' FROM Table1) xxx)c_1
                */
                declaration.Members.Clear();
                // The same source declaration can show up more than once, as through two
                // asterisks. Each is added only once, and null placeholders are skipped.
                HashSet<IDeclaration> added = new HashSet<IDeclaration>();
                foreach (IDeclaration subquerySource in sortedColumns)
                {
                    if (subquerySource != null 
                        && added.Contains(subquerySource) == false)
                    {
                        declaration.Members.Add((IDeclaration)subquerySource.Clone());
                        added.Add(subquerySource);
                    }
                }
                
                IList<IDeclaration> subqueryColumns;
                // Columns kept by the reference are bound by position to the sorted list, which
                // still includes placeholders.
                if (this.ContainsColumns(declaration, out subqueryColumns))
                    this.MapColumns(subqueryColumns, sortedColumns);

                success = true;
            }

            // The subquery is Resolved only if it has members and none of them is an unresolved
            // reference. The state and repository version are written even when success is false.
            ReferenceState state = declaration.Members.IsEmpty ? ReferenceState.Unresolved : ReferenceState.Resolved;
            foreach (var pair in declaration.Members)
            {
                foreach (var columnsSource in pair.Value)
                {
                    var reference = columnsSource as IDeclarationReference;
                    if (reference != null && reference.State != ReferenceState.Resolved)
                    {
                        state = ReferenceState.Unresolved;
                        break;
                    }
                }
            }
            declaration.SetReference(null, state, repository.Version);

            return success;
        }

        /// <summary>
        /// Tries to resolve the column alias.
        /// </summary>
        /// <param name="decl">The column alias.</param>
        /// <param name="scope">The subquery scope.</param>
        /// <param name="defaultOwners">The map of default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns>The declaration of resolved column alias or source column else the column alias declaration.</returns>
        private IDeclaration TryResolveColumnAlias(ReferenceDeclaration decl, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            // The last part of the alias text is taken as the column name, as "c" in "x.c".
            var splitedName = this.NameConverter.Split(decl.ReferenceText, true);
            IDeclaration resolvedColumn = this.TryResolveColumn(splitedName[splitedName.Length - 1], scope, defaultOwners, loader);

            return new ResolvedReferenceDeclaration(decl.Name, DeclarationType.Column, decl.ImageIndex, decl.Location, resolvedColumn ?? decl, true);
        }

        /// <summary>
        /// Finds the owner of the column.
        /// </summary>
        /// <param name="scope">The script scope.</param>
        /// <param name="name">The declaration name.</param>
        /// <param name="defaultOwners">The map of default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <param name="allowCorrelated">if set to <c>true</c> allow correlated.</param>
        /// <returns>An owner of the column or null if the owner not found.</returns>
        internal protected ReferenceDeclaration FindColumnOwner(ScriptScope scope, string name, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool allowCorrelated = true)
        {
            // Only a single-part name can be an alias or table source in this scope. Aliases are
            // checked before table sources, so an alias hides a table of the same name.
            if (scope != null && NameConverter.Split(name).Length == 1)
            {
                foreach (IDeclaration aliasDeclaration in scope.GetDeclarations(DeclarationType.Alias))
                {
                    if (NameConverter.Compare(aliasDeclaration.Name, name) == 0)
                        return aliasDeclaration as ReferenceDeclaration;
                }

                foreach (IDeclarationReference reference in scope.DeclarationReferences)
                {
                    if ((reference.Type & DeclarationType.TableSource) != (BitSet)0ul && 
                        Resolve(reference, defaultOwners, loader) && 
                        NameConverter.Compare(GetDeclarationName(reference), name) == 0)
                    {
                        return reference as ReferenceDeclaration;
                    }
                }

                // A correlated subquery may also name owners from the enclosing query. Only one
                // level up is searched, since allowCorrelated is false in the recursive call, and
                // the loop returns on its first pass.
                if (allowCorrelated && ScriptScopeSearchStrategy.IsCorrelatedScope(scope))
                {
                    while (ScriptScopeSearchStrategy.IsQueryStatement(scope = ScriptScopeSearchStrategy.GetNextScope(scope)))
                        return FindColumnOwner(scope, name, defaultOwners, loader, false);
                }
            }

            return null;
        }

        private string GetDeclarationName(IDeclarationReference decl)
        {
            // A subquery reference has no target declaration and is matched by its own name. Any
            // other reference must already be resolved, or ReferencedDeclaration is null and this
            // throws.
            if (!(decl is SubqueryReferenceDeclaration))
                return decl.ReferencedDeclaration.Name;

            return decl.Name;
        }

        /// <summary>
        /// Determines whether the specified declaration contains columns.
        /// </summary>
        /// <param name="declaration">The declaration of composite type.</param>
        /// <param name="columnsList">The list of columns.</param>
        /// <returns><c>true</c> if specified declaration contains columns; otherwise, <c>false</c>.</returns>
        private bool ContainsColumns(ICompositeDeclaration declaration, out IList<IDeclaration> columnsList)
        {
            // An empty column list counts as no columns.
            return declaration.Members.TryGetMembersOfType(DeclarationType.Column, out columnsList) && columnsList.Count > 0;
        }
        
        /// <summary>
        /// Maps the column aliases.
        /// </summary>
        /// <param name="columnAliases">The column aliases.</param>
        /// <param name="commonList">The list of column.</param>
        private void MapColumns(IList<IDeclaration> columnAliases, IList<IDeclaration> commonList)
        {
            for (int i = 0; i < columnAliases.Count; i++)
            {
                var refDecl = columnAliases[i] as IDeclarationReference;
                if (refDecl != null && refDecl.State != ReferenceState.Resolved)
                {
                    // IF we have case
                    //SELECT * FROM(SELECT c1 FROM tbl1)a
                    //PLEASE don't delete this code because here is the case
                    //"SELECT * FROM (select value from tbl1) a left JOIN tbl2"

                    IDeclaration decl = commonList.Count > i ? commonList[i] : new Declaration(string.Empty, DeclarationType.None, -1, refDecl.Location); //not error but without declaration

                    if (decl != null)
                        refDecl.SetReference(decl, ReferenceState.Resolved, repository.Version);
                }
            }
        }

        /// <summary>
        /// Tries to resolve the IDeclaration.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="defaultOwners">The map of default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns>A declaration which is the result of the resolving the column or null if the column not found.</returns>
        private IDeclaration TryResolveColumn(IDeclaration column, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            // Quotes are cleared before the lookup. The original column is returned if no match is
            // found.
            return TryResolveColumn(NameConverter.ClearQuotes(column.Name), scope, defaultOwners, loader) ?? column;
        }

        /// <summary>
        /// Tries to resolve the column of the specified scope.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="defaultOwners">The map of default owners.</param>
        /// <param name="loader">The incompletes storage.</param>
        /// <returns>A declaration that is a result of the resolving the column or null if the column not found.</returns>
        private IDeclaration TryResolveColumn(string columnName, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            foreach (IDeclarationReference reference in scope.DeclarationReferences)
            {
                if ((reference.Type & DeclarationType.TableSource) != (BitSet)0ul && Resolve(reference, defaultOwners, loader))
                {
                    foreach (IDeclaration declaration in ((ICompositeDeclaration)reference).Members.GetMembersOfType(DeclarationType.Column))
                    {
                        // This lookup is case-insensitive and culture-aware. It does not use
                        // NameConverter, unlike the other name comparisons.
                        if (String.Compare(columnName, declaration.Name, true) == 0)
                            return declaration;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Determines if the type is the type of the column declaration.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns><c>true</c> if type is the type of the column declaration; otherwise, <c>false</c>.</returns>
        private bool IsColumnDeclaration(BitSet type)
        {
            return type == DeclarationType.Column || type == DeclarationType.MultiColumn;
        }

        private bool IsValidObjectName(string name)
        {
            string validate = NameConverter.Validate(name, ValidateOptions.IgnoreQuotedParts);
            // A name is valid only if validating it changes nothing, using an ordinal
            // case-sensitive comparison. Expressions and names that need quoting fail this check.
            return String.Compare(name, validate, false) == 0;
        }

        private bool NeedExpandDeclaration(ReferenceDeclaration decl, out string owner, out string column)
        {
            owner = null;
            column = null;

            bool expand = false;

            if (decl.Type == DeclarationType.Column)
            {
                string[] splited = NameConverter.Split(decl.ReferenceText);
                // For "a.b.c", size is 2, the owner is built from "a.b" and the column is "c". A
                // single part gives a null owner, and a null split means no expansion.
                int size = splited == null ? -1 : splited.Length - 1;
                if (size >= 0)
                {
                    if (size > 0)
                    {
                        string[] splitedOwner = new string[size];
                        Array.Copy(splited, splitedOwner, splitedOwner.Length);
                        owner = NameConverter.Build(splitedOwner);
                    }
                    column = splited[size];
                    expand = true;
                }
            }
            else if (decl.Type == DeclarationType.MultiColumn)
            {
                // For a multi-column, the reference text as a whole is the owner, as "t" in "t.*".
                // It is empty for a bare asterisk.
                owner = decl.ReferenceText;
                expand = true;
            }

            return expand; 
        }

        internal protected bool ExtractColumns(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader, out IList<IDeclaration> columns)
        {
            columns = null;
            bool hasAsterisk = false;
            foreach (IDeclarationReference decl in scope.DeclarationReferences)
            {
                var reference = decl as IDeclarationReference;
                // The flag is overwritten for each reference, so the break is what keeps it true
                // once an asterisk is found.
                hasAsterisk = reference != null && IsAsterix(reference);
                if (hasAsterisk)
                    break;
            }

            if (hasAsterisk)
                columns = GetAllColumns(scope, defaultOwners, loader);
            
            return hasAsterisk;
        }

        private IList<IDeclaration> GetAllColumns(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            List<IDeclaration> columns = new List<IDeclaration>();
            foreach (IDeclarationReference decl in scope.DeclarationReferences)
            {
                var reference = decl as ReferenceDeclaration;

                // Only table sources that resolve contribute columns. All their table-source
                // members are added in source order.
                if (reference == null
                    || (reference.Type & DeclarationType.TableSource) == (BitSet)0ul
                    || Resolve(reference, defaultOwners, loader) == false)
                {
                    continue;
                }

                //add all columns from this table or subquery

                columns.AddRange(reference.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
            }

            return columns;
        }

        private bool IsAsterix(IDeclarationReference decl)
        {
            // A bare "*" is a multi-column with empty reference text, while "t.*" has an owner in
            // its text.
            return decl.Type == DeclarationType.MultiColumn && String.IsNullOrEmpty(decl.ReferenceText);
        }

        /// <summary>
        /// Sorts the declarations by text position.
        /// </summary>
        /// <param name="inputList">The list of declarations.</param>
        /// <returns>A list of sorted declarations.</returns>
        private IList<IDeclaration> SortByTextPosition(Dictionary<IDeclaration, IList<IDeclaration>> inputList)
        {
            IList<IDeclaration> retList = new List<IDeclaration>();
            IList<IDeclaration> sortedDeclarations = new List<IDeclaration>(inputList.Keys);

            // A stable sort keeps keys without a text span in their original order, since the
            // comparer calls them equal.
            Wintellect.PowerCollections.Algorithms.StableSortInPlace(sortedDeclarations, TextSpanComparerDelegate);

            foreach (IDeclaration subDeclaration in sortedDeclarations)
            {
                TextSpan declarationSpan = null;
                string scriptMoniker = null;
                if (subDeclaration.Properties != null)
                {
                    if (subDeclaration.Properties.IsPropertySupported("TextSpan"))
                        declarationSpan = subDeclaration.Properties.GetProperty<TextSpan>("TextSpan");

                    if (subDeclaration.Properties.IsPropertySupported("ScriptMoniker"))
                        scriptMoniker = subDeclaration.Properties.GetProperty<string>("ScriptMoniker");
                }

                if (inputList[subDeclaration] != null)
                {
                    foreach (IDeclaration primaryDeclaration in inputList[subDeclaration])
                    {
                        // Declarations from a script, or without properties, are used as they are.
                        // Repository ones are cloned and given the subquery item's span and
                        // moniker, so navigation goes to the select-list position.
                        if (primaryDeclaration.Properties == null || primaryDeclaration.Properties.IsPropertySupported("ScriptMoniker"))
                        {
                            retList.Add(primaryDeclaration);
                        }
                        else
                        {
                            var newDecl = (Declaration)primaryDeclaration.Clone();
                            // Column properties are copied into plain DeclarationProperties, which
                            // can take the TextSpan and ScriptMoniker set below.
                            if (primaryDeclaration.Properties is ColumnProperties)
                            {
                                var properties = new DeclarationProperties();
                                ((ColumnProperties)primaryDeclaration.Properties).CopyTo(properties);
                                newDecl.Properties = properties;
                            }

                            if (declarationSpan != null && !String.IsNullOrEmpty(scriptMoniker))
                            {
                                newDecl.Properties.SetProperty("TextSpan", declarationSpan);
                                newDecl.Properties.SetProperty("ScriptMoniker", scriptMoniker);
                            }
                            retList.Add(newDecl);
                        }
                    }
                }
                else
                    retList.Add(null);
            }

            return retList;
        }

        /// <summary>
        /// Compares two declarations by their text position.
        /// </summary>
        /// <param name="x">First, compared declaration.</param>
        /// <param name="y">Second, compared declaration.</param>
        /// <returns>An integer that specifies a relationship.</returns>
        private int TextSpanComparerDelegate(IDeclaration x, IDeclaration y)
        {
            TextSpan xspan = this.GetDeclarationSpan(x);
            TextSpan yspan = this.GetDeclarationSpan(y);
            // A declaration without a span compares equal to everything. The stable sort then
            // leaves its order unchanged.
            if (yspan == null || xspan == null)
                return 0;

            Point xstart = xspan.Start;
            Point ystart = yspan.Start;
            //First compare the Y coordinate of the two positions.
            if (xstart.Y == ystart.Y)
            {
                //Second compare the X coordinate of the two positions.
                return xstart.X - ystart.X;
            }

            return xstart.Y - ystart.Y;
        }

        private TextSpan GetDeclarationSpan(IDeclaration declaration)
        {
            // A hard cast: any IDeclaration here must be a Declaration, or this throws.
            var memberValue = (Declaration)declaration;
            if (memberValue.Properties == null || !memberValue.Properties.IsPropertySupported("TextSpan"))
                return null;

            return memberValue.Properties.GetProperty<TextSpan>("TextSpan");
        }

        /// <summary>
        /// Sets the incomplete flag for the specified declations list.
        /// </summary> 
        /// <param name="declarations">The list of declarations.</param>
        /// <param name="loader">The incompletes storage.</param>
        protected void UpdateInvalidDeclarations(Devart.SytaTor.DeclarationRepository.IRepositorySearchResult<IList<IDeclaration>> declarations, IIncompletesStorage loader)
        {
            // Only incomplete results are merged into the loader, and a null loader is allowed.
            if (declarations != null && declarations.IncompleteInfo != null && declarations.IncompleteInfo.IsIncomplete && loader != null)
                loader.CombineIncomplete(declarations.IncompleteInfo);
        }

        private void FillReferences(IList<IReference> refList, IList<ResolveMatchNode> resolveNode)
        {
            // The chain of nodes is walked from each end node up through its parents, setting
            // references from right to left. When a chain runs out, the next end is taken. For
            // "a.b.c", the end node resolves "c", its parent resolves "b", and so on.
            int resolveNodeIndex = 0;
            ResolveMatchNode resolveToken = resolveNode[resolveNodeIndex++];
            for (int refIndex = refList.Count - 1; refIndex >= 0 && (resolveToken != null || resolveNodeIndex < resolveNode.Count); refIndex--)
            {
                IReference reference = refList[refIndex];
                if (resolveToken != null && resolveToken.Declaration != null)
                    reference.SetDeclaration(resolveToken.Declaration, ReferenceState.Resolved);

                if (resolveToken != null)
                    resolveToken = resolveToken.Parent;
                else
                    resolveToken = resolveNode[resolveNodeIndex++];
            }
        }

        private ResolveMatchNode GetMatchNode(IList<IReference> refList, IIncompletesStorage loader)
        {
            SearchStrategyParameters parameters = GetReferenceResolveParams(refList);
            IDeclarationSearchStrategy<ResolveMatchNode> strategy = new ReferenceResolveSearchStrategy(Container, parameters);
            var repositorySearchResult = repository.GetDeclarations(strategy, environment.LegalScopes);
            // Unlike UpdateInvalidDeclarations, this calls the loader without a null check, so the
            // loader must not be null here.
            loader.CombineIncomplete(repositorySearchResult.IncompleteInfo);
            return repositorySearchResult.Result;
        }

        private bool IsEmptyNode(ResolveMatchNode matchNode)
        {
            return matchNode == null || (matchNode.Children == null && matchNode.Declaration == null);
        }

        private bool ResolveReference(IReference reference, IIncompletesStorage loader)
        {
            IList<IReference> referenceList = this.ChunkToList(reference);
            ResolveMatchNode matchNode = GetMatchNode(referenceList, loader);
            // When the full chain finds nothing, the rightmost parts are dropped one by one until
            // something matches or the requested reference is the last part. For "a.b.c" with "b"
            // requested, "a.b.c" is tried first, then "a.b".
            while (IsEmptyNode(matchNode) && referenceList[referenceList.Count - 1] != reference)
            {
                referenceList.RemoveAt(referenceList.Count - 1);
                matchNode = GetMatchNode(referenceList, loader);
            }

            // Ends with a declaration are preferred. Only if there are none are unresolved ends
            // used, so the prefix still gets set.
            List<ResolveMatchNode> ends = this.ExtractEnds(matchNode, true);
            if (ends.Count == 0)
                ends = ExtractEnds(matchNode, false);

            if (ends.Count > 0)
                this.FillReferences(referenceList, ends);

            return reference.State == ReferenceState.Resolved;
        }

        /// <summary>
        /// An utility method to transform chunks to the list
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <returns>A list of references.</returns>
        private IList<IReference> ChunkToList(IReference reference)
        {
            // Goes to the leftmost part, so the list always holds the whole chain in text order,
            // whichever part was passed in.
            while (reference.Parent != null)
                reference = reference.Parent;

            List<IReference> references = new List<IReference>();
            while (reference != null)
            {
                references.Add(reference);
                reference = reference.Child;
            }

            return references;
        }

        /// <summary>
        /// An utility method. Retrieves strings representation to the list of the references.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>Strings representation to the list of the references.</returns>
        private List<string> GetEnteredName(IList<IReference> list)
        {
            // Builds the entered name from the chain's text parts in order, left to right, as a
            // SyntaxContext expects.
            List<string> lst = new List<string>(list.Count);

            foreach (IReference reference in list)
            {
                lst.Add(reference.Text);
            }
            return lst;
        }

        /// <summary>
        /// Get search parameters for reference tree resolution. Every chunk has navigation reference
        /// (and important, ID to get location where it is).
        /// The rightmost chunk from a chain is returned (to get list of chunks you need to have
        /// them ordered right to left).
        /// All other chunks get their parent element (like 'a' in 'a.b.c'; or 'b.c' does not use parameters
        /// of 'c') and it offers current script (all navigation chunks have affixed scripts).
        /// </summary>
        /// <param name="refList">The list of references</param>
        /// <returns>Search parameters for reference tree resolution</returns>
        private SearchStrategyParameters GetReferenceResolveParams(IList<IReference> refList)
        {
            // The rightmost part supplies the location, context and script, since the search is
            // done from the end of the chain.
            var reference = refList[refList.Count - 1];
            var enteredName = GetEnteredName(refList);
            var la = ((IScriptLocation)reference.Location);
            var location = la.Span.Start;

            var defaultOwners = this.environment.GetDefaultOwners(location);
            var context = Container.Resolve<IZalbeLiaFactory>().CreateContext(reference.ContextId);

            var syntaxContext = new SyntaxContext(location, enteredName);

            SearchStrategyParameters parameters = new SearchStrategyParameters
            {
                SyntaxContext = syntaxContext,
                Environment = environment,
                ActiveScriptMoniker = la.Moniker,
                Location = location,
                DefaultOwners = defaultOwners,
                CodeContext = context
            };
            return parameters;
        }

        private List<ResolveMatchNode> ExtractEnds(ResolveMatchNode rootNode, bool validEndsOnly)
        {
            List<ResolveMatchNode> ends = new List<ResolveMatchNode>();
            if (rootNode != null && rootNode.Children != null)
            {
                foreach (ResolveMatchNode childNode in rootNode.Children)
                {
                    // An end is a node marked as a chain end; with validEndsOnly, it must also
                    // have a declaration. Children are always searched.
                    if ((!validEndsOnly || childNode.Declaration != null) && childNode.IsChainEnd)
                    {
                        //add valid end
                        ends.Add(childNode);
                    }

                    //process children in any case because we need to extract invalid ends from children
                    ends.AddRange(ExtractEnds(childNode, validEndsOnly));

                    // A variable node is added as an end even when it is not a chain end, since
                    // members of a typed variable may come after it.
                    if (childNode != null && childNode.Declaration != null && childNode.Declaration.Type == DeclarationType.Variable)
                        ends.Add(childNode);
                }
            }
            else if (rootNode != null && rootNode.Declaration != null && rootNode.Declaration.Type == DeclarationType.Variable)
                ends.Add(null);

            return ends;
        }
    }
}
