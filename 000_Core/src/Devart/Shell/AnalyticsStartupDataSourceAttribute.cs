using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a class to the MEF service as a source of the analytics launch data, under the
  /// contract of <see cref="IAnalyticsDataSource"/>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class AnalyticsStartupDataSourceAttribute : ExportAttribute
  {
    public AnalyticsStartupDataSourceAttribute()
      : base(typeof(IAnalyticsDataSource))
    {
    }
  }
}
