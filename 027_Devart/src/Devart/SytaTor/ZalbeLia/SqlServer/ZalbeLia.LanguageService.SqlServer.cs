using System.Diagnostics.CodeAnalysis;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.SmartTag;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.Utils;
using o9CP;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  [IocRegistration(ContainerId = Constants.SqlProviderIdString)]
  internal class IocModuleRegistration : IIocModuleRegistration
  {
    /// <summary>
    /// The factory and both priority managers are registered as single shared instances; all the
    /// other services are registered with plain Register.
    /// </summary>
    public void Register(IIocContainerBuilder builder)
    {
      builder.RegisterSingletone<SqlServerCompleteFactory, IZalbeLiaFactory>();
      builder.RegisterSingletone<SqlServerCompleteFactory, ICodeContextsFactory>(); // the contexts the completion core's collector and resolver ask for
      builder.RegisterSingletone<DeclarationsPriorityManager, IDeclarationsPriorityManager>();
      builder.RegisterSingletone<SqlServerKeywordsPriorityManager, IKeywordsPriorityManager>();
      builder.RegisterSingletone<SqlServerKeywordComparer, System.Collections.Generic.IComparer<ICompletionItem>>(); // the keyword order (the factory's) of the core's keyword list
      // Each line maps the SQL Server implementation to the abstract service the shared code
      // resolves.
      builder.Register<SqlDeclarationResolver, IDeclarationResolver>();
      builder.Register<SqlSearchTreeBuilder, SearchTreeBuilder>();
      builder.Register<SqlServerLocalOwners, LocalOwners>();
      builder.Register<SqlServerDeclarationMembersSearchStrategy, DeclarationMembersSearchStrategy>();
      builder.Register<SqlNameGenerator, NameGenerator>();
      builder.Register<SqlSmartTagTextGenerator, SmartTagTextGenerator>();
#if STATEMENT_EXPANDER // StatementExpander stands only in other versions (left out)
      builder.Register<SqlStatementExpander, StatementExpander>();
#endif
      builder.Register<SqlSnippetGenerator, SnippetGenerator>();
      builder.Register<SqlParameterInfoContentGenerator, Core.Features.ParameterInfo.IParameterInfoContentGenerator>(); // a table function's return text
      builder.Register<SqlServerParameterInfoContextHelper, Core.Features.ParameterInfo.ParameterInfoContextHelper>(); // EXEC's calls beside those in parentheses
#if REFACTORING_ENGINE_VALIDATE // 023's RefactoringEngine is sealed, without Validate, and resolved as IRefactoringEngine
      builder.Register<SqlRefactoringEngine, RefactoringEngine>();
#endif
      builder.RegisterSingletone<SqlServerTypesTree, IServerTypesTree>(); // the tree 022/023 resolve
      builder.RegisterSingletone<Devart.SytaTor.SqlServer.SqlServerCodeFormatter, Devart.SytaTor.CodeDom.ICodeFormatter>(); // the language service's formatter, which the completion's controllers resolve
      builder.RegisterSingletone<Devart.SytaTor.SqlServer.SqlServerTokenSourceProvider, ITokenSourceProvider>(); // the tokenizer the ALTER text reads
      builder.RegisterSingletone<Devart.SytaTor.LanguageService.SqlServer.SqlServerSyntaxSchema, ISyntaxSchema>(); // its token numbers, which the name generator reads
      builder.RegisterSingletone<Devart.SytaTor.LanguageService.SqlServer.SqlServerScriptScopeProvider, Devart.SytaTor.DeclarationRepository.IScopeProviderFactory>(); // the script scopes (aliases, table sources) the source's target provider and the completion service ask for
    }
  }
}
