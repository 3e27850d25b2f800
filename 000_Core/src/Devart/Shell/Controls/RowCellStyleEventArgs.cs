using System;

namespace Devart.Shell.Controls
{
  public class RowCellStyleEventArgs : EventArgs
  {
  }
}
