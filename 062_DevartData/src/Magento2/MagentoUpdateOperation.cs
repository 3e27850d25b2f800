/*
 * Runs SQL UPDATE statements against a Magento service. The key fields are the primary, DML-key
 * and update-required fields, plus the parent keys. The nested remote operation prepares its query
 * through MagentoQueryGenerator.PerformDml and executes it, recursing for aggregate queries. Some
 * object results are wrapped in an id object. It returns either the returned rows or an affected
 * count, and specific not-found errors count as zero rows instead of failing.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;
using System;
using Newtonsoft.Json.Linq;
using Devart.Data.Magento;

namespace Devart.Data.Magento2
{
    internal sealed class MagentoUpdateOperation : UpdateOperation<IMagentoService, QueryBase>
    {
        internal MagentoUpdateOperation(IMagentoService service, Devart.Data.Expressions.SqlUpdate statement) : base(service, statement)
        {
        }

        protected override IOperation CreateRemoteOperation(SqlUpdate statement)
        {
            IOperation operation = new RemoteOperation(this, statement);

            return operation;
        }

        protected override bool IsAggregateRefreshResult
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        /// <summary>
        /// The object's own key fields come first, followed by the keys of the parent map;
        /// duplicates are not removed.
        /// </summary>
        protected override IMetadataField[] GetKeyFields(IMetadataObject mdObject)
        {
            List<MagentoMetadataField> keyFields = new List<MagentoMetadataField>(
                mdObject.Fields.OfType<MagentoMetadataField>().Where(x => x.Primary || x.RequiredDMLKey || x.RequiredForUpdate));
            keyFields.AddRange(((MagentoMetadataObject)mdObject).GetAllParents().Keys.ToArray());

            IMetadataField[] result = keyFields.ToArray();
            return result;
        }

        private sealed class RemoteOperation : RemoteOperationBase
        {
            internal RemoteOperation(MagentoUpdateOperation operation, SqlUpdate statement) : base(operation.Service, statement)
            {
            }

            protected override QueryBase Prepare(SqlUpdate statement, IParameters parameters)
            {
                QueryBase query = MagentoQueryGenerator.PerformDml(MdObject, statement, parameters);
                return query;
            }

            protected override IResultSet ExecuteRemote(IParameters parameters)
            {
                try
                {
                    JToken result = this.ExecuteQuery(this.Query, parameters);
                    // For these objects the raw response is wrapped in an object under "class_id"
                    // for TaxClasses and "id" for the others.
                    if (MdObject.Name == "ProductDownloadableLinks" || MdObject.Name == "ProductDownloadableLinkSamples"
                        || MdObject.Name == "TaxClasses")
                    {
                        result = new JObject{{MdObject.Name == "TaxClasses" ? "class_id" : "id", result}};
                    }

                    // When returning rows, a non-array response becomes a one-element array.
                    // Otherwise the count is always 1 on success.
                    if (HasReturning)
                        return new MagentoResultSet(this.Service, this.MdObject, this.Fields, result is JArray ? (JArray)result : new JArray(result));
                    else
                        return new StatisticsResultSet(1);
                }
                catch (MagentoException e)
                {
                    // Errors ending with one of the three not-found phrases report 0 rows. So does
                    // a message starting with "No such entity with <key ApiName>" when exactly one
                    // primary key exists; First runs only in that case because of
                    // short-circuiting. All other errors are rethrown.
                    if(!e.Message.EndsWith(" doesn't exist") && !e.Message.EndsWith("Category does not contain specified product") && !e.Message.EndsWith("There is no downloadable sample with provided ID."))
                    {
                        if (MdObject.Fields.Count(f => f.Primary) != 1 || !e.Message.StartsWith("No such entity with " + ((MagentoMetadataField)MdObject.Fields.First(p => p.Primary)).ApiName))
                            throw;
                    }
                    return new StatisticsResultSet(0);
                }
            }

            /// <summary>
            /// Runs the query once per parameter row, flattening array responses into one list.
            /// Rows that fail with a tolerated not-found error add nothing, so with three rows each
            /// returning an object and one not found, the count is 2.
            /// </summary>
            protected override IResultSet BulkExecuteRemote(IBulkParameters parameters)
            {
                var result = new JArray();
                while (parameters.Next())
                {
                    try
                    {
                        JToken token = this.ExecuteQuery(this.Query, parameters);
                        // The bulk path wraps two more objects than the single-row path.
                        if (MdObject.Name == "ProductDownloadableLinks" || MdObject.Name == "ProductDownloadableLinkSamples"
                            || MdObject.Name == "TaxClasses" || MdObject.Name == "ProductMedias" || MdObject.Name == "СonfigurableProductOptions")
                        {
                            token = new JObject { { MdObject.Name == "TaxClasses" ? "class_id" : "id", token } };
                        }
                        if (token is JArray)
                        {
                            foreach (var item in (JArray)token)
                            {
                                result.Add(item);
                            }
                        }
                        else
                        {
                            result.Add(token);
                        }
                    }
                    catch (MagentoException e)
                    {
                        if (!e.Message.EndsWith(" doesn't exist") && !e.Message.EndsWith("Category does not contain specified product") && !e.Message.EndsWith("There is no downloadable sample with provided ID."))
                        {
                            if (MdObject.Fields.Count(f => f.Primary) != 1 || !e.Message.StartsWith("No such entity with " + ((MagentoMetadataField)MdObject.Fields.First(p => p.Primary)).ApiName))
                                throw;
                        }
                    }
                }
                if (HasReturning)
                    return new MagentoResultSet(this.Service, this.MdObject, this.Fields, result);
                else
                    return new StatisticsResultSet(result.Count);
            }

            private JToken ExecuteQuery(QueryBase query, IParameters parameters)
            {
                JToken result;
                if (query is AggregateQuery)
                {
                    var pQuery = (AggregateQuery)query;

                    result = this.ExecuteQuery(pQuery.BaseQuery, parameters);

                    if (pQuery.LinkKeyFields != null)
                        foreach (var key in pQuery.LinkKeyFields)
                        {
                            var field = (MagentoMetadataField)MdObject.GetField(key);
                            parameters["@p_" + field.Name].Value = result[field.ApiName];
                        }

                    foreach (var frn in pQuery.ForeignQueries)
                    {
                        this.ExecuteQuery(frn, parameters);
                    }
                }
                else
                {
                    // Leaf queries must be MagentoQuery instances and are sent through
                    // Service.Update.
                    var query1 = Service.Update((MagentoQuery)query, parameters);
                    result = query1;
                }

                return result;
            }
        }
    }
}
