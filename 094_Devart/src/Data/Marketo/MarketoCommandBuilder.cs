using System;
using System.IO;
using System.Linq;
using System.Text;
using Devart.Data.Expressions;

namespace Devart.Data.Marketo {
  internal class MarketoBatchQuery : MarketoCommandBase {

    private JsonValueConverter queryBuilder;
    private MarketoBatchMode resultMode;

    #region Overriden

    public override string GetMethodName() { return "application/x-www-form-urlencoded; charset=utf-8"; }
    public override MarketoBatchMode ResultMode { get { return resultMode; } }

    public override Stream GetRequestStream(IParameterCollection dataReader) {
      // The built string may start with '?', which a form-encoded body must not carry, so it is
      // trimmed before UTF-8 encoding.
      return new MemoryStream(Encoding.UTF8.GetBytes((queryBuilder.Render(dataReader) as string).TrimStart('?')));
    }

    public override Stream GetBatchStream(IReadOnlyParameterCollection @params, out int conLength) {
      throw new NotSupportedException("MarketoUrlEnUpsertQuery()");
    }

    #endregion Overriden

    public MarketoBatchQuery(MarketoObject owner, SqlUpdate query, IParameterCollection dataReader, MarketoUpdateMode operation, MarketoBatchMode crud = MarketoBatchMode.MarketoDateTime) : base(owner, query, dataReader, operation) {
      queryBuilder = new JsonValueConverter(owner, Mode);
      Initialize(dataReader);
      resultMode = crud;
    }

    public MarketoBatchQuery(MarketoObject owner, SqlInsert query, IParameterCollection dataReader, MarketoBatchMode crud = MarketoBatchMode.MarketoDateTime) : base(owner, query, dataReader, false) {
      queryBuilder = new JsonValueConverter(owner, Mode);
      Initialize(dataReader);
      resultMode = crud;
    }

    private void Initialize(IParameterCollection dataReader) {
      // Array fields are written first. Virtual foreign keys, disabled primary keys and grouped
      // complex fields are left out.
      foreach (var keyValue in columnValues.Where(kv => kv.Key.IsArrayType && !kv.Key.VirtualFK && (!kv.Key.IsPrimaryKey || kv.Key.IsAutoIncrement) && (!kv.Key.IsComplex || kv.Key.FlatSend))) {
        var prop = keyValue.Key;
        var valueIndex = dataReader.IndexOf(((SqlParameter)keyValue.Value).Name);
        // Update mode uses the update name and other modes use the insert name, each falling back
        // to ApiName.
        queryBuilder.AppendNamedValue(Mode != JsonMode.Empty ? prop.ApiInsertName ?? prop.ApiName : prop.ApiUpdateName ?? prop.ApiName, string.Empty);
        queryBuilder.AddArrayPlaceholder(valueIndex, prop, prop.StructureType);
      }
      // Non-flat complex fields are grouped by ParentName, and each group is saved as one value
      // under that parent name.
      foreach (var array in columnValues.Where(kv => !kv.Key.VirtualFK && kv.Key.IsComplex && !kv.Key.FlatSend).GroupBy(kv => kv.Key.ParentName).Select(group => group)) {
        if (array.Count() > 0) {
          var complexWriter = new JsonTemplateWriter();
          complexWriter.WriteStartObject();
          foreach (var columnValue in array) {
            var valueIndex = dataReader.IndexOf(((SqlParameter)columnValue.Value).Name);
            // A grouped complex field cannot itself be an array.
            if (columnValue.Key.IsArrayType) throw new NotSupportedException();
            if (Mode == JsonMode.Empty)
              complexWriter.WriteRecordField(valueIndex, columnValue.Key, columnValue.Key.ApiUpdateName ?? columnValue.Key.ApiName, null);
            else {
              complexWriter.WritePropertyName(columnValue.Key.ApiInsertName ?? columnValue.Key.ApiName);
              complexWriter.AddPlaceholder(valueIndex, columnValue.Key, null);
            }
          }
          complexWriter.WriteEndObject();
          queryBuilder.AddNestedFilter(array.Key, complexWriter);
        }
      }
      for (int i = 0; i < columnValues.Count; i++) {
        var kv = columnValues[i];
        var prop = kv.Key;
        var valueIndex = dataReader.IndexOf(((SqlParameter)columnValues[i].Value).Name);
        // These are the fields written by the two loops above, or left out by both, so each field
        // is sent at most once.
        if (prop.IsArrayType || prop.VirtualFK || prop.IsPrimaryKey && !prop.IsAutoIncrement || (prop.IsComplex && !prop.FlatSend)) continue;
        if (Mode == JsonMode.Empty) {
          queryBuilder.AppendNamedValue(prop.ApiUpdateName ?? prop.ApiName, string.Empty);
          queryBuilder.AddPlaceholder(valueIndex, prop, prop.StructureType);
        } else queryBuilder.AddNamedParameter(valueIndex, Mode != JsonMode.Empty ? prop.ApiInsertName ?? prop.ApiName : prop.ApiUpdateName ?? prop.ApiName, prop);
      }
    }
  }

#if MARKETO_COPIES // another version of 093's ContentUpdateCommand (093_Devart/src/Devart/Data/Marketo/ContentUpdateCommand.cs is built)
  internal class MarketoContentQuery : MarketoFlow {

    private ArrayWriter queryBuilder;
    private SqlParameter contentField;

    #region Overriden

    public override string ContentType { get { return "application/x-www-form-urlencoded; charset=utf-8"; } }
    public override RequestBodyKind ResultMode { get { return RequestBodyKind.Plain; } }
    #endregion Overriden

    public bool HasContentValue(OpDataReader dataReader) {
      var rawValue = dataReader.GetParameter(this.contentField.Name).Value;
      // Both null and DBNull mean no content, so the caller can skip the request for this row.
      if (rawValue == null)
        return false;
      return (rawValue != DBNull.Value);
    }
    public override Stream GetBodyStream(OpDataReader dataReader) {
      var jsonString = queryBuilder.GetArrayValue(dataReader) as string;
      return new MemoryStream(Encoding.UTF8.GetBytes(jsonString.TrimStart('?')));
    }

    public override Stream CreateResponseStream(PersistentParams @params, out int conLength) { throw new NotSupportedException(); }

    public MarketoContentQuery(MarketoRequestContext owner, SqlUpdate query, OpDataReader dataReader, bool isHtml) : base(owner, query, dataReader, MarketoOperation.Update) {
      var targetName = isHtml ? "HTML" : "Text";
      // find "content" column in SqlUpdate columns
      var contentIndex = query.Columns.FindIndex((col)=> col.Name==targetName);
      // The column name must equal "HTML" or "Text" exactly, or the query cannot be built.
      if (contentIndex < 0) throw new Exception("Content field not set");
      queryBuilder = new ArrayWriter(owner, Mode);
      queryBuilder.WriteYes("type", isHtml ? "HTML" : "Text");
      // The content key is written before the row value, so WriteSmart supplies its value.
      queryBuilder.WriteYes("content", string.Empty);
      contentField = (SqlParameter)query.Values[contentIndex];
      queryBuilder.WriteSmart(dataReader.GetOrdinal(contentField.Name), null, null);
    }
  }
#endif
}
