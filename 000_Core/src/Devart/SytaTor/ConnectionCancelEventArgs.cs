using System;

namespace Devart.SytaTor
{
  public class ConnectionCancelEventArgs : EventArgs
  {
  }
}
