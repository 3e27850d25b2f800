using System;

namespace Devart.SytaTor
{
  public class GroupDescribingEventArgs : EventArgs
  {
  }
}
