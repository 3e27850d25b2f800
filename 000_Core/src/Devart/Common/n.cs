using System;

namespace Devart.Common
{
  /// <summary>
  /// Arguments of a value event (ValueEventHandler, declared beside the monitor's handlers).
  /// No file raises or reads one, so it carries nothing beyond EventArgs.
  /// </summary>
  internal class n : EventArgs
  {
  }
}
