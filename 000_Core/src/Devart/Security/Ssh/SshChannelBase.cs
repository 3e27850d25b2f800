using System;

namespace Devart.Security.Ssh
{
  /// <summary>The base of an SSH channel's event handler (the tunnel's ChannelCallbacks).</summary>
  internal abstract class SshChannelBase
  {
  }
}
