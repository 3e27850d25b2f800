using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Sends the product's usage events (when the user allows it): named events with their
  /// properties taken from an object's public properties, features used, and exceptions met.
  /// </summary>
  [Guid("CA57D40F-94E9-473B-84F3-34E525D67EF1")]
  public interface IAnalyticsService
  {
    /// <summary>Sends an event; the public properties of <paramref name="properties"/> go with it.</summary>
    void Track(string eventName, object properties = null);

    /// <summary>Sends an exception met, with the public properties of <paramref name="data"/>.</summary>
    void Track(Exception exception, object data = null);

    /// <summary>Sends the use of a feature by its name.</summary>
    void TrackFeature(string feature);

    /// <summary>Sends the events still queued.</summary>
    void Flush();
  }
}
