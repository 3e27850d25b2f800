/*
 * Keeps the smart-tag search flow but replaces the work done for each scope with the table source
 * columns of that scope, returned as they are.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	using System.Runtime.CompilerServices;

	internal class StatementColumnsSearchStrategy : SmartTagSearchStrategy
	{
		private TableSourceColumnsSearcher columnsManager;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StatementColumnsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters): base(container, parameters)
		{
		}

		/// <summary>
		/// This is created on first use and then reused for every scope. The Resolver it needs is
		/// already set by the base constructor.
		/// </summary>
		protected TableSourceColumnsSearcher TableSourceColumnsSearcher
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.columnsManager == null)
				{
					this.columnsManager = new TableSourceColumnsSearcher(Container, this.Resolver, Parameters);
				}
				return this.columnsManager;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage loader)
		{
			return this.TableSourceColumnsSearcher.GetColumns(scope, loader);
		}
	}
}
