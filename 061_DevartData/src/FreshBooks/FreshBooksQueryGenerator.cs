/*
 * Turns parsed SQL select, insert, update and delete statements on one metadata object into
 * FreshBooksQuery requests. Each request is a tree of tags under a "request" tag whose method
 * attribute is the object's ApiName plus ".get", ".list", ".create", ".update" or ".delete", and
 * values become placeholders keyed by parameter ordinals. Selects go through the Visitor, which
 * picks get or list from the WHERE shape and sends virtual objects to their parent object's API.
 * The write paths build tags directly, emitting flat fields before complex-type fields nested by
 * their ParentNodes path. Each Begin call is paired with an EndTag, so nesting follows call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.FreshBooks.API;
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal static class FreshBooksQueryGenerator
  {
    /// <summary>
    /// A new Visitor is used per call; Visit must run before GetQuery, because the query is only
    /// created inside Visit.
    /// </summary>
    internal static FreshBooksQuery Perform(FreshBooksMetadataObject mdObject, SqlSelect select, IParameters parameters, TimeZoneInfo timeZone)
    {
      var visitor = new Visitor(parameters, mdObject, timeZone);
      visitor.Visit(select);
      var query = visitor.GetQuery();
      return query;
    }

    /// <summary>
    /// Every value in the insert must be an SqlParameter, since each is cast to one to find its
    /// ordinal.
    /// </summary>
    internal static FreshBooksQuery PerformInsert(FreshBooksMetadataObject mdObject, SqlInsert insert, IParameters parameters)
    {
      var query = new FreshBooksQuery();

      query.BeginTag("request", "");
      query.AppendAttributeValue("method", string.Format("{0}.create", mdObject.ApiName), System.Data.DbType.String, null);
      query.StartTagBody();
      query.BeginTag(mdObject.ApiName, "");
      query.StartTagBody();

      // Each column is paired with its position so Values[position] finds its value; for columns
      // (Name, City), City's value is read from Values[1].
      var fields = insert.Columns.Select((x, index) => new KeyValuePair<FreshBooksMetadataField, int>((FreshBooksMetadataField)mdObject.GetField(x.Name), index));
      var currentFields = fields.Where(x => !x.Key.IsComplexType);
      var nestedfields = fields.Where(x => x.Key.IsComplexType);
      AddCurrentFields(query, insert, parameters, currentFields);
      AddNestedFields(query, insert, parameters, nestedfields, 0, false);

      query.EndTag();
      query.EndTag();

      return query;
    }

    /// <summary>
    /// The WHERE must be a single comparison of a column on the left with a parameter on the right,
    /// given the casts; that id tag is written as the first child of the object tag.
    /// </summary>
    internal static FreshBooksQuery PerformUpdate(FreshBooksMetadataObject mdObject, SqlUpdate update, IParameters parameters)
    {
      FreshBooksMetadataField idColumn = null;
      var query = new FreshBooksQuery();
      query.BeginTag("request", "");
      query.AppendAttributeValue("method", string.Format("{0}.update", mdObject.ApiName), System.Data.DbType.String, null);
      query.StartTagBody();
      query.BeginTag(mdObject.ApiName, "");
      query.StartTagBody();
      var left = ((SqlBinary)update.Where).Left;
      var right = ((SqlBinary)update.Where).Right;
      idColumn = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)left).Name);

      query.BeginTagValue(idColumn.ApiName, "");
      query.StartTagBody();

      var paramOrdinal = parameters.GetOrdinal(((SqlParameter)right).Name);
      query.AppendPlaceholder(paramOrdinal);
      // Only the update path registers the id ordinal through AddIdIndex as well as placing it.
      query.AddIdIndex(paramOrdinal);
      query.EndTag();

      var fields = update.Columns.Select((x, index) => new KeyValuePair<FreshBooksMetadataField, int>((FreshBooksMetadataField)mdObject.GetField(x.Name), index));
      var currentFields = fields.Where(x => !x.Key.IsComplexType);
      var nestedfields = fields.Where(x => x.Key.IsComplexType);

      AddCurrentFields(query, update, parameters, currentFields);
      // Passing true makes any autobill node built below an update node.
      AddNestedFields(query, update, parameters, nestedfields, 0, true);

      query.EndTag();
      query.EndTag();

      return query;
    }

    /// <summary>
    /// Unlike update, the id tag sits directly under the request tag with no object tag around it.
    /// </summary>
    internal static FreshBooksQuery PerformDelete(FreshBooksMetadataObject mdObject, SqlDelete delete, IParameters parameters)
    {
      FreshBooksMetadataField idColumn = null;
      var query = new FreshBooksQuery();
      query.BeginTag("request", "");
      query.AppendAttributeValue("method", string.Format("{0}.delete", mdObject.ApiName), System.Data.DbType.String, null);
      query.StartTagBody();
      var left = ((SqlBinary)delete.Where).Left;
      var right = ((SqlBinary)delete.Where).Right;
      idColumn = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)left).Name);

      query.BeginTagValue(idColumn.ApiName, "");
      query.StartTagBody();

      query.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)right).Name), idColumn);
      query.EndTag();
      query.EndTag();

      return query;
    }

    /// <summary>
    /// One tag per field, named by its ApiName; ArrayLine fields get an array placeholder carrying
    /// the field's ArrayObject, all others a scalar placeholder.
    /// </summary>
    private static void AddCurrentFields(FreshBooksQuery query, SqlUpdateStatementBase stmt, IParameters parameters, IEnumerable<KeyValuePair<FreshBooksMetadataField, int>> fileds)
    {
      foreach (var field in fileds)
      {
        query.BeginTagValue(field.Key.ApiName, "");
        query.StartTagBody();
        if (field.Key.NativeType == API.FreshBooksDBType.ArrayLine)
        {
          query.AppendArrayPlaceholder(parameters.GetOrdinal(((SqlParameter)stmt.Values[field.Value]).Name), field.Key, field.Key.ArrayObject);
        }
        else
        {
          query.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)stmt.Values[field.Value]).Name), field.Key);
        }
        query.EndTag();
      }
    }

    /// <summary>
    /// Groups fields by their path segment at this depth: fields with ParentNodes ["address"] and
    /// ["address","street"] share an "address" tag at level 0, the first becomes a leaf there and
    /// the second recurses to level 1 inside it.
    /// </summary>
    private static void AddNestedFields(FreshBooksQuery query, SqlUpdateStatementBase stmt, IParameters parameters, IEnumerable<KeyValuePair<FreshBooksMetadataField, int>> fileds, int level, bool updateFlag)
    {
      foreach (var group in fileds.GroupBy(x => x.Key.ParentNodes[level]))
      {
        // An autobill group opens no tags of its own; its fields, of any depth, go into one custom
        // node mapping parameter ordinal to field.
        if (group.Key == "autobill")
        {
          var customNode = new FreshBooksQuery.AutobillNodePlaceholder(updateFlag);
          foreach (var item in group)
          {
            customNode.FieldsMap.Add(parameters.GetOrdinal(((SqlParameter)stmt.Values[item.Value]).Name), item.Key);
          }
          query.AppendCustomNodePlaceholder(customNode);
          continue;
        }

        query.BeginTag(group.Key, "");
        query.StartTagBody();
        var groupCurrents = group.Where(x => (x.Key.ParentNodes.Length == level + 1));
        var groupChilds = group.Where(x => (x.Key.ParentNodes.Length > level + 1));
        foreach (var current in groupCurrents)
        {
          query.BeginTagValue(current.Key.ApiName, "");
          query.StartTagBody();
          query.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)stmt.Values[current.Value]).Name), current.Key);
          query.EndTag();
        }
        // Recursion happens only when deeper fields remain, so every field reaching a level has a
        // path segment at that index.
        if (groupChilds.Count() > 0)
          AddNestedFields(query, stmt, parameters, groupChilds, level + 1, updateFlag);
        query.EndTag();
      }
    }

    /// <summary>
    /// Holds the state for translating one select: the query under construction plus the
    /// parameters, object and time zone given at construction.
    /// </summary>
    private sealed class Visitor
    {
      FreshBooksQuery query;
      FreshBooksMetadataObject mdObject;
      IParameters parameters;
      TimeZoneInfo timeZone;

      internal Visitor(IParameters parameters, FreshBooksMetadataObject mdObject, TimeZoneInfo timeZone)
      {
        this.parameters = parameters;
        this.mdObject = mdObject;
        this.timeZone = timeZone;
      }

      internal FreshBooksQuery GetQuery()
      {
        return query;
      }

      internal void Visit(SqlSelect select)
      {
        query = new FreshBooksQuery(timeZone);

        // Virtual objects are queried through their parent object's API instead of their own.
        if (mdObject.Virtual)
        {
          CreateVirtualQuery(select.Where);
          return;
        }

        // A null WHERE yields no id filter and falls through to the list branch.
        var filterById = GetFilterById((SqlBinary)select.Where);

        if (filterById != null)
        {
          query.BeginTag("request", "");
          query.AppendAttributeValue("method", string.Format("{0}.get", mdObject.ApiName), System.Data.DbType.String, null);
          query.StartTagBody();
          var field = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)filterById.Left).Name);
          query.BeginTagValue(field.ApiName, "");
          query.StartTagBody();
          FormatValue(filterById.Right, field);
          query.EndTag();
        }
        else
        {
          query.BeginTag("request", "");
          query.AppendAttributeValue("method", string.Format("{0}.list", mdObject.ApiName), System.Data.DbType.String, null);
          query.StartTagBody();

          if (select.Where != null)
            VisitCondition((SqlBinary)select.Where);

          // List requests always get paging tags, whatever the filters.
          SetPaginationParameters(query);
        }

        query.EndTag();
      }

      /// <summary>
      /// Looks in the AND tree for equality on "Id" and on "&lt;parent Name&gt;Id". With the
      /// latter, a parent .get is issued using that value; the "Id" filter is never sent as a tag
      /// but stored on the query through SimulateGetById.
      /// </summary>
      private void CreateVirtualQuery(SqlNode expr)
      {
        var mdRootObject = (FreshBooksMetadataObject)mdObject.Metadata.GetObject(mdObject.Parent);
        var filterByRootObjectId = GetFilterBySpecificId(expr as SqlBinary, "Id");
        var filterBySubObjectId = GetFilterBySpecificId(expr as SqlBinary, mdRootObject.Name + "Id");

        if (filterBySubObjectId != null)
        {
          query.BeginTag("request", "");
          query.AppendAttributeValue("method", string.Format("{0}.get", mdRootObject.ApiName), System.Data.DbType.String, null);
          query.StartTagBody();
          var field = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)filterBySubObjectId.Left).Name);
          query.BeginTagValue(field.ApiName, "");
          query.StartTagBody();
          FormatValue(filterBySubObjectId.Right, field);
          query.EndTag();
          if (filterByRootObjectId != null)
            SimulateGetById(query, filterByRootObjectId.Right);
        }
        else
        {
          query.BeginTag("request", "");
          query.AppendAttributeValue("method", string.Format("{0}.list", mdRootObject.ApiName), System.Data.DbType.String, null);
          query.StartTagBody();

          if (filterByRootObjectId != null)
            SimulateGetById(query, filterByRootObjectId.Right);

          SetPaginationParameters(query);
        }

        query.EndTag();
      }

      /// <summary>
      /// per_page is fixed at 100, while page is a new ":page" Int32 parameter, so the caller can
      /// bind a page number for each request.
      /// </summary>
      private void SetPaginationParameters(FreshBooksQuery query)
      {
        query.BeginTagValue("per_page", "");
        query.StartTagBody();
        query.AppendValue(100, System.Data.DbType.String);
        query.EndTag();

        parameters.Add(":page", System.Data.DbType.Int32);
        query.BeginTagValue("page", "");
        query.StartTagBody();
        query.AppendPlaceholder(parameters.GetOrdinal(":page"));
        query.EndTag();
      }

      /// <summary>
      /// AND nodes are walked left then right, and each other comparison becomes one tag holding
      /// its right-hand value.
      /// </summary>
      private void VisitCondition(SqlBinary expr)
      {
        if (expr.Operation == BinaryOperation.And)
        {
          VisitCondition((SqlBinary)expr.Left);
          VisitCondition((SqlBinary)expr.Right);
          return;
        }

        var field = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)expr.Left).Name);
        var tagName = field.ApiName;

        // Date-like fields map operators to range tags: Equals writes the value to both "_from"
        // and "_to", GreaterThanOrEquals picks "_from", and any other operator picks "_to". So
        // updated >= p gives "updated_from".
        if (tagName == "updated" || tagName == "date")
        {
          if (expr.Operation == BinaryOperation.Equals)
          {
            string partOfTagName = tagName + "_from";
            tagName = tagName + "_to";
            query.BeginTagValue(partOfTagName, "");
            query.StartTagBody();
            FormatValue(expr.Right, field);
            query.EndTag();
          }
          else
          {
            tagName = expr.Operation == BinaryOperation.GreaterThanOrEquals ? tagName + "_from" : tagName + "_to";
          }
        }

        // For all other fields the operator is not written, only the value under the field's
        // ApiName.
        query.BeginTagValue(tagName, "");
        query.StartTagBody();
        FormatValue(expr.Right, field);
        query.EndTag();

      }

      /// <summary>
      /// Parameters become placeholders by ordinal; anything else must be an SqlConstant, written
      /// literally with the field's DbType.
      /// </summary>
      private void FormatValue(SqlNode expr, IMetadataField mdField)
      {
        if (expr.Type == SqlNodeType.Parameter)
        {
          query.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)expr).Name), mdField);
        }
        else
        {
          query.AppendValue(((SqlConstant)expr).Value, mdField.DbType, mdField);
        }
      }

      /// <summary>
      /// Only a top-level Equals on a primary field counts, so an id test joined by AND to another
      /// condition gives null and a list request.
      /// </summary>
      private SqlBinary GetFilterById(SqlBinary expr)
      {
        return expr != null && expr.Operation == BinaryOperation.Equals
          ? (mdObject.GetField(((SqlColumn)expr.Left).Name).Primary ? expr : null) : null;
      }

      /// <summary>
      /// Searches depth-first, left branch before right, and compares the metadata field's Name,
      /// not its ApiName, to the column given.
      /// </summary>
      private SqlBinary GetFilterBySpecificId(SqlBinary expr, string column)
      {
        if (expr == null) return null;

        if (expr.Operation == BinaryOperation.And)
        {
          var filter = GetFilterBySpecificId((SqlBinary)expr.Left, column);
          if (filter == null)
            filter = GetFilterBySpecificId((SqlBinary)expr.Right, column);
          return filter;
        }

        if (expr.Operation == BinaryOperation.Equals)
        {
          var field = mdObject.GetField(((SqlColumn)expr.Left).Name);
          return field.Name == column ? expr : null;
        }

        return null;
      }

      /// <summary>
      /// A parameter ordinal is stored negated, so ordinal 2 becomes -2; a constant is stored as
      /// its string form in FilterId.
      /// </summary>
      private void SimulateGetById(FreshBooksQuery query, SqlNode expr)
      {
        if (expr.Type == SqlNodeType.Parameter)
        {
          query.FilterIdParamIndex = -parameters.GetOrdinal(((SqlParameter)expr).Name);
        }
        else
        {
          query.FilterId = Convert.ToString(((SqlConstant)expr).Value);
        }
      }
    }
  }
}
