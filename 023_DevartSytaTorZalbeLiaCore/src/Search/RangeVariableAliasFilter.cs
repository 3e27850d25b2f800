/*
 * Rejects alias and CTE declarations during a search when they fail a range-variable test against
 * the search location; all other declarations pass. Init supplies the declarations, and the alias
 * references among them are gathered lazily to see whether a CTE is itself aliased.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	class RangeVariableAliasFilter : IDeclarationFilter
	{
		private readonly SearchStrategyParameters parameters;
		private readonly BitSet searchType;
		/// <summary>
		/// Set by Init and read lazily through AliasDeclarations, so Init must run before IsAllowed
		/// checks a CTE.
		/// </summary>
		private IEnumerable<IDeclaration> declarations;
		private IEnumerable<ReferenceDeclaration> _aliasDeclarations;

		public RangeVariableAliasFilter(SearchStrategyParameters parameters, BitSet searchType)
		{
			this.parameters = parameters;
			this.searchType = searchType;
		}

		public bool IsSingleScopeFilter { get { return true; } }

		public void Init(IEnumerable<IDeclaration> declarations)
		{
			this.declarations = declarations;
		}

		public bool IsAllowed(IDeclaration declaration)
		{
			return !IsAliasForRangeVariable(declaration);
		}

		private IEnumerable<ReferenceDeclaration> AliasDeclarations
		{
			get
			{
				return _aliasDeclarations ??
					(_aliasDeclarations = declarations.Where(d => d.Type == DeclarationType.Alias)
					.OfType<ReferenceDeclaration>());
			}
		}

		private static readonly BitSet RealAliasMask = DeclarationType.Alias | DeclarationType.CteTable;

		private bool IsAliasForRangeVariable(IDeclaration declaration)
		{
			// If the search type has neither alias nor CTE bits, every declaration is allowed.
			if (declaration != null && (searchType & RealAliasMask) != (BitSet)0ul)
			{
				var alias = declaration as SubqueryReferenceDeclaration;
				if (alias != null && (alias.Type & RealAliasMask) != (BitSet)0ul)
				{
					return !IsRangeVariable(alias);
				}
			}

			return false;
		}

		private bool IsRangeVariable(SubqueryReferenceDeclaration alias)
		{
			var referenceScope = alias.ReferencedScope;
			var scriptLocation = referenceScope?.Location as IScriptLocation;
			// An alias with no referenced scope or no script location counts as a range variable
			// and is kept.
			if (referenceScope == null || scriptLocation == null)
				return true;
			int rel = scriptLocation.Span.Contains(parameters.Location);
			bool isAliasOfCte = alias.Type == DeclarationType.CteTable;

			// Example: a plain alias with rel 0 fails all three tests, so this returns false and
			// IsAllowed rejects it. A CTE that passes a test is still rejected if some alias
			// declaration references it.
			if (rel > 0 ||
				(rel < 0 && !isAliasOfCte) ||
				(rel == 0 && isAliasOfCte && isDegeneratedRecursiveCte(referenceScope.Type)))
				return !(isAliasOfCte && AliasDeclarations.Any(a => a.ReferencedDeclaration == alias));
			return false;
		}

		private bool isDegeneratedRecursiveCte(ScriptScopeType scopeType)
		{
			return scopeType.HasFlag(ScriptScopeType.DegenerateRecursiveCte);
		}
	}
}
