using System;

namespace Devart.Common
{
  /// <summary>
  /// Arguments of an object event (ObjectEventHandler, declared beside the monitor's handlers).
  /// No file raises or reads one, so it carries nothing beyond EventArgs.
  /// </summary>
  internal class ObjectEventArgs : EventArgs
  {
  }
}
