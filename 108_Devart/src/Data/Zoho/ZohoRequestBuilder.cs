/*
 * Turns parsed SQL SELECT, INSERT, UPDATE and DELETE statements on one table into HTTP request
 * expressions: a URL made of literal text and parameter placeholders, plus a JSON body for writes.
 * Each static entry point creates a fresh RequestBuilder, calls one Build method and reads the
 * result back with GetRequest. For a select, every parent table from ParentTables becomes its own
 * request, and these are chained with outer CompositeExpression joins; the main table's URL then
 * embeds the parent ids through placeholders. CollectConditions flattens WHERE trees into
 * FilterCondition entries, which both the select and DML paths read. WriteValues nests complex
 * columns into sub-objects by their APIPath.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Expressions;
using System.Collections;
using System.Linq;

namespace Devart.Data.Zoho
{
  internal static class ZohoRequestBuilder
  {
    /// <summary>
    /// BuildSelect adds paging and parent-id parameters to the passed collection, so the caller's
    /// collection has grown by the time the request is returned.
    /// </summary>
    internal static ExpressionBase BuildSelectRequest(ISchemaProvider table, SqlSelect select, IParameterCollection parameters)
    {
      RequestBuilder builder = new RequestBuilder(table, parameters);
      builder.BuildSelect(select);
      return builder.GetRequest();
    }

    /// <summary>
    /// BuildDml acts only on insert, update or delete; for any other statement type nothing is
    /// built, and the request field keeps its initial null.
    /// </summary>
    internal static ExpressionBase BuildDmlRequest(ISchemaProvider table, SqlDmlStatement statement, IParameterCollection parameters)
    {
      RequestBuilder builder = new RequestBuilder(table, parameters);
      builder.BuildDml(statement);
      return builder.GetRequest();
    }

    /// <summary>
    /// Every value is wrapped as a SqlConstant and no parameter collection is passed, so only the
    /// constant branches of the private overload run. Inserting at index 0 reverses the
    /// dictionary's enumeration order. The later OrderBy calls are stable, so that reversed order
    /// survives among fields of equal rank.
    /// </summary>
    public static void WriteValues(TableMetadata table, JsonPayloadWriter writer, Dictionary<ColumnMetadata, object> values, bool replaceNulls)
    {
      List<KeyValuePair<ColumnMetadata, SqlNode>> fields = new List<KeyValuePair<ColumnMetadata, SqlNode>>();
      foreach (KeyValuePair<ColumnMetadata, object> pair in values)
        fields.Insert(0, new KeyValuePair<ColumnMetadata, SqlNode>(pair.Key, new SqlConstant(pair.Value)));

      WriteValues(table, writer, fields, replaceNulls, null);
    }

    /// <summary>
    /// Writes one JSON object into writer. Fields are grouped by the first APIPath segment of
    /// complex columns; plain columns share the "" key, which sorts first, so they go straight into
    /// writer before any nested object. Each named group is built in its own converter, with a
    /// second level keyed by APIPath[1]. It is then attached with WriteNestedRecord.
    /// </summary>
    private static void WriteValues(TableMetadata table, JsonPayloadWriter writer, IEnumerable<KeyValuePair<ColumnMetadata, SqlNode>> fields, bool replaceNulls, IParameterCollection parameters)
    {
      writer.WriteStartObject();

      // Example: a complex column with APIPath {"Address","Home"} lands in group "Address" and
      // subgroup "Home", so its ApiName property ends up inside Address, then Home. A complex
      // column with a one-element path goes into subgroup "" of its group.
      var groups = fields.GroupBy(kvp => kvp.Key.IsComplexType ? kvp.Key.APIPath[0] : "").OrderBy(g => g.Key);
      foreach (var mainGroup in groups)
      {
        JsonPayloadWriter mainWriter = writer;
        // Only named groups get a separate writer. Because mainWriter starts as writer, the ""
        // group writes directly into the caller's object.
        if (!string.IsNullOrEmpty(mainGroup.Key) && mainGroup.Count() > 0)
        {
          mainWriter = new ZohoJsonValueConverter("");
          mainWriter.WriteStartObject();
        }

        var subGroups = mainGroup.GroupBy(kvp => kvp.Key.IsComplexType && kvp.Key.APIPath.Length > 1 ? kvp.Key.APIPath[1] : "").OrderBy(g => g.Key);
        foreach (var subGroup in subGroups)
        {
          JsonPayloadWriter subWriter = mainWriter;
          if (!string.IsNullOrEmpty(subGroup.Key) && subGroup.Count() > 0)
          {
            subWriter = new ZohoJsonValueConverter("");
            subWriter.WriteStartObject();
          }

          // Rank order inside a subgroup: constants 0, array-object fields 1, parameters on
          // columns whose bqg() is String 2, and other parameters 3. For example, a parameter
          // bound to a String column without ArrayObject sorts after every constant and array
          // field.
          foreach (KeyValuePair<ColumnMetadata, SqlNode> field in subGroup.OrderBy(kvp => (kvp.Value is SqlConstant ? 0 : (string.IsNullOrEmpty(kvp.Key.ArrayObject) ? (kvp.Key.bqg() != DbType.String ? 3 : 2) : 1))))
          {
            // Empty values are written only when replaceNulls is set (the update path) and the
            // column's bqh() is neither Boolean nor Lookup; in every other case a null is left
            // out.
            bool writeEmpty = replaceNulls && field.Key.bqh() != ZohoNativeType.Boolean && !(field.Key.bqh() == ZohoNativeType.Lookup);
            // Array-object fields ignore writeEmpty. A parameter becomes an array placeholder
            // found by the parameter's index, and a null constant omits the property entirely.
            if (!string.IsNullOrEmpty(field.Key.ArrayObject))
            {
              if (field.Value is SqlParameter)
              {
                subWriter.WritePropertyName(field.Key.ApiName);
                subWriter.AddArrayPlaceholder(parameters.IndexOf(((SqlParameter)field.Value).Name), field.Key, field.Key.ArrayObject);
              }
              else
              {
                object value = ((SqlConstant)field.Value).Value;
                if (value != null)
                {
                  subWriter.WritePropertyName(field.Key.ApiName);
                  subWriter.WriteValue(value, field.Key.bqg(), field.Key);
                }
              }
            }
            else if (field.Value is SqlParameter)
            {
              // With writeEmpty, the property name is always written and the placeholder supplies
              // the value. Otherwise the name is handed to WriteFieldPlaceholder instead of being
              // written here. In both calls the last argument is bqi() only when bp0() is true,
              // and null when it is false.
              if (writeEmpty)
              {
                subWriter.WritePropertyName(field.Key.ApiName);
                subWriter.AddPlaceholder(parameters.IndexOf(((SqlParameter)field.Value).Name), field.Key, field.Key.bp0() ? field.Key.bqi() : null);
              }
              else
                subWriter.WriteFieldPlaceholder(parameters.IndexOf(((SqlParameter)field.Value).Name), field.Key, field.Key.ApiName, field.Key.bp0() ? field.Key.bqi() : null);
            }
            else
            {
              // A non-null constant is written with the column's bqg() type. A null is written as
              // a String-typed null only when writeEmpty holds; otherwise the property is skipped.
              object value = ((SqlConstant)field.Value).Value;
              if (value != null)
              {
                subWriter.WritePropertyName(field.Key.ApiName);
                subWriter.WriteValue(value, field.Key.bqg(), field.Key);
              }
              else if (writeEmpty)
              {
                subWriter.WritePropertyName(field.Key.ApiName);
                subWriter.WriteValue(value, DbType.String, null);
              }
            }
          }

          // The finished sub-object is closed and then embedded in the group writer under the
          // subgroup key, such as "Home" in the Address example.
          if (!string.IsNullOrEmpty(subGroup.Key) && subGroup.Count() > 0)
          {
            subWriter.WriteEndObject();
            mainWriter.WriteNestedRecord(subGroup.Key, subWriter, null);
          }
        }

        // The group object is embedded in the outer writer. WriteNestedRecord receives "null" when
        // replaceNulls is set and null when it is not.
        if (!string.IsNullOrEmpty(mainGroup.Key) && mainGroup.Count() > 0)
        {
          mainWriter.WriteEndObject();
          writer.WriteNestedRecord(mainGroup.Key, mainWriter, replaceNulls ? "null" : null);
        }
      }

      writer.WriteEndObject();
    }

    /// <summary>
    /// Holds the state for one statement. The conditions list accumulates across CollectConditions
    /// calls and request is overwritten by each Build method, so an instance builds exactly one
    /// request.
    /// </summary>
    internal sealed class RequestBuilder
    {
      private ExpressionBase request;
      private IParameterCollection parameters;
      private TableMetadata table;
      /// <summary>
      /// Flat list of WHERE leaf comparisons filled by CollectConditions; BuildSelect, BuildUpdate
      /// and BuildDelete all read it.
      /// </summary>
      private List<FilterCondition> conditions = new List<FilterCondition>();

      internal RequestBuilder(ISchemaProvider table, IParameterCollection parameters)
      {
        // The schema provider must really be a TableMetadata; any other implementation throws
        // InvalidCastException here.
        this.table = (TableMetadata)table;
        this.parameters = parameters;
      }

      internal ExpressionBase GetRequest()
        => request;

      /// <summary>
      /// Builds a chain of parent requests first, then the main table request. The main request
      /// takes one of three forms: a direct key lookup, a /search with criteria, or a plain list
      /// with optional sort, fields and paging. For child tables, the main request is finally
      /// outer-joined to the parent chain.
      /// </summary>
      internal void BuildSelect(SqlSelect select)
      {
        if (select.Where != null)
          CollectConditions(select.Where);

        ExpressionBase lastRequest = null;
        // Maps each parent key column to its parent table. The iteration order fixes the chain
        // order, and each later entry's URL embeds the ids of the entries before it.
        Dictionary<ColumnMetadata, TableMetadata> entityByKey = table.ParentTables();

        Dictionary<int, KeyValuePair<ColumnMetadata, TableMetadata>> entityByIndex = new Dictionary<int, KeyValuePair<ColumnMetadata, TableMetadata>>();

        foreach (KeyValuePair<ColumnMetadata, TableMetadata> entry in entityByKey)
        {
          // A null String parameter named "@p_" plus bps() is registered for each parent. Its
          // index is recorded in entityByIndex only after this entry's request is built, so an
          // entry's URL refers to earlier parents alone.
          parameters.Add("@p_" + entry.Key.bps(), DbType.String, null);
          // A WHERE condition on this parent's key column replaces the HTTP list call with a
          // one-row RowBuffer that carries the given value.
          FilterCondition condition = conditions.FirstOrDefault(filter => table.GetTable(filter.Column) == entry.Key);

          ParameterCollection2 entryRequest;
          if (condition != null)
          {
            RowBuffer filterRequest = new RowBuffer();
            WriteFilter(filterRequest, condition);
            entryRequest = filterRequest;
          }
          else
          {
            ZohoJsonValueConverter listRequest = new ZohoJsonValueConverter("GET");
            listRequest.FilterExpression = entry.Value.Name;
            if (!string.IsNullOrEmpty(entry.Value.d()))
            {
              listRequest.RequestBuilder.AppendText(entry.Value.d());
              listRequest.RequestBuilder.AppendText("/");
            }

            listRequest.RootKeyName = entry.Value.h();
            foreach (KeyValuePair<int, KeyValuePair<ColumnMetadata, TableMetadata>> parent in entityByIndex)
            {
              // The parent's ApiName segment is omitted only when that parent is this entry's
              // ParentModule and e() is true; the id placeholder is always written. Example:
              // parent A, then B with ParentModule A and e() true gives "{A id}/B" instead of
              // "A/{A id}/B".
              if (parent.Value.Value.Name != entry.Value.ParentModule || !entry.Value.e())
              {
                listRequest.RequestBuilder.AppendText(parent.Value.Value.ApiName);
                listRequest.RequestBuilder.AppendText("/");
              }

              listRequest.RequestBuilder.AddPlaceholder(parent.Key, null, null);
              listRequest.RequestBuilder.AppendText("/");
            }

            listRequest.RequestBuilder.AppendText(entry.Value.ApiName);
            bool firstQueryPart = true;
            // When b() adds "?fields=id", the query string is already open, so the paging that
            // follows must start with "&".
            if (entry.Value.b())
            {
              firstQueryPart = false;
              listRequest.RequestBuilder.AppendText("?fields=id");
            }

            // Paging parameter names are derived from the table name, for example ":Deals_limit"
            // and ":Deals_page" for a table named Deals. Without a() the request is marked as
            // returning more than a single result and gets no paging.
            if (entry.Value.a())
            {
              listRequest.LimitParameterName = string.Format(":{0}_limit", entry.Value.Name);
              listRequest.PageParameterName = string.Format(":{0}_page", entry.Value.Name);
              AddPaging(listRequest, parameters, firstQueryPart);
            }
            else
              listRequest.IsSingleResult = false;

            entryRequest = listRequest;
          }

          // Each entry is outer-joined to the chain so far on its ParentColumn. The aliases are
          // every table field except that column and the key columns of earlier parents. The join
          // is strict only when the entry came from a WHERE value (RowBuffer).
          if (lastRequest != null)
          {
            CompositeExpression union = new CompositeExpression(lastRequest, entryRequest);
            union.ColumnNames = new string[] { entry.Value.ParentColumn };
            union.Aliases = table.Fields.Where(col => col.Name != entry.Value.ParentColumn && !entityByIndex.Values.Select(item => item.Key).Any(key => col == key)).Select(col => col.Name).ToArray();
            union.IsStrict = entryRequest is RowBuffer;
            union.IsOuter = true;
            lastRequest = union;
          }
          else
            lastRequest = entryRequest;

          entityByIndex.Add(parameters.IndexOf("@p_" + entry.Key.bps()), entry);
        }

        var mainRequest = new ZohoJsonValueConverter("GET");
        mainRequest.FilterExpression = table.Name;
        mainRequest.RootKeyName = table.h();
        if (!string.IsNullOrEmpty(table.d()))
        {
          mainRequest.RequestBuilder.AppendText(table.d());
          mainRequest.RequestBuilder.AppendText("/");
        }

        // The parent segment at position i is written unless the next table has e() true. For two
        // parents P0 and P1, i=0 checks P1.e() and i=1 checks the main table's e(). Here c()
        // supplies the segment, not ApiName. Keys and Values are read at the same position i, so
        // each placeholder index matches its own entry.
        for (int i = 0; i < entityByIndex.Count; i++)
        {
          TableMetadata next = i + 1 < entityByIndex.Count ? entityByIndex.Values.ToArray()[i + 1].Value : table;
          if (!next.e())
          {
            mainRequest.RequestBuilder.AppendText(entityByIndex.Values.ToArray()[i].Value.c());
            mainRequest.RequestBuilder.AppendText("/");
          }

          mainRequest.RequestBuilder.AddPlaceholder(entityByIndex.Keys.ToArray()[i], null, null);
          mainRequest.RequestBuilder.AppendText("/");
        }

        mainRequest.RequestBuilder.AppendText(table.ApiName);

        // Own conditions are those whose column is not a parent key column, since parent keys were
        // already consumed by the chain above.
        IEnumerable<FilterCondition> ownConditions = conditions.Where(filter => !entityByKey.ContainsKey((ColumnMetadata)table.GetTable(filter.Column)));

        bool hasWhere = false;
        bool flagFirstQueryPart = false;
        // Exactly one own condition on a bpy() column turns the request into a direct "/{value}"
        // lookup with UseAlternateFormat. The operator is not inspected. This path also skips
        // search, sort, fields and paging, and later makes the parent join strict.
        if (ownConditions.Count() == 1)
        {
          FilterCondition keyCondition = ownConditions.First();
          ColumnMetadata keyColumn = (ColumnMetadata)table.GetTable(ownConditions.First().Column);
          if (keyColumn.bpy())
          {
            hasWhere = true;
            flagFirstQueryPart = true;
            mainRequest.UseAlternateFormat = true;
            mainRequest.RequestBuilder.AppendText("/");
            if (keyCondition.Value.Type == SqlNodeType.Parameter)
              mainRequest.RequestBuilder.AddPlaceholder(parameters.IndexOf(((SqlParameter)keyCondition.Value).Name), keyColumn, null);
            else
              mainRequest.RequestBuilder.AppendValue(((SqlConstant)keyCondition.Value).Value, keyColumn.bqg(), keyColumn);
          }
        }

        if (!hasWhere)
        {
          bool flag_isFirstQuery = true;
          // Any own condition switches to "/search?criteria=". WriteCriteria receives the whole
          // WHERE tree, including conditions on parent keys.
          if (conditions.Exists(filter => !entityByKey.ContainsKey((ColumnMetadata)table.GetTable(filter.Column))))
          {
            mainRequest.RequestBuilder.AppendText("/search");
            mainRequest.RequestBuilder.AppendText(flag_isFirstQuery ? "?" : "&");
            flag_isFirstQuery = false;
            mainRequest.RequestBuilder.AppendText("criteria=");
            WriteCriteria(table, (SqlBinary)select.Where, mainRequest, parameters);
          }
          else if (select.OrderBy != null && select.OrderBy.Count == 1)
          {
            mainRequest.RequestBuilder.AppendText(flag_isFirstQuery ? "?" : "&");
            mainRequest.RequestBuilder.AppendText("sort_by=");
            mainRequest.RequestBuilder.AppendValue(((ColumnMetadata)table.GetTable(((SqlColumn)select.OrderBy[0].Argument).Name)).ApiName, DbType.String, null);
            mainRequest.RequestBuilder.AppendText("&");
            mainRequest.RequestBuilder.AppendText("sort_order=");
            mainRequest.RequestBuilder.AppendValue(select.OrderBy[0].Ascending ? "asc" : "desc", DbType.String, null);
            flag_isFirstQuery = false;
          }

          // A fields list is sent only when b() is true, the selected non-parent-key columns
          // differ in count from table.Fields, and every one of them has CanBeInFields. A complex
          // column contributes its APIPath[0] rather than ApiName.
          if (table.b())
          {
            IEnumerable<ColumnMetadata> dis = select.Columns.Select(c => (ColumnMetadata)table.GetTable(c.Name)).Where(c => !entityByKey.Keys.Contains(c)).Distinct();
            if (dis.Count() != table.Fields.Count)
            {
              if (!dis.Any(col => !col.CanBeInFields))
              {
                string t1 = "";
                foreach (ColumnMetadata col in dis)
                {
                  if (!string.IsNullOrEmpty(t1)) t1 += ",";
                  t1 += (col.IsComplexType ? col.APIPath[0] : col.ApiName);
                }
                if (!string.IsNullOrEmpty(t1))
                {
                  mainRequest.RequestBuilder.AppendText(flag_isFirstQuery ? "?" : "&");
                  mainRequest.RequestBuilder.AppendText("fields=");
                  mainRequest.RequestBuilder.AppendText(t1);
                  flag_isFirstQuery = false;
                }
              }
            }
          }

          // Only a table without ParentModule passes the SELECT LIMIT along, as :customlimit.
          // Child tables page without it.
          if (table.a())
          {
            if (string.IsNullOrEmpty(table.ParentModule))
              AddPaging(mainRequest, select.Limit, parameters, flag_isFirstQuery);
            else
              AddPaging(mainRequest, parameters, flag_isFirstQuery);
            flag_isFirstQuery = false;
          }
          else
            mainRequest.IsSingleResult = false;
        }

        // Child tables join the parent chain on ParentColumn. The join is strict when the main
        // request was a direct key lookup.
        if (!string.IsNullOrEmpty(table.ParentModule))
        {
          CompositeExpression union = new CompositeExpression(lastRequest, mainRequest);
          union.ColumnNames = new string[] { table.ParentColumn };
          union.Aliases = table.Fields.Where(col => col.Name != table.ParentColumn && !entityByIndex.Values.Select(item => item.Key).Any(key => col == key)).Select(col => col.Name).ToArray();
          union.IsStrict = flagFirstQueryPart;
          union.IsOuter = true;
          request = union;
        }
        else
          request = mainRequest;
      }

      /// <summary>
      /// limit.Count is read as a SqlConstant converted to Int32; a LIMIT without a count adds no
      /// :customlimit parameter.
      /// </summary>
      void AddPaging(ZohoJsonValueConverter pagedRequest, SqlLimit limit, IParameterCollection parameters, bool firstQueryPart = false)
      {
        AddPaging(pagedRequest, parameters, firstQueryPart);
        if (limit != null && limit.Count != null)
          parameters.Add(":customlimit", DbType.Int32, Convert.ToInt32(((SqlConstant)limit.Count).Value));
      }

      /// <summary>
      /// Both parameters are registered with null values before IndexOf is called, so their indexes
      /// resolve. The method appends "?per_page={limit}&amp;page={page}", or the same text starting
      /// with "&amp;" when the query string is already open.
      /// </summary>
      void AddPaging(ZohoJsonValueConverter pagedRequest, IParameterCollection parameters, bool firstQueryPart = false)
      {
        parameters.Add(pagedRequest.PageParameterName, DbType.Int32, null);
        parameters.Add(pagedRequest.LimitParameterName, DbType.Int32, null);

        if (firstQueryPart)
          pagedRequest.RequestBuilder.AppendText("?");
        else
          pagedRequest.RequestBuilder.AppendText("&");
        pagedRequest.RequestBuilder.AppendText("per_page=");
        pagedRequest.RequestBuilder.AddPlaceholder(parameters.IndexOf(pagedRequest.LimitParameterName), null, null);
        pagedRequest.RequestBuilder.AppendText("&");
        pagedRequest.RequestBuilder.AppendText("page=");
        pagedRequest.RequestBuilder.AddPlaceholder(parameters.IndexOf(pagedRequest.PageParameterName), null, null);
      }

      /// <summary>
      /// The three checks are independent, and at most one matches a given statement type.
      /// </summary>
      internal void BuildDml(SqlDmlStatement statement)
      {
        if (statement.Type == SqlNodeType.Insert)
          BuildInsert(statement);
        if (statement.Type == SqlNodeType.Update)
          BuildUpdate(statement);
        if (statement.Type == SqlNodeType.Delete)
          BuildDelete(statement);
      }

      /// <summary>
      /// Every inserted value is cast to SqlParameter, so insert values must be parameters. A bp0()
      /// column with a non-empty bqi() that was not supplied is prepended as a constant holding
      /// bqi(). The URL embeds each parent id taken from the inserted key column's parameter. The
      /// body is {"data":[{...}]}, without bpy() columns and parent key columns.
      /// </summary>
      internal void BuildInsert(SqlDmlStatement statement)
      {
        List<KeyValuePair<ColumnMetadata, SqlNode>> fields = new List<KeyValuePair<ColumnMetadata, SqlNode>>();
        for (int i = 0; i < ((SqlUpdateStatementBase)statement).Columns.Count; i++)
        {
          ColumnMetadata column = (ColumnMetadata)table.GetTable(((SqlUpdateStatementBase)statement).Columns[i].Name);

          fields.Add(new KeyValuePair<ColumnMetadata, SqlNode>(column, (SqlParameter)((SqlUpdateStatementBase)statement).Values[i]));
        }

        foreach (ColumnDefinition col in table.Fields)
        {
          if (((ColumnMetadata)col).bp0())
          {
            if (!string.IsNullOrEmpty(((ColumnMetadata)col).bqi()))
            {
              if (!fields.Any(pair => pair.Key == (ColumnMetadata)col))
                fields.Insert(0, new KeyValuePair<ColumnMetadata, SqlNode>(((ColumnMetadata)col), new SqlConstant(((ColumnMetadata)col).bqi())));
            }
          }
        }

        ZohoJsonValueConverter postRequest = new ZohoJsonValueConverter("POST");
        postRequest.FilterExpression = table.Name;

        var fluent = postRequest;
        request = fluent;

        Dictionary<ColumnMetadata, TableMetadata> entityByKey = table.ParentTables();
        foreach (KeyValuePair<ColumnMetadata, TableMetadata> entry in entityByKey)
        {
          // The parent key column must be among the inserted columns, because its parameter
          // supplies the id in the URL.
          KeyValuePair<ColumnMetadata, SqlNode> parentField = fields.FirstOrDefault(pair => pair.Key == entry.Key);
          fluent.RequestBuilder.AppendText(entry.Value.ApiName);
          fluent.RequestBuilder.AppendText("/");
          fluent.RequestBuilder.AddPlaceholder(parameters.IndexOf(((SqlParameter)parentField.Value).Name), parentField.Key, null);
          fluent.RequestBuilder.AppendText("/");
        }

        fluent.RequestBuilder.AppendText(table.ApiName);
        fluent.WriteStartObject();
        fluent.WritePropertyName("data");
        fluent.WriteStartArray();
        WriteValues(table, fluent, fields.Where(pair => !pair.Key.bpy() && !entityByKey.Any(parent => parent.Key == pair.Key)), false, parameters);
        fluent.WriteEndArray();
        fluent.WriteEndObject();
      }

      /// <summary>
      /// SET pairs come first. Then each WHERE condition with a parameter or constant value is
      /// added as a field, unless its column is already set. The first bpy() field supplies the
      /// record id, and First throws InvalidOperationException when there is none. The id's value
      /// is cast to SqlParameter. The body keeps every field and passes replaceNulls as true, so
      /// nulls are sent as empty values.
      /// </summary>
      internal void BuildUpdate(SqlDmlStatement statement)
      {
        List<KeyValuePair<ColumnMetadata, SqlNode>> fields = new List<KeyValuePair<ColumnMetadata, SqlNode>>();
        for (int i = 0; i < ((SqlUpdateStatementBase)statement).Columns.Count; i++)
        {
          ColumnMetadata column = (ColumnMetadata)table.GetTable(((SqlUpdateStatementBase)statement).Columns[i].Name);

          fields.Add(new KeyValuePair<ColumnMetadata, SqlNode>(column, (SqlParameter)((SqlUpdateStatementBase)statement).Values[i]));
        }

        CollectConditions(((SqlUpdate)statement).Where);
        foreach (FilterCondition condition in conditions.Where(filter => filter.Value.Type == SqlNodeType.Parameter || filter.Value.Type == SqlNodeType.Constant))
        {
          ColumnMetadata column = (ColumnMetadata)table.GetTable(condition.Column);
          if (!fields.Any(f => f.Key == column))
            fields.Add(new KeyValuePair<ColumnMetadata, SqlNode>(column, condition.Value));
        }

        KeyValuePair<ColumnMetadata, SqlNode> pair = fields.First(fp => fp.Key.bpy());

        ZohoJsonValueConverter putRequest = new ZohoJsonValueConverter("PUT");
        putRequest.FilterExpression = table.Name;
        var fluent = putRequest;
        request = fluent;

        Dictionary<ColumnMetadata, TableMetadata> dicti = table.ParentTables();
        foreach (var entry in dicti)
        {
          KeyValuePair<ColumnMetadata, SqlNode> pair2 = fields.FirstOrDefault(filter => filter.Key == entry.Key);
          fluent.RequestBuilder.AppendText(entry.Value.ApiName);
          fluent.RequestBuilder.AppendText("/");
          fluent.RequestBuilder.AddPlaceholder(parameters.IndexOf(((SqlParameter)pair2.Value).Name), pair2.Key, null);
          fluent.RequestBuilder.AppendText("/");
        }

        fluent.RequestBuilder.AppendText(table.ApiName);
        fluent.RequestBuilder.AppendText("/");
        fluent.RequestBuilder.AddPlaceholder(parameters.IndexOf(((SqlParameter)pair.Value).Name), pair.Key, null);

        fluent.WriteStartObject();
        fluent.WritePropertyName("data");
        fluent.WriteStartArray();
        WriteValues(table, fluent, fields, true, parameters);
        fluent.WriteEndArray();
        fluent.WriteEndObject();
      }

      /// <summary>
      /// Builds a body-less DELETE at ".../ApiName/{id}", with parent ids in the path as for an
      /// update. Every WHERE value must be a parameter. The stored name is read back through the
      /// collection's indexer and then resolved with IndexOf.
      /// </summary>
      internal void BuildDelete(SqlDmlStatement statement)
      {
        CollectConditions(((SqlDelete)statement).Where);
        List<KeyValuePair<ColumnMetadata, string>> fields = new List<KeyValuePair<ColumnMetadata, string>>();
        foreach (FilterCondition condition in conditions)
        {
          fields.Add(new KeyValuePair<ColumnMetadata, string>((ColumnMetadata)table.GetTable(condition.Column), parameters[((SqlParameter)condition.Value).Name].Name));
        }

        // The record id comes from the first condition on a bpy() column; First throws
        // InvalidOperationException when there is none.
        KeyValuePair<ColumnMetadata, string> field = fields.First(f => f.Key.bpy());

        ZohoJsonValueConverter deleteRequest = new ZohoJsonValueConverter("DELETE");
        deleteRequest.FilterExpression = table.Name;
        var fluent = deleteRequest;

        foreach (var entry in table.ParentTables())
        {
          KeyValuePair<ColumnMetadata, string> field2 = fields.FirstOrDefault(filter => filter.Key == entry.Key);
          fluent.RequestBuilder.AppendText(entry.Value.ApiName);
          fluent.RequestBuilder.AppendText("/");
          fluent.RequestBuilder.AddPlaceholder(parameters.IndexOf(field2.Value), field2.Key, null);
          fluent.RequestBuilder.AppendText("/");
        }

        fluent.RequestBuilder.AppendText(table.ApiName);
        fluent.RequestBuilder.AppendText("/");
        fluent.RequestBuilder.AddPlaceholder(parameters.IndexOf(field.Value), field.Key, null);
        request = fluent;
      }

      static void WriteCriteria(ISchemaProvider table, SqlBinary condition, ZohoJsonValueConverter criteriaRequest, IParameterCollection parameters)
      {
        if (condition.Left.Type == SqlNodeType.Binary)
        {
          criteriaRequest.RequestBuilder.AppendText("(");
          WriteCriteria(table, (SqlBinary)condition.Left, criteriaRequest, parameters);
          criteriaRequest.RequestBuilder.AppendText(condition.Operation == BinaryOperation.Or ? "or" : "and");
          WriteCriteria(table, (SqlBinary)condition.Right, criteriaRequest, parameters);
          criteriaRequest.RequestBuilder.AppendText(")");
        }
        else if (condition.Left.Type == default(SqlNodeType))
        {
          SqlColumn sqlColumn = (SqlColumn)condition.Left;
          ColumnMetadata column = (ColumnMetadata)table.GetTable(sqlColumn.Name);

          criteriaRequest.RequestBuilder.AppendText("(");
          // The API name is passed through DataUtilities.EscapeDataStringChunked before it goes into the criteria
          // text.
          criteriaRequest.RequestBuilder.AppendText(DataUtilities.EscapeDataStringChunked(column.ApiName));
          criteriaRequest.RequestBuilder.AppendText(":");
          criteriaRequest.RequestBuilder.AppendText(GetCriteriaOperator(condition.Operation));
          criteriaRequest.RequestBuilder.AppendText(":");
          if (condition.Right.Type == SqlNodeType.Parameter)
            criteriaRequest.RequestBuilder.AddPlaceholder(parameters.IndexOf(((SqlParameter)condition.Right).Name), column, null);
          else
            criteriaRequest.RequestBuilder.AppendValue(((SqlConstant)condition.Right).Value, column.bqg(), column);
          criteriaRequest.RequestBuilder.AppendText(")");
        }
      }

      /// <summary>
      /// Only Equals and GreaterThanOrEquals map to criteria operators. Any other comparison in a
      /// searched WHERE throws while the request is being built.
      /// </summary>
      static string GetCriteriaOperator(BinaryOperation operation)
      {
        switch (operation)
        {
          case BinaryOperation.Equals:
            return "equals";
          case BinaryOperation.GreaterThanOrEquals:
            return "greater_equal";
          default:
            throw new InvalidOperationException($"Unsupported BinaryOperation operator '{operation.ToString()}'.");
        }
      }

      /// <summary>
      /// And and Or are flattened the same way, so the resulting list records no connective. A leaf
      /// must be a binary node whose left side is a SqlColumn, and its right side is stored as is.
      /// Anything else throws InvalidOperationException.
      /// </summary>
      internal void CollectConditions(SqlNode node)
      {
        if (IsBooleanOperation(node))
        {
          CollectConditions(((SqlBinary)node).Left);
          CollectConditions(((SqlBinary)node).Right);
          return;
        }

        if (node.Type == SqlNodeType.Binary)
        {
          SqlBinary binary = (SqlBinary)node;
          FilterCondition condition = new FilterCondition(((SqlColumn)binary.Left).Name, binary.Operation);
          condition.Value = binary.Right;
          conditions.Add(condition);
          return;
        }

        throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", node.Type.ToString()));
      }

      static bool IsBooleanOperation(SqlNode node)
      {
        if (node.Type == SqlNodeType.Binary)
        {
          if (((SqlBinary)node).Operation == BinaryOperation.And ||
              ((SqlBinary)node).Operation == BinaryOperation.Or)
            return true;
        }

        return false;
      }

      /// <summary>
      /// Starts a new row for each filter. A parameter value is bound as a named column by its
      /// parameter index, and a constant is stored directly as the cell value.
      /// </summary>
      private void WriteFilter(RowBuffer filterRequest, FilterCondition condition)
      {
        filterRequest.NewRow2();
        ColumnDefinition column = (ColumnMetadata)table.GetTable(condition.Column);

        if (condition.Value.Type == SqlNodeType.Parameter)
        {
          filterRequest.AddNamedColumn(column.Name, parameters.IndexOf(((SqlParameter)condition.Value).Name), column, null);
          return;
        }

        filterRequest.SetValue(column.Name, ((SqlConstant)condition.Value).Value);
      }

      /// <summary>
      /// One leaf comparison from a WHERE tree: the column name as written in SQL, the operator,
      /// and the right-hand node, which is either a parameter or a constant.
      /// </summary>
      private class FilterCondition
      {
        private string column;
        private BinaryOperation operation;
        private SqlNode value;

        public FilterCondition()
        {
        }

        public FilterCondition(string column, BinaryOperation operation)
        {
          Column = column;
          Operator = operation;
        }

        public string Column
        {
          get => column;
          set => column = value;
        }

        public BinaryOperation Operator
        {
          get => operation;
          set => operation = value;
        }

        public SqlNode Value
        {
          get => this.value;
          set => this.value = value;
        }
      }
    }
  }
}
