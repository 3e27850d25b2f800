/*
 * Resolves script declarations against a declaration repository by linking references, typed
 * variables and virtual owners to the declarations their names point at. Resolve guards against
 * re-entry and dispatches through ResolveInternal by declaration kind. Each branch ends in
 * FindDeclarations, which queries the repository with a search strategy and recursively resolves
 * every candidate before keeping it. Subquery references are resolved by collecting the columns of
 * the inner select list in text order and mapping them by position onto the subquery's column
 * members. A separate path resolves dotted IReference chains by matching the whole chain and
 * writing the matched declarations back from its tail.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Subclasses change behaviour through the virtual hooks for source types, local owners,
  /// candidate choice, type lookup and member copying; the base versions return the first candidate
  /// or add nothing.
  /// </summary>
  public abstract class DeclarationResolver : IDeclarationResolver
  {
    /// <summary>
    /// Supplies the legal scopes and default owners that the searches below use.
    /// </summary>
    protected IZalbeLiaEnvironmentDescriptor environment;
    /// <summary>
    /// Declarations currently being resolved by this instance; Resolve adds and removes entries
    /// around each call, so a cyclic reference chain ends with false instead of recursing without
    /// end.
    /// </summary>
    private readonly List<IDeclaration> resolveChain = new List<IDeclaration>();
    /// <summary>
    /// Taken from ServiceManager rather than the container; its Version is stamped on every
    /// reference this class sets.
    /// </summary>
    private readonly IDeclarationRepository repository;

    public DeclarationResolver(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
    {
      Container = container;
      this.environment = environment;
      // Used throughout to split, build, validate and compare object names.
      NameConverter = container.Resolve<ISchemaObjectNameConverter>();
      repository = ServiceManager.GetService<IDeclarationRepository>();
    }

    protected IIocContainer Container { get; private set; }

    protected ISchemaObjectNameConverter NameConverter { get; private set; }

    /// <summary>
    /// Sentinel meaning "no position", returned by GetPosition and used for searches not tied to a
    /// text location.
    /// </summary>
    protected Point EmptyPoint
    {
      get { return new Point(-1, -1); }
    }

    /// <summary>
    /// Returns the start of the declaration's TextSpan property; a null declaration, null
    /// properties or an unsupported TextSpan give EmptyPoint.
    /// </summary>
    protected Point GetPosition(IDeclaration declaration)
    {
      if (declaration != null && declaration.Properties != null && declaration.Properties.IsPropertySupported("TextSpan"))
      {
        var span = declaration.Properties.GetProperty<TextSpan>("TextSpan");
        return span.Start;  
      }
      return EmptyPoint;
    }

    /// <summary>
    /// Hook for subclasses; the base returns the type mask stored on the reference.
    /// </summary>
    protected virtual BitSet GetReferencedType(IDeclarationReference declaration)
    {
      return declaration.ReferencedType;
    }

    /// <summary>
    /// A declaration already on the chain returns false at once, so callers treat it as unresolved.
    /// The finally block removes the entry even when ResolveInternal throws, so later calls are not
    /// blocked by a stale entry.
    /// </summary>
    public bool Resolve(IDeclaration declaration, IDefaultNameMap defaultOwners, bool force, IIncompletesStorage loader)
    {
      if (resolveChain.Contains(declaration))
        return false;
      try
      {
        resolveChain.Add(declaration);
        return ResolveInternal(declaration, defaultOwners, loader, force);
      }
      finally
      {
        resolveChain.Remove(declaration);
      }
    }

    /// <summary>
    /// A null reference counts as resolved, and an already resolved one is skipped unless force is
    /// set.
    /// </summary>
    public bool Resolve(IReference reference, bool force, IIncompletesStorage loader)
    {
      if (reference == null || reference.State == ReferenceState.Resolved && !force)
        return true;
      return ResolveReference(reference, loader);
    }

    /// <summary>
    /// Non-forcing shorthand used by the subquery and column helpers.
    /// </summary>
    private bool Resolve(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      return Resolve(declaration, defaultOwners, false, loader);
    }

    /// <summary>
    /// The order of the type tests matters: a declaration that is both a reference and typed goes
    /// down the reference branch only. Kinds matched by no branch need no work and count as
    /// resolved.
    /// </summary>
    protected virtual bool ResolveInternal(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool force)
    {
      var referenceDecl = declaration as IDeclarationReference;
      if (referenceDecl != null)
      {
        // An unresolved reference is looked up again only if the repository version differs from
        // the one stamped at its last attempt, so a failed lookup is not repeated until the
        // repository changes; otherwise the current state is reported.
        if (force || (referenceDecl.State != ReferenceState.Resolved && referenceDecl.RepositoryVersion != repository.Version))
          return ResolveReferencedDeclaration(referenceDecl, defaultOwners, loader);
        return referenceDecl.State == ReferenceState.Resolved;
      }
      var typedDecl = declaration as ITypedDeclaration;
      if (typedDecl != null)
      {
        if (typedDecl.IsResolved && !force)
          return true;
        return ResolveTypedDeclaration(typedDecl, defaultOwners, loader);
      }
      var virtualOwner = declaration as ScriptVirtualOwner;
      if (virtualOwner != null)
        return ResolveVirtualOwner(virtualOwner, defaultOwners, loader);
      return true;
    }

    /// <summary>
    /// Only a top-level owner still flagged NeedResolve is searched, as a Database, within the
    /// legal scopes whose location is a file. The first match becomes RealDeclaration and supplies
    /// default members; NeedResolve is cleared even when nothing matched, so the lookup runs once,
    /// and the method returns true in every case.
    /// </summary>
    private bool ResolveVirtualOwner(ScriptVirtualOwner owner, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      if (owner.Parent == null && owner.NeedResolve)
      {
        var scopes = new List<string>();
        foreach (var scope in environment.LegalScopes)
        {
          var location = repository.GetScopeLocation(scope);
          if (location != null && location.Type == LocationType.File)
            scopes.Add(scope);

        }
        var decls = FindDeclarations(new[] { owner.Name }, EmptyPoint, scopes, defaultOwners, DeclarationType.Database, loader);
        if (decls != null && decls.Count > 0)
        {
          owner.RealDeclaration = decls[0];
          // The first match is cast to CompositeDeclaration to read its members.
          owner.ResolveDefaultMembers((CompositeDeclaration)decls[0], NameConverter);
        }
        owner.NeedResolve = false;
      }
      return true;
    }

    /// <summary>
    /// Packs the entered name parts and location into a syntax context and hands this resolver to
    /// the strategy, so the repository search can call back into it.
    /// </summary>
    private IDeclarationSearchStrategy<IList<IDeclaration>> CreateFindDeclarationsStrategy(List<string> enteredName, Point location, IDefaultNameMap defaultOwners, CodeContext context, IDeclaration localOwner, bool needLoadMembers)
    {
      var syntaxContext = new SyntaxContext(location, enteredName);
      var param = new SearchStrategyParameters
      {
        SyntaxContext = syntaxContext,
        Environment = environment,
        Location = location,
        DefaultOwners = defaultOwners,
        CodeContext = context
      };
      return new ResolverSearchStrategy(Container, this, param, localOwner, needLoadMembers);
    }

    /// <summary>
    /// Base choice among several candidates is simply the first; null or empty input yields null,
    /// which FillReference treats as no match.
    /// </summary>
    protected virtual IDeclaration GetFitDeclaration(IDeclarationReference declaration, IList<IDeclaration> candidates)
    {
      if (candidates == null || candidates.Count == 0)
        return null;
      return candidates[0];
    }

    /// <summary>
    /// When the type mask shares a bit with DatabaseLevelObjects, Database is added as a source
    /// type and the added bits are expanded again by the recursive call; the result always keeps
    /// the original bits. For a table-only mask the result is the table bits plus Database and
    /// whatever the recursion adds.
    /// </summary>
    protected virtual BitSet GetSourceTypes(BitSet type)
    {
      BitSet sourceType = DeclarationType.None;
      if (IntersectionMasks(DeclarationType.DatabaseLevelObjects, type))
        sourceType |= DeclarationType.Database;
      
      if(sourceType != DeclarationType.None)
        sourceType |= GetSourceTypes(sourceType);

      return type | sourceType;
    }

    /// <summary>
    /// No local owner types by default; subclasses widen this to search inside a local owner.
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
      return (mask1 & mask2) != BitSet.Zero;
    }

    /// <summary>
    /// Builds a CodeContext from the allowed, source and local-owner type masks, searches the legal
    /// scopes, and keeps only candidates that themselves resolve without force. The result is never
    /// null: no hits give an empty list.
    /// </summary>
    protected IList<IDeclaration> FindDeclarations(string[] name, Point location, IList<string> legalScopes, IDefaultNameMap defaultOwners, BitSet allowedTypes, IIncompletesStorage loader, IDeclaration localOwner = null, bool needLoadMembers = false)
    {
      var enteredNames = new List<string>(name);
      var sourceTypes = GetSourceTypes(allowedTypes);
      var localOwnerTypes = GetLocalOwnersTypes(allowedTypes);
      var context = new CodeContext(string.Empty, allowedTypes, sourceTypes, localOwnerTypes);
      
      var strategy = CreateFindDeclarationsStrategy(enteredNames, location, defaultOwners, context, localOwner, needLoadMembers);
      var searchResult = repository.GetDeclarations(strategy, legalScopes);
      IList<IDeclaration> result = new List<IDeclaration>();
      if (searchResult != null && searchResult.Result.Count > 0)
      {
        foreach (var decl in searchResult.Result)
        {
          // A candidate already on the resolve chain returns false here and is dropped, which cuts
          // self-referencing searches.
          if (Resolve(decl, defaultOwners, false, loader))
            result.Add(decl);
        }
      }
      // Incomplete-search info is merged into the loader even when nothing was found.
      UpdateInvalidDeclarations(searchResult, loader);
      return result;
    }

    /// <summary>
    /// An alias that already owns members but has no target is complete on its own and is marked
    /// resolved with a null target. An Incomplete reference with a target retries the target
    /// assignment to finish member loading. Otherwise the reference text is searched; inheritance
    /// references ask the search to load members.
    /// </summary>
    protected bool FillReference(IDeclarationReference declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      if (declaration.Type == DeclarationType.Alias)
      {
        var compDecl = declaration as ICompositeDeclaration;
        if (compDecl != null && !compDecl.Members.IsEmpty && declaration.ReferencedDeclaration == null)
          return SetReferencedDeclaration(null, declaration, ReferenceState.Resolved);
      }
      if (declaration.State == ReferenceState.Incomplete && declaration.ReferencedDeclaration != null)
        return SetReferencedDeclaration(declaration.ReferencedDeclaration, declaration, loader);

      var reference = NameConverter.Split(declaration.ReferenceText);
      if (reference != null)
      {
        var location = GetPosition(declaration);
        var result = FindDeclarations(reference, location, environment.LegalScopes, defaultOwners, declaration.ReferencedType, loader, needLoadMembers: declaration.Kind == ReferenceKind.Inheritance);
        var candidatesCount = result.Count;
        // One candidate is taken as is; several go through GetFitDeclaration, and a null pick
        // falls through to the failure path.
        if (candidatesCount == 1)
          return SetReferencedDeclaration(result[0], declaration, loader);
        if (candidatesCount > 1)
        {
          var fitDecl = GetFitDeclaration(declaration, result);
          if(fitDecl != null)
             return SetReferencedDeclaration(fitDecl, declaration, loader); 
        }
      }
      // On failure the existing target and state are kept but stamped with the current repository
      // version, so ResolveInternal will not retry until that version changes.
      declaration.SetReference(declaration.ReferencedDeclaration, declaration.State, repository.Version);
      return false;
    }    

    /// <summary>
    /// Inheritance references receive a copy of the source's members. If the source still needs its
    /// members loaded, the state becomes Incomplete and a MembersReloaded update for the member
    /// load mask is queued on the loader, so this returns false and FillReference retries through
    /// its Incomplete branch later.
    /// </summary>
    private bool SetReferencedDeclaration(IDeclaration source, IDeclarationReference target, IIncompletesStorage loader)
    {
      var state = ReferenceState.Resolved;
      if (target.Kind == ReferenceKind.Inheritance)
      {
         CopyMembers(source, target);
         if (source.NeedLoadMembers())
         {
            state = ReferenceState.Incomplete;           
            if (source is ICompositeDeclaration && loader != null)
               loader.AddUpdateInfo(source.GetUpdateInfo(DeclarationUpdateReason.MembersReloaded, ((ICompositeDeclaration)source).Members.LoadUpMask));                        
         }         
      }
      return SetReferencedDeclaration(source, target, state);
    }

    /// <summary>
    /// Returns true only for Resolved, so Incomplete and other states report failure to callers.
    /// </summary>
    private bool SetReferencedDeclaration(IDeclaration source, IDeclarationReference target, ReferenceState state)
    {
      target.SetReference(source, state, repository.Version);
      return state == ReferenceState.Resolved;
    }    
   
    /// <summary>
    /// Member copying clones each member through this method again, so nested members are cloned to
    /// any depth.
    /// </summary>
    protected virtual IDeclaration CloneDeclaration(IDeclaration declaration)
    {
      var clone = (Declaration) declaration.Clone();
      CopyMembers(declaration, clone);
      return clone;
    }

    /// <summary>
    /// For each member group of the source, Column groups are always processed, other groups only
    /// when the target has none of that type. Source columns are mapped by position onto the
    /// target's existing columns if it has any, otherwise cloned into the target. The source member
    /// collection stays locked while it is enumerated.
    /// </summary>
    protected virtual void CopyMembers(IDeclaration source, IDeclaration target)
    {
      ICompositeDeclaration sourceDecl = GetSourceToCopyMembers(source);
      var targetComposite = target as ICompositeDeclaration;
      IList<IDeclaration> targetMembers = null;
      if (sourceDecl != null && targetComposite != null)
      {
        lock (sourceDecl.Members.SyncRoot)
        {
          if (!sourceDecl.Members.IsEmpty)
          {
            foreach (var item in sourceDecl.Members)
            {
              if (item.Key == DeclarationType.Column || targetComposite.Members.IsEmpty || !targetComposite.Members.TryGetMembersOfType(item.Key, out targetMembers))
              {
                if (item.Key == DeclarationType.Column && ContainsColumns(targetComposite, out targetMembers))
                  MapColumns(targetMembers, item.Value);
                else
                {
                  foreach (var member in item.Value)
                  {
                    targetComposite.Members.Add(CloneDeclaration(member));
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// A variable or parameter gives the members of its resolved type when that type declaration
    /// exists; in that case a non-composite type yields null. Any other source is used directly
    /// when it is composite, and null otherwise.
    /// </summary>
    private ICompositeDeclaration GetSourceToCopyMembers(IDeclaration source)
    {
      if (source != null)
      {
        if (source.Type == DeclarationType.Variable || source.Type == DeclarationType.Parameter)
        {
          var typedDecl = source as ITypedDeclaration;
          if (typedDecl != null && typedDecl.TypeDeclaration != null)
            return typedDecl.TypeDeclaration as ICompositeDeclaration;
        }          
      }
      return source as ICompositeDeclaration;
    }

    /// <summary>
    /// No local owner by default, so type searches are not narrowed to an enclosing declaration.
    /// </summary>
    protected virtual IDeclaration GetLocalOwner(IDeclaration declaration)
    {
      return null;
    }

    /// <summary>
    /// Declarations that do not need resolving count as resolved. Otherwise the data type's search
    /// name and search types drive the lookup, and the first match becomes TypeDeclaration; no
    /// match returns false and leaves TypeDeclaration unchanged.
    /// </summary>
    protected virtual bool ResolveTypedDeclaration(ITypedDeclaration typedDeclaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      if (typedDeclaration.NeedResolve)
      {
        var dataTypeParts = NameConverter.Split(typedDeclaration.DataTypeInfo.GetSearchName());
        var location = GetPosition(typedDeclaration);
        var localOwner = GetLocalOwner(typedDeclaration);
        var searchResult = FindDeclarations(dataTypeParts, location, environment.LegalScopes, defaultOwners, typedDeclaration.DataTypeInfo.GetSearchTypes(), loader, localOwner);
        if (searchResult != null && searchResult.Count > 0)
        {
          typedDeclaration.TypeDeclaration = searchResult[0];
          return true;
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Subquery references are resolved from their inner scope; all other references are looked up
    /// by name.
    /// </summary>
    private bool ResolveReferencedDeclaration(IDeclarationReference declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      var subQuery = declaration as SubqueryReferenceDeclaration;
      if (subQuery == null)
        return FillReference(declaration, defaultOwners, loader);
      return ResolveSubquery(subQuery, defaultOwners, loader);
    }

    /// <summary>
    /// aliasMapping keys are select-list entries and values are the columns each entry stands for.
    /// After sorting by text position the values form one ordered column list. If the subquery
    /// already declares columns and is not Incomplete, that list is mapped onto them by position;
    /// otherwise the members are rebuilt from it. It returns true whenever a mapping was made, even
    /// if the final state is Undefined.
    /// </summary>
    private bool ResolveSubquery(SubqueryReferenceDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      var scope = (ScriptScope)declaration.ReferencedScope;
      // Starts as Resolved and takes the state of any column owner that fails to resolve.
      var aliasState = ReferenceState.Resolved;
      if (scope == null)
        return false;
     
      // For a union only the first branch's select list defines the subquery's columns.
      if(scope.Type.HasFlag(ScriptScopeType.Union) && scope.Scopes.Count > 0)
        scope = scope.Scopes[0] as ScriptScope;

      var aliasMapping = new Dictionary<IDeclaration, IList<IDeclaration>>();
      IList<IDeclaration> declColumns = null;
      var declContainsColumns = ContainsColumns(declaration, out declColumns);

      // Each column alias maps to a single entry, either its resolved column or a wrapper around
      // the alias itself.
      foreach (ReferenceDeclaration colAlias in scope.GetDeclarations(DeclarationType.ColumnAlias))
      {
        aliasMapping.Add(colAlias, new List<IDeclaration> { TryResolveColumnAlias(colAlias, scope, defaultOwners, loader) });
      }

      foreach (var item in scope.DeclarationReferences)
      {
        var decl = item as ReferenceDeclaration;
        // Exact type checks, so only plain Column and MultiColumn entries are considered here.
        if(decl == null || !IsColumnDeclaration(item.Type))
          continue;

        // A name that Validate would change cannot be looked up; such an entry maps to itself, and
        // only when the subquery declares columns it can be mapped onto.
        if (!IsValidObjectName(decl.ReferenceText))
        {
          if (declContainsColumns)
            aliasMapping.Add(decl, new List<IDeclaration> { decl });
        }
        else
        {
          string owner;
          string column;
          if (NeedExpandDeclaration(decl, out owner, out column))
          {
            // An unqualified column is searched in the scope's table sources, and an empty
            // multi-column, the bare asterisk, expands to every column in the scope.
            if (string.IsNullOrEmpty(owner))
            {
              if (decl.Type == DeclarationType.Column)
                aliasMapping.Add(decl, new List<IDeclaration> { TryResolveColumn(decl, scope, defaultOwners, loader) });
              else if (IsAsterix(decl))
                aliasMapping.Add(decl, GetAllColumns(scope, defaultOwners, loader));
            }
            else if (!string.IsNullOrEmpty(column))
            {
              // A qualified column looks up its owner among aliases and table sources; when none
              // is found, a temporary reference built from the owner text is resolved instead. The
              // first table-source member whose name compares equal to the column is taken.
              var columnOwner = FindColumnOwner(scope, owner, defaultOwners, loader);
              if (columnOwner == null)
              {
                columnOwner = new ReferenceDeclaration(null, decl.Type, -1, decl.Location, owner, GetReferencedType(decl));
              }
              if (Resolve(columnOwner, defaultOwners, loader))
              {
                foreach (var member in columnOwner.Members.GetMembersByMask(DeclarationType.TableSourceMembers))
                {
                  if (NameConverter.Compare(member.Name, column, false) == 0)
                  {
                    aliasMapping.Add(decl, new List<IDeclaration>{member});
                    break;
                  }
                }
              }
              else
              {
                // A null value keeps this entry's slot, so later columns keep their positions in
                // the flattened list.
                aliasMapping.Add(decl, null);
              }
              if (columnOwner.State != ReferenceState.Resolved)
                aliasState = columnOwner.State;
            }
            else if (decl.Type == DeclarationType.MultiColumn)
            {
              // An owner-qualified asterisk expands to all table-source members of the owner, or
              // of the multi-column declaration itself when no owner is found.
              var declToResolve = FindColumnOwner(scope, owner, defaultOwners, loader) ?? decl;
              if (Resolve(declToResolve, defaultOwners, loader))
              {
                aliasMapping.Add(decl, declToResolve.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
              }
              if (declToResolve.State != ReferenceState.Resolved)
                aliasState = declToResolve.State;              
            }
          }
        }
      }

      var res = false;      
      var resultList = SortByTextPosition(aliasMapping);
      // Existing column declarations are kept and only mapped; an Incomplete subquery has its
      // members rebuilt.
      if (declContainsColumns && declaration.State != ReferenceState.Incomplete)
      {
        MapColumns(declColumns, resultList);
        res = true;
      }
      else
      {
        if (aliasMapping.Count > 0)
        {
          declaration.Members.Clear();
          // Tracks items already added, so the same source column selected twice becomes a single
          // member.
          var registeredCols = new HashSet<IDeclaration>();
          foreach (var item in resultList)
          {
            if (item != null && !registeredCols.Contains(item))
            {
              declaration.Members.Add((IDeclaration) item.Clone());
              registeredCols.Add(item);
            }
          }
          // Rebuilt column members that are still references are mapped by position onto the same
          // ordered list.
          if (ContainsColumns(declaration, out declColumns))
            MapColumns(declColumns, resultList);
          res = true;
        }
      }

      // The subquery counts as Undefined when it ends up with no members or when any member
      // reference is unresolved.
      if (declaration.Members.IsEmpty)
      {
        aliasState = ReferenceState.Undefined;
      }
      else
      {
        foreach (var dataItem in declaration.Members)
        {
          foreach (var decl in dataItem.Value)
          {
            var reference = decl as IDeclarationReference;
            if (reference != null && reference.State != ReferenceState.Resolved)
            {
              aliasState = ReferenceState.Undefined;
              break;
            }
          }
        }        
      }
      // A subquery reference keeps no single target; only its state and repository version are
      // recorded.
      declaration.SetReference(null, aliasState, repository.Version);
      return res;           
    }

    /// <summary>
    /// The last part of the alias's reference text is taken as a column name; the result, or the
    /// alias itself when no column matches, is wrapped as a resolved Column named after the alias.
    /// </summary>
    private IDeclaration TryResolveColumnAlias(ReferenceDeclaration decl, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      var colNameParts = NameConverter.Split(decl.ReferenceText, true);
      var als = TryResolveColumn(colNameParts[colNameParts.Length - 1], scope, defaultOwners, loader);
      return new ResolvedReferenceDeclaration(decl.Name, DeclarationType.Column, decl.ImageIndex, decl.Location, als ?? decl, true);
    }

    /// <summary>
    /// Only single-part names are searched: aliases first, then table sources that resolve and
    /// whose name matches. For a correlated scope the next enclosing query scope is searched once
    /// with correlation disabled, so the lookup reaches at most one level outward.
    /// </summary>
    protected internal ReferenceDeclaration FindColumnOwner(ScriptScope scope, string name, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool allowCorrelated = true)
    {
      if (scope != null && NameConverter.Split(name).Length == 1)
      {
        foreach (var alias in scope.GetDeclarations(DeclarationType.Alias))
        {
          if (NameConverter.Compare(alias.Name, name) == 0)
            return alias as ReferenceDeclaration;
        }
        foreach (var item in scope.DeclarationReferences)
        {
          if ((item.Type & DeclarationType.TableSource) != BitSet.Zero)
          {
            if (Resolve(item, defaultOwners, loader) && NameConverter.Compare(GetDeclarationName(item), name) == 0)
            {
              return item as ReferenceDeclaration;
            }
          }
        }
        if (allowCorrelated && ScriptScopeSearchStrategy.IsCorrelatedScope(scope))
        {
          while (ScriptScopeSearchStrategy.IsQueryStatement(scope = ScriptScopeSearchStrategy.GetNextScope(scope)))
          {
            return FindColumnOwner(scope, name, defaultOwners, loader, false);
          }
        }
      }

      return null;
    }

    /// <summary>
    /// A subquery is named by itself; other table sources by their target, which FindColumnOwner
    /// resolves before calling this.
    /// </summary>
    private string GetDeclarationName(IDeclarationReference decl)
    {
      if(decl is SubqueryReferenceDeclaration)
        return decl.Name; 

      return decl.ReferencedDeclaration.Name;
    }
        
    /// <summary>
    /// True only when a Column group exists and holds at least one member.
    /// </summary>
    private bool ContainsColumns(ICompositeDeclaration declaration, out IList<IDeclaration> columnsList)
    {
      return declaration.Members.TryGetMembersOfType(DeclarationType.Column, out columnsList) && columnsList.Count > 0;
    }

    /// <summary>
    /// The i-th unresolved alias gets the i-th list entry. Past the end of the list a new empty
    /// declaration is used, so with three aliases and two columns the third still becomes Resolved;
    /// a null entry leaves its alias untouched.
    /// </summary>
    private void MapColumns(IList<IDeclaration> columnAliases, IList<IDeclaration> commonList)
    {
      for (int i = 0; i < columnAliases.Count; i++)
      {
        var targetDecl = columnAliases[i] as IDeclarationReference;
        if (targetDecl != null && targetDecl.State != ReferenceState.Resolved)
        {
          var sourceDecl = i >= commonList.Count ? new Declaration(string.Empty, DeclarationType.None, -1, targetDecl.Location) : commonList[i];
          if (sourceDecl != null)
            targetDecl.SetReference(sourceDecl, ReferenceState.Resolved, repository.Version);
        }
      }
    }
    
    /// <summary>
    /// Quotes are stripped before the lookup, and the column itself is returned when no table
    /// source owns that name.
    /// </summary>
    private IDeclaration TryResolveColumn(IDeclaration column, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      return TryResolveColumn(NameConverter.ClearQuotes(column.Name), scope, defaultOwners, loader) ?? column;
    }

    /// <summary>
    /// Table sources are tried in reference order and the first one that resolves with a
    /// case-insensitive column match wins.
    /// </summary>
    private IDeclaration TryResolveColumn(string columnName, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      foreach (var item in scope.DeclarationReferences)
      {
        if (((item.Type & DeclarationType.TableSource) != BitSet.Zero) && Resolve(item, defaultOwners, loader))
        {
          foreach (var member in ((ICompositeDeclaration)item).Members.GetMembersOfType(DeclarationType.Column))
          {
            if (string.Compare(columnName, member.Name, true) == 0)
              return member;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Exact equality, so a mask that combines either type with other bits does not count.
    /// </summary>
    private bool IsColumnDeclaration(BitSet type)
    {
      return type == DeclarationType.Column || type == DeclarationType.MultiColumn;
    }

    /// <summary>
    /// A name counts as valid when Validate returns it unchanged.
    /// </summary>
    private bool IsValidObjectName(string name)
    {
      var newName = NameConverter.Validate(name);
      return String.Compare(name, newName) == 0;
    }

    /// <summary>
    /// For a Column the last name part is the column and the earlier parts are rebuilt into the
    /// owner, so "s.t.c" gives owner from "s" and "t" and column "c", while a single part leaves
    /// the owner null. For a MultiColumn the whole text is the owner and the column stays null. Any
    /// other type, or a Column whose name does not split, returns false.
    /// </summary>
    private bool NeedExpandDeclaration(ReferenceDeclaration decl, out string owner, out string column)
    {
      owner = null;
      column = null;
      bool needExpand = false;            
      if (decl.Type == DeclarationType.Column)
      {
        var parts = NameConverter.Split(decl.ReferenceText);
        int columnIndex = parts != null ? parts.Length - 1 : -1;
        if (columnIndex >= 0)
        {
          if (columnIndex > 0)
          {
            var ownerParts = new string[columnIndex];
            Array.Copy(parts, ownerParts, ownerParts.Length);
            owner = NameConverter.Build(ownerParts);
          }
          column = parts[columnIndex];
          needExpand = true;
        }
      }
      else if (decl.Type == DeclarationType.MultiColumn)
      {
        owner = decl.ReferenceText;
        needExpand = true;
      }
      return needExpand;
    }

    /// <summary>
    /// The scan stops at the first bare asterisk among the scope's references; only then are all
    /// scope columns gathered, and otherwise columns stays null.
    /// </summary>
    protected internal bool ExtractColumns(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader, out IList<IDeclaration> columns)
    {
      columns = null;
      bool res = false;
      foreach (var decl in scope.DeclarationReferences)
      {
        res = decl as IDeclarationReference != null && IsAsterix((IDeclarationReference) decl);
        if (res)
           break;
      }
      if (res)
        columns = GetAllColumns(scope, defaultOwners, loader);
      return res;
    }

    /// <summary>
    /// Gathers table-source members in reference order; a table source that fails to resolve falls
    /// back to the alias of its FROM item, and one with neither contributes nothing.
    /// </summary>
    private IList<IDeclaration> GetAllColumns(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
    {
      var columns = new List<IDeclaration>();
      foreach (var item in scope.DeclarationReferences)
      {
        var decl = item as ReferenceDeclaration;
        if (decl != null && (decl.Type & DeclarationType.TableSource) != BitSet.Zero)
        {
          if (Resolve(decl, defaultOwners, loader))
            columns.AddRange(decl.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
          else
          {
            var alias = GetAliasFromTableSource(scope, decl);
            if (alias != null && Resolve(alias, defaultOwners, loader))
              columns.AddRange(alias.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
          }
        }
      }
      return columns;
    }

    /// <summary>
    /// Finds the FROM item whose table-source members contain this exact reference object and
    /// returns the first table-source reference of that item.
    /// </summary>
    private ICompositeDeclaration GetAliasFromTableSource(ScriptScope scope, IDeclaration tableSourceReference)
    {
      var tableSourceNode = scope.DeclarationReferences
        .Where(item => item.Type == DeclarationType.FromListItem)
        .Cast<ICompositeDeclaration>()
        .FirstOrDefault(item => (item != null ? item.Members.GetMembersByMask(DeclarationType.TableSource).FirstOrDefault(tableSource => tableSource == tableSourceReference) : null) != null);
      if (tableSourceNode == null)
        return null;
      return tableSourceNode.Members.GetMembersByMask(DeclarationType.TableSourceReferences).Cast<ICompositeDeclaration>().FirstOrDefault();
    }

    /// <summary>
    /// A multi-column with empty reference text is the bare asterisk.
    /// </summary>
    private bool IsAsterix(IDeclarationReference decl)
    {
      return decl.Type == DeclarationType.MultiColumn && string.IsNullOrEmpty(decl.ReferenceText);
    }

    /// <summary>
    /// Keys are stably sorted by text position and their values flattened in that order. Items
    /// without a script moniker are cloned, with column properties copied into plain
    /// DeclarationProperties, and stamped with the key's span and moniker when both exist. A null
    /// value adds one null entry to hold the position.
    /// </summary>
    private IList<IDeclaration> SortByTextPosition(Dictionary<IDeclaration, IList<IDeclaration>> inputList)
    {
      var resultList = new List<IDeclaration>();    
      var keyList = new List<IDeclaration>(inputList.Keys);
      Algorithms.StableSortInPlace(keyList, TextSpanComparerDelegate);
      foreach (var decl in keyList)
      {
        TextSpan declSpan = null;
        string declMoniker = null;
        if (decl.Properties != null)
        {
          if (decl.Properties.IsPropertySupported("TextSpan"))
            declSpan = decl.Properties.GetProperty<TextSpan>("TextSpan");
          if(decl.Properties.IsPropertySupported("ScriptMoniker"))
            declMoniker = decl.Properties.GetProperty<string>("ScriptMoniker");
        }
         
        if (inputList[decl] != null)
        {
          foreach (var item in inputList[decl])
          {
            if (item.Properties == null || item.Properties.IsPropertySupported("ScriptMoniker"))
              resultList.Add(item);
            else
            {
              var newItem = (Declaration) item.Clone();
              if (item.Properties is ColumnProperties)
              {
                var props = new DeclarationProperties();
                ((ColumnProperties)item.Properties).CopyTo(props);
                newItem.Properties = props;
              }
              if (declSpan != null && !string.IsNullOrEmpty(declMoniker))
              {
                newItem.Properties.SetProperty("TextSpan", declSpan);
                newItem.Properties.SetProperty("ScriptMoniker", declMoniker);
              }              
              resultList.Add(newItem);
            }              
          }
        }
        else
          resultList.Add(null);
      }
      return resultList;
    }

    /// <summary>
    /// Orders by start line, then by column; if either side lacks a span the pair compares equal.
    /// </summary>
    private int TextSpanComparerDelegate(IDeclaration x, IDeclaration y)
    {
      var thisSpan = GetDeclarationSpan(x);
      var otherSpan = GetDeclarationSpan(y);      
      if (thisSpan != null && otherSpan != null)
      {
        Point thisPoint = thisSpan.Start;
        Point otherPoint = otherSpan.Start;
        if (thisPoint.Y == otherPoint.Y)
          return thisPoint.X - otherPoint.X;

        return thisPoint.Y - otherPoint.Y;
      }
      return 0;
    }

    /// <summary>
    /// The declaration is cast to Declaration; a missing or unsupported TextSpan gives null.
    /// </summary>
    private TextSpan GetDeclarationSpan(IDeclaration declaration)
    {
      var decl = (Declaration) declaration;
      if (decl.Properties == null || !decl.Properties.IsPropertySupported("TextSpan"))
        return null;         
      return decl.Properties.GetProperty<TextSpan>("TextSpan");
    }

    /// <summary>
    /// Merges only when the search reported incomplete info and a loader was supplied.
    /// </summary>
    protected void UpdateInvalidDeclarations(IRepositorySearchResult<IList<IDeclaration>> declarations, IIncompletesStorage loader)
    {
      if (declarations != null && declarations.IncompleteInfo != null && 
          declarations.IncompleteInfo.IsIncomplete && loader != null)        
          loader.CombineIncomplete(declarations.IncompleteInfo);
    }            

    #region Reference resolve
    /// <summary>
    /// Walks the references from the chain's last part backwards, assigning each the declaration of
    /// the current match node and stepping to that node's parent, so one node path covers the chain
    /// from tail to head. A null node consumes one position without assigning it, after which the
    /// next end node is taken.
    /// </summary>
    private void FillReferences(IList<IReference> refList, IList<ResolveMatchNode> resolveNode)
    {
      var idx = 0;
      var next = resolveNode[idx++];
      for (var i = refList.Count - 1; i >= 0 && (next != null || idx < resolveNode.Count); i--)
      {
        var current = refList[i];
        if (next != null && next.Declaration != null)
          current.SetDeclaration(next.Declaration, ReferenceState.Resolved);
        if (next != null)
          next = next.Parent;
        else
          next = resolveNode[idx++];
      }
    }
    
    /// <summary>
    /// Searches with parameters built from the whole chain and merges the incomplete info into the
    /// loader on every call.
    /// </summary>
    private ResolveMatchNode GetMatchNode(IList<IReference> refList, IIncompletesStorage loader)
    {
      var param = GetReferenceResolveParams(refList);
            
      var strategy = new ReferenceResolveSearchStrategy(Container, param);
      var searchResult = repository.GetDeclarations(strategy, environment.LegalScopes);
      loader.CombineIncomplete(searchResult.IncompleteInfo);
      return searchResult.Result;
    }

    /// <summary>
    /// A node counts as empty when it is null or has neither children nor a declaration.
    /// </summary>
    private bool IsEmptyNode(ResolveMatchNode matchNode)
    {
      return matchNode == null || (matchNode.Children == null && matchNode.Declaration == null);
    }

    /// <summary>
    /// If the whole chain finds no match, trailing parts are dropped one at a time until the last
    /// remaining part is the requested reference. Ends that carry declarations are preferred, with
    /// any ends as fallback, and the result is the requested reference's own state.
    /// </summary>
    private bool ResolveReference(IReference reference, IIncompletesStorage loader)
    {
      var employees = ChunkToList(reference);
      var rootNode = GetMatchNode(employees, loader);

      while (IsEmptyNode(rootNode) && employees[employees.Count - 1] != reference)
      {
        employees.RemoveAt(employees.Count - 1);
        rootNode = GetMatchNode(employees, loader);
      }

      var resolveNodes = ExtractEnds(rootNode, true);
      if (resolveNodes.Count == 0)
        resolveNodes = ExtractEnds(rootNode, false);      
      if (resolveNodes.Count > 0)
        FillReferences(employees, resolveNodes);
      return reference.State == ReferenceState.Resolved;
    }

    /// <summary>
    /// Climbs to the head through Parent and then collects Child links, so the list runs from head
    /// to tail.
    /// </summary>
    private IList<IReference> ChunkToList(IReference reference)
    {
      while (reference.Parent != null)
        reference = reference.Parent;
      var refs = new List<IReference>();
      while (reference != null)
      {
        refs.Add(reference);
        reference = reference.Child;
      }
      return refs;
    }

    private List<string> GetEnteredName(IList<IReference> list)
    {
      var enteredName = new List<string>(list.Count);
      foreach (var reference in list)
      {
        enteredName.Add(reference.Text);
      }
      return enteredName;
    }

    /// <summary>
    /// Position, default owners, moniker and code context all come from the last reference in the
    /// list.
    /// </summary>
    private SearchStrategyParameters GetReferenceResolveParams(IList<IReference> refList)
    {
      var rootRef = refList[refList.Count - 1];
      var enteredName = GetEnteredName(refList);

      var rootLocation = (IScriptLocation)rootRef.Location;
      Point curPoint = rootLocation.Span.Start;
      var defaultOwners = environment.GetDefaultOwners(curPoint);
      var context = Container.Resolve<IZalbeLiaFactory>().CreateContext(rootRef.ContextId);
      var syntaxContext = new SyntaxContext(curPoint, enteredName);
      var param = new SearchStrategyParameters
      {
        SyntaxContext = syntaxContext,
        Environment = environment,
        ActiveScriptMoniker = rootLocation.Moniker,
        Location = curPoint,
        DefaultOwners = defaultOwners,
        CodeContext = context
      };
      return param;
    }

    /// <summary>
    /// Depth-first collection of end nodes: chain ends, limited to those with declarations when
    /// validEndsOnly is set, plus any node declaring a variable, so a variable chain end appears
    /// twice. A root without children that declares a variable yields a single null entry.
    /// </summary>
    private List<ResolveMatchNode> ExtractEnds(ResolveMatchNode rootNode, bool validEndsOnly)
    {
      var ends = new List<ResolveMatchNode>();
      if (rootNode != null && rootNode.Children != null)
      {
        foreach (var item in rootNode.Children)
        {
          if ((!validEndsOnly || item.Declaration != null) && item.IsChainEnd)
            ends.Add(item);
          ends.AddRange(ExtractEnds(item, validEndsOnly));
          if (item != null && item.Declaration != null && item.Declaration.Type == DeclarationType.Variable)
            ends.Add(item);
        }
      }
      else if (rootNode != null && rootNode.Declaration != null  && rootNode.Declaration.Type == DeclarationType.Variable)
        ends.Add(null);
      return ends;
    }

    #endregion
  }
}
