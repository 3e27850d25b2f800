/*
 * Gathers the table sources (local owners) visible in the given scopes into one LocalOwners set,
 * keeping each owner's level. Search prepares the scope list and asks each scope for its local
 * owners. It adds only declarations whose type passes the code context's LocalOwnersFilter. The
 * list-returning SearchInternal path throws, so this strategy works only through Search.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	using System.Runtime.CompilerServices;

	internal class TableSourceSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<LocalOwners>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TableSourceSearchStrategy(IIocContainer container, IDeclarationResolver resolver, SearchStrategyParameters parameters): base(container, parameters)
		{
			// The resolver comes from the caller here rather than from the container.
			this.Resolver = resolver;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			throw new InvalidOperationException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LocalOwners Search(IList<IScope> scopes, IIncompletesStorage loader)
		{
			scopes = this.PrepareSearch(scopes, loader);
			LocalOwners localTableSource = Container.Resolve<LocalOwners>();

			foreach (IScope scope in scopes)
			{
				LocalOwners result = this.GetLocalOwners(scope, loader);
				// Scopes that return null or an empty set are skipped.
				if (result != null && !result.IsEmpty)
				{
					foreach (IDeclaration decl in result.GetAllOwners())
					{
						if ((decl.Type & this.Parameters.CodeContext.LocalOwnersFilter) != DeclarationType.None)
						{
							localTableSource.Add(decl, result.GetOwnerLevel(decl));
						}
					}
				}
			}
			return localTableSource;
		}
	}
}
