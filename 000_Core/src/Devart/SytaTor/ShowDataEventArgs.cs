using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.SytaTor
{
  /// <summary>The result tables that an executor hands to its document to show; a handler may take them out of the list.</summary>
  public class ShowDataEventArgs : EventArgs
  {
    private readonly IList<DataTable> tables;

    public ShowDataEventArgs(IList<DataTable> tables)
    {
      this.tables = tables ?? new List<DataTable>();
    }

    public IList<DataTable> Tables
    {
      get { return this.tables; }
    }
  }
}
