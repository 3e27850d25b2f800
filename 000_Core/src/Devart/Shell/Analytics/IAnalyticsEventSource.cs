using System;

namespace Devart.Shell.Analytics
{
  /// <summary>
  /// A source of usage events (windows, projects, the debugger) that the analytics service loads
  /// from the MEF exports; it subscribes to its events when created and unsubscribes when disposed.
  /// </summary>
  public interface IAnalyticsEventSource : IDisposable
  {
  }
}
