/*
 * Lists the columns of the table sources in a scope while dropping system columns. The column
 * search is handed to a TableSourceColumnsSearcher that is created once and reused, with
 * IsNotSystemColumn as its filter.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Extensions.ZalbeLia.Search
{
	internal class NotReferencedColumnSearcher : NotReferencedDeclarationsSearcher
	{
		private TableSourceColumnsSearcher columnsSearcher;

		public NotReferencedColumnSearcher(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
		{
		}

		/// <summary>
		/// Created lazily on first use and cached, so every later scope shares the same searcher,
		/// resolver and filter.
		/// </summary>
		protected TableSourceColumnsSearcher GetColumnsSearcher()
		{
            if (this.columnsSearcher == null)
            {
                this.columnsSearcher = new TableSourceColumnsSearcher(this.Container, this.Resolver, this.Parameters)
                {
                    Filter = new Func<IDeclaration, bool>(this.IsNotSystemColumn)
                };
            }
            return this.columnsSearcher;
        }

		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage incompletesStorage)
		{
			// Only the declaration list in Item1 of the returned tuple is used; the other tuple
			// part is ignored.
			return this.GetColumnsSearcher().GetColumns(scope, incompletesStorage).Item1;
		}

		private bool IsNotSystemColumn(IDeclaration column)
		{
			return !column.IsSystemColumn();
		}
	}
}
