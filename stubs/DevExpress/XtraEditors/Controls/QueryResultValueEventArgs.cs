// Stand-in for DevExpress.XtraEditors.Controls.QueryResultValueEventArgs: the value a popup editor takes when its popup closes with OK.
using System;

namespace DevExpress.XtraEditors.Controls
{
  public class QueryResultValueEventArgs : EventArgs
  {
    public QueryResultValueEventArgs(object value)
    {
      Value = value;
    }

    public object Value { get; set; }
  }

  public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);
}
