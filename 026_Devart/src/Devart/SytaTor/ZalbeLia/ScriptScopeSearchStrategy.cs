/*
 * Finds declarations visible at a text position by narrowing the search to the script scope around
 * that position and then climbing through its parent scopes. PrepareScopeSearch resolves the
 * active script scope, finds the innermost scope at Parameters.Location, and loads macros
 * variables from the root scope to rewrite the entered name and default owners. SearchInternal
 * needs the initialScriptScope set there, and from it collects local owners: table sources of the
 * statement and, for correlated scopes, of enclosing query statements. BuildSearchTree and
 * MemberFilter use those owners. SearchInScopeInternal records the scope in currentScope, which
 * IsDeclarationAllowed and FilterDeclarations read to drop hidden, out-of-position or duplicate
 * declarations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

using Devart.SytaTor;

using Wintellect.PowerCollections;
using Point = System.Drawing.Point;
using IDefaultNameMap = Devart.SytaTor.IDefaultNameMap;
using SubqueryReferenceDeclaration = Devart.SytaTor.DeclarationRepository.SubqueryReferenceDeclaration;
using ReferenceDeclaration = Devart.SytaTor.DeclarationRepository.ReferenceDeclaration;
using ScriptScopeType = Devart.SytaTor.DeclarationRepository.ScriptScopeType;
using ScriptScope = Devart.SytaTor.DeclarationRepository.ScriptScope;
using DefaultNameMap = Devart.SytaTor.DefaultNameMap;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class ScriptScopeSearchStrategy : TreeBasedDeclarationSearchStrategy
	{
		/// <summary>
		/// Owners picked for the current code context from currentLocalOwners; null when there is
		/// no initial script scope or no local owners, and then IsAvaliableLocalOwner accepts every
		/// declaration.
		/// </summary>
		protected IList<IDeclaration> localOwners;
		protected ScriptScope initialScriptScope;
		/// <summary>
		/// Every variable already returned by FilterDeclarations on this instance, so that a
		/// variable with the same name met later in an outer scope is dropped.
		/// </summary>
		private List<IDeclaration> variables = new List<IDeclaration>();
		/// <summary>
		/// Set by FindParentScriptScope; null when the search root is neither a Project scope nor
		/// the active Text scope, and then no scope narrowing or macros handling takes place.
		/// </summary>
		private ScriptScope projectActiveScope;
		/// <summary>
		/// The scope being searched right now; SearchInScopeInternal moves it upward as it climbs,
		/// and the filters read it.
		/// </summary>
		private IScriptScope currentScope;
		private LocalOwners currentLocalOwners;
		/// <summary>
		/// When true, IsDeclarationAllowed skips the TextSpan and StatementSpan position checks.
		/// </summary>
		protected bool skipLocationCheck;
		/// <summary>
		/// MacrosVariable declarations of the root scope; null until MacrosCheck runs, which
		/// PrepareScopeSearch does only once per instance.
		/// </summary>
		private IList<IDeclaration> macroses;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ScriptScopeSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
			: base(container, parameters)
		{
		}

		protected ScriptScopeType InitialScopeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Unknown when PrepareScopeSearch found no script scope for the location.
				return initialScriptScope == null ? ScriptScopeType.Unknown : initialScriptScope.Type;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
		{
			if (this.currentLocalOwners != null && currentLocalOwners.IsHidden(declaration))
				return false;

			// Position checks only apply to declarations that carry a ScriptMoniker property, and
			// are skipped while a ProjectScope or a query statement is being searched.
			if (declaration.Properties != null && declaration.Properties.IsPropertySupported("ScriptMoniker")
				&& !this.skipLocationCheck && !(currentScope is ProjectScope) && !IsQueryStatement(currentScope) && !CheckCorrectInAllScripts(declaration))
			{
				return false;
			}

			return base.IsDeclarationAllowed(declaration, searchCriteria);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
		{
			this.projectActiveScope = FindParentScriptScope(scope);

			if (this.projectActiveScope != null)
			{
				initialScriptScope = FindScope(this.projectActiveScope, Parameters.Location) as ScriptScope;

				// An expression scope that has children is replaced by its first child, so the
				// search starts inside the expression instead of at its wrapper.
				if (initialScriptScope != null && ((initialScriptScope.Type.HasFlag(ScriptScopeType.Expression)) && initialScriptScope.Scopes.Count > 0))
					initialScriptScope = initialScriptScope.Scopes[0] as ScriptScope;

				// The located scope replaces the caller's scope for the base preparation, so the
				// base search starts at the caret instead of at the script root.
				scope = initialScriptScope;
			}

			base.PrepareScopeSearch(scopes, scope, loader);

			// The null check makes the rewrite of EnteredName and DefaultOwners happen once, even
			// if this instance is prepared again.
			if (this.projectActiveScope != null && this.macroses == null)
				MacrosCheck(this.projectActiveScope);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage loader)
		{
			// Set before the base search so that filters reading currentScope see the scope being
			// searched.
			currentScope = scope as IScriptScope;
			List<IDeclaration> res = base.SearchInScopeInternal(scope, loader);

			// Outside a correlated scope, aliases and mapped labels of outer scopes are not
			// visible, so these types are masked out for the parent-scope search; the finally
			// block restores the mask on every exit path, including the early return.
			var prev = Parameters.AllowedResultTypes;
			bool isCorrelated = IsCorrelatedScope(currentScope);
			if (!isCorrelated)
				Parameters.AllowedResultTypes &= ~(DeclarationType.Alias | DeclarationType.MappedLabel);
			try
			{
				// Climbs to the parent; a non-correlated scope also skips enclosing query
				// statements, so a plain subquery inside a SELECT inside a batch continues at the
				// batch. A correlated scope stops at its immediate parent.
				do
				{
					currentScope = GetNextScope(currentScope);

					// Reaching the top returns what has been found so far.
					if (null == currentScope)
						return res;
				}
				while (!isCorrelated && IsQueryStatement(currentScope));

				// Recursion appends outer results after inner ones, so declarations from inner
				// scopes come first; FilterDeclarations relies on this order to keep the innermost
				// variable.
				res.AddRange(SearchInScopeInternal(currentScope, loader));
			}
			finally
			{
				Parameters.AllowedResultTypes = prev;
			}

			return res;

		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			if (initialScriptScope != null)
			{
				// Local owners are computed once, from the initial scope only, not from each scope
				// visited later.
				this.currentLocalOwners = this.GetLocalOwners(initialScriptScope, loader);
				this.localOwners = this.currentLocalOwners?.GetOwnersForContext(Parameters.CodeContext);
				// Drops alias or CTE owners whose subquery span does not suit Parameters.Location,
				// just as FilterDeclarations does for results.
				this.ApplyTypeOffset(this.localOwners, Parameters.AllowedOwnersTypes, loader);
			}
			return base.SearchInternal(scopes, loader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override SearchTreeNode BuildSearchTree(SearchTreeBuilder treeBuilder)
		{
			return treeBuilder.BuildSearchTree(Parameters, localOwners, IsLookingForMembers);
		}

		///<summary>
		/// Finds script scope (child of parentScope) 
		/// which contains symbol at specified position (textPosition).
		///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IScope FindScope(IScope parentScope, Point textPosition)
		{
			// A scope that is not a script scope is returned unchanged. A project scope descends
			// into the child whose moniker matches its ActiveScriptMoniker; if none matches, the
			// project scope itself is returned.
			ScriptScope parentScriptScope = parentScope as ScriptScope;
			if (parentScriptScope == null)
				return parentScope;

			ScriptScope res = parentScriptScope;
			var pds = parentScriptScope as ProjectScope;
			if (pds != null)
			{
				string curActive = pds.ActiveScriptMoniker;
				foreach (ScriptScope child in pds.Scopes)
				{
					if (curActive == child.Location.Moniker)
					{
						return FindScope(child, textPosition);
					}
				}
			}
			else
				res = FindDeeper(parentScriptScope.Scopes, new ScopeAtPosition(textPosition), new ScopeSpanComparer()) ?? parentScriptScope;

			return res;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ScriptScope FindDeeper(IList<IScriptScope> childs, ScriptScope scopeForSearch, IComparer<IScriptScope> comparer)
		{
			// Binary search assumes the children are ordered by their text position; null or empty
			// children end the descent.
			if (childs == null || childs.Count == 0)
				return null;

			int index;
			int result = Algorithms.BinarySearch(childs, scopeForSearch, comparer, out index);

			// A positive result means a child contains the position. The descent goes into that
			// child's children and keeps the innermost match, falling back to the child itself.
			if (result > 0)
			{
				ScriptScope scope = childs[index] as ScriptScope;
				return FindDeeper(scope.Scopes, scopeForSearch, comparer) ?? scope;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ScriptScope GetNextScope(IScope scope)
		{
			ScriptScope current = scope as ScriptScope;

			if (current == null)
				return null;

			// Null for a non-script scope or at the root, which ends the upward walks in this
			// class.
			return current.ParentScope as ScriptScope;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsQueryStatement(IScriptScope scope)
		{
			return scope != null && (scope.Type & ScriptScopeType.QueryStatement) != 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsCorrelatedScope(IScriptScope scope)
		{
			return scope != null && (scope.Type & ScriptScopeType.Correlated) != 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ScriptScope FindParentScriptScope(IScope rootScope)
		{
			var scope = rootScope as ScriptScope;
			// Only a Project scope, or a Text scope whose moniker equals the active moniker, is
			// accepted; any other root gives null.
			if (scope == null
				|| (scope.Type != ScriptScopeType.Project
				&& (scope.Type != ScriptScopeType.Text || scope.Location.Moniker != Parameters.ActiveScriptMoniker)))
				return null;

			if (scope.Location.Type == LocationType.Project)
			{
				// Preserve compatibility with subscripts
				string activeScriptMoniker = Parameters.ActiveScriptMoniker;
				// When the parameters name the project itself, the project's own
				// ActiveScriptMoniker picks the child. The project name is compared ignoring case,
				// while the child is matched by exact string equality.
				if (activeScriptMoniker.Equals(scope.Location.Moniker, StringComparison.InvariantCultureIgnoreCase))
					activeScriptMoniker = (scope as ProjectScope).ActiveScriptMoniker;

				// and find activeScriptScope from projectScope.
				foreach (ScriptScope item in scope.Scopes)
				{
					if (activeScriptMoniker == item.Location.Moniker)
						return item;
				}
			}

			// A project scope with no matching child is returned as it is.
			return scope;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool IsActiveScriptScope(IScope scope)
		{
			bool res = false;
			var scriptScope = scope as ScriptScope;
			if (scriptScope != null)
			{
				// A scope counts as active if its own moniker is the active one, or if its root is
				// a project named by the active moniker whose ActiveScriptMoniker is this scope's
				// moniker.
				res = scriptScope.Location.Moniker == Parameters.ActiveScriptMoniker;
				if (!res)
				{
					IScriptScope ps = scriptScope;
					while (ps.ParentScope != null)
						ps = ps.ParentScope;

					res = ps.Location.Type == LocationType.Project && ps.Location.Moniker == Parameters.ActiveScriptMoniker && ((ProjectScope)ps).ActiveScriptMoniker == scriptScope.Location.Moniker;
				}
			}
			return res;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected LocalOwners GetLocalOwners(IScope scope, IIncompletesStorage loader)
		{
			var scriptScope = scope as ScriptScope;
			// Null when the scope is not a script scope or the code context asks for no local
			// owners; SearchInternal then leaves localOwners null as well.
			if (scriptScope != null && Parameters.CodeContext.LocalOwnersMask != DeclarationType.None)
				return GetAvailableLocalOwners(scriptScope, Parameters.DefaultOwners, loader);
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual LocalOwners GetAvailableLocalOwners(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			BitSet owners = Parameters.CodeContext.LocalOwnersMask;
			// When the context asks for local table-source owners, the allowed table-source
			// reference types and table-source types are added to the mask.
			if ((owners & DeclarationType.LocalTableSourceOwners) != DeclarationType.None)
			{
				var referenceTypes = Parameters.AllowedOwnersTypes & DeclarationType.TableSourceReferences;
				var declTypes = Parameters.AllowedOwnersTypes & DeclarationType.TableSource;
				owners |= referenceTypes | declTypes;
			}

			var linkedDeclarations = FindLinks(scope);
			BitSet ownersTypes = GetCommonTypes(linkedDeclarations);
			if (ownersTypes != DeclarationType.None)
			{
				// Types of linked declarations widen both the mask and the shared
				// Parameters.AllowedOwnersTypes, so later owner filtering for this search accepts
				// them too.
				Parameters.AllowedOwnersTypes |= ownersTypes;
				owners |= ownersTypes;
			}

			// The cache key holds the repository version and the mask, so a repository change or a
			// different mask builds a new set instead of reusing the cached one.
			var key = new OwnersKey()
				{
					RepositoryVersion = loader.RepositoryVersion,
					OwnersTypes = owners
				};
			var currentLocalOwners = scope != null ? scope.GetLocalOwners(key) as LocalOwners : null;
			if (currentLocalOwners != null)
				return currentLocalOwners;

			int level = 0;
			currentLocalOwners = Container.Resolve<LocalOwners>();
			currentLocalOwners.Add(linkedDeclarations, level);

			// The set is cached before it is filled; the loop below fills that same object, so the
			// cached entry ends up complete.
			scope.AddLocalOwners(key, currentLocalOwners);

			// Level 0 holds the scope's own owners. A correlated scope also adds the owners of
			// enclosing query statements at rising levels. Example: a correlated subquery inside a
			// SELECT inside a batch adds the subquery at 0 and the SELECT at 1, then stops because
			// the batch is not a query statement.
			var scopeIsCorrelated = IsCorrelatedScope(scope);
			ScriptScope parentScope = null;
			do
			{
				var refs = GetScopeLocalOwners(scope, defaultOwners, owners, loader);
				if (refs != null && refs.Count > 0)
					currentLocalOwners.Add(refs, level);

				level++;
				if (!scopeIsCorrelated)
					break;

				parentScope = GetNextScope(scope);

				scope = parentScope;
			}
			while (IsQueryStatement(parentScope));


			return currentLocalOwners;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<IDeclaration> FindLinks(IScope scope)
		{
			var ces = scope as IExtendedScope;
			if (ces == null)
				return CollectionUtils.GetEmptyEnumerable<IDeclaration>();
				
			var linkedDeclarations = ces.GetLinkedDeclarations();
			return linkedDeclarations;
				
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static BitSet GetCommonTypes(IEnumerable<IDeclaration> linkedDeclarations)
		{
			BitSet res = DeclarationType.None;
			foreach (var decl in linkedDeclarations)
			{
				res |= decl.Type;
			}
			return res;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool IsValidLocalOwner(IDeclarationReference reference, IDefaultNameMap defaultOwners, BitSet avaliableTypes, IIncompletesStorage loader)
		{
			// The type must fall within the mask. A NotDefined reference passes without resolving;
			// otherwise it passes when resolution succeeds, or when resolution fails but the
			// reference is a UserReference.
			return reference != null
				&& ((reference.Type & avaliableTypes) != 0ul)
				&& (reference.State == ReferenceState.NotDefined || Resolver.Resolve(reference, defaultOwners, false, loader) || reference.State == ReferenceState.UserReference);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<IDeclaration> GetScopeLocalOwners(IScope scope, IDefaultNameMap defaultOwners, BitSet avaliableTypes, IIncompletesStorage loader)
		{
			ScriptScope scriptscope = scope as ScriptScope;
			if (scriptscope == null)
				return null;

			// First pass: valid table-source references, counting the resolved ones that are not
			// column prefixes by their cleaned name.
			List<IDeclaration> references = new List<IDeclaration>();
			Dictionary<string, int> columnPrefixes = new Dictionary<string, int>(new NameEqualityComparer(NameConverter));
			BitSet refsTypes = avaliableTypes & DeclarationType.TableSourceReferences;
			if (refsTypes != 0ul)
			{
				foreach (var decl in scriptscope.GetDeclarations(refsTypes))
				{
					IDeclarationReference reference = decl as IDeclarationReference;

					if (IsValidLocalOwner(reference, defaultOwners, refsTypes, loader))
					{
						references.Add(reference);
						if ((reference.Type & DeclarationType.ColumnPrefix) == 0ul && reference.ReferencedDeclaration != null)
						{
							int count;
							string key = GetClearedNameWithQuotes(reference.ReferenceText);
							// Example: two resolved references with text "dbo.t" leave a count of
							// 2 for that key.
							if (!columnPrefixes.TryGetValue(key, out count))
								columnPrefixes.Add(key, 1);
							else
								columnPrefixes[key] = ++count;
						}
					}
				}
			}

			// Second pass: table-source references of the scope. When references were found, a
			// table source whose cleaned text has a count uses up one count instead of being
			// added. With a count of 2, three "dbo.t" sources add only the third, resolved.
			BitSet declTypes = avaliableTypes & DeclarationType.TableSource;
			bool hasReferences = references.Count > 0;
			foreach (IDeclarationReference reference in scriptscope.DeclarationReferences)
			{
				ReferenceDeclaration r = reference as ReferenceDeclaration;
				if (r != null && (r.Type & declTypes) != DeclarationType.None)
				{
					if (hasReferences)
					{
						int count;
						string referenceText = GetClearedNameWithQuotes(r.ReferenceText);
						// When references exist, a table source with empty or null text is neither
						// counted nor added.
						if (!String.IsNullOrEmpty(referenceText))
						{
							if (!columnPrefixes.TryGetValue(referenceText, out count))
							{
								if (ResolveReferenceDeclaration(r, loader))
									references.Add(r.ReferencedDeclaration);
							}
							else if ((--count) <= 0)
								columnPrefixes.Remove(referenceText);
							else
								columnPrefixes[referenceText] = count;
						}
					}
					else if (ResolveReferenceDeclaration(r, loader))
						references.Add(r.ReferencedDeclaration);
				}
			}

			// Returns null rather than an empty list; the caller checks for both.
			if (references.Count <= 0)
				return null;

			return references;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetClearedNameWithQuotes(string name)
		{
			if (name == null)
				return null;

			// Strips quotes from each name part, rebuilds the name and lowercases it invariantly,
			// so quoted and unquoted spellings of a name give the same key.
			return NameConverter.Build(NameConverter.Split(name).Select(s => NameConverter.ClearQuotes(s))).ToLowerInvariant();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ResolveReferenceDeclaration(ReferenceDeclaration reference, IIncompletesStorage loader)
		{
			// Rewrites the reference text in place with macros values before resolving, so the
			// stored reference keeps the substituted text.
			SubstituteMacroses(reference);

			// resolve reference to object
			bool referenceIsResolved = Resolver.Resolve(reference, Parameters.DefaultOwners, false, loader);

			// resolve object itself
			return referenceIsResolved
				&& reference.ReferencedDeclaration != null
				&& this.ResolveDeclaration(reference.ReferencedDeclaration, loader); ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ResolveDeclaration(IDeclaration decl, IIncompletesStorage loader)
		{
			bool res = false;
			// Resolves the declaration and then its parents for as long as each parent is a
			// ScriptVirtualOwner and the previous step succeeded; the result is that of the last
			// step taken.
			do
			{
				res = Resolver.Resolve(decl, Parameters.DefaultOwners, false, loader);
				decl = decl.Parent;
			}
			while (decl != null && decl is ScriptVirtualOwner & res);
			return res;
		}

		protected IList<IDeclaration> Macroses
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.macroses;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IList<IDeclaration> FilterDeclarations(IList<IDeclaration> declarations, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
		{
			// Only applies while a script scope is being searched and the list is not empty.
			if (currentScope is ScriptScope && !declarations.IsNullOrEmpty())
			{
				if ((searchCriteria.TypeFilter & DeclarationType.Variable) != 0ul)
				{
					for (int i = 0; i < declarations.Count; i++)
					{
						var variable = declarations[i];
						if (variable.Type != DeclarationType.Variable)
							continue;
						// Case-sensitive comparison is used only when the incoming variable is
						// marked IsQuoted; otherwise names match ignoring case.
						StringComparison ctype = variable.Properties != null && variable.Properties.IsPropertySupported("IsQuoted")
						                         && variable.Properties.GetProperty<bool>("IsQuoted")
						                         	? StringComparison.InvariantCulture
						                         	: StringComparison.InvariantCultureIgnoreCase;
						// The first variable of a name is kept and later ones are removed, both in
						// this list and in later calls. The i-- keeps the loop index correct after
						// RemoveAt.
						if (variables.FindIndex(decl => string.Compare(decl.Name, variable.Name, ctype) == 0) < 0)
							variables.Add(variable);
						else
							declarations.RemoveAt(i--);
					}
				}
				ApplyTypeOffset(declarations, searchCriteria.TypeFilter, loader);
			}
			return base.FilterDeclarations(declarations, searchCriteria, loader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyTypeOffset(IList<IDeclaration> declarations, BitSet types, IIncompletesStorage loader)
		{
			var typeFilter = DeclarationType.Alias | DeclarationType.CteTable;
			if (declarations != null && (types & typeFilter) != 0ul)
			{
				for (int i = 0; i < declarations.Count; i++)
				{
					var declaration = declarations[i];
					var decl = declaration as SubqueryReferenceDeclaration;
					if (decl != null && (decl.Type & typeFilter) != 0ul)
					{
						var scope = decl.ReferencedScope;
						if (scope != null
						    && scope.Location != null)
						{
							// An alias whose subquery span contains the location is removed, since
							// the caret sits inside its own subquery. A CTE is also removed when
							// Contains gives a negative result.
							int offsetResult = ((IScriptLocation)scope.Location).Span.Contains(Parameters.Location);
							if (offsetResult == 0 || (offsetResult < 0 && declaration.Type == DeclarationType.CteTable))
								declarations.RemoveAt(i--);
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CheckCorrectInAllScripts(IDeclaration declaration)
		{
			// Columns and labels skip these position checks.
			if (declaration != null && !IsSpecialDeclType(declaration.Type) && declaration.Properties != null)
			{
				if (declaration.Properties.IsPropertySupported("TextSpan")
				    && declaration.Properties.GetProperty<TextSpan>("TextSpan").Contains(this.Parameters.Location) < 0)
					return false;

				// A declaration is hidden while the location lies inside the statement that
				// declares it.
				if (declaration.Properties.IsPropertySupported("StatementSpan"))
				{
					TextSpan textSpan = declaration.Properties.GetProperty<TextSpan>("StatementSpan");
					if (textSpan != null && textSpan.Contains(this.Parameters.Location) == 0)
						return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsSpecialDeclType(BitSet type)
		{
			return type == DeclarationType.Column || type == DeclarationType.Label;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool MemberFilter(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
		{
			// IsNotContainsLocalOwner returns true to reject the declaration.
			if (IsNotContainsLocalOwner(declaration))
				return false;

			return base.MemberFilter(declaration, searchCriteria);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void MacrosCheck(IScope scope)
		{
			this.macroses = InitializeMacroses(scope);
			// Rewrites EnteredName in place before the default owners are rewritten.
			this.SubstituteMacroses(Parameters.EnteredName);

			var owners = new DefaultNameMap();
			// Each default owner name goes through substitution as a one-part name, and a new map
			// replaces the old one in Parameters.
			foreach (KeyValuePair<BitSet, string> pair in Parameters.DefaultOwners)
			{
				var tempCriteria = new List<CriteriaInfo>
					{
						new CriteriaInfo(pair.Value, MemberModifier.None)
					};
				this.SubstituteMacroses(tempCriteria);
				owners[pair.Key] = tempCriteria[0].Text;
			}
			Parameters.DefaultOwners = owners;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<IDeclaration> InitializeMacroses(IScope scope)
		{
			var parent = scope as IScriptScope;
			if (parent != null)
			{
				while (parent.ParentScope != null)
					parent = parent.ParentScope;

				// Macros are always taken from the root scope, so every nested scope sees the same
				// set.
				return parent.GetDeclarations(DeclarationType.MacrosVariable);
			}

			return new List<IDeclaration>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SubstituteMacroses(IDeclarationReference referencedDeclaration)
		{
			// Without macros, or when the text gives no parts, the reference text is left as it
			// was. Only ReferenceDeclaration instances get the rebuilt text.
			string[] order = this.NameConverter.Split(referencedDeclaration.ReferenceText, true);
			if (macroses != null && macroses.Count > 0 && order != null && order.Length > 0)
			{
				var names = order.Select(e => new CriteriaInfo(e, MemberModifier.None)).ToList();
				this.SubstituteMacroses(names);
				var ref2 = referencedDeclaration as ReferenceDeclaration;
				if (ref2 != null)
				{
					ref2.SetReferenceText(
						NameConverter.Build(SchemaObjectNameFormat.Default, names.Select(t => t.Text)));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SubstituteMacroses(List<CriteriaInfo> name)
		{
			if (name == null || name.Count <= 0)
				return;

			if (macroses != null && macroses.Count > 0)
			{
				// Substitute macros.
				for (int i = 0; i < name.Count; i++)
				{
					string namePart = name[i].Text;
					// Parts are matched against macros names by exact, case-sensitive string
					// equality. A match that is not a declaration reference leaves the part
					// unchanged.
					var macro = Algorithms.FindFirstWhere(this.macroses,
														decl => decl.Name == namePart);
					IDeclarationReference variable = macro as IDeclarationReference;
					if (variable != null)
					{
						name.RemoveAt(i);
						var splittedText = NameConverter.Split(variable.ReferenceText, true);
						if (splittedText != null)
						{
							// Remove function params to correct resolving
							for (int j = 0; j < splittedText.Length; j++)
							{
								// A call suffix is cut from unquoted parts so the result resolves
								// as an object name; quoted parts keep their parentheses.
								if (!NameConverter.IsQuoted(splittedText[j]))
								{
									var temp = splittedText[j];
									int index = temp.IndexOf('(');
									if (index >= 0)
										splittedText[j] = temp.Substring(0, index);
								}
							}
							IEnumerable<CriteriaInfo> tmpActives = splittedText.Select(e => new CriteriaInfo(e, MemberModifier.None));
							name.InsertRange(i, tmpActives);
							// Skips the inserted parts so they are not substituted again. Example:
							// [m, col] with macro m = "db.fn(1)" becomes [db, fn, col]; i becomes
							// 1, and the loop step moves it to col.
							i += splittedText.Length - 1;
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool IsAvaliableLocalOwner(IDeclaration declaration, BitSet type)
		{
			// Passes when the type is outside the context's LocalOwnersFilter, when no local
			// owners were computed, or when the declaration is one of them.
			return (type & Parameters.CodeContext.LocalOwnersFilter) == 0ul || localOwners == null || localOwners.Contains(declaration);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsNotContainsLocalOwner(IDeclaration declaration)
		{
			// For a reference, the type of the referenced object decides, not the reference's own
			// type.
			BitSet itype = declaration.Type;
			var reference = declaration as IDeclarationReference;
			if (reference != null && reference.ReferencedType != null)
				itype = reference.ReferencedType;

			if (IsAvaliableLocalOwner(declaration, itype))
				return false;

			// Variables and parameters that are not table sources are always kept.
			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
			{
				if (!declaration.IsTableSource())
					return false;
			}

			// With no entered name, a declaration is kept only if it is an alias or constraint
			// whose type is a table source.
			if (Parameters.EnteredName.Count == 0)
				return declaration.Type != DeclarationType.Alias && declaration.Type != DeclarationType.Constraint
				       || (itype & DeclarationType.TableSource) == 0ul;

			if (Parameters.EnteredName.Count == 1)
			{
				// With one entered part, a non-constraint table source is rejected when its name
				// equals that part, ignoring case; other declarations are kept, as they are for
				// longer entered names.
				if ((itype & DeclarationType.TableSource) != 0ul && declaration.Type != DeclarationType.Constraint)
					return string.Compare(Parameters.EnteredName[0].Text, declaration.Name, true) == 0;
				return false;
			}

			return false;
		}

		private class ScopeSpanComparer : IComparer<IScriptScope>
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public int Compare(IScriptScope x, IScriptScope y)
			{
				// Negates Contains so that a zero still means the probe's start lies within the
				// child's borders, which is what the binary search treats as a match.
				return this.GetScopeBorders(x).Contains(y.TextSpan.Start) * -1;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private TextSpan GetScopeBorders(IScriptScope scope)
			{
				return new TextSpan
				{
					Start = scope.TextSpan.Start,
					End = this.GetScopeClosingBorder(scope)
				};
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private Point GetScopeClosingBorder(IScriptScope scope)
			{
				Point p = new Point(int.MaxValue, int.MaxValue);
				// A closed scope ends at its own end. An open scope ends where its next sibling
				// starts; if it is the last child, it ends at its parent's border. An open
				// top-level Text or Project scope has no end, shown by the maximum point.
				if (scope.Closed)
					return scope.TextSpan.End;
				int parentScopeIndex;
				if (this.GetScopeIndex(scope, out parentScopeIndex))
				{
					if (scope.Type != ScriptScopeType.Text && scope.Type != ScriptScopeType.Project)
						return this.GetScopeClosingBorder(scope.ParentScope);
				}
				else
					return scope.ParentScope.Scopes[parentScopeIndex + 1].TextSpan.Start;
				return p;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private bool GetScopeIndex(IScriptScope scope, out int index)
			{
				// Returns true for a scope that has no parent, whose parent is a project, or that
				// is the last child; index stays -1 in the first two cases.
				index = -1;
				IScriptScope parentScope = scope.ParentScope;
				if (parentScope != null && parentScope.Type != ScriptScopeType.Project)
				{
					index = parentScope.Scopes.IndexOf(scope);
					return index == parentScope.Scopes.Count - 1;
				}
				return true;
			}
		}

		private class ScopeAtPosition : ScriptScope
		{
			/// <summary>
			/// Zero-width span at the position, so the comparer tests only that point.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ScopeAtPosition(Point position)
				: base(ScriptScopeType.Unknown, new ScriptLocation(string.Empty, new TextSpan(position, position), Guid.Empty))
			{
			}
		}

		private class NameEqualityComparer : IEqualityComparer<string>
		{
			private readonly ISchemaObjectNameConverter nameConverter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public NameEqualityComparer(ISchemaObjectNameConverter nc)
			{
				Guard.ArgumentNotNull(nc, "NameConverter is null");
				this.nameConverter = nc;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool Equals(string x, string y)
			{
				// Equality uses the converter's name comparison.
				return nameConverter.Compare(x, y) == 0;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int GetHashCode(string obj)
			{
				// Hashes the quote-stripped text; the keys are already lowercased by
				// GetClearedNameWithQuotes, so names that compare equal land in the same bucket.
				return this.nameConverter.ClearQuotes(obj).GetHashCode();
			}
		}
	}
}
