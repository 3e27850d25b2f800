/*
 * Resolves script declarations and references by searching the declaration repository, then
 * records the outcome on the objects as a referenced declaration, a reference state and the
 * repository version. Resolve dispatches each kind of declaration to its own path. Those paths
 * call FindDeclarations, which builds a search strategy, queries the repository and recursively
 * resolves every candidate through Resolve. A shared resolve chain stops a declaration from being
 * re-entered while it is already being resolved. Dotted references use a separate path that
 * matches the whole name chain at once. Subquery references go through the nested
 * SubqueryColumnsResolver, which builds their column lists from the subquery's scope.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	public class DeclarationResolver : IDeclarationResolver
	{
		protected IIocContainer Container { get; private set; }

		/// <summary>
		/// A position of (-1, -1) tells the search that there is no cursor location; a new Point is
		/// returned on each read.
		/// </summary>
		protected Point EmptyPoint { get { return new Point(-1, -1); } }

		protected IZalbeLiaEnvironmentDescriptor Environment { get; private set; }

		protected ISchemaObjectNameConverter NameConverter { get; private set; }

		protected IServerTypesTree TypesTree { get; private set; }

		private readonly IDeclarationRepository repository;
		/// <summary>
		/// Holds the declarations currently being resolved on this call stack, so that recursive
		/// lookups cannot loop on the same declaration.
		/// </summary>
		private readonly List<IDeclaration> resolveChain = new List<IDeclaration>();

		public DeclarationResolver(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
		{
			Container = container;
			Environment = environment;
			NameConverter = container.Resolve<ISchemaObjectNameConverter>();
			repository = ServiceManager.GetService<IDeclarationRepository>();
			TypesTree = container.Resolve<IServerTypesTree>();
		}

		/// <summary>
		/// Returns the start of the declaration's "TextSpan" property, or EmptyPoint when the
		/// declaration, its properties or that property is absent.
		/// </summary>
		protected Point GetPosition(IDeclaration declaration)
		{
			if (declaration?.Properties == null || !declaration.Properties.IsPropertySupported("TextSpan"))
				return EmptyPoint;
			return declaration.Properties.GetProperty<TextSpan>("TextSpan").Start;
		}

		protected virtual BitSet GetReferencedType(IDeclarationReference declaration)
		{
			return declaration.ReferencedType;
		}

		/// <summary>
		/// A declaration already in resolveChain makes this return false at once instead of
		/// recursing again; the finally block removes it even when resolution throws.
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
				lock (resolveChain)
				  resolveChain.Remove(declaration);
			}
		}

		/// <summary>
		/// A null reference, or one that is already past Incomplete without force, counts as
		/// success without any search.
		/// </summary>
		public bool Resolve(IReference reference, bool force, IIncompletesStorage loader)
		{
			if (reference != null)
			{
				if (reference.State == ReferenceState.Incomplete || force)
				  return ResolveReference(reference, loader);
			}
			return true;
		}

		private bool Resolve(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			return Resolve(declaration, defaultOwners, false, loader);
		}

		/// <summary>
		/// Dispatch order is reference, typed declaration, script virtual owner, then project
		/// owner; any other declaration counts as resolved. A non-forced reference reuses its
		/// stored state while it is not Incomplete and its stored RepositoryVersion still equals
		/// the repository's, so a changed repository forces a fresh lookup.
		/// </summary>
		protected virtual bool ResolveInternal(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool force)
		{
			var rDeclaration = declaration as IDeclarationReference;
			if (rDeclaration == null)
			{
				var typedDeclaration = declaration as ITypedDeclaration;
				if (typedDeclaration == null)
				{
					var virtualOwner = declaration as ScriptVirtualOwner;
					if (virtualOwner == null)
					{
						var projectOwner = declaration as IProjectOwnerDeclaration;
						return projectOwner == null || ResolveProjectOwner(projectOwner, defaultOwners, loader);
					}
					return ResolveVirtualOwner(virtualOwner, defaultOwners, loader);
				}
				return typedDeclaration.IsResolved && !force || ResolveTypedDeclaration(typedDeclaration, defaultOwners, loader);
			}
			if (!force && rDeclaration.State != ReferenceState.Incomplete && rDeclaration.RepositoryVersion == repository.Version)
				return rDeclaration.State == ReferenceState.Resolved;
			return ResolveReferencedDeclaration(rDeclaration, defaultOwners, loader);
		}

		/// <summary>
		/// Only the first owner is looked up in the repository; every later owner is bound to that
		/// first owner's RealDeclaration, so all owners share one target.
		/// </summary>
		private bool ResolveProjectOwner(IProjectOwnerDeclaration projectOwner, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			IDeclaration realDeclaration = null;
			foreach (IScriptVirtualOwner owner in projectOwner.GetOwners())
			{
				if (realDeclaration != null)
					owner.Resolve(realDeclaration);
				else
				{
					if (!ResolveVirtualOwner(owner, defaultOwners, loader))
						return false;
					realDeclaration = owner.RealDeclaration;
				}
			}
			return true;
		}

		/// <summary>
		/// The search is limited to legal scopes whose location type is Compilation and runs with
		/// EmptyPoint. The first hit, or null when nothing is found, is handed to owner.Resolve.
		/// </summary>
		private bool ResolveVirtualOwner(IScriptVirtualOwner owner, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			if (!owner.NeedResolve)
				return true;
			var scopes = new List<string>();
			foreach (string scopeMoniker in Environment.LegalScopes)
			{
				ILocation scopeLocation = repository.GetScopeLocation(scopeMoniker);
				if (scopeLocation != null && scopeLocation.Type == LocationType.Compilation)
					scopes.Add(scopeMoniker);
			}
			owner.Resolve(FindDeclarations(new[] {owner.Name}, EmptyPoint, scopes, defaultOwners, owner.Type, loader, null, false)?.FirstOrDefault());
			return true;
		}

		/// <summary>
		/// Wraps the entered name parts and position in a SyntaxContext and passes the resolver
		/// itself to the strategy, so the strategy can resolve intermediate declarations.
		/// </summary>
		private IDeclarationSearchStrategy<IList<IDeclaration>> CreateFindDeclarationsStrategy(List<string> enteredName,
			Point location, IDefaultNameMap defaultOwners, CodeContext context, IDeclaration localOwner, bool needLoadMembers)
		{
			SyntaxContext syntaxContext = new SyntaxContext(location, enteredName);
			var searchParams = new SearchStrategyParameters()
			{
				SyntaxContext = syntaxContext,
				Environment = Environment,
				Location = location,
				DefaultOwners = defaultOwners,
				CodeContext = context
			};
			return new ResolverSearchStrategy(Container, this, searchParams, localOwner, needLoadMembers);
		}

		/// <summary>
		/// Without a true "PreferServerDeclaration" property, the first candidate wins. With it,
		/// the first candidate whose Location is a ServerLocation wins, falling back to the first
		/// candidate; the result is null when there are no candidates.
		/// </summary>
		protected virtual IDeclaration GetFitDeclaration(IDeclarationReference declaration, IList<IDeclaration> candidates)
		{
			if (candidates != null && candidates.Count > 0 && !(declaration?.GetProperty<bool?>("PreferServerDeclaration") == true))
				return candidates[0];
			return candidates?.Where(f => f.Location is ServerLocation).FirstOrDefault() ?? (candidates?.Count > 0 ? candidates[0] : null);
		}

		/// <summary>
		/// Widens the allowed types with their container types. For example, a mask that intersects
		/// DatabaseLevelObjects also gains Database, and the recursive call adds the containers of
		/// what was added.
		/// </summary>
		protected virtual BitSet GetSourceTypes(BitSet type)
		{
			BitSet sourceTypes = DeclarationType.None;
			if (IntersectionMasks(DeclarationType.DatabaseLevelObjects, type))
			  sourceTypes |= DeclarationType.Database;
			if (sourceTypes != DeclarationType.None)
			  sourceTypes |= GetSourceTypes(sourceTypes);
			return type | sourceTypes;
		}

		/// <summary>
		/// Only masks contained in TableSourceMembers get local owners, and those owners are table
		/// sources.
		/// </summary>
		protected virtual BitSet GetLocalOwnersTypes(BitSet type)
		{
			if (!DeclarationType.TableSourceMembers.Contains(type))
				return DeclarationType.None;
			return DeclarationType.TablesSourceTypes;
		}

		protected bool IntersectionMasks(BitSet mask1, BitSet mask2)
		{
			return (mask1 & mask2) != 0UL;
		}

		/// <summary>
		/// Candidates come back in repository order, and only those whose own Resolve succeeds are
		/// kept. Incomplete search info is merged into the loader even when nothing is found.
		/// </summary>
		protected IList<IDeclaration> FindDeclarations(string[] name, Point location, IList<string> legalScopes, IDefaultNameMap defaultOwners, BitSet allowedTypes, IIncompletesStorage loader,
			IDeclaration localOwner = null, bool needLoadMembers = false)
		{
			var enteredName = new List<string>(name);
			BitSet sourceTypes = GetSourceTypes(allowedTypes);
			BitSet localOwnesrTypes = GetLocalOwnersTypes(allowedTypes);
			var context = new CodeContext(CodeContexts.None, allowedTypes, sourceTypes, localOwnesrTypes);
			IDeclarationSearchStrategy<IList<IDeclaration>> findDeclarationsStrategy = CreateFindDeclarationsStrategy(enteredName, location, defaultOwners, context, localOwner, needLoadMembers);
			IRepositorySearchResult<IList<IDeclaration>> declarationsBundle = repository.GetDeclarations(findDeclarationsStrategy, legalScopes);
			IList<IDeclaration> resolvedDeclarations = new List<IDeclaration>();
			if (declarationsBundle != null && declarationsBundle.Result.Count > 0)
			{
				foreach (IDeclaration declaration in declarationsBundle.Result)
				{
					if (Resolve(declaration, defaultOwners, false, loader))
					  resolvedDeclarations.Add(declaration);
				}
			}
			UpdateInvalidDeclarations(declarationsBundle, loader);
			return resolvedDeclarations;
		}

		/// <summary>
		/// An alias that already has its own members and no target is final: it is marked Resolved
		/// with a null target. Otherwise the target is searched by ReferenceNames at the
		/// reference's position; a single hit is used directly, and several hits go through
		/// GetFitDeclaration.
		/// </summary>
		protected bool FillReference(IDeclarationReference reference, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			if (reference.Type == DeclarationType.Alias
				&& reference is ICompositeDeclaration compositeDeclaration1
				&& !compositeDeclaration1.Members.IsEmpty 
				&& reference.ReferencedDeclaration == null)
			{
				reference.SetReference(null, ReferenceState.Resolved, this.repository.Version);
				return true;
			}

			IDeclaration referencedDeclaration = reference.ReferencedDeclaration;
			ReferenceState referenceState = referencedDeclaration == null ? ReferenceState.NotResolved : ReferenceState.Resolved;
			if (referencedDeclaration == null && reference.ReferenceNames != null)
			{
				IList<IDeclaration> fitDeclarations = FindDeclarations(reference.ReferenceNames, GetPosition((IDeclaration) reference), Environment.LegalScopes, defaultOwners, reference.ReferencedType, loader);
				referencedDeclaration = fitDeclarations.Count == 1 ? fitDeclarations[0] : this.GetFitDeclaration((IDeclarationReference) reference, fitDeclarations);
				// An empty search becomes Incomplete rather than NotResolved while the loader is
				// still missing data, so a later pass will retry it.
				if (referencedDeclaration == null && loader != null && loader.IsIncomplete)
				  referenceState = ReferenceState.Incomplete;
			}
			if (referencedDeclaration is ICompositeDeclaration compositeDeclaration && reference.Kind == ReferenceKind.AliasReference)
			{
				// An unresolved target is resolved first. If it turns out to be a CTE, this
				// reference's own Column members are removed before the CTE's members are copied
				// in.
				if (referencedDeclaration is IDeclarationReference reference1 && reference1.State != ReferenceState.Resolved)
				{
					this.Resolve((IDeclaration) reference1, defaultOwners, false, loader);
					if(reference1.State == ReferenceState.Resolved && reference1.Type == DeclarationType.CteTable )
						(reference as ICompositeDeclaration)?.Members.RemoveMembersOfType(DeclarationType.Column);
				}
				this.CopyMembers(referencedDeclaration, (IDeclaration) reference);
				// When the target's members are not loaded yet, an update request carrying its
				// LoadUpMask is queued on the loader and the reference stays Incomplete until the
				// members arrive.
				if (loader != null && compositeDeclaration.Members.NeedLoadMembers)
				{
					loader.AddUpdateInfo(referencedDeclaration.GetUpdateInfo(DeclarationUpdateReason.Completion, compositeDeclaration.Members.LoadUpMask));
					referenceState = ReferenceState.Incomplete;
				}
			}
			if ((object) referencedDeclaration != null && referenceState == ReferenceState.NotResolved)
			  referenceState = ReferenceState.Resolved;
			// The repository version is stored with the state, which lets ResolveInternal skip
			// this work later until the repository changes.
			reference.SetReference(referencedDeclaration, referenceState, this.repository.Version);
			return referenceState == ReferenceState.Resolved;
		}

		protected virtual void CopyMembers(IDeclaration source, IDeclaration target)
		{
			target.CopyMembers(source);
		}

		protected virtual IDeclaration GetLocalOwner(IDeclaration declaration)
		{
			return null;
		}

		/// <summary>
		/// The data type's search name is split into name parts and searched with the type's search
		/// mask. The first hit becomes TypeDeclaration and also supplies its members; an empty
		/// result returns false.
		/// </summary>
		protected virtual bool ResolveTypedDeclaration(ITypedDeclaration typedDeclaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			if (typedDeclaration.NeedResolve)
			{
				var names = NameConverter.Split(typedDeclaration.DataTypeInfo.GetSearchName());
				Point position = GetPosition(typedDeclaration);
				var localOwner = GetLocalOwner(typedDeclaration);
				IList<IDeclaration> foundDeclarations = FindDeclarations(names, position, Environment.LegalScopes, defaultOwners, typedDeclaration.DataTypeInfo.GetSearchTypes(), loader, localOwner, false);
				if (foundDeclarations != null && foundDeclarations.Count > 0)
				{
					typedDeclaration.TypeDeclaration = foundDeclarations[0];
					CopyMembers(foundDeclarations[0], typedDeclaration);
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// The reference's own CurrentDatabase temporarily replaces the default Database owner, so
		/// unqualified names resolve against it. The finally block always restores the previous
		/// owner.
		/// </summary>
		private bool ResolveReferencedDeclaration(IDeclarationReference declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			string oldDatabaseName = defaultOwners.GetCurrentOwner(DeclarationType.Database);
			if (!string.IsNullOrEmpty(declaration.CurrentDatabase) && oldDatabaseName != declaration.CurrentDatabase)
			  defaultOwners.SetCurrentOwner(DeclarationType.Database, declaration.CurrentDatabase);
			try
			{
				return declaration is SubqueryReferenceDeclaration 
					? new SubqueryColumnsResolver(this).Resolve((SubqueryReferenceDeclaration)declaration, defaultOwners, loader) 
					: FillReference(declaration, defaultOwners, loader);
			}
			finally
			{
				defaultOwners.SetCurrentOwner(DeclarationType.Database, oldDatabaseName);
			}
		}

		/// <summary>
		/// Only single-part owner names are matched. Aliases are checked first by name, then
		/// resolved table-source references by the name of their target. A correlated scope is
		/// searched once more in the next scope, with allowCorrelated false so the climb stops
		/// after one level.
		/// </summary>
		protected internal ReferenceDeclaration FindColumnOwner(ScriptScope scope, string[] ownerNames, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool allowCorrelated = true)
		{
			if (null != scope && null != ownerNames && ownerNames.Length == 1)
			{
				foreach (IDeclaration declaration in scope.GetDeclarations(DeclarationType.Alias))
				{
					if (NameConverter.Compare(declaration.Name, ownerNames[0]) == 0)
					  return declaration as ReferenceDeclaration;
				}
				foreach (IDeclarationReference reference in scope.DeclarationReferences)
				{
					if ((reference.Type & TypesTree.TableSourceTypes) != 0UL && this.Resolve(reference, defaultOwners, loader))
					{
						if (NameConverter.Compare(this.GetDeclarationName(reference), ownerNames[0]) == 0)
							return reference as ReferenceDeclaration;
					}
				}
				if (allowCorrelated && TreeBasedDeclarationSearchStrategy.IsCorrelatedScope(scope) && (scope = TreeBasedDeclarationSearchStrategy.GetNextScope(scope)) != null)
				  return this.FindColumnOwner(scope, ownerNames, defaultOwners, loader, false);
			}
			return null;
		}

		/// <summary>
		/// Subquery references keep their own name, since they are matched by alias rather than by
		/// the table they point to.
		/// </summary>
		private string GetDeclarationName(IDeclarationReference decl)
		{
			if (!(decl is SubqueryReferenceDeclaration) && decl.ReferencedDeclaration != null)
			  return decl.ReferencedDeclaration.Name;
			return decl.Name;
		}

		/// <summary>
		/// Returns the first column, compared case-insensitively, among the members of the scope's
		/// resolved table sources, or null when none matches.
		/// </summary>
		private IDeclaration TryResolveColumn(string columnName, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			foreach (IDeclarationReference reference in scope.DeclarationReferences)
			{
				if ((reference.Type & TypesTree.TableSourceTypes) != 0UL && this.Resolve(reference, defaultOwners, loader))
				{
					foreach (IDeclaration declaration in (reference as ICompositeDeclaration).Members.GetMembersOfType(DeclarationType.Column))
					{
						if (string.Compare(columnName, declaration.Name, true) == 0)
						  return declaration;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reports whether the scope contains a star item and, only in that case, collects every
		/// column of its table sources.
		/// </summary>
		protected internal bool ExtractColumns(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader, 
			out IList<IDeclaration> columns)
		{
			columns = null;
			bool result = false;
			foreach (IDeclarationReference reference in scope.DeclarationReferences)
			{
				result = reference is IDeclarationReference declarationReference && this.IsAsterix(declarationReference);
				if (result)
				  break;
			}
			if (result)
			  columns = this.GetAllColumns(scope, defaultOwners, loader);
			return result;
		}

		/// <summary>
		/// When a table source cannot be resolved directly, the table-source reference held by the
		/// FROM-list item that contains it is tried instead.
		/// </summary>
		private IList<IDeclaration> GetAllColumns(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			List<IDeclaration> declarations = new List<IDeclaration>();
			foreach (IDeclarationReference declaration in scope.DeclarationReferences)
			{
				if (declaration is ReferenceDeclaration reference && (reference.Type & this.TypesTree.TableSourceTypes) != 0UL)
				{
					if (this.Resolve((IDeclaration) reference, defaultOwners, loader))
					{
						declarations.AddRange((IEnumerable<IDeclaration>) this.GetAllColumns((ICompositeDeclaration) reference));
					}
					else
					{
						var tableSource = this.GetAliasFromTableSource(scope, reference);
						if (tableSource != null && this.Resolve((IDeclaration) tableSource, defaultOwners, loader))
						  declarations.AddRange((IEnumerable<IDeclaration>) this.GetAllColumns(tableSource));
					}
				}
			}
			return (IList<IDeclaration>) declarations;
		}

		protected virtual IEnumerable<IDeclaration> GetAllColumns(ICompositeDeclaration tableSource)
		{
			return (IEnumerable<IDeclaration>) tableSource.Members.GetMembersByMask(DeclarationType.TableSourceMembers);
		}

		/// <summary>
		/// Finds the FROM-list item whose table-source members include the given reference, and
		/// returns that item's first TableSourceReferences member, or null.
		/// </summary>
		private ICompositeDeclaration GetAliasFromTableSource(ScriptScope scope, IDeclaration tableSourceReference)
		{
			return scope.DeclarationReferences
				.Where(item => item.Type == DeclarationType.FromListItem)
				.Cast<ICompositeDeclaration>()
				.Where(item => item?.Members.GetMembersByMask(TypesTree.TableSourceTypes)
					.FirstOrDefault(tableSource => tableSource == tableSourceReference) != null)
				.FirstOrDefault()?.Members.GetMembersByMask(DeclarationType.TableSourceReferences).Cast<ICompositeDeclaration>().FirstOrDefault();
		}

		/// <summary>
		/// A star is a MultiColumn with no name parts; a qualified star such as t.* has
		/// ReferenceNames.
		/// </summary>
		private bool IsAsterix(IDeclarationReference decl)
		{
			return decl.Type == DeclarationType.MultiColumn && decl.ReferenceNames == null;
		}

		protected void UpdateInvalidDeclarations(IRepositorySearchResult<IList<IDeclaration>> declarations, IIncompletesStorage loader)
		{
			if (declarations != null && declarations.IncompleteInfo != null && declarations.IncompleteInfo.IsIncomplete && loader != null)
				loader.CombineIncomplete(declarations.IncompleteInfo);
		}

		/// <summary>
		/// Walks refList from its last element back to its first, pairing each reference with a
		/// match node and then that node's parents. When a parent chain runs out, the next entry of
		/// resolveNode is taken. For example, with parts a, b, c and a chain end node for c whose
		/// parent is b's node: c and b get declarations from their nodes, and a gets the next
		/// chain's node.
		/// </summary>
		private void FillReferences(IList<IReference> refList, IList<ResolveMatchNode> resolveNode)
		{
			int i = 0;
			ResolveMatchNode next = resolveNode[i++];
			for (int j = refList.Count - 1; j >= 0 && (next != null || i < resolveNode.Count); next = next != null ? next.Parent : resolveNode[i++], --j)
			{
				IReference reference = refList[j];
				if (next?.Declaration != null)
				  reference.SetDeclaration(next.Declaration, ReferenceState.Resolved);
			}
		}

		/// <summary>
		/// Matches the whole name chain in a single repository query; the loader must be non-null
		/// because its incomplete info is merged unconditionally.
		/// </summary>
		private ResolveMatchNode GetMatchNode(IList<IReference> refList, IIncompletesStorage loader)
		{
			SearchStrategyParameters searchParams = GetReferenceResolveParams(refList);
			var strategy = new ReferenceResolveSearchStrategy(Container, searchParams);
			IRepositorySearchResult<ResolveMatchNode> result = repository.GetDeclarations(strategy, Environment.LegalScopes);
			loader.CombineIncomplete(result.IncompleteInfo);
			return result.Result;
		}

		private bool IsEmptyNode(ResolveMatchNode matchNode)
		{
			return matchNode == null || matchNode.Children == null && matchNode.Declaration == null;
		}

		/// <summary>
		/// The chain runs from its topmost part to its deepest child. If nothing matches, trailing
		/// parts are dropped one at a time until the referenced part is last. Chain ends that carry
		/// declarations are preferred over bare ones.
		/// </summary>
		private bool ResolveReference(IReference reference, IIncompletesStorage loader)
		{
			IList<IReference> chunkList = ChunkToList(reference);
			ResolveMatchNode matchNode = GetMatchNode(chunkList, loader);
			for (; IsEmptyNode(matchNode) && chunkList[chunkList.Count - 1] != reference; matchNode = GetMatchNode(chunkList, loader))
			  chunkList.RemoveAt(chunkList.Count - 1);
			List<ResolveMatchNode> chains = ExtractEnds(matchNode, true);
			if (chains.Count == 0)
			  chains = ExtractEnds(matchNode, false);
			if (chains.Count > 0)
			  FillReferences(chunkList, chains);
			return reference.State == ReferenceState.Resolved;
		}

		/// <summary>
		/// Climbs to the topmost parent first, then collects every part in order by following Child
		/// links.
		/// </summary>
		private IList<IReference> ChunkToList(IReference reference)
		{
			for (; reference.Parent != null; reference = reference.Parent)
			  ;
			List<IReference> refList = new List<IReference>();
			for (; reference != null; reference = reference.Child)
			  refList.Add(reference);
			return refList;
		}

		/// <summary>
		/// Position, default owners and code context all come from the last part, whose Location
		/// must be an IScriptLocation.
		/// </summary>
		private SearchStrategyParameters GetReferenceResolveParams(IList<IReference> refList)
		{
			IReference reference = refList[refList.Count - 1];
			List<string> stringList = refList.Select(i => i.Text).ToList();
			var location = (IScriptLocation) reference.Location;
			Point point = location.Span.Start;
			IDefaultNameMap defaultOwners = Environment.GetDefaultOwners(point);
			var context = Container.Resolve<ICodeContextsFactory>().CreateContext(reference.ContextId, Environment.GetScriptState(point)?.InjectionLanguage);
			var syntaxContext = new SyntaxContext(point, stringList);
			return new ResolveSearchStrategyParameters()
			{
				SyntaxContext = syntaxContext,
				Environment = Environment,
				ActiveScriptMoniker = location.Moniker,
				Location = point,
				DefaultOwners = defaultOwners,
				CodeContext = context
			};
		}

		/// <summary>
		/// Collects chain-end nodes depth-first, keeping only those with a declaration when
		/// validEndsOnly is set. Variable nodes are also added after their subtree. A childless
		/// root holding a Variable adds a null entry, which FillReferences treats as "take the next
		/// chain".
		/// </summary>
		private List<ResolveMatchNode> ExtractEnds(ResolveMatchNode rootNode, bool validEndsOnly)
		{
			List<ResolveMatchNode> ends = new List<ResolveMatchNode>();
			if (rootNode?.Children != null)
			{
				foreach (ResolveMatchNode node in rootNode.Children)
				{
					if ((!validEndsOnly || node.Declaration != null) && node.IsChainEnd)
					  ends.Add(node);
					ends.AddRange(ExtractEnds(node, validEndsOnly));
					if (node?.Declaration != null && node.Declaration.Type == DeclarationType.Variable)
					  ends.Add(node);
				}
			}
			else if (rootNode?.Declaration != null && rootNode.Declaration.Type == DeclarationType.Variable)
			  ends.Add(null);
			return ends;
		}

		/// <summary>
		/// Builds the column list of one subquery reference. It gathers, for each select-list item,
		/// the columns it yields, keyed by that item, then orders them by source position. A new
		/// instance is used for each resolve, because the gathered columns and the pivot table are
		/// per-call state.
		/// </summary>
		private class SubqueryColumnsResolver
		{
			private PivotTableDeclaration pivotTable;
			
			private readonly DeclarationResolver resolver;
			private readonly Dictionary<IDeclaration, IList<IDeclaration>> columns = new Dictionary<IDeclaration, IList<IDeclaration>>();
			
			public SubqueryColumnsResolver(DeclarationResolver resolver)
			{
				this.resolver = resolver;
			}

			/// <summary>
			/// A computed scope is replaced by its first child scope. For a pivot, the child
			/// scope's columns are gathered as well, and a Resolved result there overrides the
			/// state.
			/// </summary>
			public bool Resolve(SubqueryReferenceDeclaration subquery, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
			{
				if (subquery.ReferencedScope == null)
				  return false;
				pivotTable = subquery.ReferencedDeclaration as PivotTableDeclaration;

				var scope = (ScriptScope)subquery.ReferencedScope;

				if (scope.Type.HasFlag(ScriptScopeType.ComputedScope) && scope.ChildCount > 0)
				  scope = scope.GetScope(0) as ScriptScope;

				ReferenceState state = ResolveSubqueryColumns(defaultOwners, loader, scope, ReferenceState.Resolved);

				if (pivotTable != null && scope.ChildCount > 0)
				{
					if (ResolveSubqueryColumns(defaultOwners, loader, scope.GetScope(0) as ScriptScope, state) == ReferenceState.Resolved)
					  state = ReferenceState.Resolved;
				}

				bool containsColumns = ((ICompositeDeclaration) subquery).ContainsColumns(out IList<IDeclaration> aliases);
				var columnsEnumerator = EnumerateColumns(aliases).GetEnumerator();
				// The members are replaced only when at least one column was produced, and the
				// replacement is done under SyncRoot. Copied columns lose FilterByServerContext so
				// they show regardless of server context.
				if (columnsEnumerator.MoveNext())
				{
					lock (subquery.Members.SyncRoot)
					{
						subquery.Members.Clear();
						do
						{
							if (columnsEnumerator.Current is Declaration item)
							  item.Options &= ~CompletionTextOptions.FilterByServerContext;
							subquery.Members.Add(columnsEnumerator.Current);
						}
						while (columnsEnumerator.MoveNext());
					}
				}
				// An empty or partly unresolved result is downgraded to NotResolved unless the
				// loader is still incomplete, in which case the current state is kept.
				if (subquery.Members.IsEmpty || !IsCteWithColumns(subquery))
				{
					if (loader == null || !loader.IsIncomplete)
					  state = ReferenceState.NotResolved;
				}
				// Only a Resolved result takes the new repository version; otherwise the old
				// version is kept, so the next lookup is not served from the cached state.
				int repositoryVersion = state == ReferenceState.Resolved ? resolver.repository.Version : subquery.RepositoryVersion;
				subquery.SetReference(subquery.ReferencedDeclaration, state, repositoryVersion);
				// Non-short-circuit OR: a subquery with an explicit column list counts as success
				// even when it is not resolved.
				return state == ReferenceState.Resolved | containsColumns;
			}

			/// <summary>
			/// CTE tables always count; any other subquery counts only when no member reference is
			/// left unresolved.
			/// </summary>
			private bool IsCteWithColumns(ICompositeDeclaration declaration)
			{
				if (declaration.Type == DeclarationType.CteTable)
					return true;

				return !declaration.Members.GetAllMembers().Any(d => d is IDeclarationReference reference && reference.State != ReferenceState.Resolved);
			}

			/// <summary>
			/// Column aliases are handled first, then every column and star reference in scope
			/// order. Plain items without name parts are taken as their own column. An unqualified
			/// column is looked up in the table sources, an unqualified star expands to all
			/// columns, a qualified column is matched by name within its owner, and a qualified
			/// star takes all of its owner's table-source members. A non-Resolved owner state is
			/// carried into the result.
			/// </summary>
			private ReferenceState ResolveSubqueryColumns(IDefaultNameMap defaultOwners, IIncompletesStorage loader, ScriptScope scope, ReferenceState state)
			{
				foreach (ReferenceDeclaration declaration in scope.GetDeclarations(DeclarationType.ColumnAlias).Cast<ReferenceDeclaration>()) 
				{
					IDeclaration column = TryResolveColumnAlias(declaration, scope, defaultOwners, loader);
					if (column != null)
					  Add(declaration, new List<IDeclaration>() { column });
				}
				foreach (IDeclaration declaration in scope.DeclarationReferences)
				{
					if (declaration is ReferenceDeclaration reference && IsColumnDeclaration(declaration.Type))
					{
						if (reference.Type != DeclarationType.MultiColumn && reference.ReferenceNames == null)
						{
							reference.SetReference(null, ReferenceState.Resolved, resolver.repository.Version);
							Add(reference, new List<IDeclaration>() {(IDeclaration) reference});
						}
						else
						{
							if (NeedExpandDeclaration(reference, out string[] ownerNames, out string columnName))
							{
								if ((ownerNames?.Length ?? 0) < 1)
								{
									if (reference.Type == DeclarationType.Column)
									  Add(reference, new List<IDeclaration> { TryResolveColumn(reference, scope, defaultOwners, loader) });
									else if (resolver.IsAsterix(reference))
									  Add(reference, resolver.GetAllColumns(scope, defaultOwners, loader));
								}
								else if (!string.IsNullOrEmpty(columnName))
								{
									// An owner that is not found in scope is rebuilt as a
									// temporary reference from the owner names, so it can still be
									// searched in the repository.
									ReferenceDeclaration owner = resolver.FindColumnOwner(scope, ownerNames, defaultOwners, loader) ??
									                             new ReferenceDeclaration(-1, (string)null, reference.Type, (Devart.Windows.Forms.Drawing.ImageResource)null, reference.Location, ownerNames, resolver.GetReferencedType((IDeclarationReference)reference));
									if (resolver.Resolve((IDeclaration)owner, defaultOwners, loader))
									{
										foreach (IDeclaration subOwner in ((CompositeDeclaration)owner).Members.GetMembersByMask(DeclarationType.TableSourceMembers))
										{
										  if (resolver.NameConverter.Compare(subOwner.Name, columnName, false) == 0)
										  {
										    Add(reference, new List<IDeclaration>() { subOwner });
										    break;
										  }
										}
									}
									else
									  Add(reference, new List<IDeclaration>() {new Declaration(columnName, reference.Type, reference.Image, reference.Location)});
									if (owner.State != ReferenceState.Resolved)
									  state = owner.State;
								}
								else if (reference.Type == DeclarationType.MultiColumn)
								{
									ReferenceDeclaration owner = resolver.FindColumnOwner(scope, ownerNames, defaultOwners, loader) ?? reference;
									resolver.Resolve((IDeclaration)owner, defaultOwners, loader);
									Add(reference, ((CompositeDeclaration)owner).Members.GetMembersByMask(DeclarationType.TableSourceMembers));
									if (owner.State != ReferenceState.Resolved)
									  state = owner.State;
								}
							}
						}
					}
				}
				return state;
			}
			
			/// <summary>
			/// Falls back to the column reference itself, after quotes are stripped for the lookup,
			/// when no table source has that column.
			/// </summary>
			private IDeclaration TryResolveColumn(IDeclaration column, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
			{
				return resolver.TryResolveColumn(resolver.NameConverter.ClearQuotes(column.Name), scope, defaultOwners, loader) ?? column;
			}

			/// <summary>
			/// An alias with text is retyped as a Column and marked Resolved, pointing at the
			/// source column found by the last name part, or at null; its version comes from the
			/// loader, or is 0 without one.
			/// </summary>
			private IDeclaration TryResolveColumnAlias(ReferenceDeclaration declaration, ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
			{
				if (string.IsNullOrEmpty(declaration.ReferenceText))
				  return null;
				IDeclaration reference = declaration.ReferenceNames != null ? resolver.TryResolveColumn(declaration.ReferenceNames.Last(), scope, defaultOwners, loader) : null;
				declaration.Type = DeclarationType.Column;
				declaration.SetReference(reference, ReferenceState.Resolved, loader != null ? loader.RepositoryVersion : 0);
				return (IDeclaration) declaration;
			}
			
			/// <summary>
			/// For a Column, the last name part is the column and any earlier parts form the owner;
			/// for example, parts x, y, z give owner [x, y] and column z. A single part gives a
			/// null owner. A MultiColumn takes all of its parts as the owner. Other types are not
			/// expanded.
			/// </summary>
			private bool NeedExpandDeclaration(ReferenceDeclaration decl, out string[] owner, out string column)
			{
				owner = null;
				column = null;
				if (decl.Type == DeclarationType.Column)
				{
					var len = decl.ReferenceNames?.Length ?? 0;
					if (len > 0)
					{
						column = decl.ReferenceNames.Last();
						if (len > 1)
							owner = decl.ReferenceNames.Take(len - 1).ToArray();
						return true;
					}
				}
				else if (decl.Type == DeclarationType.MultiColumn)
				{
					owner = decl.ReferenceNames;
					return true;
				}
				return false;
			}
			
			/// <summary>
			/// For a pivot, columns named in ExcludeColumns are dropped, compared
			/// case-insensitively. Empty sets are not recorded.
			/// </summary>
			private void Add(IDeclaration reference, IEnumerable<IDeclaration> columns)
			{
				if (pivotTable != null)
					columns = columns.Where(column => !pivotTable.ExcludeColumns.Any(c => c.Equals(column?.Name, StringComparison.InvariantCultureIgnoreCase)));
				if (columns.Any())
					this.columns.Add(reference, columns.ToArray());
			}

			/// <summary>
			/// The column enumerator advances once per alias, even for aliases that are kept, so
			/// the aliases stay aligned with the columns by position. An unresolved alias is bound
			/// to the column at its position, or to an empty placeholder once the columns run out.
			/// An unnamed alias whose column is resolved is replaced by that column.
			/// </summary>
			private IEnumerable<IDeclaration> MapColumns(IList<IDeclaration> aliases)
			{
				using (var columnsEnumerator = EnumerateColumns().GetEnumerator())
				{
					for (int i = 0; i < aliases.Count; ++i)
					{
						bool columnsExist = columnsEnumerator.MoveNext();
						if (!(aliases[i] is IDeclarationReference aliasReference) || aliasReference.State == ReferenceState.Resolved)
						{
							yield return aliases[i];
							continue;
						}

						IDeclaration column = columnsExist ? columnsEnumerator.Current :
							new Declaration(string.Empty, DeclarationType.None, null, aliasReference.Location);

						if (column == null)
							continue;

						var refColumn = column as IDeclarationReference;
						ReferenceState state = refColumn?.State ?? ReferenceState.Resolved;
						if (state == ReferenceState.Resolved && aliasReference.IsUnnamed)
						{
							yield return column;
							continue;
						}
						
						aliasReference.SetReference(column, state, resolver.repository.Version);
						yield return aliasReference;
					}
				}
			}

			/// <summary>
			/// True when the subquery declares an explicit column list: at least one Column
			/// reference whose referenced type is Column, ColumnAlias or TablesSourceTypes.
			/// </summary>
			private static bool SubqueryDefinesColumns(IList<IDeclaration> aliases)
			{
				return aliases != null && aliases.Any(a => a is IDeclarationReference b && 
					b.Type == DeclarationType.Column && (
					b.ReferencedType == DeclarationType.Column ||
					b.ReferencedType == DeclarationType.ColumnAlias ||
					b.ReferencedType == DeclarationType.TablesSourceTypes));
			}
			
			/// <summary>
			/// Only references that are both unnamed and computed expressions are rejected.
			/// </summary>
			private bool IsColumnUsable(IDeclaration declaration)
			{
				BaseReferenceDeclaration reference = declaration as BaseReferenceDeclaration;
				return reference == null || !reference.IsUnnamed || !reference.IsComputedExpression;
			}

			/// <summary>
			/// Orders the gathered groups by the text position of their key, using the "TextSpan"
			/// property, then the script location span, then Empty. For a pivot, columns whose
			/// names match a pivot column are moved after the others; Union removes the repeats.
			/// </summary>
			private IEnumerable<IDeclaration> EnumerateColumns()
			{
				Devart.Shell.TextSpan GetDeclarationSpan(KeyValuePair<IDeclaration, IList<IDeclaration>> pair)
				{
					if (pair.Key.Properties == null || !pair.Key.Properties.IsPropertySupported("TextSpan"))
					{
						if (!(pair.Key.Location is IScriptLocation loc1))
						  return TextSpan.Empty;
						return loc1.Span;
					}
					return pair.Key.Properties.GetProperty<TextSpan>("TextSpan");
				}

				var orderedColumns = columns.OrderBy(GetDeclarationSpan, new TextSpanComparer()).SelectMany(i => i.Value);
				if (pivotTable == null)
					return orderedColumns;

				var pivotColumns = pivotTable.Members.GetMembersOfType(DeclarationType.Column);
				return orderedColumns
					.Where(column => !pivotColumns.Any(c => column?.Name == c.Name))
					.Union(orderedColumns);
			}

			/// <summary>
			/// With an explicit column list, columns are mapped onto it by position. Otherwise,
			/// outside pivots, repeated instances are skipped, and each column is yielded as the
			/// result of its Clone() call rather than the collected instance.
			/// </summary>
			private IEnumerable<IDeclaration> EnumerateColumns(IList<IDeclaration> aliases)
			{
				if (SubqueryDefinesColumns(aliases))
				{
					foreach (IDeclaration column in MapColumns(aliases))
					{
						if (column != null)
						  yield return column;
					}
				}
				else
				{
					HashSet<IDeclaration> hashSet = pivotTable == null ? new HashSet<IDeclaration>() : null;
					using (var columnsEnumerator = EnumerateColumns().GetEnumerator())
					{
						while (columnsEnumerator.MoveNext())
						{
							IDeclaration column = columnsEnumerator.Current;
							if (column == null || !IsColumnUsable(column) || (hashSet != null && !hashSet.Add(column)))
							  continue;
							yield return column.Clone() as IDeclaration;
						}
					}
				}
			}

			private bool IsColumnDeclaration(BitSet type)
			{
				return type == DeclarationType.Column || type == DeclarationType.MultiColumn;
			}
			
			/// <summary>
			/// Orders by row (Y), then by column (X); a null span compares equal to anything.
			/// </summary>
			private class TextSpanComparer : IComparer<TextSpan>
			{
				public int Compare(TextSpan ts1, TextSpan ts2)
				{
					if (null == ts1 || null == ts2)
					  return 0;
					Point start1 = ts1.Start;
					Point start2 = ts2.Start;
					return start1.Y != start2.Y ? start1.Y - start2.Y : start1.X - start2.X;
				}
			}
		}
	}
}
