using System;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The SQL Server provider's comparison options of an object document's scripts: the schema comparison's own options
  /// (SchemaComparisonOptions), whose defaults script the one object, and a new set of them for what saving sends.
  /// </summary>
  public class SqlScriptGenerationHelper : IDbObjectScriptGenerationHelper
  {
    public void TuneSynchronizationOptions(IOptionGroup options)
    {
      // The comparison's defaults already script the object alone: nothing to change.
    }

    public ISchemaComparisonOptions CreateMinimalSynchronizationOptions()
    {
      return ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IComparisonService>().Container.Resolve<ISchemaComparisonOptions>();
    }
  }
}
