using System;

namespace Devart.SytaTor
{
  public class CustomRowCellEditEventArgs : EventArgs
  {
  }
}
