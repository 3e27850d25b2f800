/*
 * Collects Column declarations reachable from the local owners of each scope. Search hands the
 * scopes to the inherited SearchInScopes, SearchInternal overrides the base search hook, and
 * FilterResults returns its list unchanged. The caller passes in the resolver instead of the
 * strategy taking it from the container.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia
{
	public class ColumnsSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		public ColumnsSearchStrategy( IIocContainer container, SearchStrategyParameters parameters, IDeclarationResolver resolver )
			: base( container, parameters )
		{
			Resolver = resolver;
		}

		#region IDeclarationSearchStrategy<IList<IDeclaration>> Members

		public IList<IDeclaration> Search( IList<IScope> scopes, IIncompletesStorage loader )
		{
			return SearchInScopes( scopes, loader );
		}

		public IList<IDeclaration> FilterResults( IList<IDeclaration> list )
		{
			return list;
		}

		protected override IList<IDeclaration> SearchInternal( IList<IScope> scopes, IIncompletesStorage loader )
		{
			var result = new List<IDeclaration>();

			foreach ( var scope in scopes )
			{
				IList<IDeclaration> columnPrefixes = null;
				// Scopes with no local owners, or whose owners give a null list, add nothing to
				// the result.
				var localOwners = GetLocalOwners( scope, loader );

				if ( localOwners != null )
				{
					columnPrefixes = localOwners.ScopeOwners;
				}

				if ( columnPrefixes != null )
				{
					foreach ( var columnPrefix in columnPrefixes )
					{
						// Only owners whose type has no ColumnPrefix bit set are asked for their
						// Column members, and the results of all scopes are appended in scope
						// order.
						if ( ( columnPrefix.Type & DeclarationType.ColumnPrefix ) == DeclarationType.None )
						{
							result.AddRange( GetMembers( columnPrefix, new DeclarationSearchCriteria( DeclarationType.Column ), loader ) );
						}
					}
				}
			}

			return result;
		}

		#endregion
	}
}
