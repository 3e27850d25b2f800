/*
 * Finds the declaration that a position in a script points to. Search narrows each root scope to
 * the scope holding the position and hands it to DoSearch. DoSearch tries, in order, declarations
 * located at the position, then a reference there (macros first, then the resolved target), then
 * declaration references, before moving to the scope GetNextScope yields. The first root scope
 * that produces a match wins. That result goes to the resolver once more with the default owners
 * before being returned.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	public class DeclarationByPositionSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
	{
		private Point searchPosition;
		private IDeclarationResolver resolver;
		private IDefaultNameMap defaultOwners;

		public DeclarationByPositionSearchStrategy(Point position, IDeclarationResolver resolver, IDefaultNameMap defaultOwners)
		{
			searchPosition = position;
			this.resolver = resolver;
			this.defaultOwners = defaultOwners;
		}

		public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
		{
			IDeclaration resultDecl = null;

			var rootScopes = scopes;
			for (int i = 0; i < rootScopes.Count; i++)
			{
				// The cast yields null when the found scope is not an IScriptScope; DoSearch
				// checks for a null scope before reading it.
				var rootScope = ScriptScopeSearchStrategy.FindScope(rootScopes[i], searchPosition) as IScriptScope;
				resultDecl = DoSearch(rootScope, loader);
				if (resultDecl != null)
					break;
			}
			// This runs even when no root scope matched, so the resolver receives a null
			// declaration in that case.
			resolver.Resolve(resultDecl, defaultOwners, false, loader);
			
			return resultDecl;
		}

		private IDeclaration DoSearch(IScriptScope scope, IIncompletesStorage loader)
		{

			bool ContainsPosition(IScriptLocation location)
			{
				// A zero result from Span.Contains is taken to mean the position lies inside the
				// span; missing locations or spans never match.
				return location != null && location.Span != null && location.Span.Contains(searchPosition) == 0;
			}
			IDeclaration result = null;

			if (scope != null)
			{
				foreach (var declaration in scope.GetAllDeclarations())
				{
					// Declarations flagged with the BuiltInReference property are skipped even
					// when they cover the position.
					if (ContainsPosition(declaration.Location as IScriptLocation) &&
						!declaration.Properties.GetProperty<bool>("BuiltInReference"))
						return declaration;
				}
			}

			IReference reference = null;
			if (result == null && scope != null && scope.References != null)
			{
				foreach (var reference1 in scope.References)
				{
					if (ContainsPosition(reference1.Location as IScriptLocation))
					{
						reference = reference1;
						break;
					}
				}
			}

			
			if (reference != null)
			{
				// A macro whose name equals the reference text, ignoring case, is returned before
				// any resolving is tried.
				var declaration = ScriptScopeSearchStrategy.InitializeMacroses(scope).FirstOrDefault(m => m.Name.Equals(reference.Text, System.StringComparison.InvariantCultureIgnoreCase));
				if (declaration != null)
					return declaration;

				// A resolved target is accepted only if it is a script object with a non-null
				// span.
				if (resolver.Resolve(reference, true, loader) &&
					reference.Declaration.IsScriptObject() &&
					((IScriptLocation)reference.Declaration.Location).Span != null)
					result = reference.Declaration;
			}

			if (result != null)
				return result;

			var thisScope = scope as ScriptScope;
			if (thisScope != null)
			{
				foreach (var declarationReference in thisScope.DeclarationReferences)
				{
					var refLocation = declarationReference.Location as IScriptLocation;

					if (ContainsPosition(refLocation))
					{
						// Declaration references under a CTE table are returned as they are; all
						// others are resolved and their referenced declaration is returned.
						if (declarationReference.Parent == null || declarationReference.Parent.Type != DeclarationType.CteTable)
						{
							resolver.Resolve(declarationReference as IDeclaration, defaultOwners, false, loader);
							return declarationReference.ReferencedDeclaration;
						}
						else
							return declarationReference;
					}
				}
			}

			// With nothing found here, the search recurses into the scope GetNextScope returns and
			// stops when that is null.
			IScriptScope localScope = ScriptScopeSearchStrategy.GetNextScope(scope);
			return localScope != null ? DoSearch(localScope, loader) : result;
		}
	}
}
