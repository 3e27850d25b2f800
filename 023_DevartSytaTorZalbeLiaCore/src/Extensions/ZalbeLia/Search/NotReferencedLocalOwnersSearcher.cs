/*
 * Gathers the local owners available in each scope into a single LocalOwners result. An owner is
 * kept only if its type is among the allowed local owner types, and it keeps its owner level from
 * the source scope. Identification field names from each non-empty scope are also merged in.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Extensions.ZalbeLia.Search
{
    internal class NotReferencedLocalOwnersSearcher : TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<LocalOwners>
	{
		public NotReferencedLocalOwnersSearcher(IIocContainer container, SearchStrategyParameters parameters) : base (container, parameters)
		{
		}
        
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
		{
			// The list-based search path always throws here; results are produced only through
			// Search.
			throw new InvalidOperationException();
		}

		public LocalOwners Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
		{
            // PrepareSearch may replace the incoming scope list, so the loop below iterates over
            // what it returns.
            scopes = PrepareSearch(scopes, incompletesStorage);
            LocalOwners resultLocalOwners = Container.Resolve<LocalOwners>();
			foreach (IScope scope in scopes)
			{
				LocalOwners localOwners = GetLocalOwners(scope, incompletesStorage);
				if (localOwners != null && !localOwners.IsEmpty)
				{
					foreach (IDeclaration localOwner in localOwners.GetAllOwners(null))
					{
						// The type is tested as a bit mask against the allowed types; an owner
						// with no bits in common is dropped.
						if ((localOwner.Type & Parameters.AllowedLocalOwnersTypes) != DeclarationType.None)
						{
							resultLocalOwners.Add(localOwner, localOwners.GetOwnerLevel(localOwner));
						}
					}
                    // Field names are joined only for scopes that produced a non-empty owner set,
                    // whether or not any of its owners passed the type test.
                    resultLocalOwners.JoinIdentificationFieldNames(localOwners.GetIdentificationFieldNames());
				}
			}
			return resultLocalOwners;
		}
        
		public LocalOwners FilterResults(LocalOwners item)
		{
			return item;
		}
	}
}
