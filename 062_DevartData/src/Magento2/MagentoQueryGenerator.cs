/*
 * Turns parsed SQL statements into REST request descriptions for the entity described by the
 * metadata object. PerformQuery and PerformDml each create a fresh Visitor, run it over one
 * statement and return the query it built. For a SELECT, the WHERE conditions are first collected
 * into a flat filter list. Parent entities are then chained into AggregateQuery joins, and the
 * entity's own GET URI gets fields, paging, sorting and searchCriteria filter parameters. INSERT,
 * UPDATE and DELETE build POST, PUT or DELETE URIs whose path carries parent key placeholders and,
 * for PUT and DELETE, the record key; POST and PUT also get a JSON body.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using Devart.Data.Expressions;

namespace Devart.Data.Magento2
{
  internal static class MagentoQueryGenerator
  {
    /// <summary>
    /// A new Visitor is needed per call because it accumulates filters, the group counter and the
    /// built query. VisitSelect must run before GetQuery, which otherwise returns null.
    /// </summary>
    internal static QueryBase PerformQuery(IMetadataObject metadata, SqlSelect select, IParameters parameters)
    {
      Visitor visitor = new Visitor(metadata, parameters);
      visitor.VisitSelect(select);
      QueryBase query = visitor.GetQuery();
      return query;
    }

    /// <summary>
    /// GetQuery returns null when the statement type is not Insert, Update or Delete, because Visit
    /// then builds nothing.
    /// </summary>
    internal static QueryBase PerformDml(IMetadataObject metadata, SqlDmlStatement stmt, IParameters parameters)
    {
      Visitor visitor = new Visitor(metadata, parameters);
      visitor.Visit(stmt);
      QueryBase query = visitor.GetQuery();
      return query;
    }

    /// <summary>
    /// Single-use builder: its filter list and group counter are only ever added to, so reusing one
    /// instance would mix the conditions of two statements.
    /// </summary>
    private sealed class Visitor
    {
      private QueryBase query;
      private IParameters parameters;

      private MagentoMetadataObject mdObject;

      /// <summary>
      /// Flat list of WHERE conditions filled by VisitCondition. The SELECT, UPDATE and DELETE
      /// paths all read it afterwards, so the condition must be visited first.
      /// </summary>
      private List<FilterValue> filters = new List<FilterValue>();
      /// <summary>
      /// Running counter shared across the whole condition tree, so each side of every And gets a
      /// group index not used before. It starts at 0, so a lone condition stays in group 0.
      /// </summary>
      private int filterGroupCount;

      internal Visitor(IMetadataObject metadata, IParameters parameters)
      {
        // Only MagentoMetadataObject metadata is accepted; any other implementation fails this
        // cast.
        mdObject = (MagentoMetadataObject)metadata;
        this.parameters = parameters;
      }

      internal QueryBase GetQuery()
      {
        return query;
      }

      internal void VisitSelect(SqlSelect expr)
      {
        // Filters must exist before the parent loop, which looks for a WHERE condition on each
        // parent key.
        if (expr.Where != null)
          VisitCondition(expr.Where);
        QueryBase parentQuery = null;
        // Keyed by the field of this object that refers to a parent, with that parent's metadata
        // as the value.
        var parents = mdObject.GetAllParents();
        // Maps the ordinal of each parent's @p_ parameter to that parent, in processing order.
        // Later URIs use these ordinals as path placeholders.
        var prevParameters = new Dictionary<int, KeyValuePair<MagentoMetadataField, MagentoMetadataObject>>();
        foreach (var parent in parents)
        {
          // Registered with no value; only its ordinal is used, as a path placeholder in deeper
          // levels' URIs.
          this.parameters.Add("@p_" + parent.Key.Name, DbType.String, null);
          // When the WHERE clause already fixes this parent key, the first such filter builds a
          // one-row static source instead of a GET that lists the parent.
          var filter = this.filters.FirstOrDefault(f => this.mdObject.GetField(f.Column) == parent.Key);
          Query mdQuery;
          if (filter != null)
          {
            StaticRowsQuery staticQuery = new StaticRowsQuery();
            staticQuery.NewRow();
            var mdField = (MagentoMetadataField)this.mdObject.GetField(filter.Column);
            // Only the first value is read. A parameter is bound by its ordinal, while a constant
            // is written directly.
            bool isParam = filter.Values[0].Type == SqlNodeType.Parameter;
              if (isParam)
                staticQuery.AppendPlaceholder(mdField.Name, this.parameters.GetOrdinal(((SqlParameter)filter.Values[0]).Name), mdField, null);
              else
                staticQuery.AppendValue(mdField.Name, ((SqlConstant)filter.Values[0]).Value);
            mdQuery = staticQuery;
          }
          else
          {
            var query = new MagentoQuery("GET");
            if (!string.IsNullOrEmpty(parent.Value.UrlFrefix))
            {
              query.Uri.Append(parent.Value.UrlFrefix);
              query.Uri.Append("/");
            }
            foreach (var prevParameter in prevParameters)
            {
              // The previous level's collection segment is skipped only when this parent hides its
              // parent URL and that level is its direct parent; the key placeholder is always
              // written. Example: levels A then B, where B hides A, give B the list URI '{A}/'
              // followed by B's Url.
              if (prevParameter.Value.Value.Name != parent.Value.ParentEntity || !parent.Value.HideParentUrl)
              {
                query.Uri.Append(prevParameter.Value.Value.SingleResultUrl ?? prevParameter.Value.Value.Url);
                query.Uri.Append("/");
              }
              query.Uri.AppendPlaceholder(prevParameter.Key);
              query.Uri.Append("/");
            }
            query.Uri.Append(parent.Value.Url);
            if (parent.Value.NeedSearchSuffix)
              query.Uri.Append("/search");
            // A URL that already carries a query string gets its next parameter joined with '&'
            // instead of '?'.
            bool firstCondition = !parent.Value.Url.Contains('?');
            // Only the parent's key values are needed, so when fields filtering is supported, only
            // the first access-key field is requested, e.g. 'fields=id', or 'fields=P[id]' with
            // FieldsParameterParent P.
            bool supportFieldsParameter = (parent.Value.SupportFieldsParameter && parent.Value.Fields.Any(f => ((MagentoMetadataField)f).AccessKeyField));
            if (supportFieldsParameter)
            {
              query.Uri.Append(firstCondition ? "?" : "&");
              firstCondition = false;
              query.Uri.Append("fields=");
              if (!string.IsNullOrEmpty(parent.Value.FieldsParameterParent))
                query.Uri.Append(string.Format("{0}[", parent.Value.FieldsParameterParent));
              query.Uri.Append(SqlShimUtils.EscapeDataString(((MagentoMetadataField)parent.Value.Fields.First(field => ((MagentoMetadataField)field).AccessKeyField)).ApiName));
              if (!string.IsNullOrEmpty(parent.Value.FieldsParameterParent))
                query.Uri.Append("]");
            }
            // Paged parent lists get page and limit parameter names of their own, e.g. ':X_page'
            // and ':X_limit' for a parent named X. Lists without search criteria are marked as not
            // pageable.
            if (parent.Value.SearchCriteria)
            {
              // Appended after the closing bracket, which gives e.g. 'fields=P[id],total_count'.
              if (supportFieldsParameter)
                query.Uri.Append(",total_count");
              query.ApiLimitParam = string.Format(":{0}_limit", parent.Value.Name);
              query.ApiPageParam = string.Format(":{0}_page", parent.Value.Name);
              AddDefaultLimit(query, this.parameters, firstCondition);
            }
            else
            {
              query.SupportPaging = false;
            }
            mdQuery = query;
          }
          if (parentQuery != null)
          {
            // Each further parent is joined onto the chain built so far through its ParentFKField.
            // ForeignFields lists every field of this object except that link field and the parent
            // keys already recorded. A static one-row source asks for just the first row.
            var commonQuery = new AggregateQuery(parentQuery, mdQuery);
            commonQuery.LinkKeyFields = new string[] { parent.Value.ParentFKField };
            commonQuery.ForeignFields = this.mdObject.Fields.Where(f => f.Name != parent.Value.ParentFKField && !prevParameters.Values.Any(v => v.Key == f)).Select(f => f.Name).ToArray();
            commonQuery.FindJustFirstRow = (mdQuery is StaticRowsQuery);
            commonQuery.IgnoreJoinError = true;
            parentQuery = commonQuery;
          }
          else
          {
            parentQuery = mdQuery;
          }
          // Recorded only after the URI is built, so a parent's own placeholder never appears in
          // its own URI.
          prevParameters.Add(this.parameters.GetOrdinal("@p_" + parent.Key.Name), parent);
        }
        // The requested entity's URI repeats the whole parent path: each parent's collection
        // segment (its single-result URL when one is set), followed by that parent's key
        // placeholder.
        MagentoQuery mdQueryChild = new MagentoQuery("GET");
        if (!string.IsNullOrEmpty(this.mdObject.UrlFrefix))
        {
          mdQueryChild.Uri.Append(this.mdObject.UrlFrefix);
          mdQueryChild.Uri.Append("/");
        }
        for (int i = 0; i < prevParameters.Count; i++)
        {
          // Whether a parent's segment is written depends on the next level: it is skipped when
          // the next parent, or this object after the last parent, hides its parent URL. A
          // Dictionary enumerates Keys and Values in matching order, so index i names the same
          // parent in both.
          var next = i + 1 < prevParameters.Count ? prevParameters.Values.ToArray()[i + 1].Value : this.mdObject;
          if (!next.HideParentUrl)
          {
            mdQueryChild.Uri.Append(prevParameters.Values.ToArray()[i].Value.SingleResultUrl ?? prevParameters.Values.ToArray()[i].Value.Url);
            mdQueryChild.Uri.Append("/");
          }
          mdQueryChild.Uri.AppendPlaceholder(prevParameters.Keys.ToArray()[i]);
          // No trailing slash follows the last placeholder when this object has an empty Url.
          if (i < prevParameters.Count - 1 || !string.IsNullOrEmpty(this.mdObject.Url))
            mdQueryChild.Uri.Append("/");
        }

        bool singleResult = false;
        bool urlAdded = false;
        // A direct single-record URI is used when the object has no search criteria, or when the
        // only filter is an equality on an access-key field. In the first case any filter on an
        // access-key field qualifies, whatever its operator. Without one, the list URI below is
        // used.
        if (!this.mdObject.SearchCriteria || (filters.Count == 1 && filters[0].Operator == "eq" && ((MagentoMetadataField)this.mdObject.GetField(filters[0].Column)).AccessKeyField))
        {
          foreach (var kv in filters)
          {
            var mdField = (MagentoMetadataField)this.mdObject.GetField(kv.Column);
            if (mdField.AccessKeyField)
            {
              singleResult = true;
              urlAdded = true;
              mdQueryChild.SingleResult = true;
              mdQueryChild.Uri.Append(this.mdObject.SingleResultUrl ?? this.mdObject.Url);
              mdQueryChild.Uri.Append("/");
              if (kv.Values[0].Type == SqlNodeType.Parameter)
                mdQueryChild.Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)kv.Values[0]).Name), mdField, null);
              else
                mdQueryChild.Uri.AppendValue(((SqlConstant)kv.Values[0]).Value, mdField.DbType, mdField);
              // Only the first access-key filter goes into the path. No other filter is appended,
              // because the list branch below is skipped.
              break;
            }
          }
        }
        if (!urlAdded)
        {
          mdQueryChild.Uri.Append(this.mdObject.Url);
          if (this.mdObject.NeedSearchSuffix)
            mdQueryChild.Uri.Append("/search");
          bool firstCondition = !this.mdObject.Url.Contains('?');
          // Objects with a SubItemName request only that item plus total_count, e.g.
          // 'fields=items[S],total_count' for SubItemName S.
          if (!string.IsNullOrEmpty(this.mdObject.SubItemName))
          {
            mdQueryChild.Uri.Append(firstCondition ? "?" : "&");
            mdQueryChild.Uri.Append(string.Format("fields=items[{0}],total_count", this.mdObject.SubItemName));
            firstCondition = false;
          }
          else
          {
            // The selected columns, minus parent keys, which come from the path. If any of them
            // needs extended info, the request narrows to the access-key fields only.
            var fields = expr.Columns.Select(c => (MagentoMetadataField)this.mdObject.GetField(c.Name)).Where(f => !parents.Keys.Contains(f));
            if (fields.Any(f => f.ExtendedInfoField))
              fields = this.mdObject.Fields.OfType<MagentoMetadataField>().Where(f => f.AccessKeyField);
            // A selection of 20 fields or more sends no fields parameter. Complex fields collapse
            // to their top-level API name: selecting sku, name and two fields under path 'ext'
            // gives 'sku,name,ext' before escaping.
            if (fields.Count() < 20 && this.mdObject.SupportFieldsParameter)
            {
              mdQueryChild.Uri.Append(firstCondition ? "?" : "&");
              mdQueryChild.Uri.Append("fields=");
              if (!string.IsNullOrEmpty(this.mdObject.FieldsParameterParent))
                mdQueryChild.Uri.Append(string.Format("{0}[", this.mdObject.FieldsParameterParent));
              firstCondition = false;
              List<string> selectList = new List<string>();
              foreach (var group in fields.GroupBy(g => g.IsComplexType ? g.APIPath[0] : ""))
                if (string.IsNullOrEmpty(group.Key))
                  selectList.AddRange(group.Select(c => c.ApiName));
                else
                  selectList.Add(group.Key);
              mdQueryChild.Uri.Append(SqlShimUtils.EscapeDataString(string.Join(",", selectList.ToArray())));
              if (!string.IsNullOrEmpty(this.mdObject.FieldsParameterParent))
                mdQueryChild.Uri.Append("]");
              // With FieldsParameterParent P, the result takes the shape 'fields=P[' + escaped
              // list + '],total_count'.
              if (this.mdObject.SearchCriteria)
                mdQueryChild.Uri.Append(",total_count");
            }
          }
          if (this.mdObject.SearchCriteria)
          {
            // Only an object without a parent entity takes the statement's LIMIT; child objects
            // get default paging.
            if (string.IsNullOrEmpty(this.mdObject.ParentEntity))
              AddLimit(mdQueryChild, expr.Limit, this.parameters, firstCondition);
            else
              AddDefaultLimit(mdQueryChild, this.parameters, firstCondition);
            // The paging parameters always come out here, so every later parameter is joined with
            // '&'.
            firstCondition = false;
          }
          else
          {
            mdQueryChild.SupportPaging = false;
          }
          if (expr.OrderBy != null)
          {
            // Each ORDER BY item becomes a numbered sortOrders pair, and its argument must be a
            // plain column. For example, ORDER BY name DESC gives sortOrders[0][field]= plus the
            // field's ApiName, and sortOrders[0][direction]=DESC.
            int indexSort = 0;
            foreach (OrderItem orderItem in expr.OrderBy)
            {
              mdQueryChild.Uri.Append(firstCondition ? "?" : "&");
              mdQueryChild.Uri.Append(string.Format("searchCriteria[sortOrders][{0}][field]=", indexSort.ToString()));
              mdQueryChild.Uri.AppendValue(((MagentoMetadataField)this.mdObject.GetField(((SqlColumn)orderItem.Argument).Name)).ApiName, DbType.String, null);
              mdQueryChild.Uri.Append("&");
              mdQueryChild.Uri.Append(string.Format("searchCriteria[sortOrders][{0}][direction]=", indexSort.ToString()));
              mdQueryChild.Uri.AppendValue(orderItem.Ascending ? "ASC" : "DESC", DbType.String, null);
              firstCondition = false;
              indexSort++;
            }
          }
          int indexGroup = 0;
          // Filters are written group by group in ascending FilterGroupIndex and renumbered by
          // position from 0, so indexes 1 and 2 from an And become groups 0 and 1.
          foreach (var group in filters.OrderBy(f => f.FilterGroupIndex).GroupBy(g => g.FilterGroupIndex))
          {
            var indexFilter = 0;
            foreach (var filter in group)
            {
              var mdField = (MagentoMetadataField)this.mdObject.GetField(filter.Column);
              var fieldName = mdField.ApiName;
              // The API field 'id' is sent as 'entity_id' for every object except CustomerGroups.
              if (fieldName == "id" && this.mdObject.Name != "CustomerGroups")
                fieldName = "entity_id";
              // Parent-key filters are left out here because the parent loop above already used
              // them. They do not use up a filter index.
              if (parents.ContainsKey(mdField))
                continue;
              mdQueryChild.Uri.Append(firstCondition ? "?" : "&");
              firstCondition = false;
              mdQueryChild.Uri.Append(string.Format("searchCriteria[filter_groups][{0}][filters][{1}][field]={2}", indexGroup.ToString(), indexFilter.ToString(), SqlShimUtils.EscapeDataString(fieldName)));
              mdQueryChild.Uri.Append("&");
              mdQueryChild.Uri.Append(string.Format("searchCriteria[filter_groups][{0}][filters][{1}][condition_type]={2}", indexGroup.ToString(), indexFilter.ToString(), filter.Operator));
              // Values is null for IS NULL and IS NOT NULL, which send only the field and the
              // condition type. An IN list is written comma-separated, e.g. IN (1,2) gives
              // value=1,2.
              if (filter.Values != null)
              {
                mdQueryChild.Uri.Append("&");
                mdQueryChild.Uri.Append(string.Format("searchCriteria[filter_groups][{0}][filters][{1}][value]=", indexGroup.ToString(), indexFilter.ToString()));
                var comma = false;
                foreach (var prm in filter.Values)
                {
                  if (comma) mdQueryChild.Uri.Append(",");
                  if (prm.Type == SqlNodeType.Parameter)
                    mdQueryChild.Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)prm).Name), mdField, null);
                  else
                    mdQueryChild.Uri.AppendValue(((SqlConstant)prm).Value, mdField.DbType, mdField);
                  comma = true;
                }
              }
              indexFilter++;
            }
            indexGroup++;
          }
        }
        
        // A child object is joined to its parent chain by ParentFKField. FindJustFirstRow is set
        // only when the single-record URI was used.
        if (!string.IsNullOrEmpty(mdObject.ParentEntity))
        {          
          var commonQuery = new AggregateQuery(parentQuery, mdQueryChild);
          commonQuery.LinkKeyFields = new string[] { mdObject.ParentFKField };
          commonQuery.ForeignFields = this.mdObject.Fields.Where(f => f.Name != mdObject.ParentFKField && !prevParameters.Values.Any(v => v.Key == f)).Select(f => f.Name).ToArray();
          commonQuery.FindJustFirstRow = singleResult;
          commonQuery.IgnoreJoinError = true;
          query = commonQuery;
        }
        else
          query = mdQueryChild;
      }

      /// <summary>
      /// Adds the standard paging placeholders. For a LIMIT with a count, it also adds a
      /// ':customlimit' parameter holding that count, which must be a constant; LIMIT 50 stores 50.
      /// </summary>
      private void AddLimit(MagentoQuery query, SqlLimit limit, IParameters parameters, bool firstCondition = false)
      {
        AddDefaultLimit(query, parameters, firstCondition);
        if (limit != null)
        {
          if (limit.Count != null)
            parameters.Add(":customlimit", DbType.Int32, Convert.ToInt32(((SqlConstant)limit.Count).Value));
        }
      }

      /// <summary>
      /// Registers the query's page and limit parameter names with no value. It then writes
      /// 'searchCriteria[page_size]=' and 'searchCriteria[currentPage]=' placeholders bound to
      /// their ordinals, with firstCondition choosing '?' or '&amp;' in front.
      /// </summary>
      private void AddDefaultLimit(MagentoQuery query, IParameters parameters, bool firstCondition = false)
      {
        parameters.Add(query.ApiPageParam, DbType.Int32, null);
        parameters.Add(query.ApiLimitParam, DbType.Int32, null);
        if (firstCondition)
          query.Uri.Append("?");
        else
          query.Uri.Append("&");
        query.Uri.Append("searchCriteria[page_size]=");
        query.Uri.AppendPlaceholder(parameters.GetOrdinal(query.ApiLimitParam));
        query.Uri.Append("&");
        query.Uri.Append("searchCriteria[currentPage]=");
        query.Uri.AppendPlaceholder(parameters.GetOrdinal(query.ApiPageParam));
      }

      /// <summary>
      /// Dispatches on the statement type; any other type leaves the query unset.
      /// </summary>
      internal void Visit(SqlDmlStatement stmt)
      {
        if (stmt.Type == SqlNodeType.Insert)
          VisitInsert(stmt);
        if (stmt.Type == SqlNodeType.Update)
          VisitUpdate(stmt);
        if (stmt.Type == SqlNodeType.Delete)
          VisitDelete(stmt);
      }

      /// <summary>
      /// Builds a POST. Every INSERT value must be a parameter, since each one is cast to
      /// SqlParameter.
      /// </summary>
      internal void VisitInsert(SqlDmlStatement stmt)
      {
        List<KeyValuePair<MagentoMetadataField, SqlNode>> mappings = new List<KeyValuePair<MagentoMetadataField, SqlNode>>();
        
        for (int i = 0; i < ((SqlUpdateStatementBase)stmt).Columns.Count; i++)
        {
          var c = (MagentoMetadataField)this.mdObject.GetField(((SqlUpdateStatementBase)stmt).Columns[i].Name);
          mappings.Add(new KeyValuePair<MagentoMetadataField, SqlNode>(c, (SqlParameter)((SqlUpdateStatementBase)stmt).Values[i]));
        }

        // Fields with a non-empty default that the INSERT leaves out are added at the front as
        // constants, so the body carries them.
        foreach (IMetadataField field in this.mdObject.Fields)
        {
          var mdField = (MagentoMetadataField)field;
          if (mdField.HasDefault && !string.IsNullOrEmpty(mdField.DefaultValue) && !mappings.Any(f => f.Key == mdField))
            mappings.Insert(0, new KeyValuePair<MagentoMetadataField, SqlNode>(mdField, new SqlConstant(mdField.DefaultValue)));
        }

        query = new MagentoQuery("POST");
        var map = this.mdObject.GetAllParents();
        // Each parent key must appear in the INSERT column list as a parameter. Its placeholder
        // forms the '<parent url>/<key>/' path prefix.
        foreach (var parent in map)
        {          
          var pmap = mappings.FirstOrDefault(f => f.Key == parent.Key);
          ((MagentoQuery)query).Uri.Append(parent.Value.DMLUrl ?? parent.Value.Url);
          ((MagentoQuery)query).Uri.Append("/");
          ((MagentoQuery)query).Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)pmap.Value).Name), pmap.Key, null);
          ((MagentoQuery)query).Uri.Append("/");
        }
        string url = this.mdObject.DMLUrl ?? this.mdObject.Url;
        // This one object name posts to a fixed 'child' segment instead of its own URL.
        if (this.mdObject.Name == "СonfigurableProductLinks")
          url = "child";
        ((MagentoQuery)query).Uri.Append(url);
        // The body gets every column that is neither primary nor a parent key, plus any column
        // with a DMLBodyName. Null values are not kept for inserts.
        CreateJSONBody(this.mdObject, (MagentoQuery)query, mappings.Where(f => (!f.Key.Primary && !map.ContainsKey(f.Key)) || !string.IsNullOrEmpty(f.Key.DMLBodyName)), false);
      }

      internal void VisitUpdate(SqlDmlStatement stmt)
      {
        List<KeyValuePair<MagentoMetadataField, SqlNode>> mappings = new List<KeyValuePair<MagentoMetadataField, SqlNode>>();

        // SET values must be parameters.
        for (int i = 0; i < ((SqlUpdateStatementBase)stmt).Columns.Count; i++)
        {
          var c = (MagentoMetadataField)this.mdObject.GetField(((SqlUpdateStatementBase)stmt).Columns[i].Name);
          var name = ((SqlParameter)((SqlUpdateStatementBase)stmt).Values[i]).Name;
          mappings.Add(new KeyValuePair<MagentoMetadataField, SqlNode>(c, (SqlParameter)((SqlUpdateStatementBase)stmt).Values[i]));
        }

        // WHERE filters whose first value is a parameter or a constant supply key and parent
        // values that SET does not already give. A SET column wins over the same column in WHERE.
        VisitCondition(((SqlUpdate)stmt).Where);

        foreach (var filter in filters.Where(f => f.Values[0].Type == SqlNodeType.Parameter || f.Values[0].Type == SqlNodeType.Constant))
        {
          var mdField = (MagentoMetadataField)this.mdObject.GetField(filter.Column);
          if (!mappings.Any(i => i.Key == mdField))
            mappings.Add(new KeyValuePair<MagentoMetadataField, SqlNode>(mdField, filter.Values[0]));
        }

        // The record key is the first access-key mapping, or the first primary mapping when there
        // is none. First throws InvalidOperationException when neither is present, and the key's
        // value must be a parameter to go into the path.
        var accessKey = !mappings.Any(f => f.Key.AccessKeyField) ? mappings.First(f => f.Key.Primary) : mappings.First(f => f.Key.AccessKeyField);

        query = new MagentoQuery("PUT");
        var map = this.mdObject.GetAllParents();
        foreach (var parent in map)
        {
          KeyValuePair<MagentoMetadataField, SqlNode> pmap = mappings.FirstOrDefault(p => p.Key == parent.Key);          
          ((MagentoQuery)query).Uri.Append(parent.Value.DMLUrl ?? parent.Value.Url);
          ((MagentoQuery)query).Uri.Append("/");
          ((MagentoQuery)query).Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)pmap.Value).Name), pmap.Key, null);
          ((MagentoQuery)query).Uri.Append("/");
        }
        ((MagentoQuery)query).Uri.Append(this.mdObject.DMLUrl ?? this.mdObject.Url);
        // TaxRates and TaxRules get no key segment and send every mapping in the body. Other
        // objects put the key in the path and send only fields that are neither keys nor parent
        // keys, plus primary fields marked RequiredForUpdate.
        if (!(this.mdObject.Name == "TaxRates" || this.mdObject.Name == "TaxRules"))
        {
          ((MagentoQuery)query).Uri.Append("/");
          ((MagentoQuery)query).Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)accessKey.Value).Name), accessKey.Key, null);
          CreateJSONBody(this.mdObject, (MagentoQuery)query, mappings.Where(p => ((p.Key.Primary && !p.Key.AccessKeyField && p.Key.RequiredForUpdate) || (!p.Key.Primary && !p.Key.AccessKeyField)) && !map.Any(m => m.Key == p.Key)), true);
        }
        else
          CreateJSONBody(this.mdObject, (MagentoQuery)query, mappings, true);
      }

      internal void VisitDelete(SqlDmlStatement stmt)
      {
        VisitCondition(((SqlDelete)stmt).Where);
        List<KeyValuePair<MagentoMetadataField, string>> mappings = new List<KeyValuePair<MagentoMetadataField, string>>();
        // Each WHERE filter's first value must be a parameter. The mapping stores the registered
        // parameter name so that ordinals can be looked up later.
        foreach (var filter in filters)
        {
          mappings.Add(new KeyValuePair<MagentoMetadataField, string>((MagentoMetadataField)this.mdObject.GetField(filter.Column), parameters[((SqlParameter)filter.Values[0]).Name].Name));
        }
        // The key is chosen as for UPDATE.
        var accessKey = !mappings.Any(f => f.Key.AccessKeyField) ? mappings.First(f => f.Key.Primary) : mappings.First(f => f.Key.AccessKeyField);

        query = new MagentoQuery("DELETE");
        // These two objects use a fixed 'products/' prefix instead of the parent path.
        if (this.mdObject.Name == "ProductDownloadableLinks" || this.mdObject.Name == "ProductDownloadableLinkSamples")
        {
          ((MagentoQuery)query).Uri.Append("products");
          ((MagentoQuery)query).Uri.Append("/");
        }
        else
        {
          foreach (var parent in this.mdObject.GetAllParents())
          {
            var pmap = mappings.FirstOrDefault(p => p.Key == parent.Key);
            ((MagentoQuery)query).Uri.Append(parent.Value.DMLUrl ?? parent.Value.Url);
            ((MagentoQuery)query).Uri.Append("/");
            ((MagentoQuery)query).Uri.AppendPlaceholder(parameters.GetOrdinal(pmap.Value), pmap.Key, null);
            ((MagentoQuery)query).Uri.Append("/");
          }
        }
        ((MagentoQuery)query).Uri.Append(this.mdObject.DMLUrl ?? this.mdObject.Url);
        ((MagentoQuery)query).Uri.Append("/");
        ((MagentoQuery)query).Uri.AppendPlaceholder(parameters.GetOrdinal(accessKey.Value), accessKey.Key, null);
      }

      /// <summary>
      /// Writes the request body as an outer object, optionally wrapping the fields in a
      /// DMLItemName property. Fields are grouped by their first API path element; simple fields
      /// have key '' and come first, since groups are ordered by key.
      /// </summary>
      private void CreateJSONBody(MagentoMetadataObject mdObject, JsonQuery mainQuery, IEnumerable<KeyValuePair<MagentoMetadataField, SqlNode>> fieldsMapping, bool keepNullValues)
      {
        mainQuery.BeginObject();
        if(!string.IsNullOrEmpty(mdObject.DMLItemName))
        {
          mainQuery.AppendPropertyName(mdObject.DMLItemName);
          mainQuery.BeginObject();
        }
        foreach (var group in fieldsMapping.GroupBy(g => g.Key.IsComplexType ? g.Key.APIPath[0] : "").OrderBy(g => g.Key))
        {
          JsonQuery query = mainQuery;
          bool subLevels = (!string.IsNullOrEmpty(group.Key) && group.Count() > 0);
          if (subLevels)
          {
            // custom_attributes is handed whole to a placeholder that receives each value node
            // with its field, and nested grouping is skipped for it.
            if (group.Key == "custom_attributes")
            {
              var customAttrPhaceholder = new MagentoQuery.СustomAttributesPlaceholder(keepNullValues);
              foreach(var kv in group)
              {
                customAttrPhaceholder.FieldsMap.Add(kv.Value, kv.Key);
              }
              query.AppendCustomPlaceholder(customAttrPhaceholder);
              continue;
            }
            // Other complex groups are written into a separate object, which is attached under the
            // group name once it is closed.
            query = new MagentoQuery("");
            query.BeginObject();
          }
          // A second path element nests one level deeper: a field with APIPath a, b goes into
          // object b inside object a. With only a, it sits directly in object a under its own
          // name.
          foreach (var subGroup in group.GroupBy(g => g.Key.IsComplexType && g.Key.APIPath.Length > 1 ? g.Key.APIPath[1] : "").OrderBy(g => g.Key))
          {
            JsonQuery subQuery = query;
            bool nestedLevels = (!string.IsNullOrEmpty(subGroup.Key) && subGroup.Count() > 0);
            if (nestedLevels)
            {
              subQuery = new MagentoQuery("");
              subQuery.BeginObject();
            }
            // Constants come first, then array fields, then strings, then the rest.
            foreach (var field in subGroup.OrderBy(f => f.Value is SqlConstant ? 0 : (!string.IsNullOrEmpty(f.Key.ArrayObject)) ? 1 : f.Key.DbType == DbType.String ? 2 : 3))
            {
              // Array fields must be parameters and are written as an array placeholder that uses
              // ArrayObject.
              if (!string.IsNullOrEmpty(field.Key.ArrayObject))
              {
                subQuery.AppendPropertyName(field.Key.ApiName);
                subQuery.AppendArrayPlaceholder(parameters.GetOrdinal(((SqlParameter)field.Value).Name), field.Key, field.Key.ArrayObject);
                continue;
              }
              if (field.Value is SqlParameter)
              {
                // For updates, a string parameter always gets its property and placeholder. Other
                // parameters go through AppendNullPlaceholder, which is passed the property name.
                // The field's default, when it has one, is passed along.
                if(keepNullValues && field.Key.DbType == DbType.String)
                {
                  subQuery.AppendPropertyName(field.Key.DMLBodyName ?? field.Key.ApiName);
                  subQuery.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)field.Value).Name), field.Key, field.Key.HasDefault ? field.Key.DefaultValue : null);
                }
                else
                  subQuery.AppendNullPlaceholder(parameters.GetOrdinal(((SqlParameter)field.Value).Name), field.Key, field.Key.DMLBodyName ?? field.Key.ApiName, field.Key.HasDefault ? field.Key.DefaultValue : null);
              }
              else
              {
                object val = ((SqlConstant)field.Value).Value;
                // Null constants are dropped, except string fields when keepNullValues is set;
                // these are written with a null value.
                if(val != null)
                {
                  subQuery.AppendPropertyName(field.Key.DMLBodyName ?? field.Key.ApiName);
                  subQuery.AppendValue(val, field.Key.DbType, field.Key);
                }
                else
                {
                  if(keepNullValues && field.Key.DbType == DbType.String)
                  {
                    subQuery.AppendPropertyName(field.Key.DMLBodyName ?? field.Key.ApiName);
                    subQuery.AppendValue(val, DbType.String, null);
                  }
                }
              }
            }
            if (nestedLevels)
            {
              subQuery.EndObject();
              query.AppendComplexPropertyPlaceholder(subGroup.Key, subQuery);
            }
          }
          if (!string.IsNullOrEmpty(group.Key) && group.Count() > 0)
          {
            query.EndObject();
            mainQuery.AppendComplexPropertyPlaceholder(group.Key, query);
          }
        }
        // Closes the wrapper object first, then the outer object.
        if(!string.IsNullOrEmpty(mdObject.DMLItemName))
          mainQuery.EndObject();
        mainQuery.EndObject();
      }

      private void VisitCondition(SqlNode expr)
      {
        VisitCondition(expr, 0, 0);
      }

      /// <summary>
      /// Maps the condition tree onto searchCriteria filter groups. The API ORs filters within a
      /// group and ANDs the groups. So an And sends its two sides to new group indexes, and
      /// an Or keeps both sides in the current group. For example, "a=1 AND (b=2 OR c=3)" puts a in
      /// group 1 and both b and c in group 2.
      /// </summary>
      private void VisitCondition(SqlNode expr, int filterGroupIndex, int filterIndex, bool isNot = false)
      {
        if (IsConditionGroup(expr))
        {
          if (((SqlBinary)expr).Operation == BinaryOperation.And)
          {
            VisitCondition(((SqlBinary)expr).Left, ++filterGroupCount, 0);
            VisitCondition(((SqlBinary)expr).Right, ++filterGroupCount, 0);
          }
          if (((SqlBinary)expr).Operation == BinaryOperation.Or)
          {
            VisitCondition(((SqlBinary)expr).Left, filterGroupIndex, filterIndex + 1);
            VisitCondition(((SqlBinary)expr).Right, filterGroupIndex, filterIndex + 1);
          }
        }
        else
        {
          // Leaf conditions: anything other than a binary comparison, a unary test, LIKE or IN
          // throws InvalidOperationException.
          if (expr.Type == SqlNodeType.Binary)
          {
            var binaryExpression = (SqlBinary)expr;
            // The left side must be a column, and the right side is stored as the single value.
            // The filter records the metadata field name, which later lookups resolve again.
            var mdField = (MagentoMetadataField)this.mdObject.GetField(((SqlColumn)binaryExpression.Left).Name);
            filters.Add(new FilterValue(mdField.Name, ConvertBinaryOperatorToString(binaryExpression.Operation, (MagentoNativeType)mdField.NativeType), binaryExpression.Right) { FilterGroupIndex = filterGroupIndex });
          }
          else if (expr.Type == SqlNodeType.Unary)
          {
            var unaryExpression = (SqlUnary)expr;
            // NOT is pushed down onto its argument. Only LIKE and IN read the flag, becoming nlike
            // and nin.
            if(unaryExpression.Operation == UnaryOperation.Not)
            {
              VisitCondition(unaryExpression.Argument, filterGroupIndex, filterIndex, true);
            }
            else
            {
              var mdField = (MagentoMetadataField)this.mdObject.GetField(((SqlColumn)unaryExpression.Argument).Name);
              // IS NULL and IS NOT NULL carry no value.
              filters.Add(new FilterValue(mdField.Name, ConvertUnaryOperatorToString(unaryExpression.Operation)) { FilterGroupIndex = filterGroupIndex });
            }
          }
          else if (expr.Type == SqlNodeType.Like)
          {
            var likeExpression = (SqlLike)expr;
            var mdField = (MagentoMetadataField)this.mdObject.GetField(((SqlColumn)likeExpression.Argument).Name);
            filters.Add(new FilterValue(mdField.Name, isNot ? "nlike" : "like", likeExpression.Pattern) { FilterGroupIndex = filterGroupIndex });
          }
          else if (expr.Type == SqlNodeType.In)
          {
            var inExpression = (SqlIn)expr;
            var mdField = (MagentoMetadataField)this.mdObject.GetField(((SqlColumn)inExpression.Argument).Name);
            // Every item of the IN list is kept as a value.
            filters.Add(new FilterValue(mdField.Name, isNot ? "nin" : "in") { FilterGroupIndex = filterGroupIndex, Values = inExpression.Expressions.ToArray() });
          }
          else
            throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", expr.Type.ToString()));
        }        
      }

      /// <summary>
      /// True only for And and Or binaries; any other binary is a comparison.
      /// </summary>
      private static bool IsConditionGroup(SqlNode expr)
      {
        if (expr.Type == SqlNodeType.Binary && (((SqlBinary)expr).Operation == BinaryOperation.And || ((SqlBinary)expr).Operation == BinaryOperation.Or))
          return true;
        return false;
      }

      /// <summary>
      /// Date and DateTime fields use 'from' and 'to' for &gt;= and &lt;=; other types use gteq and
      /// lteq. Unlisted operators throw NotSupportedException.
      /// </summary>
      private static string ConvertBinaryOperatorToString(BinaryOperation oper, MagentoNativeType type)
      {
        switch (oper)
        {
          case BinaryOperation.Equals: return "eq";
          case BinaryOperation.NotEquals: return "neq";
          case BinaryOperation.LessThan: return "lt";
          case BinaryOperation.GreaterThan: return "gt";
          case BinaryOperation.LessThanOrEquals: return (type == MagentoNativeType.DateTime || type == MagentoNativeType.Date) ? "to" : "lteq";
          case BinaryOperation.GreaterThanOrEquals: return (type == MagentoNativeType.DateTime || type == MagentoNativeType.Date) ? "from" : "gteq";
          default:
            throw new NotSupportedException(oper.ToString());
        }
      }

      /// <summary>
      /// Only IS NULL and IS NOT NULL are supported; anything else throws NotSupportedException.
      /// </summary>
      private static string ConvertUnaryOperatorToString(UnaryOperation oper)
      {
        switch (oper)
        {
          case UnaryOperation.IsNull: return "null";
          case UnaryOperation.IsNotNull: return "notnull";
          default:
            throw new NotSupportedException(oper.ToString());
        }
      }

      /// <summary>
      /// One searchCriteria filter. Column is the metadata field name. Values is null for unary
      /// tests, holds one node for comparisons and LIKE, and the whole list for IN.
      /// </summary>
      private class FilterValue
      {
        public FilterValue(string column, string oper)
        {
          this.Column = column;
          this.Operator = oper;
        }

        public FilterValue(string column, string oper, SqlNode value)
        {
          this.Column = column;
          this.Operator = oper;
          this.Values = new SqlNode[] { value };
        }

        public string Column
        {
          get;
          set;
        }

        public string Operator
        {
          get;
          set;
        }

        public SqlNode[] Values
        {
          get;
          set;
        }

        public int FilterGroupIndex
        {
          get;
          set;
        }
      }

      /// <summary>
      /// Looks up the ordinal from the parameter name stored in the pair.
      /// </summary>
      private void AppendPlaceholder(JsonQuery query, KeyValuePair<MagentoMetadataField, string> item)
      {
        query.AppendPlaceholder(parameters.GetOrdinal(item.Value), item.Key, null);
      }

      /// <summary>
      /// Same ordinal lookup, also passing the property name the placeholder is written under.
      /// </summary>
      private void AppendNullPlaceholder(JsonQuery query, KeyValuePair<MagentoMetadataField, string> item, string parameterName)
      {
        query.AppendNullPlaceholder(parameters.GetOrdinal(item.Value), item.Key, parameterName, null);
      }

      /// <summary>
      /// Resolves a column by its name and casts the result to the object's field type.
      /// </summary>
      private MagentoMetadataField GetField(SqlColumn c)
      {
        return (MagentoMetadataField)this.mdObject.GetField(c.Name);
      }
    }
  }
}
