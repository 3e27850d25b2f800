/*
 * Turns parsed SQL SELECT, INSERT, UPDATE and DELETE statements into REST request descriptions: a
 * URL writer holding literal text and parameter placeholders and, for writes, a JSON body writer.
 * Each write entry point checks HasIdField. When it is set, a "Select…" variant pairs a lookup URL
 * on a parent list with a second writer whose URL targets that parent's "/lines" collection with
 * paging. Otherwise a basic variant addresses the table's own list, adding an account prefix for
 * pageable tables or formatting ListName with the access token. Written values are always
 * placeholders indexed into the parameter collection. SelectUrlBuilder turns a WHERE tree into
 * search query parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Devart.Data;
using Devart.Data.FreshBooks;
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
    /// <summary>
    /// Stateless except for SelectUrlBuilder instances, which are created per call; the only shared
    /// object that gets changed is the caller's parameter collection, which AddInclude may extend
    /// with ":page".
    /// </summary>
    internal static class RestCommandFactory
    {
        /// <summary>
        /// The builder holds no URL until PopulateSelect runs, so GetResult must only be called
        /// after it.
        /// </summary>
        internal static DateUtcAdapter Select(TableDefinition apiInfo, SqlSelect select, IParameterCollection provider, RequestContext cmdParams)
        {
            SelectUrlBuilder result = new SelectUrlBuilder(provider, apiInfo, cmdParams);

            result.PopulateSelect(select);

            return result.GetResult();
        }

        /// <summary>
        /// Tables with an id field are written through their parent's lines collection, so they
        /// need the two-request form; all others post directly to their list.
        /// </summary>
        internal static RequestResult Insert(TableDefinition apiInfo, SqlInsert insert, IParameterCollection provider, RequestContext cmdParams)
        {
            if (apiInfo.HasIdField)
                return SelectInsert(apiInfo, insert, provider, cmdParams);
            else
                return BasicInsert(apiInfo, insert, provider, cmdParams);
        }

        /// <summary>
        /// The URL is "{prefix}{ListName}" with no trailing slash, and the body has the shape
        /// {Endpoint: {column: value, parent: {column: value}}}. Flat columns are written before
        /// nested groups, so within the inner object plain properties always come first.
        /// </summary>
        internal static RequestResult BasicInsert(TableDefinition apiInfo, SqlInsert insert, IParameterCollection provider, RequestContext cmdParams)
        {
            DateFormatSettings upsert = new DateFormatSettings(apiInfo.Name);
            DateUtcAdapter upsertContent = new DateUtcAdapter();
            // Each pair keeps the column's position in the INSERT column list, because that same
            // position selects the matching entry in insert.Values later in WriteColumnValue. The
            // cast assumes every name resolves to a ColumnDefinition.
            IEnumerable<KeyValuePair<ColumnDefinition, int>> parameters = insert.Columns.Select((c, index) => new KeyValuePair<ColumnDefinition, int>((ColumnDefinition)apiInfo.GetTable(c.Name), index));
            IEnumerable<KeyValuePair<ColumnDefinition, int>> noNestedParameters = parameters.Where(p => !p.Key.HasParentPath);
            IEnumerable<KeyValuePair<ColumnDefinition, int>> nestedParameters = parameters.Where(p => p.Key.HasParentPath);
            
            // Pageable tables are addressed under the account path; other tables carry a format
            // slot in ListName that receives the access token instead.
            if (apiInfo.IsPageable)
            {
                upsertContent.Add("accounting/account/" + cmdParams.GetAccountId() + "/");
                upsertContent.Add(apiInfo.ListName);
            }
            else
                upsertContent.Add(string.Format(apiInfo.ListName, cmdParams.GetAccessToken()));

            // Two objects are opened, the outer one for the whole body and the inner one named
            // after Endpoint, and both are closed after the fields are written.
            upsert.WriteStartObject();
            upsert.WritePropertyName(apiInfo.Endpoint);
            upsert.WriteStartObject();

            // no nested parameters
            GenerateUpsertRequest(upsert, insert, provider, noNestedParameters);

            // nested parameters
            GenerateNestedUpsertRequest(upsert, insert, provider, nestedParameters, 0);
            
            upsert.WriteEndObject();
            upsert.WriteEndObject();

            // The endpoint name is passed along with the URL and the body.
            return new RequestResult(upsertContent, upsert, apiInfo.Endpoint);
        }

        /// <summary>
        /// The resource actually addressed is the parent table, found by looking up IdField through
        /// Database().GetColumn. Both URLs embed the parent id taken from the inserted key column:
        /// the lookup URL is "{prefix}{parentList}/{id}" and the writer's URL is
        /// "{prefix}{parentList}/{id}/lines?per_page=100&amp;page={:page}". The body is a bare
        /// object without an Endpoint wrapper.
        /// </summary>
        internal static RequestResult SelectInsert(TableDefinition apiInfo, SqlInsert insert, IParameterCollection provider, RequestContext cmdParams)
        {
            CompositeIdColumn selectInsert = new CompositeIdColumn(apiInfo, cmdParams);
            BooleanAdapter query = new BooleanAdapter();
            TableDefinition cApi = (TableDefinition)apiInfo.Database().GetColumn(apiInfo.IdField);
            IEnumerable<KeyValuePair<ColumnDefinition, int>> parameters = insert.Columns.Select((c, index) => new KeyValuePair<ColumnDefinition, int>((ColumnDefinition)apiInfo.GetTable(c.Name), index));
            
            // Single throws when the INSERT lists no key column or more than one, so exactly one
            // key value must be supplied.
            KeyValuePair<ColumnDefinition, int> getterParameter = parameters.Single(p => p.Key.IsKey);
            // The key value must be a SQL parameter, not a constant, or this cast fails; query_id
            // is that parameter's position in the collection.
            int query_id = provider.IndexOf(((SqlParameter)insert.Values[getterParameter.Value]).Name);
           
            if (apiInfo.IsPageable)
            {
                query.Add("accounting/account/" + cmdParams.GetAccountId() + "/");
            }

            query.Add(cApi.ListName + "/");
            query.AddPlaceholder(query_id, null, null);

            if (apiInfo.IsPageable)
            {
                selectInsert.Adapter.Add("accounting/account/" + cmdParams.GetAccountId() + "/");
            }

            selectInsert.Adapter.Add(cApi.ListName + "/");
            selectInsert.Adapter.AddPlaceholder(query_id, null, null);
            selectInsert.Adapter.Add("/lines");
            // This may add ":page" to the parameter collection, so the collection is changed as a
            // side effect of building the insert.
            AddInclude(selectInsert.Adapter, provider, true);
            ((RecordJsonExporter)selectInsert).SetIdColumnIndex(query_id);
            
            selectInsert.FormatSettings.WriteStartObject();

            // The key column is left out of the body because it already appears in the URL as the
            // parent id.
            IEnumerable<KeyValuePair<ColumnDefinition, int>> noNestedParameters = parameters.Where(p => !p.Key.HasParentPath && !p.Key.IsKey);
            IEnumerable<KeyValuePair<ColumnDefinition, int>> nestedParameters = parameters.Where(p => p.Key.HasParentPath && !p.Key.IsKey);

            // no nested parameters
            GenerateUpsertRequest(selectInsert.FormatSettings, insert, provider, noNestedParameters);

            // nested parameters
            GenerateNestedUpsertRequest(selectInsert.FormatSettings, insert, provider, nestedParameters, 0);

            selectInsert.FormatSettings.WriteEndObject();

            // The endpoint is empty because the body has no wrapper property; the trailing true
            // matches the two-request form used by the other Select variants.
            return new RequestResult(query, selectInsert, string.Empty, true);
        }

        /// <summary>
        /// An UPDATE that sets the SQL column named "state" (matched case-insensitively) together
        /// with other columns is split in two. For SET state=:s, name=:n the first request's body
        /// holds only vis_state and the second holds name. If "state" is the only column, a single
        /// unfiltered request is made.
        /// </summary>
        internal static DataObjectBase Update(TableDefinition apiInfo, SqlUpdate update, IParameterCollection provider, RequestContext cmdParams)
        {
            if (apiInfo.HasIdField)
                return SelectUpdate(apiInfo, update, provider, cmdParams);

            if (update.Columns.Exists(c => c.Name.ToLower() == "state") && update.Columns.Count > 1)
            {
                RequestResult columnsRequest = UpdateNoRequiredColumns(apiInfo, update, provider, cmdParams, true);
                RequestResult requiredRequest = UpdateNoRequiredColumns(apiInfo, update, provider, cmdParams, false);

                return new CombinedRequestResult(columnsRequest, requiredRequest);
            }
            else
                return UpdateNoRequiredColumns(apiInfo, update, provider, cmdParams, null);
        }

        /// <summary>
        /// SetRequired selects the columns: null keeps all of them, true keeps only the API column
        /// "vis_state", and false keeps every other column. The WHERE must be a single binary node
        /// whose right side is a parameter, and that parameter becomes the id in
        /// "{prefix}{list}/{id}".
        /// </summary>
        internal static RequestResult UpdateNoRequiredColumns(TableDefinition apiInfo, SqlUpdate update, IParameterCollection provider, RequestContext cmdParams, bool? SetRequired)
        {
            DateFormatSettings upsert = new DateFormatSettings(apiInfo.Name);
            DateUtcAdapter upsertContent = new DateUtcAdapter();
            SqlBinary where = (SqlBinary)update.Where;
            
            if (apiInfo.IsPageable)
            {
                upsertContent.Add("accounting/account/" + cmdParams.GetAccountId() + "/");
                upsertContent.Add(apiInfo.ListName + "/");
            }
            else
                upsertContent.Add(string.Format(apiInfo.ListName, cmdParams.GetAccessToken()) + "/");

            int id = provider.IndexOf(((SqlParameter)where.Right).Name);
            upsertContent.AddPlaceholder(id, null, null);
            // The body writer also receives the id index, the same one already placed in the URL.
            upsert.SetIdColumnIndex(id);
            upsert.WriteStartObject();
            upsert.WritePropertyName(apiInfo.Endpoint);
            upsert.WriteStartObject();
                      
            IEnumerable<KeyValuePair<ColumnDefinition, int>> parameters = update.Columns.Select((c, index) => new KeyValuePair<ColumnDefinition, int>((ColumnDefinition)apiInfo.GetTable(c.Name), index));
            
            // Filtering by ColumnName keeps the original statement positions in each pair, so
            // values still line up with update.Values.
            if (SetRequired.HasValue)
                parameters = SetRequired.Value ? parameters.Where(c => c.Key.ColumnName == "vis_state") : parameters.Where(c => c.Key.ColumnName != "vis_state");
            
            IEnumerable<KeyValuePair<ColumnDefinition, int>> noNestedParameters = parameters.Where(p => !p.Key.HasParentPath);
            IEnumerable<KeyValuePair<ColumnDefinition, int>> nestedParameters = parameters.Where(p => p.Key.HasParentPath);

            // no nested parameters
            GenerateUpsertRequest(upsert, update, provider, noNestedParameters);

            // nested parameters
            GenerateNestedUpsertRequest(upsert, update, provider, nestedParameters, 0);
           
            upsert.WriteEndObject();
            upsert.WriteEndObject();

            return new RequestResult(upsertContent, upsert, apiInfo.Endpoint);
        }

        /// <summary>
        /// Built like SelectInsert, except that the id is written through AddBooleanColumn with
        /// true. Here key columns are not removed from the body, and the result carries no endpoint
        /// or flag.
        /// </summary>
        internal static RequestResult SelectUpdate(TableDefinition apiInfo, SqlUpdate update, IParameterCollection provider, RequestContext cmdParams)
        {
            IdColumn selectUpdate = new IdColumn(apiInfo, cmdParams);
            BooleanAdapter query = new BooleanAdapter();
            SqlBinary where = (SqlBinary)update.Where;
            int query_id = provider.IndexOf(((SqlParameter)where.Right).Name);
            TableDefinition cApi = (TableDefinition)apiInfo.Database().GetColumn(apiInfo.IdField);

            if (apiInfo.IsPageable)
            {
                query.Add("accounting/account/" + cmdParams.GetAccountId() + "/");
            }

            query.Add(cApi.ListName + "/");
            // The same id index is written into both the lookup URL and the lines URL, so a single
            // parameter value drives both.
            query.AddBooleanColumn(query_id, true);

            if (apiInfo.IsPageable)
            {
                selectUpdate.Adapter.Add("accounting/account/" + cmdParams.GetAccountId() + "/");
            }

            selectUpdate.Adapter.Add(cApi.ListName + "/");
            selectUpdate.Adapter.AddBooleanColumn(query_id, true);
            selectUpdate.Adapter.Add("/lines");
            AddInclude(selectUpdate.Adapter, provider, true);
            selectUpdate.SetIdColumnIndex(query_id);
            selectUpdate.FormatSettings.WriteStartObject();

            // Both sequences re-run the column mapping, so GetTable is called twice for each
            // column.
            IEnumerable<KeyValuePair<ColumnDefinition, int>> noNestedParameters = update.Columns.Select((c, index) => new KeyValuePair<ColumnDefinition, int>((ColumnDefinition)apiInfo.GetTable(c.Name), index)).Where(p => !p.Key.HasParentPath);
            IEnumerable<KeyValuePair<ColumnDefinition, int>> nestedParameters = update.Columns.Select((c, index) => new KeyValuePair<ColumnDefinition, int>((ColumnDefinition)apiInfo.GetTable(c.Name), index)).Where(p => p.Key.HasParentPath);

            // no nested parameters
            GenerateUpsertRequest(selectUpdate.FormatSettings, update, provider, noNestedParameters);

            // nested parameters
            GenerateNestedUpsertRequest(selectUpdate.FormatSettings, update, provider, nestedParameters, 0);
           
            selectUpdate.FormatSettings.WriteEndObject();

            return new RequestResult(query, selectUpdate);
        }

        /// <summary>
        /// Dispatches on HasIdField in the same way as Insert.
        /// </summary>
        internal static RequestResult Delete(TableDefinition apiInfo, SqlDelete delete, IParameterCollection provider, RequestContext cmdParams)
        {
            if (apiInfo.HasIdField)
                return SelectDelete(apiInfo, delete, provider, cmdParams);
            else
                return BasicDelete(apiInfo, delete, provider, cmdParams);
        }


        /// <summary>
        /// The URL is "{prefix}{list}/{id}". For cacheable tables the delete carries the body
        /// {Endpoint: {vis_state: 1}}, a visibility change rather than an empty request; for other
        /// tables the body writer stays empty. The fourth constructor argument follows IsCacheable,
        /// so it is true exactly when a body exists.
        /// </summary>
        internal static RequestResult BasicDelete(TableDefinition apiInfo, SqlDelete delete, IParameterCollection provider, RequestContext cmdParams)
        {
            DateFormatSettings jsonGenerator = new DateFormatSettings();
            DateUtcAdapter query = new DateUtcAdapter();
            SqlBinary where = (SqlBinary)delete.Where;
            int query_id = provider.IndexOf(((SqlParameter)where.Right).Name);
            
            if (apiInfo.IsPageable)
            {
                query.Add("accounting/account/" + cmdParams.GetAccountId() + "/");
                query.Add(apiInfo.ListName + "/");
            }
            else
                query.Add(string.Format(apiInfo.ListName, cmdParams.GetAccessToken()) + "/");

            query.AddPlaceholder(query_id, null, null);

            if (apiInfo.IsCacheable)
            {
                jsonGenerator.SetIdColumnIndex(query_id);
                jsonGenerator.WriteStartObject();
                jsonGenerator.WritePropertyName(apiInfo.Endpoint);
                jsonGenerator.WriteStartObject();
                jsonGenerator.WritePropertyName("vis_state");
                // The 1 is written as an Int32 literal, not a placeholder, so it does not depend
                // on any parameter.
                jsonGenerator.WriteValue(1, DbType.Int32, null);
                jsonGenerator.WriteEndObject();
                jsonGenerator.WriteEndObject();
            }

            return new RequestResult(query, jsonGenerator, apiInfo.Endpoint, apiInfo.IsCacheable);
        }

        /// <summary>
        /// Pairs a lookup URL on the parent list with a paged "/lines" URL, both keyed by the WHERE
        /// parameter; no JSON body is written here.
        /// </summary>
        internal static RequestResult SelectDelete(TableDefinition apiInfo, SqlDelete delete, IParameterCollection provider, RequestContext cmdParams)
        {
            DeleteRequestWriter deleteGenerator = new DeleteRequestWriter(apiInfo, cmdParams);
            BooleanAdapter query = new BooleanAdapter();
            SqlBinary where = (SqlBinary)delete.Where;
            int query_id = provider.IndexOf(((SqlParameter)where.Right).Name);

            if (apiInfo.IsPageable)
            {
                query.Add("accounting/account/" + cmdParams.GetAccountId() + "/");
            }

            TableDefinition cApi = (TableDefinition)apiInfo.Database().GetColumn(apiInfo.IdField);
            query.Add(cApi.ListName + "/");
            query.AddBooleanColumn(query_id, true);
            if (apiInfo.IsPageable)
                deleteGenerator.Adapter.Add("accounting/account/" + cmdParams.GetAccountId() + "/");

            deleteGenerator.Adapter.Add(cApi.ListName + "/");
            deleteGenerator.Adapter.AddBooleanColumn(query_id, true);

            deleteGenerator.Adapter.Add("/lines");
            AddInclude(deleteGenerator.Adapter, provider, true);

            deleteGenerator.SetIdColumnIndex(query_id);

            return new RequestResult(query, deleteGenerator, string.Empty, true);
        }

        /// <summary>
        /// Writes name/placeholder pairs into whatever object the caller has already opened; the
        /// caller owns the opening and closing.
        /// </summary>
        private static void GenerateUpsertRequest(DateFormatSettings generator, SqlUpdateStatementBase statement, IParameterCollection provider, IEnumerable<KeyValuePair<ColumnDefinition, int>> parameters)
        {
            foreach (KeyValuePair<ColumnDefinition, int> parameter in parameters)
            {
                generator.WritePropertyName(parameter.Key.ColumnName);
                WriteColumnValue(generator, statement, provider, parameter);
            }
        }

        /// <summary>
        /// Groups columns by their path segment at this depth and writes each group as an object
        /// named after that segment. Columns whose path ends here become its properties, and longer
        /// paths recurse one level down. For example, street with path [address] and lat with path
        /// [address, geo] give "address": {"street": …, "geo": {"lat": …}}. Every column passed in
        /// must have more than depth path entries, or the indexing throws.
        /// </summary>
        private static void GenerateNestedUpsertRequest(DateFormatSettings generator, SqlUpdateStatementBase statement, IParameterCollection provider, IEnumerable<KeyValuePair<ColumnDefinition, int>> parameters, int depth)
        {
            foreach (IGrouping<string, KeyValuePair<ColumnDefinition, int>> group in parameters.GroupBy(p => p.Key.ParentPath[depth]))
            {
                generator.WritePropertyName(group.Key);

                IEnumerable<KeyValuePair<ColumnDefinition, int>> lastLevelParameters = group.Where(p => p.Key.ParentPath.Length == depth + 1);
                IEnumerable<KeyValuePair<ColumnDefinition, int>> deeperParameters = group.Where(p => p.Key.ParentPath.Length > depth + 1);

                generator.WriteStartObject();

                foreach (KeyValuePair<ColumnDefinition, int> parameter in lastLevelParameters)
                {
                    generator.WritePropertyName(parameter.Key.ColumnName);
                    WriteColumnValue(generator, statement, provider, parameter);
                }

                // Every deeper column has a path longer than depth + 1, so the recursive call
                // meets its own precondition.
                if (deeperParameters.Count() > 0)
                    GenerateNestedUpsertRequest(generator, statement, provider, deeperParameters, depth + 1);

                generator.WriteEndObject();
            }
        }

        /// <summary>
        /// parameter.Value is the column's position in the statement, which selects its value node;
        /// that node must be a SqlParameter. Columns whose Ordinal equals the Enum native type get
        /// an array placeholder labelled with DisplayName, and all other columns get a plain
        /// placeholder.
        /// </summary>
        private static void WriteColumnValue(DateFormatSettings generator, SqlUpdateStatementBase statement, IParameterCollection provider, KeyValuePair<ColumnDefinition, int> parameter)
        {
            int index = provider.IndexOf(((SqlParameter)statement.Values[parameter.Value]).Name);

            if (parameter.Key.Ordinal == (int)NativeType.Enum)
                generator.AddArrayPlaceholder(index, parameter.Key, parameter.Key.DisplayName);
            else
                generator.AddPlaceholder(index, parameter.Key, null);
        }

        /// <summary>
        /// Appends paging as "?per_page=100&amp;page={:page}", or with a leading "&amp;" when
        /// placeSymbol is false. ":page" is registered as an Int32 parameter if it is missing, so
        /// the page number can change between requests without rebuilding the URL. The 100 is a
        /// literal written with DbType.String.
        /// </summary>
        private static void AddInclude(SqlLiteralWriter generator, IParameterCollection provider, bool placeSymbol = true)
        {
            generator.Add((placeSymbol) ? "?" : "&");
            generator.Add("per_page=");
            generator.AddValue(100, DbType.String, null);
            if (!provider.Contains(":page")) provider.Add(":page", DbType.Int32, null);
            generator.Add("&page=");
            generator.AddPlaceholder(provider.IndexOf(":page"), null, null);
        }

        /// <summary>
        /// Builds one SELECT URL. isFirstParameter is shared by the filter, include and paging
        /// steps, so whichever query parameter is written first gets "?" and every later one gets
        /// "&amp;".
        /// </summary>
        private sealed class SelectUrlBuilder
        {
            private DateUtcAdapter url;
            private TableDefinition table;
            private IParameterCollection provider;
            private string accountId;
            private string accessToken;
            /// <summary>
            /// Starts true from the request context and is cleared once an explicit vis_state
            /// condition is written, which stops AppendFilters from adding its default pair of
            /// visibility filters.
            /// </summary>
            private bool hasSettings;
            private bool isFirstParameter = true;

            internal SelectUrlBuilder(IParameterCollection provider, TableDefinition table, RequestContext cmdParams)
            {
                this.provider = provider;
                this.table = table;
                this.accountId = cmdParams.GetAccountId();
                this.accessToken = cmdParams.GetAccessToken();
                this.hasSettings = cmdParams.HasSettings();
            }

            internal DateUtcAdapter GetResult()
            {
                return url;
            }

            /// <summary>
            /// Produces one of three shapes. Public tables go through BuildLinesUrl. A lone
            /// equality on a primary column gives "{prefix}{list}/{id}" plus includes, with no
            /// paging. Anything else gives a list URL with filters, includes and paging, for
            /// example WHERE Name = :n gives
            /// "{prefix}{list}?search[eqName]={:n}&amp;per_page=100&amp;page={:page}".
            /// </summary>
            internal void PopulateSelect(SqlSelect select)
            {
                url = new DateUtcAdapter();

                if (table.IsPublic)
                {
                    url = BuildLinesUrl(select.Where);
                    return;
                }

                // The cast throws if WHERE is a node other than a binary one; a missing WHERE
                // stays null and falls through to the list shape.
                SqlBinary keyCondition = GetKeyCondition((SqlBinary)select.Where);

                if (keyCondition != null)
                {
                    if (table.IsPageable)
                    {
                        url.Add("accounting/account/" + accountId + "/");
                        url.Add(table.ListName + "/");
                    }
                    else
                    {
                        url.Add(string.Format(table.ListName, accessToken) + "/");
                        // FormatString is set only for tables addressed through the access token,
                        // never for pageable ones.
                        url.FormatString = "charset=\"utf-8\"";
                    }

                    ColumnDefinition column = (ColumnDefinition)table.GetTable(((SqlColumn)keyCondition.Left).Name);
                    WriteValue(url, keyCondition.Right, column);
                    AppendIncludes(url);
                    return;
                }

                if (table.IsPageable)
                {
                    url.Add("accounting/account/" + accountId + "/");
                    url.Add(table.ListName);
                }
                else
                {
                    url.Add(string.Format(table.ListName, accessToken));
                    url.FormatString = "charset=\"utf-8\"";
                }

                // A table named "System" is addressed with a fixed "/0" segment after its list
                // name.
                if (table.Name == "System")
                    url.Add("/0");

                AppendFilters(url, select.Where as SqlBinary);
                AppendIncludes(url);
                // Passing isFirstParameter lets paging open the query string only when no filter
                // or include has done so.
                AddInclude(url, provider, isFirstParameter);
            }

            /// <summary>
            /// Reads up to three equalities: Id, parent name + "Id", and LineId. With Id, the URL
            /// is "{parentList}/{id}/{list}/{id}", the same node written twice with the boolean
            /// flag true and then false. With only the parent id, it is
            /// "{parentList}/{pid}/{list}", followed by "/{lineId}" or paging. With neither, it is
            /// the parent list with paging and "&amp;include[]=lines".
            /// </summary>
            private DateUtcAdapter BuildLinesUrl(SqlNode where)
            {
                BooleanAdapter result = new BooleanAdapter();
                TableDefinition parentTable = (TableDefinition)table.Database().GetColumn(table.IdField);
                SqlBinary idCondition = FindCondition(where as SqlBinary, "Id");
                SqlBinary parentIdCondition = FindCondition(where as SqlBinary, parentTable.Name + "Id");
                SqlBinary lineIdCondition = FindCondition(where as SqlBinary, "LineId");

                if (table.IsPageable)
                    result.Add("accounting/account/" + accountId + "/");

                if (idCondition != null)
                {
                    result.Add(parentTable.ListName + "/");
                    WriteBooleanValue(result, idCondition.Right, true);
                    result.Add("/" + table.ListName + "/");
                    WriteBooleanValue(result, idCondition.Right, false);
                }
                else if (parentIdCondition != null)
                {
                    result.Add(parentTable.ListName + "/");
                    WriteValue(result, parentIdCondition.Right, (ColumnDefinition)table.GetTable(((SqlColumn)parentIdCondition.Left).Name));
                    result.Add("/" + table.ListName);

                    if (lineIdCondition != null)
                    {
                        result.Add("/");
                        WriteValue(result, lineIdCondition.Right, (ColumnDefinition)table.GetTable(((SqlColumn)lineIdCondition.Left).Name));
                    }
                    else
                        AddInclude(result, provider, true);
                }
                else
                {
                    // Only this no-condition branch marks the result with IsTimestamp.
                    result.IsTimestamp = true;
                    result.Add(parentTable.ListName);
                    AddInclude(result, provider, true);
                    // Paging has already opened the query with "?", so the include is joined with
                    // "&".
                    AppendInclude(result, "lines", false);
                }

                return result;
            }

            /// <summary>
            /// Walks the condition twice. The first pass writes only vis_state terms, so they come
            /// first and open the query, and it clears hasSettings. The default visibility pair is
            /// added only if hasSettings is still set. The second pass writes all the other terms.
            /// For example, a cacheable table with WHERE Name = :n gives
            /// "?search[vis_state]=0&amp;search[vis_state]=1&amp;search[…]={:n}".
            /// </summary>
            private void AppendFilters(SqlLiteralWriter writer, SqlBinary condition)
            {
                if (table.IsCacheable && condition != null)
                    AppendCondition(condition, true);

                if (table.IsCacheable && hasSettings)
                {
                    // The first filter opens the query with "?" and the second is joined with
                    // "&", and after it every later parameter is joined with
                    // "&".
                    writer.Add("?search[vis_state]=0&search[vis_state]=1");
                    isFirstParameter = false;
                }

                if (condition != null)
                    AppendCondition(condition, false);
            }

            /// <summary>
            /// Used only by BuildLinesUrl; it does not consult or update isFirstParameter.
            /// </summary>
            private void AppendInclude(SqlLiteralWriter writer, string name, bool placeSymbol = false)
            {
                writer.Add(placeSymbol ? "?" : "&");
                writer.Add("include[]=" + name);
            }

            /// <summary>
            /// SingularName is a comma-separated list, so "a,b" becomes
            /// "?include[]=a&amp;include[]=b", or the same text led by "&amp;" once another
            /// parameter has been written. Tables with an empty or null SingularName get no
            /// include.
            /// </summary>
            private void AppendIncludes(SqlLiteralWriter writer)
            {
                if (!string.IsNullOrEmpty(table.SingularName))
                {
                    string[] names = table.SingularName.Split(',');
                    string includes = string.Join("&", names.Select(name => "include[]=" + name).ToArray());

                    if (isFirstParameter)
                    {
                        writer.Add("?");
                        isFirstParameter = false;
                    }
                    else
                        writer.Add("&");

                    writer.Add(includes);
                }
            }

            /// <summary>
            /// Splits AND nodes depth-first, left before right, and treats every other node as a
            /// leaf comparing a column with a value. Leaves are written to the url field, not to a
            /// writer argument, so output lands correctly only because PopulateSelect builds into
            /// that same url. Operators other than the six comparisons throw NotSupportedException.
            /// </summary>
            private void AppendCondition(SqlBinary condition, bool visibilityOnly)
            {
                if (condition.Operation == BinaryOperation.And)
                {
                    AppendCondition((SqlBinary)condition.Left, visibilityOnly);
                    AppendCondition((SqlBinary)condition.Right, visibilityOnly);
                    return;
                }

                ColumnDefinition column = (ColumnDefinition)table.GetTable(((SqlColumn)condition.Left).Name);

                // vis_state leaves are written only in the visibility pass and skipped silently in
                // the other pass, so each one appears once.
                if (column.ColumnName == "vis_state")
                {
                    if (visibilityOnly)
                    {
                        url.Add("?search[vis_state]=");
                        WriteValue(url, condition.Right, column);
                        hasSettings = false;
                        isFirstParameter = false;
                    }
                    return;
                }

                if (visibilityOnly)
                    return;

                // The separator is taken once per leaf, so even a leaf that writes two search
                // terms consumes only one "?".
                string separator = isFirstParameter ? "?" : "&";
                isFirstParameter = false;

                switch (condition.Operation)
                {
                    case BinaryOperation.Equals:
                        // When the column type has a range filter, equality is sent as both bounds
                        // with the same value, for example "?search[from]=5&search[to]=5" if the
                        // range names are from and to.
                        if (column.TypeInfo.HasFilter(FilterType.Between))
                        {
                            url.Add(string.Format("{0}search[{1}]=", separator, column.TypeInfo.GetFilter(FilterType.Between).Name));
                            WriteValue(url, condition.Right, column);
                            // The format string contains no {0}, so the separator argument is
                            // ignored and the second bound is always joined with "&".
                            url.Add(string.Format("&search[{1}]=", separator, column.TypeInfo.GetFilter(FilterType.Between).Name2));
                            WriteValue(url, condition.Right, column);
                            return;
                        }
                        url.Add(string.Format("{0}search[{1}]=", separator, column.TypeInfo.GetFilterName(FilterType.Equals)));
                        WriteValue(url, condition.Right, column);
                        return;
                    case BinaryOperation.NotEquals:
                        url.Add(string.Format("{0}search[{1}]=", separator, column.TypeInfo.GetFilterName(FilterType.NotEquals)));
                        WriteValue(url, condition.Right, column);
                        return;
                    // Strict bounds use the range's lower name (Name) and go through
                    // WriteDateValue with isLowerBound true, while >= uses the same name with a
                    // plain value.
                    case BinaryOperation.GreaterThan:
                        url.Add(string.Format("{0}search[{1}]=", separator, column.TypeInfo.GetFilter(FilterType.Between).Name));
                        WriteDateValue(url, condition.Right, column, true);
                        return;
                    case BinaryOperation.GreaterThanOrEquals:
                        url.Add(string.Format("{0}search[{1}]=", separator, column.TypeInfo.GetFilter(FilterType.Between).Name));
                        WriteValue(url, condition.Right, column);
                        return;
                    // Both < and <= use the upper range name (Name2); only the strict form goes
                    // through the date-bound path, with isLowerBound false.
                    case BinaryOperation.LessThan:
                        url.Add(string.Format("{0}search[{1}]=", separator, column.TypeInfo.GetFilter(FilterType.Between).Name2));
                        WriteDateValue(url, condition.Right, column, false);
                        return;
                    case BinaryOperation.LessThanOrEquals:
                        url.Add(string.Format("{0}search[{1}]=", separator, column.TypeInfo.GetFilter(FilterType.Between).Name2));
                        WriteValue(url, condition.Right, column);
                        return;
                    default:
                        throw new NotSupportedException(string.Format("'{0}' binary operation.", condition.Operation));
                }
            }

            /// <summary>
            /// A parameter node becomes a placeholder at its index in the collection; any other
            /// node is cast to SqlConstant and written as a literal with the column's DbType.
            /// </summary>
            private void WriteValue(DateUtcAdapter writer, SqlNode node, Devart.Data.ColumnDefinition column)
            {
                if (node.Type == SqlNodeType.Parameter)
                {
                    writer.AddPlaceholder(provider.IndexOf(((SqlParameter)node).Name), column, null);
                    return;
                }

                writer.AddValue(((SqlConstant)node).Value, column.DbType, column);
            }

            /// <summary>
            /// Follows the same parameter-or-constant split as WriteValue, but calls the adapter's
            /// date-specific methods and passes isLowerBound through.
            /// </summary>
            private void WriteDateValue(DateUtcAdapter writer, SqlNode node, Devart.Data.ColumnDefinition column, bool isLowerBound)
            {
                if (node.Type == SqlNodeType.Parameter)
                {
                    writer.AddDateColumn(provider.IndexOf(((SqlParameter)node).Name), column, isLowerBound);
                    return;
                }

                writer.SetDateValue(((SqlConstant)node).Value, column, isLowerBound);
            }

            /// <summary>
            /// Follows the same parameter-or-constant split, passing the boolean flag through to
            /// the adapter.
            /// </summary>
            private void WriteBooleanValue(BooleanAdapter writer, SqlNode node, bool value)
            {
                if (node.Type == SqlNodeType.Parameter)
                {
                    writer.AddBooleanColumn(provider.IndexOf(((SqlParameter)node).Name), value);
                    return;
                }

                writer.SetBooleanValue(((SqlConstant)node).Value, value);
            }

            /// <summary>
            /// Matches only when the whole WHERE is one equality on a primary column; an AND
            /// containing the key, or any other operator, returns null.
            /// </summary>
            private SqlBinary GetKeyCondition(SqlBinary condition)
            {
                if (condition == null || condition.Operation != BinaryOperation.Equals)
                    return null;

                if (!table.GetTable(((SqlColumn)condition.Left).Name).Primary)
                    return null;

                return condition;
            }

            /// <summary>
            /// Searches AND nodes depth-first, left before right, and returns the first equality
            /// whose resolved column Name equals columnName under ordinal, case-sensitive
            /// comparison. Leaves with any other operator, and a null condition, return null.
            /// </summary>
            private SqlBinary FindCondition(SqlBinary condition, string columnName)
            {
                if (condition == null)
                    return null;

                if (condition.Operation == BinaryOperation.And)
                {
                    SqlBinary found = FindCondition((SqlBinary)condition.Left, columnName);
                    if (found == null)
                        found = FindCondition((SqlBinary)condition.Right, columnName);
                    return found;
                }

                if (condition.Operation == BinaryOperation.Equals)
                {
                    // The comparison uses the Name of the resolved column definition rather than
                    // the name written in the SQL text.
                    Devart.Data.ColumnDefinition column = (Devart.Data.ColumnDefinition)table.GetTable(((SqlColumn)condition.Left).Name);
                    if (column.Name != columnName)
                        return null;
                    return condition;
                }

                return null;
            }
        }
    }
}
