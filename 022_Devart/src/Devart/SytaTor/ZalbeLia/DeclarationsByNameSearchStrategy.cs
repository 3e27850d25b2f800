/*
 * Finds declarations by name in script scopes and drops built-in variables from the results. The
 * search itself goes through the inherited SearchInScopes.
 */
using System.Collections.Generic;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia
{
	public class DeclarationsByNameSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		public DeclarationsByNameSearchStrategy( IIocContainer container, SearchStrategyParameters parameters )
			: base( container, parameters )
		{
			// The environment in the parameters selects which resolver the container returns.
			Resolver = container.Resolve<IDeclarationResolver>( parameters.Environment );
		}

		#region IDeclarationSearchStrategy<IList<IDeclaration>> Members

		public IList<IDeclaration> Search( IList<IScope> scopes, IIncompletesStorage loader )
		{
			return SearchInScopes( scopes, loader );
		}

		public IList<IDeclaration> FilterResults( IList<IDeclaration> list )
		{
			// Skip built-in variables
			return DeclarationFilter.FilterBuiltInVariables( list );
		}

		#endregion
	}
}
