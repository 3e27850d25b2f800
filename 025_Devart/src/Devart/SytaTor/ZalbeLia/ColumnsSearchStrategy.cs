/*
 * Gathers column declarations for a list of scopes. Each scope's owners come from the base class's
 * GetLocalOwners, and every owner without the ColumnPrefix flag adds its Column members, fetched
 * through GetMembers with the shared loader. Results are appended in scope order without removing
 * duplicates.
 */
using System;
using System.Collections.Generic;

using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class ColumnsSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        /// <summary>
        /// The resolver is taken from the caller, not from the container.
        /// </summary>
        public ColumnsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, IDeclarationResolver resolver)
            : base (container, parameters)
        {
            Resolver = resolver;
        }

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return this.SearchInScopes(scopes, loader);
        }

        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            List<IDeclaration> result = new List<IDeclaration>();
            foreach (IScope scope in scopes)
            {
                IList<IDeclaration> declarations = null;
                LocalOwners localOwners = 
                    GetLocalOwners(scope, loader);
                // A null LocalOwners or a null owner list makes the scope contribute nothing.
                if (localOwners != null)
                    declarations = localOwners.ScopeOwners;
                if (declarations != null)
                {
                    foreach (IDeclaration decl in declarations)
                    {
                        // Owners flagged as column prefixes are skipped.
                        if ((decl.Type & DeclarationType.ColumnPrefix) == DeclarationType.None)
                        {
                            result.AddRange(
                                this.GetMembers(decl, new DeclarationSearchCriteria(DeclarationType.Column), loader)
                                );
                        }
                    }
                }
            }

            return result;
        }
    }
}
