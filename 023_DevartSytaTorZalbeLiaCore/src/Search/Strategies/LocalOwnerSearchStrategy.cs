/*
 * Narrows a by-name declaration search to the local owner. A script scope yields a one-element
 * list holding GetLocalOwner(null) when that is a composite declaration; anything else yields an
 * empty list.
 */
using Devart.SytaTor.ZalbeLia.Core.Search;
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using String = System.String;

namespace Devart.SytaTor.ZalbeLia.Core.Search.Strategies
{
	internal class LocalOwnerSearchStrategy : DeclarationsByNameSearchStrategy
	{
		public LocalOwnerSearchStrategy(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
		{
		}

		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage incompletesStorage)
		{
			ICompositeDeclaration owner;
			// Non-script scopes and a null or non-composite owner both give the empty list, so
			// callers never receive null.
			if (!(scope is ScriptScope) || (owner = GetLocalOwner(null) as ICompositeDeclaration) == null)
				return new List<IDeclaration>();
			return new List<IDeclaration>
				   {
					   owner
				   };
		}

		private class UntypedColumnDeclaration : ColumnDeclaration
		{
			public UntypedColumnDeclaration(String name, ILocation location) : base(name, null, location)
			{
			}

			protected override ColumnDeclaration CreateClone()
			{
				// The clone is rebuilt through the constructor, so it keeps null as the base's
				// middle argument.
				return new UntypedColumnDeclaration(Name, Location);
			}
		}
	}
}
