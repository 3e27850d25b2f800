/*
 * Declaration filter that hides subquery and CTE references that are not visible from the search
 * location. It acts only when the filtered types include Alias or CteTable, and it leaves every
 * other declaration alone. Init must be called with the scope's declarations before IsAllowed,
 * because alias lookups read them.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell.Common;
using System.Collections.Generic;
using System.Linq;
namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class SubqueryScopeFilter : IDeclarationFilter
	{
		private IEnumerable<IDeclaration>                    declarations;

		private IEnumerable<ReferenceDeclaration>            aliases;

		private readonly SearchStrategyParameters            parameters;

		private readonly BitSet                              filteredTypes;

		public                                               SubqueryScopeFilter(SearchStrategyParameters parameters, BitSet filteredTypes)
		{
			this.parameters     = parameters;
			this.filteredTypes  = filteredTypes;
		}

		/// <summary>
		/// The filter applies within a single scope.
		/// </summary>
		public bool                                          IsSingleScopeFilter => true;

		public void                                          Init(IEnumerable<IDeclaration> declarations)
		{
			this.declarations  = declarations;
		}

		public bool                                          IsAllowed(IDeclaration declaration)
		{
			return !this.IsHidden(declaration);
		}

		private IEnumerable<ReferenceDeclaration>            GetAliases()
		{
			// Aliases are taken from the declarations given to Init the first time they are
			// needed, and that result is cached for later calls.
			return this.aliases ?? (this.aliases = Enumerable.OfType<ReferenceDeclaration>(Enumerable.Where(this.declarations, (IDeclaration d) => d.Type == DeclarationType.Alias)));
		}

		private bool                                         IsHidden(IDeclaration declaration)
		{
			// Null declarations, and any declaration when no subquery type is being filtered, are
			// never hidden.
			if (declaration != null && (this.filteredTypes & SubqueryScopeFilter.SubqueryTypes) != (BitSet)0UL)
			{
				SubqueryReferenceDeclaration subquery = declaration as SubqueryReferenceDeclaration;
				if (subquery != null && (subquery.Type & SubqueryScopeFilter.SubqueryTypes) != (BitSet)0UL)
				{
					return !this.IsVisible(subquery);
				}
			}
			return false;
		}

		private bool                                         IsVisible(SubqueryReferenceDeclaration declaration)
		{
			IScriptScope referencedScope = declaration.ReferencedScope;
			IScriptLocation scriptLocation = (referencedScope == null ? null : referencedScope.Location) as IScriptLocation;
			// A reference with no scope, or with a location that is not a script location, counts
			// as visible.
			if (referencedScope == null || scriptLocation == null)
			{
				return true;
			}
			int num  = scriptLocation.Span.Contains(this.parameters.Location);
			bool type  = declaration.Type == DeclarationType.CteTable;
			// Visible when Contains returns a positive result; when it returns a negative result
			// and the reference is not a CTE; or when it returns zero for a CTE whose scope is a
			// union. A CTE is also hidden if any alias in the scope refers to it.
			return (num > 0 || (num < 0 && !type || (num != 0 ? false : type && ((referencedScope as IScriptScope).Type).HasFlag(ScriptScopeType.Union)))) && (!type || !Enumerable.Any<ReferenceDeclaration>(this.GetAliases(), (ReferenceDeclaration d) => d.ReferencedDeclaration == declaration));
		}

		private static readonly BitSet SubqueryTypes = DeclarationType.Alias | DeclarationType.CteTable;
	}
}
