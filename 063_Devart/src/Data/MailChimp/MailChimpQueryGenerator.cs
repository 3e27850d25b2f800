/*
 * Translates parsed SQL statements against one MailChimp metadata object into REST request
 * objects. SELECT becomes a GET whose URL path, query string and paging come from metadata;
 * INSERT, UPDATE and DELETE become POST, PATCH/PUT and DELETE requests, the first two with JSON
 * bodies. Each entry point creates a fresh Visitor, walks the statement and returns the single
 * QueryBase the visitor stored. WHERE clauses are first flattened into a shared list of
 * column/operator/value filters, which later steps read to choose URL segments, query arguments or
 * body fields. Parent entities become URL path segments filled from placeholders, and for SELECT
 * also a chain of parent queries joined with AggregateQuery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Devart.Data.MailChimp;
using Devart.Data.Expressions;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Holds no state of its own; all state lives in the Visitor created for each call.
  /// </summary>
  internal static class MailChimpQueryGenerator
  {
    /// <summary>
    /// The result is whatever VisitSelect stored: a plain MailChimpQuery, or an AggregateQuery that
    /// puts parent lookups or a campaign content request next to the main GET.
    /// </summary>
    internal static QueryBase PerformQuery(IMetadataObject metadata, SqlSelect select, IParameters parameters)
    {
      Visitor visitor = new Visitor(metadata, parameters);
      visitor.VisitSelect(select);
      return visitor.GetQuery();
    }

    /// <summary>
    /// Visit handles only insert, update and delete, so any other statement type returns null here.
    /// </summary>
    internal static QueryBase PerformDml(IMetadataObject metadata, SqlDmlStatement stmt, IParameters parameters)
    {
      Visitor visitor = new Visitor(metadata, parameters);
      visitor.Visit(stmt);
      return visitor.GetQuery();
    }
    
    /// <summary>
    /// Carries the state of one translation; the filters list only grows, so reusing a Visitor
    /// would mix in filters from an earlier statement.
    /// </summary>
    private sealed class Visitor
    {
      private QueryBase query;
      private IParameters parameters;
      private MailChimpMetadataObject mdObject;

      /// <summary>
      /// Filled by VisitCondition in the order the WHERE leaves are met, then read by VisitSelect,
      /// VisitUpdate and VisitDelete.
      /// </summary>
      List<FilterValue> filters = new List<FilterValue>();

      internal Visitor(IMetadataObject metadata, IParameters parameters)
      {
        // The cast requires the concrete MailChimp metadata type; any other IMetadataObject fails
        // here with InvalidCastException.
        mdObject = (MailChimpMetadataObject)metadata;
        this.parameters = parameters;
      }

      /// <summary>
      /// One leaf comparison of the form column, operator, value; Value is the right-hand node,
      /// which the readers cast to SqlParameter or SqlConstant.
      /// </summary>
      class FilterValue
      {
        public FilterValue()
        {
        }

        public FilterValue(string column, BinaryOperation oper)
        {
          Column = column;
          Operator = oper;
        }

        public string Column { get; set; }
        public BinaryOperation Operator { get; set; }
        public SqlNode Value { get; set; }
      }

      internal QueryBase GetQuery()
      {
        return query;
      }

      /// <summary>
      /// Works in three stages: a chain of parent queries that supply parent key values, the main
      /// GET with either an identifier path segment or query-string filters, sorting and paging,
      /// and a final join to the parent chain or to the campaign content request.
      /// </summary>
      internal void VisitSelect(SqlSelect expr)
      {
        // Filters must exist before the parent loop, which checks them to see whether a parent key
        // is already given.
        if (expr.Where != null)
          VisitCondition(expr.Where);

        QueryBase subQuery = null;
        // Each entry pairs a field of this object that holds a parent key with that parent's
        // metadata object.
        var parents = mdObject.GetAllParents();

        // Maps the ordinal of each parent's '@p_<field>' parameter to its parent entry; ordinals
        // feed URL placeholders, and the entries mark parent key fields as already resolved.
        Dictionary<int, KeyValuePair<MailChimpMetadataField, MailChimpMetadataObject>> prevParameters = new Dictionary<int, KeyValuePair<MailChimpMetadataField, MailChimpMetadataObject>>();

        foreach (var parent in parents)
        {
          // A field named X registers '@p_X'; its ordinal becomes the placeholder for that
          // parent's id in every later URL.
          parameters.Add("@p_" + parent.Key.Name, DbType.String);
          var filter = filters.FirstOrDefault(f => mdObject.GetField(f.Column) == parent.Key);

          QueryBase parentQuery;

          // When the WHERE clause fixes this parent key, no request is needed: a one-row static
          // query supplies the value directly.
          if (filter != null)
          {
            var parentStaticQuery = new StaticRowsQuery();
            AddFilterValue(parentStaticQuery, filter);
            parentQuery = parentStaticQuery;
          }
          else
          {
            // Otherwise a GET lists the parent rows, its path repeating the placeholders of the
            // parents resolved before it.
            var parentGetQuery = new MailChimpQuery("GET");

            if (!string.IsNullOrEmpty(parent.Value.UrlFrefix))
            {
              parentGetQuery.Uri.Append(parent.Value.UrlFrefix);
              parentGetQuery.Uri.Append("/");
            }

            parentGetQuery.RetrieveResultName = parent.Value.RetrieveResultPropertyName;

            foreach (var pr in prevParameters)
            {
              // An earlier parent's URL is left out only when it is this parent's ParentEntity and
              // this parent sets HideParentUrl; its id placeholder is appended either way.
              if (!(pr.Value.Value.Name == parent.Value.ParentEntity && parent.Value.HideParentUrl))
              {
                parentGetQuery.Uri.Append(pr.Value.Value.Url);
                parentGetQuery.Uri.Append("/");
              }
              parentGetQuery.Uri.AppendPlaceholder(pr.Key);
              parentGetQuery.Uri.Append("/");
            }

            parentGetQuery.Uri.Append(parent.Value.Url);

            bool firstCondition = true;

            if (parent.Value.SupportFieldsParameter)
            {
              firstCondition = false;

              parentGetQuery.Uri.Append("?fields=");
              // Only the parent's key is requested: its primary field, or EmailHash for
              // ListMembers, prefixed by the result property, so result property R and ApiName a
              // give 'R.a' before escaping. First throws if no such field exists.
              parentGetQuery.Uri.Append(SqlShimUtils.EscapeDataString(parent.Value.RetrieveResultPropertyName + "." + ((MailChimpMetadataField)parent.Value.Fields.First(field =>
                (field.Primary && parent.Value.Name != "ListMembers") ||
                (parent.Value.Name == "ListMembers" && field.Name == "EmailHash"))).ApiName));
            }

            // Both segment kinds share one endpoint and are told apart by the type argument;
            // firstCondition decides between opening the query string with '?' or continuing it
            // with '&'.
            if (parent.Value.Name == "StaticSegments" || parent.Value.Name == "SavedSegments")
            {
              parentGetQuery.Uri.Append(firstCondition ? "?" : "&");
              if (parent.Value.Name == "StaticSegments")
                parentGetQuery.Uri.Append("type=static");
              else
                parentGetQuery.Uri.Append("type=saved");
              firstCondition = false;
            }

            if (parent.Value.SupportLimit)
            {
              // Names are made per parent, e.g. ':Lists_limit' and ':Lists_page' for a parent
              // named Lists, so each parent gets its own pair in the shared parameter collection.
              parentGetQuery.ApiLimitParam = string.Format(":{0}_limit", parent.Value.Name);
              parentGetQuery.ApiPageParam = string.Format(":{0}_page", parent.Value.Name);

              AddDefaultApiV3Limit(parentGetQuery, parameters, firstCondition);
            }
            else
              parentGetQuery.SupportLimit = false;

            parentQuery = parentGetQuery;
          }

          // The first parent becomes the chain root; each later one is joined to the chain built
          // so far.
          if (subQuery != null)
          {
            var aggregateQuery = new AggregateQuery(subQuery, parentQuery);
            aggregateQuery.LinkKeyFields = new string[] { parent.Value.ParentFKField };
            // All fields of this object except the link field and the parent key fields already
            // resolved; the current parent is recorded only afterwards, so its own key is not
            // excluded here.
            aggregateQuery.ForeignFields = mdObject.Fields.Where(f => (f.Name != parent.Value.ParentFKField) && !prevParameters.Values.Select(v => v.Key).Any(kf => f == kf)).Select(f => f.Name).ToArray();
            // Set exactly when the parent came from a WHERE value rather than from a GET.
            aggregateQuery.FindJustFirstRow = parentQuery is StaticRowsQuery;
            aggregateQuery.IgnoreJoinError = true;

            subQuery = aggregateQuery;
          }
          else
            subQuery = parentQuery;

          // Recorded after the join so later parents and the main query treat this parent as
          // resolved.
          prevParameters.Add(parameters.GetOrdinal("@p_" + parent.Key.Name), parent);
        }

        var query = new MailChimpQuery("GET");


        query.RetrieveResultName = mdObject.RetrieveResultPropertyName;

        if (!string.IsNullOrEmpty(mdObject.UrlFrefix))
        {
          query.Uri.Append(mdObject.UrlFrefix);
          query.Uri.Append("/");
        }
        // Writes each parent's URL and id placeholder, dropping a parent's URL when the next item,
        // the following parent or this object, sets HideParentUrl. For parents A then B on object
        // C, with only B hiding, the path is '{A}/B.Url/{B}/C.Url'.
        for (int i = 0; i < prevParameters.Count; i++)
        {
          // Keys and Values are indexed together, so position i refers to the same entry in both
          // arrays.
          var nextItem = i + 1 < prevParameters.Count ? prevParameters.Values.ToArray()[i + 1].Value : mdObject;
          if (!nextItem.HideParentUrl)
          {
            query.Uri.Append(prevParameters.Values.ToArray()[i].Value.Url);
            query.Uri.Append("/");
          }
          query.Uri.AppendPlaceholder(prevParameters.Keys.ToArray()[i]);
          query.Uri.Append("/");
        }

        query.Uri.Append(mdObject.Url);

        // filterHasIndentField notes that a filter already addresses one resource;
        // findJustFirstRow becomes FindJustFirstRow of the final parent join.
        bool filterHasIndentField = false;
        bool findJustFirstRow = false;
        //
        // id  used for (retrieve, delete)
        //
        foreach (FilterValue filter in filters)
        {
          var field = (MailChimpMetadataField)mdObject.GetField(filter.Column);

          bool condition = false;

          // Chooses the column that names one resource: EmailHash for the member-like tables, Id
          // for ListMergeFields, otherwise the primary key.
          if (mdObject.Name == "ListMembers" || 
              mdObject.Name == "SentTo" ||
              mdObject.Name == "CampaignUnsubscribedMembers" ||
              mdObject.Name == "CampaignEmailActivities")
            condition = field.Name == "EmailHash";
          else if (mdObject.Name == "ListMergeFields")
            condition = field.Name == "Id";
          else
          {
            condition = field.Primary;  // depricated
            // For other tables only a primary-key filter makes the child join stop at the first
            // row.
            findJustFirstRow = condition;
          }

          // The first identifying filter turns the request into a single-resource GET such as
          // '<Url>/<value>', and later filters are not examined; parameters become placeholders,
          // constants are written literally.
          if (condition)
          {
            filterHasIndentField = true;
            query.SingleResult = true;
            query.Uri.Append("/");
            if (filter.Value.Type == SqlNodeType.Parameter)
              query.Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)filter.Value).Name), field);
            else
              query.Uri.AppendValue(((SqlConstant)filter.Value).Value, field.DbType, field);
            break;
          }
        }

        // Without an identifying filter the request lists resources, and field selection, filters,
        // paging and sorting all go into the query string.
        if (!filterHasIndentField)
        {
          bool firstCondition = true;

          if (mdObject.SupportFieldsParameter)
          {
            IEnumerable<MailChimpMetadataField> selectedProperties;
            // Content columns are not part of the campaigns listing, so they are removed, and the
            // primary field is added even when not selected.
            if (mdObject.Name == "Campaigns")
            {
              selectedProperties = expr.Columns.Select(c => (MailChimpMetadataField)mdObject.GetField(c.Name))
                                               .Where(c => 
                                                 !string.Equals(c.Name, "ContentHtml", StringComparison.InvariantCultureIgnoreCase) &&
                                                 !string.Equals(c.Name, "ContentText", StringComparison.InvariantCultureIgnoreCase))
                                               .Union(new MailChimpMetadataField[] { (MailChimpMetadataField)mdObject.Fields.Single(f => f.Primary) });
            }
            else
            {
              // Parent key columns are left out because their values come from the parent chain.
              selectedProperties = expr.Columns.Select(c => (MailChimpMetadataField)mdObject.GetField(c.Name))
                                               .Where(c => !parents.Keys.Contains(c));
            }

            // With 30 or more selected properties no fields argument is added and firstCondition
            // stays true.
            if (selectedProperties.Count() < 30)
            {
              firstCondition = false;

              query.Uri.Append("?fields=");

              // Each name is prefixed with the result property, and a complex-type member also
              // with its parent field, e.g. 'R.P.a' for result property R, parent field P and
              // ApiName a; names are comma-joined and escaped as one value.
              var fn = selectedProperties.Select(mdField => mdObject.RetrieveResultPropertyName + "." + (mdField.IsComplexType ? mdField.ParentFieldName + "." + mdField.ApiName : mdField.ApiName));

              // workaround for UnsubscribeAction
              if (mdObject.Name == "ListMembers")
                fn = fn.Union(new [] { "members.list_id" });

              query.Uri.Append(SqlShimUtils.EscapeDataString(string.Join(",", fn.ToArray())));
            }
          }

          if (mdObject.Name == "StaticSegments" || mdObject.Name == "SavedSegments")
          {
            query.Uri.Append(firstCondition ? "?" : "&");
            if (mdObject.Name == "StaticSegments")
              query.Uri.Append("type=static");
            else
              query.Uri.Append("type=saved");
            firstCondition = false;
          }

          // Remaining filters become query arguments in the order they appear in the WHERE clause.
          foreach (FilterValue filter in filters)
          {
            var field = (MailChimpMetadataField)mdObject.GetField(filter.Column);

            //these parameters have been already added as query constaints
            if (parents.ContainsKey(field))
              continue;

            // A ListMembers Id filter stays a query argument but makes the parent join stop at the
            // first row.
            if (mdObject.Name == "ListMembers" && field.Name == "Id")
            {
              filterHasIndentField = true;
              findJustFirstRow = true;
            }
            string dfieldName = field.ApiName;

            // '>=' on ApiName x gives 'since_x=', '<=' gives 'before_x='; every other operator is
            // sent as plain 'x='.
            if (filter.Operator == BinaryOperation.GreaterThanOrEquals)
              dfieldName = "since_" + dfieldName;
            else if (filter.Operator == BinaryOperation.LessThanOrEquals)
              dfieldName = "before_" + dfieldName;

            query.Uri.Append(firstCondition ? "?" : "&");
            firstCondition = false;
            query.Uri.Append(SqlShimUtils.EscapeDataString(dfieldName));
            query.Uri.Append("=");

            if (filter.Value.Type == SqlNodeType.Parameter)
              query.Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)filter.Value).Name), field);
            else
              query.Uri.AppendValue(((SqlConstant)filter.Value).Value, field.DbType, field);
          }

          // Only objects without a ParentEntity get the SQL LIMIT/OFFSET parameters; child objects
          // get only the default paging arguments.
          if (mdObject.SupportLimit)
          {
            if (string.IsNullOrEmpty(mdObject.ParentEntity))
              AddLimitAPIV3(query, expr.Limit, parameters, firstCondition);
            else
              AddDefaultApiV3Limit(query, parameters, firstCondition);
            firstCondition = false;
          }
          else
            query.SupportLimit = false;

          // Sorting is added only for exactly one ORDER BY item, whose argument must be a plain
          // column; sort_dir follows its Ascending flag.
          if (expr.OrderBy != null && expr.OrderBy.Count == 1)
          {
            query.Uri.Append(firstCondition ? "?" : "&");
            query.Uri.Append("sort_field=");
            query.Uri.AppendValue(((MailChimpMetadataField)mdObject.GetField(((SqlColumn)expr.OrderBy[0].Argument).Name)).ApiName, DbType.String);
            query.Uri.Append("&");
            query.Uri.Append("sort_dir=");
            query.Uri.AppendValue(expr.OrderBy[0].Ascending ? "asc" : "desc", DbType.String);
          }
        }

        // Selecting campaign content adds a request to 'campaigns/{@p_Id}/content' joined on Id in
        // outer-join mode; this branch takes precedence, so subQuery is not joined in this case.
        if (mdObject.Name == "Campaigns" && expr.Columns.Any(c => string.Equals(c.Name, "ContentHtml", StringComparison.InvariantCultureIgnoreCase) || string.Equals(c.Name, "ContentText", StringComparison.InvariantCultureIgnoreCase)))
        {
          MailChimpQuery contentQuery = new MailChimpQuery("GET");
          contentQuery.SingleResult = true;
          contentQuery.Uri.Append("campaigns/");

          parameters.Add("@p_Id", DbType.String);
          contentQuery.Uri.AppendPlaceholder(parameters.GetOrdinal("@p_Id"));
          contentQuery.Uri.Append("/content");

          var aggregateQuery = new AggregateQuery(query, contentQuery);
          aggregateQuery.LinkKeyFields = new string[] { "Id" };
          aggregateQuery.ForeignFields = new string[] { "ContentText", "ContentHtml" };
          aggregateQuery.OuterJoinMode = true;
          aggregateQuery.IgnoreJoinError = true;

          this.query = aggregateQuery;
        }
        else
        {
          // A child object's main query is joined after the parent chain on ParentFKField,
          // excluding the link field and every parent key field from ForeignFields.
          if (!string.IsNullOrEmpty(mdObject.ParentEntity))
          {
            var aggregateQuery = new AggregateQuery(subQuery, query);
            aggregateQuery.LinkKeyFields = new string[] { mdObject.ParentFKField };
            aggregateQuery.ForeignFields = mdObject.Fields.Where(f => (f.Name != mdObject.ParentFKField) && !prevParameters.Values.Select(v => v.Key).Any(kf => f == kf)).Select(f => f.Name).ToArray();
            aggregateQuery.FindJustFirstRow = findJustFirstRow;
            aggregateQuery.IgnoreJoinError = true;
            this.query = aggregateQuery;
          }
          else
          {
            this.query = query;
          }
        }
      }

      /// <summary>
      /// Adds the default paging placeholders, then for a SQL LIMIT or OFFSET registers
      /// ':customlimit' and ':customoffset' with their values; the casts need constants, so LIMIT
      /// 10 OFFSET 20 registers 10 and 20.
      /// </summary>
      private void AddLimitAPIV3(MailChimpQuery query, SqlLimit limit, IParameters parameters, bool firstCondition = false)
      {
        AddDefaultApiV3Limit(query, parameters, firstCondition);

        if (limit != null)
        {
          if (limit.Count != null)
            parameters.Add(":customlimit", DbType.Int32, Convert.ToInt32(((SqlConstant)limit.Count).Value));
          if (limit.Offset != null)
            parameters.Add(":customoffset", DbType.Int32, Convert.ToInt32(((SqlConstant)limit.Offset).Value));
        }
      }

      /// <summary>
      /// Registers the query's page and limit parameters, then appends
      /// 'count={limit}&amp;offset={page}'; firstCondition picks the leading '?' or '&amp;'.
      /// </summary>
      private void AddDefaultApiV3Limit(MailChimpQuery query, IParameters parameters, bool firstCondition = false)
      {
        // Registration comes first because the placeholders below are looked up by ordinal.
        parameters.Add(query.ApiPageParam, DbType.Int32);
        parameters.Add(query.ApiLimitParam, DbType.Int32);

        if (firstCondition)
          query.Uri.Append("?");
        else
          query.Uri.Append("&");

        query.Uri.Append("count=");
        query.Uri.AppendPlaceholder(parameters.GetOrdinal(query.ApiLimitParam));
        query.Uri.Append("&");
        query.Uri.Append("offset=");
        query.Uri.AppendPlaceholder(parameters.GetOrdinal(query.ApiPageParam));
      }

      /// <summary>
      /// The checks are independent, so a statement of any other type leaves query unset.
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
      /// Gathers inserted columns plus metadata defaults, then emits the campaign create/content
      /// requests or a POST to the object URL under its parents.
      /// </summary>
      internal void VisitInsert(SqlDmlStatement stmt)
      {
        List<KeyValuePair<MailChimpMetadataField, SqlNode>> possibleFields = new List<KeyValuePair<MailChimpMetadataField, SqlNode>>();

        for (int i = 0; i < stmt.Columns.Count; i++)
        {
          var mdField = (MailChimpMetadataField)mdObject.GetField(stmt.Columns[i].Name);
          // Each value is cast to SqlParameter, so a literal in the VALUES list fails here with
          // InvalidCastException.
          possibleFields.Add(new KeyValuePair<MailChimpMetadataField, SqlNode>(mdField, (SqlParameter)stmt.Values[i]));
        }

        // Fields with a non-empty default that the statement did not set are added as constants,
        // so explicit columns take precedence.
        foreach (var md in mdObject.Fields)
        {
          var mdField = (MailChimpMetadataField)md;
          if (mdField.HasDefault && !string.IsNullOrEmpty(mdField.DefaultValue) && !(possibleFields.Any(f => f.Key == mdField)))
            possibleFields.Insert(0, new KeyValuePair<MailChimpMetadataField, SqlNode>(mdField, new SqlConstant(mdField.DefaultValue)));
        }

        // static segment members field
        if (mdObject.Name == "StaticSegments")
        {
          // A synthetic array field outside the metadata puts an empty 'static_segment' array into
          // the body.
          var field = new MailChimpMetadataField();
          field.Name = "static_segment";
          field.ApiName = "static_segment";
          field.DbType = DbType.String;
          field.NativeType = MetadataTableColumnType.ArraySimpleType;
          field.Parent = mdObject;
          possibleFields.Insert(0, new KeyValuePair<MailChimpMetadataField, SqlNode>(field, new SqlConstant(new Newtonsoft.Json.Linq.JArray())));
        }

        // query holds this POST unless the campaigns branch replaces it.
        MailChimpQuery mainQuery = new MailChimpQuery("POST");
        query = mainQuery;

        // data for update is in another resource
        switch (mdObject.Name.ToLowerInvariant())
        {
          case "campaigns":
            var queries = new System.Collections.Generic.List<MailChimpQuery>();

            // Any non-primary, non-content field triggers the create POST; its body keeps every
            // non-content field, the primary one included, and omits nulls.
            if (possibleFields.Exists(map =>
              !map.Key.Primary &&
              map.Key.Name != "ContentText" &&
              map.Key.Name != "ContentHtml"))
            {
              var createCampaignParameter = new MailChimpQuery("POST");
              createCampaignParameter.Uri.Append("campaigns");
              CreateJSONBody(createCampaignParameter, possibleFields.Where(map =>
                map.Key.Name != "ContentText" &&
                map.Key.Name != "ContentHtml"), false);
              queries.Add(createCampaignParameter);
            }

            // Content fields go to a separate PUT on 'campaigns/{@p_Id}/content', keeping nulls
            // where the type allows.
            if (possibleFields.Exists(map =>
              map.Key.Name == "ContentText" ||
              map.Key.Name == "ContentHtml"))
            {
              var setContentParameter = new MailChimpQuery("PUT");
              setContentParameter.Uri.Append("campaigns/");
              parameters.Add("@p_Id", DbType.String);
              setContentParameter.Uri.AppendPlaceholder(parameters.GetOrdinal("@p_Id"));
              setContentParameter.Uri.Append("/content");
              CreateJSONBody(setContentParameter, possibleFields.Where(map =>
                map.Key.Name == "ContentText" ||
                map.Key.Name == "ContentHtml"), true);
              queries.Add(setContentParameter);
            }

            // With both requests present they are joined on Id, the create request first.
            if (queries.Count == 1)
              query = query = queries.First();
            else
              query = new AggregateQuery(queries[0], queries[1]) { LinkKeyFields = new string[] { "Id" } };
            break;
          default:
            var parents = mdObject.GetAllParents();

            foreach (var parent in parents)
            {
              var sqlParent = possibleFields.FirstOrDefault(f => f.Key == parent.Key);
              // Each parent id comes from the inserted column of that parent key field; parent Url
              // 'lists' and object Url 'members' give 'lists/{id}/members'.
              mainQuery.Uri.Append(parent.Value.Url);
              mainQuery.Uri.Append("/");
              mainQuery.Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)sqlParent.Value).Name), sqlParent.Key);
              mainQuery.Uri.Append("/");
            }

            mainQuery.Uri.Append(mdObject.Url);

            // Parent keys travel in the URL and the primary field is excluded, so neither appears
            // in the body; nulls are omitted.
            CreateJSONBody(mainQuery, possibleFields.Where(map =>
              !map.Key.Primary &&
              !(parents.Any(p => p.Key == map.Key))), false);
            break;
        }
      }

      /// <summary>
      /// Merges SET columns with WHERE values, picks the identifying field and emits a PATCH, plus
      /// a PUT for campaign content, to the resource URL.
      /// </summary>
      internal void VisitUpdate(SqlDmlStatement stmt)
      {
        List<KeyValuePair<MailChimpMetadataField, SqlNode>> possibleFields = new List<KeyValuePair<MailChimpMetadataField, SqlNode>>();
       
        for (int i = 0; i < stmt.Columns.Count; i++)
        {
          var mdField = (MailChimpMetadataField)mdObject.GetField(stmt.Columns[i].Name);
          possibleFields.Add(new KeyValuePair<MailChimpMetadataField, SqlNode>(mdField, (SqlParameter)stmt.Values[i]));
        }

        VisitCondition(((SqlUpdate)stmt).Where);

        //add columns from parameters
        foreach (FilterValue filter in filters.Where(f => f.Value.Type == SqlNodeType.Parameter || f.Value.Type == SqlNodeType.Constant))
        {
          var mdField = (MailChimpMetadataField)mdObject.GetField(filter.Column);

          // A column both set and filtered keeps its SET value; WHERE values fill in the rest,
          // which lets the id and parent keys reach the URL from the WHERE clause.
          if (!possibleFields.Any(i => i.Key == mdField))
            possibleFields.Add(new KeyValuePair<MailChimpMetadataField, SqlNode>(mdField, filter.Value));
        }

        KeyValuePair<MailChimpMetadataField, SqlNode> idField;

        // Member tables are addressed by EmailHash, all others by the primary field; First throws
        // InvalidOperationException when no such value was supplied.
        if (mdObject.Name == "ListMembers" || mdObject.Name == "StaticSegmentMembers")
          idField = possibleFields.First(f => f.Key.Name == "EmailHash");
        else
          idField = possibleFields.First(f => f.Key.Primary);

        // query holds this PATCH unless the campaigns branch replaces it.
        MailChimpQuery mainQuery = new MailChimpQuery("PATCH");
        query = mainQuery;

        switch (mdObject.Name.ToLowerInvariant())
        {
          case "campaigns":
            var queries = new System.Collections.Generic.List<MailChimpQuery>();

            // Unlike the insert case, the PATCH body drops the primary field, and both requests
            // address 'campaigns/{id}' directly.
            if (possibleFields.Exists(map => 
              !map.Key.Primary &&
              map.Key.Name != "ContentText" &&
              map.Key.Name != "ContentHtml"))
            {
              var campaignParameter = new MailChimpQuery("PATCH");
              campaignParameter.Uri.Append("campaigns/");
              campaignParameter.Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)idField.Value).Name), idField.Key);
              CreateJSONBody(campaignParameter, possibleFields.Where(map =>
                !map.Key.Primary &&
                map.Key.Name != "ContentText" &&
                map.Key.Name != "ContentHtml"),
                false);
              queries.Add(campaignParameter);
            }

            if (possibleFields.Exists(map =>
              map.Key.Name == "ContentText" ||
              map.Key.Name == "ContentHtml"))
            {
              var contentCampaignParameter = new MailChimpQuery("PUT");
              contentCampaignParameter.Uri.Append("campaigns/");
              contentCampaignParameter.Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)idField.Value).Name), idField.Key);
              contentCampaignParameter.Uri.Append("/content");
              CreateJSONBody(contentCampaignParameter, possibleFields.Where(map =>
                map.Key.Name == "ContentText" ||
                map.Key.Name == "ContentHtml"),
                true);
              queries.Add(contentCampaignParameter);
            }

            // No LinkKeyFields are set, as both URLs already hold the id placeholder.
            if (queries.Count == 1)
              query = queries.First();
            else
            {
              var aggregate = new AggregateQuery(queries[0], queries[1]);
              query = aggregate;
            }
            break;
          default:
            var parents = mdObject.GetAllParents();

            foreach (var parent in parents)
            {
              var sqlParent = possibleFields.FirstOrDefault(f => f.Key == parent.Key);
              mainQuery.Uri.Append(parent.Value.Url);
              mainQuery.Uri.Append("/");
              mainQuery.Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)sqlParent.Value).Name), sqlParent.Key);
              mainQuery.Uri.Append("/");
            }

            // The path ends in '<Url>/{id}'; the id value must be a SqlParameter, as the cast
            // requires.
            mainQuery.Uri.Append(mdObject.Url);
            mainQuery.Uri.Append("/");
            mainQuery.Uri.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)idField.Value).Name), idField.Key);

            // keepNullValues is true, so a NULL constant on a column whose native type allows null
            // is written as JSON null; key fields, the ListMembers EmailHash and parent keys stay
            // out of the body.
            CreateJSONBody(mainQuery, possibleFields.Where(map =>
              !map.Key.Primary &&
              (!(mdObject.Name == "ListMembers" && map.Key.Name == "EmailHash")) &&
              !(parents.Any(p => p.Key == map.Key))), true);
            break;
        }
      }

      /// <summary>
      /// Builds 'parent Url/{id}/.../&lt;Url&gt;/{id}' from WHERE values only; every filter value
      /// must be a SqlParameter, looked up by name in the parameter collection.
      /// </summary>
      internal void VisitDelete(SqlDmlStatement stmt)
      {
        VisitCondition(((SqlDelete)stmt).Where);

        List<KeyValuePair<MailChimpMetadataField, string>> filterKeys = new List<KeyValuePair<MailChimpMetadataField, string>>();

        foreach (FilterValue filter in filters)
          filterKeys.Add(new KeyValuePair<MailChimpMetadataField, string>((MailChimpMetadataField)mdObject.GetField(filter.Column), parameters[((SqlParameter)filter.Value).Name].Name));

        KeyValuePair<MailChimpMetadataField, string> idField;
        // Same identifying rule as for updates: EmailHash for member tables, otherwise the primary
        // field.
        if (mdObject.Name == "ListMembers" || mdObject.Name == "StaticSegmentMembers")
          idField = filterKeys.First(f => f.Key.Name == "EmailHash");
        else
          idField = filterKeys.First(f => f.Key.Primary);

        var mainQueryItem = new MailChimpQuery("DELETE");

        var parents = mdObject.GetAllParents();

        foreach (var parent in parents)
        {
          var sqlParent = filterKeys.FirstOrDefault(f => f.Key == parent.Key);
          mainQueryItem.Uri.Append(parent.Value.Url);
          mainQueryItem.Uri.Append("/");
          mainQueryItem.Uri.AppendPlaceholder(parameters.GetOrdinal(sqlParent.Value), sqlParent.Key);
          mainQueryItem.Uri.Append("/");
        }
        mainQueryItem.Uri.Append(mdObject.Url);
        mainQueryItem.Uri.Append("/");
        mainQueryItem.Uri.AppendPlaceholder(parameters.GetOrdinal(idField.Value), idField.Key);

        query = mainQueryItem;
      }

      /// <summary>
      /// Writes one JSON object from field/value pairs, nesting fields that share a non-empty
      /// ParentFieldName under that name; keepNullValues lets nulls through only for native types
      /// other than simple, complex and array-of-complex.
      /// </summary>
      private void CreateJSONBody(JsonQuery mainQuery, IEnumerable<KeyValuePair<MailChimpMetadataField, SqlNode>> fieldsMapping, bool keepNullValues)
      {
        mainQuery.BeginObject();

        // Grouping keeps each nested object together; the group whose name is null or empty writes
        // straight into the main object.
        var groups = fieldsMapping.GroupBy(g => g.Key.ParentFieldName).OrderBy(g => g.Key);
        foreach (var g in groups)
        {
          var appendToQuery = mainQuery;
          if (!string.IsNullOrEmpty(g.Key) && g.Count() > 0)
          {
            // The throwaway query only buffers the nested object, which is then attached to the
            // main query under the group name.
            appendToQuery = new MailChimpQuery(""); //dummy
            appendToQuery.BeginObject();
          }
          // Within each kind, ties are ordered by NativeType, highest value first.
          foreach (var map in g.OrderBy(f => f.Value is SqlConstant ? 0 : 1).ThenByDescending(f => f.Key.NativeType)) //first insert const property and after them parameters
          {
            bool typeAllowsNull;

            switch (map.Key.NativeType)
            {
              case MetadataTableColumnType.SimpleType:
              case MetadataTableColumnType.ComplexType:
              case MetadataTableColumnType.ArrayComplexType:
                typeAllowsNull = false;
                break;
              default:
                typeAllowsNull = true;
                break;
            }

            bool typeKeeepNull = keepNullValues && typeAllowsNull;

            // With nulls kept, the property name and placeholder are written directly; otherwise
            // AppendNullPlaceholder receives the property name and writes both. The field's
            // DefaultValue, if it has one, is passed along either way.
            if (map.Value is SqlParameter)
            {
              if (typeKeeepNull)
              {
                appendToQuery.AppendPropertyName(map.Key.ApiName);
                appendToQuery.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)map.Value).Name), map.Key, map.Key.HasDefault ? map.Key.DefaultValue : null);
              }
              else
              {
                appendToQuery.AppendNullPlaceholder(parameters.GetOrdinal(((SqlParameter)map.Value).Name), map.Key, map.Key.ApiName, map.Key.HasDefault ? map.Key.DefaultValue : null);
              }
            }
            else
            {
              // A non-null constant is written with the field's DbType; a null one appears only
              // when nulls are kept, as a string-typed null.
              var value = ((SqlConstant)map.Value).Value;
              if (value != null)
              {
                appendToQuery.AppendPropertyName(map.Key.ApiName);
                appendToQuery.AppendValue(value, map.Key.DbType, map.Key);
              }
              else if (typeKeeepNull)
              {
                appendToQuery.AppendPropertyName(map.Key.ApiName);
                appendToQuery.AppendValue(value, DbType.String);
              }
            }
          }
          // Closes the nested object and attaches it under the group's parent field name.
          if (!string.IsNullOrEmpty(g.Key) && g.Count() > 0)
          {
            appendToQuery.EndObject();
            mainQuery.AppendComplexPropertyPlaceholder(g.Key, appendToQuery);
          }
        }

        mainQuery.EndObject();
      }

      /// <summary>
      /// Recursively flattens And and Or nodes into filters without keeping the connecting
      /// operator, so each leaf becomes one filter in left-to-right order. A leaf must be a binary
      /// node whose left side is a column: other node types throw InvalidOperationException, and a
      /// non-column left side fails the SqlColumn cast.
      /// </summary>
      internal void VisitCondition(SqlNode expr)
      {
        if (IsConditionGroup(expr))
        {
          VisitCondition(((SqlBinary)expr).Left);
          VisitCondition(((SqlBinary)expr).Right);
        }
        else
        {
          if (expr.Type == SqlNodeType.Binary)
          {
            SqlBinary post = (SqlBinary)expr;
            FilterValue fv = new FilterValue(((SqlColumn)post.Left).Name, post.Operation);
            fv.Value = post.Right;
            filters.Add(fv);
          }
          else
            throw new InvalidOperationException($"Invalid Condition: '{ expr.Type.ToString()}'");
        }
      }

      /// <summary>
      /// True only for a binary And or Or, the nodes VisitCondition descends into.
      /// </summary>
      private static bool IsConditionGroup(SqlNode expr)
      {
        bool result;
        if (expr.Type == SqlNodeType.Binary && (((SqlBinary)expr).Operation == BinaryOperation.And || ((SqlBinary)expr).Operation == BinaryOperation.Or))
          result = true;
        else
          result = false;
        return result;
      }

      /// <summary>
      /// Starts a new row holding the filter value under the field's name, as a placeholder for
      /// parameters or a literal otherwise.
      /// </summary>
      private void AddFilterValue(StaticRowsQuery query, FilterValue filter)
      {
        query.NewRow();

        var mdField = (MailChimpMetadataField)mdObject.GetField(filter.Column);

        if (filter.Value.Type == SqlNodeType.Parameter)
        {
          query.AppendPlaceholder(mdField.Name, parameters.GetOrdinal(((SqlParameter)filter.Value).Name), mdField);
        }
        else
          query.AppendValue(mdField.Name, ((SqlConstant)filter.Value).Value);
      }

      /// <summary>
      /// Takes a field paired with a parameter name and resolves the name to its ordinal before
      /// writing the placeholder.
      /// </summary>
      private void AppendPlaceholder(JsonQuery query, KeyValuePair<MailChimpMetadataField, string> item)
      {
        query.AppendPlaceholder(parameters.GetOrdinal(item.Value), item.Key);
      }

      /// <summary>
      /// Same as AppendPlaceholder, but passes parameterName through to the query's
      /// null-placeholder call.
      /// </summary>
      private void AppendNullPlaceholder(JsonQuery query, KeyValuePair<MailChimpMetadataField, string> item, string parameterName)
      {
        query.AppendNullPlaceholder(parameters.GetOrdinal(item.Value), item.Key, parameterName);
      }
    }
  }
}
