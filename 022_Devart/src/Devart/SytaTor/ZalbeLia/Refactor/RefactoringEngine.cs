/*
 * Finds a declaration and its references for refactoring, and checks and validates proposed new
 * names. FindAsync looks up the declaration at a point in the active scope, reloading the
 * repository once when data is incomplete, then hands it to Find, which gathers references and
 * wraps them in a RefactoringResult. IsDuplicateDeclaration and Validate are independent checks on
 * a proposed name. The constructor resolves the declaration resolver and name converter from the
 * container and takes the repository from ServiceManager; every later call reuses them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Internal;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
  public class RefactoringEngine
  {
    private IIocContainer container;
    private IDeclarationResolver declarationResolver;
    private IDeclarationRepository repository;
    private IZalbeLiaEnvironmentDescriptor environment;
    /// <summary>
    /// Despite its name this is a name converter: it is used to strip and test quotes and to
    /// validate names.
    /// </summary>
    private ISchemaObjectNameConverter comparer;

    public RefactoringEngine(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
    {
      this.container = container;
      this.environment = environment;
      // The resolver is resolved with the environment, so lookups made through it are tied to this
      // engine's environment.
      this.declarationResolver = container.Resolve<IDeclarationResolver>(environment);
      // The repository comes from ServiceManager rather than from the container.
      repository = ServiceManager.GetService<IDeclarationRepository>();
      comparer = container.Resolve<ISchemaObjectNameConverter>();
    }

    /// <summary>
    /// Searches the declarations and its references in the specified position.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <param name="options">The options.</param>
    /// <param name="defaultOwners">The default owners map.</param>
    /// <returns></returns>
    public async Task<RefactoringResult> FindAsync(Point position, RenameOptions options, IDefaultNameMap defaultOwners)
    {
      return await FindCoreAsync(position, options, defaultOwners);
    }

    /// <summary>
    /// Searches for TheDeclaration references.
    /// </summary>
    /// <param name="declaration">The declaration.</param>
    /// <param name="options">The options.</param>
    /// <param name="defaultOwners">The default owners map.</param>
    /// <returns></returns>
    public RefactoringResult Find(IDeclaration declaration, RenameOptions options, IDefaultNameMap defaultOwners)
    {
      // Returns null rather than an empty result when there is no declaration or it is
      // unsupported; FindAsync passes that null on to its caller.
      if (declaration == null || !IsSupported(declaration))
        return null;
      // References are gathered across the environment's active scope.
      var references = GetReferences(container, declaration, defaultOwners);
      return new RefactoringResult(declaration, options, references);
    }

    /// <summary>
    /// Determines whether another declaration with the new name already exists in the scope of the declaration.
    /// </summary>
    /// <param name="declaration">The declaration.</param>
    /// <param name="newName">The new name.</param>
    /// <returns></returns>
    public bool IsDuplicateDeclaration(IDeclaration declaration, string newName)
    {
      // The search runs in the declaration's own schema scope and only in the document named by
      // its location moniker, not in the active scope; any non-null result counts as a duplicate.
      var nextStrategy = new SchemaScopeSearchStrategy(comparer.ClearQuotes(newName), declaration);
      var factory = ServiceManager.GetService<IDeclarationRepository>();
      var nextResult = factory.GetDeclarations<IDeclaration>(nextStrategy, new List<string> { declaration.Location.Moniker });
      return nextResult.Result != null;
    }

    /// <summary>
    /// Validates the new name.
    /// </summary>
    /// <param name="newName">New name.</param>
    /// <param name="type">Type of declaration.</param>
    /// <returns></returns>
    public virtual string Validate(string newName, BitSet type)
    {
      string str = newName;
      // Names already quoted, quoted aliases, parameters and user variables are returned exactly
      // as given, and only other names go through the converter. For example, a table renamed to
      // order is validated with QuoteIfNeeded when QuoteIdentifiers is Allways, and with
      // QuoteIfKeyword for any other setting.
      if (!comparer.IsQuoted(newName) && !IsQuoted(newName, type) &&
          !DeclarationType.Parameters.Contains(type) && !DeclarationType.UserVariable.Contains(type))
      {
        var options = container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
        var checkoptions = options.QuoteIdentifiers == QuoteCondition.Allways ? ValidateOptions.QuoteIfNeeded : ValidateOptions.QuoteIfKeyword;
        str = comparer.Validate(newName, checkoptions);
      }

      return str;
    }

    private async Task<RefactoringResult> FindCoreAsync(Point position, RenameOptions options, IDefaultNameMap defaultOwners)
    {
      var declaration = await GetDeclarationAsync(position, defaultOwners);
      return Find(declaration, options, defaultOwners);
    }

    private bool IsQuoted(string str, BitSet type)
    {
      // Only declaration types with a bit in the Aliases mask are tested for string quoting; all
      // other types count as unquoted here.
      if ((type & DeclarationType.Aliases) == 0)
        return false;
      return comparer.IsStringQuoted(str);
    }

    private IList<IReference> GetReferences(IIocContainer containter, IDeclaration declaration, IDefaultNameMap defaultOwners)
    {
      var searchStrategy = new RefactorDeclarationSearchStrategy(containter, declaration, defaultOwners, declarationResolver);
      var result = repository.GetDeclarations<IList<IReference>>(searchStrategy, new List<string> { environment.ActiveScope });
      return result.Result;
    }

    private async Task<IDeclaration> GetDeclarationAsync(Point position, IDefaultNameMap defaultOwners)
    {
      var searchStrategy = new DeclarationByPositionSearchStrategy(position, true, declarationResolver, defaultOwners);
      var nextResult = repository.GetDeclarations<IDeclaration>(searchStrategy, new List<string> { environment.ActiveScope });
      // When the first lookup reports incomplete data, the repository loads the missing part and
      // the lookup is repeated once; the second result is returned even if it is still incomplete.
      if (nextResult.IncompleteInfo.IsIncomplete)
      {
        await repository.LoadUp(nextResult);
        nextResult = repository.GetDeclarations<IDeclaration>(searchStrategy, new List<string> { environment.ActiveScope });
      }
      return nextResult.Result;
    }

    private bool IsSupported(IDeclaration declaration)
    {
      // A declaration is supported only when it is a script object, is not a built-in reference
      // and has a span; the cast assumes a script object's location is an IScriptLocation.
      return declaration.IsScriptObject() && !declaration.IsBuiltInReference() && ((IScriptLocation)declaration.Location).Span != null;
    }
  }
}
