/*
 * Turns parsed SQL statements against MailChimp tables into request expressions for the REST API.
 * A SELECT can become one GET request, or a chain of GETs joined by CompositeExpression when the
 * table's rows hang under parent records. INSERT, UPDATE and DELETE become POST, PATCH or PUT, and
 * DELETE requests, with JSON bodies. One RequestCompiler serves one statement. Its Compile method
 * flattens the WHERE clause into whereColumns, builds the request from those conditions and the
 * table schema, and stores it for Build. Placeholders refer to entries in the shared parameter
 * collection by index, and the compiler adds extra parameters to that collection as it goes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Entry points that each run a fresh RequestCompiler, so condition lists never carry over
  /// between statements.
  /// </summary>
  internal static class RequestFactory
  {
    /// <summary>
    /// Compiles the SELECT into the compiler's state and returns what Build yields, which is null
    /// only if nothing was assigned.
    /// </summary>
    internal static ExpressionBase CreateSelectRequest(ISchemaProvider entity, SqlSelect statement, IParameterCollection parameters)
    {
      RequestCompiler creator = new RequestCompiler(entity, parameters);
      creator.CompileSelect(statement);
      return creator.Build();
    }    
  
    /// <summary>
    /// Dispatches INSERT, UPDATE or DELETE. Any other statement type leaves the request unset, so
    /// the result is null.
    /// </summary>
    internal static ExpressionBase CreateDmlRequest(ISchemaProvider entity, SqlDmlStatement statement, IParameterCollection parameters)
    {
      RequestCompiler creator = new RequestCompiler(entity, parameters);
      creator.CompileDmlStatement(statement);
      return creator.Build();
    }  

    /// <summary>
    /// Holds the state for compiling a single statement. The constructor casts the schema provider
    /// to ApiTableInfo, so any other provider fails at once with an InvalidCastException.
    /// </summary>
    internal sealed class RequestCompiler
    {
      /// <summary>
      /// The compiled result. Each Compile path sets it and then Build only returns it.
      /// </summary>
      private ExpressionBase request;
      /// <summary>
      /// The shared parameter collection. Placeholders store positions found through IndexOf, so
      /// each parameter must be added before its index is looked up.
      /// </summary>
      private IParameterCollection parameters;

      /// <summary>
      /// Leaf comparisons flattened out of the WHERE tree, kept in source order. Several lookups
      /// take the first match.
      /// </summary>
      private List<CollectedCondition> whereColumns = new List<CollectedCondition>();

      private ApiTableInfo table;

      internal RequestCompiler(ISchemaProvider entity, IParameterCollection parameters)
      {
        table = (ApiTableInfo)entity;
        this.parameters = parameters;
      }

      /// <summary>
      /// Returns the stored request without copying it. Calling it before a Compile method returns
      /// null.
      /// </summary>
      internal ExpressionBase Build()
      {
        return request;
      }

      /// <summary>
      /// Picks, in order: a direct single-member GET for ListMembers or ListMemberInterests; then a
      /// chain of parent-lookup GETs for fields that map to other tables; then the main GET, which
      /// addresses one record by ID or lists records with filter, paging and sort query parts.
      /// Campaign content columns and tables with a ValueLabel end with the main request wrapped in
      /// a CompositeExpression.
      /// </summary>
      internal void CompileSelect(SqlSelect sqlSelect)
      {
        // A SELECT without WHERE leaves whereColumns empty. Then no ID or filter branch fires and
        // the plain listing path is built.
        if (sqlSelect.Where != null)
          CollectConditions(sqlSelect.Where);

        CollectedCondition sqlWhereColumn;
        if (table.Name == "ListMembers")
        {          
          // The first condition whose field is marked Primary switches ListMembers to a
          // single-result lookup. Without one, the general path below is used.
          sqlWhereColumn = whereColumns.FirstOrDefault(a => table.GetTable(a.Column).Primary);
          if (sqlWhereColumn != null)
          {              
            ApiRequestSettings memberRequest = new ApiRequestSettings("GET");
            memberRequest.Object = "ListMembers";
            memberRequest.SingleResult = true;
            memberRequest.SupportLimit = false;
            memberRequest.RetrieveResultName = "members";
            memberRequest.Uri.AppendText("lists/");

            // The same condition value is registered twice, tagged 0 and then 1, around the fixed
            // text. A parameter is stored by its index in the collection and a constant by its
            // literal value.
            if (sqlWhereColumn.Value.Type == SqlNodeType.Parameter)            
              memberRequest.Uri.Register(new ErrorCodeException(parameters.IndexOf(((SqlParameter)sqlWhereColumn.Value).Name), 0));       
            else            
              memberRequest.Uri.Register(new ErrorCodeException(((SqlConstant)sqlWhereColumn.Value).Value, 0));
         
            memberRequest.Uri.AppendText("/members?unique_email_id=");
            if (sqlWhereColumn.Value.Type == SqlNodeType.Parameter)
              memberRequest.Uri.Register(new ErrorCodeException(parameters.IndexOf(((SqlParameter)sqlWhereColumn.Value).Name), 1));
            else
              memberRequest.Uri.Register(new ErrorCodeException(((SqlConstant)sqlWhereColumn.Value).Value, 1));
            request = memberRequest;
            return;           
          }
        }

        // Same request shape as the ListMembers branch, but triggered by a condition on the column
        // named ListMemberId instead of a primary field.
        if (table.Name == "ListMemberInterests")
        {          
          sqlWhereColumn = whereColumns.FirstOrDefault(a => table.GetTable(a.Column).Name == "ListMemberId");
          if (sqlWhereColumn != null)
          {              
            ApiRequestSettings interestRequest = new ApiRequestSettings("GET");
            interestRequest.Object = "ListMemberInterests";
            interestRequest.SingleResult = true;
            interestRequest.SupportLimit = false;
            interestRequest.RetrieveResultName = "members";
            interestRequest.Uri.AppendText("lists/");

            if (sqlWhereColumn.Value.Type == SqlNodeType.Parameter)            
              interestRequest.Uri.Register(new ErrorCodeException(parameters.IndexOf(((SqlParameter)sqlWhereColumn.Value).Name), 0));       
            else            
              interestRequest.Uri.Register(new ErrorCodeException(((SqlConstant)sqlWhereColumn.Value).Value, 0));
         
            interestRequest.Uri.AppendText("/members?unique_email_id=");
            if (sqlWhereColumn.Value.Type == SqlNodeType.Parameter)
              interestRequest.Uri.Register(new ErrorCodeException(parameters.IndexOf(((SqlParameter)sqlWhereColumn.Value).Name), 1));
            else
              interestRequest.Uri.Register(new ErrorCodeException(((SqlConstant)sqlWhereColumn.Value).Value, 1));
            request = interestRequest;
            return;           
          }
        }

        // Grows into the chain of parent GETs. It stays null when BuildFieldMap returns no
        // entries.
        ExpressionBase getRequest = null;
        // Maps each field of this table that points at another table to that table. Each entry
        // becomes one step of the lookup chain.
        Dictionary<ApiFieldInfo, ApiTableInfo> requestMapping = table.BuildFieldMap();
        // Keyed by the index of the matching "@p_<field>" parameter. Earlier steps' keys become
        // path placeholders in later steps and in the main request.
        Dictionary<int, KeyValuePair<ApiFieldInfo, ApiTableInfo>> indexedKeys = new Dictionary<int, KeyValuePair<ApiFieldInfo, ApiTableInfo>>();
        foreach (var pairMappings in requestMapping)
        {
          // Adds a null string parameter per mapped field, so that the URI placeholders below have
          // an index to refer to.
          parameters.Add("@p_" + pairMappings.Key.Name, DbType.String, null);
          sqlWhereColumn = whereColumns.FirstOrDefault(a => table.GetTable(a.Column) == pairMappings.Key);

          ParameterCollection2 nextRequest;

          // When the query already constrains the mapped field, the step is a JSON record holding
          // that value instead of a GET that lists the parent table.
          if (sqlWhereColumn != null)
          {
            JsonPayloadWriter jsonRequest = new JsonPayloadWriter();
            AppendRequestBody(jsonRequest, sqlWhereColumn);
            nextRequest = jsonRequest;
          }
          else
          {
            ApiRequestSettings getNextRequest = new ApiRequestSettings("GET");            
            getNextRequest.Object = pairMappings.Value.Name;            
            if (!string.IsNullOrEmpty(pairMappings.Value.ParentApiName))
            {
              getNextRequest.Uri.AppendText(pairMappings.Value.ParentApiName);
              getNextRequest.Uri.AppendText("/");
            }             
            getNextRequest.RetrieveResultName = pairMappings.Value.ReturnField;

            // Appends one placeholder per earlier step, in insertion order. This builds nested
            // paths such as "<parentApi>/{key}/<childApi>".
            foreach (var child in indexedKeys)
            {
              // The earlier table's path segment is omitted only when its Name equals this table's
              // ValueLabel and this table is selectable. Otherwise the segment precedes its key
              // placeholder.
              if (child.Value.Value.Name != pairMappings.Value.ValueLabel || !pairMappings.Value.IsSelectable)
              {
                getNextRequest.Uri.AppendText(child.Value.Value.TableApiName);
                getNextRequest.Uri.AppendText("/");                  
              }
              getNextRequest.Uri.AddPlaceholder(child.Key, null, null);
              getNextRequest.Uri.AppendText("/");
            }

            getNextRequest.Uri.AppendText(pairMappings.Value.TableApiName);

            bool firstParam = true;

            // For visible parent tables, limits the response to the key field: ReturnField plus
            // the primary field's ApiName, or EmailHash for ListMembers. For example, "lists" plus
            // "id" gives "lists.id", which is then escaped.
            if (pairMappings.Value.IsVisible)
            {
              firstParam = false;
              getNextRequest.Uri.AppendText("?fields=");
              // First throws if no field qualifies, so a visible parent table must have a primary
              // field, or an EmailHash field for ListMembers.
              getNextRequest.Uri.AppendText(DataUtilities.EscapeDataStringChunked(pairMappings.Value.ReturnField + "." + ((ApiFieldInfo)pairMappings.Value.Fields.First(a => (a.Primary && pairMappings.Value.Name != "ListMembers") || (pairMappings.Value.Name == "ListMembers" && a.Name == "EmailHash"))).ApiName));
            }

            // firstParam tracks whether the query string has started, choosing "?" for the first
            // part and "&" for later ones.
            if (pairMappings.Value.Name == "StaticSegments" || pairMappings.Value.Name == "SavedSegments")
            {
              if (firstParam)
                getNextRequest.Uri.AppendText("?");
              else
                getNextRequest.Uri.AppendText("&");

              if (pairMappings.Value.Name == "StaticSegments")
                getNextRequest.Uri.AppendText("type=static");
              else
                getNextRequest.Uri.AppendText("type=saved");

              firstParam = false;
            }
            
            // Only read-only parent tables get paging, through table-specific ":<Name>_limit" and
            // ":<Name>_page" parameters. The rest are marked as not supporting a limit.
            if (pairMappings.Value.IsReadOnly)
            {              
              getNextRequest.ApiLimitParam = string.Format(":{0}_limit", pairMappings.Value.Name);
              getNextRequest.ApiPageParam = string.Format(":{0}_page", pairMappings.Value.Name);
              AppendLimitParts(getNextRequest, parameters, firstParam);
            }
            else
              getNextRequest.SupportLimit = false;   

            nextRequest = getNextRequest;
          }
          
          // Each new step wraps the chain built so far, giving left-nested composites, for example
          // ((step1, step2), step3).
          if (getRequest != null)
          {              
            CompositeExpression multiRequest = new CompositeExpression(getRequest, (ExpressionBase)nextRequest);              
            multiRequest.ColumnNames = new string[] { pairMappings.Value.DefaultValue };
            // Aliases are this table's fields, excluding the step's DefaultValue and the keys of
            // earlier steps. The current key is not in indexedKeys yet, so it is not excluded.
            multiRequest.Aliases = table.Fields.Where(a => a.Name != pairMappings.Value.DefaultValue && !indexedKeys.Values.Select(k => k.Key).Any(k => k == a)).Select(a => a.Name).ToArray();      
            // Strict only when the step is a literal condition value rather than a listing GET.
            multiRequest.IsStrict = nextRequest is JsonPayloadWriter;
            multiRequest.IsOuter = true;
            getRequest = multiRequest;
          }
          else          
            getRequest = (ExpressionBase)nextRequest;
             
          // Added after the composite is built, so a step never references its own key in its path
          // or aliases.
          indexedKeys.Add(parameters.IndexOf("@p_" + pairMappings.Key.Name), pairMappings);         
        }

        // The main request targets the queried table itself. Its path reuses the parent keys
        // gathered above.
        ApiRequestSettings mainRequest = new ApiRequestSettings("GET");
        mainRequest.Object = table.Name;

        mainRequest.RetrieveResultName = table.ReturnField;
        if (!string.IsNullOrEmpty(table.ParentApiName))
        {
          mainRequest.Uri.AppendText(table.ParentApiName);
          mainRequest.Uri.AppendText("/");
        }

        // Walks indexedKeys by position and looks one entry ahead. With keys k0 and k1, the table
        // after k0 is k1's table, and the table after k1 is this table. A table segment is written
        // only when the following table is not selectable. The walk relies on the dictionary
        // enumerating in the order it was filled.
        int i = 0;       
        while (i < indexedKeys.Count)
        {
          ApiTableInfo nextTable = i + 1 < indexedKeys.Count ? indexedKeys.Values.ElementAt(i + 1).Value : table;
          if (!nextTable.IsSelectable)
          {
            mainRequest.Uri.AppendText(indexedKeys.Values.ElementAt(i).Value.TableApiName);
            mainRequest.Uri.AppendText("/");
          }
          mainRequest.Uri.AddPlaceholder(indexedKeys.Keys.ElementAt(i), null, null);
          mainRequest.Uri.AppendText("/");
          i++;
        }

        mainRequest.Uri.AppendText(table.TableApiName);

        // SupportFilter records whether the URI already addresses one record. UsesID later decides
        // whether the ValueLabel composite is strict.
        bool SupportFilter = false;
        bool UsesID = false;
        foreach (var backProp in whereColumns)
        {            
          var whereProp = (ApiFieldInfo)table.GetTable(backProp.Column);

          bool HasID = false;

          // These tables address a single record by EmailHash and ListMergeFields by Id. All other
          // tables use their primary key.
          if (table.Name == "ListMembers" || table.Name == "SentTo" || table.Name == "CampaignUnsubscribedMembers"
            || table.Name == "CampaignEmailActivities")
            HasID = whereProp.Name == "EmailHash";
          else if (table.Name == "ListMergeFields")
            HasID = whereProp.Name == "Id";
          else
          {
            HasID = whereProp.IsPrimaryKey;
            // Rewritten for every condition examined in this branch, so it ends up reflecting the
            // matched condition, or the last one if none matched.
            UsesID = whereProp.IsPrimaryKey;
          }

          // The first ID condition appends "/{value}" and turns the request into a single-result
          // lookup. Later conditions are ignored because of the break.
          if (HasID)
          {
            SupportFilter = true;
            mainRequest.SingleResult = true;  
            mainRequest.Uri.AppendText("/");
            if (backProp.Value.Type == SqlNodeType.Parameter)                          
              mainRequest.Uri.AddPlaceholder(parameters.IndexOf(((SqlParameter)backProp.Value).Name), whereProp, null);            
            else          
              mainRequest.Uri.AppendValue(((SqlConstant)backProp.Value).Value, whereProp.DbType, whereProp);            
            break;
          }          
        }

        // The listing path: an optional field projection, the segment type, the remaining
        // conditions as query parameters, then paging and sort.
        if (!SupportFilter)
        {          
          // True until some query part has been written, so it picks "?" over "&".
          bool UseQueryParameters = true;
          if (table.IsVisible)
          {
            IEnumerable<ApiFieldInfo> selectProperties;

            // Campaign content columns are excluded from the projection, since a separate content
            // request fetches them. The primary field is always added so results can be joined to
            // that request.
            if (table.Name == "Campaigns")            
              selectProperties = sqlSelect.Columns.Select(a => (ApiFieldInfo)table.GetTable(a.Name))
                .Where(a => !string.Equals(a.Name, "ContentHtml", StringComparison.InvariantCultureIgnoreCase) && !string.Equals(a.Name, "ContentText", StringComparison.InvariantCultureIgnoreCase))
                .Union(new ApiFieldInfo[] { (ApiFieldInfo)table.Fields.Single(a => a.Primary) });
            else            
              selectProperties = sqlSelect.Columns.Select(a => (ApiFieldInfo)table.GetTable(a.Name)).Where(a => !requestMapping.Keys.Contains(a));
            
            // A projection is written only for fewer than 30 columns. With more, no fields
            // parameter is sent and the flag stays true.
            if (selectProperties.Count() < 30)
            {
              UseQueryParameters = false;
              mainRequest.Uri.AppendText("?fields=");

              // Nested fields become "<ReturnField>.<ParentFieldName>.<ApiName>". Flat ones drop
              // the middle part.
              IEnumerable<string> filterPath = selectProperties.Select(a => table.ReturnField + "." + (a.IsComplexType ? a.ParentFieldName + "." + a.ApiName : a.ApiName));
              
              // ListMembers always asks for "members.list_id" as well. Union skips it if the
              // projection already includes it.
              if (table.Name == "ListMembers")
                filterPath = filterPath.Union(new string[] { "members.list_id" });

              mainRequest.Uri.AppendText(DataUtilities.EscapeDataStringChunked(string.Join(",", filterPath)));               
            }
          }     

          if (table.Name == "StaticSegments" || table.Name == "SavedSegments")
          {
            if (UseQueryParameters)            
              mainRequest.Uri.AppendText("?");            
            else
              mainRequest.Uri.AppendText("&");

            if (table.Name == "StaticSegments")
              mainRequest.Uri.AppendText("type=static");
            else
              mainRequest.Uri.AppendText("type=saved");

            UseQueryParameters = false;            
          }

          // Conditions on mapped fields are skipped here, since those values are already in the
          // path. Every other condition becomes "name=value".
          foreach (var backProp in whereColumns)
          {            
            var whereProp = (ApiFieldInfo)table.GetTable(backProp.Column);

            if (!requestMapping.ContainsKey(whereProp))
            {
              if (table.Name == "ListMembers" && whereProp.Name == "Id")
              {                
                SupportFilter = true;
                UsesID = true;
              }

              string paramName = whereProp.ApiName;

              // ">=" and "<=" map to "since_" and "before_" prefixes, so "LastChanged >= @d" on
              // api name "last_changed" yields "since_last_changed=". Any other operator,
              // including equality, writes the plain name.
              if (backProp.Operator == BinaryOperation.GreaterThanOrEquals)
                paramName = "since_" + paramName ;
              else if (backProp.Operator == BinaryOperation.LessThanOrEquals)
                paramName = "before_" + paramName;

              mainRequest.Uri.AppendText(UseQueryParameters ? "?" : "&");
              mainRequest.Uri.AppendText(DataUtilities.EscapeDataStringChunked(paramName));
              mainRequest.Uri.AppendText("=");
              if (backProp.Value.Type == SqlNodeType.Parameter)
                mainRequest.Uri.AddPlaceholder(parameters.IndexOf(((SqlParameter)backProp.Value).Name), whereProp, null);
              else
                mainRequest.Uri.AppendValue(((SqlConstant)backProp.Value).Value, whereProp.DbType, whereProp);
              
              UseQueryParameters = false;              
            }                           
          }

          // Read-only tables without a ValueLabel also take SQL LIMIT/OFFSET values. Tables with a
          // ValueLabel, and ListMemberInterests, get only the paging placeholders.
          if (table.IsReadOnly)
          {
            if (String.IsNullOrEmpty(table.ValueLabel))
              AppendLimitParts(mainRequest, sqlSelect.Limit, parameters, UseQueryParameters);
            else
              AppendLimitParts(mainRequest, parameters, UseQueryParameters);
            UseQueryParameters = false;
          }
          else if (table.Name == "ListMemberInterests")
          {
            AppendLimitParts(mainRequest, parameters, UseQueryParameters);
            UseQueryParameters = false;
          }
          else
            mainRequest.SupportLimit = false;

          // Sorting is sent only when ORDER BY has exactly one item, and that item must be a plain
          // column, since it is cast to SqlColumn.
          if (sqlSelect.OrderBy != null && sqlSelect.OrderBy.Count == 1)
          {            
            mainRequest.Uri.AppendText(UseQueryParameters ? "?" : "&");
            mainRequest.Uri.AppendText("sort_field=");
            // The column name is translated to its API name and written as a string value.
            mainRequest.Uri.AppendValue(((ApiFieldInfo)table.GetTable(((SqlColumn)sqlSelect.OrderBy[0].Argument).Name)).ApiName, DbType.String, null);
            mainRequest.Uri.AppendText("&");
            mainRequest.Uri.AppendText("sort_dir=");
            mainRequest.Uri.AppendValue(sqlSelect.OrderBy[0].Ascending ? "asc" : "desc", DbType.String, null);              
          }
        }

        // Campaign content is fetched by a second GET per campaign. Because of the return below,
        // this composite replaces any ValueLabel wrapping.
        if (table.Name == "Campaigns")
        {
          if (sqlSelect.Columns.Any(a => string.Equals(a.Name, "ContentHtml", StringComparison.InvariantCultureIgnoreCase) || string.Equals(a.Name, "ContentText", StringComparison.InvariantCultureIgnoreCase)))
          {
            ApiRequestSettings ContentRequest = new ApiRequestSettings("GET");
            ContentRequest.Object = table.Name;
            ContentRequest.SingleResult = true;
            ContentRequest.Uri.AppendText("campaigns/");
            // "@p_Id" is added as a null parameter, so the content URI "campaigns/{@p_Id}/content"
            // has an index to point at.
            parameters.Add("@p_Id", DbType.String, null);
            ContentRequest.Uri.AddPlaceholder(parameters.IndexOf("@p_Id"), null, null);
            ContentRequest.Uri.AppendText("/content");

            // Joined on "Id". ContentText and ContentHtml are the columns the content request
            // supplies.
            CompositeExpression campaignRequest = new CompositeExpression(mainRequest, ContentRequest);
            campaignRequest.ColumnNames = new string[] { "Id"};
            campaignRequest.Aliases = new string[] { "ContentText", "ContentHtml" };
            campaignRequest.IsNegated = true;
            campaignRequest.IsOuter = true;
            this.request = campaignRequest;            
            return;
          }
        }


        // Tables with a ValueLabel put the lookup chain in front of the main request, joined on
        // the table's DefaultValue column.
        if (!string.IsNullOrEmpty(table.ValueLabel))
        {
          CompositeExpression multiRequest = new CompositeExpression(getRequest, mainRequest);
          multiRequest.ColumnNames = new string[] { table.DefaultValue };
          multiRequest.Aliases = table.Fields.Where(a => a.Name != table.DefaultValue && !indexedKeys.Values.Select(k => k.Key).Any(k => k == a)).Select(a => a.Name).ToArray();          
          multiRequest.IsStrict = UsesID;
          multiRequest.IsOuter = true;
          request = multiRequest;
          return;
        }
        else
          request = mainRequest;
      }

      /// <summary>
      /// Adds the paging placeholders first, then any constant LIMIT and OFFSET as ":customlimit"
      /// and ":customoffset". A non-constant count or offset fails the SqlConstant cast.
      /// </summary>
      private void AppendLimitParts(ApiRequestSettings request, SqlLimit limit, IParameterCollection parameters, bool firstParam = false)
      {               
        AppendLimitParts(request, parameters, firstParam);
        if (limit != null)
        {
          if (limit.Count != null)
            parameters.Add(":customlimit", DbType.Int32, System.Convert.ToInt32(((SqlConstant)limit.Count).Value));                      

          if (limit.Offset != null)
            parameters.Add(":customoffset", DbType.Int32, System.Convert.ToInt32(((SqlConstant)limit.Offset).Value));                      
        }        
      }

      /// <summary>
      /// Adds the request's page and limit parameters as null Int32 values, then appends
      /// "count={limit}&amp;offset={page}". firstParam selects "?" instead of "&amp;".
      /// </summary>
      private void AppendLimitParts(ApiRequestSettings request, IParameterCollection parameters, bool firstParam = false)
      {        
        // Both parameters must exist before the IndexOf calls below resolve them.
        parameters.Add(request.ApiPageParam, DbType.Int32, null);
        parameters.Add(request.ApiLimitParam, DbType.Int32, null);
        if (firstParam)        
          request.Uri.AppendText("?");        
        else
          request.Uri.AppendText("&");

        request.Uri.AppendText("count=");
        request.Uri.AddPlaceholder(parameters.IndexOf(request.ApiLimitParam), null, null);
        request.Uri.AppendText("&");
        request.Uri.AppendText("offset=");
        request.Uri.AddPlaceholder(parameters.IndexOf(request.ApiPageParam), null, null);
      }

      /// <summary>
      /// Checks each type on its own. Exactly one branch runs for Insert, Update or Delete, and
      /// none for anything else.
      /// </summary>
      internal void CompileDmlStatement(SqlDmlStatement sqlDml)
      {
        if (sqlDml.Type == SqlNodeType.Insert)
          CompileInsert(sqlDml);
        if (sqlDml.Type == SqlNodeType.Update)
          CompileUpdate(sqlDml);
        if (sqlDml.Type == SqlNodeType.Delete)
          CompileDelete(sqlDml);        
      }

      /// <summary>
      /// Builds a POST whose path comes from the parent keys and whose JSON body holds the inserted
      /// columns. Campaigns split into a POST of the record and a PUT of its content.
      /// </summary>
      internal void CompileInsert(SqlDmlStatement sqlDml)
      {
        List<KeyValuePair<ApiFieldInfo, SqlNode>> requestParameters = new List<KeyValuePair<ApiFieldInfo, SqlNode>>();        
        ApiFieldInfo prop;
        // Columns and values are paired by position. Every value must be a parameter, because it
        // is cast to SqlParameter.
        for (int i = 0; i < ((SqlUpdateStatementBase)sqlDml).Columns.Count; i++)
        {
          prop = (ApiFieldInfo)table.GetTable(((SqlUpdateStatementBase)sqlDml).Columns[i].Name);
          requestParameters.Add(new KeyValuePair<ApiFieldInfo, SqlNode>(prop, (SqlParameter)((SqlUpdateStatementBase)sqlDml).Values[i]));
        }

        // Foreign keys that have a DefaultValue and were not supplied are prepended as constants
        // holding that default.
        foreach (ApiFieldInfo prop2 in table.Fields)
        {
          if (prop2.IsForeignKey && !string.IsNullOrEmpty(prop2.DefaultValue))
          {
            if (!requestParameters.Any(a => a.Key == prop2))
              requestParameters.Insert(0, new KeyValuePair<ApiFieldInfo, SqlNode>(prop2, new SqlConstant(prop2.DefaultValue)));
          }
        }

        // StaticSegments always sends an extra "static_segment" field holding an empty JSON
        // object. Being a constant, it sorts ahead of parameters when the body is written.
        if (table.Name == "StaticSegments")
        {
          prop = new ApiFieldInfo();
          prop.Name = "static_segment";
          prop.ApiName = "static_segment";
          prop.DbType = DbType.String;
          prop.Ordinal = 9;
          prop.Table = (ISchemaProvider)table;
          requestParameters.Insert(0, new KeyValuePair<ApiFieldInfo, SqlNode>(prop, new SqlConstant(new JObject())));
        }

        // Default request. The campaigns case below replaces it.
        ApiRequestSettings campaginRequest = new ApiRequestSettings("POST");
        request = campaginRequest;

        switch (table.Name.ToLowerInvariant())         
        {
          case "campaigns":
            List<ApiRequestSettings> campaignRequestes = new List<ApiRequestSettings>();
            // A record POST is built only if some non-key, non-content column is present. A
            // content PUT is built only if ContentText or ContentHtml is present.
            if (requestParameters.Exists(a => a.Key.IsPrimaryKey == false && a.Key.Name != "ContentText" && a.Key.Name != "ContentHtml"))
            {
              var mainRequest = new ApiRequestSettings("POST");
              mainRequest.Uri.AppendText("campaigns");
              AppendGroupedValues(mainRequest, requestParameters.Where(a => a.Key.Name != "ContentText" && a.Key.Name != "ContentHtml"), parameters, false);              
              campaignRequestes.Add(mainRequest);
            }
            if (requestParameters.Exists(a => a.Key.Name == "ContentText" || a.Key.Name == "ContentHtml"))
            {
              var contentRequest = new ApiRequestSettings("PUT");
              contentRequest.Uri.AppendText("campaigns/");               
              // The content URI uses "@p_Id" as a placeholder, whose value is not among the
              // inserted columns.
              parameters.Add("@p_Id", DbType.String, null);
              contentRequest.Uri.AddPlaceholder(parameters.IndexOf("@p_Id"), null, null);
              contentRequest.Uri.AppendText("/content");
              AppendGroupedValues(contentRequest, requestParameters.Where(a => a.Key.Name == "ContentText" || a.Key.Name == "ContentHtml"), parameters, true);              
              campaignRequestes.Add(contentRequest);              
            }
            // A single request is used as it is. Two requests are combined on "Id", record first
            // and content second.
            if (campaignRequestes.Count == 1)
              request = request = campaignRequestes.First();
            else
            {
              CompositeExpression multiRequest = new CompositeExpression(campaignRequestes[0], campaignRequestes[1]);
              multiRequest.ColumnNames = new string[] {"Id" };              
              this.request = multiRequest;
            }
            break;
          default:

            // Each mapped field contributes "<parentApi>/{value}/" to the path. Its value must be
            // a parameter of the insert.
            Dictionary<ApiFieldInfo, ApiTableInfo> requestMapping = table.BuildFieldMap();
            foreach (var pairMappings in requestMapping)
            {
              var conditionProp = requestParameters.FirstOrDefault(a => a.Key == pairMappings.Key);
              campaginRequest.Uri.AppendText(pairMappings.Value.TableApiName);
              campaginRequest.Uri.AppendText("/");
              campaginRequest.Uri.AddPlaceholder(parameters.IndexOf(((SqlParameter)conditionProp.Value).Name), conditionProp.Key, null);                
              campaginRequest.Uri.AppendText("/");
            }

            campaginRequest.Uri.AppendText(table.TableApiName);

            // The body leaves out primary keys and mapped fields, since those appear in the path
            // or are assigned by the service.
            AppendGroupedValues(campaginRequest, requestParameters.Where(a => !a.Key.IsPrimaryKey && !requestMapping.Any(k => k.Key == a.Key)), parameters, false);
            break;
        }          
      } 

      /// <summary>
      /// Builds a PATCH to "&lt;parents&gt;/&lt;table&gt;/{key}" with the changed columns as JSON.
      /// Campaigns split into a record PATCH and a content PUT.
      /// </summary>
      internal void CompileUpdate(SqlDmlStatement sqlDml)
      {
        List<KeyValuePair<ApiFieldInfo, SqlNode>> requestParameters = new List<KeyValuePair<ApiFieldInfo, SqlNode>>();        
        ApiFieldInfo prop;
        for (int i = 0; i < ((SqlUpdateStatementBase)sqlDml).Columns.Count; i++)
        {
          prop = (ApiFieldInfo)table.GetTable(((SqlUpdateStatementBase)sqlDml).Columns[i].Name);
          requestParameters.Add(new KeyValuePair<ApiFieldInfo, SqlNode>(prop, (SqlParameter)((SqlUpdateStatementBase)sqlDml).Values[i]));
        }

        // Where is not checked for null before recursing, so an UPDATE must have a WHERE clause.
        CollectConditions(((SqlUpdate)sqlDml).Where);

        // WHERE values become request values unless SET already assigns the same column. This is
        // how the record key reaches the list below.
        foreach (var whereParameter in whereColumns.Where(a => a.Value.Type == SqlNodeType.Parameter || a.Value.Type == SqlNodeType.Constant))
        {
          ApiFieldInfo whereProp = (ApiFieldInfo)table.GetTable(whereParameter.Column);
          if (!requestParameters.Any(a => a.Key == whereProp))
            requestParameters.Add(new KeyValuePair<ApiFieldInfo, SqlNode>(whereProp, whereParameter.Value));            
        }          

        // The key is EmailHash for ListMembers and StaticSegmentMembers, and the first primary key
        // otherwise. First throws when no such value is present. The key must be a parameter,
        // since its name is looked up.
        KeyValuePair<ApiFieldInfo, SqlNode> whereReqKeyWalue;
        if (table.Name == "ListMembers" || table.Name == "StaticSegmentMembers")        
          whereReqKeyWalue = requestParameters.First(a => a.Key.Name == "EmailHash");        
        else        
          whereReqKeyWalue = requestParameters.First(a => a.Key.IsPrimaryKey);        
        
        ApiRequestSettings campaginRequest = new ApiRequestSettings("PATCH");
        request = campaginRequest;

        switch (table.Name.ToLowerInvariant())
        {
          case "campaigns":
            List<ApiRequestSettings> campaignRequestes = new List<ApiRequestSettings>();
            // The record PATCH body leaves out primary keys and content columns. Content goes in
            // the PUT below, addressed by the same key.
            if (requestParameters.Exists(a => a.Key.IsPrimaryKey == false && a.Key.Name != "ContentText" && a.Key.Name != "ContentHtml"))
            {
              var mainRequest = new ApiRequestSettings("PATCH");
              mainRequest.Uri.AppendText("campaigns/");
              mainRequest.Uri.AddPlaceholder(parameters.IndexOf(((SqlParameter)whereReqKeyWalue.Value).Name), whereReqKeyWalue.Key, null);              
              AppendGroupedValues(mainRequest, requestParameters.Where(a => a.Key.IsPrimaryKey == false && a.Key.Name != "ContentText" && a.Key.Name != "ContentHtml"), parameters, false);              
              campaignRequestes.Add(mainRequest);
            }
            if (requestParameters.Exists(a => a.Key.Name == "ContentText" || a.Key.Name == "ContentHtml"))
            {
              var contentRequest = new ApiRequestSettings("PUT");
              contentRequest.Uri.AppendText("campaigns/");
              contentRequest.Uri.AddPlaceholder(parameters.IndexOf(((SqlParameter)whereReqKeyWalue.Value).Name), whereReqKeyWalue.Key, null);
              contentRequest.Uri.AppendText("/content");
              AppendGroupedValues(contentRequest, requestParameters.Where(a => a.Key.Name == "ContentText" || a.Key.Name == "ContentHtml"), parameters, true);              
              campaignRequestes.Add(contentRequest);
            }
            // Two requests are combined without join columns, unlike the insert case.
            if (campaignRequestes.Count == 1)
              request = campaignRequestes.First();
            else
              this.request = new CompositeExpression(campaignRequestes[0], campaignRequestes[1]);            
            break;
          default:

            // Same parent-path construction as in CompileInsert. Each mapped field needs a
            // parameter value from SET or WHERE.
            Dictionary<ApiFieldInfo, ApiTableInfo> requestMapping = table.BuildFieldMap();
            foreach (var pairMappings in requestMapping)
            {
              var conditionProp = requestParameters.FirstOrDefault(a => a.Key == pairMappings.Key);
              campaginRequest.Uri.AppendText(pairMappings.Value.TableApiName);
              campaginRequest.Uri.AppendText("/");
              campaginRequest.Uri.AddPlaceholder(parameters.IndexOf(((SqlParameter)conditionProp.Value).Name), conditionProp.Key, null);
              campaginRequest.Uri.AppendText("/");
            }

            campaginRequest.Uri.AppendText(table.TableApiName);
            campaginRequest.Uri.AppendText("/");
            campaginRequest.Uri.AddPlaceholder(parameters.IndexOf(((SqlParameter)whereReqKeyWalue.Value).Name), whereReqKeyWalue.Key, null);

            // The body leaves out primary keys, mapped fields and, for ListMembers, EmailHash,
            // since that value is already in the path.
            AppendGroupedValues(campaginRequest, requestParameters.Where(a => !a.Key.IsPrimaryKey && (table.Name != "ListMembers" || a.Key.Name != "EmailHash") && !requestMapping.Any(k => k.Key == a.Key)), parameters, true);
            break;
        }        
      }

      /// <summary>
      /// Builds a DELETE to "&lt;parents&gt;/&lt;table&gt;/{key}" entirely from WHERE parameters.
      /// No body is written.
      /// </summary>
      internal void CompileDelete(SqlDmlStatement sqlDml)
      {
        CollectConditions(((SqlDelete)sqlDml).Where);
        // Pairs each condition's field with the parameter name that supplied it.
        List<KeyValuePair<ApiFieldInfo, string>> requestParameters = new List<KeyValuePair<ApiFieldInfo, string>>();
        // Every delete condition must be a parameter; its name is later turned into an index
        // through IndexOf.
        foreach(var wherePorp in whereColumns)
          requestParameters.Add(new KeyValuePair<ApiFieldInfo, string>((ApiFieldInfo)table.GetTable(wherePorp.Column), ((SqlParameter)wherePorp.Value).Name));
  
        // The key is chosen by the same rule as in CompileUpdate, and First throws when no
        // condition on the key field exists.
        KeyValuePair<ApiFieldInfo, string> whereReqKeyValue;
        
        if (table.Name == "ListMembers" || table.Name == "StaticSegmentMembers")        
          whereReqKeyValue = requestParameters.First(a => a.Key.Name == "EmailHash");        
        else        
          whereReqKeyValue = requestParameters.First(a => a.Key.IsPrimaryKey);        
        
        ApiRequestSettings campaginRequest = new ApiRequestSettings("DELETE");
        // Each mapped field needs a matching condition, since its parameter name becomes a path
        // placeholder.
        foreach(var backProp in table.BuildFieldMap())
        {
          var reqParam = requestParameters.FirstOrDefault(a => a.Key == backProp.Key);
          campaginRequest.Uri.AppendText(backProp.Value.TableApiName);
          campaginRequest.Uri.AppendText("/");
          campaginRequest.Uri.AddPlaceholder(parameters.IndexOf(reqParam.Value), reqParam.Key, null);
          campaginRequest.Uri.AppendText("/");          
        }

        campaginRequest.Uri.AppendText(table.TableApiName);        
        campaginRequest.Uri.AppendText("/");
        campaginRequest.Uri.AddPlaceholder(parameters.IndexOf(whereReqKeyValue.Value), whereReqKeyValue.Key, null);              
        request = campaginRequest;
      }

      /// <summary>
      /// Writes one JSON object. Fields with no ParentFieldName go directly into it. Fields sharing
      /// a ParentFieldName go into a nested object named after that parent. Groups are ordered by
      /// parent name. Within a group, constants come before parameters, then fields follow in
      /// descending Ordinal.
      /// </summary>
      internal static void AppendGroupedValues(JsonPayloadWriter uri, IEnumerable<KeyValuePair<ApiFieldInfo, SqlNode>> requestParameters, IParameterCollection parameters, bool json)
      {
        uri.WriteStartObject();
        foreach (var propPair in requestParameters.GroupBy(a => a.Key.ParentFieldName).OrderBy(a => a.Key))
        {
          JsonPayloadWriter childUri = uri;              
          // A nested group is written to its own writer first and attached with WriteNestedRecord
          // after it has been closed.
          if (!string.IsNullOrEmpty(propPair.Key) && propPair.Count() > 0)
          {
            childUri = new ApiRequestSettings("");
            childUri.WriteStartObject();
          }
          
          foreach (var prop in propPair.OrderBy(a => a.Value is SqlConstant ? 0 : 1).ThenByDescending(a => a.Key.Ordinal))
          {    
            // When json is true, fields with Ordinal 0, 1 or 2 keep the plain field form. Every
            // other field is written as a property name followed by a placeholder.
            bool StringifyMap = json && (prop.Key.Ordinal != 0 && prop.Key.Ordinal != 1 && prop.Key.Ordinal != 2);

            // Foreign-key fields pass their DefaultValue as the placeholder's extra argument.
            // Other fields pass null.
            if (prop.Value is SqlParameter)
            {
              if (StringifyMap)
              {
                childUri.WritePropertyName(prop.Key.ApiName);
                childUri.AddPlaceholder(parameters.IndexOf(((SqlParameter)prop.Value).Name), prop.Key, prop.Key.IsForeignKey ? prop.Key.DefaultValue : null);
              }
              else
                childUri.WriteFieldPlaceholder(parameters.IndexOf(((SqlParameter)prop.Value).Name), prop.Key, prop.Key.ApiName, prop.Key.IsForeignKey ? prop.Key.DefaultValue : null);
            }
            else
            {
              // A non-null constant is written with the field's DbType. A null constant is written
              // as a string only when StringifyMap is set, and skipped otherwise.
              object value = ((SqlConstant)prop.Value).Value;
              if (value != null)
              {
                childUri.WritePropertyName(prop.Key.ApiName);
                childUri.WriteValue(value, prop.Key.DbType, prop.Key);
              }
              else 
              {
                if (StringifyMap)
                {
                  childUri.WritePropertyName(prop.Key.ApiName);
                  childUri.WriteValue(value, DbType.String, null);
                }
              }
            }
          }

          if (!string.IsNullOrEmpty(propPair.Key) && propPair.Count() > 0)
          {
            childUri.WriteEndObject();
            uri.WriteNestedRecord(propPair.Key, childUri, null);
          }            
        }
        uri.WriteEndObject();          
      }

      /// <summary>
      /// Flattens the condition tree. AND and OR nodes are descended on both sides, so the list
      /// does not record which connective joined them. Every other binary node must be "column op
      /// value". Anything else throws InvalidOperationException naming the node type.
      /// </summary>
      internal void CollectConditions(SqlNode condition)
      {
        // Where reads condition.Type, so a null node fails here. CompileSelect checks for null
        // before calling.
        if(Where(condition))
        {          
          CollectConditions(((SqlBinary)condition).Left);
          CollectConditions(((SqlBinary)condition).Right);
        }
        else if (condition.Type == SqlNodeType.Binary)
        {          
          SqlBinary sqlBinary = (SqlBinary)condition;
          // The left side is cast to SqlColumn, so a condition written as "value = column" fails
          // here.
          CollectedCondition sqlWhereColumn = new CollectedCondition(((SqlColumn)sqlBinary.Left).Name, sqlBinary.Operation);
          sqlWhereColumn.Value = sqlBinary.Right;
          whereColumns.Add(sqlWhereColumn);
        }
        else
          throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", condition.Type.ToString()));
      }
      /// <summary>
      /// One flattened comparison: the column name as written in SQL, the operator, and the
      /// right-hand node, which is either a parameter or a constant.
      /// </summary>
      private class CollectedCondition
      {
        private string column;
        private BinaryOperation options;
        private SqlNode value;

        public CollectedCondition() {}

        public CollectedCondition(string column, BinaryOperation options)
        {
          Column = column;
          Operator = options;
        }

        public string Column { get { return column; } set { column = value; } }
        public BinaryOperation Operator { get { return options; } set { options = value; } }
        public SqlNode Value { get { return this.value; } set { this.value = value; } }
      }

      /// <summary>
      /// True only for binary AND or OR nodes, which are the nodes CollectConditions recurses into.
      /// </summary>
      private static bool Where(SqlNode condition)
      {
        if (condition.Type == SqlNodeType.Binary)
          if ((((SqlBinary)condition).Operation == BinaryOperation.And) || (((SqlBinary)condition).Operation == BinaryOperation.Or))
            return true;
        return false;
      }

      /// <summary>
      /// Starts a JSON object holding the single condition value, keyed by the field's Name rather
      /// than its ApiName. A parameter is written as a placeholder, a constant as a literal.
      /// </summary>
      private void AppendRequestBody(JsonPayloadWriter request, CollectedCondition whereColumn)
      {        
        request.WriteStartObject();
        ApiFieldInfo prop = (ApiFieldInfo)table.GetTable(whereColumn.Column);
        
        if (whereColumn.Value.Type == SqlNodeType.Parameter)        
          request.WriteFieldPlaceholder(parameters.IndexOf(((SqlParameter)whereColumn.Value).Name), prop, prop.Name, null);        
        else        
          { request.WritePropertyName(prop.Name); request.WriteValue(((SqlConstant)whereColumn.Value).Value); }
      }

      /// <summary>
      /// Writes a bare placeholder for the parameter whose name is in the pair's value.
      /// </summary>
      private void AppendRequestBody(JsonPayloadWriter uri, KeyValuePair<ApiFieldInfo, string> property)
      {
        uri.AddPlaceholder(parameters.IndexOf(property.Value), property.Key, null);
      }
       
      /// <summary>
      /// Writes the named field as a placeholder bound to the parameter whose name is in the pair's
      /// value.
      /// </summary>
      private void AppendRequestBody(JsonPayloadWriter uri, KeyValuePair<ApiFieldInfo, string> property, string parameterName)
      {        
        uri.WriteFieldPlaceholder(parameters.IndexOf(property.Value), property.Key, parameterName, null);
      }               
    }
  }
}
