/*
 * Narrows the base member search for SQL Server. Base results are first passed through
 * virtual-declaration filtering, and then mapped table-valued functions are removed. Node matching
 * also skips ordinary-priority declarations under a parent node that matches any object type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace o9CP
{
	internal class SqlServerDeclarationMembersSearchStrategy : DeclarationMembersSearchStrategy
    {
		public SqlServerDeclarationMembersSearchStrategy(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
        {
			this.searchCriteriaEmpty = (parameters.SyntaxContext.SearchCriteria == null || parameters.SyntaxContext.SearchCriteria.Count == 0);
        }

		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incompletesStorage, CancellationToken token)
		{
			// The cast assumes the base returns a List, because RemoveAll is called below. Any
			// other IList would throw InvalidCastException here.
			List<IDeclaration> list = (List<IDeclaration>)base.SearchInternal(scopes, incompletesStorage, token);
			base.FilterVirtualDeclarations(list, incompletesStorage, token);
			list.RemoveAll(delegate (IDeclaration d)
			{
				return d.Type == DeclarationType.MappedTableValuedFunction;
			});
			return list;
		}

		/// <summary>
		/// Turns off the base's automatic virtual-owner filtering. SearchInternal calls
		/// FilterVirtualDeclarations itself on the full result list.
		/// </summary>
		protected override bool AutoFilterVirtualOwners
        {
			get
            {
				return false;
            }
        }

		private BitSet CombineDeclarationTypes(IEnumerable<IDeclaration> scopes)
		{
			BitSet bitSet = DeclarationType.None;
			if (scopes != null)
            {
				foreach (IDeclaration declaration in scopes)
                {
					bitSet |= declaration.Type;
                }
            }
			return bitSet;
		}

		protected override bool SkipNodeMatch(SearchTreeNode parent, IDeclaration declaration)
		{
			// A null parent leaves only the base rule. Otherwise a parent node open to any object
			// type skips ordinary-priority declarations.
			return base.SkipNodeMatch(parent, declaration) || (parent != null && parent.IsAnyObjectOfType && declaration.Priority == DeclarationPriority.Ordinary);
		}

		private readonly bool searchCriteriaEmpty;
	}
}
