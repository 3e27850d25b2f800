using Devart.Shell;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// Fills the MySQL provider's container at the start (the provider list reads it as a provider): the provider,
  /// its factory, connection support, server information, executor, name rules and language service (the SQL document's editor source), which 006's profiler and 019's security
  /// pages resolve from the container by the provider's id, and the studio's product.
  /// </summary>
  [IocRegistration(ContainerId = Constants.MySqlProviderIdString)]
  public class MySqlIocModuleRegistration : IIocModuleRegistration
  {
    public void Register(IIocContainerBuilder builder)
    {
      builder.RegisterSingletone<MySqlDatabaseProvider, IDatabaseProvider>();
      builder.RegisterSingletone<MySqlProviderObjectFactory, IDatabaseProviderObjectFactory>();
      builder.Register<MySqlDataConnectionSupport, IDataConnectionSupport>();
      builder.Register<DataConnectionHierarchy, IDataConnectionHierarchy>(); // the connection's explorer tree (its Hierarchy)
      builder.Register<MySqlServerInformation, IServerInformation>();
      builder.Register<MySqlExecutor, ISqlExecutor>();
      builder.Register<MySqlCommandParametersControl, IParametersControl>(); // the SQL document's Parameters and the executor's question for a script's :name values
      builder.Register<MySqlNameConverter, ISchemaObjectNameConverter>();
      builder.Register<MySqlLanguageService, IDbLanguageService>();
      builder.RegisterSingletone<Devart.SytaTor.SqlServer.SqlServerCodeFormatter, Devart.SytaTor.CodeDom.ICodeFormatter>(); // its language service's formatter (SQL Server's, as its CreateFormatter gives), which the query builder's clause editors resolve
      builder.Register<QueryProfilerOperation, SqlProfiler>(); // the SQL document's profiling mode, on 006's IQueryProfiler
      builder.RegisterSingletone<global::ProductInfo, IProductInfo>();
      builder.RegisterSingletone<MySqlWizardFactory, IWizardFactory>(); // Execute Script (002's provider module's command)
      builder.Register<MySqlRestore, Restore>(); // the script run of the execute script wizard
      builder.Register<Devart.SytaTor.UI.Presenters.DatabaseComboBoxPresenter, Devart.SytaTor.UI.Interfaces.IDatabaseComboBoxPresenter>(); // its page's database list
    }
  }
}
