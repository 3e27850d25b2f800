using System;

namespace Devart.SytaTor
{
  public class DatabaseListEventArgs : EventArgs
  {
  }
}
