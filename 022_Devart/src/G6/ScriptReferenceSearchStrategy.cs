/*
 * Collects the declaration references in the script scope found at the search location, after
 * substituting macros into each one. A reference is kept when it passes the code context's type
 * filter and either resolves now or already has a target. For each kept reference, the composite
 * type behind its target's declared type is queued for member loading if its members are not
 * loaded yet. Only the first ScriptScope in the list passed to SearchInternal is searched.
 */
using System.Collections.Generic;

using Devart.SytaTor;

using Devart.SytaTor.ZalbeLia;

using Devart.SytaTor.DeclarationRepository;

using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace G6
{
	internal class ScriptReferenceSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		public ScriptReferenceSearchStrategy(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
		{
			this.Resolver = container.Resolve<IDeclarationResolver>(new object[]
			{
				parameters.Environment
			});
			return;
		}

		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage incompletes)
		{
			List<IDeclaration> list = new List<IDeclaration>();
			ScriptScope scriptScope = scope as ScriptScope;
			// The scope searched is the one FindScope locates for the parameters' location,
			// starting at the given scope, not necessarily that scope itself.
			scriptScope = (OwnersBasedSearchStrategy.FindScope(scope, this.Parameters.Location) as ScriptScope);
			if (scriptScope != null)
			{
				this.MacrosCheck(scope);
				foreach (IDeclarationReference declarationReference in scriptScope.DeclarationReferences)
				{
					ReferenceDeclaration referenceDeclaration = declarationReference as ReferenceDeclaration;
					if (referenceDeclaration != null)
					{
						this.SubstituteMacroses(referenceDeclaration);
					}
					if ((declarationReference.Type & this.Parameters.CodeContext.TypeFilter) != DeclarationType.None)
					{
						// A failed resolution still keeps the reference when ReferencedDeclaration
						// is already set.
						if (this.Resolver.Resolve(declarationReference, this.Parameters.DefaultOwners, false, incompletes) || declarationReference.ReferencedDeclaration != null)
						{
							this.RequestTypeMembersLoad(declarationReference.ReferencedDeclaration, incompletes);
							list.Add(declarationReference);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Acts only when the declaration is typed and its type declaration is composite; a null
		/// declaration fails the cast and queues nothing.
		/// </summary>
		private void RequestTypeMembersLoad(IDeclaration declaration, IIncompletesStorage incompletes)
		{
			ITypedDeclaration typedDeclaration = declaration as ITypedDeclaration;
			ICompositeDeclaration compositeDeclaration = (typedDeclaration != null) ? (typedDeclaration.TypeDeclaration as ICompositeDeclaration) : null;
			if (compositeDeclaration != null && compositeDeclaration.Members.NeedLoadMembers)
			{
				incompletes.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(compositeDeclaration, DeclarationUpdateReason.Reference, compositeDeclaration.Members.LoadUpMask));
			}
		}

		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incompletes)
		{
			return base.SearchInScopes(scopes, incompletes);
		}

		/// <summary>
		/// Returns at the first ScriptScope, ignoring any later ones; with none, the result is
		/// null.
		/// </summary>
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incompletes)
		{
			foreach (IScope scope in scopes)
			{
				if (scope is ScriptScope)
				{
					return this.SearchInScope(scope, incompletes);
				}
			}
			return null;
		}
	}
}
