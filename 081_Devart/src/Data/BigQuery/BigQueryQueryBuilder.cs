/*
 * Builds the POST request for the BigQuery queries endpoint. The URL path names the project, and
 * the body is one JSON object written member by member through the request's writer. The optional
 * parts, the default dataset and the query parameters, are written only when present. Every start
 * call is matched by an end call so the JSON stays balanced.
 */
using System;
using System.Data;

namespace Devart.Data.BigQuery
{
    static class BigQueryQueryBuilder
    {
        public static BigQueryRequest BuildQueryRequest(string apiQuery, ConnectionSettings settings, int timeout, BigQueryParameterCollection parameters, bool useQueryCache = true)
        {
            BigQueryRequest request = new BigQueryRequest();

            request.HttpMethod = "POST";
            request.Builder.AppendText("/projects/" + settings.GetProjectId() + "/queries");

            request.WriteStartObject();

            request.WritePropertyName("kind");
            request.WriteValue("bigquery#queryRequest", DbType.String, null);

            request.WritePropertyName("query");
            request.WriteValue(apiQuery, DbType.String, null);

            // defaultDataset is sent only when a dataset id is set, and it repeats the project id
            // from settings.
            if (!string.IsNullOrEmpty(settings.GetDataSetId()))
            {
                request.WritePropertyName("defaultDataset");
                request.WriteStartObject();
                request.WritePropertyName("projectId");
                request.WriteValue(settings.GetProjectId(), DbType.String, null);
                request.WritePropertyName("datasetId");
                request.WriteValue(settings.GetDataSetId(), DbType.String, null);
                request.WriteEndObject();
            }

            // The timeout is given in seconds and sent in milliseconds, so 30 becomes 30000.
            request.WritePropertyName("timeoutMs");
            request.WriteValue(timeout * 1000, DbType.Int32, null);

            request.WritePropertyName("dryRun");
            request.WriteValue(false, DbType.Boolean, null);

            request.WritePropertyName("useQueryCache");
            request.WriteValue(useQueryCache, DbType.Boolean, null);

            request.WritePropertyName("useLegacySql");
            request.WriteValue(settings.GetUseLegacySql(), DbType.Boolean, null);

            // queryParameters is left out entirely when the collection is empty.
            if (parameters.Count > 0)
            {
                request.WritePropertyName("queryParameters");
                request.WriteStartArray();

                foreach (BigQueryParameter parameter in parameters)
                {
                    request.WriteStartObject();
                    request.WritePropertyName("name");
                    // TrimStart strips every leading '@', so "@id" and "@@id" are both sent as
                    // "id".
                    request.WriteValue(parameter.ParameterName.TrimStart('@'), DbType.String, null);
                    request.WritePropertyName("parameterType");
                    request.WriteStartObject();
                    request.WritePropertyName("type");
                    // Boolean parameters are sent with the type name "BOOL"; all other types use
                    // the BigQueryTypeNames mapping.
                    request.WriteValue(parameter.GetBigQueryType() == BigQueryType.Boolean
                        ? "BOOL"
                        : BigQueryTypeNames.ToBigQueryName(parameter.GetBigQueryType()), DbType.String, null);
                    request.WriteEndObject();
                    request.WritePropertyName("parameterValue");
                    request.WriteStartObject();
                    // A null or DBNull value writes no "value" member, which leaves an empty
                    // parameterValue object. Any other value is written using the parameter's
                    // DbType.
                    if (parameter.Value != null && !(parameter.Value is DBNull))
                    {
                        request.WritePropertyName("value");
                        request.WriteValue(parameter.Value, parameter.DbType, null);                        
                    }
                    request.WriteEndObject();
                    request.WriteEndObject();
                }

                request.WriteEndArray();
            }

            request.WriteEndObject();
            return request;
        }
    }
}
