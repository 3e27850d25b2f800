/*
 * Collects owner declarations from a list of scopes. For each scope, GetLocalOwners supplies a
 * LocalOwners pair. Its scope owners and correlated owners are each filtered by the code context's
 * LocalOwnersFilter flags and merged into two combined lists. The base list-returning search is
 * not supported, so Search is the entry point.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor;

namespace LocalOwnerSearch
{
	/// <summary>
	/// Searches ScopeOwners and CorrelatedOwners declarations in the specified scopes.
	/// </summary>
	internal class LocalOwnerSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<LocalOwners>
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LocalOwnerSearchStrategy(IIocContainer container, IDeclarationResolver resolver, SearchStrategyParameters parameters)
			: base(container, parameters)
		{
			Resolver = resolver;
		}

		#region IDeclarationSearchStrategy Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incompletes)
		{
			// Always throws, so the base search path cannot be used with this strategy.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Looks for ScopeOwners and CorrelatedOwners declarations in the specified scopes. Filters declarations by the context filter.
		/// </summary>
		/// <param name="scopes">List of scopes to search declaraions in</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LocalOwners Search(IList<IScope> scopes, IIncompletesStorage incompletes)
		{
			// Matches from every scope accumulate here in scope order; correlated owners go to the
			// second list.
			List<IDeclaration> scopeOwners = new List<IDeclaration>();
			List<IDeclaration> arrayOwners = new List<IDeclaration>();

			foreach (IScope curScope in scopes)
			{
				LocalOwners owners = GetLocalOwners(curScope, incompletes);
				// Scopes yielding null or empty owners are skipped, and each inner list is still
				// null-checked on its own.
				if (owners != null && !owners.IsEmpty)
				{
					if (owners.ScopeOwners != null)
						foreach (IDeclaration declaration in owners.ScopeOwners)
						{
							// A declaration is kept when its type shares at least one flag with
							// the filter, so a filter with no flags set rejects everything.
							if ((declaration.Type & Parameters.CodeContext.LocalOwnersFilter) != DeclarationType.None)
							{
								scopeOwners.Add(declaration);
							}
						}
					if (owners.CorrelatedOwners != null)
						foreach (IDeclaration declaration in owners.CorrelatedOwners)
						{
							if ((declaration.Type & Parameters.CodeContext.LocalOwnersFilter) != DeclarationType.None)
							{
								arrayOwners.Add(declaration);
							}
						}
				}
			}

			// A new result is returned even when no scope contributed anything.
			return new LocalOwners(scopeOwners, arrayOwners);
		}

		#endregion
	}
}
