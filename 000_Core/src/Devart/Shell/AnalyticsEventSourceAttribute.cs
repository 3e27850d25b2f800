using System;
using System.ComponentModel.Composition;
using Devart.Shell.Analytics;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a class to the MEF service as a source of analytics events, under the contract of
  /// <see cref="IAnalyticsEventSource"/>: the analytics service creates one of each when it loads
  /// and disposes them when it unloads.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class AnalyticsEventSourceAttribute : ExportAttribute
  {
    public AnalyticsEventSourceAttribute()
      : base(typeof(IAnalyticsEventSource))
    {
    }
  }
}
