using System;

namespace Devart.SytaTor
{
  public class DbObjectEventArgs : EventArgs
  {
  }
}
