/*
 * Turns parsed SQL statements against one mapped MailChimp entity into API request expressions.
 * Each BuildRequest entry point creates a fresh RequestBuilder, runs either the select builder or
 * the DML builder on it, and returns whatever that builder stored as its result. Inside the
 * builder, WHERE conditions are first flattened into a list of filter clauses. A switch on the
 * lower-cased table name then writes a JSON payload or a URI, adding each placeholder's parameter
 * to the shared collection before looking up its index. Tables whose rows hang off a parent list,
 * campaign or conversation become composites that pair a source of parent ids with the per-parent
 * request, and all of them rely on :apikey being registered at the start of the build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data;
using System.Data;
using Devart.Data.Expressions;

namespace Devart.Data.MailChimpV2
{
  static class RequestFactory
  {
    /// <summary>
    /// Builds the request for a SELECT. The builder is new on every call, so its filter list and
    /// result never carry over between statements. The parameter collection, however, is the
    /// caller's and receives every parameter the builder registers.
    /// </summary>
    internal static ExpressionBase BuildRequest(ISchemaProvider entity, SqlSelect select, IParameterCollection context)
    {
      // The builder keeps its own filter list and result, so each call needs a new instance.
      RequestBuilder builder = new RequestBuilder(entity, context);
      builder.BuildSelectRequest(select);
      return builder.Result();
    }

    /// <summary>
    /// Builds the request for an INSERT, UPDATE or DELETE. For any other statement type
    /// BuildDmlRequest builds nothing, and the value returned here is null.
    /// </summary>
    internal static ExpressionBase BuildRequest(ISchemaProvider entity, SqlDmlStatement statement, IParameterCollection context)
    {
      RequestBuilder builder = new RequestBuilder(entity, context);
      builder.BuildDmlRequest(statement);
      return builder.Result();
    }

    /// <summary>
    /// A single-use builder. The constructor sets the entity and the parameter collection, one
    /// Build method fills result, and Result hands it back. A second Build on the same instance
    /// would keep appending to the same filters list.
    /// </summary>
    private sealed class RequestBuilder
    {
      /// <summary>
      /// Holds the finished request or composite. It stays null until a Build method stores
      /// something.
      /// </summary>
      private ExpressionBase result;
      /// <summary>
      /// The parameter collection shared with the caller. Placeholders refer to its entries by
      /// index, so every name is added before IndexOf is asked for it.
      /// </summary>
      private IParameterCollection context;
      /// <summary>
      /// The mapped entity being queried. Its Name picks the switch case, and GetTable turns SQL
      /// column names into MailChimpField metadata that carries ApiName, DbType and parent names.
      /// </summary>
      private EntityDefinition table;
      /// <summary>
      /// Flattened WHERE comparisons in the order AddFilterClauses met them. The FirstOrDefault
      /// lookups below pick the earliest clause on a column when one appears more than once.
      /// </summary>
      private List<FilterClause> filters;

      /// <summary>
      /// Returns null until one of the Build methods has run.
      /// </summary>
      internal ExpressionBase Result()
      {
        return this.result;
      }

      internal RequestBuilder(ISchemaProvider entity, IParameterCollection context)
      {
        // The cast through object compiles for any ISchemaProvider, but it throws
        // InvalidCastException at run time unless entity really is an EntityDefinition.
        this.table = (EntityDefinition) (object) entity;
        this.context = context;
        // Starts empty, so a statement without WHERE leaves every filter lookup returning null.
        this.filters = new List<FilterClause>();
      }

      /// <summary>
      /// Fills result with the read request for the current table. Filters are gathered before
      /// anything is written, because several cases choose their endpoint shape, keys and defaults
      /// from them. A table name that no case matches ends in NotSupportedException.
      /// </summary>
      internal void BuildSelectRequest(SqlSelect select)
      {
        // A missing WHERE leaves filters empty. The cases read that as no restriction and fall
        // back to defaults, such as both folder types or the full paged list of lists.
        if (select.Where != null)
          this.AddFilterClauses(select.Where);
        // Registered first so that every request built below can find :apikey by index. That
        // includes the ones created by BuildListsRequest and the nested campaign and conversation
        // sources.
        this.context.Add(":apikey", DbType.String, (object) null);
        // The root JSON object opened here stays open across the switch. Each case that keeps this
        // request closes it; the cases that replace or ignore it build their own.
        ApiRequestConfig request = new ApiRequestConfig();
        request.WriteStartObject();
        request.WritePropertyName("apikey");
        // The key is written as a placeholder bound to the context entry rather than as a literal
        // value.
        request.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
        // Lower-casing makes the match independent of how the table name is cased in the schema;
        // the exception in the default branch still shows the original name.
        switch (this.table.Name.ToLowerInvariant())
        {
          case "lists":
            request.MethodUrl = "lists/list";
            // Example: WHERE <column with ApiName name> = 'News' AND <column with ApiName
            // date_created> >= @d writes filters {"list_name": 'News', "created_after": <@d>,
            // "exact": true}.
            if (this.filters.Count > 0)
            {
              request.WritePropertyName("filters");
              request.WriteStartObject();
              foreach (FilterClause filter in this.filters)
              {
                // Column ApiNames differ from the filter keys this endpoint takes, so the chain
                // below renames them. Any name not listed passes through unchanged.
                string apiName = ((MailChimpField) this.table.GetTable(filter.Column)).ApiName;
                if (apiName == "id")
                  apiName = "list_id";
                else if (apiName == "name")
                  apiName = "list_name";
                else if (apiName == "default_from_name")
                  apiName = "from_name";
                else if (apiName == "default_from_email")
                  apiName = "from_email";
                else if (apiName == "default_subject")
                  apiName = "from_subject";
                else if (apiName == "date_created")
                {
                  // The date column maps to a range key only for >= or <=. With any other operator
                  // the key stays date_created; the operator itself is never sent.
                  if (filter.Operator == BinaryOperation.GreaterThanOrEquals)
                    apiName = "created_after";
                  else if (filter.Operator == BinaryOperation.LessThanOrEquals)
                    apiName = "created_before";
                }
                // The property name must be written before WriteFilterValue, which only writes the
                // value.
                request.WritePropertyName(apiName);
                // Writes a placeholder when the clause holds a parameter and the constant itself
                // otherwise.
                this.WriteFilterValue((JsonPayloadWriter) request, filter);
              }
              // exact is set to true after the caller's keys, and only when at least one filter
              // was written.
              request.WritePropertyName("exact");
              request.WriteValue((object) true, DbType.Boolean, null);
              // Closes the filters object before the sort and paging keys, which belong to the
              // root.
              request.WriteEndObject();
            }
            // A sort is emitted only for exactly one ORDER BY item. Lists use the key sort_field.
            this.AddOrderBy(request, select.OrderBy, "sort_field");
            // AddLimit also writes start and limit placeholders, so the paging keys follow the
            // sort keys in the root object. It uses whatever page and limit names this request
            // carries, since none are set for lists.
            this.AddLimit(request, select.Limit);
            // Closes the root object opened before the switch.
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          case "files":
          case "images":
            // Files and images share one endpoint and differ only in the type value.
            request.MethodUrl = "gallery/list";
            // Unlike lists, the gallery endpoint takes its type, paging and sort keys inside a
            // nested opts object, and its sort key is sort_by.
            request.WritePropertyName("opts");
            request.WriteStartObject();
            request.WritePropertyName("type");
            // Example: table Images sends type "images", the lower-cased table name itself.
            request.WriteValue((object) this.table.Name.ToLowerInvariant(), DbType.String, null);
            this.AddLimit(request, select.Limit);
            // Here paging comes before the sort keys, the reverse of the lists case.
            this.AddOrderBy(request, select.OrderBy, "sort_by");
            // Two closes are needed: the first ends opts and the second ends the root object.
            request.WriteEndObject();
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          // Folders are read per folder type. The request carries a type placeholder, and a
          // RowBuffer supplies the type values to bind.
          case "folders":
            // Registered before the IndexOf lookup below.
            this.context.Add("@p_Type", DbType.String, (object) null);
            request.MethodUrl = "folders/list";
            request.WritePropertyName("type");
            // The Type rows hand out the enum's names; the column turns them back into the service's values.
            request.AddPlaceholder(this.context.IndexOf("@p_type"), this.table.GetTable("Type"), null);
            // The folder request holds only apikey and type, so it is closed right after the type
            // placeholder.
            request.WriteEndObject();
            // A filter on the Type column narrows the source to that one value. Without one, the
            // buffer gets two rows: campaign, then template.
            FilterClause folderTypeFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "Type"));
            RowBuffer folderTypeSource = new RowBuffer();
            if (folderTypeFilter != null)
              this.SetFilterValue(folderTypeSource, folderTypeFilter);
            else
            {
              // The value is stored under the Type field's Name, the same column the composite
              // names below.
              ColumnMetadata folderTypeField = (MailChimpField) this.table.GetTable("Type");
              folderTypeSource.NewRow2();
              folderTypeSource.SetValue(folderTypeField.Name, (object) "campaign");
              folderTypeSource.NewRow2();
              folderTypeSource.SetValue(folderTypeField.Name, (object) "template");
            }
            // The type source is the first operand and the request the second. ColumnNames names
            // Type, and Aliases lists every other field of the table.
            CompositeExpression folders = new CompositeExpression((ExpressionBase) folderTypeSource, (ExpressionBase) request);
            folders.ColumnNames = (new string[1]
            {
              "Type"
            });
            // Aliases are computed from the table's fields, so new fields on the entity show up
            // here without a change to this code.
            folders.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "Type")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            this.result = (ExpressionBase) folders;
            break;
          case "campaigns":
            // Campaign filters follow the lists pattern with different key names.
            request.MethodUrl = "campaigns/list";
            if (this.filters.Count > 0)
            {
              request.WritePropertyName("filters");
              request.WriteStartObject();
              foreach (FilterClause filter in this.filters)
              {
                // Example: an id column becomes campaign_id, and send_time >= @a becomes
                // sendtime_start while send_time <= @b becomes sendtime_end.
                string apiName = ((MailChimpField) this.table.GetTable(filter.Column)).ApiName;
                if (apiName == "id")
                  apiName = "campaign_id";
                // Not an else-if, but harmless: after the id rename the name can no longer equal
                // send_time.
                if (apiName == "send_time")
                {
                  if (filter.Operator == BinaryOperation.GreaterThanOrEquals)
                    apiName = "sendtime_start";
                  else if (filter.Operator == BinaryOperation.LessThanOrEquals)
                    apiName = "sendtime_end";
                }
                // As in lists, only the key is chosen here; the operator is not sent.
                request.WritePropertyName(apiName);
                this.WriteFilterValue((JsonPayloadWriter) request, filter);
              }
              // exact is written only when filters exist, as in the lists case.
              request.WritePropertyName("exact");
              request.WriteValue((object) true, DbType.Boolean, null);
              request.WriteEndObject();
            }
            // For campaigns, paging keys come before the sort keys.
            this.AddLimit(request, select.Limit);
            this.AddOrderBy(request, select.OrderBy, "sort_field");
            request.WriteEndObject();
            // Content columns need a second endpoint, so the extra request is built only when the
            // SELECT list names ContentHtml or ContentText, compared case-insensitively.
            if (select.Columns.Any<SqlColumn>((Func<SqlColumn, bool>) (selected => string.Equals(selected.Name, "ContentHtml", StringComparison.InvariantCultureIgnoreCase) || string.Equals(selected.Name, "ContentText", StringComparison.InvariantCultureIgnoreCase))))
            {
              ApiRequestConfig contentRequest = new ApiRequestConfig();
              // The content request is built from scratch and reuses the :apikey already
              // registered above.
              contentRequest.MethodUrl = "campaigns/content";
              contentRequest.WriteStartObject();
              contentRequest.WritePropertyName("apikey");
              contentRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              // The content request takes the campaign id through @p_id, which is registered here
              // before its index is read.
              this.context.Add("@p_id", DbType.String, (object) null);
              contentRequest.WritePropertyName("cid");
              contentRequest.AddPlaceholder(this.context.IndexOf("@p_id"), null, null);
              contentRequest.WriteEndObject();
              // The campaign list request is the first operand and the content request the second.
              // ColumnNames names Id, and Aliases names the two content columns.
              CompositeExpression campaigns = new CompositeExpression((ExpressionBase) request, (ExpressionBase) contentRequest);
              campaigns.ColumnNames = (new string[1]
              {
                "Id"
              });
              campaigns.Aliases = (new string[2]
              {
                "ContentText",
                "ContentHtml"
              });
              // The content composite sets both IsNegated and IsOuter; the templates Html case
              // below does the same.
              campaigns.IsNegated = (true);
              campaigns.IsOuter = (true);
              this.result = (ExpressionBase) campaigns;
              // break leaves the switch, so the plain request assigned below is used only when no
              // content column was selected.
              break;
            }
            this.result = (ExpressionBase) request;
            break;
          case "abtestingcampaigns":
            // This table uses the newer API. The request begun above is replaced, parameters go
            // into the Uri query string instead of a JSON body, and no apikey placeholder is
            // written into it.
            request = new ApiRequestConfig();
            request.MethodUrl = "ABTestingCampaigns";
            request.RetrieveResultName = "campaigns";
            request.IsAPIv3 = true;
            // The query string already starts with ?type=variate. That is why every later
            // parameter begins with & and why AddUriLimit is told this is not the first parameter.
            request.Uri.AppendText("campaigns?type=variate");
            if (this.filters.Count > 0)
            {
              foreach (FilterClause filter in this.filters)
              {
                // Only send_time and create_time get renamed here; any other column is appended
                // under its ApiName.
                string apiName = ((MailChimpField) this.table.GetTable(filter.Column)).ApiName;
                // Example: send_time >= @s and create_time <= @c append
                // &since_send_time=<@s>&before_create_time=<@c>.
                if (apiName == "send_time")
                {
                  if (filter.Operator == BinaryOperation.GreaterThanOrEquals)
                    apiName = "since_send_time";
                  else if (filter.Operator == BinaryOperation.LessThanOrEquals)
                    apiName = "before_send_time";
                }
                if (apiName == "create_time")
                {
                  if (filter.Operator == BinaryOperation.GreaterThanOrEquals)
                    apiName = "since_create_time";
                  else if (filter.Operator == BinaryOperation.LessThanOrEquals)
                    apiName = "before_create_time";
                }
                // Each filter appends &name=value.
                request.Uri.AppendText("&");
                request.Uri.AppendText(apiName);
                request.Uri.AppendText("=");
                // The field metadata goes with the value in both branches.
                ColumnMetadata filterField = (MailChimpField) this.table.GetTable(filter.Column);
                // A parameter becomes a Uri placeholder bound to its context index. A constant is
                // appended with the field's DbType.
                if (filter.Value.Type == SqlNodeType.Parameter)
                  request.Uri.AddPlaceholder(this.context.IndexOf(((SqlParameter) filter.Value).Name), filterField, (object) null);
                else
                  request.Uri.AppendValue(((SqlConstant) filter.Value).Value, filterField.DbType, filterField);
              }
            }
            // The Uri becomes campaigns?type=variate&<filters>&count=<limit>&offset=<page>, and
            // the sort parameters follow.
            this.AddUriLimit(request, select.Limit, false);
            // As in AddOrderBy, sorting is sent only for exactly one ORDER BY item; here
            // sort_field and sort_dir go into the query string.
            if (select.OrderBy != null && select.OrderBy.Count == 1)
            {
              request.Uri.AppendText("&");
              request.Uri.AppendText("sort_field=");
              // The ORDER BY argument is cast to SqlColumn, so ordering must name a plain column
              // of the table.
              request.Uri.AppendValue((object) ((MailChimpField) this.table.GetTable(((SqlColumn) select.OrderBy[0].Argument).Name)).ApiName, DbType.String, null);
              request.Uri.AppendText("&");
              // Example: ORDER BY a column DESC appends &sort_dir=desc after its sort_field.
              request.Uri.AppendText("sort_dir=");
              request.Uri.AppendValue((object) (select.OrderBy[0].Ascending ? "asc" : "desc"), DbType.String, null);
            }
            this.result = (ExpressionBase) request;
            break;
          case "templates":
            request.MethodUrl = "templates/list";
            // types is an object of three flags, user, gallery and base, chosen from the Type
            // filter.
            request.WritePropertyName("types");
            request.WriteStartObject();
            // Only the first clause on Type decides the flags.
            FilterClause templateTypeFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "Type"));
            if (templateTypeFilter != null)
            {
              string templateType;
              // A parameter's value is read now, at build time, from the context. If that value is
              // not a string, the as-cast yields null and the final user branch is taken.
              if (templateTypeFilter.Value.Type == SqlNodeType.Parameter)
                templateType = this.context[((SqlParameter) templateTypeFilter.Value).Name].Value as string;
              else
                templateType = ((SqlConstant) templateTypeFilter.Value).Value.ToString();
              // Example: Type = 'Base' in any casing sets base true and user and gallery false.
              // 'gallery' sets gallery true and user false. Any other value sets user true and
              // gallery false.
              if (string.Equals(templateType, "base", StringComparison.InvariantCultureIgnoreCase))
              {
                request.WritePropertyName("base");
                request.WriteValue((object) true, DbType.Boolean, null);
                request.WritePropertyName("user");
                request.WriteValue((object) false, DbType.Boolean, null);
                request.WritePropertyName("gallery");
                request.WriteValue((object) false, DbType.Boolean, null);
              }
              else if (string.Equals(templateType, "gallery", StringComparison.InvariantCultureIgnoreCase))
              {
                request.WritePropertyName("gallery");
                request.WriteValue((object) true, DbType.Boolean, null);
                request.WritePropertyName("user");
                request.WriteValue((object) false, DbType.Boolean, null);
              }
              else
              {
                // Reached for any value that is neither base nor gallery, including null.
                request.WritePropertyName("user");
                request.WriteValue((object) true, DbType.Boolean, null);
                request.WritePropertyName("gallery");
                request.WriteValue((object) false, DbType.Boolean, null);
              }
            }
            else
            {
              // Without a Type filter all three flags are true.
              request.WritePropertyName("user");
              request.WriteValue((object) true, DbType.Boolean, null);
              request.WritePropertyName("gallery");
              request.WriteValue((object) true, DbType.Boolean, null);
              request.WritePropertyName("base");
              request.WriteValue((object) true, DbType.Boolean, null);
            }
            request.WriteEndObject();
            // filters always asks for inactive and drag-and-drop templates.
            request.WritePropertyName("filters");
            request.WriteStartObject();
            request.WritePropertyName("include_inactive");
            request.WriteValue((object) true, DbType.Boolean, null);
            request.WritePropertyName("include_drag_and_drop");
            request.WriteValue((object) true, DbType.Boolean, null);
            // Every WHERE clause is then copied under its ApiName, including the Type clause
            // already used for the flags.
            foreach (FilterClause filter in this.filters)
            {
              string apiName = ((MailChimpField) this.table.GetTable(filter.Column)).ApiName;
              request.WritePropertyName(apiName);
              this.WriteFilterValue((JsonPayloadWriter) request, filter);
            }
            request.WriteEndObject();
            request.WriteEndObject();
            // The Html column needs the templates/info endpoint, keyed on each template's Id, in
            // the same way as the campaign content case.
            if (select.Columns.Any<SqlColumn>((Func<SqlColumn, bool>) (selected => string.Equals(selected.Name, "Html", StringComparison.InvariantCultureIgnoreCase))))
            {
              // Built from scratch with the already registered :apikey and a template_id bound to
              // @p_id.
              ApiRequestConfig infoRequest = new ApiRequestConfig();
              infoRequest.MethodUrl = "templates/info";
              infoRequest.WriteStartObject();
              infoRequest.WritePropertyName("apikey");
              infoRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              this.context.Add("@p_id", DbType.String, (object) null);
              infoRequest.WritePropertyName("template_id");
              infoRequest.AddPlaceholder(this.context.IndexOf("@p_id"), null, null);
              infoRequest.WriteEndObject();
              CompositeExpression templates = new CompositeExpression((ExpressionBase) request, (ExpressionBase) infoRequest);
              templates.ColumnNames = (new string[1]
              {
                "Id"
              });
              templates.Aliases = (new string[1]
              {
                "Html"
              });
              // The same IsNegated and IsOuter settings as the campaign content composite.
              templates.IsNegated = (true);
              templates.IsOuter = (true);
              this.result = (ExpressionBase) templates;
              break;
            }
            this.result = (ExpressionBase) request;
            break;
          case "listmembers":
            // Member calls need a list id. The source is either a one-row buffer from a ListId
            // filter or a paged lists/list request from BuildListsRequest.
            FilterClause memberListFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListId"));
            ExpressionBase memberListSource;
            if (memberListFilter != null)
            {
              // The buffer holds one row with the ListId value, or a placeholder for it.
              RowBuffer listIdRequest = new RowBuffer();
              this.SetFilterValue(listIdRequest, memberListFilter);
              memberListSource = (ExpressionBase) listIdRequest;
            }
            else
              memberListSource = (ExpressionBase) this.BuildListsRequest();
            // Created with only the source. Member requests are added to Operands below, one or
            // several depending on the filters.
            CompositeExpression members = new CompositeExpression(memberListSource);
            members.ColumnNames = (new string[1]
            {
              "ListId"
            });
            // Aliases are every field except ListId.
            members.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "ListId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            // Each member request binds its id to @p_ListId, registered once here before either
            // branch.
            this.context.Add("@p_ListId", DbType.String, (object) null);
            FilterClause memberIdFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "Id"));
            FilterClause memberEmailFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "Email"));
            // An Id or Email filter switches to a single lists/member-info lookup. Id wins when
            // both are present.
            if (memberIdFilter != null || memberEmailFilter != null)
            {
              // The unused request started before the switch is not closed here, because this case
              // builds its own requests.
              ApiRequestConfig memberInfoRequest = new ApiRequestConfig();
              memberInfoRequest.WriteStartObject();
              memberInfoRequest.WritePropertyName("apikey");
              memberInfoRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              memberInfoRequest.MethodUrl = "lists/member-info";
              // id here is the list id from @p_ListId; the member key is written inside the emails
              // array below.
              memberInfoRequest.WritePropertyName("id");
              memberInfoRequest.AddPlaceholder(this.context.IndexOf("@p_ListId"), null, null);
              memberInfoRequest.WritePropertyName("emails");
              // emails is an array holding one object with either leid or email.
              memberInfoRequest.WriteStartArray();
              memberInfoRequest.WriteStartObject();
              if (memberIdFilter != null)
              {
                memberInfoRequest.WritePropertyName("leid");
                this.WriteFilterValue((JsonPayloadWriter) memberInfoRequest, memberIdFilter);
              }
              else
              {
                memberInfoRequest.WritePropertyName("email");
                this.WriteFilterValue((JsonPayloadWriter) memberInfoRequest, memberEmailFilter);
              }
              memberInfoRequest.WriteEndObject();
              memberInfoRequest.WriteEndArray();
              memberInfoRequest.WriteEndObject();
              members.Operands.Add((ExpressionBase) memberInfoRequest);
              // IsStrict is set only for the Id lookup; an Email lookup leaves it false.
              members.IsStrict = (memberIdFilter != null);
              members.IsOuter = (true);
            }
            else
            {
              // Without a key lookup, members are read per status. Example: with no Status filter,
              // three requests are added with paging names :subscribed_members_limit and
              // :subscribed_members_page, then the unsubscribed and the cleaned variants.
              FilterClause memberStatusFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "Status"));
              foreach (string status in new string[3]{ "subscribed", "unsubscribed", "cleaned" })
              {
                // Each status gets its own request object, so none of the three share a JSON
                // writer.
                ApiRequestConfig membersRequest = new ApiRequestConfig();
                membersRequest.WriteStartObject();
                membersRequest.WritePropertyName("apikey");
                membersRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
                membersRequest.MethodUrl = "lists/members";
                membersRequest.WritePropertyName("id");
                membersRequest.AddPlaceholder(this.context.IndexOf("@p_ListId"), null, null);
                // With a Status filter its value replaces the loop status. The break below stops
                // after the first pass, so only one request is added, and it carries the
                // subscribed paging names.
                if (memberStatusFilter != null)
                {
                  membersRequest.WritePropertyName("status");
                  this.WriteFilterValue((JsonPayloadWriter) membersRequest, memberStatusFilter);
                }
                else
                {
                  membersRequest.WritePropertyName("status");
                  membersRequest.WriteValue((object) status, DbType.String, null);
                }
                membersRequest.WritePropertyName("opts");
                membersRequest.WriteStartObject();
                // Per-status names keep the three requests' start and limit parameters apart in
                // the shared context. They must be set before AddPaging reads them.
                membersRequest.ApiLimitParam = string.Format(":{0}_members_limit", (object) status);
                membersRequest.ApiPageParam = string.Format(":{0}_members_page", (object) status);
                // Paging is written inside opts.
                this.AddPaging(membersRequest);
                membersRequest.WriteEndObject();
                membersRequest.WriteEndObject();
                members.Operands.Add((ExpressionBase) membersRequest);
                // This break ends the foreach, not the switch.
                if (memberStatusFilter != null)
                  break;
              }
            }
            this.result = (ExpressionBase) members;
            break;
          case "listmergefields":
            // Merge fields follow the list-child pattern: a ListId source and a request whose id
            // is bound to @p_ListId.
            FilterClause mergeFieldsListFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListId"));
            ExpressionBase mergeFieldsSource;
            if (mergeFieldsListFilter != null)
            {
              RowBuffer listIdRequest = new RowBuffer();
              this.SetFilterValue(listIdRequest, mergeFieldsListFilter);
              mergeFieldsSource = (ExpressionBase) listIdRequest;
            }
            else
              mergeFieldsSource = (ExpressionBase) this.BuildListsRequest();
            // The request begun before the switch is reused here, so it already holds apikey.
            request.MethodUrl = "lists/merge-vars";
            request.WritePropertyName("id");
            this.context.Add("@p_ListId", DbType.String, (object) null);
            // Unlike the sibling cases, this id placeholder carries the ListId field metadata.
            request.AddPlaceholder(this.context.IndexOf("@p_ListId"), this.table.GetTable("ListId"), (object) null);
            request.WriteEndObject();
            // The ListId source is the first operand and the merge-vars request the second.
            CompositeExpression mergeFields = new CompositeExpression(mergeFieldsSource, (ExpressionBase) request);
            mergeFields.ColumnNames = (new string[1]
            {
              "ListId"
            });
            mergeFields.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "ListId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            this.result = (ExpressionBase) mergeFields;
            break;
          case "savedsegments":
            // Saved segments follow the same pattern, with the segment type fixed to saved.
            FilterClause savedSegmentsListFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListId"));
            ExpressionBase savedSegmentsSource;
            if (savedSegmentsListFilter != null)
            {
              RowBuffer listIdRequest = new RowBuffer();
              this.SetFilterValue(listIdRequest, savedSegmentsListFilter);
              savedSegmentsSource = (ExpressionBase) listIdRequest;
            }
            else
              savedSegmentsSource = (ExpressionBase) this.BuildListsRequest();
            // No paging is added for this endpoint.
            request.MethodUrl = "lists/segments";
            request.WritePropertyName("id");
            this.context.Add("@p_ListId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_ListId"), null, null);
            request.WritePropertyName("type");
            // type is a fixed literal rather than taken from a filter.
            request.WriteValue((object) "saved", DbType.String, null);
            request.WriteEndObject();
            CompositeExpression savedSegments = new CompositeExpression(savedSegmentsSource, (ExpressionBase) request);
            savedSegments.ColumnNames = (new string[1]
            {
              "ListId"
            });
            savedSegments.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "ListId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            this.result = (ExpressionBase) savedSegments;
            break;
          case "staticsegments":
            // Static segments follow the same pattern, but this request is paged.
            FilterClause staticSegmentsListFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListId"));
            ExpressionBase staticSegmentsSource;
            if (staticSegmentsListFilter != null)
            {
              RowBuffer listIdRequest = new RowBuffer();
              this.SetFilterValue(listIdRequest, staticSegmentsListFilter);
              staticSegmentsSource = (ExpressionBase) listIdRequest;
            }
            else
              staticSegmentsSource = (ExpressionBase) this.BuildListsRequest();
            request.MethodUrl = "lists/static-segments";
            request.WritePropertyName("id");
            this.context.Add("@p_ListId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_ListId"), null, null);
            // The paging names are set before AddPaging, which registers them and writes start and
            // limit into the root object.
            request.ApiLimitParam = ":segments_limit";
            request.ApiPageParam = ":segments_page";
            this.AddPaging(request);
            request.WriteEndObject();
            CompositeExpression staticSegments = new CompositeExpression(staticSegmentsSource, (ExpressionBase) request);
            staticSegments.ColumnNames = (new string[1]
            {
              "ListId"
            });
            staticSegments.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "ListId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            this.result = (ExpressionBase) staticSegments;
            break;
          case "interestgroupings":
            // Groupings and groups call the same endpoint. The only payload difference is counts:
            // false here and true for interestgroups.
            FilterClause groupingsListFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListId"));
            ExpressionBase groupingsSource;
            if (groupingsListFilter != null)
            {
              RowBuffer listIdRequest = new RowBuffer();
              this.SetFilterValue(listIdRequest, groupingsListFilter);
              groupingsSource = (ExpressionBase) listIdRequest;
            }
            else
              groupingsSource = (ExpressionBase) this.BuildListsRequest();
            request.MethodUrl = "lists/interest-groupings";
            request.WritePropertyName("id");
            this.context.Add("@p_ListId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_ListId"), null, null);
            request.WritePropertyName("counts");
            // counts is false for groupings.
            request.WriteValue((object) false, DbType.Boolean, null);
            request.WriteEndObject();
            CompositeExpression groupings = new CompositeExpression(groupingsSource, (ExpressionBase) request);
            groupings.ColumnNames = (new string[1]
            {
              "ListId"
            });
            groupings.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "ListId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            this.result = (ExpressionBase) groupings;
            break;
          case "interestgroups":
            // The same list-child pattern as interestgroupings.
            FilterClause groupsListFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListId"));
            ExpressionBase groupsSource;
            if (groupsListFilter != null)
            {
              RowBuffer listIdRequest = new RowBuffer();
              this.SetFilterValue(listIdRequest, groupsListFilter);
              groupsSource = (ExpressionBase) listIdRequest;
            }
            else
              groupsSource = (ExpressionBase) this.BuildListsRequest();
            request.MethodUrl = "lists/interest-groupings";
            request.WritePropertyName("id");
            this.context.Add("@p_ListId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_ListId"), null, null);
            request.WritePropertyName("counts");
            // counts is true for groups.
            request.WriteValue((object) true, DbType.Boolean, null);
            request.WriteEndObject();
            CompositeExpression groups = new CompositeExpression(groupsSource, (ExpressionBase) request);
            groups.ColumnNames = (new string[1]
            {
              "ListId"
            });
            groups.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "ListId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            this.result = (ExpressionBase) groups;
            break;
          case "locations":
            // Locations use the same list-child pattern with no extra keys.
            FilterClause locationsListFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListId"));
            ExpressionBase locationsSource;
            if (locationsListFilter != null)
            {
              RowBuffer listIdRequest = new RowBuffer();
              this.SetFilterValue(listIdRequest, locationsListFilter);
              locationsSource = (ExpressionBase) listIdRequest;
            }
            else
              locationsSource = (ExpressionBase) this.BuildListsRequest();
            // The root holds apikey and id only.
            request.MethodUrl = "lists/locations";
            request.WritePropertyName("id");
            this.context.Add("@p_ListId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_ListId"), null, null);
            request.WriteEndObject();
            CompositeExpression locations = new CompositeExpression(locationsSource, (ExpressionBase) request);
            locations.ColumnNames = (new string[1]
            {
              "ListId"
            });
            locations.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "ListId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            this.result = (ExpressionBase) locations;
            break;
          case "clients":
            // Clients use the same list-child pattern with no extra keys.
            FilterClause clientsListFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListId"));
            ExpressionBase clientsSource;
            if (clientsListFilter != null)
            {
              RowBuffer listIdRequest = new RowBuffer();
              this.SetFilterValue(listIdRequest, clientsListFilter);
              clientsSource = (ExpressionBase) listIdRequest;
            }
            else
              clientsSource = (ExpressionBase) this.BuildListsRequest();
            // The root holds apikey and id only.
            request.MethodUrl = "lists/clients";
            request.WritePropertyName("id");
            this.context.Add("@p_ListId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_ListId"), null, null);
            request.WriteEndObject();
            CompositeExpression clients = new CompositeExpression(clientsSource, (ExpressionBase) request);
            clients.ColumnNames = (new string[1]
            {
              "ListId"
            });
            clients.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "ListId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            this.result = (ExpressionBase) clients;
            break;
          case "vips":
            // VIP members take only the apikey, so the root object is closed straight away.
            // Filters, sort and limit are not sent.
            request.MethodUrl = "vip/members";
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          case "conversations":
            // Every WHERE clause is copied into the root under its ApiName, with no renaming and
            // no exact flag.
            request.MethodUrl = "conversations/list";
            foreach (FilterClause filter in this.filters)
            {
              string apiName = ((MailChimpField) this.table.GetTable(filter.Column)).ApiName;
              request.WritePropertyName(apiName);
              this.WriteFilterValue((JsonPayloadWriter) request, filter);
            }
            // Paging and the LIMIT parameters are added, but ORDER BY is not handled for
            // conversations.
            this.AddLimit(request, select.Limit);
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          case "conversationmessages":
            // Messages are read per conversation. The conversation_id property is written now, and
            // its placeholder is added after the source is chosen.
            request.MethodUrl = "conversations/messages";
            request.WritePropertyName("conversation_id");
            // A ConversationId filter gives a one-row source. Otherwise a paged conversations/list
            // request supplies the ids.
            FilterClause conversationFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ConversationId"));
            ExpressionBase conversationSource;
            if (conversationFilter != null)
            {
              RowBuffer conversationIdRequest = new RowBuffer();
              this.SetFilterValue(conversationIdRequest, conversationFilter);
              conversationSource = (ExpressionBase) conversationIdRequest;
            }
            else
            {
              // The nested request gets its own :conversation_limit and :conversation_page names,
              // so its paging stays separate from any other paging in the context.
              ApiRequestConfig conversationsRequest = new ApiRequestConfig();
              conversationsRequest.MethodUrl = "conversations/list";
              conversationsRequest.WriteStartObject();
              conversationsRequest.WritePropertyName("apikey");
              conversationsRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              conversationsRequest.ApiLimitParam = ":conversation_limit";
              conversationsRequest.ApiPageParam = ":conversation_page";
              this.AddPaging(conversationsRequest);
              conversationsRequest.WriteEndObject();
              conversationSource = (ExpressionBase) conversationsRequest;
            }
            // Registered after the source is built, then its placeholder becomes the value of the
            // conversation_id property written above.
            this.context.Add("@p_ConversationId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_ConversationId"), null, null);
            request.WriteEndObject();
            // The conversation source is the first operand and the messages request the second.
            CompositeExpression messages = new CompositeExpression(conversationSource, (ExpressionBase) request);
            messages.ColumnNames = (new string[1]
            {
              "ConversationId"
            });
            messages.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "ConversationId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            this.result = (ExpressionBase) messages;
            break;
          case "sentto":
            // The four report tables that follow share one shape. Each writes cid bound to
            // @p_CampaignId, takes campaign ids from a CampaignId filter or a paged
            // campaigns/list, and pages through an opts object.
            request.MethodUrl = "reports/sent-to";
            request.WritePropertyName("cid");
            FilterClause sentToCampaignFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "CampaignId"));
            ExpressionBase sentToSource;
            if (sentToCampaignFilter != null)
            {
              RowBuffer campaignIdRequest = new RowBuffer();
              this.SetFilterValue(campaignIdRequest, sentToCampaignFilter);
              sentToSource = (ExpressionBase) campaignIdRequest;
            }
            else
            {
              // Without a CampaignId filter, a campaigns/list request paged under :campaigns_limit
              // and :campaigns_page supplies the ids.
              ApiRequestConfig campaignsRequest = new ApiRequestConfig();
              campaignsRequest.MethodUrl = "campaigns/list";
              campaignsRequest.WriteStartObject();
              campaignsRequest.WritePropertyName("apikey");
              campaignsRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              campaignsRequest.ApiLimitParam = ":campaigns_limit";
              campaignsRequest.ApiPageParam = ":campaigns_page";
              this.AddPaging(campaignsRequest);
              campaignsRequest.WriteEndObject();
              sentToSource = (ExpressionBase) campaignsRequest;
            }
            // Registered after the source, then placed as the value of the cid property written
            // above.
            this.context.Add("@p_CampaignId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_CampaignId"), null, null);
            request.WritePropertyName("opts");
            request.WriteStartObject();
            // A Status filter is passed inside opts as status. Apart from CampaignId and Status,
            // no other filter reaches this request.
            FilterClause sentToStatusFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "Status"));
            if (sentToStatusFilter != null)
            {
              request.WritePropertyName("status");
              this.WriteFilterValue((JsonPayloadWriter) request, sentToStatusFilter);
            }
            // Paging on the report request uses whatever page and limit names it carries, since
            // none are set on it here.
            this.AddPaging(request);
            request.WriteEndObject();
            request.WriteEndObject();
            CompositeExpression sentTo = new CompositeExpression(sentToSource, (ExpressionBase) request);
            sentTo.ColumnNames = (new string[1]
            {
              "CampaignId"
            });
            sentTo.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "CampaignId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            // The four report composites all set IsOuter.
            sentTo.IsOuter = (true);
            this.result = (ExpressionBase) sentTo;
            break;
          case "opened":
            // The same shape as the sent-to report, without a status option.
            request.MethodUrl = "reports/opened";
            request.WritePropertyName("cid");
            FilterClause openedCampaignFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "CampaignId"));
            ExpressionBase openedSource;
            if (openedCampaignFilter != null)
            {
              RowBuffer campaignIdRequest = new RowBuffer();
              this.SetFilterValue(campaignIdRequest, openedCampaignFilter);
              openedSource = (ExpressionBase) campaignIdRequest;
            }
            else
            {
              ApiRequestConfig campaignsRequest = new ApiRequestConfig();
              campaignsRequest.MethodUrl = "campaigns/list";
              campaignsRequest.WriteStartObject();
              campaignsRequest.WritePropertyName("apikey");
              campaignsRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              campaignsRequest.ApiLimitParam = ":campaigns_limit";
              campaignsRequest.ApiPageParam = ":campaigns_page";
              this.AddPaging(campaignsRequest);
              campaignsRequest.WriteEndObject();
              openedSource = (ExpressionBase) campaignsRequest;
            }
            // Registered after the source, as in the sent-to case.
            this.context.Add("@p_CampaignId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_CampaignId"), null, null);
            request.WritePropertyName("opts");
            request.WriteStartObject();
            this.AddPaging(request);
            request.WriteEndObject();
            request.WriteEndObject();
            // The campaign source is the first operand and the report request the second.
            CompositeExpression opened = new CompositeExpression(openedSource, (ExpressionBase) request);
            opened.ColumnNames = (new string[1]
            {
              "CampaignId"
            });
            opened.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "CampaignId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            opened.IsOuter = (true);
            this.result = (ExpressionBase) opened;
            break;
          case "notopened":
            // The same shape as the opened report.
            request.MethodUrl = "reports/not-opened";
            request.WritePropertyName("cid");
            FilterClause notOpenedCampaignFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "CampaignId"));
            ExpressionBase notOpenedSource;
            if (notOpenedCampaignFilter != null)
            {
              RowBuffer campaignIdRequest = new RowBuffer();
              this.SetFilterValue(campaignIdRequest, notOpenedCampaignFilter);
              notOpenedSource = (ExpressionBase) campaignIdRequest;
            }
            else
            {
              // The source is built just as in the opened case, with the same campaign paging
              // names.
              ApiRequestConfig campaignsRequest = new ApiRequestConfig();
              campaignsRequest.MethodUrl = "campaigns/list";
              campaignsRequest.WriteStartObject();
              campaignsRequest.WritePropertyName("apikey");
              campaignsRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              campaignsRequest.ApiLimitParam = ":campaigns_limit";
              campaignsRequest.ApiPageParam = ":campaigns_page";
              this.AddPaging(campaignsRequest);
              campaignsRequest.WriteEndObject();
              notOpenedSource = (ExpressionBase) campaignsRequest;
            }
            this.context.Add("@p_CampaignId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_CampaignId"), null, null);
            request.WritePropertyName("opts");
            request.WriteStartObject();
            this.AddPaging(request);
            request.WriteEndObject();
            request.WriteEndObject();
            CompositeExpression notOpened = new CompositeExpression(notOpenedSource, (ExpressionBase) request);
            notOpened.ColumnNames = (new string[1]
            {
              "CampaignId"
            });
            notOpened.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "CampaignId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            notOpened.IsOuter = (true);
            this.result = (ExpressionBase) notOpened;
            break;
          case "bouncemessages":
            request.MethodUrl = "reports/bounce-messages";
            request.WritePropertyName("cid");
            // The bounce report adds one optional opts key, since.
            FilterClause bounceCampaignFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "CampaignId"));
            ExpressionBase bounceSource;
            if (bounceCampaignFilter != null)
            {
              RowBuffer campaignIdRequest = new RowBuffer();
              this.SetFilterValue(campaignIdRequest, bounceCampaignFilter);
              bounceSource = (ExpressionBase) campaignIdRequest;
            }
            else
            {
              ApiRequestConfig campaignsRequest = new ApiRequestConfig();
              campaignsRequest.MethodUrl = "campaigns/list";
              campaignsRequest.WriteStartObject();
              campaignsRequest.WritePropertyName("apikey");
              campaignsRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              campaignsRequest.ApiLimitParam = ":campaigns_limit";
              campaignsRequest.ApiPageParam = ":campaigns_page";
              this.AddPaging(campaignsRequest);
              campaignsRequest.WriteEndObject();
              bounceSource = (ExpressionBase) campaignsRequest;
            }
            this.context.Add("@p_CampaignId", DbType.String, (object) null);
            request.AddPlaceholder(this.context.IndexOf("@p_CampaignId"), null, null);
            request.WritePropertyName("opts");
            request.WriteStartObject();
            // A Date filter is sent as since whatever its operator, so Date = x and Date >= x
            // produce the same request.
            FilterClause bounceDateFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "Date"));
            if (bounceDateFilter != null)
            {
              // since goes inside opts, before the paging keys.
              request.WritePropertyName("since");
              this.WriteFilterValue((JsonPayloadWriter) request, bounceDateFilter);
            }
            this.AddPaging(request);
            request.WriteEndObject();
            request.WriteEndObject();
            CompositeExpression bounces = new CompositeExpression(bounceSource, (ExpressionBase) request);
            bounces.ColumnNames = (new string[1]
            {
              "CampaignId"
            });
            bounces.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "CampaignId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            bounces.IsOuter = (true);
            this.result = (ExpressionBase) bounces;
            break;
          case "clicked":
            // Click reports use the newer API. The path is built as /reports/<campaign
            // id>/click-details followed by count and offset.
            request = new ApiRequestConfig();
            request.MethodUrl = "Clicked";
            request.IsAPIv3 = true;
            request.RetrieveResultName = "urls_clicked";
            // Text and placeholders are appended in order, so the placeholder must come between
            // the two literal path pieces.
            request.Uri.AppendText("/reports/");
            FilterClause clickedCampaignFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "CampaignId"));
            ExpressionBase clickedSource;
            if (clickedCampaignFilter != null)
            {
              RowBuffer campaignIdRequest = new RowBuffer();
              this.SetFilterValue(campaignIdRequest, clickedCampaignFilter);
              clickedSource = (ExpressionBase) campaignIdRequest;
            }
            else
            {
              // Without a CampaignId filter, the ids come from a v3 campaigns request paged
              // through its Uri.
              ApiRequestConfig campaignsRequest = new ApiRequestConfig();
              campaignsRequest.MethodUrl = "Campaigns";
              campaignsRequest.RetrieveResultName = "campaigns";
              campaignsRequest.IsAPIv3 = true;
              campaignsRequest.Uri.AppendText("campaigns");
              campaignsRequest.ApiLimitParam = ":campaigns_limit";
              campaignsRequest.ApiPageParam = ":campaigns_page";
              // true because the path has no query string yet, so paging starts with ?. Example:
              // campaigns?count=<limit>&offset=<page>.
              this.AddUriPaging(campaignsRequest, true);
              clickedSource = (ExpressionBase) campaignsRequest;
            }
            this.context.Add("@p_CampaignId", DbType.String, (object) null);
            // The campaign id placeholder sits inside the path, between /reports/ and
            // /click-details.
            request.Uri.AddPlaceholder(this.context.IndexOf("@p_CampaignId"), null, null);
            request.Uri.AppendText("/click-details");
            // true again: the click-details path has no query string before paging.
            this.AddUriPaging(request, true);
            CompositeExpression clicked = new CompositeExpression(clickedSource, (ExpressionBase) request);
            clicked.ColumnNames = (new string[1]
            {
              "CampaignId"
            });
            clicked.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "CampaignId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            // As for the other reports, IsOuter is set.
            clicked.IsOuter = (true);
            this.result = (ExpressionBase) clicked;
            break;
          // Two nested composites. The inner one pairs the campaign source with a click-details
          // request; the outer one pairs that inner composite with a per-link members request.
          case "clickedmembers":
            FilterClause clickedMembersCampaignFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "CampaignId"));
            ExpressionBase clickedMembersSource;
            if (clickedMembersCampaignFilter != null)
            {
              RowBuffer campaignIdRequest = new RowBuffer();
              this.SetFilterValue(campaignIdRequest, clickedMembersCampaignFilter);
              clickedMembersSource = (ExpressionBase) campaignIdRequest;
            }
            else
            {
              ApiRequestConfig campaignsRequest = new ApiRequestConfig();
              campaignsRequest.MethodUrl = "Campaigns";
              campaignsRequest.RetrieveResultName = "campaigns";
              campaignsRequest.IsAPIv3 = true;
              campaignsRequest.Uri.AppendText("campaigns");
              campaignsRequest.ApiLimitParam = ":campaigns_limit";
              campaignsRequest.ApiPageParam = ":campaigns_page";
              this.AddUriPaging(campaignsRequest, true);
              clickedMembersSource = (ExpressionBase) campaignsRequest;
            }
            this.context.Add("@p_CampaignId", DbType.String, (object) null);
            // The link request repeats the Clicked path shape with its own paging names.
            ApiRequestConfig linksRequest = new ApiRequestConfig();
            linksRequest.MethodUrl = "Clicked";
            linksRequest.IsAPIv3 = true;
            linksRequest.RetrieveResultName = "urls_clicked";
            linksRequest.Uri.AppendText("/reports/");
            linksRequest.Uri.AddPlaceholder(this.context.IndexOf("@p_CampaignId"), null, null);
            linksRequest.Uri.AppendText("/click-details");
            // Link paging gets names distinct from the campaign ones, so the two levels register
            // separate parameters.
            linksRequest.ApiLimitParam = ":links_limit";
            linksRequest.ApiPageParam = ":links_page";
            this.AddUriPaging(linksRequest, true);
            // The inner composite takes CampaignId as its column and every other field as its
            // aliases.
            CompositeExpression links = new CompositeExpression(clickedMembersSource, (ExpressionBase) linksRequest);
            links.ColumnNames = (new string[1]
            {
              "CampaignId"
            });
            links.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "CampaignId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            links.IsOuter = (true);
            // Registered before the members request asks for its index.
            this.context.Add("@p_LinkId", DbType.String, (object) null);
            request = new ApiRequestConfig();
            request.MethodUrl = "ClickedMembers";
            request.IsAPIv3 = true;
            request.RetrieveResultName = "members";
            request.Uri.AppendText("/reports/");
            request.Uri.AddPlaceholder(this.context.IndexOf("@p_CampaignId"), null, null);
            request.Uri.AppendText("/click-details/");
            request.Uri.AddPlaceholder(this.context.IndexOf("@p_LinkId"), null, null);
            // Example path:
            // /reports/<@p_CampaignId>/click-details/<@p_LinkId>/members?count=<limit>&offset=<page>.
            request.Uri.AppendText("/members");
            this.AddUriPaging(request, true);
            // The inner composite is the outer one's source. ColumnNames names LinkId.
            CompositeExpression clickedMembers = new CompositeExpression((ExpressionBase) links, (ExpressionBase) request);
            clickedMembers.ColumnNames = (new string[1]
            {
              "LinkId"
            });
            // Aliases leave out both CampaignId and LinkId.
            clickedMembers.Aliases = (this.table.Fields.Where<ColumnMetadata>((Func<ColumnMetadata, bool>) (column => column.Name != "CampaignId" && column.Name != "LinkId")).Select<ColumnMetadata, string>((Func<ColumnMetadata, string>) (column => column.Name)).ToArray<string>());
            clickedMembers.IsOuter = (true);
            this.result = (ExpressionBase) clickedMembers;
            break;
          default:
            // Reached for any table not listed above.
            throw new NotSupportedException(string.Format("Query operation is not supported for table '{0}'.", (object) this.table.Name));
        }
      }

      /// <summary>
      /// Builds a paged lists/list request that list-child tables use as their source of list ids.
      /// It expects :apikey to be registered already, which BuildSelectRequest does before its
      /// switch.
      /// </summary>
      private ApiRequestConfig BuildListsRequest()
      {
        ApiRequestConfig request = new ApiRequestConfig();
        request.MethodUrl = "lists/list";
        request.WriteStartObject();
        request.WritePropertyName("apikey");
        request.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
        // ListId and ListName filters on the child table narrow the lists request. With neither
        // present, no filters object is written.
        FilterClause listIdFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListId"));
        FilterClause listNameFilter = this.filters.FirstOrDefault<FilterClause>((Func<FilterClause, bool>) (clause => this.table.GetTable(clause.Column).Name == "ListName"));
        if (listIdFilter != null || listNameFilter != null)
        {
          request.WritePropertyName("filters");
          request.WriteStartObject();
          if (listIdFilter != null)
          {
            request.WritePropertyName("list_id");
            this.WriteFilterValue((JsonPayloadWriter) request, listIdFilter);
          }
          if (listNameFilter != null)
          {
            request.WritePropertyName("list_name");
            this.WriteFilterValue((JsonPayloadWriter) request, listNameFilter);
          }
          // exact is written only when at least one of the two filters was written.
          request.WritePropertyName("exact");
          request.WriteValue((object) true, DbType.Boolean, null);
          request.WriteEndObject();
        }
        // The fixed names :list_limit and :list_page are shared by every case that uses this
        // helper.
        request.ApiLimitParam = ":list_limit";
        request.ApiPageParam = ":list_page";
        // Paging keys are written into the root object after filters.
        this.AddPaging(request);
        request.WriteEndObject();
        return request;
      }

      /// <summary>
      /// Writes the sort keys only for exactly one ORDER BY item. Zero or several items write
      /// nothing.
      /// </summary>
      private void AddOrderBy(ApiRequestConfig request, List<OrderItem> orderBy, string sortFieldName = "sort_field")
      {
        if (orderBy == null || orderBy.Count != 1)
          return;
        request.WritePropertyName(sortFieldName);
        // Example: ORDER BY a column with ApiName date_created DESC writes sort_field
        // "date_created" and sort_dir "desc". The key name changes with sortFieldName, for example
        // sort_by for the gallery.
        request.WriteValue((object) ((MailChimpField) this.table.GetTable(((SqlColumn) orderBy[0].Argument).Name)).ApiName, DbType.String, null);
        request.WritePropertyName("sort_dir");
        request.WriteValue((object) (orderBy[0].Ascending ? "asc" : "desc"), DbType.String, null);
      }

      /// <summary>
      /// Adds the paging keys, then records LIMIT and OFFSET as the :customlimit and :customoffset
      /// parameters. Both are read as SqlConstant nodes and converted with Convert.ToInt32, which
      /// throws OverflowException outside the Int32 range. Example: LIMIT 10 OFFSET 20 adds
      /// :customlimit = 10 and :customoffset = 20.
      /// </summary>
      private void AddLimit(ApiRequestConfig request, SqlLimit limit)
      {
        // Paging is added even without a LIMIT, so every request that passes through here gets
        // SupportLimit.
        this.AddPaging(request);
        if (limit == null)
          return;
        // A LIMIT that has only an offset adds :customoffset alone.
        if (limit.Count != null)
          this.context.Add(":customlimit", DbType.Int32, (object) Convert.ToInt32(((SqlConstant) limit.Count).Value));
        if (limit.Offset == null)
          return;
        this.context.Add(":customoffset", DbType.Int32, (object) Convert.ToInt32(((SqlConstant) limit.Offset).Value));
      }

      /// <summary>
      /// Sets SupportLimit, registers the page and limit parameters under the names the request
      /// holds, and writes start and limit placeholders at the writer's current position. Callers
      /// that need distinct names set ApiPageParam and ApiLimitParam first.
      /// </summary>
      private void AddPaging(ApiRequestConfig request)
      {
        request.SupportLimit = true;
        // The names are added before IndexOf so the placeholders can resolve.
        this.context.Add(request.ApiPageParam, DbType.Int32, (object) null);
        this.context.Add(request.ApiLimitParam, DbType.Int32, (object) null);
        request.WritePropertyName("start");
        // start takes the page parameter, and limit the limit parameter.
        request.AddPlaceholder(this.context.IndexOf(request.ApiPageParam), null, null);
        request.WritePropertyName("limit");
        request.AddPlaceholder(this.context.IndexOf(request.ApiLimitParam), null, null);
      }

      /// <summary>
      /// The query-string counterpart of AddLimit. It handles :customlimit and :customoffset the
      /// same way but appends paging to the Uri.
      /// </summary>
      private void AddUriLimit(ApiRequestConfig request, SqlLimit limit, bool isFirstParameter = false)
      {
        this.AddUriPaging(request, isFirstParameter);
        if (limit == null)
          return;
        if (limit.Count != null)
          this.context.Add(":customlimit", DbType.Int32, (object) Convert.ToInt32(((SqlConstant) limit.Count).Value));
        if (limit.Offset == null)
          return;
        this.context.Add(":customoffset", DbType.Int32, (object) Convert.ToInt32(((SqlConstant) limit.Offset).Value));
      }

      /// <summary>
      /// Appends count and offset to the Uri. isFirstParameter picks ? for a Uri without a query
      /// string and &amp; otherwise.
      /// </summary>
      private void AddUriPaging(ApiRequestConfig request, bool isFirstParameter = false)
      {
        request.SupportLimit = true;
        this.context.Add(request.ApiPageParam, DbType.Int32, (object) null);
        this.context.Add(request.ApiLimitParam, DbType.Int32, (object) null);
        // Choosing wrongly would yield a second ? or a query string that starts with &.
        if (isFirstParameter)
          request.Uri.AppendText("?");
        else
          request.Uri.AppendText("&");
        // count carries the limit parameter and offset the page parameter, in that order.
        request.Uri.AppendText("count=");
        request.Uri.AddPlaceholder(this.context.IndexOf(request.ApiLimitParam), null, null);
        request.Uri.AppendText("&");
        request.Uri.AppendText("offset=");
        request.Uri.AddPlaceholder(this.context.IndexOf(request.ApiPageParam), null, null);
      }

      /// <summary>
      /// Dispatches on the statement type. The three checks are independent, and a node that is
      /// neither Insert, Update nor Delete builds nothing, leaving result null.
      /// </summary>
      internal void BuildDmlRequest(SqlDmlStatement statement)
      {
        if (statement.Type == SqlNodeType.Insert)
          this.BuildInsertRequest(statement);
        if (statement.Type == SqlNodeType.Update)
          this.BuildUpdateRequest(statement);
        if (statement.Type != SqlNodeType.Delete)
          return;
        this.BuildDeleteRequest(statement);
      }

      /// <summary>
      /// Builds a create request for the tables that support INSERT. Every value must be a
      /// SqlParameter node, because only its name is kept and resolved later through the context.
      /// values.First throws InvalidOperationException when the endpoint needs a column that the
      /// INSERT does not list.
      /// </summary>
      internal void BuildInsertRequest(SqlDmlStatement statement)
      {
        List<KeyValuePair<MailChimpField, string>> values = new List<KeyValuePair<MailChimpField, string>>();
        // Columns and values are paired by position.
        for (int index = 0; index < ((SqlUpdateStatementBase) statement).Columns.Count; ++index)
        {
          // Example: INSERT (Name, Type) VALUES (@n, @t) gives the pairs (Name field, "@n") and
          // (Type field, "@t").
          MailChimpField field = (MailChimpField) this.table.GetTable(((SqlUpdateStatementBase) statement).Columns[index].Name);
          string name = ((SqlParameter) ((SqlUpdateStatementBase) statement).Values[index]).Name;
          values.Add(new KeyValuePair<MailChimpField, string>(field, name));
        }
        ApiRequestConfig request = new ApiRequestConfig();
        request.WriteStartObject();
        // Added here because DML statements do not go through BuildSelectRequest.
        this.context.Add(":apikey", DbType.String, (object) null);
        request.WritePropertyName("apikey");
        request.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
        switch (this.table.Name.ToLowerInvariant())
        {
          case "campaigns":
            request.MethodUrl = "campaigns/create";
            request.ReturningIdColumnName = "id";
            request.WritePropertyName("type");
            // type is required: First throws when no column has the ApiName type.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "type")));
            request.WritePropertyName("options");
            request.WriteStartObject();
            // analytics is nested as {"analytics": {"google": <value>}} inside options.
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "analytics")))
            {
              KeyValuePair<MailChimpField, string> analytics = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "analytics"));
              request.WritePropertyName(analytics.Key.ApiName);
              request.WriteStartObject();
              request.WritePropertyName("google");
              this.WriteValue((JsonPayloadWriter) request, analytics);
              request.WriteEndObject();
            }
            // All other simple columns go into options, except the content pair and analytics,
            // which are written elsewhere. Complex-type fields are skipped.
            foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => !entry.Key.IsComplexType && !string.Equals(entry.Key.Name, "ContentText", StringComparison.OrdinalIgnoreCase) && !string.Equals(entry.Key.Name, "ContentHtml", StringComparison.OrdinalIgnoreCase) && entry.Key.ApiName != "analytics")))
              this.WriteNamedValue((JsonPayloadWriter) request, pair, pair.Key.ApiName);
            request.WriteEndObject();
            request.WritePropertyName("content");
            request.WriteStartObject();
            // ContentText and ContentHtml go into content under their ApiNames. With neither
            // present, the object is empty.
            foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => string.Equals(entry.Key.Name, "ContentText", StringComparison.OrdinalIgnoreCase) || string.Equals(entry.Key.Name, "ContentHtml", StringComparison.OrdinalIgnoreCase))))
            {
              request.WritePropertyName(pair.Key.ApiName);
              this.WriteValue((JsonPayloadWriter) request, pair);
            }
            request.WriteEndObject();
            break;
          case "folders":
            request.MethodUrl = "folders/add";
            request.ReturningIdColumnName = "folder_id";
            // When no type column is given, folders default to campaign. When one is given, the
            // loop below writes it.
            if (!values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "type")))
            {
              request.WritePropertyName("type");
              request.WriteValue((object) "campaign", DbType.String, null);
            }
            // Each column is written under its ApiName through WriteNamedValue.
            foreach (KeyValuePair<MailChimpField, string> pair in values)
              this.WriteNamedValue((JsonPayloadWriter) request, pair, pair.Key.ApiName);
            break;
          case "templates":
            request.MethodUrl = "templates/add";
            request.ReturningIdColumnName = "template_id";
            // Templates send every inserted column under its ApiName, with no defaults.
            foreach (KeyValuePair<MailChimpField, string> pair in values)
              this.WriteNamedValue((JsonPayloadWriter) request, pair, pair.Key.ApiName);
            break;
          case "listmembers":
            // Subscribes with double_optin and update_existing both false.
            request.MethodUrl = "lists/subscribe";
            request.ReturningIdColumnName = "leid";
            request.WritePropertyName("id");
            // ListId and a column with ApiName email are required.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("double_optin");
            request.WriteValue((object) false, DbType.Boolean, null);
            request.WritePropertyName("update_existing");
            request.WriteValue((object) false, DbType.Boolean, null);
            request.WritePropertyName("email");
            request.WriteStartObject();
            request.WritePropertyName("email");
            // The address sits in an email object nested under the root key email.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "email")));
            request.WriteEndObject();
            request.WritePropertyName("merge_vars");
            request.WriteStartObject();
            // Fields whose parent is geo go into a nested mc_location object inside merge_vars.
            // Fields whose parent is merges go straight into merge_vars.
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ParentFieldName == "geo")))
            {
              request.WritePropertyName("mc_location");
              request.WriteStartObject();
              foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ParentFieldName == "geo")))
                this.WriteNamedValue((JsonPayloadWriter) request, pair, pair.Key.ApiName);
              request.WriteEndObject();
            }
            foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ParentFieldName == "merges")))
              this.WriteNamedValue((JsonPayloadWriter) request, pair, pair.Key.ApiName);
            // ip_opt, timestamp_opt and language are renamed to optin_ip, optin_time and
            // mc_language inside merge_vars.
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "ip_opt")))
            {
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "ip_opt"));
              this.WriteNamedValue((JsonPayloadWriter) request, keyValuePair, "optin_ip");
            }
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "timestamp_opt")))
            {
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "timestamp_opt"));
              this.WriteNamedValue((JsonPayloadWriter) request, keyValuePair, "optin_time");
            }
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "language")))
            {
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "language"));
              this.WriteNamedValue((JsonPayloadWriter) request, keyValuePair, "mc_language");
            }
            request.WriteEndObject();
            // email_type goes at the root, after merge_vars is closed.
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "email_type")))
            {
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "email_type"));
              this.WriteNamedValue((JsonPayloadWriter) request, keyValuePair, "email_type");
            }
            // This break leaves only the switch, so the root object is still closed and result set
            // below.
            if (!values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.Name == "Status")))
              break;
            // When Status is given, a StaticReturning row gets Status and ListId placeholders
            // bound to the inserted parameters.
            KeyValuePair<MailChimpField, string> memberStatusPair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "Status"));
            request.StaticReturning = new RowBuffer();
            request.StaticReturning.NewRow2();
            request.StaticReturning.AddPlaceholder(this.context.IndexOf(memberStatusPair.Value), memberStatusPair.Key);
            KeyValuePair<MailChimpField, string> memberListPair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId"));
            request.StaticReturning.AddPlaceholder(this.context.IndexOf(memberListPair.Value), memberListPair.Key);
            break;
          case "savedsegments":
            request.MethodUrl = "lists/segment-add";
            request.ReturningIdColumnName = "id";
            request.WritePropertyName("id");
            // ListId, Name and the columns with ApiNames match and conditions are all required.
            // type is fixed to saved.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("opts");
            request.WriteStartObject();
            request.WritePropertyName("type");
            request.WriteValue((object) "saved", DbType.String, null);
            request.WritePropertyName("name");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "Name")));
            request.WritePropertyName("segment_opts");
            request.WriteStartObject();
            // match and conditions go inside opts.segment_opts under fixed names.
            this.WriteNamedValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "match")), "match");
            this.WriteNamedValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "conditions")), "conditions");
            request.WriteEndObject();
            request.WriteEndObject();
            break;
          case "staticsegments":
            // Static segments need only ListId and a column with ApiName name.
            request.MethodUrl = "lists/static-segment-add";
            request.ReturningIdColumnName = "id";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("name");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name")));
            break;
          case "interestgroupings":
            // Requires ListId and a column with ApiName name.
            request.MethodUrl = "lists/interest-grouping-add";
            request.ReturningIdColumnName = "id";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("name");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name")));
            request.WritePropertyName("type");
            // type defaults to checkboxes when not inserted.
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "type")))
            {
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "type"));
              this.WriteValue((JsonPayloadWriter) request, keyValuePair);
            }
            else
              request.WriteValue((object) "checkboxes", DbType.String, null);
            request.WritePropertyName("groups");
            request.WriteStartArray();
            // The groups array holds exactly one entry, New.
            request.WriteValue((object) "New", DbType.String, null);
            request.WriteEndArray();
            break;
          case "interestgroups":
            // No ReturningIdColumnName is set here. Instead, a StaticReturning row gets the
            // ListId, name and grouping_id placeholders as each one is written.
            request.StaticReturning = new RowBuffer();
            request.StaticReturning.NewRow2();
            request.MethodUrl = "lists/interest-group-add";
            request.WritePropertyName("id");
            KeyValuePair<MailChimpField, string> groupListPair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId"));
            this.WriteValue((JsonPayloadWriter) request, groupListPair);
            // Each StaticReturning placeholder reuses the index of the parameter just written to
            // the payload.
            request.StaticReturning.AddPlaceholder(this.context.IndexOf(groupListPair.Value), groupListPair.Key);
            request.WritePropertyName("group_name");
            KeyValuePair<MailChimpField, string> groupNamePair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name"));
            this.WriteValue((JsonPayloadWriter) request, groupNamePair);
            request.StaticReturning.AddPlaceholder(this.context.IndexOf(groupNamePair.Value), groupNamePair.Key);
            request.WritePropertyName("grouping_id");
            KeyValuePair<MailChimpField, string> groupingIdPair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "grouping_id"));
            this.WriteValue((JsonPayloadWriter) request, groupingIdPair);
            request.StaticReturning.AddPlaceholder(this.context.IndexOf(groupingIdPair.Value), groupingIdPair.Key);
            break;
          case "listmergefields":
            // Like interestgroups, this case fills a StaticReturning row instead of naming a
            // returned id column.
            request.StaticReturning = new RowBuffer();
            request.StaticReturning.NewRow2();
            request.MethodUrl = "lists/merge-var-add";
            request.WritePropertyName("id");
            KeyValuePair<MailChimpField, string> mergeListPair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId"));
            this.WriteValue((JsonPayloadWriter) request, mergeListPair);
            request.StaticReturning.AddPlaceholder(this.context.IndexOf(mergeListPair.Value), mergeListPair.Key);
            request.WritePropertyName("tag");
            KeyValuePair<MailChimpField, string> mergeTagPair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "tag"));
            this.WriteValue((JsonPayloadWriter) request, mergeTagPair);
            // StaticReturning gets ListId and tag; the name goes only into the payload.
            request.StaticReturning.AddPlaceholder(this.context.IndexOf(mergeTagPair.Value), mergeTagPair.Key);
            request.WritePropertyName("name");
            KeyValuePair<MailChimpField, string> mergeNamePair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name"));
            this.WriteValue((JsonPayloadWriter) request, mergeNamePair);
            request.WritePropertyName("options");
            request.WriteStartObject();
            // options receives every field other than ListId, Tag and Name, each under its
            // ApiName.
            foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name != "ListId" && entry.Key.Name != "Tag" && entry.Key.Name != "Name")))
              this.WriteNamedValue((JsonPayloadWriter) request, pair, pair.Key.ApiName);
            request.WriteEndObject();
            break;
          default:
            // Thrown before the root object is closed.
            throw new NotSupportedException(string.Format("Object '{0}' doesn't support the Insert operation.", (object) this.table.Name));
        }
        // Closes the root object for every insert case.
        request.WriteEndObject();
        this.result = (ExpressionBase) request;
      }

      /// <summary>
      /// Builds an update request. WHERE clauses with parameter values enter values first and SET
      /// pairs after them, so for a column in both, First returns the WHERE value and Last the SET
      /// value. WHERE clauses with constant values are left out of values.
      /// </summary>
      internal void BuildUpdateRequest(SqlDmlStatement statement)
      {
        this.AddFilterClauses(((SqlUpdate) statement).Where);
        List<KeyValuePair<MailChimpField, string>> values = new List<KeyValuePair<MailChimpField, string>>();
        // The context entry's own Name is stored, and WriteValue later looks it up again with
        // IndexOf.
        foreach (FilterClause filter in this.filters.Where<FilterClause>((Func<FilterClause, bool>) (clause => clause.Value.Type == SqlNodeType.Parameter)))
          values.Add(new KeyValuePair<MailChimpField, string>((MailChimpField) this.table.GetTable(filter.Column), this.context[((SqlParameter) filter.Value).Name].Name));
        // SET columns and values are paired by position, with every value cast to SqlParameter.
        for (int index = 0; index < ((SqlUpdateStatementBase) statement).Columns.Count; ++index)
        {
          MailChimpField field = (MailChimpField) this.table.GetTable(((SqlUpdateStatementBase) statement).Columns[index].Name);
          string name = ((SqlParameter) ((SqlUpdateStatementBase) statement).Values[index]).Name;
          values.Add(new KeyValuePair<MailChimpField, string>(field, name));
        }
        ApiRequestConfig request = new ApiRequestConfig();
        request.WriteStartObject();
        this.context.Add(":apikey", DbType.String, (object) null);
        request.WritePropertyName("apikey");
        request.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
        switch (this.table.Name.ToLowerInvariant())
        {
          case "campaigns":
            // Campaign options and content are separate update calls, one request per part that
            // has changed columns.
            List<ApiRequestConfig> campaignRequests = new List<ApiRequestConfig>();
            // Any non-key column other than the content pair calls for an options update.
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => !entry.Key.IsPrimaryKey && entry.Key.Name != "ContentText" && entry.Key.Name != "ContentHtml")))
            {
              ApiRequestConfig optionsRequest = new ApiRequestConfig();
              optionsRequest.MethodUrl = "campaigns/update";
              optionsRequest.WriteStartObject();
              optionsRequest.WritePropertyName("apikey");
              optionsRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              optionsRequest.WritePropertyName("cid");
              // cid comes from the first pair with ApiName id, which is the WHERE key when the
              // WHERE names it.
              this.WriteValue((JsonPayloadWriter) optionsRequest, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
              optionsRequest.WritePropertyName("name");
              // name selects which part of the campaign the value object updates, options here.
              optionsRequest.WriteValue((object) "options", DbType.String, null);
              optionsRequest.WritePropertyName("value");
              optionsRequest.WriteStartObject();
              // Complex-type fields are left out of the options value object.
              foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => !entry.Key.IsPrimaryKey && !entry.Key.IsComplexType && entry.Key.Name != "ContentText" && entry.Key.Name != "ContentHtml")))
              {
                optionsRequest.WritePropertyName(pair.Key.ApiName);
                this.WriteValue((JsonPayloadWriter) optionsRequest, pair);
              }
              optionsRequest.WriteEndObject();
              optionsRequest.WriteEndObject();
              campaignRequests.Add(optionsRequest);
            }
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.Name == "ContentText" || entry.Key.Name == "ContentHtml")))
            {
              ApiRequestConfig contentRequest = new ApiRequestConfig();
              contentRequest.MethodUrl = "campaigns/update";
              contentRequest.WriteStartObject();
              contentRequest.WritePropertyName("apikey");
              contentRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              contentRequest.WritePropertyName("cid");
              this.WriteValue((JsonPayloadWriter) contentRequest, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
              contentRequest.WritePropertyName("name");
              // The same call shape as options, with name set to content.
              contentRequest.WriteValue((object) "content", DbType.String, null);
              contentRequest.WritePropertyName("value");
              contentRequest.WriteStartObject();
              foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => !entry.Key.IsPrimaryKey && entry.Key.Name == "ContentText" || entry.Key.Name == "ContentHtml")))
              {
                contentRequest.WritePropertyName(pair.Key.ApiName);
                this.WriteValue((JsonPayloadWriter) contentRequest, pair);
              }
              contentRequest.WriteEndObject();
              contentRequest.WriteEndObject();
              campaignRequests.Add(contentRequest);
            }
            // One changed part gives a single request. Otherwise the two requests form a
            // composite, options first.
            if (campaignRequests.Count == 1)
            {
              this.result = (ExpressionBase) campaignRequests.First<ApiRequestConfig>();
              break;
            }
            this.result = (ExpressionBase) new CompositeExpression((ExpressionBase) campaignRequests[0], (ExpressionBase) campaignRequests[1]);
            break;
          case "folders":
            request.MethodUrl = "folders/update";
            request.WritePropertyName("fid");
            // fid, name and type are all required. First throws when any is missing from WHERE and
            // SET together.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "folder_id")));
            request.WritePropertyName("name");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name")));
            request.WritePropertyName("type");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "type")));
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          case "templates":
            request.MethodUrl = "templates/update";
            request.WritePropertyName("template_id");
            // The template id comes from the first pair with ApiName id.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
            request.WritePropertyName("values");
            request.WriteStartObject();
            // Every non-key column, whether it came from WHERE or SET, goes into values under its
            // ApiName.
            foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => !entry.Key.IsPrimaryKey)))
            {
              request.WritePropertyName(pair.Key.ApiName);
              this.WriteValue((JsonPayloadWriter) request, pair);
            }
            request.WriteEndObject();
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          case "listmembers":
            // Starts true and is cleared as soon as any member field is written. Its final value
            // becomes IsEmpty in the StaticReturning row.
            bool fCheckAnyFieldSet = true;
            request.MethodUrl = "lists/update-member";
            request.WritePropertyName("id");
            // ListId and a column with ApiName leid are required to identify the member.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("email");
            request.WriteStartObject();
            request.WritePropertyName("leid");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "leid")));
            request.WriteEndObject();
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "email_type")))
            {
              fCheckAnyFieldSet = false;
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "email_type"));
              request.WritePropertyName("email_type");
              this.WriteValue((JsonPayloadWriter) request, keyValuePair);
            }
            request.WritePropertyName("merge_vars");
            request.WriteStartObject();
            // geo children go into a nested mc_location object, as on insert.
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ParentFieldName == "geo")))
            {
              fCheckAnyFieldSet = false;
              request.WritePropertyName("mc_location");
              request.WriteStartObject();
              foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ParentFieldName == "geo")))
              {
                request.WritePropertyName(pair.Key.ApiName);
                this.WriteValue((JsonPayloadWriter) request, pair);
              }
              request.WriteEndObject();
            }
            // merges children go straight into merge_vars.
            foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ParentFieldName == "merges")))
            {
              fCheckAnyFieldSet = false;
              request.WritePropertyName(pair.Key.ApiName);
              this.WriteValue((JsonPayloadWriter) request, pair);
            }
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "email")))
            {
              fCheckAnyFieldSet = false;
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "email"));
              // A changed email is sent inside merge_vars as new-email.
              request.WritePropertyName("new-email");
              this.WriteValue((JsonPayloadWriter) request, keyValuePair);
            }
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "ip_opt")))
            {
              fCheckAnyFieldSet = false;
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "ip_opt"));
              request.WritePropertyName("optin_ip");
              this.WriteValue((JsonPayloadWriter) request, keyValuePair);
            }
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "timestamp_opt")))
            {
              fCheckAnyFieldSet = false;
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "timestamp_opt"));
              request.WritePropertyName("optin_time");
              this.WriteValue((JsonPayloadWriter) request, keyValuePair);
            }
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "language")))
            {
              fCheckAnyFieldSet = false;
              KeyValuePair<MailChimpField, string> keyValuePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "language"));
              request.WritePropertyName("mc_language");
              this.WriteValue((JsonPayloadWriter) request, keyValuePair);
            }
            request.WriteEndObject();
            request.WriteEndObject();
            // With Status in values, StaticReturning receives Status, ListId and Id placeholders
            // plus IsEmpty. Id is required here, so First throws without it.
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.Name == "Status")))
            {
              KeyValuePair<MailChimpField, string> statusPair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "Status"));
              request.StaticReturning = new RowBuffer();
              request.StaticReturning.NewRow2();
              request.StaticReturning.AddPlaceholder(this.context.IndexOf(statusPair.Value), statusPair.Key);
              KeyValuePair<MailChimpField, string> listIdPair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId"));
              request.StaticReturning.AddPlaceholder(this.context.IndexOf(listIdPair.Value), listIdPair.Key);
              KeyValuePair<MailChimpField, string> idPair = values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "Id"));
              request.StaticReturning.AddPlaceholder(this.context.IndexOf(idPair.Value), idPair.Key);
              // Example: an update that sets only Status leaves IsEmpty true.
              request.StaticReturning.SetValue("IsEmpty", (object) fCheckAnyFieldSet);
            }
            this.result = (ExpressionBase) request;
            break;
          case "savedsegments":
            // The list id is the ListId pair and the segment id the pair with ApiName id.
            request.MethodUrl = "lists/segment-update";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("seg_id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
            request.WritePropertyName("opts");
            request.WriteStartObject();
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "name")))
            {
              KeyValuePair<MailChimpField, string> namePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name"));
              request.WritePropertyName("name");
              this.WriteValue((JsonPayloadWriter) request, namePair);
            }
            request.WritePropertyName("segment_opts");
            request.WriteStartObject();
            // conditions also forces a match value, either the given one or all.
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "conditions")))
            {
              KeyValuePair<MailChimpField, string> conditionsPair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "conditions"));
              request.WritePropertyName("conditions");
              this.WriteValue((JsonPayloadWriter) request, conditionsPair);
              request.WritePropertyName("match");
              if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "match")))
              {
                KeyValuePair<MailChimpField, string> matchPair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "match"));
                this.WriteValue((JsonPayloadWriter) request, matchPair);
              }
              else
                request.WriteValue((object) "all", DbType.String, null);
            }
            else if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "match")))
            {
              request.WritePropertyName("match");
              KeyValuePair<MailChimpField, string> matchPair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "match"));
              this.WriteValue((JsonPayloadWriter) request, matchPair);
            }
            request.WriteEndObject();
            request.WriteEndObject();
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          case "staticsegments":
            // Only the name can be changed here. opts stays empty when no name is given.
            request.MethodUrl = "lists/segment-update";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("seg_id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
            request.WritePropertyName("opts");
            request.WriteStartObject();
            if (values.Exists((Predicate<KeyValuePair<MailChimpField, string>>) (entry => entry.Key.ApiName == "name")))
            {
              request.WritePropertyName("name");
              KeyValuePair<MailChimpField, string> namePair = values.FirstOrDefault<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name"));
              this.WriteValue((JsonPayloadWriter) request, namePair);
            }
            request.WriteEndObject();
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          case "interestgroupings":
            // One grouping update is made per changed form_field or name pair.
            List<ApiRequestConfig> groupingRequests = new List<ApiRequestConfig>();
            foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "form_field" || entry.Key.ApiName == "name")))
            {
              ApiRequestConfig groupingRequest = new ApiRequestConfig();
              groupingRequest.MethodUrl = "lists/interest-grouping-update";
              groupingRequest.WriteStartObject();
              groupingRequest.WritePropertyName("apikey");
              groupingRequest.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
              groupingRequest.WritePropertyName("grouping_id");
              this.WriteValue((JsonPayloadWriter) groupingRequest, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
              groupingRequest.WritePropertyName("name");
              // form_field is sent with the name type. Example: SET on columns with ApiNames name
              // and form_field gives two requests, named "name" and "type".
              groupingRequest.WriteValue((object) (pair.Key.ApiName == "form_field" ? "type" : pair.Key.ApiName), DbType.String, null);
              groupingRequest.WritePropertyName("value");
              this.WriteValue((JsonPayloadWriter) groupingRequest, pair);
              groupingRequest.WriteEndObject();
              groupingRequests.Add(groupingRequest);
            }
            // More than one request becomes a composite of the first two. Exactly one is used
            // alone.
            if (groupingRequests.Count > 1)
            {
              this.result = (ExpressionBase) new CompositeExpression((ExpressionBase) groupingRequests[0], (ExpressionBase) groupingRequests[1]);
              break;
            }
            this.result = (ExpressionBase) groupingRequests[0];
            break;
          case "interestgroups":
            request.MethodUrl = "lists/interest-group-update";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("grouping_id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "grouping_id")));
            // Example: SET Name = @new WHERE ListId = @l AND <grouping_id column> = @g AND Name =
            // @old gives name pairs @old then @new, so old_name binds @old through First and
            // new_name binds @new through Last.
            request.WritePropertyName("old_name");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name")));
            request.WritePropertyName("new_name");
            this.WriteValue((JsonPayloadWriter) request, values.Last<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name")));
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          case "listmergefields":
            request.MethodUrl = "lists/merge-var-update";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("tag");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "tag")));
            request.WritePropertyName("options");
            request.WriteStartObject();
            // Every pair other than ListId and Tag goes into options, including any WHERE keys.
            foreach (KeyValuePair<MailChimpField, string> pair in values.Where<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name != "ListId" && entry.Key.Name != "Tag")))
            {
              request.WritePropertyName(pair.Key.ApiName);
              this.WriteValue((JsonPayloadWriter) request, pair);
            }
            // A Tag in both WHERE and SET means a rename. The last tag pair, from SET, becomes
            // options.tag while the first stays as the top-level tag.
            if (values.Count<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "Tag")) > 1)
            {
              request.WritePropertyName("tag");
              this.WriteValue((JsonPayloadWriter) request, values.Last<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "tag")));
            }
            request.WriteEndObject();
            request.WriteEndObject();
            this.result = (ExpressionBase) request;
            break;
          default:
            throw new NotSupportedException(string.Format("Object '{0}' doesn't support the Update operation.", (object) this.table.Name));
        }
      }

      /// <summary>
      /// Builds a delete request. Every WHERE clause value is cast to SqlParameter, so the keys
      /// must be given as parameters.
      /// </summary>
      internal void BuildDeleteRequest(SqlDmlStatement statement)
      {
        this.AddFilterClauses(((SqlDelete) statement).Where);
        List<KeyValuePair<MailChimpField, string>> values = new List<KeyValuePair<MailChimpField, string>>();
        // Unlike update, every clause enters values here, with no filter on value type.
        foreach (FilterClause filter in this.filters)
          values.Add(new KeyValuePair<MailChimpField, string>((MailChimpField) this.table.GetTable(filter.Column), this.context[((SqlParameter) filter.Value).Name].Name));
        ApiRequestConfig request = new ApiRequestConfig();
        request.WriteStartObject();
        this.context.Add(":apikey", DbType.String, (object) null);
        request.WritePropertyName("apikey");
        request.AddPlaceholder(this.context.IndexOf(":apikey"), null, null);
        switch (this.table.Name.ToLowerInvariant())
        {
          case "campaigns":
            request.MethodUrl = "campaigns/delete";
            request.WritePropertyName("cid");
            // campaigns/delete needs only cid.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
            break;
          case "folders":
            request.MethodUrl = "folders/del";
            request.WritePropertyName("fid");
            // Folders need both fid and type.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "folder_id")));
            request.WritePropertyName("type");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "type")));
            break;
          case "templates":
            request.MethodUrl = "templates/del";
            request.WritePropertyName("template_id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
            break;
          // Removal goes through unsubscribe.
          case "listmembers":
            request.MethodUrl = "lists/unsubscribe";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("email");
            request.WriteStartObject();
            request.WritePropertyName("leid");
            // The member is identified by ListId and the leid column.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "leid")));
            request.WriteEndObject();
            request.WritePropertyName("delete_member");
            // delete_member is true, and no goodbye or notification mail is requested.
            request.WriteValue((object) true, DbType.Boolean, null);
            request.WritePropertyName("send_goodbye");
            request.WriteValue((object) false, DbType.Boolean, null);
            request.WritePropertyName("send_notify");
            request.WriteValue((object) false, DbType.Boolean, null);
            break;
          case "savedsegments":
            request.MethodUrl = "lists/segment-del";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("seg_id");
            // Saved and static segments both need ListId and the segment id.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
            break;
          case "staticsegments":
            request.MethodUrl = "lists/static-segment-del";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("seg_id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
            break;
          case "interestgroupings":
            request.MethodUrl = "lists/interest-grouping-del";
            request.WritePropertyName("grouping_id");
            // Only the grouping id is sent; no list id is needed.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "id")));
            break;
          case "interestgroups":
            request.MethodUrl = "lists/interest-group-del";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("grouping_id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "grouping_id")));
            request.WritePropertyName("group_name");
            // A group is named by ListId, grouping_id and the group name.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "name")));
            break;
          case "listmergefields":
            request.MethodUrl = "lists/merge-var-del";
            request.WritePropertyName("id");
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.Name == "ListId")));
            request.WritePropertyName("tag");
            // A merge field is named by ListId and tag.
            this.WriteValue((JsonPayloadWriter) request, values.First<KeyValuePair<MailChimpField, string>>((Func<KeyValuePair<MailChimpField, string>, bool>) (entry => entry.Key.ApiName == "tag")));
            break;
          default:
            throw new NotSupportedException(string.Format("Object '{0}' doesn't support the Delete operation.", (object) this.table.Name));
        }
        // Closes the root object for every delete case.
        request.WriteEndObject();
        this.result = (ExpressionBase) request;
      }

      internal void AddFilterClauses(SqlNode condition)
      {
        if (RequestBuilder.IsLogicalOperation(condition))
        {
          this.AddFilterClauses(((SqlBinary) condition).Left);
          this.AddFilterClauses(((SqlBinary) condition).Right);
        }
        else
        {
          // Any leaf that is not a binary node throws InvalidOperationException naming the node
          // type.
          if (condition.Type != SqlNodeType.Binary)
            throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", (object) condition.Type.ToString()));
          SqlBinary sqlBinary = (SqlBinary) condition;
          // The column must be on the left and the value on the right; the left operand is cast to
          // SqlColumn.
          FilterClause filterClause = new FilterClause(((SqlColumn) sqlBinary.Left).Name, sqlBinary.Operation);
          filterClause.Value = sqlBinary.Right;
          this.filters.Add(filterClause);
        }
      }

      /// <summary>
      /// True only for binary And or Or nodes. Comparisons return false and are treated as leaves.
      /// </summary>
      private static bool IsLogicalOperation(SqlNode node)
      {
        if (node.Type == SqlNodeType.Binary && (((SqlBinary) node).Operation == BinaryOperation.And || ((SqlBinary) node).Operation == BinaryOperation.Or))
          return true;
        return false;
      }

      /// <summary>
      /// Writes a filter's value at the writer's current property. A parameter becomes a
      /// placeholder bound to its context index and field metadata. A constant is written with the
      /// field's DbType.
      /// </summary>
      private void WriteFilterValue(JsonPayloadWriter writer, FilterClause filter)
      {
        ColumnMetadata field = (MailChimpField) this.table.GetTable(filter.Column);
        // The comparison operator plays no part in what is written.
        if (filter.Value.Type == SqlNodeType.Parameter)
          writer.AddPlaceholder(this.context.IndexOf(((SqlParameter) filter.Value).Name), field, (object) null);
        else
          writer.WriteValue(((SqlConstant) filter.Value).Value, field.DbType, field);
      }

      /// <summary>
      /// Starts a new row in the buffer and stores the filter's value under the field's Name.
      /// </summary>
      private void SetFilterValue(RowBuffer target, FilterClause filter)
      {
        target.NewRow2();
        ColumnMetadata field = (MailChimpField) this.table.GetTable(filter.Column);
        // A parameter is bound by its context index; a constant is stored directly.
        if (filter.Value.Type == SqlNodeType.Parameter)
          target.AddNamedColumn(field.Name, this.context.IndexOf(((SqlParameter) filter.Value).Name), field, (object) null);
        else
          target.SetValue(field.Name, ((SqlConstant) filter.Value).Value);
      }

      /// <summary>
      /// Writes a placeholder for a property name already written. The pair's Value is a parameter
      /// name, resolved here to its index.
      /// </summary>
      private void WriteValue(JsonPayloadWriter writer, KeyValuePair<MailChimpField, string> pair)
      {
        writer.AddPlaceholder(this.context.IndexOf(pair.Value), pair.Key, (object) null);
      }

      /// <summary>
      /// Like WriteValue, except the property name is passed along with the placeholder, so no
      /// WritePropertyName call comes before it.
      /// </summary>
      private void WriteNamedValue(JsonPayloadWriter writer, KeyValuePair<MailChimpField, string> pair, string name)
      {
        writer.WriteFieldPlaceholder(this.context.IndexOf(pair.Value), (ColumnMetadata) pair.Key, name, (object) null);
      }

      /// <summary>
      /// One flattened WHERE comparison: a column name, its operator and the right-hand node, which
      /// the builder reads as either a parameter or a constant.
      /// </summary>
      private class FilterClause
      {
        /// <summary>
        /// eqa, eqb and eqc are the backing fields of Column, Operator and Value.
        /// </summary>
        private string eqa;
        private BinaryOperation eqb;
        private SqlNode eqc;

        public string Column
        {
          get
          {
            return this.eqa;
          }
          set
          {
            this.eqa = value;
          }
        }

        public BinaryOperation Operator
        {
          get
          {
            return this.eqb;
          }
          set
          {
            this.eqb = value;
          }
        }

        public SqlNode Value
        {
          get
          {
            return this.eqc;
          }
          set
          {
            this.eqc = value;
          }
        }

        /// <summary>
        /// Leaves all three members at their defaults.
        /// </summary>
        public FilterClause()
        {
        }

        /// <summary>
        /// Value is set separately by AddFilterClauses after construction.
        /// </summary>
        public FilterClause(string column, BinaryOperation operation)
        {
          this.Column = column;
          this.Operator = operation;
        }
      }
    }
  }
}
