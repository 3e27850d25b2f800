/*
 * Gives the shell the three types this provider assembly contributes, as a new fixed array on each
 * call.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.CommonServices;
using Devart.SytaTor.Provider.Plink;
using Devart.Shell.Integration.Interfaces;

namespace Devart.SytaTor.Provider;

public class ExportModule : IExportModule
{
  public IEnumerable<Type> GetExports()
  {
    return (IEnumerable<Type>) new Type[3]
    {
      typeof (ScriptFileVerifier),
      typeof (XTtF.jT6x),
      typeof (ServerDescribingSettingsProvider)
    };
  }
}
