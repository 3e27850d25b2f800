using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>A provider's settings of the comparison options with which an object's changes are scripted.</summary>
  public interface IDbObjectScriptGenerationHelper
  {
    /// <summary>Sets the options for the script of one object's changes.</summary>
    void TuneSynchronizationOptions(IOptionGroup options);

    /// <summary>Options that script only the object's own changes (what saving an object sends).</summary>
    ISchemaComparisonOptions CreateMinimalSynchronizationOptions();
  }
}
