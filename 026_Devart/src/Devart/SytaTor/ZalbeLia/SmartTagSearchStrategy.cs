/*
 * Collects the resolvable declaration references in the script scope at the requested location,
 * for use in a smart tag. SearchInternal passes the first ScriptScope in the list to
 * SearchInScope, and returns null if the list has none. SearchInScope substitutes macros into each
 * reference and keeps those whose type passes the type filter and that resolve or already have a
 * target. For each kept reference it queues member loading for the composite type of the target.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	using System.Runtime.CompilerServices;

	internal class SmartTagSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SmartTagSearchStrategy(IIocContainer container, SearchStrategyParameters parameters): base(container, parameters)
		{
			this.Resolver = container.Resolve<IDeclarationResolver>(new object[] { parameters.Environment });
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage loader)
		{
			var result = new List<IDeclaration>();
			var ss = scope as ScriptScope;
			// FindScope searches from the given scope by location, and a null result gives an
			// empty list.
			ss = ScriptScopeSearchStrategy.FindScope(scope, Parameters.Location) as ScriptScope;
			if (ss != null)
			{
				this.MacrosCheck(scope);
				var allRef = ss.DeclarationReferences;
				foreach(IDeclarationReference r in allRef)
				{
					var rdecl = r as ReferenceDeclaration;
					if(rdecl != null)
						this.SubstituteMacroses(rdecl);

					if ((r.Type & Parameters.CodeContext.TypeFilter) != DeclarationType.None)
					{
						// A reference that already has a target is kept even when this Resolve
						// call fails.
						if (this.Resolver.Resolve(r, Parameters.DefaultOwners, false, loader) || r.ReferencedDeclaration != null)
						{
							// A null or untyped target makes UpdateReferenceDeclaration do
							// nothing.
							UpdateReferenceDeclaration(r.ReferencedDeclaration, loader);							
							result.Add(r);
						}
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateReferenceDeclaration(IDeclaration decl, IIncompletesStorage loader)
		{
			ITypedDeclaration td = decl as ITypedDeclaration;
			var cd = td != null ? td.TypeDeclaration as ICompositeDeclaration : null;
			if (cd != null)
			{
				if (cd.Members.NeedLoadMembers)
				{
					loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(cd, DeclarationUpdateReason.PropertyRequested, cd.Members.LoadUpMask));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
		{
			return this.SearchInScopes(scopes, loader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			foreach (IScope scope in scopes)
			{
				if (scope is ScriptScope)
				{
					return this.SearchInScope(scope, loader);
				}
			}

			// Null, not an empty list, means the list held no script scope.
			return null;
		}

	}
}
