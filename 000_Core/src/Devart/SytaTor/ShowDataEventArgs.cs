using System;

namespace Devart.SytaTor
{
  public class ShowDataEventArgs : EventArgs
  {
  }
}
