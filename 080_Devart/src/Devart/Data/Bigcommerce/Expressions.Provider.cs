/*
 * Turns parsed SQL statement trees (SqlSelect, SqlInsert, SqlUpdate, SqlDelete) for a
 * BigcommerceTable into request objects: a URL path made of text fragments and parameter
 * placeholders, plus a JSON body for insert and update. Insert and update split the statement's
 * columns into three groups by flags on BigcommerceRequestOptions and write each group in a fixed
 * order. Columns that ProcessCustomFields set aside for CustomerGroups and ProductRules are then
 * written as table-specific objects. Selects go through SelectRequestBuilder, which walks the
 * WHERE tree to place equality values in the path or query string, or hands a few named tables to
 * their own routines. Every placeholder is an index into the shared IParameterCollection, so any
 * parameter the builder adds itself must be added before IndexOf is called for it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Bigcommerce
{
    internal static partial class RequestBuilder
    {
        /// <summary>
        /// Runs a new SelectRequestBuilder over the statement. The builder keeps its result in a
        /// field, so BuildFromSelect has to run before CurrentRequest; called the other way round,
        /// CurrentRequest returns null.
        /// </summary>
        internal static ApiRequest BuildSelect(BigcommerceTable entity, SqlSelect originalNode, IParameterCollection parameters)
        {
            SelectRequestBuilder selector = new SelectRequestBuilder(parameters, entity);
            selector.BuildFromSelect(originalNode);
            return selector.CurrentRequest();
        }

        /// <summary>
        /// Produces a JSON body with one placeholder per SET column and a path, stored in the
        /// converter's metadata, whose placeholders come from the WHERE clause. The casts below fix
        /// the WHERE shape. For alias-named tables it is a binary whose two sides are themselves
        /// comparisons with a parameter on the right. Otherwise it is one comparison with a
        /// parameter on the right.
        /// </summary>
        internal static JsonDataConverter BuildUpdate(BigcommerceTable entity, SqlUpdate original, IParameterCollection parameters, TimeSpan? timeout)
        {
            // Each column is paired with its position in original.Values, so the right value can
            // still be found after the pairs are filtered. For example, columns (Name, Price) give
            // (Name metadata, 0) and (Price metadata, 1). The Select is lazy and runs again each
            // time a filtered sequence below is enumerated.
            IEnumerable<KeyValuePair<BigcommerceRequestOptions, int>> columnIndexPairs = original.Columns.Select((column, index) => new KeyValuePair<BigcommerceRequestOptions, int>((BigcommerceRequestOptions)entity.GetTable(column.Name), index));
            // May replace columnIndexPairs with a filtered sequence. It returns the removed pairs,
            // or null for tables without special columns, and those pairs are written only by
            // AppendPerTableData.
            var parametersColumnIndexPairs = entity.ProcessCustomFields(original, ref columnIndexPairs);

            // The three filters split the pairs by HasClientSecret and IncludeDeleted, so each
            // pair falls into exactly one group.
            var readOnlyColumnPairs = columnIndexPairs.Where(pair => !pair.Key.HasClientSecret && pair.Key.IncludeDeleted);
            var writeOnlyColumnPairs = columnIndexPairs.Where(pair => !pair.Key.HasClientSecret && !pair.Key.IncludeDeleted);
            var nestedColumnPairs = columnIndexPairs.Where(pair => pair.Key.HasClientSecret);

            var request = new JsonDataConverter(timeout);
            request.WriteStartObject();

            // Write order inside the single JSON object: pairs without IncludeDeleted as plain
            // properties, then one nested object per ClientSecret value, then IncludeDeleted pairs
            // as field placeholders, then the per-table objects.
            AppendColumns(request, original, parameters, writeOnlyColumnPairs, false);
            AppendParams(request, original, parameters, nestedColumnPairs);
            AppendColumns(request, original, parameters, readOnlyColumnPairs, true);

            AppendPerTableData(entity, request, original, parameters, parametersColumnIndexPairs);

            request.WriteEndObject();
            // With an alias name, the placeholder for the right-hand comparison comes first. For
            // WHERE (Id = :p0) AND (ProductId = :p1), with AliasName "products" and SchemaName
            // "images", the path is "products/{:p1}/images/{:p0}".
            if (entity.HasAliasName)
            {
                SqlBinary @operator = (SqlBinary)original.Where;
                SqlBinary parameterOperator = (SqlBinary)@operator.Left;
                SqlBinary entityOperator = (SqlBinary)@operator.Right;

                request.GetMetadata().AppendText(entity.AliasName + "/");
                request.GetMetadata().AddPlaceholder(parameters.IndexOf(((SqlParameter)entityOperator.Right).Name), null, null);

                request.GetMetadata().AppendText("/" + entity.SchemaName + "/");
                request.GetMetadata().AddPlaceholder(parameters.IndexOf(((SqlParameter)parameterOperator.Right).Name), null, null);
            }
            else
            {
                // Without an alias the path is SchemaName followed by the parameter of the single
                // WHERE comparison, e.g. "items/{:p0}".
                SqlBinary @operator = (SqlBinary)original.Where;

                request.GetMetadata().AppendText(entity.SchemaName + "/");
                request.GetMetadata().AddPlaceholder(parameters.IndexOf(((SqlParameter)@operator.Right).Name), null, null);
            }

            return request;
        }

        /// <summary>
        /// Builds the body the same way as BuildUpdate. The path, however, ends at the collection
        /// name and has no trailing id placeholder.
        /// </summary>
        internal static JsonDataConverter BuildInsert(BigcommerceTable entity, SqlInsert original, IParameterCollection parameters, TimeSpan? timeout)
        {
            // Holds the name of the parameter that feeds the parent id in the path. It stays null
            // for tables without an alias name.
            string newIdentifierParameter = null;
            IEnumerable<KeyValuePair<BigcommerceRequestOptions, int>> columnIndexPairs = original.Columns.Select((column, index) => new KeyValuePair<BigcommerceRequestOptions, int>((BigcommerceRequestOptions)entity.GetTable(column.Name), index));
            var parametersColumnIndexPairs = entity.ProcessCustomFields(original, ref columnIndexPairs);

            if (entity.HasAliasName)
            {
                // For alias-named tables, exactly one column must have SkipValidation set; Single
                // throws if there is none or more than one. Its parameter becomes the path
                // placeholder, and the next line drops that column from the body. Its Values entry
                // must be a SqlParameter.
                newIdentifierParameter = ((SqlParameter)original.Values[columnIndexPairs.Single(pair => pair.Key.SkipValidation).Value]).Name;
                columnIndexPairs = columnIndexPairs.Where(pair => !pair.Key.SkipValidation);
            }

            // Same three-way split by HasClientSecret and IncludeDeleted as in BuildUpdate, so
            // each remaining pair is written once.
            var paramPairs = columnIndexPairs.Where(pair => !pair.Key.HasClientSecret && !pair.Key.IncludeDeleted);
            var readOnlyPairs = columnIndexPairs.Where(pair => !pair.Key.HasClientSecret && pair.Key.IncludeDeleted);
            var nestedPairs = columnIndexPairs.Where(pair => pair.Key.HasClientSecret);

            var request = new JsonDataConverter(timeout);
            request.WriteStartObject();

            AppendColumns(request, original, parameters, paramPairs, false);
            AppendParams(request, original, parameters, nestedPairs);
            AppendColumns(request, original, parameters, readOnlyPairs, true);

            AppendPerTableData(entity, request, original, parameters, parametersColumnIndexPairs);

            request.WriteEndObject();
            // Alias-named path: AliasName, then the parent id placeholder, then SchemaName, e.g.
            // "products/{:p3}/images".
            if (entity.HasAliasName)
            {
                request.GetMetadata().AppendText(entity.AliasName + "/");
                request.GetMetadata().AddPlaceholder(parameters.IndexOf(newIdentifierParameter), null, null);
                request.GetMetadata().AppendText("/" + entity.SchemaName);
            }
            else
            {
                request.GetMetadata().AppendText(entity.SchemaName);
            }

            return request;
        }

        /// <summary>
        /// Builds only a path, no body, and picks its layout from the table name and the WHERE
        /// shape. ProductVideos is excluded from the alias branch even though it uses AliasName,
        /// and gets a single-comparison layout in the else branch.
        /// </summary>
        internal static ApiCommand BuildDelete(BigcommerceTable entity, SqlDelete original, IParameterCollection parameters)
        {
            var deleter = new DeleteRequest();
            if (entity.HasAliasName && entity.Name() != "ProductVideos")
            {
                // ProductsBulkPricingRules with a single equality uses only that comparison. Other
                // operations on this table fall through to the two-comparison layout below.
                if (entity.Name() == "ProductsBulkPricingRules" && ((SqlBinary)original.Where).Operation == BinaryOperation.Equals)
                {
                    SqlBinary op = (SqlBinary)original.Where;

                    // When the compared column is primary, the path is
                    // "AliasName/SchemaName/{value}". For any other column the value sits between
                    // the two names: "AliasName/{value}/SchemaName".
                    if (entity.GetTable(((SqlColumn)op.Left).Name).Primary)
                    {
                        deleter.AppendText(entity.AliasName + "/" + entity.SchemaName + "/");
                        deleter.AddPlaceholder(parameters.IndexOf(((SqlParameter)op.Right).Name), null, null);
                    }
                    else
                    {
                        deleter.AppendText(entity.AliasName + "/");
                        deleter.AddPlaceholder(parameters.IndexOf(((SqlParameter)op.Right).Name), null, null);
                        deleter.AppendText("/" + entity.SchemaName);
                    }
                }
                else
                {
                    // Same layout as in BuildUpdate: the right comparison supplies the placeholder
                    // after AliasName, and the left comparison supplies the one after SchemaName.
                    SqlBinary @operator = (SqlBinary)original.Where;
                    SqlBinary parameterOperator = (SqlBinary)@operator.Left;
                    SqlBinary entityOperator = (SqlBinary)@operator.Right;

                    deleter.AppendText(entity.AliasName + "/");
                    deleter.AddPlaceholder(parameters.IndexOf(((SqlParameter)entityOperator.Right).Name), null, null);

                    deleter.AppendText("/" + entity.SchemaName + "/");
                    deleter.AddPlaceholder(parameters.IndexOf(((SqlParameter)parameterOperator.Right).Name), null, null);
                }
            }
            else
            {
                // A single comparison with a parameter on the right supplies the only placeholder.
                SqlBinary op = (SqlBinary)original.Where;

                // ProductVideos is prefixed with AliasName here, so its path is
                // "AliasName/SchemaName/{value}". Every other table in this branch gets
                // "SchemaName/{value}".
                if (entity.Name() != "ProductVideos")
                    deleter.AppendText(entity.SchemaName + "/");
                else
                    deleter.AppendText(entity.AliasName + "/" + entity.SchemaName + "/");
                deleter.AddPlaceholder(parameters.IndexOf(((SqlParameter)op.Right).Name), null, null);
            }

            return deleter;
        }

        /// <summary>
        /// Writes each pair as a property bound to the parameter at that pair's Values index. Each
        /// Values entry is cast to SqlParameter, so literal values are not accepted here. When
        /// isReadOnly is set, WriteFieldPlaceholder is given StoreHash as the property name, so no
        /// WritePropertyName call comes before it.
        /// </summary>
        private static void AppendColumns(JsonDataConverter request, SqlUpdateStatementBase original, IParameterCollection parameters, IEnumerable<KeyValuePair<BigcommerceRequestOptions, int>> columnPairs, bool isReadOnly)
        {
            foreach (var pair in columnPairs)
            {
                if (isReadOnly)
                    request.WriteFieldPlaceholder(parameters.IndexOf(((SqlParameter)original.Values[pair.Value]).Name), pair.Key, pair.Key.StoreHash, null);
                else
                {
                    request.WritePropertyName(pair.Key.StoreHash);
                    // Arrays use a named placeholder with the column's ResourcePath (rendered by
                    // RenderArray), while every other type uses a plain placeholder.
                    if (pair.Key.Ordinal == (int)NativeType.Array)
                        request.AddArrayPlaceholder(parameters.IndexOf(((SqlParameter)original.Values[pair.Value]).Name), pair.Key, pair.Key.ResourcePath);
                    else
                        request.AddPlaceholder(parameters.IndexOf(((SqlParameter)original.Values[pair.Value]).Name), pair.Key, null);
                }
            }
        }

        /// <summary>
        /// Writes one nested object per distinct ClientSecret and puts each pair's StoreHash
        /// property inside it. For example, pairs X and Y with ClientSecret "a" and Z with "b"
        /// produce "a": {X, Y}, "b": {Z}. GroupBy keeps groups in the order their keys first
        /// appear.
        /// </summary>
        private static void AppendParams(JsonDataConverter request, SqlUpdateStatementBase original, IParameterCollection parameters, IEnumerable<KeyValuePair<BigcommerceRequestOptions, int>> columnPairs)
        {
            foreach (var group in columnPairs.GroupBy(pair => pair.Key.ClientSecret))
            {
                request.WritePropertyName(group.Key);
                request.WriteStartObject();

                foreach (var pair in group)
                {
                    request.WritePropertyName(pair.Key.StoreHash);
                    if (pair.Key.Ordinal == (int)NativeType.Array)
                        request.AddArrayPlaceholder(parameters.IndexOf(((SqlParameter)original.Values[pair.Value]).Name), pair.Key, pair.Key.ResourcePath);
                    else
                        request.AddPlaceholder(parameters.IndexOf(((SqlParameter)original.Values[pair.Value]).Name), pair.Key, null);
                }

                request.WriteEndObject();
            }
        }

        /// <summary>
        /// The statement's column names are matched case-insensitively here, but each pair's column Name is compared with exact
        /// case.
        /// </summary>
        private static IEnumerable<KeyValuePair<BigcommerceRequestOptions, int>> ProcessCustomFields(this BigcommerceTable entity, SqlUpdateStatementBase original, ref IEnumerable<KeyValuePair<BigcommerceRequestOptions, int>> columnIndexPairs)
        {
            // Starts as null, so tables other than the two handled below return null and
            // AppendPerTableData writes nothing for them.
            IEnumerable<KeyValuePair<BigcommerceRequestOptions, int>> parametersColumnIndexPairs = null;

            // Only the presence of CategoryAccess_Type triggers the move. A statement that sets
            // CategoryAccess_Categories alone keeps that column in the general groups.
            if (entity.Name() == "CustomerGroups")
            {
                var result = original.Columns.Exists(column => column.Name.Equals("CategoryAccess_Type", StringComparison.InvariantCultureIgnoreCase));

                if (result)
                {
                    // This filter must be built before the reassignment on the next line. Where
                    // captures its source when called, so this line takes its pairs from the
                    // unfiltered sequence; in the other order it would always be empty.
                    parametersColumnIndexPairs = columnIndexPairs.Where(pair => pair.Key.Name == "CategoryAccess_Type" || pair.Key.Name == "CategoryAccess_Categories");
                    columnIndexPairs = columnIndexPairs.Where(pair => pair.Key.Name != "CategoryAccess_Type" && pair.Key.Name != "CategoryAccess_Categories");
                }
            }

            // Any one of the four adjuster columns moves all four adjuster pairs that are present
            // out of the general groups. The statement's column names are compared ignoring case.
            if (entity.Name() == "ProductRules")
            {
                var result = original.Columns.Exists(column => column.Name.Equals("PriceAdjuster_Type", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("PriceAdjuster_Value", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("WeightAdjuster_Type", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("WeightAdjuster_Value", StringComparison.InvariantCultureIgnoreCase));

                if (result)
                {
                    // Same order rule as above: the set-aside pairs are taken from the sequence as
                    // it was before the next line replaces it.
                    parametersColumnIndexPairs = columnIndexPairs.Where(pair => pair.Key.Name == "PriceAdjuster_Type" || pair.Key.Name == "PriceAdjuster_Value" || pair.Key.Name == "WeightAdjuster_Type" || pair.Key.Name == "WeightAdjuster_Value");
                    columnIndexPairs = columnIndexPairs.Where(pair => pair.Key.Name != "PriceAdjuster_Type" && pair.Key.Name != "PriceAdjuster_Value" && pair.Key.Name != "WeightAdjuster_Type" && pair.Key.Name != "WeightAdjuster_Value");
                }
            }

            return parametersColumnIndexPairs;
        }

        /// <summary>
        /// Writes the pairs that ProcessCustomFields set aside. A null set means the table had no
        /// special columns, and the method returns at once.
        /// </summary>
        private static void AppendPerTableData(BigcommerceTable entity, JsonDataConverter request, SqlUpdateStatementBase original, IParameterCollection parameters, IEnumerable<KeyValuePair<BigcommerceRequestOptions, int>> parametersColumnIndexPairs)
        {
            if (parametersColumnIndexPairs == null)
                return;

            if (entity.Name() == "CustomerGroups")
            {
                // For CustomerGroups, writes one object named by the type column's ClientSecret
                // that holds the type placeholder and a dependent categories field. It then
                // returns, so the ProductRules checks never run for this table.
                if (original.Columns.Exists(column => column.Name.Equals("CategoryAccess_Type", StringComparison.InvariantCultureIgnoreCase)))
                {
                    // FirstOrDefault on a KeyValuePair returns a pair with a null Key when nothing
                    // matches. Both pairs are dereferenced below, so a statement that sets
                    // CategoryAccess_Type is expected to set CategoryAccess_Categories as well.
                    var typePair = parametersColumnIndexPairs.FirstOrDefault(parametersColumn => parametersColumn.Key.Name == "CategoryAccess_Type");
                    var categoriesPair = parametersColumnIndexPairs.FirstOrDefault(parametersColumn => parametersColumn.Key.Name == "CategoryAccess_Categories");

                    request.WritePropertyName(typePair.Key.ClientSecret);
                    request.WriteStartObject();
                    request.WritePropertyName(typePair.Key.StoreHash);
                    var typePlaceholder = request.AddPlaceholder(parameters.IndexOf(((SqlParameter)original.Values[typePair.Value]).Name), typePair.Key, null);
                    // The categories value is written only in relation to the type placeholder at
                    // typePlaceholder.GetPosition(), with "specific" as the type value it depends on.
                    request.AddDependentFieldPlaceholder(parameters.IndexOf(((SqlParameter)original.Values[categoriesPair.Value]).Name), categoriesPair.Key, categoriesPair.Key.StoreHash, typePlaceholder.GetPosition(), typePair.Key, "specific");
                    request.WriteEndObject();
                    return;
                }
            }

            // ProductRules writes up to two computed properties, "price_adjuster" and
            // "weight_adjuster", each built from whichever of its type and value columns appear.
            // The null-Key checks allow one without the other; setting only PriceAdjuster_Value
            // gives a field map with a single entry.
            if (entity.Name() == "ProductRules")
            {
                if (original.Columns.Exists(column => column.Name.Equals("PriceAdjuster_Type", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("PriceAdjuster_Value", StringComparison.InvariantCultureIgnoreCase)))
                {
                    var typePair = parametersColumnIndexPairs.FirstOrDefault(parametersColumn => parametersColumn.Key.Name == "PriceAdjuster_Type");
                    var valuePair = parametersColumnIndexPairs.FirstOrDefault(parametersColumn => parametersColumn.Key.Name == "PriceAdjuster_Value");

                    var priceAdjuster = new JsonDataConverter.JsonPropertyWriter("price_adjuster");
                    if (typePair.Key != null)
                        priceAdjuster.GetFieldMap().Add(parameters.IndexOf(((SqlParameter)original.Values[typePair.Value]).Name), typePair.Key);
                    if (valuePair.Key != null)
                        priceAdjuster.GetFieldMap().Add(parameters.IndexOf(((SqlParameter)original.Values[valuePair.Value]).Name), valuePair.Key);
                    request.WriteComputedPlaceholder(priceAdjuster);
                }

                // Checked independently of the price adjuster, so an UPDATE touching both kinds
                // writes both properties.
                if (original.Columns.Exists(column => column.Name.Equals("WeightAdjuster_Type", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("WeightAdjuster_Value", StringComparison.InvariantCultureIgnoreCase)))
                {
                    var typePair = parametersColumnIndexPairs.FirstOrDefault(parametersColumn => parametersColumn.Key.Name == "WeightAdjuster_Type");
                    var valuePair = parametersColumnIndexPairs.FirstOrDefault(parametersColumn => parametersColumn.Key.Name == "WeightAdjuster_Value");

                    var weightAdjuster = new JsonDataConverter.JsonPropertyWriter("weight_adjuster");
                    if (typePair.Key != null)
                        weightAdjuster.GetFieldMap().Add(parameters.IndexOf(((SqlParameter)original.Values[typePair.Value]).Name), typePair.Key);
                    if (valuePair.Key != null)
                        weightAdjuster.GetFieldMap().Add(parameters.IndexOf(((SqlParameter)original.Values[valuePair.Value]).Name), valuePair.Key);
                    request.WriteComputedPlaceholder(weightAdjuster);
                }
            }
        }

        /// <summary>
        /// Builds one select request for one table and adds paging and routing parameters to the
        /// shared collection as it goes. It is used once per statement through BuildFromSelect and
        /// then CurrentRequest.
        /// </summary>
        private sealed class SelectRequestBuilder
        {
            /// <summary>
            /// The request returned by CurrentRequest. It is null until BuildFromSelect runs, which
            /// may replace the generic FieldParameter with a table-specific request.
            /// </summary>
            private ApiRequest _nested;
            private BigcommerceTable _entity;
            private IParameterCollection _parameters;

            internal SelectRequestBuilder(IParameterCollection parameters, BigcommerceTable entity)
            {
                _parameters = parameters;
                _entity = entity;
            }

            internal ApiRequest CurrentRequest()
            {
                return _nested;
            }

            internal void BuildFromSelect(SqlSelect node)
            {
                var selector = new FieldParameter();
                _nested = selector;

                // The path segment for the table: SchemaName when the table has one, otherwise its
                // Name.
                string controller = _entity.HasSchemaName ? _entity.SchemaName : _entity.Name();
                // The first equality on a primary-key column, found by walking AND nodes. The cast
                // requires WHERE to be a binary node or absent; a null WHERE gives null.
                var simpleWhere = GetSimpleWhereCondition((SqlBinary)node.Where);

                // A lone aggregate column, such as SELECT COUNT(*), becomes
                // "[AliasName/]controller/count" with no paging or filters. This check runs before
                // the per-table routines, so it applies to those tables as well.
                if (node.Columns.Count == 1 && node.Columns[0].IsExpression && node.Columns[0].Expression.Type == SqlNodeType.AggregateFunction)
                {
                    if (_entity.HasAliasName)
                    {
                        selector.AppendText(_entity.AliasName + "/" + controller + "/count");
                    }
                    else
                    {
                        selector.AppendText(controller + "/count");
                    }
                }
                else
                {
                    // These six tables build their own request, which replaces _nested. The
                    // selector created above is then discarded.
                    if (_entity.Name() == "ProductOptions")
                    {
                        _nested = SelectOptions(node.Where);
                    }
                    else if (_entity.Name() == "ProductGoogleProductSearch")
                    {
                        _nested = SelectGoogleSearch(node.Where);
                    }
                    else if (_entity.Name() == "OrderProductOptions")
                    {
                        _nested = SelectProductOption(node.Where);
                    }
                    else if (_entity.Name() == "ProductVideos")
                    {
                        _nested = SelectVideoFields(node.Where);
                    }
                    else if (_entity.Name() == "CustomerCustomFields")
                    {
                        _nested = SelectCustomer(node.Where);
                    }
                    else if (_entity.Name() == "CustomerAddressCustomFields")
                    {
                        _nested = SelectAddresses(node.Where);
                    }
                    else
                    {
                        // A primary-key equality puts its value in the path, e.g.
                        // "controller/{:p0}". No paging is added, and other WHERE terms are not
                        // sent on this path.
                        if (simpleWhere != null)
                        {
                            if (_entity.HasAliasName)
                            {
                                selector.AppendText(_entity.AliasName + "/" + controller + "/");
                                AppendValue(selector, simpleWhere.Right, _entity.GetTable(((SqlColumn)simpleWhere.Left).Name));
                            }
                            else
                            {
                                selector.AppendText(controller + "/");
                                AppendValue(selector, simpleWhere.Right, _entity.GetTable(((SqlColumn)simpleWhere.Left).Name));
                            }
                        }
                        else
                        {
                            SqlBinary nested = null;

                            if (_entity.HasAliasName)
                            {
                                // Looks for an equality on a column whose AccessToken matches
                                // AliasName. If one is found, its value goes between AliasName and
                                // controller, e.g. "products/{:p1}/images".
                                nested = GetSomeWhereCondition((SqlBinary)node.Where, _entity.AliasName);
                                if (nested != null)
                                {
                                    selector.AppendText(_entity.AliasName + "/");
                                    AppendValue(selector, nested.Right, _entity.GetTable(((SqlColumn)nested.Left).Name));
                                    selector.AppendText("/" + controller);
                                }
                                else
                                {
                                    selector.AppendText(_entity.AliasName + "/" + controller);
                                }
                            }
                            else
                            {
                                selector.AppendText(controller);
                            }

                            // -1 marks a missing LIMIT or OFFSET. LIMIT 10 OFFSET 20 gives 10 and
                            // 20, and LIMIT 10 alone gives 10 and 0. Both must be constants whose
                            // text parses as an int.
                            int limit = -1, offset = -1;
                            if (node.Limit != null)
                            {
                                limit = int.Parse(((SqlConstant)node.Limit.Count).Value.ToString());
                                if (node.Limit.Offset != null)
                                    offset = int.Parse(((SqlConstant)node.Limit.Offset).Value.ToString());
                                else
                                    offset = 0;
                            }

                            // Paging is always added on this branch. It starts the query string
                            // with "?", so any filter terms after it are joined with "&".
                            AppendLimit(selector, limit, offset);

                            // The remaining WHERE terms become query parameters only when no
                            // parent condition went into the path. Once one has, the other terms
                            // are not appended.
                            if (nested == null && node.Where != null)
                            {
                                AppendKnownWhereColumns(selector, node.Where);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// entity is the parent table, looked up by this table's AliasName. With a ProductId
            /// equality the path is "parent/{ProductId}/SchemaName[/{Id}].json", and Format is set
            /// to the ProductId column's StoreHash.
            /// </summary>
            private ApiRequest SelectOptions(SqlNode node)
            {
                var entity = (BigcommerceTable)_entity.Database().GetColumn(_entity.AliasName);
                var id = GetColumnCondition((SqlBinary)node, "Id");
                var productId = GetColumnCondition((SqlBinary)node, "ProductId");

                if (productId != null)
                {
                    var selector = new FieldParameter();
                    selector.AppendText(entity.SchemaName + "/");
                    var column = (BigcommerceRequestOptions)_entity.GetTable(((SqlColumn)productId.Left).Name);
                    selector.Format = column.StoreHash;
                    AppendValue(selector, productId.Right, column);
                    selector.AppendText("/" + _entity.SchemaName);
                    if (id != null)
                    {
                        selector.AppendText("/");
                        AppendValue(selector, id.Right, _entity.GetTable(((SqlColumn)id.Left).Name));
                    }
                    selector.AppendText(".json");
                    return selector;
                }
                else
                {
                    var selector = new FieldParameter();
                    selector.AppendText(entity.SchemaName + "/");
                    // Without a ProductId condition, the path uses @p_ProductId, registered here
                    // with a null value. It is paired below with a paged loader over the parent
                    // collection.
                    _parameters.Add("@p_ProductId", DbType.Int64, null);
                    selector.AddPlaceholder(_parameters.IndexOf("@p_ProductId"), null, null);
                    selector.AppendText("/" + _entity.SchemaName);
                    if (id != null)
                    {
                        selector.AppendText("/");
                        AppendValue(selector, id.Right, _entity.GetTable(((SqlColumn)id.Left).Name));
                    }

                    var loader = new FieldParameter();
                    loader.IsNullable = true;
                    loader.AppendText(entity.SchemaName + ".json");
                    AppendLimit(loader, -1, -1);

                    // The FallbackRequest joins the loader and the selector. ProductId is passed
                    // as ColumnNames, and every other field name of this table as Aliases.
                    var union = new FallbackRequest(loader, selector);
                    union.ColumnNames(new[] { "ProductId" });
                    union.Aliases(_entity.Fields().Where(p => p.Name != "ProductId").Select(p => p.Name).ToArray());

                    return union;
                }
            }

            /// <summary>
            /// Same two layouts as SelectOptions but without an Id segment or Format. With
            /// ProductId the path is "parent/{ProductId}/SchemaName.json"; without it, a
            /// FallbackRequest over the parent list.
            /// </summary>
            private ApiRequest SelectGoogleSearch(SqlNode node)
            {
                var entity = (BigcommerceTable)_entity.Database().GetColumn(_entity.AliasName);
                var productId = GetColumnCondition((SqlBinary)node, "ProductId");

                if (productId != null)
                {
                    var selector = new FieldParameter();
                    selector.AppendText(entity.SchemaName + "/");
                    AppendValue(selector, productId.Right, _entity.GetTable(((SqlColumn)productId.Left).Name));
                    selector.AppendText("/" + _entity.SchemaName + ".json");
                    return selector;
                }
                else
                {
                    var selector = new FieldParameter();
                    selector.AppendText(entity.SchemaName + "/");
                    _parameters.Add("@p_ProductId", DbType.Int64, null);
                    selector.AddPlaceholder(_parameters.IndexOf("@p_ProductId"), null, null);
                    selector.AppendText("/" + _entity.SchemaName);

                    var loader = new FieldParameter();
                    loader.IsNullable = true;
                    loader.AppendText(entity.SchemaName + ".json");
                    AppendLimit(loader, -1, -1);

                    var union = new FallbackRequest(loader, selector);
                    union.ColumnNames(new[] { "ProductId" });
                    union.Aliases(_entity.Fields().Where(p => p.Name != "ProductId").Select(p => p.Name).ToArray());

                    return union;
                }
            }

            /// <summary>
            /// Both path names come from the parent table (its AliasName and SchemaName), not from
            /// this table.
            /// </summary>
            private ApiRequest SelectProductOption(SqlNode node)
            {
                var entity = (BigcommerceTable)_entity.Database().GetColumn(_entity.AliasName);
                var id = GetColumnCondition((SqlBinary)node, "Id");
                var productOptionId = GetColumnCondition((SqlBinary)node, "OrderProductId");

                var selector = new FieldParameter();
                selector.IsOutput = true;

                selector.AppendText(entity.AliasName + "/" + entity.SchemaName);
                if (id != null)
                    AppendValue(selector, id.Right);

                // An OrderProductId equality becomes the last path segment. Without it the request
                // is paged instead.
                if (productOptionId != null)
                {
                    selector.AppendText("/");
                    AppendValue(selector, productOptionId.Right, _entity.GetTable(((SqlColumn)productOptionId.Left).Name));
                }
                else
                    AppendLimit(selector, -1, -1);

                return selector;
            }

            /// <summary>
            /// With ProductId the path is "AliasName/{ProductId}/SchemaName", then "/{Id}" or
            /// paging. Without ProductId it is "AliasName/SchemaName" and is always paged.
            /// </summary>
            private ApiRequest SelectVideoFields(SqlNode node)
            {
                var id = GetColumnCondition((SqlBinary)node, "Id");
                var productId = GetColumnCondition((SqlBinary)node, "ProductId");

                var selector = new FieldParameter();
                selector.AppendText(_entity.AliasName + "/");

                if (productId != null)
                {
                    AppendValue(selector, productId.Right, _entity.GetTable(((SqlColumn)productId.Left).Name));
                    selector.AppendText("/" + _entity.SchemaName);

                    if (id != null)
                    {
                        selector.AppendText("/");
                        AppendValue(selector, id.Right, _entity.GetTable(((SqlColumn)id.Left).Name));
                    }
                    else
                        AppendLimit(selector, -1, -1);
                }
                else
                {
                    selector.AppendText(_entity.SchemaName);
                    if (id != null)
                    {
                        // Resolves to the two-argument AppendValue, so the Id is recorded as
                        // Precision or DefaultValue rather than appended after SchemaName.
                        AppendValue(selector, id.Right);
                    }

                    AppendLimit(selector, -1, -1);
                }
                return selector;
            }

            /// <summary>
            /// The path starts with the parent table's SchemaName, followed by an optional
            /// CustomerId segment. The Id is passed to the split-handler overload, and paging is
            /// added only when neither condition is present.
            /// </summary>
            private ApiRequest SelectCustomer(SqlNode node)
            {
                var id = GetColumnCondition((SqlBinary)node, "Id");
                var customerId = GetColumnCondition((SqlBinary)node, "CustomerId");
                var selector = new FieldParameter();
                selector.IsOutput = true;

                var controller = (BigcommerceTable)_entity.Database().GetColumn(_entity.AliasName);
                selector.AppendText(controller.SchemaName);
                if (customerId != null)
                {
                    selector.AppendText("/");
                    AppendValue(selector, customerId.Right, _entity.GetTable(((SqlColumn)customerId.Left).Name));
                }

                if (id != null)
                {
                    // A slash is added before the Id only when no CustomerId segment was written.
                    // The isOpt flag passed next is true exactly when CustomerId was written.
                    if (customerId == null)
                        selector.AppendText("/");
                    AppendValue(selector, id.Right, customerId != null);
                }

                if (customerId == null && id == null)
                {
                    AppendLimit(selector, -1, -1);
                }

                return selector;
            }

            /// <summary>
            /// Walks two levels up: controller is the alias table, and parent is that table's alias
            /// table. The path is "parent[/{CustomerId}]/controller[/{CustomerAddressId}]", with
            /// the Id sent through the split-handler overload.
            /// </summary>
            private ApiRequest SelectAddresses(SqlNode node)
            {
                var id = GetColumnCondition((SqlBinary)node, "Id");
                var addressId = GetColumnCondition((SqlBinary)node, "CustomerAddressId");
                var customerId = GetColumnCondition((SqlBinary)node, "CustomerId");
                var selector = new FieldParameter();
                selector.IsOutput = true;

                var controller = (BigcommerceTable)_entity.Database().GetColumn(_entity.AliasName);
                var parent = (BigcommerceTable)_entity.Database().GetColumn(controller.AliasName);
                selector.AppendText(parent.SchemaName);

                if (customerId != null)
                {
                    selector.AppendText("/");
                    AppendValue(selector, customerId.Right, _entity.GetTable(((SqlColumn)customerId.Left).Name));
                }

                selector.AppendText("/" + controller.SchemaName);

                if (addressId != null)
                {
                    selector.AppendText("/");
                    AppendValue(selector, addressId.Right, _entity.GetTable(((SqlColumn)addressId.Left).Name));
                }

                if (id != null)
                {
                    if (addressId == null)
                        selector.AppendText("/");
                    // As in SelectCustomer, the leading slash and the isOpt flag depend on whether
                    // the CustomerAddressId segment was written.
                    AppendValue(selector, id.Right, addressId != null);
                }

                if (addressId == null && id == null)
                    AppendLimit(selector, -1, -1);

                return selector;
            }

            /// <summary>
            /// Registers :customlimit and :customoffset with the requested values (-1 when not
            /// given), and :page and :limit with null values. It appends
            /// "?page={:page}&amp;limit={:limit}". Because it writes the "?", it has to come before
            /// any "&amp;" filter terms.
            /// </summary>
            private void AppendLimit(FieldParameter sql, int customLimit, int customOffset)
            {
                _parameters.Add(":customlimit", DbType.Int32, customLimit);
                _parameters.Add(":customoffset", DbType.Int32, customOffset);
                _parameters.Add(":page", DbType.Int32, null);
                _parameters.Add(":limit", DbType.Int32, null);
                sql.AppendText("?page=");
                sql.AddPlaceholder(_parameters.IndexOf(":page"), null, null);
                sql.AppendText("&limit=");
                sql.AddPlaceholder(_parameters.IndexOf(":limit"), null, null);
            }

            /// <summary>
            /// Flattens an AND tree from left to right and writes each leaf comparison as an
            /// "&amp;key=value" term. For example, (A = 1) AND ((B &gt;= 2) AND (C &lt; 3)) gives
            /// three terms in the order A, B, C.
            /// </summary>
            private void AppendKnownWhereColumns(FieldParameter sql, SqlNode node)
            {
                SqlBinary entityCondition = (SqlBinary)node;

                if (entityCondition.Operation == BinaryOperation.And)
                {
                    AppendKnownWhereColumns(sql, entityCondition.Left);
                    AppendKnownWhereColumns(sql, entityCondition.Right);
                }
                else
                {
                    sql.AppendText("&");
                    AppendKnownWhereCondition(sql, entityCondition);
                }
            }

            /// <summary>
            /// The operator decides which entry of column.Parameters names the query key. = uses
            /// the Products entry, except that a column with Customers and Options entries but no
            /// Products entry writes both keys with the same value. &gt;= uses Options, and any
            /// other operator uses Customers. For example, keys k1 and k2 with = 5 give
            /// "k1=5&amp;k2=5".
            /// </summary>
            private void AppendKnownWhereCondition(FieldParameter sql, SqlBinary whereCondition)
            {
                var column = (BigcommerceRequestOptions)_entity.GetTable(((SqlColumn)whereCondition.Left).Name);
                if (whereCondition.Operation == BinaryOperation.Equals)
                {
                    if (!column.Parameters.ContainsKey(ResourceKind.Products) && column.Parameters.ContainsKey(ResourceKind.Customers) && column.Parameters.ContainsKey(ResourceKind.Options))
                    {
                        sql.AppendText(column.Parameters[ResourceKind.Customers] + "=");
                        AppendValue(sql, whereCondition.Right, column);
                        sql.AppendText("&");
                        sql.AppendText(column.Parameters[ResourceKind.Options] + "=");
                        AppendValue(sql, whereCondition.Right, column);
                    }
                    else
                    {
                        sql.AppendText(column.Parameters[ResourceKind.Products] + "=");
                        AppendValue(sql, whereCondition.Right, column);
                    }
                }
                else if (whereCondition.Operation == BinaryOperation.GreaterThanOrEquals)
                {
                    sql.AppendText(column.Parameters[ResourceKind.Options] + "=");
                    AppendValue(sql, whereCondition.Right, column);
                }
                else
                {
                    sql.AppendText(column.Parameters[ResourceKind.Customers] + "=");
                    AppendValue(sql, whereCondition.Right, column);
                }
            }

            /// <summary>
            /// A parameter becomes a placeholder at its index in the collection. A constant is
            /// written straight into the text, formatted by the column's DbType.
            /// </summary>
            private void AppendValue(FieldParameter sql, SqlNode node, ColumnMetadata column)
            {
                if (node.Type == SqlNodeType.Parameter)
                {
                    sql.AddPlaceholder(_parameters.IndexOf(((SqlParameter)node).Name), null, null);
                }
                else
                {
                    sql.AppendValue(((SqlConstant)node).Value, column.DbType, column);
                }
            }

            /// <summary>
            /// Returns the first equality on a primary column, searching the left side of each AND
            /// before the right. An equality on a non-primary column gives null, so an AND then
            /// tries its right side. Any other operator gives null. For example, (Name = 'x') AND
            /// (Id = :p) returns Id = :p.
            /// </summary>
            private SqlBinary GetSimpleWhereCondition(SqlBinary op)
            {
                if (op == null)
                    return null;

                if (op.Operation == BinaryOperation.Equals)
                {
                    if (!_entity.GetTable(((SqlColumn)op.Left).Name).Primary)
                        return null;
                    return op;
                }

                if (op.Operation == BinaryOperation.And)
                {
                    var active = GetSimpleWhereCondition((SqlBinary)op.Left);
                    if (active == null)
                        return GetSimpleWhereCondition((SqlBinary)op.Right);
                    return active;
                }

                return null;
            }

            /// <summary>
            /// Same left-first walk, but it matches an equality whose column AccessToken equals
            /// name, ignoring case under the current culture.
            /// </summary>
            private SqlBinary GetSomeWhereCondition(SqlBinary op, string name)
            {
                if (op == null)
                    return null;

                if (op.Operation == BinaryOperation.Equals)
                {
                    var column = (BigcommerceRequestOptions)_entity.GetTable(((SqlColumn)op.Left).Name);
                    return string.Equals(column.AccessToken, name, StringComparison.CurrentCultureIgnoreCase) ? op : null;
                }

                if (op.Operation == BinaryOperation.And)
                {
                    var active = GetSomeWhereCondition((SqlBinary)op.Left, name);
                    if (active == null)
                        active = GetSomeWhereCondition((SqlBinary)op.Right, name);
                    return active;
                }

                return null;
            }

            /// <summary>
            /// Same left-first walk, matching an equality whose column Name equals columnName
            /// exactly, with case.
            /// </summary>
            private SqlBinary GetColumnCondition(SqlBinary op, string columnName)
            {
                if (op == null)
                    return null;

                if (op.Operation == BinaryOperation.And)
                {
                    var active = GetColumnCondition((SqlBinary)op.Left, columnName);
                    if (active == null)
                        active = GetColumnCondition((SqlBinary)op.Right, columnName);
                    return active;
                }

                if (op.Operation == BinaryOperation.Equals)
                {
                    var column = _entity.GetTable(((SqlColumn)op.Left).Name);
                    if (column.Name != columnName)
                        return null;
                    return op;
                }

                return null;
            }

            /// <summary>
            /// Records the value on the request instead of in its text: a parameter's index goes
            /// into Precision, and a constant goes into DefaultValue.
            /// </summary>
            private void AppendValue(FieldParameter sql, SqlNode node)
            {
                if (node.Type == SqlNodeType.Parameter)
                {
                    sql.Precision = _parameters.IndexOf(((SqlParameter)node).Name);
                }
                else
                {
                    sql.DefaultValue = ((SqlConstant)node).Value;
                }
            }

            /// <summary>
            /// Hands the value to the split handler. A parameter is passed by its index and a
            /// constant by its value, each with the isOpt flag passed through unchanged.
            /// </summary>
            private void AppendValue(FieldParameter sql, SqlNode node, bool isOpt = false)
            {
                if (node.Type == SqlNodeType.Parameter)
                {
                    sql.AddSplitHandler(_parameters.IndexOf(((SqlParameter)node).Name), isOpt);
                }
                else
                {
                    sql.SetSplitValue(((SqlConstant)node).Value, isOpt);
                }
            }
        }
    }
}
