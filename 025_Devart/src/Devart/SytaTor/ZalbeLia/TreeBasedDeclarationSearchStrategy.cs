/*
 * Runs a tree-guided declaration search over script scopes. SearchInScopes sorts the scopes by
 * location, PrepareSearch lets subclasses expand them, and SearchInternal builds a search tree
 * from the parameters and walks it in each scope. SearchMatches pairs declarations with child
 * nodes through GetMatches, resolves and loads each match, recurses into its members and then
 * hands it to ProcessMatch, which adds it when its type is an allowed result. The root tree, the
 * stack of owners being walked and the lazily resolved services are shared by these steps, so
 * SearchInternal must build the root before SearchInScope uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class TreeBasedDeclarationSearchStrategy
	{
		private ISchemaObjectNameConverter	nameConverter;
		private IDeclarationResolver		resolver;

		protected IIocContainer					Container    { get; private set; }
		protected SearchStrategyParameters		Parameters   { get; private set; }

		/// <summary>
		/// Resolved from the container on first use, with the environment as argument; the setter
		/// lets a subclass replace it.
		/// </summary>
		protected IDeclarationResolver Resolver
		{
			get
			{
				if (this.resolver == null) 
				{
					this.resolver = this.Container.Resolve<IDeclarationResolver>(this.Parameters.Environment);
				}

				return this.resolver;
			}

			set { this.resolver = value; }
		}

		protected ISchemaObjectNameConverter NameConverter
		{
			get
			{
				if (this.nameConverter == null)
				{
					this.nameConverter = this.Container.Resolve<ISchemaObjectNameConverter>();
				}

				return this.nameConverter;
			}
		}

		private SearchTreeNode root;
		/// <summary>
		/// Union of allowed owner and result types, used as the mask when queuing member loads.
		/// </summary>
		private readonly BitSet allTypes;
		private readonly SearchTreeBuilder treeBuilder;

		/// <summary>
		/// Chain of declarations whose members are being walked; each is pushed before its members
		/// are searched and popped before it is processed.
		/// </summary>
		protected readonly Stack<IDeclaration> searchStack = new Stack<IDeclaration>();

		public TreeBasedDeclarationSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
		{
			this.Container = container;
			this.Parameters = parameters;
			this.allTypes = parameters.AllowedOwnersTypes | parameters.AllowedResultTypes;
			this.treeBuilder = container.Resolve<SearchTreeBuilder>();
		}

		protected virtual bool IsLookingForMembers { get { return false; } }

		protected virtual bool AutoFilterVirtualOwners { get { return true; } }

		protected virtual SearchTreeNode BuildSearchTree(SearchTreeBuilder treeBuilder) 
		{
			return treeBuilder.BuildSearchTree(this.Parameters, null, this.IsLookingForMembers);
		}

		/// <summary>
		/// Fills a new list, so PrepareScopeSearch overrides can add or drop scopes without
		/// touching the caller's list.
		/// </summary>
		protected IList<IScope> PrepareSearch(IList<IScope> scopes, IIncompletesStorage loader)
		{
			var result = new List<IScope>(scopes.Count);

			foreach (var scope in scopes)
			{
				this.PrepareScopeSearch(result, scope, loader);
			}

			return result;
		}

		protected virtual void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
		{
			scopes.Add(scope);
		}

		/// <summary>
		/// Local scopes are searched first, then out-local, all and none. Location types not listed
		/// get index -1 and so sort ahead of Local.
		/// </summary>
		private static List<LocationType> scopesPriorities = new List<LocationType>
		{
			LocationType.Local,
			LocationType.OutLocal,
			LocationType.All,
			LocationType.None
		};

		/// <summary>
		/// Sorts the caller's list in place before preparing it.
		/// </summary>
		protected IList<IDeclaration> SearchInScopes(IList<IScope> scopes, IIncompletesStorage loader)
		{
			// На случай, если скоупы пришли не в нужном порядке
			Algorithms.SortInPlace<IScope>(scopes, this.CompareScopes);
			scopes = this.PrepareSearch(scopes, loader);
			return this.SearchInternal(scopes, loader);
		}

		private int CompareScopes(IScope scope1, IScope scope2)
		{
			// Local (index 0) against All (index 2) gives -2, putting Local first.
			return scopesPriorities.IndexOf(scope1.Location.Type) - scopesPriorities.IndexOf(scope2.Location.Type);
		}

		/// <summary>
		/// Drops virtual owners that, after resolving when needed, have no name or resolved to a
		/// real declaration. Only named ones still unresolved remain, and every other declaration
		/// stays.
		/// </summary>
		protected void FilterVirtualDeclarations(List<IDeclaration> result, IIncompletesStorage loader)
		{
			if (result != null)
				Algorithms.RemoveWhere(result, d =>
				                               {
				                               		var virtualOwner = d as ScriptVirtualOwner;
				                               		if (virtualOwner != null)
				                               		{
				                               			if (virtualOwner.NeedResolve)
				                               				Resolver.Resolve(virtualOwner, this.Parameters.DefaultOwners, false, loader);

				                               			return string.IsNullOrEmpty(virtualOwner.Name) || virtualOwner.RealDeclaration != null;
				                               		}

				                               		return false;
				                               });
		}


		protected virtual bool MemberFilter(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
		{
			return this.IsDeclarationAllowed(declaration, searchCriteria);
		}

		/// <summary>
		/// Starts from a match with no declaration on the root node. When the root itself performs
		/// an action, the scope's declarations passing the root's member type filter are added
		/// after the tree results. A scope without declarations gives an empty list.
		/// </summary>
		protected virtual List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage loader)
		{
			var result = new List<IDeclaration>();

			var declarations = scope.GetAllDeclarations();

			if (declarations == null || declarations.Count <= 0) return result;

			// Создаем аргументы для первой свалки
			var initialMatch = new DeclarationMatch(null, true, this.root);

			// Начинаем поиск.
			this.SearchMatches(result, declarations, initialMatch, loader);

			if (this.root.PerformAction)
				result.AddRange(this.FilterDeclarations(declarations, new DeclarationSearchCriteria(this.root.MembersTypeFilter), loader));

			return result;
		}

		/// <summary>
		/// Rebuilds the root on every call when a tree builder exists, then concatenates per-scope
		/// results in scope order.
		/// </summary>
		protected virtual IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			if (this.treeBuilder != null)
				this.root = this.BuildSearchTree(this.treeBuilder);

			var result = new List<IDeclaration>();
			foreach (var scope in scopes)
			{
				var scopeResults = this.SearchInScope(scope, loader);
				result.AddRange(scopeResults);
			}

			if (this.AutoFilterVirtualOwners)
				FilterVirtualDeclarations(result, loader);

			return result;
		}

		protected virtual List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage loader)
		{
			return this.SearchInScopeInternal(scope, loader);
		}

		/// <summary>
		/// Queues loading of members a composite declaration still lacks, limited to types in both
		/// its load-up mask and membersMask. Then it repeats for the type declaration and the
		/// referenced declaration. Nothing is queued without a loader.
		/// </summary>
		protected static void LoadMembers(IDeclaration declaration, BitSet membersMask, IIncompletesStorage loader)
		{
			if (loader == null)
				return;

			var compositeDeclaration = declaration as ICompositeDeclaration;
			if (compositeDeclaration != null && compositeDeclaration.Members.NeedLoadMembers)
			{
				BitSet loadUpMask = compositeDeclaration.Members.LoadUpMask & membersMask;
				if (loadUpMask != DeclarationType.None)
				{
					var updateInfo = ZalbeLiaUtils.GetUpdateInfo(declaration,
							DeclarationUpdateReason.ListMemberRequest, loadUpMask);
					loader.AddUpdateInfo(updateInfo);
				}
			}

			var typedDeclaration = declaration as ITypedDeclaration;
			if (typedDeclaration != null && typedDeclaration.TypeDeclaration != null)
			{
				LoadMembers(typedDeclaration.TypeDeclaration, membersMask, loader);
			}

			var declarationReference = declaration as IDeclarationReference;
			if (declarationReference != null && declarationReference.ReferencedDeclaration != null)
			{
				LoadMembers(declarationReference.ReferencedDeclaration, membersMask, loader);
			}

		}

		#region Searching Logic

		/// <summary>
		/// Выполняет свалки на переданных объявлениях с учетом переданного дерева.
		/// </summary>
		/// <param name="result">Контейнер куда будут складываться найденные объявления.</param>
		/// <param name="source">Объявления, с которыми будем сравнивать совпадения.</param>
		/// <param name="parentMatch">Объект - свалка к которому применяется поиск.</param>
		/// <param name="loader">Хранилище объявлений, подлежащих обновлению.</param>
		protected void SearchMatches(List<IDeclaration> result, IList<IDeclaration> source, DeclarationMatch parentMatch, IIncompletesStorage loader)
		{
			// Depth-first: a match's members are searched before the match itself is processed, so
			// members enter the result ahead of their owner.
			foreach (var match in this.GetMatches(source, parentMatch))
			{
				var declaration = match.Declaration;

				// Разрешение.
				this.Resolver.Resolve(declaration, this.Parameters.DefaultOwners, false, loader);

				// Загрузка мемберов
				if (match.Node.HasChildren)
				{
					LoadMembers(declaration, this.allTypes, loader);
				}

				// Строим критерии поиска в зависимости от объявления
				var searchCriteria = (IDeclarationSearchCriteria) match.Node.Clone();
				searchCriteria.TypeFilter = this.Parameters.AllowedOwnersTypes;

				// Добавляем его в стэк пока разбираем это объяв
				this.searchStack.Push(declaration);

				// Получаем членов
				IList<IDeclaration> members = null;
				// Stack-allowed and system data types give their members directly, skipping
				// MemberFilter and IsMemberForbidden.
				if (this.StackAllowedFilters.Contains(declaration.Type) || DeclarationType.SystemDataType.Contains(declaration.Type))
				{
					members = declaration.GetMembers(searchCriteria.TypeFilter, loader, this.Resolver, this.Parameters.DefaultOwners);
				}
				else
				{
					// Without children members stays null, which the recursive call tolerates
					// because GetMatches returns before reading the source.
					if (match.Node.HasChildren)
						members = this.GetMembers(declaration, searchCriteria, loader);
				}
				// Выполняем поиск в полученном списке членов
				this.SearchMatches(result, members, match, loader);

				// Выкидываем объяв который разбирался выше
				this.searchStack.Pop();

				// Обрабатываем.
				if (match.NeedToProcess)
					this.ProcessMatch(result, match, loader);
			}
		}
		
		protected virtual bool SkipNodeMatch(SearchTreeNode node, IDeclaration declaration)
		{
			return node == null;
		}
		
		/// <summary>
		/// A declaration paired with the node it matched; CaseEquals records an exact-case name
		/// match, which GetMatches uses when choosing between candidates.
		/// </summary>
		protected struct DeclarationMatch
		{
			public IDeclaration     Declaration;
			public bool             CaseEquals;
			public SearchTreeNode   Node;

			public DeclarationMatch(IDeclaration declaration, bool caseEquals, SearchTreeNode node)
			{
				this.Declaration	= declaration;
				this.CaseEquals		= caseEquals;
				this.Node			= node;
			}

			public bool NeedToProcess { get { return this.Node.PerformAction; } }
		}

		/// <summary>
		/// For each declaration, tests the child nodes matching its name against the node's type
		/// filter plus internal members. Any-object nodes collect every allowed declaration. A
		/// named node keeps one candidate, replaced when the new one matches case exactly and the
		/// old did not, or when the new one has a local owner type and the old does not. For node
		/// Orders, a declaration orders is kept until Orders replaces it.
		/// </summary>
		private ICollection<DeclarationMatch> GetMatches(IList<IDeclaration> source, DeclarationMatch parentMatch)
		{
			var matchList = new List<DeclarationMatch>();

			SearchTreeNode parentNode = parentMatch.Node;

			// Если нет дочерних матчей - нечего никуда идти дальше.
			if (!parentNode.HasChildren)
				return matchList;

			var matches = new Dictionary<SearchTreeNode, DeclarationMatch>();
			// One clone is reused for every test; its type filter is overwritten before each.
			var searchCriteria = parentNode.Clone() as IDeclarationSearchCriteria;

			// Перебираем все узлы, которые есть на выделенном в парент ноде.
			foreach (var declaration in source)
			{
				foreach (var node in parentNode.Find(declaration.Name, true))
				{
					if (this.SkipNodeMatch(node, declaration))
						continue;

					searchCriteria.TypeFilter = node.TypeFilter;
					searchCriteria.TypeFilter |= DeclarationType.InternalMember;

					//выполняем поиск по всем типам объявлений
					if (IsDeclarationAllowed(declaration, searchCriteria))
					{
						// Если нашли - создаем кандидата.
						if (node.IsAnyObjectOfType)
							matchList.Add(new DeclarationMatch(declaration, true, node));
						else
						{
							bool caseEquals = string.Equals(node.Name, declaration.Name, StringComparison.InvariantCulture);

							//Если кандидат уже есть - выбираем подходящего.
							DeclarationMatch oldMatch;
							if (matches.TryGetValue(node, out oldMatch))
							{
								// Without a code context no type counts as local, so only case
								// decides.
								var user = this.Parameters.CodeContext != null
									? this.Parameters.CodeContext.LocalOwnersFilter
									: DeclarationType.None;

								//Если старый кандидат не CaseEquals
								//И новый кандидат - CaseEquals
								//ИЛИ новый кандидат - это локальный объект
								//И старый кандидат - не локальный объект
								//заменяем старого кандидата нового на.
								if ((!oldMatch.CaseEquals && caseEquals) || ((declaration.Type & user) != 0 && (oldMatch.Declaration.Type & user) == 0))
								{
									matches[node] = new DeclarationMatch(declaration, caseEquals, node);
								}
							}
							else // Кандидата не было - добавляем.
							{
								matches.Add(node, new DeclarationMatch(declaration, caseEquals, node));
							}
						}
					}
				}
			}

			// Named candidates follow all any-object matches.
			matchList.AddRange(matches.Values);
			return matchList;
		}
		#endregion

		protected virtual void ProcessMatch(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
		{
			if (match.Node.PerformAction)
				this.MatchedDeclarationHandler(resultList, match, loader);
		}

		/// <summary>
		/// Reads the member's modifier, Default when unsupported. With no name, static members need
		/// a static SQL scope and instance members an instance SQL scope. With a name, static
		/// members are forbidden under instance-allowed owner types and instance members under all
		/// other owner types. Members with neither flag pass.
		/// </summary>
		protected bool IsMemberForbidden(IDeclaration declaration, IDeclaration member, ScriptScopeType initialScopeType)
		{
			var memModifier = MemberModifier.Default;
			if (member.Properties != null)
			{
				if (member.Properties.IsPropertySupported("MemberModifier"))
					memModifier = member.Properties.GetProperty<MemberModifier>("MemberModifier");
			}
			// и если это какой-то член. 
			var badMember = false;
			if ((memModifier & MemberModifier.StaticSQL) != 0)
			{
				if (this.Parameters.IsNameEmpty)
				{
					badMember = (initialScopeType & ScriptScopeType.IsInsideStaticSQL) == 0; // фильтруем методы.
				} 
				else
				{
					badMember = this.InstanceAllowedMemberFilters.Contains(declaration.Type);
				}
					
			}
			else if ((memModifier & MemberModifier.InstanceSQL) != 0)
			{
				if (this.Parameters.IsNameEmpty)
				{
					badMember = (initialScopeType & ScriptScopeType.IsInsideInstanceSQL) == 0; // статические свойства.
				}
				else
					badMember = !this.InstanceAllowedMemberFilters.Contains(declaration.Type);
			}

			return badMember;
		}

		protected virtual BitSet StackAllowedFilters
		{
			get { return DeclarationType.TypedItems | DeclarationType.Procedure | DeclarationType.Parameter | DeclarationType.Alias; }
		}

		protected virtual BitSet InstanceAllowedMemberFilters
		{
			get { return DeclarationType.TypedItems | DeclarationType.Synonym; }
		}

		/// <summary>
		/// Adds the declaration only when its type intersects the allowed result types.
		/// </summary>
		protected virtual void MatchedDeclarationHandler(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
		{
			if ((this.Parameters.AllowedResultTypes & match.Declaration.Type) != 0)
			{
				resultList.Add(match.Declaration);
			}
		}

		/// <summary>
		/// Keeps members passing MemberFilter and not forbidden for the criteria's scope type
		/// filter.
		/// </summary>
		protected virtual IList<IDeclaration> GetMembers(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
		{
			var result = new List<IDeclaration>();

			var members = declaration.GetMembers(searchCriteria.TypeFilter, loader, this.Resolver, this.Parameters.DefaultOwners);

			foreach (var member in members)
			{
				if (!this.MemberFilter(member, searchCriteria))
					continue;

				if (this.IsMemberForbidden(declaration, member, searchCriteria.ScopeTypeFilter))
					continue; // не подходит

				result.Add(member);
			}

			return result;
		}

		/// <summary>
		/// Null or empty input is returned as is; otherwise each declaration is resolved before
		/// filtering.
		/// </summary>
		protected virtual IList<IDeclaration> FilterDeclarations(IList<IDeclaration> declarations, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
		{
			if (declarations.IsNullOrEmpty()) return declarations;

			IList<IDeclaration> filtered = new List<IDeclaration>(declarations.Count);

			foreach (var declaration in declarations)
			{
				this.Resolver.Resolve(declaration, this.Parameters.DefaultOwners, false, loader);

				if (!this.MemberFilter(declaration, searchCriteria))
					continue;

				filtered.Add(declaration);
			}
			
			return filtered;
		}

		/// <summary>
		/// Passes declarations matching the type filter. References needing analysis must also lead
		/// to a usable type: an alias without one counts as a table source, and any other such
		/// reference is rejected. It is accepted when the criteria is a tree node with children
		/// that performs no action, so it only leads deeper, or when its referenced type is an
		/// allowed result.
		/// </summary>
		protected virtual bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
		{
			if (!this.CheckCriteria(declaration, searchCriteria))
				return false;

			var reference = declaration as IDeclarationReference;
			if (NeedAnalyzeDeclarationReference(reference))
			{
				BitSet refType = reference.ReferencedType;
				if (refType == null && reference.Type == DeclarationType.Alias)
					refType = DeclarationType.TableSource;
				if (refType == null)
					return false;
				var search = searchCriteria as SearchTreeNode;
				return (search != null && search.HasChildren && !search.PerformAction) || !((this.Parameters.AllowedResultTypes & refType) == 0);
			}

			return true;
		}

		private bool CheckCriteria(IDeclaration declaration, IDeclarationSearchCriteria criteria)
		{
			return criteria.TypeFilter.Contains(declaration.Type);
		}

		/// <summary>
		/// References to mapped objects, column aliases (by own or referenced type) and cursors
		/// skip the referenced-type check.
		/// </summary>
		protected virtual bool NeedAnalyzeDeclarationReference(IDeclarationReference reference)
		{
			return (reference != null)
			       && ((reference.Type & DeclarationType.MappedObjects) == 0)
			       && (reference.Type != DeclarationType.ColumnAlias)
			       && (reference.ReferencedType != DeclarationType.ColumnAlias)
			       && (reference.Type != DeclarationType.Cursor);
		}
	}
}
