/*
 * Answers scope searches by handing them to one column searcher that is built lazily from the
 * inherited container, resolver and parameters.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	internal class StatementColumnsSearchStrategy : SmartTagSearchStrategy
	{
		private TableSourceColumnsSearcher tableSourceSearcher;

		public StatementColumnsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
			: base(container, parameters)
		{
		}

		protected TableSourceColumnsSearcher TableSourceColumnsSearcher
		{
			get
			{
				// Created on first access only, so later searches reuse the same instance.
				if (this.tableSourceSearcher == null)
				{
					this.tableSourceSearcher = new TableSourceColumnsSearcher(this.Container, this.Resolver, this.Parameters);
				}
				return this.tableSourceSearcher;
			}
		}

		/// <summary>
		/// Returns the searcher's GetColumns result for this scope and loader unchanged.
		/// </summary>
		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage loader)
		{
			return this.TableSourceColumnsSearcher.GetColumns(scope, loader);
		}
	}
}
