using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Lists the parts that the plug-in assemblies export (MEF [Export]), found once and kept in
  /// the UI cache, by the contract of their exported type.
  /// </summary>
  [Guid("4304AF88-CA64-41F6-9425-0417F787C2C2")]
  public interface IMefService : IService
  {
    /// <summary>The exports whose contract is <typeparamref name="T"/>; null when there are none.</summary>
    IEnumerable<IExportDefinition> GetExports<T>();
  }
}
