using System;

namespace Devart.Shell
{
  /// <summary>
  /// The id of the studio's MySQL provider, under which its container is found (006's profiler and
  /// history serializer, 019's security pages ask it for the provider's services). No file holds the
  /// provider's id, so this one is the studio's own.
  /// </summary>
  internal static partial class Constants
  {
    internal static readonly Guid MySqlProviderId = new Guid("{C5A0B136-CDED-4A8B-A374-957139FDACE2}");
  }
}
