/*
 * Provides declaration search strategies for a code-analysis engine, plus a mapper that routes
 * database-object loading by location type. The quick-info strategy finds the declaration under
 * the cursor position, or gathers table-source columns, and matches the entered dotted name
 * against a declaration's parent chain. The owners strategy adds an extra owner and walks outward
 * through following scopes. The columns strategy hands each scope to a lazily created columns
 * searcher, and the local-owners strategy filters scope and correlated owners by the code
 * context's filter. The composite mapper forwards each connection to the mapper registered for its
 * location type and relays their LoadComplete events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Search;
using DeclarationResolver = Devart.SytaTor.ZalbeLia.DeclarationResolver;

namespace yj
{
	/// <summary>
	/// Keeps state across scopes during one search: columnsSearched makes the column lookup a
	/// one-shot, and ProcessMatch sets the stack fields that the stack handlers then consume.
	/// </summary>
	internal class QuickInfoSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		/// <summary>
		/// Set by ProcessMatch only when the matched node is stack-defined; while it is null,
		/// CurrentStackDeclarationHandler ignores reported declarations.
		/// </summary>
		private IDeclaration stackVariantDeclaration;
		/// <summary>
		/// Declarations reported during the stack walk, in order; TopStackDeclarationHandler
		/// appends them after the variant's parent chain.
		/// </summary>
		private List<IDeclaration> stackDeclarations;
		private bool columnsSearched;
		private TableSourceColumnsSearcher columnsSearcher;
		/// <summary>
		/// Obtained with an as-cast; the search reads its Type, Position, SearchCriteria and
		/// ActiveNamePartIndex.
		/// </summary>
		private IQuickInfoContext quickInfoContext;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuickInfoSearchStrategy(IIocContainer iocContainer, SearchStrategyParameters searchParameters)
			: base(iocContainer, searchParameters)
		{
			quickInfoContext = searchParameters.SyntaxContext as IQuickInfoContext;
			// The resolver is built by the container with the search environment as its
			// constructor argument, and the columns searcher later receives it.
			Resolver = iocContainer.Resolve<IDeclarationResolver>(new object[] { searchParameters.Environment });
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TableSourceColumnsSearcher GetColumnsSearcher()
		{
			// Created on first use from the base Container, Resolver and Parameters, so it sees
			// the resolver assigned in the constructor.
			if (columnsSearcher == null)
				columnsSearcher = new TableSourceColumnsSearcher(Container, Resolver, Parameters);
			return columnsSearcher;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage storage)
		{
			return SearchInScopes(scopes, storage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage storage)
		{
			List<IDeclaration> declarationList = new List<IDeclaration>();
			QuickInfoPromptType quickInfoPromptType = quickInfoContext.Type;
			ScriptScope scriptScope = scope as ScriptScope;
			if (scriptScope != null)
			{
				// For column-name prompts the columns are gathered only for the first script
				// scope; later script scopes fall to the position lookup in the else branch.
				if(!columnsSearched && quickInfoPromptType == QuickInfoPromptType.ColumnName)
				{
					columnsSearched = true;
					List<IDeclaration> declarationList1 = GetColumnsSearcher().GetColumns(scope, storage);
					if (declarationList1 != null && declarationList1.Count > 0)
					{
						// All columns are wrapped in a single MultiColumn composite with the
						// asterisk caption, each added as its ICloneable.Clone result rather than
						// the instance the searcher returned.
						CompositeDeclaration compositeDeclaration = new CompositeDeclaration(ZalbeLiaSR.AsteriskDeclarationCaption, DeclarationType.MultiColumn, -1, scope.Location);
						foreach (IDeclaration declaration in declarationList1)
							compositeDeclaration.Members.Add((IDeclaration) ((ICloneable) declaration).Clone());
						declarationList.Add(compositeDeclaration);
					}
				}
				else
				{
					// A declaration of this script whose text span covers the cursor is returned
					// at once as the only result, skipping the base search.
					IDeclaration quickInfoTargetDeclaration = FindDeclarationAtPosition(scriptScope.GetAllDeclarations(), storage);
					if (quickInfoTargetDeclaration != null)
						return new List<IDeclaration>(){quickInfoTargetDeclaration};
				}
			}
			// Column-name prompts never fall back to the base search, so they yield the composite
			// or an empty list.
			if (quickInfoPromptType == QuickInfoPromptType.ColumnName)
				return declarationList;
			return base.SearchInScopeInternal(scope, storage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsScriptDeclaration(IDeclaration item)
		{
			IDeclarationProperties properties = item.Properties;
			// Excludes built-in references, declarations without a text span and any declaration
			// whose ScriptMoniker differs from the initial script scope's moniker.
			return properties != null && !properties.IsPropertySupported("BuiltInReference") && properties.IsPropertySupported("TextSpan") && (properties.IsPropertySupported("ScriptMoniker") && properties.GetProperty<string>("ScriptMoniker") == this.initialScriptScope.Location.Moniker);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IDeclaration FindDeclarationAtPosition(IList<IDeclaration> list, IIncompletesStorage storage)
		{
			IDeclaration result = null;
			if (list != null && list.Count > 0)
			{
				foreach (IDeclaration declaration in list)
				{
					if (IsScriptDeclaration(declaration))
					{
						// A Contains result of 0 is treated as the cursor lying inside the span;
						// the hit is resolved against the default owners before being returned.
						if (declaration.Properties.GetProperty<TextSpan>("TextSpan").Contains(quickInfoContext.Position) == 0)
						{
							Resolver.Resolve(declaration, Parameters.DefaultOwners, false, storage);
							result = declaration;
							break;
						}
						ICompositeDeclaration compositeDeclaration = declaration as ICompositeDeclaration;
						// Only when the code context has the DeclarationExpected flag does the
						// search descend into composite members; a null result from the recursion
						// lets the loop continue with the next sibling.
						if (compositeDeclaration != null && ZalbeLiaExtensionUtils.GetFlag(Parameters.CodeContext, "DeclarationExpected") && (result = FindDeclarationAtPosition(compositeDeclaration.Members.GetAllMembers(), storage)) != null)
							break;
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ProcessMatch(List<IDeclaration> foundDeclarations, DeclarationMatch match, IIncompletesStorage storage)
		{
			// Once anything is found, or the match is a ScriptVirtualOwner, further matches are
			// ignored, so only the first productive match runs through the base handling.
			if (foundDeclarations.Count > 0 || match.Declaration is ScriptVirtualOwner)
				return;
			// Cleared for every processed match so a stack variant from an earlier match cannot
			// leak into this one.
			stackVariantDeclaration = null;
			if (match.Node.StackDefined)
			{
				stackVariantDeclaration = match.Declaration;
				stackDeclarations = new List<IDeclaration>();
			}
			base.ProcessMatch(foundDeclarations, match, storage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void MatchedDeclarationHandler(List<IDeclaration> result, DeclarationMatch matchedDeclaration, IIncompletesStorage storage)
		{
			// Builds the matched declaration's root-to-leaf chain and keeps the element that lines
			// up with the active name part.
			IDeclaration declarationForMatch = GetDeclarationForMatch(GetDeclarationChainForVariant(matchedDeclaration.Declaration));
			if (declarationForMatch != null)
			{
				// For schema-level objects whose members are not loaded yet, a load request is
				// queued in storage; a defined reference is followed to its target first.
				if ((declarationForMatch.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None)
				{
					ICompositeDeclaration compositeDeclaration;
					IDeclarationReference declarationReference = declarationForMatch as IDeclarationReference;
					if (declarationReference != null && declarationReference.State != ReferenceState.Undefined && declarationReference.ReferencedDeclaration != null)
						compositeDeclaration = declarationReference.ReferencedDeclaration as ICompositeDeclaration;
					else
						compositeDeclaration = declarationForMatch as ICompositeDeclaration;
					if (compositeDeclaration != null && compositeDeclaration.Members.NeedLoadMembers)
					{
						DeclarationUpdateInfo updateInfo = ZalbeLiaUtils.GetUpdateInfo(compositeDeclaration, DeclarationUpdateReason.UpdateAll, compositeDeclaration.Members.LoadUpMask);
						storage.AddUpdateInfo(updateInfo);
					}
				}
				result.Add(declarationForMatch);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CurrentStackDeclarationHandler(IDeclaration declaration)
		{
			if (stackVariantDeclaration != null)
				stackDeclarations.Add(declaration);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void TopStackDeclarationHandler(List<IDeclaration> result, IDeclaration declaration, IList<IDeclaration> collection)
		{
			// The variant's own chain is followed by the declarations collected from the stack,
			// and the combined list is matched against the entered name.
			List<IDeclaration> declarationChainForVariant = GetDeclarationChainForVariant(stackVariantDeclaration);
			declarationChainForVariant.AddRange(stackDeclarations);
			var declarationForMatch = GetDeclarationForMatch(declarationChainForVariant);
			if (declarationForMatch != null)
				result.Add(declarationForMatch);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<IDeclaration> GetDeclarationChainForVariant(IDeclaration variantDeclaration)
		{
			List<IDeclaration> result = new List<IDeclaration>();
			IDeclaration[] stackAsArray = searchStack.ToArray();
			// Walks from the declaration up through Parent and inserts at the front, so the result
			// runs from root to leaf.
			for (IDeclaration declaration = variantDeclaration; declaration != null; declaration = declaration.Parent)
			{
				// An unreal link is replaced by the search stack entry at index Count-1, and only
				// after a real declaration has been added; otherwise it is dropped. Example: real
				// D, unreal parent U, real grandparent S gives D, then stack[0] for U, then S,
				// yielding S, stack[0], D.
				if (!declaration.IsUnreal())
					result.Insert(0, declaration);
				else if (result.Count > 0 && stackAsArray.Length > result.Count - 1)
					result.Insert(0, stackAsArray[result.Count - 1]);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IDeclaration GetDeclarationForMatch(List<IDeclaration> full)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// Only traces the chain and criteria; it has no effect on the result.
			stringBuilder.AppendFormat("GetSearchedDeclaration. fullChainCount = {0} SearchCriteriaCount = {1} ActiveNamePart = {2} \r\n", full.Count, quickInfoContext.SearchCriteria.Count, quickInfoContext.ActiveNamePartIndex);
			stringBuilder.Append("fullChain: ");
			foreach (IDeclaration declaration in full)
				stringBuilder.AppendFormat("\"{0}\" ({1}) ({2}); ", declaration.Name, DeclarationType.ToDbObjectConstant(declaration.Type), declaration.GetType());
			stringBuilder.Append("\r\nSearchCriteria: ");
			foreach (string value in quickInfoContext.SearchCriteria)
				stringBuilder.AppendFormat("\"{0}\"; ", value);
			Devart.Shell.Utils.Tracer.WriteInfoLine(stringBuilder.ToString());
			// A local copy is passed because MatchNameChain can lower the index when it consumes a
			// function-call operator part.
			int activeNamePartIndex = quickInfoContext.ActiveNamePartIndex;
			List<IDeclaration> list = MatchNameChain(quickInfoContext.SearchCriteria, full, ref activeNamePartIndex);
			if (list == null)
				return null;
			return list[activeNamePartIndex];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<IDeclaration> MatchNameChain(List<string> enteredName, List<IDeclaration> fullChain, ref int activeNamePartIndex)
		{
			List<IDeclaration> declarationList = new List<IDeclaration>();
			// Entered name parts and chain elements are paired from the end backwards, so the last
			// typed part meets the leaf declaration.
			int namesIndex = enteredName.Count - 1;
			int index = fullChain.Count - 1;
			while (namesIndex >= 0 && index >= 0)
			{
				// A macro with the part's name takes priority; its reference text's extra dotted
				// parts are skipped in the chain, so a three-part reference text moves the chain
				// index back by two more.
				IDeclarationReference declarationReference = Macroses != null ? Algorithms.FindFirstWhere<IDeclaration>(Macroses, (decl => decl.Name == enteredName[namesIndex])) as IDeclarationReference : null;
				if (declarationReference != null)
				{
					declarationList.Insert(0, declarationReference);
					if (!string.IsNullOrEmpty(declarationReference.ReferenceText))
						index -= NameConverter.Split(declarationReference.ReferenceText).Length - 1;
				}
				else if (string.Compare(enteredName[namesIndex], fullChain[index].Name, true) == 0 || string.IsNullOrEmpty(enteredName[namesIndex]))
					declarationList.Insert(0, fullChain[index]);
				else
				{
					// A function-call operator part is consumed together with the name before it;
					// since the result gets one entry for both parts, the active index drops by
					// one when the operator sat before it.
					if (FunctionCallOperatorToken.Equal(enteredName[namesIndex]) && namesIndex > 0 && string.Compare(enteredName[--namesIndex], fullChain[index].Name, true) == 0)
					{
						declarationList.Insert(0, fullChain[index]);
						if (namesIndex < activeNamePartIndex)
							--activeNamePartIndex;
					}
					else
						return null;
				}
				--namesIndex;
				--index;
			}
			// Fails when more name parts remain than chain elements. Example: parts dbo,t,c
			// against chain db,dbo,t,c end with namesIndex -1 and index 0, so dbo,t,c is returned.
			if (namesIndex > index)
				return null;
			return declarationList;
		}
	}

	/// <summary>
	/// Owner-based search that can inject one extra owner and request member loading for every
	/// matched declaration.
	/// </summary>
	internal class OwnersScopeSearchStrategy : OwnersBasedSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		private IDeclaration additionalOwner;
		private bool loadMembers;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OwnersScopeSearchStrategy(IIocContainer iocContainer, DeclarationResolver resolver, SearchStrategyParameters searchParameters, IDeclaration owner, bool requestMembersLoad)
			: base(iocContainer, searchParameters)
		{
			Resolver = resolver;
			additionalOwner = owner;
			loadMembers = requestMembersLoad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage storage)
		{
			return SearchInScopes(scopes, storage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage storage)
		{
			// Recurses through NextScope, appending the outer scopes' results after this scope's
			// until NextScope returns null.
			List<IDeclaration> declarations = base.SearchInScopeInternal(scope, storage);
			IScope nextScope = NextScope(scope);
			if (nextScope != null)
				declarations.AddRange((IEnumerable<IDeclaration>) SearchInScopeInternal(nextScope, storage));
			return declarations;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private bool RequestMembersLoad(IDeclaration declaration, IIncompletesStorage storage)
		{
			// Returns whether an update request was queued; one is queued only for composites
			// whose members still need loading.
			ICompositeDeclaration compositeDeclaration = declaration as ICompositeDeclaration;
			if (compositeDeclaration != null && compositeDeclaration.Members.NeedLoadMembers)
			{
				var dui = ZalbeLiaUtils.GetUpdateInfo(compositeDeclaration, DeclarationUpdateReason.UpdateAll, compositeDeclaration.Members.LoadUpMask);
				storage.AddUpdateInfo(dui);
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void MatchedDeclarationHandler(List<IDeclaration> result, DeclarationMatch matchedDeclaration, IIncompletesStorage storage)
		{
			// When requested at construction, member loading is queued before the base handler
			// records the match.
			if (loadMembers)
				RequestMembersLoad(matchedDeclaration.Declaration, storage);
			base.MatchedDeclarationHandler(result, matchedDeclaration, storage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria criteria)
		{
			// CheckDynamicTable is evaluated first for the active scope; the base filter runs only
			// if it passes.
			return OwnersBasedSearchStrategy.CheckDynamicTable(declaration, this.activeScope) && base.IsDeclarationAllowed(declaration, criteria);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override LocalOwners GetAvailableLocalOwners(IScope activeScope, IDefaultNameMap defaultNameMap, IIncompletesStorage storage)
		{
			// The extra owner is appended to the scope owners from the base; if there are none, a
			// new LocalOwners is built that keeps the correlated owners.
			LocalOwners localOwners = base.GetAvailableLocalOwners(activeScope, defaultNameMap, storage);
			if (additionalOwner != null)
			{
				if (localOwners.ScopeOwners == null)
					localOwners = new LocalOwners(new List<IDeclaration>(){additionalOwner}, localOwners.CorrelatedOwners);
				else
					localOwners.ScopeOwners.Add(additionalOwner);
			}
			return localOwners;
		}
	}

	/// <summary>
	/// Each scope's result is simply the columns found by the table-source columns searcher,
	/// created on first use.
	/// </summary>
	internal class ColumnsSearchStrategy : mj7
	{
		private TableSourceColumnsSearcher columnsSearcher;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ColumnsSearchStrategy(IIocContainer iocContainer, SearchStrategyParameters searchParameters)
			: base(iocContainer, searchParameters)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected TableSourceColumnsSearcher GetColumnsSearcher()
		{
			if (columnsSearcher == null)
				columnsSearcher = new TableSourceColumnsSearcher(Container, Resolver, Parameters);
			return columnsSearcher;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage storage)
		{
			return GetColumnsSearcher().GetColumns(scope, storage);
		}
	}

	/// <summary>
	/// Returns owners instead of declarations, so the list-returning search path is closed off.
	/// </summary>
	internal class LocalOwnersSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<LocalOwners>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LocalOwnersSearchStrategy(IIocContainer iocContainer, IDeclarationResolver resolver, SearchStrategyParameters searchParameters)
			: base(iocContainer, searchParameters)
		{
			Resolver = resolver;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage storage)
		{
			// The list-based path always throws; results come only from Search, which returns
			// LocalOwners.
			throw new InvalidOperationException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LocalOwners Search(IList<IScope> scopes, IIncompletesStorage storage)
		{
			List<IDeclaration> declarationList1 = new List<IDeclaration>();
			List<IDeclaration> declarationList2 = new List<IDeclaration>();
			// Null or empty owners are skipped; an owner is kept only if its Type shares a bit
			// with LocalOwnersFilter. Scope and correlated owners stay in separate lists, and
			// duplicates across scopes are not merged.
			foreach (IScope scope in scopes)
			{
				LocalOwners localOwners = GetLocalOwners(scope, storage);
				if (localOwners != null && !localOwners.IsEmpty)
				{
					if (localOwners.ScopeOwners != null)
					{
						foreach (IDeclaration declaration in localOwners.ScopeOwners)
						{
							if ((declaration.Type & Parameters.CodeContext.LocalOwnersFilter) != DeclarationType.None)
								declarationList1.Add(declaration);
						}
					}
					if (localOwners.CorrelatedOwners != null)
					{
						foreach (IDeclaration declaration in localOwners.CorrelatedOwners)
						{
							if ((declaration.Type & Parameters.CodeContext.LocalOwnersFilter) != DeclarationType.None)
								declarationList2.Add(declaration);
						}
					}
				}
			}
			// Always non-null, holding empty lists when nothing passes the filter.
			return new LocalOwners(declarationList1, declarationList2);
		}
	}

	internal class CompositeDbObjectMapper : IDbObjectMapper
	{
		/// <summary>
		/// One mapper per location type; the Dictionary.Add in AddMapper throws if a type is
		/// registered twice.
		/// </summary>
		private Dictionary<LocationType, IDbObjectMapper> mappers;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CompositeDbObjectMapper(IIocContainer iocContainer)
		{
			mappers = new Dictionary<LocationType, IDbObjectMapper>();
			AddMapper(LocationType.StandardData, iocContainer.Resolve<IDbObjectMapper>("ServerMapper", new object[0]));
			AddMapper(LocationType.Script, iocContainer.Resolve<IDbObjectMapper>("ScriptMapper", new object[0]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Load(IDbObjectSourceConnection conn)
		{
			IDbObjectMapper mapper;
			// The connection is routed by its location type; types with no registered mapper are
			// ignored without error.
			if (mappers.TryGetValue(conn.Location.Type, out mapper))
				mapper.Load(conn);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Load(IList<IDbObjectModel> objects, params string[] properties)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save(IList<IDbObjectModel> list, IList<IDbObjectModel> saveMask = null)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Raised whenever any inner mapper completes, with that inner mapper as sender.
		/// </summary>
		public event EventHandler<DbObjectLoadArgs> LoadComplete;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddMapper(LocationType locationType, IDbObjectMapper mapper)
		{
			mappers.Add(locationType, mapper);
			// Subscribing at registration makes every inner mapper's completion reach this
			// composite's subscribers.
			mapper.LoadComplete += new EventHandler<DbObjectLoadArgs>(OnMapperLoadComplete);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMapperLoadComplete(object s, DbObjectLoadArgs e)
		{
			// Skips raising when nothing is subscribed, and passes the inner sender and arguments
			// through unchanged.
			if (LoadComplete != null)
				LoadComplete(s, e);
		}
	}
}
