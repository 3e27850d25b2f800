using Devart.Shell;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// Puts the schema comparison in the SQL Server provider's container, where its callers look it up
  /// (ServiceManager.GetContainer(provider).Resolve&lt;IComparisonService&gt;().Container): the service, the comparison,
  /// a side of objects already read, a side read from a scripts folder, the comparison's options and the service's parameters, the comparison wizard and the export window; the data comparison and its wizard; and the provider's objects
  /// of repository models, which the source control compares; and the data types' helper that the script object
  /// builder reads a folder's column types with (no provider registered one).
  /// </summary>
  [IocRegistration(ContainerId = Constants.SqlProviderIdString)]
  public class IocModuleRegistration : IIocModuleRegistration
  {
    public void Register(IIocContainerBuilder builder)
    {
      builder.RegisterSingletone<ComparisonService, IComparisonService>();
      builder.Register<SchemaComparison, ISchemaComparison>();
      builder.Register<DbObjectsMetadataProvider, IDbObjectsMetadataProvider>();
      builder.Register<ScriptFolderMetadataProvider, IScriptFolderMetadataProvider>();
      builder.Register<SchemaComparisonOptions, ISchemaComparisonOptions>();
      builder.Register<ComparisonServiceParameters, IComparisonServiceParameters>();
      builder.Register<DbObjects.SqlServer.SqlDbObjectTransformer, DbObjects.IDbObjectTransformer>();
      builder.Register<SchemaComparisonWizard, ISchemaComparisonWizard>();
      builder.Register<DataSourceExportForm, IDataSourceExportForm>();
      builder.Register<Wizards.DataComparerWizard, IDataComparisonWizard>();
      builder.Register<DataComparer, IDataComparison>();
      builder.Register<DbObjectModels.DataTypeHelper, DbObjectModels.IDataTypeHelper>();
    }
  }
}
