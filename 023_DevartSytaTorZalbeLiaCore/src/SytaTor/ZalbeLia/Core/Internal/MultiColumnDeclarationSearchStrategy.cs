/*
 * Column search strategy that, inside a script scope, answers with the local owner itself when
 * that owner is a composite declaration and otherwise returns an empty list; any other kind of
 * scope also yields an empty list.
 */
namespace SytaTor.ZalbeLia.Core.Internal
{
    using System.Collections.Generic;

    using Devart.SytaTor;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia.Core.Search;
    using Devart.Shell;

    internal class MultiColumnDeclarationSearchStrategy : DeclarationsByNameSearchStrategy
    {
        private class MultiColumnDeclaration : ColumnDeclaration
        {
            public MultiColumnDeclaration(string name, ILocation location)
                : base(name, null, location)
            {
            }

            /// <summary>
            /// Cloning yields the same subclass with the same name and location, so a copy is still
            /// a MultiColumnDeclaration.
            /// </summary>
            protected override ColumnDeclaration CreateClone()
            {
                return new MultiColumnDeclaration(Name, Location);
            }
        }

        public MultiColumnDeclarationSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
        }

        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage unknownDecls)
        {
            if (scope is ScriptScope && GetLocalOwner() is ICompositeDeclaration localOwner)
            {
                return new List<IDeclaration> { localOwner };
            }

            return new List<IDeclaration>();
        }
    }
}
