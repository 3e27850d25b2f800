/*
 * Looks up declarations for smart tags in the declaration repository obtained from the service
 * manager. GetList picks a search strategy by the context's allowed type and returns the whole
 * search result, while UpdateDeclaration looks up the current form of one declaration using the
 * environment's default owners. Both return null when no repository is registered, and both set
 * isUpdating from the base class's UpdateIncomplete applied to the result's incomplete info.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.DeclarationRepository;
using Devart.System;
using Devart.Shell;
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Models;
using Devart.SytaTor.ZalbeLia.DeclarationVisitors;

namespace Devart.SytaTor.ZalbeLia
{
  public class SmartTagDataProvider : DataProviderBase
  {
    private IIocContainer container;

    public SmartTagDataProvider(IIocContainer container) : base(container)
    {
      this.container = container;
    }

    public IRepositorySearchResult<IList<IDeclaration>> GetList(IZalbeLiaEnvironmentDescriptor environment,
      ISmartTagContext smartTagContext, ICodeContext codeContext, out bool isUpdating)
    {
      // Stays false on the null-repository path.
      isUpdating = false;
      IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
      if (repository == null)
        return null;
      SmartTagSearchStrategy strategy = null;
      SearchStrategyParameters parameters = new SearchStrategyParameters() 
      { SyntaxContext = smartTagContext, CodeContext = codeContext, Environment = environment};
      // Asterisk contexts search the statement's columns; every other type uses the general
      // smart-tag search.
      if (smartTagContext.AllowedType == CompletionType.Asterisk)
        strategy = new StatementColumnsSearchStrategy(container, parameters);
      else
        strategy = new SmartTagSearchStrategy(container, parameters);
      IRepositorySearchResult<IList<IDeclaration>> result = repository.GetDeclarations(strategy, environment.LegalScopes);
      isUpdating = UpdateIncomplete(result.IncompleteInfo);
      return result;
    }

    public IDeclaration UpdateDeclaration(IZalbeLiaEnvironmentDescriptor environment, 
      IDeclaration declaration, out bool isUpdating)
    {
      isUpdating = false;
      IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
      if (repository == null)
        return null;
      // Default owners are taken at Point.Empty rather than at a caret position.
      IDefaultNameMap owners = environment.GetDefaultOwners(Point.Empty);
      OriginalDeclarationSearchStrategy strategy = new OriginalDeclarationSearchStrategy(
        declaration, owners);
      IRepositorySearchResult<IDeclaration> result = repository.GetDeclarations(strategy, environment.LegalScopes);    
      // Only the found declaration is returned; the surrounding search result is not passed on.
      isUpdating = UpdateIncomplete(result.IncompleteInfo);
      return result.Result;
    }
  }
}
