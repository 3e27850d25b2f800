/*
 * Collects the changes from one change notification: a status, a Details table of name, operation
 * and row id, and the list of names added at table level. ReadNotification fills it through the
 * two AddChange overloads before handlers read it.
 */
using System;
using System.Data;
using System.Collections;

namespace Devart.Data.Oracle
{
  internal class SubscriptionChangeArgs : EventArgs
  {
    internal DataTable ChangeTable;
    private string[] changedNames;
    private ArrayList names;
    internal NotificationStatus StatusValue;

    internal SubscriptionChangeArgs()
    {
      this.names = new ArrayList();
    }

    private void EnsureTable()
    {
      if (this.ChangeTable == null)
      {
        this.ChangeTable = new DataTable("Details");
        this.ChangeTable.Columns.Add("Name", typeof (string));
        this.ChangeTable.Columns.Add("Info", typeof (int));
        this.ChangeTable.Columns.Add("RowId", typeof (string));
      }
    }

    /// <summary>
    /// Only this overload records the name for ChangedNames, and its row leaves RowId as DBNull.
    /// </summary>
    internal void AddChange(string name, ChangeOperation info)
    {
      this.names.Add((object) name);
      this.EnsureTable();
      DataRow row = this.ChangeTable.NewRow();
      row[0] = (object) name;
      row[1] = (object) info;
      this.ChangeTable.Rows.Add(row);
    }

    /// <summary>
    /// Fills in the RowId of the last row when that row has no row id yet and has the same name and
    /// operation; otherwise it appends a new row. Example: after AddChange(T, op), row ids R1 and
    /// then R2 with the same op give the rows (T, op, R1) and (T, op, R2).
    /// </summary>
    internal void AddChange(string name, ChangeOperation info, string rowId)
    {
      this.EnsureTable();
      DataRowCollection dataRowCollection = this.ChangeTable.Rows;
      if (dataRowCollection.Count > 0)
      {
        DataRow dataRow = dataRowCollection[dataRowCollection.Count - 1];
        if (dataRow[2] == DBNull.Value && (string) dataRow[0] == name && (int) dataRow[1] == (int) info)
        {
          dataRow[2] = (object) rowId;
          return;
        }
      }
      DataRow row = this.ChangeTable.NewRow();
      row[0] = (object) name;
      row[1] = (object) info;
      row[2] = (object) rowId;
      this.ChangeTable.Rows.Add(row);
    }

    /// <summary>
    /// Null until the first AddChange.
    /// </summary>
    public DataTable Changes
    {
      get
      {
        return this.ChangeTable;
      }
    }

    /// <summary>
    /// Built on first read and cached, so names added after that read do not appear.
    /// </summary>
    public string[] ChangedNames
    {
      get
      {
        if (this.changedNames == null)
          this.changedNames = (string[]) this.names.ToArray(typeof (string));
        return this.changedNames;
      }
    }

    public NotificationStatus Status
    {
      get
      {
        return this.StatusValue;
      }
    }
  }
}
