/*
 * Narrows a tree-based declaration search to the script scope around Parameters.Location and
 * decides which declarations are visible from there. PrepareScopeSearch picks the active script
 * scope, descends to the innermost scope at the location and loads macro variables from the root.
 * SearchInternal then gathers the local owners for that scope (table sources and their references,
 * cached on the scope) before the base search runs. SearchInScopeInternal climbs outward through
 * parent scopes, while IsDeclarationAllowed, FilterDeclarations and MemberFilter reject
 * declarations by text position, repeated variable name or local-owner rules. The fields carry
 * state between these calls, so the values set in PrepareScopeSearch are read by every later step.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.CRLanguageService;
using Devart.SytaTor.LanguageService.ParserCore.MSSql;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;

using Wintellect.PowerCollections;
using IParserContext = Devart.SytaTor.DeclarationRepository.IParserContext;

#endregion Using Directives

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Base for script-aware searches; derived strategies can widen owner validation through
	/// IsValidLocalOwner, GetAvailableLocalOwners and IsAvaliableLocalOwner.
	/// </summary>
	public abstract class ScriptScopeSearchStrategy : TreeBasedDeclarationSearchStrategy
	{
		#region Non-Public Members

		/// <summary>
		/// Owners for the current code context, or null when the context has none; subquery owners
		/// are filtered out of this list in place, and it is passed to the tree builder and read by
		/// IsAvaliableLocalOwner.
		/// </summary>
		protected IList<IDeclaration> localOwners;
		/// <summary>
		/// Innermost scope containing the location, or the first child of a for-loop scope; null
		/// when no active script scope was found.
		/// </summary>
		protected ScriptScope initialScriptScope;
		/// <summary>
		/// Scope chosen by GetActiveScriptScope; macros are read from its root.
		/// </summary>
		private ScriptScope rootScriptScope;
		/// <summary>
		/// Scope being searched right now; SearchInScopeInternal moves it outward, and
		/// IsDeclarationAllowed and FilterDeclarations read it.
		/// </summary>
		private IScriptScope currentScriptScope;
		/// <summary>
		/// Variables already returned by this strategy; a later variable with the same name is
		/// dropped, so the innermost one searched first wins.
		/// </summary>
		private List<IDeclaration> scriptVariables = new List<IDeclaration>();
		/// <summary>
		/// Full owner set for the initial scope; its IsHidden check runs before every other rule in
		/// IsDeclarationAllowed.
		/// </summary>
		private LocalOwners contextOwners;
		/// <summary>
		/// When true, declarations are not checked against the location by CheckTextSpan.
		/// </summary>
		protected bool skipLocationCheck;
		/// <summary>
		/// Macro variable declarations of the root scope; stays null until MacrosCheck runs, and
		/// while null no substitution happens.
		/// </summary>
		private IList<IDeclaration> macroses;


		protected ScriptScopeSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
			: base(container, parameters)
		{
		}

		/// <summary>
		/// Yields the default value of ScriptScopeType when there is no initial scope.
		/// </summary>
		protected ScriptScopeType InitialScopeType
		{
			get
			{
				if (initialScriptScope == null)
					return default(ScriptScopeType);
				return initialScriptScope.Type;
			}
		}

		/// <summary>
		/// Declarations that carry a ScriptMoniker property must pass CheckTextSpan, except when
		/// location checks are skipped, the current scope is a project scope or a query statement.
		/// </summary>
		protected override bool IsDeclarationAllowed(IDeclaration declaration,
			IDeclarationSearchCriteria searchCriteria)
		{
			if (contextOwners != null && contextOwners.IsHidden(declaration))
				return false;

			if (declaration.Properties != null && declaration.Properties.IsPropertySupported("ScriptMoniker") &&
				!skipLocationCheck && !(currentScriptScope is ProjectScope) &&
			    !IsQueryStatement(currentScriptScope) && !CheckTextSpan(declaration))
				return false;

			return base.IsDeclarationAllowed(declaration, searchCriteria);
		}

		/// <summary>
		/// Swaps the scope handed to the base class for the innermost scope at the location; when
		/// no active script scope exists, the original scope is passed on unchanged.
		/// </summary>
		protected override void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
		{
			rootScriptScope = GetActiveScriptScope(scope);
			if (rootScriptScope != null)
			{
				initialScriptScope = FindScope(rootScriptScope, Parameters.Location) as ScriptScope;
				// A for-loop scope is replaced by its first child, so the search starts inside the
				// loop body.
				if (initialScriptScope != null && initialScriptScope.Type.HasFlag(ScriptScopeType.Forloop) &&
				    initialScriptScope.Scopes.Count > 0) initialScriptScope = initialScriptScope.Scopes[0] as ScriptScope;
				scope = initialScriptScope;
			}
			base.PrepareScopeSearch(scopes, scope, loader);

			// Macros are loaded only while the list is still null, so later calls reuse the first
			// list.
			if (rootScriptScope != null && macroses == null) MacrosCheck(rootScriptScope);
		}

		/// <summary>
		/// Searches the given scope, then recurses into the next enclosing scope, adding its
		/// results after the inner ones. Example: in a plain subquery inside a nested query inside
		/// a batch, the subquery is searched, aliases and mapped labels are masked, both
		/// query-statement levels above are skipped, and the batch is searched with the narrowed
		/// mask.
		/// </summary>
		protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage loader)
		{
			currentScriptScope = scope as IScriptScope;
			List<IDeclaration> found = base.SearchInScopeInternal(scope, loader);
			// Saved so the finally block restores the caller's mask even if the recursive search
			// throws; each recursion level restores its own saved value.
			BitSet tempMask = Parameters.AllowedResultTypes;

			bool isCorrelatedScope = IsCorrelatedScope(currentScriptScope);
			if (!isCorrelatedScope)
			{
				// Outside a correlated scope, aliases and mapped labels from enclosing scopes must
				// not match, so they stay masked for the whole outward climb.
				Parameters.AllowedResultTypes &= ~(DeclarationType.Alias | DeclarationType.MappedLabel);
			}

			try
			{
				do
				{
					// Stops at the root or at a parent that is not a ScriptScope, returning what
					// was found so far.
					currentScriptScope = GetNextScope(currentScriptScope);
					if (currentScriptScope == null)
						return found;
				} while (!isCorrelatedScope && IsQueryStatement(currentScriptScope));
				found.AddRange(SearchInScopeInternal(currentScriptScope, loader));
			}
			finally
			{
				Parameters.AllowedResultTypes = tempMask;
			}

			return found;
		}

		/// <summary>
		/// Builds the local owners before the base search, so localOwners is ready for
		/// BuildSearchTree and the member filters.
		/// </summary>
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			if (initialScriptScope != null)
			{
				contextOwners = GetLocalOwners(initialScriptScope, loader);
				localOwners = contextOwners == null ? null : contextOwners.GetOwnersForContext(Parameters.CodeContext);
				FilterSubqueryLocalOwners(localOwners, Parameters.AllowedOwnersTypes, loader);
			}
			return base.SearchInternal(scopes, loader);
		}

		protected override SearchTreeNode BuildSearchTree(SearchTreeBuilder treeBuilder)
		{
			return treeBuilder.BuildSearchTree(Parameters, localOwners, IsLookingForMembers);
		}

		/// <summary>
		/// A non-script scope is returned as is. For a project scope, the search recurses into the
		/// child whose moniker equals the project's ActiveScriptMoniker, and returns the project
		/// itself when none matches. Otherwise the children are binary-searched by position,
		/// descending as deep as a containing child exists.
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
				foreach (ScriptScope scope in projectScope.Scopes)
				{
					if (activeScriptMoniker == scope.Location.Moniker)
						return FindScope(scope, textPosition);
				}
			}
			else
			{
				result = GetNestedScope(scriptScope.Scopes, new FakeScope(textPosition), new ScriptScopeComparer())
					?? scriptScope;
			}
			return result;
		}

		/// <summary>
		/// Relies on the children being ordered by position. BinarySearch returns how many items
		/// compare equal to the probe, with the first one's index, so a positive count means some
		/// child contains the position; that child is searched in turn, and returned itself when
		/// none of its children contains the position.
		/// </summary>
		private static ScriptScope GetNestedScope(IList<IScriptScope> childs,
			ScriptScope scopePosition, IComparer<IScriptScope> comparer)
		{
			if (childs == null || childs.Count == 0)
				return null;

			int scopeIndex;
			if (Algorithms.BinarySearch(childs, scopePosition, comparer, out scopeIndex) > 0)
			{
				ScriptScope childScope = childs[scopeIndex] as ScriptScope;

				return GetNestedScope(childScope.Scopes, scopePosition, comparer) ?? childScope;
			}

			return null;
		}

		/// <summary>
		/// Returns the parent as a ScriptScope, or null for a non-script scope or at the root.
		/// </summary>
		public static ScriptScope GetNextScope(IScope scope)
		{
			var scriptScope = scope as ScriptScope;
			if (scriptScope == null)
				return null;

			return scriptScope.ParentScope as ScriptScope;
		}

		/// <summary>
		/// False for null; otherwise tests the QueryStatement flag, which may be combined with
		/// other flags.
		/// </summary>
		public static bool IsQueryStatement(IScriptScope scope)
		{
			return scope != null && (scope.Type & ScriptScopeType.QueryStatement) != 0;
		}

		public static bool IsCorrelatedScope(IScriptScope scope)
		{
			return scope != null && (scope.Type & ScriptScopeType.CorrelatedScope) != 0;
		}

		/// <summary>
		/// Accepts a Batch scope, or a Script scope whose moniker equals the active moniker;
		/// anything else yields null. For a project location, the parameters' moniker, when it
		/// names the project itself (compared ignoring case), is replaced by the project's own
		/// active moniker and the matching child is returned; with no match the scope itself is
		/// returned.
		/// </summary>
		private ScriptScope GetActiveScriptScope(IScope scope)
		{
			var selectScope = scope as ScriptScope;
			if (selectScope == null ||
			    (selectScope.Type != ScriptScopeType.Batch &&
			     (selectScope.Type != ScriptScopeType.Script ||
			      selectScope.Location.Moniker != Parameters.ActiveScriptMoniker)))
				return null;

			if (selectScope.Location.Type == LocationType.Project)
			{
				string activeScriptMoniker = Parameters.ActiveScriptMoniker;
				if (activeScriptMoniker.Equals(selectScope.Location.Moniker, StringComparison.InvariantCultureIgnoreCase))
					activeScriptMoniker = (selectScope as ProjectScope).ActiveScriptMoniker;
				foreach (ScriptScope childScope in selectScope.Scopes)
				{
					if (activeScriptMoniker == childScope.Location.Moniker)
						return childScope;
				}
			}
			return selectScope;
		}

		/// <summary>
		/// True when the scope's moniker is the active moniker, or when its root is the active
		/// project and that project's ActiveScriptMoniker names this scope.
		/// </summary>
		protected bool IsActiveScriptScope(IScope scope)
		{
			bool result = false;
			var currentScriptScope = scope as ScriptScope;
			if (currentScriptScope != null)
			{
				result = currentScriptScope.Location.Moniker == Parameters.ActiveScriptMoniker;
				if (!result)
				{
					IScriptScope currentScope = currentScriptScope;
					// Empty loop body: climbs to the root scope.
					for (; currentScope.ParentScope != null; currentScope = currentScope.ParentScope);
					result = currentScope.Location.Type == LocationType.Project &&
					         currentScope.Location.Moniker == Parameters.ActiveScriptMoniker &&
					         ((ProjectScope)(object)currentScope).ActiveScriptMoniker == currentScriptScope.Location.Moniker;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null for a non-script scope or when the code context asks for no local owner
		/// types.
		/// </summary>
		protected LocalOwners GetLocalOwners(IScope scope, IIncompletesStorage loader)
		{
			var scriptScope = scope as ScriptScope;
			if (scriptScope == null || Parameters.CodeContext.LocalOwnersMask == DeclarationType.None)
				return null;

			return GetAvailableLocalOwners(scriptScope, Parameters.DefaultOwners, loader);
		}

		/// <summary>
		/// Builds the owner mask, widening it with table source and reference types and with the
		/// types of linked declarations; the linked types are also added to
		/// Parameters.AllowedOwnersTypes, which outlives this call. Results are cached on the scope
		/// under the repository version and mask. Linked declarations and the scope's own owners
		/// get level 0; in a correlated scope each enclosing query statement adds its owners at the
		/// next level, stopping at the first parent that is not a query statement.
		/// </summary>
		protected virtual LocalOwners GetAvailableLocalOwners(ScriptScope scope, IDefaultNameMap defaultOwners,
			IIncompletesStorage loader)
		{
			var typeMask = Parameters.CodeContext.LocalOwnersMask;
			if ((typeMask & DeclarationType.LocalTableSourceOwners) != DeclarationType.None)
			{
				BitSet allRefsMask =
					Parameters.AllowedOwnersTypes & DeclarationType.TableSourceReferences;
				BitSet allTblSrcsMask =
					Parameters.AllowedOwnersTypes & DeclarationType.TableSource;

				typeMask |= allRefsMask | allTblSrcsMask;
			}

			var linkedDeclarations = GetLinkedDeclarations(scope);
			BitSet linkedMask = GetTypesMask(linkedDeclarations);

			if (linkedMask != DeclarationType.None)
			{
				Parameters.AllowedOwnersTypes |= linkedMask;
				typeMask |= linkedMask;
			}

			OwnersKey key = new OwnersKey
			{
				RepositoryVersion = loader.RepositoryVersion,
				OwnersTypes = typeMask,
			};

			LocalOwners result = scope?.GetLocalOwners(key) as LocalOwners;

			if (result != null)
				return result;

			int level = 0;
			result = Container.Resolve<LocalOwners>();
			result.Add(linkedDeclarations, level);
			// Registered before it is filled, so the cached object receives the owners added
			// below.
			scope.AddLocalOwners(key, result);

			bool isCorrelatedScope = IsCorrelatedScope(scope);
			ScriptScope parentScope;
			do
			{
				List<IDeclaration> localOwners = ExtractLocalOwners(scope, defaultOwners, typeMask, loader);
				if (localOwners != null && localOwners.Count > 0)
					result.Add(localOwners, level);

				++level;
				if (!isCorrelatedScope)
					break;

				parentScope = GetNextScope(scope);
				scope = parentScope;
			} while (IsQueryStatement(parentScope));

			return result;
		}

		/// <summary>
		/// Scopes that are not IExtendedScope have no linked declarations.
		/// </summary>
		private static IEnumerable<IDeclaration> GetLinkedDeclarations(IScope scope)
		{
			var extendedScope = scope as IExtendedScope;
			if (extendedScope == null)
				return CollectionUtils.GetEmptyEnumerable<IDeclaration>();

			var declarations = extendedScope.GetLinkedDeclarations();
			return declarations;
		}

		/// <summary>
		/// Combines the types of all linked declarations; an empty sequence yields None.
		/// </summary>
		private static BitSet GetTypesMask(IEnumerable<IDeclaration> linkedDeclarations)
		{
			BitSet mask = DeclarationType.None;
			foreach (IDeclaration decl in linkedDeclarations)
			{
				mask |= decl.Type;
			}
			return mask;
		}

		/// <summary>
		/// Accepts a reference whose type matches when it is already resolved, resolves now, or
		/// stays incomplete; Resolve runs only for references not yet resolved.
		/// </summary>
		protected virtual bool IsValidLocalOwner(IDeclarationReference reference, IDefaultNameMap defaultOwners, BitSet avaliableTypes, IIncompletesStorage loader)
		{
			return reference != null &&
				(reference.Type & avaliableTypes) != 0 &&
				(reference.State == ReferenceState.Resolved ||
				Resolver.Resolve(reference, defaultOwners, false, loader) ||
				reference.State == ReferenceState.Incomplete);
		}

		/// <summary>
		/// Collects owners in two passes. References are taken first, counting, by normalized text,
		/// those that are not column prefixes and have a target. Table sources then consume those
		/// counts: with two references to dbo.T counted, the first two table sources with that text
		/// are skipped as already covered, and a third is resolved and added. Returns null when
		/// nothing was found.
		/// </summary>
		private List<IDeclaration> ExtractLocalOwners(IScope scope, IDefaultNameMap defaultOwners,
			BitSet sourceTypes, IIncompletesStorage loader)
		{
			var scriptScope = scope as ScriptScope;
			if (scriptScope == null)
				return null;

			var result = new List<IDeclaration>();
			// Keys come from PrepareReferencedText; equality uses the name converter's comparison.
			var matchedRefs = new Dictionary<string, int>(new TableSourcesEqualityComparer(NameConverter));
			BitSet refsToFilter = sourceTypes & DeclarationType.TableSourceReferences;
			if (refsToFilter != 0)
			{
				var owners = scriptScope.GetDeclarations(refsToFilter);
				foreach (var owner in owners)
				{
					var reference = owner as IDeclarationReference;
					if (IsValidLocalOwner(reference, defaultOwners, refsToFilter, loader))
					{
						result.Add(reference);
						if ((reference.Type & DeclarationType.ColumnPrefix) == 0 && reference.ReferencedDeclaration != null)
						{
							string referenceText = PrepareReferencedText(reference.ReferenceText);
							int matchCount;
							if (!matchedRefs.TryGetValue(referenceText, out matchCount))
							{
								matchedRefs.Add(referenceText, 1);
							}
							else
								matchedRefs[referenceText] = ++matchCount;
						}
					}
				}
			}

			BitSet tblSrcsToFilter = sourceTypes & DeclarationType.TableSource;

			// When no reference was found, every matching table source is resolved and added
			// without any text matching.
			bool isAtLeastOneResolved = result.Count > 0;

			foreach (IDeclaration decl in scriptScope.DeclarationReferences)
			{
				var referencedDeclaration = decl as ReferenceDeclaration;
				if (referencedDeclaration != null && (referencedDeclaration.Type & tblSrcsToFilter) != DeclarationType.None)
				{
					if (isAtLeastOneResolved)
					{
						int matchCount;
						string referenceText = PrepareReferencedText(referencedDeclaration.ReferenceText);

						// Table sources with empty text are skipped in this branch only.
						if (!string.IsNullOrEmpty(referenceText))
						{
							if (matchedRefs.TryGetValue(referenceText, out matchCount))
							{
								if (--matchCount > 0)
									matchedRefs[referenceText] = matchCount;
								else
									matchedRefs.Remove(referenceText);
							}
							else if (CheckReferencedDeclaration(referencedDeclaration, loader))
								result.Add(referencedDeclaration.ReferencedDeclaration);
						}
					}
					else if (CheckReferencedDeclaration(referencedDeclaration, loader))
						result.Add(referencedDeclaration.ReferencedDeclaration);
				}
			}

			if (result.Count <= 0)
				return null;
			return result;
		}

		/// <summary>
		/// Passes each name part through ClearQuotes, rebuilds the name and lower-cases it, so
		/// letter case does not separate keys; null stays null.
		/// </summary>
		private string PrepareReferencedText(string text)
		{
			return text == null ? null : NameConverter.Build(NameConverter.Split(text).Select(f => NameConverter.ClearQuotes(f))).ToLowerInvariant();
		}

		/// <summary>
		/// Substitutes macros into the reference text first, which changes the reference itself,
		/// then requires the reference, its target and the target's virtual-owner parents to
		/// resolve.
		/// </summary>
		private bool CheckReferencedDeclaration(ReferenceDeclaration referencedDeclaration, IIncompletesStorage loader)
		{
			SubstituteMacroses(referencedDeclaration);
			return Resolver.Resolve(referencedDeclaration, Parameters.DefaultOwners, false, loader) &&
				referencedDeclaration.ReferencedDeclaration != null &&
				ResolveDeclaration(referencedDeclaration.ReferencedDeclaration, loader);
		}

		/// <summary>
		/// Resolves the declaration and then each parent while parents are ScriptVirtualOwner; the
		/// first failure stops the climb and returns false.
		/// </summary>
		private bool ResolveDeclaration(IDeclaration decl, IIncompletesStorage loader)
		{
			bool ret = false;
			do
			{
				ret = Resolver.Resolve(decl, Parameters.DefaultOwners, false, loader);
				decl = decl.Parent;
			} while (decl != null && decl is ScriptVirtualOwner && ret);

			return ret;
		}

		protected IList<IDeclaration> Macroses
		{
			get { return macroses; }
		}

		/// <summary>
		/// Works only when the current scope is a ScriptScope and the list is non-empty. A variable
		/// whose name matches one already returned is removed; the comparison is case-sensitive
		/// only when the new variable is marked IsQuoted.
		/// </summary>
		protected override IList<IDeclaration> FilterDeclarations(IList<IDeclaration> declarations, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
		{
			if (currentScriptScope is ScriptScope && !declarations.IsNullOrEmpty())
			{
				if ((searchCriteria.TypeFilter & DeclarationType.Variable) != 0)
				{
					for (int i = 0; i < declarations.Count; i++)
					{
						IDeclaration variable = declarations[i];
						if (variable.Type == DeclarationType.Variable)
						{
							StringComparison ctype = (variable.Properties != null) && variable.Properties.IsPropertySupported("IsQuoted") && variable.Properties.GetProperty<bool>("IsQuoted")
								? StringComparison.InvariantCulture
								: StringComparison.InvariantCultureIgnoreCase;

							if (scriptVariables.FindIndex(decl => string.Compare(decl.Name, variable.Name, ctype) == 0) < 0)
								scriptVariables.Add(variable);
							else
								declarations.RemoveAt(i--);
						}
					}
				}

				FilterSubqueryLocalOwners(declarations, searchCriteria.TypeFilter, loader);
			}

			return base.FilterDeclarations(declarations, searchCriteria, loader);
		}

		/// <summary>
		/// Applies only when the filter includes aliases or CTEs and changes the list in place.
		/// Subquery references are removed when their scope's span yields zero for the location,
		/// CTEs also when it yields a negative value, and a CTE already targeted by an alias in the
		/// same list is dropped, leaving the alias. References whose scope has no location are
		/// kept.
		/// </summary>
		private void FilterSubqueryLocalOwners(IList<IDeclaration> declarations, BitSet typeFilter, IIncompletesStorage loader)
		{
			BitSet subqueryMask = DeclarationType.Alias | DeclarationType.CteTable;
			if (declarations != null && (typeFilter & subqueryMask) != 0)
			{
				for (var declIndex = 0; declIndex < declarations.Count; declIndex++)
				{
					var decl = declarations[declIndex];
					var declReference = decl as SubqueryReferenceDeclaration;

					if (declReference != null && (declReference.Type & subqueryMask) != 0)
					{
						var refScope = declReference.ReferencedScope;
						if (refScope?.Location != null)
						{
							int spanContains = ((IScriptLocation)refScope.Location).Span.Contains(Parameters.Location);
							if (spanContains == 0 || (spanContains < 0 && decl.Type == DeclarationType.CteTable))
								declarations.RemoveAt(declIndex--);
							else if (decl.Type == DeclarationType.CteTable)
							{
								if (declarations.Any(x => x.Type == DeclarationType.Alias &&
																						((ReferenceDeclaration)x).ReferencedDeclaration == decl))
								{
									declarations.RemoveAt(declIndex--);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Columns and labels pass whatever their position. Other declarations fail when their
		/// TextSpan yields a negative result for the location or their StatementSpan yields zero;
		/// declarations without these properties pass.
		/// </summary>
		private bool CheckTextSpan(IDeclaration declaration)
		{
			if (declaration != null && !IsAnyOrderAccessible(declaration.Type) && declaration.Properties != null)
			{
				if (declaration.Properties.IsPropertySupported("TextSpan") &&
					declaration.Properties.GetProperty<TextSpan>("TextSpan").Contains(Parameters.Location) < 0)
					return false;
				
				if (declaration.Properties.IsPropertySupported("StatementSpan"))
				{
					TextSpan span = declaration.Properties.GetProperty<TextSpan>("StatementSpan");
					if (span != null && span.Contains(Parameters.Location) == 0)
						return false;
				}
			}

			return true;
		}

		private bool IsAnyOrderAccessible(BitSet type)
		{
			return type == DeclarationType.Column || type == DeclarationType.Label;
		}

		/// <summary>
		/// Invalid local owners are rejected before the base member rules run.
		/// </summary>
		protected override bool MemberFilter(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
		{
			if (IsInvalidLocalOwner(declaration))
				return false;

			return base.MemberFilter(declaration, searchCriteria);

		}

		/// <summary>
		/// Loads the macros, substitutes them into the entered name, then rebuilds the default
		/// owner map with each owner name substituted; only the first part of a substituted owner
		/// name is stored.
		/// </summary>
		protected void MacrosCheck(IScope scope)
		{
			macroses = InitializeMacroses(scope);

			SubstituteMacroses(Parameters.EnteredName);

			DefaultNameMap newOwners = new DefaultNameMap();

			foreach (KeyValuePair<BitSet, String> item in Parameters.DefaultOwners)
			{
				List<CriteriaInfo> macrosOwner = new List<CriteriaInfo> { new CriteriaInfo(item.Value) };
				SubstituteMacroses(macrosOwner);
				newOwners[item.Key] = macrosOwner[0].Text;
			}

			Parameters.DefaultOwners = newOwners;

		}

		/// <summary>
		/// Climbs to the root and returns its macro variables; a non-script scope yields an empty
		/// list.
		/// </summary>
		public static IList<IDeclaration> InitializeMacroses(IScope scope)
		{
			var selectScope = scope as IScriptScope;
			if (selectScope != null)
			{
				while (selectScope.ParentScope != null)
				{
					selectScope = selectScope.ParentScope;
				}
				return selectScope.GetDeclarations(DeclarationType.MacrosVariable);
			}

			return new List<IDeclaration>();
		}

		/// <summary>
		/// Splits the reference text, substitutes macro parts and writes the rebuilt text back,
		/// only for a ReferenceDeclaration; nothing happens when there are no macros or no parts.
		/// </summary>
		protected void SubstituteMacroses(IDeclarationReference referencedDeclaration)
		{
			string[] macrosList = NameConverter.Split(referencedDeclaration.ReferenceText, true);

			if (macroses != null && macroses.Count > 0 && macrosList != null && macrosList.Length != 0)
			{
				List<CriteriaInfo> name = macrosList.Select(e => new CriteriaInfo(e)).ToList();
				SubstituteMacroses(name);
				var refDecl = referencedDeclaration as ReferenceDeclaration;
				if (refDecl != null)
				{
					refDecl.SetReferenceText(NameConverter.Build(SchemaObjectNameFormat.NativeLongPart, name.Select(e => e.Text)));
				}
			}
		}

		/// <summary>
		/// Replaces each part whose text equals a macro name (case-sensitive) with the parts of the
		/// macro's reference text, cutting unquoted parts at the first parenthesis. Example: parts
		/// [a, M, c] with M splitting into [db, fn(1)] become [a, db, fn, c]; i moves from 1 to 2,
		/// so inserted parts are never expanded again. A macro that is not a reference leaves the
		/// part as it is.
		/// </summary>
		private void SubstituteMacroses(List<CriteriaInfo> name)
		{
			if (name == null || name.Count == 0 || macroses == null || macroses.Count == 0)
				return;

			for (var i = 0; i < name.Count; i++)
			{
				var namePart = name[i].Text;

				var macros = Algorithms.FindFirstWhere(macroses, decl => decl.Name == namePart) as IDeclarationReference;
				if (macros != null)
				{
					name.RemoveAt(i);
					string[] result = NameConverter.Split(macros.ReferenceText, true);
					if (result != null)
					{
						for (int j = 0; j < result.Length; j++)
						{
							if (!NameConverter.IsQuoted(result[j]))
							{
								int k = result[j].IndexOf('(');
								if (k >= 0)
								{
									result[j] = result[j].Substring(0, k);
								}
							}
						}

						var insRange = result.Select(e => new CriteriaInfo(e));
						name.InsertRange(i, insRange);
						// With an empty split the part is simply removed and i steps back, so the
						// part that moved into its place is checked next.
						i += (result.Length - 1);
					}
				}
			}
		}

		/// <summary>
		/// A declaration counts as available when its type is outside the context's
		/// LocalOwnersFilter, when there are no local owners, or when it is among them.
		/// </summary>
		protected virtual bool IsAvaliableLocalOwner(IDeclaration declaration, BitSet type)
		{
			return (type & Parameters.CodeContext.LocalOwnersFilter) == 0 ||
				localOwners == null || localOwners.Contains(declaration);
		}

		/// <summary>
		/// Judges by the referenced type when a reference has one. Available owners, and variables
		/// or parameters that are not table sources, are valid. With nothing entered, only aliases
		/// and constraints whose type is a table source remain valid; with one entered part, a
		/// non-constraint table source is invalid when its name equals that part, ignoring case.
		/// Longer entered names leave everything valid.
		/// </summary>
		private bool IsInvalidLocalOwner(IDeclaration declaration)
		{
			BitSet typeToValidate = declaration.Type;
			var declarationReference = declaration as IDeclarationReference;

			if (declarationReference != null && declarationReference.ReferencedType != null)
				typeToValidate = declarationReference.ReferencedType;

			if (IsAvaliableLocalOwner(declaration, typeToValidate))
				return false;

			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
			{
				if (!declaration.IsTableSource())
					return false;
			}

			if (Parameters.EnteredName.Count == 0)
			{
				return
					(declaration.Type != DeclarationType.Alias && declaration.Type != DeclarationType.Constraint) ||
					(typeToValidate & DeclarationType.TableSource) == 0;
			}
			if (Parameters.EnteredName.Count == 1)
			{
				if ((typeToValidate & DeclarationType.TableSource) != 0 && declaration.Type != DeclarationType.Constraint)
					return string.Compare(Parameters.EnteredName[0].Text, declaration.Name, true) == 0;
			}

			return false;
		}

		#endregion Non-Public Members

		/// <summary>
		/// Orders a child scope (x) against the probe (y): a zero result from Contains on the
		/// child's range marks a match, and the sign is flipped for the binary search.
		/// </summary>
		private class ScriptScopeComparer : IComparer<IScriptScope>
		{
			public int Compare(IScriptScope x, IScriptScope y)
			{
				return CalcScopeRange(x).Contains(y.TextSpan.Start) * -1;
			}

			/// <summary>
			/// Spans from the scope's start to its computed end, which for unclosed scopes comes
			/// from its siblings or parent.
			/// </summary>
			private TextSpan CalcScopeRange(IScriptScope scope)
			{
				return new TextSpan() { Start = scope.TextSpan.Start,
					End = GetScopeEnd(scope) };
			}

			/// <summary>
			/// A closed scope ends at its own end. An unclosed scope ends where its next sibling
			/// starts; as the last child it takes its parent's end, except Script and Batch scopes,
			/// which stay open to Int32.MaxValue. Example: an unclosed third statement of five ends
			/// at the fourth one's start.
			/// </summary>
			private Point GetScopeEnd(IScriptScope scope)
			{
				Point result = new Point(Int32.MaxValue, Int32.MaxValue);
				if (scope.Closed)
					return scope.TextSpan.End;

				int scopeIndex;
				bool lastScope = IsLastScope(scope, out scopeIndex);
				if (lastScope)
				{
					if (scope.Type != ScriptScopeType.Script &&
					 scope.Type != ScriptScopeType.Batch)
						result = GetScopeEnd(scope.ParentScope);
				}
				else
				{
					result = scope.ParentScope.Scopes[scopeIndex + 1].TextSpan.Start;
				}
				return result;
			}

			/// <summary>
			/// Scopes without a parent or directly under a Batch count as last, with index -1.
			/// </summary>
			private bool IsLastScope(IScriptScope scope, out int scopeIndex)
			{
				scopeIndex = -1;
				IScriptScope parentScope = scope.ParentScope;
				if (parentScope != null && parentScope.Type != ScriptScopeType.Batch)
				{
					scopeIndex = parentScope.Scopes.IndexOf(scope);
					return scopeIndex == parentScope.Scopes.Count - 1;
				}
				return true;
			}
		}

		/// <summary>
		/// Carries a zero-width span at the given position, which is all the comparer reads from
		/// the probe.
		/// </summary>
		private class FakeScope : ScriptScope
		{
			public FakeScope(Point position)
				: base(default(ScriptScopeType), new ScriptLocation(String.Empty, new TextSpan(position, position), Guid.Empty))
			{ }
		}

		/// <summary>
		/// Dictionary keys compare through the name converter; the hash uses quote-stripped text,
		/// so keys that compare equal must also match once quotes are stripped.
		/// </summary>
		private class TableSourcesEqualityComparer : IEqualityComparer<string>
		{
			private ISchemaObjectNameConverter nc;

			public TableSourcesEqualityComparer(ISchemaObjectNameConverter nc)
			{
				Guard.ArgumentNotNull(nc, "NameConverter is null");
				this.nc = nc;
			}

			public bool Equals(string x, string y)
			{
				return nc.Compare(x, y) == 0;
			}

			public int GetHashCode(string obj)
			{
				return nc.ClearQuotes(obj).GetHashCode();
			}
		}
	}
}
