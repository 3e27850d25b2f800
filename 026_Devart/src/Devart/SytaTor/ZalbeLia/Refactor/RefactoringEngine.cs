/*
 * Finds the declaration under a caret, gathers its references for a rename, checks a new name for
 * a duplicate in the same document, and normalises a new name's quoting. Find(Point) runs a
 * position search in the active scope, then Find(IDeclaration) rejects declarations that cannot be
 * renamed and builds a RefactoringResult from a references search in the active scope. The
 * resolver and name converter come from the IoC container, while the declaration repository comes
 * from ServiceManager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.SytaTor.ComponentModel.Interfaces;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Options.Group;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    using Devart.SytaTor.ZalbeLia.Options;

    public class RefactoringEngine
    {
        private readonly IIocContainer _container;
        private readonly IDeclarationResolver _resolver;
        private readonly IDeclarationRepository _declarationRepository;
        private readonly IZalbeLiaEnvironmentDescriptor _environment;
        private readonly ISchemaObjectNameConverter _nameConverter;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public RefactoringEngine(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
        {
            _container = container;
            _environment = environment;
            // The resolver is resolved with the environment as an argument, so it is tied to this
            // engine's environment.
            _resolver = container.Resolve<IDeclarationResolver>(environment);
            _declarationRepository = ServiceManager.GetService<IDeclarationRepository>();
            _nameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RefactoringResult Find(Point position, RenameOptions options, IDefaultNameMap defaultOwners)
        {
            IDeclaration declaration = FindDeclarationAtPosition(position, defaultOwners);
            return Find(declaration, options, defaultOwners);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RefactoringResult Find(IDeclaration declaration, RenameOptions options, IDefaultNameMap defaultOwners)
        {
            // Returns null when no declaration is found or it cannot be renamed, so callers must
            // handle a null result.
            if (declaration == null || !IsRenameableDeclarationType(declaration))
                return null;
            else
                return new RefactoringResult(declaration, options, RetrieveReferences(_container, declaration, defaultOwners));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsDuplicateDeclaration(IDeclaration declaration, string newName)
        {
            // The new name goes through ClearQuotes before the search, so the duplicate check
            // looks at the unquoted form.
            DuplicateSearchStrategy strategy = new DuplicateSearchStrategy(_nameConverter.ClearQuotes(newName), declaration);
            // The search covers only the document holding the declaration, taken from its location
            // moniker.
            IRepositorySearchResult<IDeclaration> declarations = ServiceManager.GetService<IDeclarationRepository>().GetDeclarations(strategy, new List<string>() { declaration.Location.Moniker });
            // Any non-null result counts as a duplicate. The result's contents are not examined.
            return declarations.Result != null;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string Validate(string newName, BitSet type)
        {
            string name = newName;
            // Validation is skipped when the name is already quoted, is a string-quoted alias, or
            // belongs to a parameter or user variable type. In those cases the name comes back
            // unchanged.
            if (!_nameConverter.IsQuoted(newName) && !IsStringIdentifier(newName, type) && !DeclarationType.Parameters.Contains(type) && !DeclarationType.UserVariable.Contains(type))
            {
                // When the QuoteIdentifiers option is Allways, AddUniqueName is chosen; every
                // other setting uses Unify.
                ValidateOptions options = QuoteCondition.Allways == (_container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup).QuoteIdentifiers ? ValidateOptions.AddUniqueName : ValidateOptions.Unify;
                name = _nameConverter.Validate(newName, options);
            }
            return name;
        }

        #region private members

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsStringIdentifier(string name, BitSet type)
        {
            // Only alias declaration types can be string identifiers. Every other type returns
            // false without looking at the name.
            if ((type & DeclarationType.Aliases) == 0)
                return false;

            return _nameConverter.IsStringQuoted(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<IReference> RetrieveReferences(IIocContainer container, IDeclaration declaration, IDefaultNameMap defaultOwners)
        {
            // References are searched only in the active scope, whatever document the declaration
            // lives in.
            return _declarationRepository.GetDeclarations(new ReferencesSearchStrategy(container, declaration, defaultOwners, _resolver), new List<string>() { _environment.ActiveScope }).Result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDeclaration FindDeclarationAtPosition(Point position, IDefaultNameMap defaultOwners)
        {
            var search = new DeclarationByPositionSearchStrategy(position, true, _resolver, defaultOwners);
            IRepositorySearchResult<IDeclaration> localDeclResult = _declarationRepository.GetDeclarations(search, new List<string>() { _environment.ActiveScope });

            IDeclaration result = null;
            // For an incomplete result, LoadUp gets a callback that reruns this search and stores
            // the result. The value returned here is null unless that callback runs before LoadUp
            // returns.
            if (localDeclResult.IncompleteInfo.IsIncomplete)
            {
                _declarationRepository.LoadUp(localDeclResult, (list) =>
                {
                    result = FindDeclarationAtPosition(position, defaultOwners);
                });
            }
            else
            {
                result = localDeclResult.Result;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsRenameableDeclarationType(IDeclaration declaration)
        {
            // The location is cast to IScriptLocation without a check, and a null Span makes the
            // declaration count as not renameable.
            return declaration.IsScriptObject() && !declaration.IsBuiltInReference() && ((IScriptLocation)declaration.Location).Span != null;
        }
        #endregion
    }

}
