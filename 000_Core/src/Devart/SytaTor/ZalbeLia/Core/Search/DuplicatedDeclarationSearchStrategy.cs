using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    /// <summary>
    /// Finds another declaration of the path's kind, under the same owner, that already bears the
    /// new name (a rename to it would clash); null when there is none. Names are compared ignoring case.
    /// </summary>
    public class DuplicatedDeclarationSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private readonly string name;
        private readonly DeclarationPath path;

        public DuplicatedDeclarationSearchStrategy(string name, DeclarationPath path, SearchStrategyParameters parameters)
        {
            this.name = name;
            this.path = path;
            Parameters = parameters;
        }

        public SearchStrategyParameters Parameters { get; }

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            IDeclaration renamed = path.Declaration;
            foreach (IScope scope in scopes)
                foreach (IDeclaration declaration in scope.GetDeclarations(path.Type))
                    if (declaration != renamed && declaration.Parent == renamed?.Parent
                        && string.Equals(declaration.Name, name, StringComparison.OrdinalIgnoreCase))
                        return declaration;
            return null;
        }
    }
}
