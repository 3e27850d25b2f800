/*
 * A data connection to Salesforce that turns parsed SQL statement trees into command objects and
 * serves them over two transports. The SOAP partner client handles queries, record changes and
 * metadata. Hand-built gzip XML HTTP requests reach the bulk job and batch endpoints.
 * ResetConnection authenticates in one of three ways and InitPartnerClient stores the binding,
 * session header and client that every later call reads. GetHeaders and ValidateOptions save and
 * restore that session as a string dictionary. Most calls run inside the base class's
 * ExecuteWithRetry, and IsSessionLost and WrapException classify and convert the errors they
 * raise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml.Serialization;
using Devart.Data.Salesforce.Bulk;
using Devart.Data.Salesforce.Bulk.Api;
using Devart.Data.Internal.PartnerService;
using QueryResult = Devart.Data.Internal.PartnerService.QueryResult;
using sObject = Devart.Data.Internal.PartnerService.sObject;
using StatusCode = Devart.Data.Internal.PartnerService.StatusCode;

namespace Devart.Data.Salesforce
{
    /// <summary>
    /// Holds one authenticated session at a time. The partner client, binding, session header and
    /// user info are replaced by InitPartnerClient, and Logout clears the client, binding and user
    /// info. Both the SOAP path and the bulk path read them.
    /// </summary>
    internal class SalesforceConnection : ConnectionBase, ISalesforceClient, IDataCommand, IDisposable
    {
        #region consnts and locals

        /// <summary>
        /// PostBulkRequest puts this in front of each relative bulk URL. The combined path starts
        /// with a slash, so it replaces the partner endpoint's path and keeps only its host: "/job"
        /// becomes "/services/async/41.0/job".
        /// </summary>
        private const string BulkServiceUrlPath = "/services/async/41.0";
        internal const int ApiVersion = 41;
        /// <summary>
        /// RefreshToken puts this in place of the {version} placeholder in the partner URL template
        /// that the identity service returns.
        /// </summary>
        internal const string ApiVersionText = "41.0";

        /// <summary>
        /// User and organization details of the current session. Login, RefreshToken or
        /// ValidateOptions fill them, GetHeaders exports them, GetSettings returns them and Logout
        /// sets them to null.
        /// </summary>
        private UserSessionInfo _processResult;
        private SoapClient _partnerClient;
        /// <summary>
        /// Carries the session id that goes with every SOAP call, and as the X-SFDC-Session header
        /// with every bulk request.
        /// </summary>
        private SessionHeader _sessionHeader;
        /// <summary>
        /// Kept so the CommandTimeout setter can change SendTimeout on the live binding. It is null
        /// before a session exists and after Logout.
        /// </summary>
        private Binding _partnerBinding;
        /// <summary>
        /// Set once in the constructor and passed to every SOAP call, the login call included.
        /// </summary>
        private readonly CallOptions _callOptions;
        /// <summary>
        /// SetOptions rebuilds this. It carries the batch size sent with the query, queryAll,
        /// queryMore and retrieve calls.
        /// </summary>
        private QueryOptions _queryOptions;
        /// <summary>
        /// Always asks for all-or-none processing. Only GetObjectIds, GetObjectErrors and
        /// CountRecords send it; InsertRecords, UpdateRecords, UpsertRecords and DeleteRecords each
        /// build a header with allOrNone false.
        /// </summary>
        private AllOrNoneHeader _allOrNoneHeader = new AllOrNoneHeader { allOrNone = true };
        /// <summary>
        /// SetOptions builds this and the email header only when the matching options are on;
        /// otherwise they stay null.
        /// </summary>
        private MruHeader _mruHeader;
        private EmailHeader _emailHeader;
        /// <summary>
        /// The default assignment rule header from SetOptions, possibly null. Record-creating and
        /// record-updating calls swap it for a header naming a specific rule when a non-empty rule
        /// id is passed.
        /// </summary>
        private AssignmentRuleHeader _assignmentRuleHeader;
        readonly PackageVersion[] _packageVersion;
        /// <summary>
        /// Kept for re-authentication, proxy lookup, schema loading and the hash computed by
        /// GetRetryLimit.
        /// </summary>
        readonly SalesforceConnectionSettings _options;

        #endregion consnts and locals

        #region Bulk Api implementation

        /// <summary>
        /// Creates a bulk job with XML content and returns a BulkJob filled from the server's
        /// reply. The external id field is sent only for BulkAction.Value1. Concurrency is Parallel
        /// when useBatching is true and Serial otherwise. An empty assignment rule id becomes null.
        /// </summary>
        public BulkJob CreateJob(string objectName, BulkAction operation, string externalIdFieldName, bool useBatching, string assignmentRuleId, bool useSerialMode = false)
        {
            var request = new JobInfo();
            request.operation = BulkJob.MapOperation(operation);
            if (operation == BulkAction.Value1)
                request.externalIdFieldName = externalIdFieldName;
            request.operationSpecified = true;

            request.@object = objectName;
            request.contentType = ContentType.XML;
            // XmlSerializer writes a value that has a matching "Specified" flag only when the flag
            // is true. The operation, concurrency mode and state flags are set for that reason.
            request.concurrencyModeSpecified = true;
            request.concurrencyMode = useBatching ? ConcurrencyModeEnum.Parallel : ConcurrencyModeEnum.Serial;

            request.assignmentRuleId = string.IsNullOrEmpty(assignmentRuleId)
                ? null
                : assignmentRuleId;

            // A non-null body makes PostBulkRequest send a POST, with the JobInfo XML-serialized
            // into the gzip request stream.
            var response = PostBulkRequest<JobInfo>(@"/job", request, null);
            var job = new BulkJob(objectName);
            job.Update(response);
            return job;
        }

        /// <summary>
        /// No body is passed, so PostBulkRequest sends a GET on the job URL, and the job is
        /// refreshed from whatever state the server reports.
        /// </summary>
        public void AbortJob(BulkJob job)
        {
            var status = PostBulkRequest<JobInfo>(@"/job/" + job.Id, null, null);
            job.Update(status);
        }

        /// <summary>
        /// Lists the batches of the job. When the server's list has no batchInfo element, the
        /// result is an empty list, not null.
        /// </summary>
        public List<Batch> GetBatches(BulkJob job)
        {
            var result = PostBulkRequest<BatchInfoList>(@"/job/" + job.Id + "/batch", null, null);

            var batches = new List<Batch>();
            if (result.batchInfo != null)
            {
                for (var i = 0; i < result.batchInfo.Length; i++)
                {
                    var batch = new Batch(job);
                    batch.Update(result.batchInfo[i]);
                    batches.Add(batch);
                }
            }
            return batches;
        }

        /// <summary>
        /// Posts a JobInfo that carries only the Closed state. stateSpecified has to be true or the
        /// serializer leaves the state out.
        /// </summary>
        public void CloseJob(BulkJob job)
        {
            var requestJob = new JobInfo();
            requestJob.state = JobStateEnum.Closed;
            requestJob.stateSpecified = true;

            var result = PostBulkRequest<JobInfo>("/job/" + job.Id, requestJob, null);
            job.Update(result);
        }

        /// <summary>
        /// Sends the same request as CloseJob with the Aborted state, and refreshes the job from
        /// the reply.
        /// </summary>
        public void DeleteJob(BulkJob job)
        {
            var requestJob = new JobInfo();
            requestJob.state = JobStateEnum.Aborted;
            requestJob.stateSpecified = true;
            
            var response = PostBulkRequest<JobInfo>("/job/" + job.Id, requestJob, null);
            job.Update(response);
        }

        /// <summary>
        /// Adds a batch whose body is the query text. A string body is written as UTF-8 through
        /// gzip, not XML-serialized. A null job, or a null or empty query, throws
        /// ArgumentNullException.
        /// </summary>
        public Batch GetBatch(BulkJob job, string query)
        {
            if (job == null)
                throw new ArgumentNullException("job");
            if (string.IsNullOrEmpty(query))
                throw new ArgumentNullException("query");

            var result = PostBulkRequest<BatchInfo>(@"/job/" + job.Id + "/batch", query, null);

            var batch = new Batch(job);
            batch.Update(result);
            return batch;
        }

        /// <summary>
        /// Starts a batch upload without sending it. PostBulkRequest sees the BatchUploadState,
        /// opens the compressed request stream and returns early, leaving the request and stream in
        /// the state object. The returned BatchStream writes to them, and AddBatch has to be called
        /// afterward to finish the request. An empty field array is rejected the same way as a null
        /// one.
        /// </summary>
        public BatchStream CreateBatches(BulkJob job, BulkFieldInfo[] fields)
        {
            if (job == null)
                throw new ArgumentNullException("job");
            if (fields == null || fields.Length == 0)
                throw new ArgumentNullException("fields");

            var result = new BatchUploadState();
            // The return value is default(object); only the request and stream left in result
            // matter.
            PostBulkRequest<object>("/job/" + job.Id + "/batch", result, null);

            return new BatchStream(result.Request, result.stream, job.ObjectName, fields);
        }

        /// <summary>
        /// Finishes an upload begun by CreateBatches and returns a Batch built from the server's
        /// BatchInfo.
        /// </summary>
        public Batch AddBatch(BulkJob job, BatchStream batchStream)
        {
            if (job == null)
                throw new ArgumentNullException("job");
            if (batchStream == null)
                throw new ArgumentNullException("batchStream");

            BatchInfo result = null;
            try
            {
                // Closing the BatchStream ends the compressed body. This has to happen before
                // GetResponse, which sends the request and waits for the reply.
                batchStream.Close();

                // GetResponse is called here rather than through PostBulkRequest, so this step
                // does not run inside ExecuteWithRetry.
                result = ReadResponse<BatchInfo>((HttpWebResponse)batchStream.Request.GetResponse());
            }
            catch (WebException ex)
            {
                // An error body with a message becomes SalesforceSessionException, flagged as an
                // invalid session only for the InvalidSessionId code so IsSessionLost can
                // recognize it. Any other failure is rethrown unchanged.
                if (ex.Response != null)
                {
                    var response = (HttpWebResponse)ex.Response;
                    var status = response.StatusCode;

                    var webError = ReadResponse<Bulk.Api.Error>(response);
                    if (webError != null && !string.IsNullOrEmpty(webError.exceptionMessage))
                        throw new SalesforceSessionException(webError.exceptionMessage, "InvalidSessionId".Equals(webError.exceptionCode), ex);
                }
                throw;
            }

            var batch = new Batch(job);
            batch.Update(result);
            return batch;
        }

        /// <summary>
        /// Sends a GET on the batch URL and refreshes the batch from the returned BatchInfo.
        /// </summary>
        public void CloseBatch(Batch batch)
        {
            var result = PostBulkRequest<BatchInfo>("/job/" + batch.Job.Id + "/batch/" + batch.Id, null, null);
            batch.Update(result);
        }

        /// <summary>
        /// Refreshes only batches the caller already tracks, keyed by batch id. Server entries that
        /// are not in the dictionary, or whose job id differs from the tracked batch's job, are
        /// ignored.
        /// </summary>
        public void SetBatches(BulkJob job, Dictionary<string, Batch> batches)
        {
            var result = PostBulkRequest<BatchInfoList>("/job/" + job.Id + "/batch", null, null);
            foreach (var info in result.batchInfo)
            {
                Batch batch;
                if (batches.TryGetValue(info.id, out batch) && batch.Job.Id == info.jobId)
                    batch.Update(info);
            }
        }

        /// <summary>
        /// Fetches the per-record results of a batch. For each failed record it adds one
        /// ApiErrorInfo per error that has a non-empty message; successful records add nothing.
        /// </summary>
        public void SetBatchData(Batch bulkBatch, ErrorCollection errorStatus)
        {
            var result = PostBulkRequest<BatchResult>(@"/job/" + bulkBatch.Job.Id + "/batch/" + bulkBatch.Id + "/result", null, null);
            foreach (var batchResult in result.result)
            {
                if (batchResult.success)
                    continue;

                foreach (var error in batchResult.errors)
                {
                    if (!string.IsNullOrEmpty(error.message))
                        errorStatus.AddError(new ApiErrorInfo((int)error.statusCode, error.message, error.fields));
                }
            }
        }

        /// <summary>
        /// Passes every record result to the callback as id, success flag and error text. The text
        /// is null for successes and for failures that list no errors. Otherwise the messages are
        /// joined by line breaks, so errors "A" and "B" give "A", a newline, then "B".
        /// </summary>
        public void SetBatchCallback(Batch bulkBatch, Action<string, bool, string> callback)
        {
            var result = PostBulkRequest<BatchResult>($"/job/{bulkBatch.Job.Id}/batch/{bulkBatch.Id}/result", null, null);

            foreach (var batchResult in result.result)
            {
                string errors = null;
                if (!batchResult.success && batchResult.errors != null && batchResult.errors.Length > 0)
                {
                    var stringBuilder = new StringBuilder();
                    foreach (var item in batchResult.errors)
                    {
                        if (stringBuilder.Length > 0)
                            stringBuilder.AppendLine();
                        stringBuilder.Append(item.message);
                    }
                    errors = stringBuilder.ToString();
                }
                callback(batchResult.id, batchResult.success, errors);
            }
        }

        /// <summary>
        /// Accepts only batches whose job Operation is BulkAction.Value5. It returns the result
        /// entries listed for the batch; GetBatchQuery and GetBatchStream append such a value to
        /// the same result path.
        /// </summary>
        public string[] GetBatchResults(Batch batch)
        {
            if (batch == null)
                throw new ArgumentNullException("batch");
            if (batch.Job.Operation != BulkAction.Value5)
                throw new InvalidOperationException("Invalid operation.");

            var response = PostBulkRequest<QueryResultList>($"/job/{batch.Job.Id}/batch/{batch.Id}/result", null, null);
            return response.result;
        }

        public Bulk.Api.QueryResult GetBatchQuery(Batch batch, string resultId)
        {
            return PostBulkRequest<Bulk.Api.QueryResult>($"/job/{batch.Job.Id}/batch/{batch.Id}/result/{resultId}", null, null);
        }

        /// <summary>
        /// Returns the live response stream, wrapped for decompression when it is gzip-encoded. The
        /// caller owns the stream and must dispose it.
        /// </summary>
        public Stream GetBatchStream(Batch batch, string resultId)
        {
            return PostBulkRequest<Stream>($"/job/{batch.Job.Id}/batch/{batch.Id}/result/{resultId}", null, null);
        }

        /// <summary>
        /// Writes each record result id into results, starting at index i. Because i is passed by
        /// value, the caller's index does not move. The array needs room for every result, or the
        /// indexing throws IndexOutOfRangeException.
        /// </summary>
        public void SetBatchIds(Batch batch, string[] results, int i)
        {
            var response = PostBulkRequest<BatchResult>($"/job/{batch.Job.Id}/batch/{batch.Id}/result", null, null);
            foreach (var result in response.result)
                results[i++] = result.id;
        }

        /// <summary>
        /// Central bulk transport: builds the URL, sends the request inside ExecuteWithRetry and
        /// deserializes the XML reply as T. When T is Stream, the raw response stream comes back.
        /// When the body is a BatchUploadState, default(T) comes back after the upload stream is
        /// opened.
        /// </summary>
        T PostBulkRequest<T>(string relativeUrl, object requestData = null, Dictionary<string, string> additionalHeaders = null)
        {
            return ExecuteWithRetry(() =>
            {
                var uri = new Uri(_partnerClient.Endpoint.Address.Uri, $"{BulkServiceUrlPath}{relativeUrl}");
                var request = CreateWebRequest(uri);

                // Request bodies are always gzip-compressed and responses may be. That is why
                // writes go through GZipStream and GetResponseStream checks ContentEncoding.
                request.Headers.Add("Content-Encoding", "gzip");
                request.Headers.Add("Accept-Encoding", "gzip");
                request.Headers.Add("X-SFDC-Session", _sessionHeader.sessionId);
                request.KeepAlive = true;

                request.ContentType = "application/xml;charset=\"utf-8\"";
                request.Accept = "application/xml";

                // The verb depends only on whether a body is given, so every caller that passes
                // null sends a GET.
                request.Method = requestData != null
                    ? "POST"
                    : "GET";

                if (additionalHeaders != null)
                {
                    foreach (var header in additionalHeaders)
                    {
                        // HttpWebRequest treats Content-Type as a restricted header that must be
                        // set through the ContentType property. Setting it through Headers.Set
                        // would throw.
                        if (header.Key == "Content-Type")
                            request.ContentType = header.Value;
                        else
                            request.Headers.Set(header.Key, header.Value);
                    }
                }

                HttpWebResponse response = null;
                try
                {
                    if (requestData != null)
                    {
                        // A GZipStream is created for every body. For a BatchUploadState it goes
                        // to the caller unclosed. Otherwise the using block closes it, which
                        // writes the compressed trailer before GetResponse is called.
                        Stream requestStream = new GZipStream(request.GetRequestStream(), CompressionMode.Compress);
                        if (requestData is BatchUploadState)
                        {
                            ((BatchUploadState)requestData).Request = request;
                            ((BatchUploadState)requestData).stream = requestStream;
                            // Returning here skips GetResponse. AddBatch obtains the response once
                            // the caller has written the batch.
                            return default(T);
                        }

                        using (requestStream)
                        {
                            // Strings such as query text are sent as they are, encoded as UTF-8.
                            // Any other object is XML-serialized by its runtime type.
                            if (requestData is string)
                            {
                                var buffer = Encoding.UTF8.GetBytes(((string)requestData).ToString());
                                requestStream.Write(buffer, 0, buffer.Length);
                            }
                            else
                            {
                                var serializer = new XmlSerializer(requestData.GetType());
                                serializer.Serialize(requestStream, requestData);
                            }
                        }
                    }

                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex)
                {
                    // The error body is read as a bulk Error. A FeatureNotEnabled code with the
                    // "Async API not enabled" message gets a fixed message telling the user to
                    // disable the Bulk API. Any other message becomes SalesforceSessionException.
                    // An error with no message rethrows the WebException.
                    if (ex.Response != null)
                    {
                        response = (HttpWebResponse)ex.Response;
                        var status = response.StatusCode;

                        var webError = ReadResponse<Bulk.Api.Error>(response);
                        if (webError != null && !string.IsNullOrEmpty(webError.exceptionMessage))
                        {
                            if ("FeatureNotEnabled".Equals(webError.exceptionCode) &&
                                string.Equals(webError.exceptionMessage, "Async API not enabled", StringComparison.InvariantCultureIgnoreCase))
                                throw new SalesforceSessionException("Async API not enabled for this Salesforce account. Disable Bulk API.", false, ex);
                            throw new SalesforceSessionException(webError.exceptionMessage, "InvalidSessionId".Equals(webError.exceptionCode), ex);
                        }
                    }

                    throw;
                }

                // Stream results skip deserialization and are not disposed here.
                if (typeof(T).Equals(typeof(Stream)))
                    return (T)(object)GetResponseStream(response);

                return ReadResponse<T>(response);
            });
        }
        /// <summary>
        /// Carries the open request and its gzip stream from PostBulkRequest back to CreateBatches.
        /// </summary>
        private sealed class BatchUploadState
        {
            public HttpWebRequest Request;
            public Stream stream;
        }

        #endregion Bulk Api implementation

        #region Constructors

        /// <summary>
        /// Applies the header options from the settings while no session exists yet; no partner
        /// client is created here. ResetConnection and ValidateOptions create it.
        /// </summary>
        public SalesforceConnection(SalesforceConnectionSettings options)
            : base(options, "salesforce")
        {
            _options = options;
            SetOptions(options.GetParameterStore());
            _callOptions = new CallOptions
            {
                client = "YOUR_CLIENT_ID"
            };
            DateFunctions.RegisterDateFunctions();
        }

        #endregion

        #region IConnection members

        /// <summary>
        /// Besides storing the value, the setter copies it in seconds to the binding's SendTimeout
        /// when a binding exists. Bulk and token requests read CommandTimeout directly in
        /// CreateWebRequest. Setting the current value again does nothing.
        /// </summary>
        public override int CommandTimeout
        {
            get { return base.CommandTimeout; }
            set
        {
            if (CommandTimeout != value)
            {
                base.CommandTimeout = value;

                if (_partnerBinding != null)
                    _partnerBinding.SendTimeout = TimeSpan.FromSeconds(value);
            }
        }
        }

        /// <summary>
        /// Forwards to BuildQuery with queryAll, batching and serial mode all false and no
        /// assignment rule.
        /// </summary>
        public override IDataReaderCore Execute(Devart.Data.Expressions.SqlNode command, bool saveExpressionTree = false)
        {
            return BuildQuery(command, saveExpressionTree, false, false, false, null);
        }

        /// <summary>
        /// Maps a statement tree to a command object by node type. queryAll, useBatching and
        /// useSerialMode reach only the select commands; queryAll also reaches the soql custom
        /// statement. assignmentRuleId reaches only insert and update. A custom statement whose Tag
        /// is not "soql", and any other node type, falls through to base.Execute.
        /// </summary>
        public IDataReaderCore BuildQuery(Devart.Data.Expressions.SqlNode command, bool saveExpressionTree, bool queryAll, bool useBatching, bool useSerialMode, string assignmentRuleId)
        {
            switch (command.Type)
            {
                case Devart.Data.Expressions.SqlNodeType.Union:
                    return new SalesforceSelectCommand(this, (Devart.Data.Expressions.SqlUnion)command, saveExpressionTree, queryAll, useBatching, useSerialMode);

                case Devart.Data.Expressions.SqlNodeType.Select:
                    return new SalesforceSelectCommand(this, (Devart.Data.Expressions.SqlSelect)command, saveExpressionTree, queryAll, useBatching, useSerialMode);

                case Devart.Data.Expressions.SqlNodeType.Delete:
                    return new SalesforceDeleteCommand(this, (Devart.Data.Expressions.SqlDelete)command);

                case Devart.Data.Expressions.SqlNodeType.Insert:
                    return new SalesforceInsertCommand(this, (Devart.Data.Expressions.SqlInsert)command, assignmentRuleId);

                case Devart.Data.Expressions.SqlNodeType.Update:
                    return new SalesforceUpdateCommand(this, (Devart.Data.Expressions.SqlUpdate)command, assignmentRuleId);

                case Devart.Data.Expressions.SqlNodeType.StoredProcedure:
                    return new SalesforceStoredProcedure(this, (Devart.Data.Expressions.SqlStoredProcedure)command);

                case Devart.Data.Expressions.SqlNodeType.Custom:
                    var cmd = (Devart.Data.Expressions.SqlCustomStatement)command;
                    var tag = cmd.Tag as string;
                    if (tag == "soql")
                        return new SalesforceCustomStatement(this, cmd, queryAll);
                    break;
            }

            return base.Execute(command, saveExpressionTree);
        }

        /// <summary>
        /// Runs the SOAP query operation. A QUERY_TIMEOUT fault becomes SalesforceException2. A
        /// fault that IsEmptySearch recognizes yields an empty, finished result instead of an
        /// error. Every other exception is rethrown.
        /// </summary>
        public QueryResult QueryAll(string soql) => ExecuteWithRetry(() =>
        {
            try
            {
                _partnerClient.query(_sessionHeader, _callOptions, _queryOptions, _mruHeader, _packageVersion, soql, out QueryResult result);
                return result;
            }
            catch (Exception ex)
            {
                if (ex is FaultException fault)
                {
                    if (fault.Code != null && "QUERY_TIMEOUT".Equals(fault.Code.Name, StringComparison.CurrentCultureIgnoreCase))
                        throw new SalesforceException2(ex.Message, ex);

                    if (IsEmptySearch((FaultException)ex))
                        return EmptyQueryResult();
                }
                throw;
            }
        });

        /// <summary>
        /// Uses the same fault handling as QueryAll, but calls the SOAP queryAll operation.
        /// </summary>
        public QueryResult QueryMore(string soql) => ExecuteWithRetry(() =>
        {
            try
            {
                _partnerClient.queryAll(_sessionHeader, _callOptions, _queryOptions, soql, out QueryResult result);
                return result;
            }
            catch (Exception ex)
            {
                if (ex is FaultException)
                {
                    var fault = (FaultException)ex;

                    if (fault.Code != null && "QUERY_TIMEOUT".Equals(fault.Code.Name, StringComparison.CurrentCultureIgnoreCase))
                        throw new SalesforceException2(ex.Message, ex);

                    if (IsEmptySearch((FaultException)ex))
                        return EmptyQueryResult();
                }
                throw;
            }
        });

        /// <summary>
        /// Fetches the next page for a query locator taken from an earlier result. An
        /// INVALID_QUERY_LOCATOR fault becomes SalesforceErrorException; other errors are rethrown.
        /// </summary>
        public QueryResult QueryNext(string locator) => ExecuteWithRetry(() =>
        {
            try
            {
                _partnerClient.queryMore(_sessionHeader, _callOptions, _queryOptions, locator, out QueryResult result);
                return result;
            }
            catch (Exception ex)
            {
                if (ex is FaultException)
                {
                    var fault = (FaultException)ex;
                    if (fault.Code != null && "INVALID_QUERY_LOCATOR".Equals(fault.Code.Name, StringComparison.CurrentCultureIgnoreCase))
                        throw new SalesforceErrorException(ex.Message, ex);
                }
                throw;
            }
        });

        /// <summary>
        /// Null or empty input returns an empty array without a server call. Records are created
        /// with allOrNone false, so each SaveResult reports its own success or failure and failed
        /// rows throw nothing here.
        /// </summary>
        public SaveResult[] InsertRecords(string assignmentRuleId, sObject[] objects)
        {
            if (objects == null || objects.Length == 0)
                return new SaveResult[0];

            return ExecuteWithRetry(() =>
            {
                // A non-empty rule id overrides the default header from SetOptions. A null or
                // empty id keeps the default, which is null when assignment rules are off.
                // UpdateRecords and UpsertRecords follow the same rule.
                var assignmentHeader = _assignmentRuleHeader;
                if (!string.IsNullOrEmpty(assignmentRuleId))
                {
                    assignmentHeader = new AssignmentRuleHeader();
                    assignmentHeader.assignmentRuleId = assignmentRuleId;
                }
                var allOrNoneHeader = new AllOrNoneHeader { allOrNone = false };

                _partnerClient.create(_sessionHeader, _callOptions, assignmentHeader, _mruHeader, null, null, null, allOrNoneHeader, null, null, null, _packageVersion, _emailHeader, objects, out LimitInfo[] limits, out SaveResult[] results);
                return results;
            });
        }

        /// <summary>
        /// Follows the InsertRecords pattern with the SOAP update operation; per-record failures
        /// come back in the results, not as exceptions.
        /// </summary>
        public SaveResult[] UpdateRecords(string assignmentRuleId, sObject[] objects)
        {
            if (objects == null || objects.Length == 0)
                return new SaveResult[0];

            return ExecuteWithRetry(() =>
            {
                var assignmentHeader = _assignmentRuleHeader;
                if (!string.IsNullOrEmpty(assignmentRuleId))
                {
                    assignmentHeader = new AssignmentRuleHeader();
                    assignmentHeader.assignmentRuleId = assignmentRuleId;
                }
                var allOrNoneHeader = new AllOrNoneHeader { allOrNone = false };

                _partnerClient.update(_sessionHeader, _callOptions, assignmentHeader, _mruHeader, null, null, null, allOrNoneHeader, null, null, null, _packageVersion, _emailHeader, null, objects, out LimitInfo[] limits, out SaveResult[] results);
                return results;
            });
        }

        /// <summary>
        /// Matches records on externalIDFieldName. Empty input returns an empty array, and
        /// per-record failures stay in the UpsertResult entries.
        /// </summary>
        public UpsertResult[] UpsertRecords(string externalIDFieldName, string assignmentRuleId, sObject[] objects)
        {
            if (objects == null || objects.Length == 0)
                return new UpsertResult[0];

            return ExecuteWithRetry(() =>
            {
                var assignmentHeader = _assignmentRuleHeader;
                if (!string.IsNullOrEmpty(assignmentRuleId))
                {
                    assignmentHeader = new AssignmentRuleHeader();
                    assignmentHeader.assignmentRuleId = assignmentRuleId;
                }
                var allOrNoneHeader = new AllOrNoneHeader { allOrNone = false };
                _partnerClient.upsert(_sessionHeader, _callOptions, assignmentHeader, _mruHeader, null, null, null, allOrNoneHeader, null, null, null, _packageVersion, _emailHeader, null, externalIDFieldName, objects, out LimitInfo[] limits, out UpsertResult[] results);
                return results;
            });
        }

        /// <summary>
        /// Deletes by the Id of each object, in input order, with allOrNone false. Null or empty
        /// input returns an empty array without a server call.
        /// </summary>
        public DeleteResult[] DeleteRecords(sObject[] objects)
        {
            if (objects == null || objects.Length == 0)
                return new DeleteResult[0];

            return ExecuteWithRetry(() =>
            {
                var ids = objects.Select(o => o.Id).ToArray();

                var allOrNoneHeader = new AllOrNoneHeader { allOrNone = false };
                _partnerClient.delete(_sessionHeader, _callOptions, _packageVersion, null, _emailHeader, null, null, null, allOrNoneHeader, null, null, null, ids, out LimitInfo[] limits, out DeleteResult[] results);
                return results;
            });
        }

        /// <summary>
        /// Creates the records with the all-or-none header and returns the ids of the successful
        /// ones, in result order. Any error on any record throws SalesforceException with code -1,
        /// so ids are returned only when no record reported an error.
        /// </summary>
        public string[] GetObjectIds(sObject[] objects, string assignmentRuleId)
        {
            AssignmentRuleHeader assignmentHeader = _assignmentRuleHeader;
            if (!string.IsNullOrEmpty(assignmentRuleId))
            {
                assignmentHeader = new AssignmentRuleHeader();
                assignmentHeader.assignmentRuleId = assignmentRuleId;
            }

            var results = ExecuteWithRetry(() =>
            {
                _partnerClient.create(
                    _sessionHeader,
                    _callOptions,
                    assignmentHeader,
                    _mruHeader,
                    null,
                    null,
                    null,
                    _allOrNoneHeader,
                    null,
                    null,
                    null,
                    _packageVersion,
                    _emailHeader,
                    objects,
                    out LimitInfo[] limits,
                    out SaveResult[] saveResults);

                return saveResults;
            });

            var insertedIds = new List<string>();
            ErrorCollection err = null;

            foreach (var result in results)
            {
                if (result.success)
                {
                    insertedIds.Add(result.id);
                    continue;
                }

                foreach (var error in result.errors)
                {
                    if (err == null)
                        err = new ErrorCollection();

                    err.AddError(new ApiErrorInfo((int)error.statusCode, error.message, error.fields));
                }
            }

            if (err != null)
            {
                // For example, one failed record with one error gives "Insert failed: " followed
                // by that error's message. Two errors, whether on one record or on several, give
                // the generic text that points to the errors collection.
                var message = err.Count == 1
                    ? "Insert failed: " + err[0].GetMessage()
                    : "Insert failed. See errors collection for details.";
                throw new SalesforceException(message, -1, err);
            }

            return insertedIds.ToArray();
        }

        /// <summary>
        /// Updates the records with the all-or-none header and returns the ids of the successful
        /// updates. ENTITY_IS_DELETED errors are skipped, so a record that is already deleted is
        /// left out of the ids without an exception. Any other error throws SalesforceException in
        /// the same way as GetObjectIds.
        /// </summary>
        public string[] GetObjectErrors(sObject[] objects, string assignmentRuleId)
        {
            AssignmentRuleHeader assignemntHeader = _assignmentRuleHeader;
            if (!string.IsNullOrEmpty(assignmentRuleId))
            {
                assignemntHeader = new AssignmentRuleHeader();
                assignemntHeader.assignmentRuleId = assignmentRuleId;
            }

            SaveResult[] results = ExecuteWithRetry(() =>
            {
                _partnerClient.update(
                    _sessionHeader,
                    _callOptions,
                    assignemntHeader,
                    _mruHeader,
                    null,
                    null,
                    null,
                    _allOrNoneHeader,
                    null,
                    null,
                    null,
                    _packageVersion,
                    _emailHeader,
                    null,
                    objects,
                    out LimitInfo[] limits,
                    out SaveResult[] saveResults);
                return saveResults;
            });

            var updatedIds = new List<string>();
            ErrorCollection err = null;

            foreach (SaveResult result in results)
            {
                if (result.success)
                {
                    updatedIds.Add(result.id);
                    continue;
                }

                foreach (var error in result.errors)
                {
                    if (error.statusCode == StatusCode.ENTITY_IS_DELETED)
                        continue;

                    if (err == null)
                        err = new ErrorCollection();

                    err.AddError(new ApiErrorInfo((int)error.statusCode, error.message, error.fields));
                }
            }

            if (err != null)
            {
                var message = err.Count == 1
                    ? "Update failed: " + err[0].GetMessage()
                    : "Update failed. See errors collection for details.";
                throw new SalesforceException(message, -1, err);
            }

            return updatedIds.ToArray();
        }

        /// <summary>
        /// Deletes the given ids with the all-or-none header and returns how many deletions
        /// succeeded. ENTITY_IS_DELETED errors are ignored: with three ids, two deleted now and one
        /// already gone, it returns 2 and throws nothing. Any other error throws
        /// SalesforceException with code -1.
        /// </summary>
        public int CountRecords(string[] ids)
        {
            DeleteResult[] results = ExecuteWithRetry(() =>
            {
                _partnerClient.delete(
                    _sessionHeader,
                    _callOptions,
                    _packageVersion,
                    null,
                    _emailHeader,
                    null,
                    null,
                    null,
                    _allOrNoneHeader,
                    null,
                    null,
                    null,
                    ids,
                    out LimitInfo[] limits,
                    out DeleteResult[] deleteResults);
                return deleteResults;
            });

            var deletedCount = 0;
            ErrorCollection err = null;

            foreach (var result in results)
            {
                if (result.success)
                {
                    deletedCount++;
                    continue;
                }

                foreach (var error in result.errors)
                {
                    if (error.statusCode != StatusCode.ENTITY_IS_DELETED)
                    {
                        if (err == null)
                            err = new ErrorCollection();

                        err.AddError(new ApiErrorInfo((int)error.statusCode, error.message, error.fields));
                    }
                }
            }

            if (err != null)
            {
                var message = err.Count == 1
                    ? "Delete failed: " + err[0].GetMessage()
                    : "Delete failed. See errors collection for details.";
                throw new SalesforceException(message, -1, err);
            }

            return deletedCount;
        }

        /// <summary>
        /// The describe calls pass the session, call options and package version, and return the
        /// SOAP result as it comes.
        /// </summary>
        public DescribeGlobalResult DescribeGlobal() => ExecuteWithRetry(() =>
        {
            _partnerClient.describeGlobal(_sessionHeader, _callOptions, _packageVersion, out DescribeGlobalResult result);
            return result;
        });

        public DescribeSObjectResult[] DescribeObjects(string[] sobjectNames) => ExecuteWithRetry(() =>
        {
            _partnerClient.describeSObjects(_sessionHeader, _callOptions, _packageVersion, null, sobjectNames, out DescribeSObjectResult[] result);
            return result;
        });

        public DescribeSObjectResult DescribeObject(string sobjectName) => ExecuteWithRetry(() =>
        {
            _partnerClient.describeSObject(_sessionHeader, _callOptions, _packageVersion, null, sobjectName, out DescribeSObjectResult result);
            return result;
        });

        public DateTime GetServerTime() => ExecuteWithRetry(() =>
        {
            _partnerClient.getServerTimestamp(_sessionHeader, _callOptions, out GetServerTimestampResult result);
            return result.timestamp;
        });

        /// <summary>
        /// Calls the SOAP getUpdated operation for the time window and returns its ids array as it
        /// comes, which may be null. latestDateCovered is copied from the same result.
        /// </summary>
        public string[] GetDeletedIds(string objectName, DateTime startTime, DateTime endTime, out DateTime latestDateCovered)
        {
            var result = ExecuteWithRetry(() =>
            {
                _partnerClient.getUpdated(_sessionHeader, _callOptions, objectName, startTime, endTime, out GetUpdatedResult d);
                return d;
            });
            latestDateCovered = result.latestDateCovered;
            return result.ids;
        }

        /// <summary>
        /// Calls the SOAP getDeleted operation and returns the id of each deleted record, or an
        /// empty array when the result lists none.
        /// </summary>
        public string[] GetUpdatedIds(string objectName, DateTime startTime, DateTime endTime, out DateTime latestDateCovered)
        {
            var result = ExecuteWithRetry(() =>
            {
                _partnerClient.getDeleted(_sessionHeader, _callOptions, objectName, startTime, endTime, out GetDeletedResult deletedResult);
                return deletedResult;
            });
            latestDateCovered = result.latestDateCovered;
            return result.deletedRecords == null ? new string[0] : result.deletedRecords.Select(r => r.id).ToArray();
        }

        /// <summary>
        /// Fetches the named fields for the given ids with the SOAP retrieve operation. The records
        /// are wrapped in a one-page QueryResult with done set, so callers get a complete result
        /// with nothing left to page through.
        /// </summary>
        public QueryResult QueryRelated(string fieldList, string sObjectType, string[] ids)
        {
            var result = ExecuteWithRetry(() =>
            {
                _partnerClient.retrieve(_sessionHeader, _callOptions, _queryOptions, _mruHeader, _packageVersion, fieldList, sObjectType, ids, out sObject[] records);
                return records;
            });

            var queryResult = new QueryResult();
            queryResult.records = result;
            queryResult.size = result.Length;
            queryResult.done = true;
            return queryResult;
        }

        /// <summary>
        /// Returns the cached session info without a server call. The value is null when no login,
        /// refresh or restore has filled it.
        /// </summary>
        public UserSessionInfo GetSettings() => ExecuteWithRetry(() => _processResult);

        /// <summary>
        /// For each requested field name, in order, returns that field's picklist entries as
        /// KeyValueOptions: label as Key, value as Value, plus the active and default flags. A
        /// field that is absent or has no picklist gives an empty array, so positions still line up
        /// with fields. When the describe returns nothing or has no fields, the whole list is
        /// empty.
        /// </summary>
        public List<KeyValueOptions[]> QueryRows(string objectName, params string[] fields) => ExecuteWithRetry(() =>
        {
            // DescribeObject runs its own ExecuteWithRetry, nested inside this one.
            var sobject = DescribeObject(objectName);
            var result = new List<KeyValueOptions[]>(fields.Length);
            if (sobject != null && sobject.fields != null)
            {
                // ToDictionary throws if two described fields share a name.
                var fieldByName = sobject.fields.ToDictionary(f => f.name);
                foreach (var field in fields)
                {
                    var values = new List<KeyValueOptions>();
                    if (fieldByName.TryGetValue(field, out Field info) && info.picklistValues != null)
                    {
                        foreach (var value in info.picklistValues)
                        {
                            values.Add(new KeyValueOptions
                            {
                                IsEnabled = value.active,
                                IsDefault = value.defaultValue,
                                Key = value.label,
                                Value = value.value
                            });
                        }
                    }
                    result.Add(values.ToArray());
                }
            }
            return result;
        });

        /// <summary>
        /// Rebuilds the SOAP headers from the options. Each later SOAP call reads the current
        /// fields, so calling this again changes those calls.
        /// </summary>
        public void SetOptions(HeaderOptions options)
        {
            // The header is built only when UpdateMru is true, so when present it always has
            // updateMru set to true.
            _mruHeader = !options.UpdateMru ? null : new MruHeader()
            {
                updateMru = options.UpdateMru
            };

            // One email header covers all three triggers. It is built only when at least one
            // trigger is on and carries each flag as given.
            _emailHeader = (!options.TriggerAutoResponseEmail
                && !options.TriggerOtherEmail
                && !options.TriggerUserEmail)
                ? null : new EmailHeader()
                {
                    triggerAutoResponseEmail = options.TriggerAutoResponseEmail,
                    triggerOtherEmail = options.TriggerOtherEmail,
                    triggerUserEmail = options.TriggerUserEmail
                };

            // The batch size is always marked as specified, so it is sent whatever its value.
            var batchSize = options.BatchSize;
            _queryOptions = new QueryOptions
            {
                batchSize = batchSize,
                batchSizeSpecified = true
            };

            // useDefaultRule asks for the default assignment rule. Calls that pass an explicit
            // rule id build their own header instead.
            if (options.UseAssignmentRules)
            {
                _assignmentRuleHeader = new AssignmentRuleHeader()
                {
                    useDefaultRule = true
                };
            }
            else
            {
                _assignmentRuleHeader = null;
            }
        }

        #endregion

        #region private members

        /// <summary>
        /// When a client exists, calls Logout, which only clears local state; no request goes to
        /// the server.
        /// </summary>
        protected override void Disconnect()
        {
            if (_partnerClient != null)
                Logout();
        }

        /// <summary>
        /// Builds a fresh binding, then gets a session id and partner URL for the configured
        /// authentication type and installs them with InitPartnerClient. An unknown type throws
        /// InvalidOperationException.
        /// </summary>
        protected override void ResetConnection()
        {
            var protocol = GetProtocol(_options, CommandTimeout);
            try
            {
                string sessionId, serverUrl;

                if (_options.GetAuthenticationType() == AuthenticationType.UserNamePassword)
                {
                    Login(protocol, _options.GetServer(), _callOptions, _options.GetUserId(), _options.GetPassword(),
                        _options.GetSecurityToken(), out sessionId, out serverUrl, out _processResult);
                }
                else if (_options.GetAuthenticationType() == AuthenticationType.AccessRefreshToken)
                {
                    RefreshToken(_options.GetRefreshToken(), _options.GetClientId(), _options.GetClientSecret(), _options.GetServer(), out sessionId, out serverUrl);
                }
                else if (_options.GetAuthenticationType() == AuthenticationType.SessionId)
                {
                    sessionId = _options.GetSessionId();
                    // No login call is made for a given session id. The partner URL is the server
                    // setting, a slash, then the organization id.
                    serverUrl = $"{_options.GetServer()}/{_options.GetOrganizationId()}";
                }
                else
                    throw new InvalidOperationException($"Unknown authentication type '{_options.GetAuthenticationType()}'.");
                InitPartnerClient(protocol, serverUrl, sessionId);
            }
            catch (Exception)
            {
                // Any failure, including an unknown authentication type, clears the session state
                // before the exception is rethrown.
                Logout();
                throw;
            }
        }

        /// <summary>
        /// Exports the session as a dictionary: "id" holds the session id, "url" the partner
        /// endpoint, and UserSessionInfo.AddToDictionary adds the user info. ValidateOptions reads
        /// the same keys back. Returns null for session-id authentication.
        /// </summary>
        protected override Dictionary<string, string> GetHeaders()
        {
            if (_options.GetAuthenticationType() == AuthenticationType.SessionId)
                return null;

            var storage = new Dictionary<string, string>();
            storage["id"] = _sessionHeader.sessionId;
            storage["url"] = _partnerClient.Endpoint.Address.Uri.AbsoluteUri;

            if (_processResult != null)
                UserSessionInfo.AddToDictionary(_processResult, storage);

            return storage;
        }

        /// <summary>
        /// Restores a session exported by GetHeaders without logging in. A missing or empty "id",
        /// or a missing "url", returns false and leaves the connection as it was. Otherwise the
        /// user info is rebuilt from the dictionary and a new partner client is created; the
        /// session id is not checked against the server here.
        /// </summary>
        protected override bool ValidateOptions(Dictionary<string, string> data)
        {
            string sessionId = null;
            if (!data.TryGetValue("id", out sessionId) || string.IsNullOrEmpty(sessionId))
                return false;

            string serverUrl = null;
            if (!data.TryGetValue("url", out serverUrl))
                return false;

            _processResult = UserSessionInfo.FromDictionary(data);

            var protocol = GetProtocol(_options, CommandTimeout);
            InitPartnerClient(protocol, serverUrl, sessionId);
            return true;
        }

        /// <summary>
        /// Replaces the binding, session header and SOAP client together. The operation timeout
        /// comes from the binding's OpenTimeout, which GetProtocol derives from ConnectionTimeout,
        /// and the gzip behavior is added to the client's endpoint.
        /// </summary>
        private void InitPartnerClient(BasicHttpBinding binding, string serverUrl, string sessionId)
        {
            _partnerBinding = binding;
            _sessionHeader = new SessionHeader { sessionId = sessionId };
            _partnerClient = new SoapClient(_partnerBinding, new EndpointAddress(serverUrl));
            _partnerClient.InnerChannel.OperationTimeout = binding.OpenTimeout;

            _partnerClient.ChannelFactory.Endpoint.Behaviors.Add(new GzipEncodingBehavior());
        }

        /// <summary>
        /// Builds the SOAP binding. A positive ConnectionTimeout sets the open and close timeouts,
        /// and a positive connectionTimeout argument sets the send timeout; zero or less leaves
        /// TimeSpan.MaxValue. For example, ConnectionTimeout 30 with CommandTimeout 0 gives
        /// 30-second open and close timeouts and an unlimited send timeout.
        /// </summary>
        static BasicHttpBinding GetProtocol(SalesforceConnectionSettings options, int connectionTimeout)
        {
            var communicationTimeout = TimeSpan.MaxValue;
            if (options.ConnectionTimeout > 0)
                communicationTimeout = TimeSpan.FromSeconds(options.ConnectionTimeout);
            var sendTimeout = TimeSpan.MaxValue;
            if (connectionTimeout > 0)
                sendTimeout = TimeSpan.FromSeconds(connectionTimeout);

            // Transport security mode makes the binding use HTTPS.
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);

            SalesforceTypeConverter.SetPropertyIfExists(binding, "MaxReceivedMessageSize", int.MaxValue);
            SalesforceTypeConverter.SetPropertyIfExists(binding, "MaxValue", int.MaxValue);
            SalesforceTypeConverter.SetPropertyIfExists(binding, "MaxBufferSize", int.MaxValue);

            if (binding.ReaderQuotas != null)
            {
                // Math.Max only raises each quota: 16 MB for arrays, the name table and strings, 4
                // MB per read, and depth 320. Larger existing values are kept.
                binding.ReaderQuotas.MaxArrayLength = Math.Max(16 * 1024 * 1024, binding.ReaderQuotas.MaxArrayLength);
                binding.ReaderQuotas.MaxDepth = Math.Max(320, binding.ReaderQuotas.MaxDepth);
                binding.ReaderQuotas.MaxBytesPerRead = Math.Max(4 * 1024 * 1024, binding.ReaderQuotas.MaxBytesPerRead);
                binding.ReaderQuotas.MaxNameTableCharCount = Math.Max(16 * 1024 * 1024, binding.ReaderQuotas.MaxNameTableCharCount);
                binding.ReaderQuotas.MaxStringContentLength = Math.Max(16 * 1024 * 1024, binding.ReaderQuotas.MaxStringContentLength);
            }

            binding.OpenTimeout = communicationTimeout;
            binding.CloseTimeout = communicationTimeout;
            binding.SendTimeout = sendTimeout;

            // A non-empty proxy URL turns off the system default proxy and sends the binding's
            // traffic through that address.
            var options1 = options.ToProxyUrl();
            if (!string.IsNullOrEmpty(options1))
            {
                binding.UseDefaultWebProxy = false;
                binding.ProxyAddress = new Uri(options.ToProxyUrl());
            }

            return binding;
        }

        /// <summary>
        /// Logs in through a temporary SOAP client on the authentication endpoint. The security
        /// token is appended directly to the password. The returned session id and server URL feed
        /// InitPartnerClient, and the user info is copied into a new UserSessionInfo.
        /// </summary>
        private static void Login(BasicHttpBinding protocol, string authEndPoint, CallOptions options, string username, string password,
             string token, out string sessionId, out string serverUrl, out UserSessionInfo loginResult)
        {
            var endpoint = new EndpointAddress(authEndPoint);
            var authHandler = new GzipEncodingBehavior();
            var client = new SoapClient(protocol, endpoint);
            // The call timeout comes from CloseTimeout, which GetProtocol sets to the same value
            // as OpenTimeout.
            client.InnerChannel.OperationTimeout = protocol.CloseTimeout;

            try
            {
                client.ChannelFactory.Endpoint.Behaviors.Add(authHandler);
                var result = client.login(null, options, username, password + token);
                sessionId = result.sessionId;
                serverUrl = result.serverUrl;

                var userInfo = result.userInfo;

                loginResult = new UserSessionInfo();
                loginResult.AccessibilityMode = userInfo.accessibilityMode;
                loginResult.CurrencySymbol = userInfo.currencySymbol;
                loginResult.OrganizationDefaultCurrencyIsoCode = userInfo.orgDefaultCurrencyIsoCode;
                loginResult.OrganizationId = userInfo.organizationId;
                loginResult.OrganizationMultiCurrency = userInfo.organizationMultiCurrency;
                loginResult.OrganizationName = userInfo.organizationName;
                loginResult.ProfileId = userInfo.profileId;
                loginResult.RoleId = userInfo.roleId;
                loginResult.SessionSecondsValid = userInfo.sessionSecondsValid;
                loginResult.UserDefaultCurrencyIsoCode = userInfo.userDefaultCurrencyIsoCode;
                loginResult.UserEmail = userInfo.userEmail;
                loginResult.UserFullName = userInfo.userFullName;
                loginResult.UserId = userInfo.userId;
                loginResult.UserLanguage = userInfo.userLanguage;
                loginResult.UserLocale = userInfo.userLocale;
                loginResult.UserName = userInfo.userName;
                loginResult.UserTimeZone = userInfo.userTimeZone;
                loginResult.UserType = userInfo.userType;
                loginResult.UserUiSkin = userInfo.userUiSkin;
            }
            catch (FaultException<LoginFault> ex)
            { 
                // A LoginFault becomes SalesforceException with the fault's message, its numeric
                // code and the label "Login". Other exceptions pass through unchanged.
                throw new SalesforceException(ex.Detail.exceptionMessage, (int)ex.Detail.exceptionCode, GetFaultString(ex.Detail));
            }
        }

        /// <summary>
        /// Works in two HTTP steps. First it posts the refresh token to the OAuth token endpoint on
        /// the server's host. Then it calls the identity URL from the token reply, using the new
        /// bearer token. The access token becomes the session id, and the identity reply supplies
        /// the partner URL and a reduced set of user fields stored in _processResult.
        /// </summary>
        private void RefreshToken(string refreshToken, string clientId, string clientSecret, string serverUrl, out string resultSessionId, out string resultServerUrl)
        {
             var authEndPoint = new Uri(serverUrl);
                // Only the host of the configured server is kept. The scheme is always https and
                // the path is the token endpoint.
                authEndPoint = new Uri("https://" + authEndPoint.Host + "/services/oauth2/token");

                var requestData = new StringBuilder();
                requestData.Append("grant_type=refresh_token");
                requestData.Append("&client_id=").Append(clientId);
                // The client secret is optional and is left out of the form when empty.
                if (!string.IsNullOrEmpty(clientSecret))
                    requestData.Append("&client_secret=").Append(clientSecret);
                requestData.Append("&refresh_token=").Append(refreshToken);

                var bytes = Encoding.UTF8.GetBytes(requestData.ToString());

                // When a proxy is configured, it is applied to both requests.
                var proxy = _options.CreateProxy();

                var request = CreateWebRequest(authEndPoint);
                request.Headers.Add("Accept-Encoding", "gzip");
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded;charset=\"utf-8\"";
                request.ContentLength = bytes.Length;
                request.Accept = "application/json";

                if (proxy != null)
                    request.Proxy = proxy;

                AuthorizationResult auth = null;
                try
                {
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytes, 0, bytes.Length);
                    }

                    var response = (HttpWebResponse)request.GetResponse();

                    auth = DeserializeJson<AuthorizationResult>(response);
                }
                catch (WebException wex)
                {
                    // A failed token request reports the error_description from the JSON error
                    // body when there is one, and a generic message otherwise. The WebException is
                    // kept as the inner exception.
                    var errorMessage = "Authorization failed with unknown error.";
                    if (wex.Response != null && wex.Response is HttpWebResponse)
                    {
                        var response = (HttpWebResponse)wex.Response;

                        var authFailure = DeserializeJson<AuthorizationError>(response);
                        if (authFailure != null && !string.IsNullOrEmpty(authFailure.error_description))
                            errorMessage = authFailure.error_description;
                    }

                    throw new SalesforceException(errorMessage, wex);
                }

                // auth.id is the identity URL from the token reply. The access token authorizes
                // this request as a bearer token.
                request = CreateWebRequest(auth.id);
                request.Headers.Add("Authorization", "Bearer " + auth.access_token);
                request.Headers.Add("Content-Encoding", "gzip");
                request.Headers.Add("Accept-Encoding", "gzip");
                request.Accept = "application/json";

                request.ContentType = "application/json;charset=\"utf-8\"";
                request.Method = "GET";

                if (proxy != null)
                    request.Proxy = proxy;

                IdResult idResult = null;
                try
                {
                    var response = (HttpWebResponse)request.GetResponse();
                    idResult = DeserializeJson<IdResult>(response);
                }
                catch (WebException)
                {
                    throw;
                }
                resultSessionId = auth.access_token;
                // The partner URL is a template. Its {version} placeholder becomes 41.0, the API
                // version used by the bulk path as well.
                resultServerUrl = idResult.urls.partner.Replace("{version}", ApiVersionText);

                _processResult = new UserSessionInfo();
                _processResult.UserId = idResult.user_id;
                _processResult.UserName = idResult.username;
                _processResult.OrganizationId = idResult.organization_id;
                _processResult.UserEmail = idResult.email;
                _processResult.UserLanguage = idResult.language;
                _processResult.UserLocale = idResult.locale;
                _processResult.UserType = idResult.user_type;
        }

        /// <summary>
        /// Supplies the schema loader built on this connection, along with the setting for
        /// including system objects.
        /// </summary>
        protected override IColumnCollection CreateSession(INameMapper connection)
        {
            return new PartnerSchemaLoader(this, connection, _options.GetSystemObjects());
        }

        /// <summary>
        /// Treats as a lost session either a SOAP fault coded INVALID_SESSION_ID or a bulk
        /// SalesforceSessionException flagged invalid. Every other error returns false.
        /// </summary>
        protected override bool IsSessionLost(Exception error)
        {
            var fault = error as FaultException;
            if (fault != null && fault.Code != null && "INVALID_SESSION_ID".Equals(fault.Code.Name, StringComparison.InvariantCultureIgnoreCase))
                return true;
            if (error is SalesforceSessionException rbe && rbe.isSessionInvalid)
                return true;
            return false;
        }

        /// <summary>
        /// Converts errors to SalesforceException. Detail is read by reflection because the fault's
        /// generic type is not known here. An ApiFault detail keeps its message, numeric code and a
        /// label from GetFaultString. A SalesforceSessionException keeps only its message; anything
        /// else keeps its message and becomes the inner exception.
        /// </summary>
        protected override DbException WrapException(Exception error)
        {
            if (error is FaultException fault)
            {
                var details = fault.GetType().GetProperty("Detail");
                if (details != null)
                {
                    var apiFault = details.GetValue(fault, null) as Data.Internal.PartnerService.ApiFault;
                    if (apiFault != null)
                        return new SalesforceException(apiFault.exceptionMessage, (int)apiFault.exceptionCode, GetFaultString(apiFault));
                }
            }

            if (error is SalesforceSessionException)
                return new SalesforceException(error.Message, null);

            return new SalesforceException(error.Message, error);
        }

        /// <summary>
        /// Clears the client, user info and binding, so the next use needs a new session.
        /// </summary>
        void Logout()
        {
            _partnerClient = null;
            _processResult = null;
            _partnerBinding = null;
        }

        /// <summary>
        /// Collects every error from every SaveResult or DeleteResult in results. When there is at
        /// least one, it throws a single SalesforceException with code 0; with none it returns
        /// normally.
        /// </summary>
        void ThrowBatchExecuteError(Array results)
        {
            Data.Internal.PartnerService.Error[] errors = null;
            var status = new ErrorCollection();
            foreach (var result in results)
            {
                errors = GetErrorsFromResult(result);
                if (errors != null)
                {
                    foreach (var error in errors)
                    {
                        var innerError = new ApiErrorInfo((int)error.statusCode, error.message, error.fields);
                        status.AddError(innerError);
                    }
                }
            }
            if (status.Count > 0)
                throw new SalesforceException("Execute command failed", 0, "Execute Failed", status);
        }

        /// <summary>
        /// Any other result type, UpsertResult included, yields null and adds no errors.
        /// </summary>
        Data.Internal.PartnerService.Error[] GetErrorsFromResult(Object result)
        {
            if (result is SaveResult)
                return ((SaveResult)result).errors;
            if (result is DeleteResult)
                return ((DeleteResult)result).errors;
            return null;
        }

        /// <summary>
        /// Maps a fault type to a short label used by Login and WrapException. Types not listed
        /// give "Unexpected".
        /// </summary>
        private static string GetFaultString(ApiFault fault)
        {
            if (fault is LoginFault)
                return "Login";
            if (fault is InvalidFieldFault)
                return "Invalid Field";
            if (fault is InvalidQueryLocatorFault)
                return "Invalid Query Locator";
            if (fault is InvalidSObjectFault)
                return "Invalid SObject";
            if (fault is MalformedQueryFault)
                return "Malformed Query";
            return "Unexpected";
        }

        /// <summary>
        /// Returns a hash over the credentials of the active authentication type. The hash is XORed
        /// with flag bits for three settings and with the hash of the SObjects setting. An unknown
        /// authentication type throws InvalidOperationException.
        /// </summary>
        protected override int GetRetryLimit(Devart.Data.ConnectionOptions options)
        {
            var hashCode = 0;
            var con = (SalesforceConnectionSettings)options;

            if (con.GetAuthenticationType() == AuthenticationType.UserNamePassword)
            {
                hashCode = con.GetUserId().GetHashCode();
                if (!string.IsNullOrEmpty(con.GetPassword()))
                    hashCode ^= con.GetPassword().GetHashCode();
                if (!string.IsNullOrEmpty(con.GetSecurityToken()))
                    hashCode ^= con.GetSecurityToken().GetHashCode();
            }
            else if (con.GetAuthenticationType() == AuthenticationType.AccessRefreshToken)
            {
                hashCode = con.GetRefreshToken().GetHashCode();
                hashCode ^= con.GetClientId().GetHashCode();
                hashCode ^= con.GetClientSecret().GetHashCode();
            }
            else if (con.GetAuthenticationType() == AuthenticationType.SessionId)
                hashCode = con.GetOrganizationId().GetHashCode();
            else
                throw new InvalidOperationException($"Unknown authentication type '{con.GetAuthenticationType()}'.");

            // For example, with PreserveNames and UtcDates on and SystemObjects off, the
            // credential hash is XORed with 1 and then 4, which together flip the bits of 5.
            if (con.GetPreserveNames()) hashCode ^= 1;
            if (con.GetSystemObjects()) hashCode ^= 2;
            if (con.UtcDates) hashCode ^= 4;
            if (!string.IsNullOrEmpty(con.GetSObjects())) hashCode ^= con.GetSObjects().GetHashCode();
            return hashCode;
        }

        private HttpWebRequest CreateWebRequest(string uri) => CreateWebRequest(new Uri(uri));

        /// <summary>
        /// Sets both timeouts from CommandTimeout converted to milliseconds, so 30 seconds becomes
        /// 30000, and applies a fixed user agent.
        /// </summary>
        private HttpWebRequest CreateWebRequest(Uri uri)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Timeout = CommandTimeout * 1000;
            request.ReadWriteTimeout = CommandTimeout * 1000;
            request.UserAgent = "obleZa for Salesforce";
            return request;
        }

        /// <summary>
        /// Recognizes an INVALID_QUERY_FILTER_OPERATOR fault whose message contains "invalid ID
        /// field". QueryAll and QueryMore answer that case with an empty result instead of an
        /// error.
        /// </summary>
        private bool IsEmptySearch(FaultException ex)
        {
            if ("INVALID_QUERY_FILTER_OPERATOR".Equals(ex.Code.Name, StringComparison.CurrentCultureIgnoreCase) &&
                ex.Message.IndexOf("invalid ID field", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;
            return false;
        }

        /// <summary>
        /// A finished result with no records array. size keeps its default of zero.
        /// </summary>
        private QueryResult EmptyQueryResult()
        {
            var result = new QueryResult();
            result.done = true;
            return result;
        }

        /// <summary>
        /// Private carrier for bulk API errors. The flag tells IsSessionLost whether the server
        /// reported an invalid session, and WrapException turns this exception into
        /// SalesforceException.
        /// </summary>
        private sealed class SalesforceSessionException : Exception
        {
            internal readonly bool isSessionInvalid;

            internal SalesforceSessionException(string message, bool invalidSessionId, Exception innerException) 
                : base(message, innerException)
            {
                isSessionInvalid = invalidSessionId;
            }
        }

        /// <summary>
        /// Rejects a ContentLength of zero; an unknown length of -1 passes. Gzip-encoded bodies are
        /// wrapped for decompression.
        /// </summary>
        private static Stream GetResponseStream(HttpWebResponse response)
        {
            if (response.ContentLength == 0)
                throw new InvalidOperationException("Can't read. Invalid response from service.");

            var stream = response.GetResponseStream();
            if (response.ContentEncoding == "gzip")
                stream = new GZipStream(stream, CompressionMode.Decompress);
            return stream;
        }

        /// <summary>
        /// Deserializes the XML body as T and disposes the stream afterward, even when
        /// deserialization throws.
        /// </summary>
        private static T ReadResponse<T>(HttpWebResponse response)
        {
            using (var stream = GetResponseStream(response))
            {
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Reads a JSON body with DataContractJsonSerializer, decompressing it when gzip-encoded.
        /// The StreamReader is never read from; disposing it closes the underlying stream once the
        /// object is read.
        /// </summary>
        private static T DeserializeJson<T>(HttpWebResponse response)
        {
            Stream stream = response.GetResponseStream();
            if (response.ContentEncoding == "gzip")
                stream = new GZipStream(stream, CompressionMode.Decompress);
            using (new StreamReader(stream))
            {
                var json = new DataContractJsonSerializer(typeof(T));
                return (T)json.ReadObject(stream);
            }
        }

        #endregion
    }
}
