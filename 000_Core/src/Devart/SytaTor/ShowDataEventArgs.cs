using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.SytaTor
{
  /// <summary>The result sets that an execution shows.</summary>
  public class ShowDataEventArgs : EventArgs
  {
    public ShowDataEventArgs(IList<DataTable> tables)
    {
      Tables = tables;
    }

    public IList<DataTable> Tables { get; private set; }
  }
}
