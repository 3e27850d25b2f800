using System;

namespace Devart.SytaTor
{
  public class HierarchyAsyncErrorEventArgs : EventArgs
  {
  }
}
