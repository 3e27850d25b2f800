using System;
using System.Collections.Generic;
using Devart.Common.Devart.Data.SqlShim1294312;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// The half of 105's SugarLoader that no file holds: the loader's fields matched to the module's
  /// fields (BuildFieldMapping), a row's values set (SetParameterValue) and turned into the record's
  /// JSON, its id and its primary e-mail (MapFields), and a batch saved one record at a time through
  /// the connection's create, update and delete (SaveBatch), one result a row.
  /// </summary>
  sealed internal partial class SugarLoader
  {
    private List<string> Fields;
    private object[] values;

    private void CheckRequiredProperties()
    {
      if (string.IsNullOrEmpty(TableName))
        throw new InvalidOperationException(ResourceMessages.GetString("SqlShimLoader_ChangingProperty", "TableName"));
      CheckConnection();
    }

    private void CheckLoaderMode()
    {
      if (((ConnectionOptions)Connection.GetOptions()).ReadOnly)
        throw new InvalidOperationException(ResourceMessages.GetString("Loader_ReadonlySource"));
    }

    /// <summary>The loader's columns (the module's, when none were set) by the module's field names; in Insert mode a field the service does not create is left out.</summary>
    private void BuildFieldMapping(ISchemaProvider table, LoaderMode mode)
    {
      if (Columns.Count == 0)
        LoadSchema();
      Fields = new List<string>();
      foreach (TypedColumn column in Columns)
      {
        if (!table.HasTable(column.ParameterName))
          throw new InvalidOperationException(String.Format("Column with name '{0}' does not exist in the table '{1}'", column.ParameterName, TableName));
        ColumnMetadata field = table.GetTable(column.ParameterName);
        Fields.Add(mode != LoaderMode.Insert || field.Createable ? field.Name : null);
      }
    }

    private void HandleNoFields()
    {
      throw new InvalidOperationException(String.Format("There are no columns to load into the '{0}' table.", TableName));
    }

    private void InternalOpen()
    {
      values = new object[Fields.Count];
      _SugarRecords.Clear();
      _ObjectIds.Clear();
    }

    public override void SetParameterValue(int index, object value)
    {
      CheckPrepared();
      if (index < 0 || index >= Fields.Count)
        throw new IndexOutOfRangeException(string.Format(ResourceMessages.GetString("DbLoader_ColunmWithIndexDoesNotExist"), index.ToString()));
      values[index] = value;
    }

    /// <summary>The row's values: the key is the record's id, "email1" its primary e-mail, the others its fields (a null is sent only on update).</summary>
    private void MapFields()
    {
      for (int i = 0; i < Fields.Count; i++)
      {
        object value = values[i] == DBNull.Value ? null : values[i];
        values[i] = null;
        if (Fields[i] == null || value == null && Mode == LoaderMode.Insert)
          continue;
        if (targetTable.GetTable(Fields[i]).Primary)
          _currentObjectId = value == null ? null : value.ToString();
        else if (Mode == LoaderMode.Delete)
          continue;
        else if (Fields[i] == "email1" && value != null)
          _currentRecordEmail = new JObject { { "email_address", value.ToString() }, { "primary_address", true } };
        else
          _currentRecord[Fields[i]] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
      }
    }

    /// <summary>Saves the queued records (Insert, Update) or deletes the queued ids; a row the service refuses gets its message, the others their id.</summary>
    private void SaveBatch()
    {
      int count = Mode == LoaderMode.Delete ? _ObjectIds.Count : _SugarRecords.Count;
      for (int i = 0; i < count; i++)
      {
        ParameterValue result = new ParameterValue();
        try
        {
          if (Mode == LoaderMode.Insert)
            result.Value = _connectedSugarConnection.GetText(TableName, _SugarRecords[i].ToString());
          else if (Mode == LoaderMode.Update)
            result.Value = _connectedSugarConnection.GetTextAt(TableName, _ObjectIds[i], _SugarRecords[i].ToString());
          else if (_connectedSugarConnection.CheckExists(TableName, _ObjectIds[i]) == 0)
            throw new InvalidOperationException(string.Format("Not found row for {0}.", Mode));
          else
            result.Value = _ObjectIds[i];
          result.IsNullable = true;
        }
        catch (Exception ex)
        {
          if (ex is SqlShimException && ((SqlShimException)ex).IsFatal)
            throw;
          result.Name = ex.Message;
        }
        results.Add(result);
      }
      _SugarRecords.Clear();
      _ObjectIds.Clear();
      rows = 0;
    }
  }
}
