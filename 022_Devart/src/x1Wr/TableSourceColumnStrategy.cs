/*
 * Finds table source columns for a scope by handing the search to a searcher created on first use
 * and kept for later calls.
 */
using System;
using System.Collections.Generic;
using x1Wr;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor;

namespace x1Wr
{
	internal class TableSourceColumnStrategy : SearchInDeclarationsStrategy
	{
		private TableSourceColumnsSearcher _tableSourceColumnsSearcher;
		public TableSourceColumnStrategy(IIocContainer container, SearchStrategyParameters parameters)
			: base(container, parameters)
		{
		}
		protected TableSourceColumnsSearcher TableSourceColumnsSearcher
		{
			get
			{
				if (_tableSourceColumnsSearcher == null)
				{
					// The filter keeps a declaration whose location is known or whose Id is zero
					// or more, so an Unknown-location declaration with Id -1 is dropped and one
					// with Id 0 is kept.
					_tableSourceColumnsSearcher = new TableSourceColumnsSearcher(Container, Resolver, Parameters)
						{
							Filter = declaration => declaration.Location.Type != LocationType.Unknown || declaration.Id >= 0
						};
				}
				return _tableSourceColumnsSearcher;
			}
		}

		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage knownIncompletes)
		{
			// Only the tuple's first element, the declaration list, is returned.
			return TableSourceColumnsSearcher.GetColumns(scope, knownIncompletes).Item1;
		}
	}
}
