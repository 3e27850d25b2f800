/*
 * Registers the SQL Server provider's implementations in the IoC container whose id is the SQL
 * provider id string. Each call maps a concrete type to the service type that callers resolve.
 * Some mappings use RegisterSingletone instead of Register. Two mappings are added only when a
 * feature or a module is already present at the moment Register runs, so which services exist
 * depends on what was registered before this module.
 */
namespace Devart.SytaTor.SqlServer
{
    using System.Web;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Devart.Common;
    using Devart.Data.SqlServer;
    using Devart.SytaTor;
    using Devart.SytaTor.Controls;
    using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.SqlServer.Profiler;
    using Devart.SytaTor.Security;
    using Devart.SytaTor.Wizards;
    using Devart.Shell;
    using static Devart.Shell.Commands;
    using Devart.Shell.Controls;
    using Devart.Shell.LanguageService;
    using Devart.Shell.Options;

    /// <summary>
    /// The attribute ties this module to the container identified by the SQL provider id, so these
    /// mappings apply only to that provider's container.
    /// </summary>
    [IocRegistration(ContainerId = Constants.SqlProviderIdString)]
    public class IocModuleRegistration : IIocModuleRegistration
    {
        public void Register(IIocContainerBuilder builder)
        {
            // In every call the first type argument is the implementation and the second is the
            // type it is resolved as, for example MsSqlExecutor for ISqlExecutor.
            builder.Register<MsSqlExecutor, ISqlExecutor>();
            builder.Register<SqlDataConnectionSupport, IDataConnectionSupport>();
            builder.Register<SqlCeConnectionSupport, ICeDataConnectionSupport>();
            builder.Register<SqlServerInformation, IServerInformation>();
            builder.Register<DataConnectionHierarchy, IDataConnectionHierarchy>();
            // The same hierarchy type is registered a second time under the structure hierarchy
            // key, so both the unkeyed and the keyed IDataConnectionHierarchy lookups get
            // DataConnectionHierarchy.
            builder.Register<DataConnectionHierarchy, IDataConnectionHierarchy>(global::StudioConstants.StructureHierarchyKey);
            builder.Register<SqlServerLanguageService, IDbLanguageService>();
            builder.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
            builder.RegisterSingletone<global::ProductInfo, IProductInfo>(); // the studio's product (039), which the provider module reads on attach

            builder.RegisterSingletone<SqlServerCategoryProvider, ICategoryProvider>();
            // These profiler types are registered against base classes rather than interfaces, so
            // resolving SqlProfiler, SqlProfilerControl or SqlProfilerHistorySerializer yields the
            // SQL Server subclasses.
            builder.Register<MsSqlProfiler, SqlProfiler>();
            builder.Register<MsSqlProfilerControl, SqlProfilerControl>();
            builder.Register<ProfilerHistorySerializer, SqlProfilerHistorySerializer>();
            // The check runs once, at registration time: if the "ObjectEditors" feature is
            // registered only later, no file system browser provider is added.
            if (ServiceManager.Container.IsRegistered<IFeature>("ObjectEditors"))
                builder.Register<SqlFolderBrowserProvider, IFileSystemBrowserProvider>();
            builder.Register<SqlDmlObjectHelper, IDmlObjectHelper>();
            builder.RegisterSingletone<SqlDatabaseProvider, IDatabaseProvider>();
            builder.RegisterSingletone<SqlProviderObjectFactory, IDatabaseProviderObjectFactory>();
            builder.Register<DataConnectionNodeFactory, INodeFactory>(); // the connection's DbObjectNodeFactory (the object document's image)
            builder.Register<SqlScriptGenerationHelper, IDbObjectScriptGenerationHelper>(); // the comparison options of the object document's scripts
            builder.Register<SqlObjectEditorFactory, IDbObjectEditorFactory>(); // the object document's editor factory (no designer: DDL in its Code view)
            builder.RegisterSingletone<ObjectPaths.DbObjectPathBuilder, IDbObjectPathBuilder>();

            builder.Register<SqlServerWindowHostHelper, IZalbeLiaWindowHostHelper>();
            builder.Register<ZalbeLiaWindowMultiHostHelper, IZalbeLiaWindowMultiHostHelper>();
            builder.RegisterSingletone<Devart.SytaTor.ZalbeLia.SqlServer.SqlServerHighlightBlocksContainer, Devart.SytaTor.ZalbeLia.Core.Features.Highlight.IHighlightBlocksContainer>(); // the completion's highlight provider resolves it

            builder.RegisterSingletone<Devart.SytaTor.Wizards.SqlServer.SqlWizardFactory, IWizardFactory>();

            // The procedure executor is registered only when the SQL Server editors module is
            // already registered; otherwise IProcedureExecutor has no SQL Server mapping here.
            if (ServiceManager.Modules.IsModuleRegistered(Modules.SqlServerEditorsGuid))
                builder.Register<SqlProcedureExecutor, IProcedureExecutor>();

            builder.Register<SqlTypesMap, IProviderTypesMap>();
            builder.Register<SqlRestore, Restore>();
            builder.Register<SqlNetworkServersRetriever, INetworkServersRetriever>();
            builder.RegisterSingletone<ServerListService, IServerListProvider>(); // the connection editor's server list

            builder.Register<SqlCommandParametersControl, IParametersControl>();
            // The control is registered as its own type, so it is resolved by its concrete class
            // and gets its constructor dependencies from the container.
            builder.Register<ConnectionsGridControl, ConnectionsGridControl>();
            // These presenters are the shared implementations from the UI namespace; only the
            // table destination presenter is replaced by a SQL Server specific type.
            builder.Register<SytaTor.UI.Presenters.DestinationPresenter, SytaTor.UI.Interfaces.IDestinationPresenter>();
            builder.Register<SytaTor.UI.Presenters.DatabaseComboBoxPresenter, SytaTor.UI.Interfaces.IDatabaseComboBoxPresenter>();
            builder.Register<SytaTor.UI.Presenters.DatabaseDestinationPresenter, SytaTor.UI.Interfaces.IDatabaseDestinationPresenter>();
            builder.Register<SqlServerTableDestinationPresenter, SytaTor.UI.Interfaces.ITableDestinationPresenter>();
            builder.Register<TableDestinationWithSchemaPresenter, ITableDestinationWithSchemaPresenter>();
        }
    }
}
