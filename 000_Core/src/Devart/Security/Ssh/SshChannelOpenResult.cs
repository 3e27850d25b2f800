using System;

namespace Devart.Security.Ssh
{
  /// <summary>The answer to a request to open an SSH channel.</summary>
  internal enum SshChannelOpenResult
  {
    Success,
    AdministrativelyProhibited,
    ConnectFailed,
    UnknownChannelType,
    ResourceShortage
  }
}
