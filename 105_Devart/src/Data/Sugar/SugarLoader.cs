/*
 * Loads rows into a Sugar table in batches, one row at a time, in the modes Insert, Update and
 * Delete. PrepareInsert must run first: it opens the connection, finds the target table's
 * metadata, builds the field mapping and resets the row count. Each ExecuteRow call then turns the
 * current row into a JSON record, an id, or both, and calls SaveBatch once the row count reaches
 * BatchSize. CloseCommand saves any rows that are left and raises a BulkLoadException when results
 * hold failed entries. The ReadOnly flag marks the span between a successful prepare and the
 * close.
 */
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data;
using Devart.Data.Sugar;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Pipeline;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Security;
using Microsoft.VisualBasic;

namespace Devart.Data.Sugar
{
  [ToolboxBitmap(typeof(SugarLoader), "Images.SugarLoader.bmp")]
  [LocalizedDescription("DbLoader_Description")]
  [Designer("Devart.Data.Sugar.Design.SugarLoaderDesigner, Devart.Data.Sugar.Design")]
  [DesignerSerializer("Devart.Data.Sugar.Design.SugarLoaderSerializer, Devart.Data.Sugar.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  sealed internal partial class SugarLoader : BulkLoader
  {
    public SugarLoader()
    : this(String.Empty)
    {
    }

    public SugarLoader(String tableName)
    : this(tableName, null)
    {
    }

    public SugarLoader(String tableName, SugarConnection2 connection)
    : base(tableName, connection)
    {
      _SugarRecords = new List<JObject>();
      _ObjectIds = new List<string>();
      BatchSize = 100;
      // The table name is compared ignoring case, so "accounts" also gets a batch size of 20
      // instead of the default 100.
      if (string.Equals(tableName, "Accounts", StringComparison.OrdinalIgnoreCase))
        BatchSize = 20;
      CommandTimeout = -1;
    }
    public SugarConnection2 Connection
    {
      get { return (SugarConnection2)base.Connection; }
      set { EnsureNotRunning("Connection"); base.Connection = value; }
    }

    public string TableName
    {
      get { return base.TableName; }
      set { EnsureNotRunning("TableName"); base.TableName = value; }
    }

    public int CommandTimeout
    {
      // The getter always returns -1 and the setter stores nothing, so the assignment in the
      // constructor has no effect.
      get { return -1; }
      set {}
    }

    public override void PrepareInsert()
    {
      // ReadOnly is true only between a prepare and its close, so calling PrepareInsert again
      // before CloseCommand changes nothing.
      if (ReadOnly)
        return;

      if (this.Mode == LoaderMode.Upsert)
        throw new InvalidOperationException(string.Format("SugarLoader component does not support '{0}' mode.", this.Mode.ToString()));

      rows = 0;

      CheckLoaderMode();
      CheckRequiredProperties();

      // The inner connection is kept in a field for the rest of the load.
      _connectedSugarConnection = (SugarConnection)this.Connection.OpenConnection().GetInnerConnection();

      targetTable = _connectedSugarConnection.Parameters.GetColumn(this.TableName);
      BuildFieldMapping(this.targetTable, this.Mode);

      if (Fields.Count == 0)
        HandleNoFields();
      else
        InternalOpen();

      if (this.Mode == LoaderMode.Update || this.Mode == LoaderMode.Delete)
      {
        // SingleOrDefault throws if more than one column is marked primary.
        ColumnMetadata primaryColumn = targetTable.Fields.SingleOrDefault(i => i.Primary);

        if (primaryColumn == null || !Fields.Contains(primaryColumn.Name))
          throw new InvalidOperationException("Id field is required to update, and delete operations."); 
      }

      results = new List<ParameterValue>();
      _currentRecord = new JObject();
      ReadOnly = true;
      executed = true;
    }

    public override void ExecuteRow()
    {
      MapFields();

      if (this.Mode == LoaderMode.Insert || this.Mode == LoaderMode.Update)
      {
        // The row's email object is wrapped in an array and stored under the "email" key. The
        // per-row fields are then cleared, so the next row starts empty.
        if (_currentRecordEmail != null)
        {
          if (_currentEmail == null)
            _currentEmail = new JArray();
          _currentEmail.Add(_currentRecordEmail);
        }

        if (_currentEmail != null)
          _currentRecord.Add("email", _currentEmail);
        _SugarRecords.Add(_currentRecord);
        _currentEmail = null;
        _currentRecordEmail = null;
        _currentRecord = new JObject();
      }

      if (this.Mode == LoaderMode.Delete || this.Mode == LoaderMode.Update)
      {
        // A row without an id still adds the empty Guid string. In Update mode this keeps
        // _ObjectIds index-aligned with _SugarRecords.
        _ObjectIds.Add(_currentObjectId ?? Guid.Empty.ToString());
      }
      _currentObjectId = null;

      rows++;

      if (rows >= BatchSize)
        SaveBatch();
    }

    public override void CloseCommand()
    {
      // Without a prior PrepareInsert this returns at once. Setting ReadOnly to false makes a
      // second close do nothing.
      if (!ReadOnly)
        return;

      ReadOnly = false;

      try
      {
        if (rows > 0)
          SaveBatch();

        // Entries whose IsNullable is false count as failures. For example, 10 results with 2 such
        // entries give an exception carrying 8 and those 2 entries.
        if (results.Where(i => !i.IsNullable).ToArray().Length > 0)
          throw new BulkLoadException(results.Count - (results.Where(i => !i.IsNullable).ToArray().Length), results.Where(i => !i.IsNullable).ToArray());
      }
      catch (Exception ex)
      {
        // A BulkLoadException passes through unchanged, and any other error is wrapped with the
        // close-failed message.
        if (ex is BulkLoadException)
          throw;
        throw new System.Exception(ResourceMessages.GetString("SqlShimLoader_CloseFailed"), ex);
      }
    }
    private JObject _currentRecord;
    private JObject _currentRecordEmail;
    private JArray _currentEmail;
    private string _currentObjectId;
    SugarConnection _connectedSugarConnection;
    private List<JObject> _SugarRecords;
    private List<string> _ObjectIds;
    private int rows = 0;
  }
}
