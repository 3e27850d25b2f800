/*
 * Narrows a by-name declaration search to a single owner: for a ScriptScope, the result holds the
 * composite declaration that GetLocalOwner(null) returns, and otherwise it is empty. A nested
 * column type keeps its own type when cloned.
 */
using System.Collections.Generic;

#region Updated namespaces
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
#endregion Updated namespaces

namespace Devart.SytaTor.ZalbeLia.Core.Adapters.PostgreSqlCloud.Search
{
    class LocalOwnerSearchStrategy : DeclarationsByNameSearchStrategy
    {
        public LocalOwnerSearchStrategy(IIocContainer iocContainer, SearchStrategyParameters searchStrategyParameters):base(iocContainer,searchStrategyParameters)
        { 
        }

        #region Overrides

        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage storage)
        {
            // A scope other than ScriptScope, or an owner that is not an ICompositeDeclaration,
            // leaves owner null.
            ICompositeDeclaration owner = scope is ScriptScope ? GetLocalOwner(null) as ICompositeDeclaration : null;
            if (owner == null)
            {
                // Callers get an empty list here, never null.
                return new List<IDeclaration>();
            }
            return new List<IDeclaration>(){owner};
        }

        private class LocalColumnDeclaration : ColumnDeclaration
        { 
            public LocalColumnDeclaration(string name, SytaTor.ILocation Location) :
                base(name, null, Location)
            { }

            /// <summary>
            /// Cloning through this constructor again passes null as the base's second argument,
            /// and the copy stays a LocalColumnDeclaration.
            /// </summary>
            protected override ColumnDeclaration CreateClone()
            {
                return new LocalOwnerSearchStrategy.LocalColumnDeclaration(Name, Location);
            }
        }
        #endregion Overrides
    }
}
