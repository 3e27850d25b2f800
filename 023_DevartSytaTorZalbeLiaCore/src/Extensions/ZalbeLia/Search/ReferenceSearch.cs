/*
 * Finds every reference in script scopes that points at one given declaration. Search first swaps
 * the declaration for the member it stands for, then picks the top query scope of each input
 * scope. It walks each of those scopes recursively, and a reference is kept only if it passes
 * three checks in order. Its name and context must match, it must resolve (as a macro or through
 * the resolver), and the declaration it resolves to must be the target. The occurrence that is the
 * target's own definition is excluded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.ComponentModel;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Extensions.ZalbeLia.Search
{
    internal class ReferenceSearch : IDeclarationSearchStrategy<IList<IReference>>
    {
        private IDeclaration declaration;
        private readonly SearchStrategyParameters parameters;
        private readonly IDeclarationResolver resolver;
        private readonly ICodeContextsFactory contextFactory;
        private readonly ISchemaObjectNameConverter nameConverter;

        /// <summary>
        /// Both declaration and resolver must be non-null; parameters is stored without a check.
        /// </summary>
        public ReferenceSearch(IIocContainer container, IDeclaration declaration, IDeclarationResolver resolver, SearchStrategyParameters parameters)
        {
            Argument.VerifyNotNull<IDeclaration>(declaration, "declaration");
            Argument.VerifyNotNull<IDeclarationResolver>(resolver, "resolver");

            this.parameters = parameters;
            this.declaration = declaration;
            this.resolver = resolver;
            contextFactory = container.Resolve<ICodeContextsFactory>();
            nameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }
        public IList<IReference> Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            // The declaration field is overwritten once here, so every later check compares
            // against the original member rather than the declaration passed in.
            declaration = GetOriginalDeclaration(declaration, false, incompletesStorage);

            List<IReference> result = new List<IReference>();

            foreach (IScriptScope script in GetAppropriateScopes(scopes))
            {
                ProcessScope(result, script, incompletesStorage);
            }

            return result;
        }

        public IList<IReference> FilterResults(IList<IReference> item)
        {
            return item;
        }

        /// <summary>
        /// Climbs parent scopes while the parent is a query statement and returns the outermost one
        /// reached. A scope that is not an IScriptScope yields null.
        /// </summary>
        private IScope GetTopScope(IScope scope)
        {
            IScriptScope script = scope as IScriptScope;
            while (script != null && script.ParentScope != null && TreeBasedDeclarationSearchStrategy.IsQueryStatement(script.ParentScope))
            {
                script = script.ParentScope;
            }
            return script;
        }

        private void ProcessScope(List<IReference> references, IScriptScope scope, IIncompletesStorage incompletesStorage)
        {
            // Macros are gathered once per scope and checked before normal resolution for each of
            // its references.
            var macross = TreeBasedDeclarationSearchStrategy.InitializeMacroses(scope);
            if (scope != null && scope.References != null)
            {
                foreach (var reference in scope.References)
                {
                    // The checks are ordered on purpose: ResolveReference sets the reference's
                    // declaration, which IsLocationIdentic then reads.
                    if (IsNameIdentic(reference) && ResolveReference(reference, incompletesStorage, macross) && IsLocationIdentic(reference, incompletesStorage))
                    {
                        references.Add(reference);
                    }
                }
            }
            // Sub-scopes are searched recursively, so nested queries contribute their references
            // to the same list.
            foreach (IScriptScope subScope in scope.GetScopes())
            {
                ProcessScope(references, subScope, incompletesStorage);
            }
        }

        private bool ResolveReference(IReference reference, IIncompletesStorage incompletesStorage, IList<IDeclaration> availableMacroses)
        {
            // A macro whose name equals the reference text, ignoring case, wins over normal
            // resolution and binds the reference with the Macros state.
            var macros = availableMacroses.FirstOrDefault(m => m.Name.Equals(reference.Text, StringComparison.InvariantCultureIgnoreCase));
            if (macros != null)
            {
                reference.SetDeclaration(macros, ReferenceState.Macros);
                return true;
            }
            // Built-in locations are passed to the resolver as a flag; the result tells whether
            // resolution succeeded.
            return resolver.Resolve(reference, reference.Location.Type == LocationType.BuiltIn, incompletesStorage);
        }

        private bool IsNameIdentic(IReference reference)
        {
            var isNamesIdentic = declaration.Type == DeclarationType.User
                ? nameConverter.CompareUserNames(declaration.Name, reference.Text)
                : nameConverter.Compare(declaration.Name, reference.Text);
            // The compare methods return 0 for equal names; user declarations use their own name
            // comparison.
            if (isNamesIdentic != 0)
            {
                return false;
            }

            var context = contextFactory.CreateContext(reference.ContextId);
            var typeFilter = context.TypeFilter;
            // Even with equal names, the reference's context must accept the declaration type.
            // Macro variables, and contexts that allow mapped labels, pass in every case. A column
            // alias also passes where columns are allowed.
            return typeFilter.Contains(declaration.Type)
                || declaration.Type == DeclarationType.MacrosVariable
                || typeFilter.Contains(DeclarationType.MappedLabel)
                || (declaration.Type == DeclarationType.ColumnAlias && typeFilter.Contains(DeclarationType.Column));
        }
        
        private bool IsLocationIdentic(IReference reference, IIncompletesStorage incompletesStorage)
        {
            // An alias counts only when the reference resolved to this exact declaration instance.
            if (declaration.Type == DeclarationType.Alias && reference.Declaration != declaration)
            {
                return false;
            }
            var location = reference.Location as IScriptLocation;

            if (IsDeclarationLocationEqualsReferenceLocation(reference.Declaration, location))
            {
                return true;
            }

            // A column alias can also match through the declaration it refers to.
            if (declaration.Type == DeclarationType.ColumnAlias)
            {
                var columnAlias = reference.Declaration as IDeclarationReference;
                return columnAlias != null && IsDeclarationLocationEqualsReferenceLocation(columnAlias.ReferencedDeclaration, location);
            }

            if (reference.Declaration.Type == DeclarationType.MappedLabel)
            {
                return true;
            }

            // Falls back to the member behind the resolved declaration, but only when that lookup
            // found a different declaration.
            var refDecl = GetOriginalDeclaration(reference.Declaration, true, incompletesStorage);
            return refDecl != reference.Declaration && IsDeclarationLocationEqualsReferenceLocation(refDecl, location);
        }
        
        private bool IsDeclarationLocationEqualsReferenceLocation(IDeclaration declaration, IScriptLocation refLocation)
        {
            // True when both declarations give the same reference and the reference is not at the
            // target's own place. The target counts as being at that place when its location is a
            // script with the same moniker and the same span as the reference. So the defining
            // occurrence is left out of the results.
            return declaration.GetReference() == this.declaration.GetReference()
                && (this.declaration.Location == null || this.declaration.Location.Type != LocationType.Script || this.declaration.Location.Moniker != refLocation.Moniker || !refLocation.Span.Equals((this.declaration.Location as IScriptLocation).Span));
        }
        
        /// <summary>
        /// If the declaration's parent is a reference that resolves, returns the member of the
        /// referenced declaration with the same type and the same name, ignoring case. With
        /// checkForAlias set, this happens only when the referenced declaration is the target's own
        /// parent. In every other case the input is returned unchanged.
        /// </summary>
        private IDeclaration GetOriginalDeclaration(IDeclaration declaration, bool checkForAlias, IIncompletesStorage incompletesStorage)
        {
            var refDecl = declaration.Parent as IDeclarationReference;
            if (refDecl != null && resolver.Resolve(refDecl, parameters.DefaultOwners, false, incompletesStorage) && refDecl.ReferencedDeclaration != null)
            {
                if(!checkForAlias || refDecl.ReferencedDeclaration == this.declaration.Parent)
                {
                    var member = refDecl.ReferencedDeclaration.GetMembers(declaration.Type, incompletesStorage, resolver, parameters.DefaultOwners).FirstOrDefault(s => s.Name.Equals(declaration.Name, StringComparison.InvariantCultureIgnoreCase));
                    if (member != null)
                    {
                        return member;
                    }
                }
            }
            return declaration;
        }

        private IEnumerable<IScriptScope> GetAppropriateScopes(IList<IScope> scopes)
        {
            // Only alias-type declarations located in a script or built-in location narrow the
            // search; all others keep InvalidPoint and search each scope whole.
            Point loc = declaration.Location != null
                && (declaration.Location.Type == LocationType.Script || declaration.Location.Type == LocationType.BuiltIn) 
                && DeclarationType.Aliases.Contains(declaration.Type) 
                    ? ((IScriptLocation) declaration.Location).Span.Start
                    : PointExtensions.InvalidPoint;
			
            foreach (IScope scope in scopes)
            {
                // For an alias, the scope containing the alias start is found first and then
                // climbed to its top query scope. Results that are not script scopes are skipped.
                IScriptScope s = GetTopScope(PointExtensions.IsInvalidPoint(loc) ? scope : TreeBasedDeclarationSearchStrategy.FindScope(scope, loc, parameters)) as IScriptScope;
                if (s != null)
                {
                    yield return s;
                }
            }
        }
    }
}
