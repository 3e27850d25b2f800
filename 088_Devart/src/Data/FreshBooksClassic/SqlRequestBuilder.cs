/*
 * Translates parsed SQL statements into XML request templates, returned as JsonToXmlConverter
 * objects whose placeholders point at parameter ordinals and are filled in when the request is
 * rendered with parameter values. Insert, update and delete write a request element whose method
 * attribute is "<row>.create", "<row>.update" or "<row>.delete". Flat columns become single
 * elements, and columns with ChildNames are grouped into nested block elements by
 * WriteNestedColumns. Selects go through SelectRequestBuilder, which chooses a "<row>.get" request
 * for a primary-key equality, a "<row>.list" request with filter and paging elements, or, for
 * auto-bill tables, a request against the parent table. The builder can also record an id filter
 * on the converter, and it adds a ":page" parameter that XmlDataReader sets before each fetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Linq;
using System.Data;
using Newtonsoft.Json;
using Devart.Data;
using Devart.Data.FreshBooksClassic;

namespace Devart.Data.FreshBooksClassic {
  /// <summary>
  /// Responsible for creating queries in xml format.
  /// </summary>
  internal static class SqlRequestBuilder
  {
    #region Methods
    /// <summary>
    /// A new SelectRequestBuilder is used for each call. BuildSelectRequest must run before
    /// GetRequest, which returns null until a request has been built.
    /// </summary>
    internal static JsonToXmlConverter BuildSelect(XmlTableInfo metadata, Devart.Data.Expressions.SqlSelect node, IParameterCollection parameters, TimeZoneInfo timeZone) {
      SelectRequestBuilder builder = new SelectRequestBuilder(parameters, metadata, timeZone);
      builder.BuildSelectRequest(node);
      return builder.GetRequest();
    }

    internal static JsonToXmlConverter BuildInsert(XmlTableInfo metadata, Devart.Data.Expressions.SqlInsert node, IParameterCollection parameters) {
      // Pairs each target column's metadata with its position in the statement, which is also the
      // index of its value in node.Values. The query is lazy, so each of the two filters below
      // runs it again and calls GetTable again.
      var updateCacheList = node.Columns.Cast<Devart.Data.Expressions.SqlColumn>()
                            .Select((column, index) => new KeyValuePair<XmlNodeInfo, int>((XmlNodeInfo)metadata.GetTable(column.Name), index));

      IEnumerable<KeyValuePair<XmlNodeInfo, int>> nonArrayColumns = from c in updateCacheList where !c.Key.HasChildNames select c;
      IEnumerable<KeyValuePair<XmlNodeInfo, int>> arrayColumns = from c in updateCacheList where c.Key.HasChildNames select c;

      JsonToXmlConverter xml = new JsonToXmlConverter();
      xml.StartBlockElement("request", "");

      // The method name is the row name plus an action suffix; for example, row name "client"
      // gives "client.create".
      string method = string.Format("{0}.create", metadata.RowName);
      xml.WriteAttribute("method", method, DbType.String, null);

      xml.CloseTagHeader();
      xml.StartBlockElement(metadata.RowName, "");
      xml.CloseTagHeader();

      // Flat columns are written before nested groups. The element order inside the row element
      // therefore follows this split, not the statement's column order.
      WriteColumns(xml, node, parameters, nonArrayColumns);
      // ignorePrimary is false for inserts and true for updates. It is only passed on to the
      // auto-bill writer.
      WriteNestedColumns(xml, node, parameters, arrayColumns, 0, false);

      xml.EndTag();
      xml.EndTag();

      return xml;
    }

    /// <summary>
    /// Expects the WHERE clause to be one binary comparison with a column on the left and a
    /// parameter on the right. That column becomes the row's identifying element.
    /// </summary>
    internal static JsonToXmlConverter BuildUpdate(XmlTableInfo metadata, Devart.Data.Expressions.SqlUpdate node, IParameterCollection parameters) {
      XmlNodeInfo updatecolumn = null;

      JsonToXmlConverter xml = new JsonToXmlConverter();
      xml.StartBlockElement("request", "");

      string method = string.Format("{0}.update", metadata.RowName);
      xml.WriteAttribute("method", method, DbType.String, null);

      xml.CloseTagHeader();
      xml.StartBlockElement(metadata.RowName, "");
      xml.CloseTagHeader();

      Devart.Data.Expressions.SqlNode left = ((Devart.Data.Expressions.SqlBinary)node.Where).Left, right = ((Devart.Data.Expressions.SqlBinary)node.Where).Right;

      updatecolumn = (XmlNodeInfo)metadata.GetTable(((Devart.Data.Expressions.SqlColumn)left).Name);
      xml.StartInlineElement(updatecolumn.ElementName, "");
      xml.CloseTagHeader();
      // The id placeholder is written first inside the row element, and its parameter ordinal is
      // also registered through SetIdColumnIndex.
      int parameterOrdinal = parameters.IndexOf(((Devart.Data.Expressions.SqlParameter)right).Name);
      xml.AddPlaceholder(parameterOrdinal, null, null);
      xml.SetIdColumnIndex(parameterOrdinal);
      xml.EndTag();

      IEnumerable<KeyValuePair<XmlNodeInfo, int>> updateCacheList = node.Columns.Cast<Devart.Data.Expressions.SqlColumn>()
                                                .Select((column, index) => new KeyValuePair<XmlNodeInfo, int>((XmlNodeInfo)metadata.GetTable(column.Name), index));

      IEnumerable<KeyValuePair<XmlNodeInfo, int>> nonArrayColumns = from c in updateCacheList where !c.Key.HasChildNames select c;
      IEnumerable<KeyValuePair<XmlNodeInfo, int>> arrayColumns = from c in updateCacheList where c.Key.HasChildNames select c;

      WriteColumns(xml, node, parameters, nonArrayColumns);
      WriteNestedColumns(xml, node, parameters, arrayColumns, 0, true);

      xml.EndTag();
      xml.EndTag();

      return xml;
    }

    /// <summary>
    /// Unlike insert and update, the id element goes directly inside the request element with no
    /// row wrapper. The same single column-to-parameter WHERE shape is expected.
    /// </summary>
    internal static JsonToXmlConverter BuildDelete(XmlTableInfo metadata, Devart.Data.Expressions.SqlDelete node, IParameterCollection parameters)
    {
      XmlNodeInfo deletecolumn = null;

      JsonToXmlConverter xml = new JsonToXmlConverter();
      xml.StartBlockElement("request", "");

      string method = string.Format("{0}.delete", metadata.RowName);
      xml.WriteAttribute("method", method, DbType.String, null);
      xml.CloseTagHeader();

      Devart.Data.Expressions.SqlNode left = ((Devart.Data.Expressions.SqlBinary)node.Where).Left, right = ((Devart.Data.Expressions.SqlBinary)node.Where).Right;
      deletecolumn = (XmlNodeInfo)metadata.GetTable(((Devart.Data.Expressions.SqlColumn)left).Name);

      xml.StartInlineElement(deletecolumn.ElementName, "");
      xml.CloseTagHeader();
      int parameterOrdinal = parameters.IndexOf(((Devart.Data.Expressions.SqlParameter)right).Name);
      // The delete id placeholder carries the column metadata, while the update id placeholder
      // passes null.
      xml.AddPlaceholder(parameterOrdinal, deletecolumn, null);
      xml.EndTag();

      xml.EndTag();

      return xml;
    }

    /// <summary>
    /// Writes one inline element per flat column. Each holds a placeholder for the parameter at the
    /// same position in node.Values, so every value node must be a parameter, not a constant.
    /// </summary>
    private static void WriteColumns(JsonToXmlConverter xml, Devart.Data.Expressions.SqlUpdateStatementBase node, IParameterCollection parameters, IEnumerable<KeyValuePair<XmlNodeInfo, int>> nonArrayColumns) {
      foreach (var column in nonArrayColumns) {
        xml.StartInlineElement(column.Key.ElementName, "");
        xml.CloseTagHeader();

        // Columns whose Ordinal is 7 get an array placeholder carrying their LookupKey;
        // XmlDataReader reads the same ordinal back through GetElementJson.
        if (column.Key.Ordinal == 7)
          xml.AddArrayPlaceholder(parameters.IndexOf(((Devart.Data.Expressions.SqlParameter)node.Values[column.Value]).Name), column.Key, column.Key.LookupKey);
        else
          xml.AddPlaceholder(parameters.IndexOf(((Devart.Data.Expressions.SqlParameter)node.Values[column.Value]).Name), column.Key, null);

        xml.EndTag();
      }
    }

    /// <summary>
    /// Recursively writes columns with ChildNames as nested elements, where ChildNames[level] names
    /// the element at the current depth. For example, at level 0 a column with ChildNames ["a"] is
    /// written inside an &lt;a&gt; element. A column with ChildNames ["a","b"] (length 2 &gt; 1) is
    /// also grouped under &lt;a&gt;, then passed on at level 1 and grouped again under &lt;b&gt;.
    /// </summary>
    private static void WriteNestedColumns(JsonToXmlConverter xml, Devart.Data.Expressions.SqlUpdateStatementBase node, IParameterCollection parameters, IEnumerable<KeyValuePair<XmlNodeInfo, int>> ArrayColumns, int level, bool ignorePrimary) {
      foreach(var grouping in ArrayColumns.GroupBy(column => column.Key.ChildNames[level])) {
        // A group named "autobill" is not written as elements here. Its columns, keyed by
        // parameter ordinal, go to an AutoBillWriter added as one renderable, and the group is not
        // recursed further.
        if (grouping.Key == "autobill") {
          JsonToXmlConverter.AutoBillWriter writer = new JsonToXmlConverter.AutoBillWriter(ignorePrimary);
          foreach (var column in grouping)
            writer.ColumnsByIndex.Add(parameters.IndexOf(((Devart.Data.Expressions.SqlParameter)node.Values[column.Value]).Name), column.Key);
          xml.AddRenderable(writer);
          continue;
        }

        xml.StartBlockElement(grouping.Key, "");
        xml.CloseTagHeader();

        // Columns ending at this depth are written inside the group element. Deeper ones are
        // handled by the recursive call, still inside the same group element.
        var nonarray = grouping.Where(column => column.Key.ChildNames.Length == level + 1);
        var array = grouping.Where(column => column.Key.ChildNames.Length > level + 1);

        foreach(var column in nonarray) {
          xml.StartInlineElement(column.Key.ElementName, "");
          xml.CloseTagHeader();

          xml.AddPlaceholder(parameters.IndexOf(((Devart.Data.Expressions.SqlParameter)node.Values[column.Value]).Name), column.Key, null);

          xml.EndTag();
        }

        if(array.Count() > 0) WriteNestedColumns(xml, node, parameters, array, level +1, ignorePrimary);

        xml.EndTag();
      }
    }
    #endregion

    #region Helpers

    #region Types
    /// <summary>
    /// Builds a select request in one pass over the statement's WHERE tree and keeps the converter
    /// it writes to until GetRequest is called.
    /// </summary>
    private sealed class SelectRequestBuilder
    {
      #region Fields

      private JsonToXmlConverter xml;

      private XmlTableInfo _cache;

      private IParameterCollection _parameters;

      private TimeZoneInfo _timeZone;
      #endregion

      #region Constructors

      internal SelectRequestBuilder(IParameterCollection parameters, XmlTableInfo cache, TimeZoneInfo timeZone)
      {
        _parameters = parameters;
        _cache = cache;
        _timeZone = timeZone;
      }
      #endregion

      #region Methods

      internal JsonToXmlConverter GetRequest()
      {
        return xml;
      }

      /// <summary>
      /// Each build starts a new converter that uses the connection's time zone.
      /// </summary>
      internal void BuildSelectRequest(Devart.Data.Expressions.SqlSelect node)
      {
        xml = new JsonToXmlConverter(_timeZone);
        // Auto-bill tables are queried through their parent table, so all WHERE handling is
        // delegated to Where.
        if (_cache.IsAutoBill)
        {
          Where(node.Where);
          return;
        }
        // Only a WHERE whose top node is an equality on a primary column selects the get request.
        // The same comparison nested inside an AND goes to the list branch.
        Devart.Data.Expressions.SqlBinary subnode = FindPrimaryKeyFilter((Devart.Data.Expressions.SqlBinary)node.Where);
        if (subnode != null)
        {
          xml.StartBlockElement("request", "");
          xml.WriteAttribute("method", string.Format("{0}.get", _cache.RowName), DbType.String, null);

          xml.CloseTagHeader();

          XmlNodeInfo primarycolumn = (XmlNodeInfo)_cache.GetTable(((Devart.Data.Expressions.SqlColumn)subnode.Left).Name);
          xml.StartInlineElement(primarycolumn.ElementName, "");
          xml.CloseTagHeader();

          WriteOperand(subnode.Right, primarycolumn);

          xml.EndTag();
        }
        else
        {
          xml.StartBlockElement("request", "");
          xml.WriteAttribute("method", string.Format("{0}.list", _cache.RowName), DbType.String, null);

          xml.CloseTagHeader();
          // Each AND operand in the list branch must be a binary comparison, and WhereComplex
          // writes each one as its own element.
          if (node.Where != null)
            WhereComplex((Devart.Data.Expressions.SqlBinary)node.Where);

          // Paging elements are appended after the filter elements, inside the request element.
          ListDefaultNodes(xml);
        }
        xml.EndTag();
      }

      /// <summary>
      /// Builds the request for an auto-bill table against its parent, which is found through the
      /// table's Prefix. A "&lt;ParentName&gt;Id" equality anywhere in the AND tree selects a
      /// parent get request; otherwise a parent list request with paging is built. An "Id" equality
      /// is not sent: it is stored on the converter, where XmlDataReader picks it up as its
      /// filterValue.
      /// </summary>
      private void Where(Devart.Data.Expressions.SqlNode node)
      {
        XmlTableInfo parentcache = (XmlTableInfo)_cache.Database.GetColumn(_cache.Prefix);
        Devart.Data.Expressions.SqlBinary otherIDSubNode = FindColumnFilter(node as Devart.Data.Expressions.SqlBinary, "Id");
        Devart.Data.Expressions.SqlBinary parentIDSubNode = FindColumnFilter(node as Devart.Data.Expressions.SqlBinary, parentcache.Name + "Id");

        if (parentIDSubNode != null)
        {
          xml.StartBlockElement("request", "");
          xml.WriteAttribute("method", string.Format("{0}.get", parentcache.RowName), DbType.String, null);
          xml.CloseTagHeader();
          // The parent id column is resolved in this table's metadata, because the filter names
          // one of this table's columns.
          XmlNodeInfo parentPrimaryColumn = (XmlNodeInfo)_cache.GetTable(((Devart.Data.Expressions.SqlColumn)parentIDSubNode.Left).Name);
          xml.StartInlineElement(parentPrimaryColumn.ElementName, "");
          xml.CloseTagHeader();
          WriteOperand(parentIDSubNode.Right, parentPrimaryColumn);
          xml.EndTag();

          if (otherIDSubNode != null)
            SetFilterValue(xml, otherIDSubNode.Right);
        }
        else
        {
          xml.StartBlockElement("request", "");
          xml.WriteAttribute("method", string.Format("{0}.list", parentcache.RowName), DbType.String, null);
          xml.CloseTagHeader();

          if (otherIDSubNode != null)
            SetFilterValue(xml, otherIDSubNode.Right);

          ListDefaultNodes(xml);
        }

        xml.EndTag();
      }

      /// <summary>
      /// Adds a fixed page size of 100 and a page element that takes its value from a ":page"
      /// parameter. This method adds that parameter to the collection, and
      /// XmlDataReader.HasMoreRows sets it to the current page number before each request.
      /// </summary>
      private void ListDefaultNodes(JsonToXmlConverter xml) {
        xml.StartInlineElement("per_page", "");
        xml.CloseTagHeader();
        xml.WriteValue(100, DbType.String, null);
        xml.EndTag();

        _parameters.Add(":page", DbType.Int32, null);
        xml.StartInlineElement("page", "");
        xml.CloseTagHeader();
        xml.AddPlaceholder(_parameters.IndexOf(":page"), null, null);
        xml.EndTag();
      }

      /// <summary>
      /// Walks an AND tree and writes one element per comparison leaf. Every leaf must be a binary
      /// node with a column on the left. For columns other than updated and date, only the element
      /// name and operand are written; the operator itself is not encoded.
      /// </summary>
      private void WhereComplex(Devart.Data.Expressions.SqlBinary node) {
        if (node.Operation == Devart.Data.Expressions.BinaryOperation.And) {
          WhereComplex((Devart.Data.Expressions.SqlBinary)node.Left);
          WhereComplex((Devart.Data.Expressions.SqlBinary)node.Right);
        } else {
          XmlNodeInfo column = (XmlNodeInfo)_cache.GetTable(((Devart.Data.Expressions.SqlColumn)node.Left).Name);
          string name = column.ElementName;
          // Date filters map to range elements: equality writes both "_from" and "_to" with the
          // same value, ">" and ">=" write "_from", and any other operator writes "_to".
          if (name == "updated" || name == "date") {
            if (node.Operation == Devart.Data.Expressions.BinaryOperation.Equals) {
              string name_from = name + "_from";
              name += "_to";
              xml.StartInlineElement(name_from, "");
              xml.CloseTagHeader();
              WriteOperand(node.Right, column);
              xml.EndTag();
            }
            else
              name = (node.Operation == Devart.Data.Expressions.BinaryOperation.GreaterThanOrEquals || node.Operation == Devart.Data.Expressions.BinaryOperation.GreaterThan) ? name + "_from" : name + "_to";
          }

          xml.StartInlineElement(name, "");
          xml.CloseTagHeader();
          WriteOperand(node.Right, column);
          xml.EndTag();
        }
      }

      /// <summary>
      /// A parameter operand becomes a placeholder for its ordinal. Any other operand is treated as
      /// a constant and written at once, using the column's DbType.
      /// </summary>
      private void WriteOperand(Devart.Data.Expressions.SqlNode node, ColumnDefinition cache)
      {
        if (node.Type == Devart.Data.Expressions.SqlNodeType.Parameter)
          xml.AddPlaceholder(_parameters.IndexOf(((Devart.Data.Expressions.SqlParameter)node).Name), cache, null);
        else
          xml.WriteValue(((Devart.Data.Expressions.SqlConstant)node).Value, cache.DbType, cache);
      }

      /// <summary>
      /// Checks only the given node itself, not its AND children. It returns the node when it is an
      /// equality on a primary column, and null otherwise, including when there is no WHERE.
      /// </summary>
      private Devart.Data.Expressions.SqlBinary FindPrimaryKeyFilter(Devart.Data.Expressions.SqlBinary node)
      {
        if (node == null)
          return null;
        if (node.Operation != Devart.Data.Expressions.BinaryOperation.Equals)
          return null;
        if (!_cache.GetTable(((Devart.Data.Expressions.SqlColumn)node.Left).Name).Primary)
          return null;

        return node;
      }

      /// <summary>
      /// Searches the AND tree depth first, left before right, for an equality on the column with
      /// the given Name, and returns the first match. Any node that is neither AND nor equality,
      /// such as an OR, ends its branch with null.
      /// </summary>
      private Devart.Data.Expressions.SqlBinary FindColumnFilter(Devart.Data.Expressions.SqlBinary node, string ColumnName)
      {
        if (node == null)
          return null;
        if (node.Operation == Devart.Data.Expressions.BinaryOperation.And)
        {
          Devart.Data.Expressions.SqlBinary resultNode = FindColumnFilter((Devart.Data.Expressions.SqlBinary)node.Left, ColumnName);
          if (resultNode == null)
            resultNode = FindColumnFilter((Devart.Data.Expressions.SqlBinary)node.Right, ColumnName);
          return resultNode;
        }
        else if (node.Operation == Devart.Data.Expressions.BinaryOperation.Equals)
        {
          ColumnDefinition cache = (ColumnDefinition)_cache.GetTable(((Devart.Data.Expressions.SqlColumn)node.Left).Name);

          if (cache.Name != ColumnName)
            return null;

          return node;
        }
        else
          return null;
      }

      /// <summary>
      /// Stores the id filter on the converter. A constant goes into RootName as text; a parameter
      /// is stored by ordinal in ColumnIndex, and its value is read when the reader is constructed.
      /// </summary>
      private void SetFilterValue(JsonToXmlConverter xml, Devart.Data.Expressions.SqlNode node)
      {
        if (node.Type == Devart.Data.Expressions.SqlNodeType.Parameter)
          xml.ColumnIndex = _parameters.IndexOf(((Devart.Data.Expressions.SqlParameter)node).Name);
        else
          xml.RootName = Convert.ToString(((Devart.Data.Expressions.SqlConstant)node).Value);
      }
      #endregion

    }

    #endregion

    #endregion
  }
}
