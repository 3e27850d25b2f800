/*
 * Returns a fixed array of four types for export: the IoC module registration, the MySqlProfiler
 * option group and options page, and the user-settings provider.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.QueryProfiler.MySql;
using Devart.Shell.Integration.Interfaces;
using Devart.SytaTor.QueryProfiler.MySql.Options;
using Tk1e;

namespace Devart.SytaTor.QueryProfiler.MySql {
  public class ExportModule : IExportModule {
    public IEnumerable<Type> GetExports() {
      return new[] { typeof(IocModuleRegistration), typeof(MySqlProfilerOptionGroup), typeof(MySqlProfilerOptionsControl), typeof(MySqlProfilerUserSettingsProvider) };
    }
  }
}
