/*
 * Buffers rows given through a DbLoader column interface and sends them in batches to a remote
 * module's REST endpoint to insert, upsert, update or delete records. Open resolves the session,
 * the module metadata and a column map, and it must run before SetValue and NextRow. SetValue
 * fills the current row, and NextRow validates that row into the pending batch, sending the batch
 * once it reaches BatchSize. Close sends whatever remains. Each item in a response becomes a
 * LoadResult, and Close reports all failures together after the last send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using Devart.Data;
using Newtonsoft.Json.Linq;
using Devart.Common;
using System.Data.Common;

namespace Devart.Data.Zoho
{
  [ToolboxBitmap(typeof(ZohoDbLoader), "Images.ZohoLoader.bmp")]
  [Designer("Devart.Data.Zoho.Design.ZohoLoaderDesigner, Devart.Data.Zoho.Design")]
  [DesignerSerializer("Devart.Data.Zoho.Design.ZohoLoaderSerializer, Devart.Data.Zoho.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [LocalizedDescription("DbLoader_Description")]
  sealed class ZohoDbLoader : DbLoader
  {
    // Fields

    private ZohoConnection conn;

    /// <summary>
    /// Rows already accepted by ValidateRow and waiting for Flush; emptied only at the end of a
    /// Flush whose response parsed.
    /// </summary>
    private List<Dictionary<ColumnMetadata, object>> values;
    /// <summary>
    /// Row currently being filled by SetValue; it is swapped for a new dictionary after each
    /// ValidateRow, so rows already in values are not touched by later SetValue calls.
    /// </summary>
    private Dictionary<ColumnMetadata, object> row;
    /// <summary>
    /// Parallel to Columns by index: entry i is the module column named by Columns[i], built in
    /// Open.
    /// </summary>
    private List<ColumnMetadata> columnMapping;

    /// <summary>
    /// Primary field of the module; assigned only in Upsert, Update and Delete modes.
    /// </summary>
    private ColumnMetadata idColumn;

    #region Constructors

    public ZohoDbLoader() : this(String.Empty)
    {
    }

    public ZohoDbLoader(string commandText) : this(commandText, null)
    {
    }

    public ZohoDbLoader(string commandText, ZohoConnection2 connection) : base (commandText, (ZohoConnectionBase)connection)
    {
      // With this default, NextRow sends the buffer once 100 validated rows have accumulated.
      BatchSize = 100;
    }
    #endregion

    #region Properties

    [LocalizedCategory("Category_Connection")]
    [Description("Specifies the connection object to be used by the data Loader.")]
    [DefaultValue(null)]
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ZohoConnection2 Connection
    {
      get { return (ZohoConnection2)InnerConnection; }
      set 
      {
        CheckPropertyIsInInitializationMode("Connection");
        SetConnection(value); 
      }
    }
    [Browsable(false),    Bindable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string TableName
    {
      get { return this.GetTableName(); }
      set
      {
        CheckPropertyIsInInitializationMode("TableName");
        this.SetTableName(value);
      }
    }

    #endregion

    public override void Open()
    {
      if (IsOpen)
        return;
      CheckConnection();
      CheckTableName();

      conn = (ZohoConnection)Connection.GetInternalConnection().GetSession();
      metaData = conn.Schemas.GetModule(TableName);
      CheckLoaderMode(metaData, Mode);
      // Without explicit columns, they are filled automatically; otherwise the given columns are
      // checked against the module.
      if (Columns.Count == 0)
        SetColumnsAuto();
      else
        CheckColumns();
      
      if (Mode == LoaderMode.Upsert || Mode == LoaderMode.Update || Mode == LoaderMode.Delete)
      {
        // Key modes need the primary field to address records: First throws if the module has
        // none, and Open fails if that field is not among the loader's columns.
        idColumn = (ColumnMetadata)metaData.Fields.First(delegate(ColumnDefinition a) { return a.Primary; });
        if (!Columns.Contains(idColumn.ColumnName))
          throw new InvalidOperationException(string.Format("Key field '{0}' is required to upsert, update or delete operations.", idColumn.ColumnName));
      }

      columnMapping = new List<ColumnMetadata>();
      for (int i = 0; i < Columns.Count; i++)
      {
        ColumnMetadata cInfo = (ColumnMetadata)metaData.GetColumn(Columns[i].ColumnName);
        columnMapping.Add(cInfo);
      }

      // IsOpen is set last, so an exception above leaves the loader closed with no buffers.
      row = new Dictionary<ColumnMetadata, object>();
      values = new List<Dictionary<ColumnMetadata, object>>();
      _saveResults = new List<LoadResult>();
      IsOpen = true;
      Initialized = true;
    }

    public override void SetValue(int columnIndex, object value)
    {
      CheckDataStatus();
      if (columnIndex < 0 || columnIndex >= Columns.Count)
        throw new IndexOutOfRangeException(string.Format(Crypto.Dencode("DbLoader_ColunmWithIndexDoesNotExist"), columnIndex.ToString()));
      // Setting the same column twice in one row keeps the last value.
      if (row.ContainsKey(columnMapping[columnIndex]))
        row[columnMapping[columnIndex]] = value;
      else
        row.Add(columnMapping[columnIndex], value);
    }

    public override void NextRow()
    {
      CheckDataStatus();
      ValidateRow();
      // Example: with BatchSize 100, the call that buffers the 100th row sends all 100 in one
      // request.
      if (values.Count >= BatchSize)
        Flush();
    }

    public override void Close()
    {
      if (IsOpen == false)
        return;
      // Cleared before sending, so after a Close that throws, a second Close returns at once.
      IsOpen = false;
      try
      {
        ValidateRow();
        if (values.Count > 0)
          Flush();

        LoadResult[] failed = _saveResults.Where(r => !r.Success).ToArray();
        // Failures are raised only after every batch is sent; for example, 100 results with 5
        // failures give a count of 95 and 5 failed items.
        if (failed.Length > 0)
          throw new BatchLoadException(_saveResults.Count - failed.Length, failed);
      }
      catch (Exception ex)
      {
        // BatchLoadException passes through unchanged; any other error is wrapped, keeping the
        // original as the inner exception.
        if (ex is BatchLoadException)
          throw;
        else
          throw new Exception(Crypto.Dencode("SqlShimLoader_CloseFailed"), ex);
      }
    }

    private void Flush()
    {
      // Insert and Upsert use POST, Update uses PUT, and Delete uses DELETE.
      ZohoJsonValueConverter post = new ZohoJsonValueConverter(Mode == LoaderMode.Insert || Mode == LoaderMode.Upsert ? "POST" : Mode == LoaderMode.Update ? "PUT" : "DELETE");

      post.Resource(metaData.Name);
      post.RequestBuilder.Resource(((TableMetadata)metaData).Api);

      if (Mode == LoaderMode.Upsert)
        post.RequestBuilder.Resource("/upsert?duplicate_check_fields=id");
      if (Mode == LoaderMode.Delete)
      {
        // Delete sends no body: the key values of the buffered rows go into the query string,
        // separated by commas.
        post.RequestBuilder.Resource("?ids=");
        for (int i = 0; i < values.Count; i++)
        {
          if (i > 0)
            post.RequestBuilder.Resource(",");
          post.RequestBuilder.Resource(values[i][idColumn].ToString());
        }
      }
      else
      {
        // Other modes send a JSON object whose data array holds one entry per buffered row; the
        // last WriteValues argument marks update mode.
        post.JObject();
        post.Name("data");
        post.JArray();
        for (int i = 0; i < values.Count; i++)
          ZohoRequestBuilder.WriteValues((TableMetadata)metaData, post, values[i], Mode == LoaderMode.Update);
        post.JEndArray();
        post.JEndObject();
      }
      JToken resp = conn.ExecuteRequest(post, null);
      // A missing or empty data array fails the whole batch, and the buffer stays filled because
      // the clearing at the end is not reached.
      if (resp == null || !(resp["data"] is JArray) || ((JArray)resp["data"]).Count == 0)
        throw new ZohoException(string.Format("An error occurred while executing the {0} operation for the object '{1}'.", Mode.ToString().ToLower(), metaData.Name));

      JArray data = (JArray)resp["data"];
      // Response items are matched to buffered rows by position; a failed item with no id in its
      // details takes the row's own key value when idColumn is set and that row exists.
      for (int i = 0; i < data.Count; i++)
      {
        JToken result = data[i];
        LoadResult sr = new LoadResult();
        if ((string)result["status"] == "success")
        {
          sr.Success = true;
          sr.RecordId = Convert.ToInt64(result["details"]["id"]);
        }
        else
        {
          string message = string.Format("Error: {0}.", result["message"]);
          if (result["details"] != null)
          {
            message += string.Format(" Details: {0}.", result["details"].ToString(Newtonsoft.Json.Formatting.None));
            if (result["details"]["id"] != null)
              sr.RecordId = Convert.ToInt64(result["details"]["id"]);
            else if (idColumn != null && i < values.Count && values[i].ContainsKey(idColumn))
              sr.RecordId = Convert.ToInt64(values[i][idColumn]);
          }
          sr.Success = false;
          sr.Message = message;
        }
        _saveResults.Add(sr);
      }
      row = new Dictionary<ColumnMetadata, object>();
      values.Clear();
    }

    private void ValidateRow()
    {
      // A row with no SetValue since the last one is skipped, so NextRow or Close without values
      // adds nothing.
      if (row.Count > 0)
      {
        // Update and Delete need a key value that is neither null nor DBNull in every row.
        if (Mode == LoaderMode.Update || Mode == LoaderMode.Delete)
        {
          if (!row.ContainsKey(idColumn))
            throw new InvalidOperationException(string.Format("A value for the '{0}' field must be specified for update and delete operations.", idColumn.ColumnName));
          else if (row[idColumn] == null || row[idColumn] == DBNull.Value)
            throw new InvalidOperationException(string.Format("A value for the '{0}' field must be specified for update and delete operations.", idColumn.ColumnName));
        }
        else
        {
          // Insert and Upsert fill each required field that has a non-empty default when the row
          // lacks it or holds null or DBNull.
          foreach (ColumnMetadata col in metaData.Fields)
          {
            if (col.IsRequired && !string.IsNullOrEmpty(col.DefaultValue))
            {
              if (!row.ContainsKey(col))
                row.Add(col, col.DefaultValue);
              else if (row[col] == null || row[col] == DBNull.Value)
                row[col] = col.DefaultValue;
            }
          }
        }
        if (Mode == LoaderMode.Update)
        {
          // For these modules, an update that sets both RelatedTo and RelatedTo$Type to C# null
          // (not DBNull) drops both fields, so neither is sent.
          if (metaData.Name == "Calls" || metaData.Name == "Events" || metaData.Name == "Tasks")
          {
            ColumnMetadata rcolumn = (ColumnMetadata)metaData.GetColumn("RelatedTo");
            ColumnMetadata rtpcolumn = (ColumnMetadata)metaData.GetColumn("RelatedTo$Type");

            if (row.ContainsKey(rcolumn) && row[rcolumn] == null && row.ContainsKey(rtpcolumn) && row[rtpcolumn] == null)
            {
              row.Remove(rcolumn);
              row.Remove(rtpcolumn);
            }
          }
        }
        values.Add(row);
      }
      row = new Dictionary<ColumnMetadata, object>();
    }
  }
}
