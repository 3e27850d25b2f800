/*
 * Finds columns for a scope by reusing the resolver that DeclarationScopeSearch sets up and
 * passing each scope to a TableSourceColumnsSearcher. That searcher is built from the same
 * container, resolver and parameters.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App.DeclarationSearch;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace App.ColumnSearch
{
    /// <summary>
    /// Search strategy for columns in tables/views/table functions etc.
    /// </summary>
    internal class TableColumnSearch : DeclarationScopeSearch
    {
        private TableSourceColumnsSearcher _columnSearcher;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableColumnSearch(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected TableSourceColumnsSearcher GetColumnsSearcher()
        {
            // The searcher is created on first use and then cached, so all later scope searches
            // share it. Resolver already holds the environment-specific resolver set by the base
            // constructor.
            return this._columnSearcher ?? (this._columnSearcher = new TableSourceColumnsSearcher(this.Container, this.Resolver, this.Parameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage loader)
        {
            // This replaces the base reference walk completely, so results come only from the
            // column searcher.
            return this.GetColumnsSearcher().GetColumns(scope, loader);
        }
    }
}
