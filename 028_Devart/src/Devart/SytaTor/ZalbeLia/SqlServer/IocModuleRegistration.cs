/*
 * Wires the SQL Server implementations into the IoC container. Each call maps a concrete class to
 * the abstraction that other code asks the container for. The factory and the two priority
 * managers go through RegisterSingletone, and the remaining eight services go through Register.
 * IocContainerExtentions decides what lifetime each of these two calls gives.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class IocModuleRegistration : Devart.Shell.IIocModuleRegistration
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Register(Devart.Shell.IIocContainerBuilder builder)
		{
			// These three registrations differ from the rest only in using RegisterSingletone
			// instead of Register. Moving a service between the two groups changes how instances
			// are created for it.
			IocContainerExtentions.RegisterSingletone<SqlServerCompleteFactory, IZalbeLiaFactory>(builder);
			IocContainerExtentions.RegisterSingletone<DeclarationsPriorityManager, IDeclarationsPriorityManager>(builder);
			IocContainerExtentions.RegisterSingletone<KeywordPriorities.SqlKeywordsPriorityManager, IKeywordsPriorityManager>(builder);
			IocContainerExtentions.Register<SqlDeclarationResolver, IDeclarationResolver>(builder);
			IocContainerExtentions.Register<SqlSearchTreeBuilder, SearchTreeBuilder>(builder);
			// Callers that ask for LocalOwners receive AliasDeduplicatingOwners.
			IocContainerExtentions.Register<LocalOwnerResolution.AliasDeduplicatingOwners, LocalOwners>(builder);
			IocContainerExtentions.Register<SqlServerDeclarationMembersSearchStrategy, DeclarationMembersSearchStrategy>(builder);
			IocContainerExtentions.Register<SqlNameGenerator, NameGenerator>(builder);
			IocContainerExtentions.Register<SmartTagGeneration.AlterStatementTextGenerator, SmartTagTextGenerator>(builder);
			IocContainerExtentions.Register<ExecStatements.ExecStatementExpander, StatementExpander>(builder);
			IocContainerExtentions.Register<SnippetGeneration.ZalbeLiaSnippetGenerator, SnippetGenerator>(builder);
		}
	}
}
