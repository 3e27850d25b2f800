/*
 * Finds a declaration that can be renamed and its references through the declaration repository,
 * and checks candidate names. RefactorAt looks up the declaration at a point and then takes the
 * same path as Refactor. Refactor wraps the references found in the active scope into a
 * RefactoringResult. ValidateName quotes new names following the quoting option, and
 * IsNameReferenced tests whether a name is already declared in the declaration's document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DeclarationSearch;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.Shell;
using Devart.Shell.Common;

namespace RenameRefactoring {
	class RenameRefactorer
	{
		IIocContainer container;
		IDeclarationResolver declarationResolver;
		IDeclarationRepository repository;
		IZalbeLiaEnvironmentDescriptor environment;
		ISchemaObjectNameConverter nameConverter;
		public RenameRefactorer(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
		{
			this.container = container;
			this.environment = environment;
			// The declaration resolver is resolved with the environment passed as a constructor
			// argument.
			declarationResolver = container.Resolve<IDeclarationResolver>(new object[]{environment});
			repository = ServiceManager.GetService<IDeclarationRepository>();
			nameConverter = container.Resolve<ISchemaObjectNameConverter>();
		}
		public RefactoringResult RefactorAt(Point position, RenameOptions options, IDefaultNameMap defaultOwners)
		{
			IDeclaration declaration = FindDeclarationAt(position, defaultOwners);
			return Refactor(declaration, options, defaultOwners);
		}
		public RefactoringResult Refactor(IDeclaration declaration, RenameOptions options, IDefaultNameMap defaultOwners)
		{
			// A null result means there is nothing to rename: no declaration, or one that fails
			// CanRename.
			if (declaration == null || !CanRename(declaration))
				return null;
			return new RefactoringResult(declaration, options, FindReferences(container, declaration, defaultOwners));
		}
		public bool IsNameReferenced(IDeclaration declaration, string name)
		{
			// Quotes are removed from the name before searching, and the search covers only the
			// declaration's own document.
			DeclarationSearch2.DeclarationSearchStrategy strategy = new DeclarationSearch2.DeclarationSearchStrategy(nameConverter.ClearQuotes(name), declaration);
			return
				ServiceManager.GetService<IDeclarationRepository>().GetDeclarations<IDeclaration>(
					strategy, new List<string>() { declaration.Location.Moniker }).Result != null;
		}
		public string ValidateName(string name, BitSet declarationTypes)
		{
			string validName = name;
			// Names that are already quoted, and quoted string aliases, are returned as given.
			if (!nameConverter.IsQuoted(name) && !IsQuotedAlias(name, declarationTypes)) {
				// With QuoteIdentifiers set to Allways the name is always bracketed; with any
				// other setting, brackets are added only if required.
				ValidateOptions validateOptions = ((ZalbeLiaOptionGroup)(container.Resolve<IZalbeLiaFactory>().Options)).QuoteIdentifiers == QuoteCondition.Allways
				                    ? ValidateOptions.UseSquareBracketsAlways
				                    : ValidateOptions.UseSquareBracketsIfRequired;
				validName = nameConverter.Validate(name, validateOptions);
			}
			return validName;
		}
		bool IsQuotedAlias(string name, BitSet declarationTypes)
		{
			// A zero result from the bitwise AND means declarationTypes includes no alias type.
			if (0 == (declarationTypes & DeclarationType.Aliases))
				return false;
			return nameConverter.IsStringQuoted(name);
		}
		IList<IReference> FindReferences(IIocContainer container, IDeclaration declaration, IDefaultNameMap defaultOwners)
		{
			ReferenceSearchStrategy strategy = new ReferenceSearchStrategy(container, declaration, defaultOwners, declarationResolver);
			return
				repository.GetDeclarations<IList<IReference>>(
					strategy, new List<string>() { environment.ActiveScope }).Result;
		}
		IDeclaration FindDeclarationAt(Point position, IDefaultNameMap defaultOwners)
		{
			DeclarationByPositionSearchStrategy strategy = new DeclarationByPositionSearchStrategy(position, declarationResolver, defaultOwners);
			List<string> scopes = new List<string>() { environment.ActiveScope };
			IRepositorySearchResult<IDeclaration> searchResult = repository.GetDeclarations<IDeclaration>(strategy, scopes);
			IDeclaration result = null;
			// When the search reports incomplete information, LoadUp is given a callback that runs
			// the search again. The result returned is whatever that callback set before LoadUp
			// returns, otherwise null.
			if (searchResult.IncompleteInfo.IsIncomplete)
				repository.LoadUp(
					searchResult, list => result = FindDeclarationAt(position, defaultOwners));
			else
				result = searchResult.Result;
			return result;
		}
		bool CanRename(IDeclaration declaration)
		{
			// Renaming needs a script object that is not a built-in reference and whose location
			// has a span.
			return declaration.IsScriptObject() && !declaration.IsBuiltInReference() && ((IScriptLocation)declaration.Location).Span != null;
		}
	}
}
