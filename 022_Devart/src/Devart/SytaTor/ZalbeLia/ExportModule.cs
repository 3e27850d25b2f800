/*
 * Returns a fixed list of seven types as this module's exports through IExportModule. Each call
 * builds a new array, so callers get a fresh instance every time.
 */
using Devart.Shell.Integration.Interfaces;
using System;
using System.Collections.Generic;

#nullable disable
namespace Devart.SytaTor.ZalbeLia
{
  public class ExportModule : IExportModule
  {
    public IEnumerable<Type> GetExports()
    {
      return new Type[7]
      {
        typeof (IocModuleRegistration),
        typeof (ZalbeLiaModule),
        typeof (Internal.TextViewCreationListener),
        typeof (Internal.CommandFilterProvider),
        typeof (Internal.ClassifierProvider),
        typeof (Internal.ErrorTaggerProvider),
        typeof (Internal.OptionPagesExport)
      };
    }
  }
}
