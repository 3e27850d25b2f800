/*
 * Collects local owner declarations from a list of scopes into one LocalOwners result, keeping
 * each owner's level and the scopes' identification field names.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using System;
using System.Collections.Generic;
namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class LocalOwnersSearchStrategy : TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<LocalOwners>
	{
		public               LocalOwnersSearchStrategy(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
		{
		}

		protected override   IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incompletes)
		{
			// This strategy runs only through Search; the base class's list-returning path throws.
			throw new InvalidOperationException();
		}

		public LocalOwners   Search(IList<IScope> scopes, IIncompletesStorage incompletes)
		{
			scopes  = this.PrepareSearch(scopes, incompletes);
			// A new LocalOwners is resolved on each call, so nothing carries over from earlier
			// searches.
			LocalOwners localOwners  = this.Container.Resolve<LocalOwners>();
			foreach (IScope scope in scopes)
			{
				LocalOwners localOwners2 = this.GetLocalOwners(scope, incompletes);
				if (localOwners2 != null && !localOwners2.IsEmpty)
				{
					foreach (IDeclaration declaration in localOwners2.GetAllOwners(null))
					{
						// Owners whose type shares no flag with the allowed types are dropped, but
						// the scope's identification field names are still joined.
						if ((declaration.Type & this.Parameters.AllowedLocalOwnersTypes) != DeclarationType.None)
						{
							localOwners.Add(declaration, localOwners2.GetOwnerLevel(declaration));
						}
					}
					localOwners.JoinIdentificationFieldNames(localOwners2.GetIdentificationFieldNames());
				}
			}
			return localOwners;
		}

		public LocalOwners   FilterResults(LocalOwners results)
		{
			// Results are returned unchanged.
			return results;
		}
	}
}
