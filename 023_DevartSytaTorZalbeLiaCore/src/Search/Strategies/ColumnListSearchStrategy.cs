/*
 * Finds the columns visible in a scope: a lazily built TableSourceColumnsSearcher gathers them,
 * and any column flagged as a system column is filtered out.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Core.Search.Strategies
{ 
	internal class ColumnListSearchStrategy:ObjectSearchStrategy
	{

		public ColumnListSearchStrategy(Devart.Shell.IIocContainer container, SearchStrategyParameters searchStrategyParameters)
			:base(container,searchStrategyParameters) { }
        
        TableSourceColumnsSearcher _sourceColumnsSearcher;

        /// <summary>
        /// Built on first access and then reused, so every later search goes through the same
        /// searcher with Filter bound to TableSourceColumnFilter.
        /// </summary>
        protected TableSourceColumnsSearcher SourceColumnsSearcher => _sourceColumnsSearcher ?? (_sourceColumnsSearcher = 
            new TableSourceColumnsSearcher(Container, Resolver, Parameters) { Filter = TableSourceColumnFilter});
		
		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage incompletesStorage)
		{
            // Only the first item of the returned tuple becomes the result, and the base class's
            // fallback to the next scope is not used here.
            return SourceColumnsSearcher.GetColumns(scope, incompletesStorage).Item1;
		}

        private bool TableSourceColumnFilter(IDeclaration declaration)
		{
            return !declaration.IsSystemColumn();
		}
	}
}
