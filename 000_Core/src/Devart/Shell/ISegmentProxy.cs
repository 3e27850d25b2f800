using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The channel the analytics service sends its events through: a real Segment client when
  /// analytics is on, one that drops everything when it is off. Identify comes first.
  /// </summary>
  public interface ISegmentProxy : IDisposable
  {
    void Identify(string writeKey, string userId, Dictionary<string, object> parameters);

    void Track(string userId, string eventName, Dictionary<string, object> parameters);

    void Flush();
  }
}
