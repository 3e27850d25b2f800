/*
 * Lists the members of the declaration found at a path as models for that path's version. The path
 * is resolved first. Its result, any incomplete path info, a resolver for the search environment
 * and the default owners at the caller's location together drive the member lookup. The code
 * context's predicate then drops the members it rejects.
 */
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils
{
	public class DeclarationMembersProvider : DataProviderBase, IDeclarationMembersProvider
	{        
        public DeclarationMembersProvider(IIocContainer container)
            : base(container)
		{
		}

        public DeclarationModelListResult GetMembers(DeclarationPath path, BitSet membersFilter, ISearchStrategyParameters parameters)
        {
            var searchPathResult = DeclarationByPathSearchStrategy.SearchPath(path);

            var declarationResolver = Container.Resolve<IDeclarationResolver>(parameters.Environment);

            var declarations = searchPathResult.Result.GetMembers(
                membersFilter, 
                searchPathResult.IncompleteInfo, 
                declarationResolver, 
                parameters.Environment.GetDefaultOwners(parameters.Location))
                .Where(d => parameters.CodeContext.MembersFilterPredicate(d, parameters));

            // The path result is returned alongside the models, not only used for the lookup.
            var model = GetModelList(declarations, path.Version);
            return new DeclarationModelListResult(model, searchPathResult);
        }
	}
}
