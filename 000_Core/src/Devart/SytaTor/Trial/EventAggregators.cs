// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
  /// <summary>The licence client's event aggregator: the shell's events service.</summary>
  public static class EventAggregators
  {
    public static IEventAggregator GetCurrent() { return ServiceManager.TryGetService<IEventsService>() as IEventAggregator; }
  }
}
