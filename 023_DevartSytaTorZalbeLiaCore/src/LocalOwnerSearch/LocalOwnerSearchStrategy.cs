/*
 * Finds the local owner declaration: a script scope yields it as a one-item list when it is a
 * composite declaration, and every other case yields an empty list.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.LocalOwnerSearch {
    internal class LocalOwnerSearchStrategy : DeclarationsByNameSearchStrategy {
        /// <summary>
        /// A column declaration with no data type info, since null is passed as the type to the
        /// base constructor.
        /// </summary>
        private class UntypedColumnDeclaration : ColumnDeclaration {
            /// <summary>
            /// The clone is built as this untyped class, copying name and location.
            /// </summary>
            protected override ColumnDeclaration CreateClone() {
                return new UntypedColumnDeclaration(Name, base.Location);
            }

            public UntypedColumnDeclaration(string name, ILocation location)
                : base(name, (IDataTypeInfo)null, location) {
            }
        }

        public LocalOwnerSearchStrategy(IIocContainer container, SearchStrategyParameters searchParameters)
            : base(container, searchParameters) {
        }

        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage incompletesStorage) {
            // Any other scope kind gives an empty list, never null.
            if (!(scope is ScriptScope)) {
                return new List<IDeclaration>();
            }

            // A non-composite owner becomes null through the cast and falls into the empty result
            // below.
            ICompositeDeclaration compositeDeclaration = GetLocalOwner(null) as ICompositeDeclaration;
            if (compositeDeclaration == null) {
                return new List<IDeclaration>();
            }

            return new List<IDeclaration> { compositeDeclaration };
        }
    }
}
