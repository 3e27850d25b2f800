using System.Diagnostics.CodeAnalysis;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Refactor.SqlServer;
using Devart.SytaTor.ZalbeLia.SourceGeneration;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class IocModuleRegistration : IIocModuleRegistration
  {
    /// <summary>
    /// The factory and both priority managers are registered as single shared instances; all the
    /// other services are registered with plain Register.
    /// </summary>
    public void Register(IIocContainerBuilder builder)
    {
      builder.RegisterSingletone<SqlServerCompleteFactory, IZalbeLiaFactory>();
      builder.RegisterSingletone<DeclarationsPriorityManager, IDeclarationsPriorityManager>();
      builder.RegisterSingletone<SqlServerKeywordsPriorityManager, IKeywordsPriorityManager>();
      // Each line maps the SQL Server implementation to the abstract service the shared code
      // resolves.
      builder.Register<SqlDeclarationResolver, IDeclarationResolver>();
      builder.Register<SqlSearchTreeBuilder, SearchTreeBuilder>();
      builder.Register<SqlServerLocalOwners, LocalOwners>();
      builder.Register<SqlServerDeclarationMembersSearchStrategy, DeclarationMembersSearchStrategy>();
      builder.Register<SqlNameGenerator, NameGenerator>();
      builder.Register<SqlSmartTagTextGenerator, SmartTagTextGenerator>();
      builder.Register<SqlStatementExpander, StatementExpander>();
      builder.Register<SqlSnippetGenerator, SnippetGenerator>();
      builder.Register<SqlRefactoringEngine, RefactoringEngine>();
    }
  }
}
