/*
 * Finds declarations by running the tree-based scope search inherited from
 * TreeBasedDeclarationSearchStrategy over the given scopes and loader. The results are then passed
 * whole to DeclarationFilter.FilterBuiltInVariables.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	public class DeclarationsByNameSearchStrategy : TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		public DeclarationsByNameSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
			: base(container, parameters)
		{
		}

		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
		{
			return base.SearchInScopes(scopes, loader);
		}

		/// <summary>
		/// The list is handed on unchanged, and FilterBuiltInVariables decides what is removed.
		/// </summary>
		public IList<IDeclaration> FilterResults(IList<IDeclaration> list)
		{
			return DeclarationFilter.FilterBuiltInVariables(list);
		}
	}
}
