/*
 * Finds the declaration at a text position, collects its references within the environment's
 * active scope, and checks proposed names. The position overload of Find resolves a declaration
 * through a repository search. The declaration overload rejects anything IsAllowed refuses and
 * wraps the declaration and its references in a RefactoringResult. Validate normalizes quoting
 * according to the QuoteIdentifiers option. It leaves untouched names that are already quoted,
 * aliases in string quotes, parameters and user variables. IsDuplicateDeclaration searches only
 * the document that holds the declaration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using System.Drawing;
using DR = Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    public class RefactoringEngine
    {
        private IIocContainer container;
        private IDeclarationResolver resolver;
        private DR.IDeclarationRepository repository;
        private IZalbeLiaEnvironmentDescriptor environment;
        private ISchemaObjectNameConverter nameConverter;

        public RefactoringEngine(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
        {
            this.container = container;
            this.environment = environment;
            this.resolver = container.Resolve<IDeclarationResolver>(environment);
            this.repository = Shell.ServiceManager.GetService<DR.IDeclarationRepository>();
            this.nameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }
        
        public RefactoringResult Find(Point position, RenameOptions options, IDefaultNameMap defaultOwners)
        {
            DR.IDeclaration declarationReference = FindDeclarationReference(position, defaultOwners);
            return Find(declarationReference, options, defaultOwners);
        }

        public RefactoringResult Find(DR.IDeclaration declaration, RenameOptions options, IDefaultNameMap defaultOwners)
        {
            // Null is returned both when nothing was found and when the declaration may not be
            // renamed, and callers treat both the same way.
            if (declaration == null)
                return null;
            if (!IsAllowed(declaration))
                return null;
            return new RefactoringResult(declaration, options, FindReferences(container, declaration, defaultOwners));
        }

        public bool IsDuplicateDeclaration(DR.IDeclaration declaration, string newName)
        {
            DuplicateSearchStrategy searchStrategy = new DuplicateSearchStrategy(this.nameConverter.ClearQuotes(newName), declaration);
            // Quotes are stripped from the new name before searching, and any non-null search
            // result counts as a clash.
            return Shell.ServiceManager.GetService<DR.IDeclarationRepository>().GetDeclarations(searchStrategy, new[] { declaration.Location.Moniker }).Result != null;
        }
        
        public virtual string Validate(string newName, Shell.Common.BitSet type)
        {
            string result = newName;
            if (!nameConverter.IsQuoted(newName) && !IsAliasStringQuote(newName, type) && !DR.DeclarationType.Parameters.Contains(type) && !DR.DeclarationType.UserVariable.Contains(type))
            {
                // QuoteIdentifiers set to Allways forces quoting; every other setting forbids it.
                ValidateOptions options = ((ZalbeLiaOptionGroup)container.Resolve<IZalbeLiaFactory>().Options).QuoteIdentifiers == QuoteCondition.Allways ? ValidateOptions.MustQuote : ValidateOptions.DenyQuote;
                result = nameConverter.Validate(newName, options);
            }
            return result;
        }

        private bool IsAliasStringQuote(string name, Shell.Common.BitSet type)
        {
            // Tests whether any alias bit is set in the type, not whether it matches exactly.
            if ((type & DR.DeclarationType.Aliases) != default(Shell.Common.BitSet))
                return nameConverter.IsStringQuoted(name);
            return false;
        }


        IList<DR.IReference> FindReferences(IIocContainer container, DR.IDeclaration declaration, IDefaultNameMap defaultOwners)
        {
            ReferencesSearchStrategy strategy = new ReferencesSearchStrategy(container, declaration, defaultOwners, resolver);
            var allScope = new[] { environment.ActiveScope };
            return repository.GetDeclarations(strategy, allScope).Result;
        }

        DR.IDeclaration FindDeclarationReference(Point position, IDefaultNameMap defaultOwners)
        {
            DeclarationByPositionSearchStrategy strategy = new DeclarationByPositionSearchStrategy(position, resolver, defaultOwners);
            var allScope = new[] { environment.ActiveScope };
            var searchResult = repository.GetDeclarations(strategy, allScope);
            DR.IDeclaration declaration = null;
            if (searchResult.IncompleteInfo.IsIncomplete)
            {
                // When the repository reports incomplete info, the callback repeats the whole
                // search after LoadUp. The local is set here only if LoadUp runs that callback
                // before this method returns.
                repository.LoadUp(searchResult, list => declaration = FindDeclarationReference(position, defaultOwners));
            }
            else
                declaration = searchResult.Result;
            return declaration;
        }

        bool IsAllowed(DR.IDeclaration declaration)
        {
            // Only script objects that are not built-in references and whose location has a span
            // can be renamed.
            return declaration.IsScriptObject() && !declaration.IsBuiltInReference() && ((IScriptLocation)declaration.Location).Span != null;
        }
    }
}
