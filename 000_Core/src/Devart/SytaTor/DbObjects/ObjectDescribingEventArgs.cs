using System;

namespace Devart.SytaTor.DbObjects
{
  public class ObjectDescribingEventArgs : EventArgs
  {
  }
}
