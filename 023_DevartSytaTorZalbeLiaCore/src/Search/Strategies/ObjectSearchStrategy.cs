/*
 * Resolves the declaration references of a script scope into declarations, and moves on to further
 * scopes until one yields results. SearchInternal passes the first ScriptScope in its list to
 * SearchInScope, which runs MacrosCheck and then ObtainResult, and calls GetNextScope only when
 * nothing was found. ObtainResult keeps references that match the context's TypeFilter and
 * resolve, and queues member loading for their composite types.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search.Strategies { internal class ObjectSearchStrategy:TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{

		public ObjectSearchStrategy(IIocContainer container, SearchStrategyParameters searchStrategyParameters)
			: base(container,searchStrategyParameters) {}
		
		
		/// <summary>
		/// Any scope that is not a ScriptScope gives an empty list. Recursion stops once a scope
		/// yields a result or GetNextScope returns null.
		/// </summary>
		protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage incompletesStorage)
		{
			List<IDeclaration> result = new List<IDeclaration>();
			ScriptScope currentScope = scope as ScriptScope;
		    if(currentScope != null)
		    {
		        MacrosCheck(scope);
		        result = ObtainResult(currentScope, incompletesStorage, ref result);

                if(result.Count == 0)
				{
					IScriptScope nextScope = GetNextScope(scope);
					if(nextScope != null)
						result = SearchInScope(nextScope, incompletesStorage);
				}
			}
			return result;
		}

		void EnsureLoadMembers(IDeclaration decl, IIncompletesStorage incompletesStorage)
		{
            // Goes from a typed declaration to its type. An update is queued only for a composite
            // type whose members still need loading, using that type's own load mask.
            ICompositeDeclaration composite = (decl as ITypedDeclaration)?.TypeDeclaration as ICompositeDeclaration;
            if (composite != null && composite.Members.NeedLoadMembers)
                incompletesStorage.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(composite, DeclarationUpdateReason.InFastLoad, composite.Members.LoadUpMask));
		}

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            return SearchInScopes(scopes, incompletesStorage);
        }

        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            // Only the first ScriptScope is searched directly; later scopes are reached only
            // through the fallback in SearchInScope. If the list holds no ScriptScope, the result
            // is null.
            foreach (IScope scope in scopes)
                if (scope is ScriptScope)
                    return SearchInScope(scope, incompletesStorage);

            return null;
        }

        public IList<IDeclaration> FilterResults(IList<IDeclaration> decls)
        {
            return decls;
        }

        private List<IDeclaration> ObtainResult(ScriptScope currentScope, IIncompletesStorage incompletesStorage, ref List<IDeclaration> result)
        {
            foreach (IDeclarationReference reference in currentScope.DeclarationReferences)
            {
                ReferenceDeclaration referenceDeclaration = reference as ReferenceDeclaration;
                if (referenceDeclaration != null)
                    SubstituteMacroses(referenceDeclaration);

                // A reference passes when it shares at least one bit with TypeFilter. For example,
                // a Type of 0b0110 against a filter of 0b0100 gives 0b0100, which is nonzero.
                if ((reference.Type & Parameters.CodeContext.TypeFilter) != (BitSet)0UL)
                {
                    // A reference that fails to resolve is still kept if it already points at a
                    // declaration.
                    if (Resolver.Resolve(reference, Parameters.DefaultOwners, false, incompletesStorage) || reference.ReferencedDeclaration != null)
                    {
                        EnsureLoadMembers(reference.ReferencedDeclaration, incompletesStorage);
                        result.Add(reference.ReferencedDeclaration);
                    }
                }
            }
            return result;
        }
	}
}
