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
      // Batches hold 100 rows, or 20 when the table is Accounts in any letter case.
      _SugarRecords = new List<JObject>();
      _ObjectIds = new List<string>();
      BatchSize = 100;
      if (string.Equals(tableName, "Accounts", StringComparison.OrdinalIgnoreCase))
        BatchSize = 20;
      CommandTimeout = -1;
    }
    public SugarConnection2 Connection
    {
      get { return (SugarConnection2)base.Connection; }
      set { SetProperty("Connection"); base.Connection = value; }
    }

    public string TableName
    {
      get { return base.TableName; }
      set { SetProperty("TableName"); base.TableName = value; }
    }

    public int CommandTimeout
    {
      // The getter always returns -1 and the setter discards its value.
      get { return -1; }
      set {}
    }

    public override void BeginLoad()
    {
      if (opened)
        return;

      // Upsert is rejected before any connection is created.
      if (this.Mode == LoaderMode.Upsert)
        throw new InvalidOperationException(string.Format("SugarLoader component does not support '{0}' mode.", this.Mode.ToString()));

      rows = 0;

      CheckLoaderMode();
      CheckRequiredProperties();

      _connectedSugarConnection = (SugarConnection)this.Connection.InternalConnection.CreateConnectedConnection();

      base.dataTable = _connectedSugarConnection.Backend.GetTableInfo(this.TableName);
      BuildFieldMapping(this.dataTable, this.Mode);

      if (Fields.Count == 0)
        HandleNoFields();
      else
        InternalOpen();

      if (this.Mode == LoaderMode.Update || this.Mode == LoaderMode.Delete)
      {
        // SingleOrDefault throws if more than one field is marked primary.
        ColumnMetadata primaryColumn = dataTable.Fields.SingleOrDefault(i => i.Primary);

        if (primaryColumn == null || !Fields.Contains(primaryColumn.Name))
          throw new InvalidOperationException("Id field is required to update, and delete operations."); 
      }

      _exceptionArray = new List<LoadError>();
      _currentRecord = new JObject();
      // opened is set last, so a failure above leaves the loader closed.
      opened = true;
      firstInsert = true;
    }

    public override void AddRow()
    {
      MapFields();

      if (this.Mode == LoaderMode.Insert || this.Mode == LoaderMode.Update)
      {
        if (_currentRecordEmail != null)
        {
          if (_currentEmail == null)
            _currentEmail = new JArray();
          // A single e-mail object is wrapped in the record's email array. The email key is added
          // only when there is at least one e-mail.
          _currentEmail.Add(_currentRecordEmail);
        }

        if (_currentEmail != null)
          _currentRecord.Add("email", _currentEmail);
        _SugarRecords.Add(_currentRecord);
        _currentEmail = null;
        _currentRecordEmail = null;
        // A fresh JObject is used for the next row, so the record already queued is not changed.
        _currentRecord = new JObject();
      }

      if (this.Mode == LoaderMode.Delete || this.Mode == LoaderMode.Update)
      {
        // A missing id becomes the all-zero Guid string. In Update mode this keeps the id list the
        // same length as the record list.
        _ObjectIds.Add(_currentObjectId ?? Guid.Empty.ToString());
      }
      _currentObjectId = null;

      rows++;

      if (rows >= BatchSize)
        SaveBatch();
    }

    public override void EndLoad()
    {
      if (!opened)
        return;

      // Cleared before saving, so a second EndLoad returns at once even if saving throws.
      opened = false;

      try
      {
        if (rows > 0)
          SaveBatch();

        // Warnings alone never fail the load. For example, 5 entries with 2 errors give a warning
        // count of 3 and pass those 2 errors.
        if (_exceptionArray.Where(i => !i.IsWarning).ToArray().Length > 0)
          throw new LoadException(_exceptionArray.Count - (_exceptionArray.Where(i => !i.IsWarning).ToArray().Length), _exceptionArray.Where(i => !i.IsWarning).ToArray());
      }
      catch (Exception ex)
      {
        // LoadException passes through unchanged. Any other failure is wrapped with the localized
        // close-failed message.
        if (ex is LoadException)
          throw;
        throw new System.Exception(LocalizedStrings.GetString("SqlShimLoader_CloseFailed"), ex);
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
