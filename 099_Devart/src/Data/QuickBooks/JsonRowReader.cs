/*
 * Reads table rows from JSON responses, mapping each selected column to the ApiField that
 * describes where its value sits in a row object. The main constructor takes paging limits from
 * the :offset and :limit parameters and loads the first page straight away. GetToken follows an
 * ApiField's parent nodes to reach a value, and GetArrayJson turns a nested array into JSON text
 * by reading each element through ArrayItemReader.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Devart.Data.QuickBooks
{
  internal partial class JsonRowReader : JsonDataReader
  {
    private QuickBooksConnection _connection;
    private ParameterBase _statement;
    private IParameterCollection _paramNameProvider;
    private int _offset;
    private int _limit;
    private int _totalLimit;

    private Dictionary<int, ApiField> _metadataMember;

    private bool _meta;
    private ColumnInfo _mainMetadata;

    internal JsonRowReader(ParameterCollection2 statement, IParameterCollection paramNameProvider, ColumnInfo metadata, QuickBooksConnection connection, ColumnInfoCollection select)
      : base(select, -1)
    {
      _connection = connection;
      _statement = (ParameterBase)statement;
      _paramNameProvider = paramNameProvider;
      Table = metadata;
      _totalLimit = -1;
      _offset = (int)paramNameProvider[":offset"].Value;
      _limit = (int)paramNameProvider[":limit"].Value;
      // -1 means no offset; the start position is one-based, so no offset gives 1 and an offset of
      // 10 gives 11.
      if (_offset == -1)
        _offset = 1;
      else
        _offset++;
      // Without a limit, pages hold 1000 rows and _totalLimit stays -1; a limit of 2500 gives
      // _totalLimit 2500 and pages of 1000.
      if (_limit == -1)
        _limit = 1000;
      else
      {
        _totalLimit = _limit;
        _limit = Math.Min(_totalLimit, 1000);
      }

      // A lone expression column needs no field mapping and sets _meta instead.
      if (select.Count == 1 && select[0].IsExpression)
        _meta = true;
      else
      {
        _metadataMember = new Dictionary<int, ApiField>(select.Count);
        for (int i = 0; i < select.Count; i++)
          _metadataMember.Add(i, (ApiField)metadata.GetTable(Schema[i].Name));
      }

      LoadNextPage();
    }

    /// <summary>
    /// Builds only the column mapping for the given metadata: no connection, statement or paging is
    /// set, and no page is loaded.
    /// </summary>
    internal JsonRowReader(ColumnInfo metadata, ColumnInfoCollection select)
      : base(select, -1)
    {
      Table = metadata;
      if (select.Count == 1 && select[0].IsExpression)
      {
        _meta = true;
        return;
      }

      _metadataMember = new Dictionary<int, ApiField>(select.Count);
      for (int i = 0; i < select.Count; i++)
        _metadataMember.Add(i, (ApiField)metadata.GetTable(Schema[i].Name));
    }

    protected ColumnInfo Table
    {
      get
      {
        return _mainMetadata;
      }
      private set
      {
        _mainMetadata = value;
      }
    }

    protected override void DisposeCore(bool disposing)
    {
      _connection = null;
      _metadataMember = null;
      _statement = null;
      base.DisposeCore(disposing);
    }

    protected virtual JArray GetColumnValue(JToken value)
    {
      if (value != null)
        return (JArray)value[Table.Name];
      return null;
    }

    /// <summary>
    /// Returns null as soon as a parent node is missing, so an absent nested object reads as a
    /// missing value.
    /// </summary>
    private JToken GetToken(ApiField sp, JObject jobject)
    {
      JToken token = jobject;
      foreach (string str in sp.ParentNodes)
      {
        token = token[str];
        if (token == null)
          return null;
      }
      return token[sp.ChildFieldName];
    }

    protected bool IsFieldBinary(int i)
    {
      return _metadataMember[i].Ordinal == (int)NativeType.Array;
    }

    /// <summary>
    /// Null or empty arrays give null. Arrays with no element type, or a numeric one, are returned
    /// as they stand, and an element type missing from the table metadata gives null.
    /// </summary>
    private string GetArrayJson(ApiField metadata, JArray array)
    {
      if (array == null || array.Count == 0)
        return null;

      int id;
      if (String.IsNullOrEmpty(metadata.ArrayObject) || int.TryParse(metadata.ArrayObject, out id))
        return array.ToString();

      ColumnInfo subMetadata = null;
      if (metadata.Table.Metadata.Contains(metadata.ArrayObject))
        subMetadata = (ColumnInfo)metadata.Table.Metadata.GetColumn(metadata.ArrayObject);
      else
        return null;

      JArray result = new JArray();

      // Each element is read as a one-row sub-table. Non-null fields are copied, with array-typed
      // fields parsed back from their JSON string, and elements with no such field are left out.
      foreach (JObject token in array)
      {
        ArrayItemReader reader = new ArrayItemReader(subMetadata, token);
        reader.NextResult();
        JObject subObj = new JObject();
        bool isOb = false;
        for (int i = 0; i < reader.FieldCount; i ++)
        {
          if (!reader.IsDBNull(i))
          {
            JToken val;
            if (!reader.IsFieldBinary(i))
              val = new JValue(reader.GetValue(i));
            else
              val = JArray.Parse(reader.GetString(i));
            subObj.Add(reader.GetName(i), val);
            isOb = true;
          }
        }
        if (isOb)
          result.Add(subObj);
      }
      return result.ToString();
    }
  }
}
