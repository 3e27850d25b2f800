// The SQL Server data provider's data table (Devart.Data.SqlServer.SqlDataTable), which no part of the tree holds:
// a table that fills itself from its select command (all rows, or the rows a reader gives) and writes its changed
// rows back through a SqlDataAdapter and its command builder, telling each row before and after it is written.
using System;
using System.Data;
using System.Data.Common;
using Devart.SytaTor.Data;

namespace Devart.Data.SqlServer
{
  public class SqlDataTable : DataTable, IDbDataTable
  {
    private bool fetchFinished;

    public SqlDataTable()
    {
      SelectCommand = new SqlCommand();
      FetchAll = true;
      MissingSchemaAction = MissingSchemaAction.AddWithKey;
    }

    public SqlCommand SelectCommand { get; set; }

    IDbCommand IDbDataTable.SelectCommand
    {
      get { return SelectCommand; }
      set { SelectCommand = (SqlCommand)value; }
    }

    public MissingSchemaAction MissingSchemaAction { get; set; }
    public bool FetchAll { get; set; }
    public bool IsFetchFinished { get { return fetchFinished; } }
    public bool ReturnProviderSpecificTypes { get; set; }
    public bool RetrieveAutoIncrementSeed { get; set; }
    public bool QueryRecordCount { get { return false; } }
    public int RecordCount { get { return Rows.Count; } }
    public ConflictOption ConflictOption { get; set; }
    public bool Quoted { get; set; }
    public RefreshRowMode RefreshMode { get; set; }

    /// <summary>Whether changed rows wait for Update (true) or are written one by one as the caller ends each edit.</summary>
    public bool CachedUpdates { get; set; }

    public event SqlRowUpdatingEventHandler RowUpdating;
    public event SqlRowUpdatedEventHandler RowUpdated;
    public event FillErrorEventHandler FillError;
    public event EventHandler FetchFinished;

    /// <summary>Not raised: the rows are loaded at once.</summary>
    public event EventHandler RowFetched { add { } remove { } }

    /// <summary>Nothing to stop: the rows are loaded at once.</summary>
    public void CancelFetch() { }

    /// <summary>Reads the rows of <paramref name="reader"/>, which the caller executed.</summary>
    public void Open(IDataReader reader)
    {
      fetchFinished = false;
      Clear();
      try
      {
        Load(reader, LoadOption.OverwriteChanges, OnFillError);
      }
      finally
      {
        reader.Dispose();
        OnFetchFinished();
      }
    }

    /// <summary>Runs the select command and reads its rows.</summary>
    public void Fill()
    {
      Open(SelectCommand.ExecuteReader(MissingSchemaAction == MissingSchemaAction.AddWithKey ? CommandBehavior.KeyInfo : CommandBehavior.Default));
    }

    public void FillForDisplay()
    {
      Fill();
    }

    /// <summary>Writes the changed rows through the select command's connection; answers the rows written.</summary>
    public int Update()
    {
      using (var adapter = new SqlDataAdapter(SelectCommand))
      using (var builder = new SqlCommandBuilder(adapter) { Quoted = Quoted, ConflictOption = ConflictOption })
      {
        adapter.RowUpdating += (s, e) => { var h = RowUpdating; if (h != null) h(this, e); };
        adapter.RowUpdated += (s, e) => { var h = RowUpdated; if (h != null) h(this, e); };
        return adapter.Update(this);
      }
    }

    private void OnFillError(object sender, FillErrorEventArgs e)
    {
      FillErrorEventHandler handler = FillError;
      if (handler == null)
        throw e.Errors;
      handler(this, e);
    }

    private void OnFetchFinished()
    {
      fetchFinished = true;
      EventHandler handler = FetchFinished;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
