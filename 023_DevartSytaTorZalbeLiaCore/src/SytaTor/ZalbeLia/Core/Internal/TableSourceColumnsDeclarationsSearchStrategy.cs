/*
 * Column search strategy that answers each scope with the first list (Item1) from a
 * TableSourceColumnsSearcher, the same list the quick-info strategy treats as aliases. The
 * searcher is created on first use with a filter that excludes system columns, and is reused
 * afterwards.
 */
namespace SytaTor.ZalbeLia.Core.Internal
{
    using System.Collections.Generic;

    using Devart.SytaTor;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia.Core.Search;
    using Devart.Shell;

    internal class TableSourceColumnsDeclarationsSearchStrategy : DeclarationsStrategyBase
    {
        private TableSourceColumnsSearcher tableSourceColumnsSearcher;

        public TableSourceColumnsDeclarationsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
                : base(container, parameters)
        {
        }

        protected TableSourceColumnsSearcher TableSourceColumnsSearcher()
        {
            if (tableSourceColumnsSearcher == null)
            {
                tableSourceColumnsSearcher = new TableSourceColumnsSearcher(this.Container, Resolver, Parameters)
                {
                    Filter = x => !x.IsSystemColumn()
                };
            }

            return this.tableSourceColumnsSearcher;
        }

        /// <summary>
        /// The other two lists of the searcher's result are discarded.
        /// </summary>
        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage unknownDecls)
        {
            return TableSourceColumnsSearcher().GetColumns(scope, unknownDecls).Item1;
        }
    }
}
