/*
 * Exposes the base class's scope search as a list-returning strategy and adds no filtering of its
 * own.
 */
using System;
using System.Collections.Generic;

using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{    
    public class DeclarationsByNameSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {        
        public DeclarationsByNameSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            : base (container, parameters)
        {
            // The resolver comes from the container, keyed by the parameters' environment.
            Resolver = container.Resolve<IDeclarationResolver>(parameters.Environment);
        }

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return this.SearchInScopes(scopes, loader);
        }
    }
}
