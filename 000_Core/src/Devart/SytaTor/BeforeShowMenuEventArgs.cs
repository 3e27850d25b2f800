using System;

namespace Devart.SytaTor
{
  public class BeforeShowMenuEventArgs : EventArgs
  {
  }
}
