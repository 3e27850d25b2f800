using System;

namespace Devart.Common
{
  /// <summary>What a command is run under on its connection: one at a time a connection.</summary>
  internal sealed class CommandHandle
  {
  }
}
