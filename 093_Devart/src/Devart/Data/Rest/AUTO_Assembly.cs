namespace Devart.Data.Rest
{
    using Devart.Data;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Xml.Linq;

#if MARKETO_COPIES // another version of 080_Devart/src/Devart/Data/Rest/RestClientBase.cs (built); only 093's RestClient (left out) stands on it
    internal abstract class HttpClientBase
    {
        private IWebProxy webProxy;
        private bool noDefaultCredentials;
        private bool noTransportLevelSecurity;
        private static RemoteCertificateValidationCallback validate;
        private const string UserAgent = "Devart";

        public abstract HttpWebResponse SendRequest(string uri, string method = "GET", Stream stream = null, string accept = null, Dictionary<string, string> headers = null, IRestRequestFilter loader = null, int? timeout = new int?(), int? connectTimeout = new int?(), int? readWriteTimeout = new int?(), string contentType = null);
        static HttpClientBase()
        {
            // Runs once per AppDomain: this check decides for this class's own requests, and a
            // handler already installed keeps deciding for every other request.
            RemoteCertificateValidationCallback previous = ServicePointManager.ServerCertificateValidationCallback;
            if (validate == null)
                validate = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                previous != null && !((sender as HttpWebRequest)?.RequestUri is ValidatedUri) ? previous(sender, certificate, chain, errors) : validate(sender, certificate, chain, errors);
        }

        /// <summary>
        /// A null proxy leaves each request's default proxy in place.
        /// </summary>
        internal HttpClientBase(IWebProxy webProxy, bool noDefaultCredentials = false, bool noTransportLevelSecurity = false)
        {
            this.webProxy = webProxy;
            this.noDefaultCredentials = noDefaultCredentials;
            this.noTransportLevelSecurity = noTransportLevelSecurity;
        }

        protected HttpWebRequest CreateRequest(string address, string method, string contentType, string accept, Dictionary<string, string> headers = null, int? timeout = new int?())
        {
            HttpWebRequest request;
            // The address is wrapped only when a relaxation is asked for. The certificate check
            // looks for this wrapper to decide whether any waiver applies.
            if (this.noDefaultCredentials || this.noTransportLevelSecurity)
                request = (HttpWebRequest)WebRequest.Create((Uri)new ValidatedUri(address, this.noDefaultCredentials, this.noTransportLevelSecurity));
            else
                request = (HttpWebRequest)WebRequest.Create(address);
            // Compression is requested here but not decoded automatically; ReadResponseText and
            // ParseXml unwrap gzip themselves.
            request.Headers.Add("Accept-Encoding", "gzip");
            request.UserAgent = "Devart";
            request.Accept = accept;
            request.ContentType = contentType;
            request.Method = method;
            if (this.webProxy != null)
                request.Proxy = this.webProxy;
            if (timeout.HasValue)
            {
                // timeout is in seconds. A value of 30 becomes 30000 ms for both the request and
                // the read/write timeout, and zero or a negative value becomes -1, meaning no
                // limit. Without a value the framework defaults stay.
                request.Timeout = timeout.GetValueOrDefault() > 0 && timeout.HasValue ? timeout.Value * 1000 : -1;
                request.ReadWriteTimeout = timeout.GetValueOrDefault() > 0 && timeout.HasValue ? timeout.Value * 1000 : -1;
            }
            if (headers != null)
            {
                // If-Modified-Since is a restricted header on HttpWebRequest and cannot be set
                // through Headers, so it goes through the property. The value is parsed with the
                // current culture and converted to UTC.
                foreach (KeyValuePair<string, string> keyValuePair in headers)
                    if (keyValuePair.Key == "If-Modified-Since")
                        request.IfModifiedSince = DateTime.Parse(keyValuePair.Value).ToUniversalTime();
                    else
                        request.Headers[keyValuePair.Key] = keyValuePair.Value;
            }
            return request;
        }

        public string ReadResponseText(HttpWebResponse response)
        {
            Stream responseStream = response.GetResponseStream();
            // Only the exact value "gzip" is unwrapped; any other encoding is read as is.
            if (response.ContentEncoding == "gzip")
                responseStream = (Stream)new GZipStream(responseStream, CompressionMode.Decompress);
            using (StreamReader local8 = new StreamReader(responseStream))
            {
                // Leading and trailing whitespace is removed. Disposing the reader also closes the
                // response stream.
                string local9 = local8.ReadToEnd().Trim();
                return local9;
            }
        }

        protected XDocument ParseXml(HttpWebResponse response, bool reportErrors = true)
        {
            Stream responseStream = response.GetResponseStream();
            if (response.ContentEncoding == "gzip")
                responseStream = (Stream)new GZipStream(responseStream, CompressionMode.Decompress);
            // Any parse failure is swallowed and the stream is disposed either way. reportErrors
            // then decides between throwing and returning null.
            try
            {
                return XDocument.Load((TextReader)new StreamReader(responseStream));
            }
            catch
            {
            }
            finally
            {
                responseStream.Dispose();
            }
            if (reportErrors)
                throw new XmlRestException("Invalid response from service.");
            return (XDocument)null;
        }

        public static Stream CreateStreamFromString(string str)
        {
            // The bytes carry no UTF-8 byte order mark. The position is rewound so the caller
            // reads from the start, and the caller owns the stream.
            MemoryStream memoryStream = new MemoryStream();
            Encoding encoding = Encoding.UTF8;
            byte[] bytes = encoding.GetBytes(str);
            memoryStream.Write(bytes, 0, bytes.Length);
            memoryStream.Position = 0L;
            return (Stream)memoryStream;
        }

        /// <summary>
        /// Runs for TLS handshakes. Any policy error fails the request unless the request's address
        /// is a ValidatedUri. Even then, only an untrusted root and a host name mismatch can be
        /// waived, each by its own method on that address.
        /// </summary>
        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;
            if (!(sender is HttpWebRequest))
                return false;
            // The cast gives null for requests built from a plain string address, so requests
            // created without either relaxation get no waiver.
            ValidatedUri restSecuredUri = (sender as HttpWebRequest).RequestUri as ValidatedUri;
            if ((Uri)restSecuredUri == (Uri)null)
                return false;
            bool flag1 = false;
            bool flag2 = false;
            // Every chain status other than NoError and UntrustedRoot fails the check.
            // UntrustedRoot fails it only when TrustRoot() returns false.
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
            {
                foreach (X509ChainStatus x509ChainStatus in chain.ChainStatus)
                {
                    X509ChainStatusFlags status = x509ChainStatus.Status;
                    if (status != X509ChainStatusFlags.NoError)
                    {
                        if (status != X509ChainStatusFlags.UntrustedRoot)
                        {
                            flag2 = true;
                        }
                        else
                        {
                            flag2 |= !restSecuredUri.TrustRoot();
                            continue;
                        }
                    }
                    flag2 |= false;
                }
                flag1 |= flag2;
            }
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != SslPolicyErrors.None)
                flag1 |= !restSecuredUri.IgnoreNameMismatch();
            // A missing server certificate is never waived.
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) != SslPolicyErrors.None)
                flag1 = true;
            return !flag1;
        }
    }
#endif

#if MARKETO_COPIES // second copy of Devart.Data.Rest.StreamExtensions (080_Devart/src/Devart/Data/Rest/StreamExtensions.cs is built)
    internal static class StreamExtensions
    {
        public static void CopyTo(this Stream fromStream, Stream toStream)
        {
            // Copies in 16 KB chunks until Read returns 0. Neither stream is flushed, rewound or
            // closed.
            byte[] buffer = new byte[16384];
            int count;
            while ((count = fromStream.Read(buffer, 0, buffer.Length)) > 0)
                toStream.Write(buffer, 0, count);
        }
    }
#endif
}

namespace Devart.Data.Marketo
{
    using Devart.Data.Rest;
    using System;
    using System.IO;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Sliding-window limiter with one slot per allowed request, each slot holding the tick of its
    /// latest claim.
    /// </summary>
    internal class RateLimiter
    {
        private int windowSeconds;
        private int limitCount;
        private uint[] invokes;
        private uint lastGroupStart;
        private int round;

        /// <summary>
        /// The field holds milliseconds, so this converts back to seconds.
        /// </summary>
        public int GetWindowSeconds()
        {
            return this.windowSeconds / 1000;
        }

        public int GetMaxRequests()
        {
            return this.limitCount;
        }

        /// <summary>
        /// windowSeconds is stored in milliseconds, so it must stay below 2147483 to fit in an int.
        /// limitCount sets the number of slots and must be at least 1, because slot 0 is always
        /// written.
        /// </summary>
        public RateLimiter(int windowSeconds = 20, int limitCount = 100)
        {
            this.limitCount = limitCount;
            invokes = new uint[limitCount];
            this.windowSeconds = windowSeconds * 1000;
        }

        public void Throttle()
        {
            uint tickCount = this.GetTickCount();
            // Unsigned subtraction keeps elapsed time correct across the wrap of
            // Environment.TickCount, as long as calls are less than about 49.7 days apart.
            // lastGroupStart is the time of the latest claim, so once it is older than the window
            // every slot is too, and the limiter restarts from slot 0.
            if ((long)(tickCount - lastGroupStart) > windowSeconds)
            {
                lastGroupStart = tickCount;
                invokes[0] = tickCount;
                round = 0;
            }
            else
            {
                // Busy-waits, yielding with Sleep(0), until some slot's stamp is older than the
                // window. With the defaults (20 s, 100), a 101st request inside 20000 ms waits
                // until the oldest of the 100 stamps is more than 20000 ms old.
                while (true)
                {
                    for (int index = 0; index < invokes.Length; ++index)
                    {
                        if ((long)(tickCount - invokes[index]) > windowSeconds)
                        {
                            lastGroupStart = invokes[index] = tickCount;
                            round = index;
                            return;
                        }
                    }
                    Thread.Sleep(0);
                    tickCount = this.GetTickCount();
                }
            }
        }

        /// <summary>
        /// Restamps the slot claimed by the latest Throttle with the finish time, so the window
        /// counts from when the request ended. round holds only that latest claim, so this must run
        /// before the next Throttle.
        /// </summary>
        public void RecordRequest()
        {
            invokes[round] = this.GetTickCount();
        }

        private uint GetTickCount()
        {
            return (uint)Environment.TickCount;
        }

    }
}

namespace Devart.Data.Marketo.Types
{
    /// <summary>
    /// Field names follow the JSON keys of the token response so that Newtonsoft.Json binds them by
    /// name.
    /// </summary>
    internal class AuthResponse
    {
        public string access_token;
        public string token_type;
        public int expires_in;
        public string scope;
    }
}
namespace Devart.Data.Marketo
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;


    [DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Strings()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first use. A null Culture lets ResourceManager use the current UI
                // culture.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.Data.Marketo.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string DbLoader_Description
        {
            get
            {
                return ResourceManager.GetString("DbLoader_Description", resourceCulture);
              }
        }

        internal static string Exception_AuthTokenInvalid {
            get {
                return ResourceManager.GetString("Exception_AuthTokenInvalid", resourceCulture);
            }
        }

        internal static string Exception_WrongResponse
        {
            get
            {
                return ResourceManager.GetString("Exception_WrongResponse", resourceCulture);
            }
        }

        internal static string ExcJsonFormat {
            get {
                return ResourceManager.GetString("ExcJsonFormat", resourceCulture);
            }
        }

        internal static string FilterRequiredFormat {
            get {
                return ResourceManager.GetString("FilterRequiredFormat", resourceCulture);
            }
        }

        internal static string MarketoConnectionString_ClientId {
            get {
                return ResourceManager.GetString("MarketoConnectionString_ClientId", resourceCulture);
            }
        }

        internal static string MarketoConnectionString_ClientSecret
        {
            get
            {
                return ResourceManager.GetString("MarketoConnectionString_ClientSecret", resourceCulture);
            }
        }

        internal static string MarketoConnectionString_Domain {
            get {
                return ResourceManager.GetString("MarketoConnectionString_Domain", resourceCulture);
            }
        }

        internal static string MarketoConnectionString_RequestLimitCount
        {
            get
            {
                return ResourceManager.GetString("MarketoConnectionString_RequestLimitCount", resourceCulture);
            }
        }

        internal static string MarketoConnectionString_RequestLimitWindow
        {
            get
            {
                return ResourceManager.GetString("MarketoConnectionString_RequestLimitWindow", resourceCulture);
            }
        }

        internal static string MarketoConnectionString_UseBulkExtract
        {
            get
            {
                return ResourceManager.GetString("MarketoConnectionString_UseBulkExtract", resourceCulture);
            }
        }

        internal static string MarketoCRMEnabled
        {
            get
            {
                return ResourceManager.GetString("MarketoCRMEnabled", resourceCulture);
            }
        }

        internal static string MarketoNameCantBeNull
        {
        get
        {
          return ResourceManager.GetString("MarketoNameCantBeNull", resourceCulture);
        }
      }

        internal static string MarketoValueCantBeNull
        {
        get
        {
          return ResourceManager.GetString("MarketoValueCantBeNull", resourceCulture);
        }
      }
    }
}

#if MARKETO_COPIES // second copy of Devart.Data.Expressions.SqlStoredProcedure (080_Devart/src/Devart/Data/Expressions is built)
namespace Devart.Data.Expressions
{
    using Devart.Data;
    using System.Collections.Generic;

    internal sealed class SqlStoredProcedure : SqlNode
    {
        internal string Name;
        internal List<SqlNode> Arguments;

        internal SqlStoredProcedure()
          : base(SqlNodeType.StoredProcedure)
        {
        }

        internal SqlStoredProcedure(List<SqlNode> arguments)
          : base(SqlNodeType.StoredProcedure)
        {
            this.Arguments = arguments;
        }

        /// <summary>
        /// Arguments are deep-cloned one by one, and a null list stays null. Name is shared as the
        /// same string.
        /// </summary>
        public override object Clone()
        {
            SqlStoredProcedure sqlStoredProcedure = new SqlStoredProcedure();
            sqlStoredProcedure.Name = this.Name;
            if (this.Arguments != null)
            {
                sqlStoredProcedure.Arguments = new List<SqlNode>(this.Arguments.Count);
                foreach (SqlNode arg in this.Arguments)
                    sqlStoredProcedure.Arguments.Add((SqlNode)arg.Clone());
            }
            return (object)sqlStoredProcedure;
        }

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitStoredProcedure(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitStoredProcedure(this);
        }
    }
}
#endif

namespace Devart.Data.Marketo
{
    using Devart.Data;
    using Devart.Data.Expressions;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    internal class DeletedLeadsProcedure : StoredProcedureExecutor<IMarketoClient>
    {
        private const string GetFakeDeleted = "getfakedeleted";
        private const string GetDeleted = "getdeleted";

        public DeletedLeadsProcedure(IMarketoClient connection, SqlStoredProcedure queryExpression)
          : base(connection, queryExpression)
        {
        }

        /// <summary>
        /// Names match case-insensitively. getfakedeleted takes an entity name; getdeleted takes an
        /// entity name and a start date. Any other name gives null.
        /// </summary>
        protected override List<DbType> GetArgumentTypes(string procedure)
        {
            string str = procedure.ToLowerInvariant();
            if (str != null)
            {
                if (str == "getfakedeleted")
                    return new List<DbType>() { DbType.String };
                if (str == "getdeleted")
                    return new List<DbType>() { DbType.String, DbType.DateTime };
            }
            return (List<DbType>)null;
        }

        protected override IDataReaderCore BuildCommand(SqlStoredProcedure queryExpression)
        {
            return (IDataReaderCore)new DeletedLeadsProcedure.DeletedLeadsExecutor(this.GetConnection(), queryExpression);
        }

        private sealed class DeletedLeadsExecutor : DbCommandBase
        {
            private string storedProcedureName;
            private string[] storedProcedureArgNames;
            private IMarketoClient connection;

            internal DeletedLeadsExecutor(IMarketoClient connection, SqlStoredProcedure queryExpression)
            {
                this.connection = connection;
                this.storedProcedureName = queryExpression.Name.ToLower();
                // Every argument must be a SqlParameter, or this cast throws. Unsupported
                // procedure names are rejected here, at construction, rather than at execution.
                this.storedProcedureArgNames = queryExpression.Arguments.Select<SqlNode, string>((Func<SqlNode, string>)(c => ((SqlParameter)c).Name)).ToArray<string>();
                string lowerInvariant = this.storedProcedureName.ToLowerInvariant();
                if (lowerInvariant != null && (lowerInvariant == "getfakedeleted" || lowerInvariant == "getdeleted"))
                    return;
                throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", (object)this.storedProcedureName));
            }

            /// <summary>
            /// Selects LeadId from DeletedLeads where ActivityDate is on or after fromDate. It
            /// returns the ids in a one-column reader typed as the Leads primary key. Single throws
            /// unless Leads has exactly one primary field.
            /// </summary>
            private IDataRecordReader ExecuteGetFakedDeleted(DateTime fromDate)
            {
                ColumnMetadata sqlAttribute = this.connection.ToDataReader().GetObject2("Leads").Fields.Single<ColumnMetadata>((Func<ColumnMetadata, bool>)(a => a.Primary));
                ColumnInfoCollection columns = new ColumnInfoCollection();
                columns.Add(new ColumnInfo(sqlAttribute));
                columns.Seal();
                SqlSelect sqlSelect = new SqlSelect();
                sqlSelect.From = new SqlTable("DeletedLeads");
                sqlSelect.Columns = new List<SqlColumn>()
        {
          new SqlColumn()
          {
            Name = "LeadId"
          }
        };
                sqlSelect.Where = (SqlNode)new SqlBinary(BinaryOperation.GreaterThanOrEquals)
                {
                    Left = (SqlNode)new SqlColumn()
                    {
                        Name = "ActivityDate",
                        TableName = "DeletedLeads"
                    },
                    Right = (SqlNode)new SqlConstant()
                    {
                        Value = (object)fromDate,
                        ValueType = SqlDataType.DateTime
                    }
                };
                SelectCommand selectCommand = new SelectCommand(this.connection, sqlSelect, true);
                IDataRecordReader dataReader = selectCommand.Read(null, FetchMode.Buffered);
                List<int> list = new List<int>();
                // The first column of every row must read as Int32.
                while (dataReader.NextResult())
                    list.Add(dataReader.GetInt32(0));
                return new ArrayDataReader<int>(columns, 0, list.ToArray());
            }

            /// <summary>
            /// Returns no rows, only the entity's primary key column, so callers still get the
            /// expected schema. Single throws unless the entity has exactly one primary field.
            /// </summary>
            private IDataRecordReader ExecuteGetDeleted(string entityName)
            {
                ColumnMetadata sqlAttribute = this.connection.ToDataReader().GetObject2(entityName).Fields.Single<ColumnMetadata>((Func<ColumnMetadata, bool>)(a => a.Primary));
                ColumnInfoCollection columns = new ColumnInfoCollection();
                columns.Add(new ColumnInfo(sqlAttribute));
                columns.Seal();
                return new ArrayDataReader<int>(columns, 0, new int[0]);
            }

            /// <summary>
            /// getfakedeleted always gives an empty key list. getdeleted queries deleted records
            /// only for the entity named exactly "Leads" and gives an empty list for any other
            /// entity.
            /// </summary>
            public override IDataRecordReader Read(IParameterCollection parameters, FetchMode behavior)
            {
                string lowerInvariant = this.storedProcedureName.ToLowerInvariant();
                if (lowerInvariant == "getfakedeleted")
                    return this.ExecuteGetDeleted(parameters[this.storedProcedureArgNames[0]].Value as string);
                if (lowerInvariant == "getdeleted")
                {
                    string str1 = parameters[this.storedProcedureArgNames[0]].Value as string;
                    // The second argument is unboxed directly, so a null or non-DateTime value
                    // throws. Argument names are read by position and must cover each parameter
                    // used.
                    DateTime dateTime = (DateTime)parameters[this.storedProcedureArgNames[1]].Value;
                    if (str1 != null && str1 == "Leads")
                        return this.ExecuteGetFakedDeleted(dateTime);
                    return this.ExecuteGetDeleted(str1);
                }
                throw new InvalidOperationException(this.storedProcedureName);
            }

            protected override void ReleaseResources(bool disposing)
            {
                // Only explicit disposal drops the client reference.
                if (!disposing)
                    return;
                this.connection = (IMarketoClient)null;
            }
        }
    }
}

namespace Devart.Data.Marketo
{
    using Devart.Data;
    using Devart.Data.Expressions;
    using Devart.Data.Marketo.Types;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    internal sealed class SelectCommand : TempTableReaderBase<IMarketoClient, ExpressionBase>
    {
        public SelectCommand(IMarketoClient connection, SqlSelect queryExpression, bool scalar)
          : base(connection, queryExpression, scalar, (IColumnCollection)null)
        {
        }

        protected override IDataReaderCore BuildSelectCommand(SqlSelect queryExpression)
        {
            return (IDataReaderCore)new SelectCommand.SelectExecutor(this, queryExpression);
        }

        /// <summary>
        /// request must be a PagedGetRequest, or the next line throws. Draft access is checked
        /// first, so a draft Folders or ListMembers entity still gets the draft reader.
        /// </summary>
        protected override RecordReaderBase CreateDefaultReader(IMarketoClient connection, ISchemaProvider context, ColumnInfoCollection columns, ExpressionBase request, IParameterCollection parameters)
        {
            PagedGetRequest pagedRequest = request as PagedGetRequest;
            if (pagedRequest.GetObject().Access == ApprovalState.Draft)
                return new DraftStatusReader(connection, pagedRequest, parameters, columns);
            if (pagedRequest.GetObject().Name == "Folders")
                return new SimpleResultReader(connection, request as PagedGetRequest, parameters, columns);
            if (pagedRequest.GetObject().Name == "ListMembers")
                return new CompositeKeyReader(connection, request as PagedGetRequest, parameters, columns);
            return new MarketoPagedReader(connection, request as PagedGetRequest, parameters, columns);
        }

        /// <summary>
        /// Null tells the caller that the rewriter found the query unsupported.
        /// </summary>
        protected override SqlSelect RewriteSelect(SqlSelect queryExpression)
        {
            using (InClauseRewriter setupSqlTree = new InClauseRewriter(this.GetConnection().ToDataReader()))
            {
                SqlSelect sqlSelect = queryExpression.Accept((SqlRewriter)setupSqlTree) as SqlSelect;
                if (setupSqlTree.IsUnsupported)
                    return (SqlSelect)null;
                return sqlSelect;
            }
        }

        protected override SqlSelect RewriteTempSelect(SqlSelect queryExpression)
        {
            using (InClauseRewriter setupSqlTree = new InClauseRewriter(this.GetConnection().ToDataReader()))
                return queryExpression.Accept((SqlRewriter)setupSqlTree) as SqlSelect;
        }

        /// <summary>
        /// Applies only when the FROM table resolves, a WHERE exists, and the entity needs a filter
        /// or is Leads. The WHERE must be a pure AND of binary conditions. The first read-only
        /// field, in entity field order, that one condition targets wins, and the WHERE becomes
        /// that single condition, dropping the rest. Null means no such rewrite.
        /// </summary>
        protected override SqlSelect TransformSelect(SqlSelect queryExpression)
        {
            using (InClauseRewriter setupSqlTree = new InClauseRewriter(this.GetConnection().ToDataReader()))
            {
                string tableName = SelectCommand.SelectExecutor.GetTableName(queryExpression);
                if (tableName != null)
                {
                    MarketoObject entity = (MarketoObject)this.GetMetadataSource().GetColumn(tableName);
                    if (queryExpression.Where != null && (SelectCommand.RequireFilter(entity) || entity.Name == "Leads"))
                    {
                        List<SqlBinary> sqlBinaryList = new List<SqlBinary>();
                        if (!SelectCommand.CollectBinaryConditions(queryExpression.Where, sqlBinaryList))
                            return (SqlSelect)null;
                        using (IEnumerator<MarketoFieldMetadata> enumerator = ((IEnumerable)entity.Fields).Cast<MarketoFieldMetadata>().GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                MarketoFieldMetadata current = enumerator.Current;
                                if (current.IsReadOnly)
                                {
                                    SqlBinary sqlBinary = sqlBinaryList.FirstOrDefault<SqlBinary>((Func<SqlBinary, bool>)(b =>
                                    {
                                        if (b.Left is SqlColumn)
                                        {
                                            // An unqualified column counts as this entity's; a
                                            // qualified one counts only if its table resolves to
                                            // the same entity name. Fields are matched by
                                            // reference.
                                            if (string.IsNullOrEmpty(((SqlColumn)b.Left).TableName) || this.GetConnection().ToDataReader().GetObject2(((SqlColumn)b.Left).TableName).Name == entity.Name)
                                                return (object)entity.GetTable(((SqlColumn)b.Left).Name) == (object)current;
                                            return false;
                                        }
                                        else
                                            return false;
                                    }));
                                    if (sqlBinary != null)
                                    {
                                        // This changes the caller's queryExpression in place, not
                                        // a copy.
                                        queryExpression.Where = (SqlNode)sqlBinary;
                                        SqlSelect sqlSelect = queryExpression.Accept((SqlRewriter)setupSqlTree) as SqlSelect;
                                        if (setupSqlTree.IsUnsupported)
                                            return (SqlSelect)null;
                                        return sqlSelect;
                                    }
                                }
                            }
                        }
                    }
                }
                return (SqlSelect)null;
            }
        }

        /// <summary>
        /// Returns false for an OR anywhere, or for any node that is not a binary operation. Every
        /// other binary is collected as a leaf, whatever its operator. For example, a = 1 AND (b
        /// &gt; 2 AND c &lt; 3) yields three filters, while a = 1 OR b = 2 yields false. On false,
        /// filters may already hold some entries.
        /// </summary>
        internal static bool CollectBinaryConditions(SqlNode node, List<SqlBinary> filters)
        {
            if (node.Type == SqlNodeType.Binary)
            {
                if ((node as SqlBinary).Operation == BinaryOperation.And || (node as SqlBinary).Operation == BinaryOperation.Or)
                {
                    if ((node as SqlBinary).Operation == BinaryOperation.Or)
                        return false;
                    if (!SelectCommand.CollectBinaryConditions((node as SqlBinary).Left, filters))
                        return false;
                    if (!SelectCommand.CollectBinaryConditions((node as SqlBinary).Right, filters))
                        return false;
                    return true;
                }
                else if (node.Type == SqlNodeType.Binary)
                {
                    filters.Add(node as SqlBinary);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Names compare case-sensitively. Besides the four named entities, any hidden entity
        /// requires a filter.
        /// </summary>
        private static bool RequireFilter(MarketoObject entity)
        {
            string name = entity.Name;
            if (name != null && (name == "Companies" || name == "Opportunities" || (name == "OpportunityRoles" || name == "SalesPersons")))
                return true;
            return entity.IsHidden;
        }

        private sealed class SelectExecutor : SelectSourceBase
        {
            private SelectCommand owner;

            internal SelectExecutor(SelectCommand owner, SqlSelect queryExpression)
              : base(owner.GetConnection(), queryExpression)
            {
                this.owner = owner;
            }

            protected override IDataRecordReader ReadResult(IParameterCollection parameters)
            {
                // A missing WHERE is rejected only when the entity has read-only fields. The
                // message lists their quoted target names, comma-separated.
                if (SelectCommand.RequireFilter((MarketoObject)this.TargetTable))
                {
                    StringBuilder sb = new StringBuilder();

                    foreach (MarketoFieldMetadata at in ((IEnumerable)this.TargetTable.Fields).Cast<MarketoFieldMetadata>()
                                                        .Where(attr => attr.IsReadOnly))
                    {
                        if (sb.Length > 0)
                            sb.Append(", ");

                        sb.AppendFormat("\"{0}\"", at.Name);
                    }

                    if (sb.Length > 0 && this.statement.Where == null)
                        throw new MarketoException(string.Format(Strings.FilterRequiredFormat, this.TargetTable.Name, sb));
                }
                // LimitedGetRequest is tested before DateRangeReader, and any other request goes
                // to the owner's reader choice.
                if (this.Result is LimitedGetRequest)
                    return (IDataRecordReader)new ActivityReader(this.GetConnection(), (LimitedGetRequest)this.Result, this.ResultMapping, parameters);
                if (this.Result is DateRangeReader)
                    return (IDataRecordReader)new MarketoDataReader(this.GetConnection(), this.TargetTable, (DateRangeReader)this.Result, this.ResultMapping, parameters);
                return this.owner.CreateDefaultReader(this.owner.GetConnection(), this.TargetTable, this.ResultMapping, this.Result, parameters);
            }

            protected override ExpressionBase CreateResult(SqlSelect queryExpression, IParameterCollection parameters)
            {
                // The context must be a MarketoConnection2, and its UseBulkExtract option is
                // passed to the rewriter.
                return QueryRewriter.Rewrite(this.GetConnection().ToDataReader(), queryExpression, ((MarketoConnection2)this.GetConnection()).ToConnectionOptions().get_UseBulkExtract(), parameters);
            }

            public static string GetTableName(SqlSelect queryExpression)
            {
                // Null when FROM holds no table.
                SqlTable table = FindSourceTable((SqlNode)queryExpression.From);
                if (table == null)
                    return null;
                return table.Name;
            }
        }
    }
}
#if MARKETO_COPIES // second copy of Devart.Data.Expressions.SqlInsert (080_Devart/src/Devart/Data/Expressions is built)
namespace Devart.Data.Expressions
{
    using System.Collections.Generic;

    internal sealed class SqlInsert : SqlUpdateStatementBase
    {
        internal bool Upsert;

        internal SqlInsert()
          : base(SqlNodeType.Insert)
        {
        }

        /// <summary>
        /// Table and Returning are deep-cloned only when set; the base helper copies columns and
        /// values.
        /// </summary>
        public override object Clone()
        {
            SqlInsert sqlInsert = new SqlInsert();
            sqlInsert.Upsert = this.Upsert;
            if (this.Table != null)
                sqlInsert.Table = (SqlTable)this.Table.Clone();
            if (this.Returning != null)
                sqlInsert.Returning = (SqlSelect)this.Returning.Clone();
            this.CloneColumnsAndValues((SqlUpdateStatementBase)sqlInsert);
            return (object)sqlInsert;
        }

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitInsert(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitInsert(this);
        }
    }
}
#endif

namespace Devart.Data.Marketo
{
    using Devart.Data;
    using Devart.Data.Expressions;
    using Devart.Data.Marketo.Types;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class InsertCommand : InsertCommandBase<IMarketoClient, MarketoCommandBase>
    {
        public InsertCommand(IMarketoClient connection, SqlInsert queryExpression)
          : base(connection, queryExpression)
        {
        }

        /// <summary>
        /// Inserts report no result set.
        /// </summary>
        protected override bool SupportsReturning
        {
            get
            {
                return false;
            }
        }

        protected override IDataReaderCore CreateSelectForStatement(SqlInsert queryExpression)
        {
            return (IDataReaderCore)new InsertCommand.InsertExecutor(this.GetConnection(), queryExpression);
        }

        private class InsertExecutor : InsertStatementBase
        {
            public InsertExecutor(IMarketoClient connection, SqlInsert queryExpression)
              : base(connection, queryExpression)
            {
            }

            protected override IDataRecordReader ReadResult(IParameterCollection parameters)
            {
                // Null checks run before any request is sent.
                NullValueValidator.Validate((MarketoObject)this.TargetTable, this.statement, parameters);
                // Any mode other than these two throws.
                switch (this.Result.ResultMode)
                {
                    case MarketoBatchMode.UpperMarketoId:
                        return this.ExecuteInsert(parameters);
                    case MarketoBatchMode.MarketoDateTime:
                        return this.ExecuteLeadSync(parameters);
                    default:
                        throw new NotImplementedException("ExecuteRemote() Unsupported execute mode.");
                }
            }

            /// <summary>
            /// For Snippets the new id comes from the "id" of the first element, so an empty array
            /// throws. After-update commands run only when their parameter values were supplied.
            /// Other entities return the service's JSON array as rows.
            /// </summary>
            private IDataRecordReader ExecuteLeadSync(IParameterCollection parameters)
            {
                JArray jobject = this.GetConnection().CreateBulkExport(this.Result, parameters);
                string lowerInvariant = this.Result.GetObject().Name;
                if (lowerInvariant != null && lowerInvariant == "Snippets")
                {
                    // CreateContext builds an InsertUpdateBuilder for Snippets, and this cast
                    // relies on that. Both places compare the name case-sensitively.
                    InsertUpdateBuilder snippetDataUpdate = this.Result as InsertUpdateBuilder;
                    int n = jobject[0].Value<int>((object)"id");
                    foreach (ContentUpdateCommand afterUpdate in snippetDataUpdate.RowUpdatesFactory(n))
                    {
                        if (afterUpdate.HasParameterValue(parameters))
                            this.GetConnection().ReadExportResults(afterUpdate, parameters);
                    }
                    return (IDataRecordReader)this.Await<int>(n);
                }
                else
                    return (IDataRecordReader)new JsonRecordSource(this.GetConnection(), this.Result.GetObject(), jobject, this.ResultMapping, true);
            }

            private IDataRecordReader ExecuteInsert(IParameterCollection parameters)
            {
                // Exactly one result is expected, and Single throws on zero or several. A skipped
                // result must carry exactly one reason, whose message and code go into the
                // exception.
                MarketoResult marketoResult = ((IEnumerable<MarketoResult>)this.GetConnection().ReadExportResults(this.Result, parameters)).Single<MarketoResult>();
                if (marketoResult.status == ResultStatus.skipped)
                    throw new MarketoException(((IEnumerable<Error>)marketoResult.reasons).Single<Error>().message, ((IEnumerable<Error>)marketoResult.reasons).Single<Error>().code);
                // Entities with a GUID field return the GUID as the key instead of the numeric id.
                if (this.Result.GetObject().HasGuidField)
                    return (IDataRecordReader)this.Await<string>(marketoResult.marketoGUID);
                if (this.TargetTable.Name == "ListMembers")
                {
                    // The composite key pairs whichever parameter differs from the returned id
                    // with that id. For parameters (5, 42), a returned id of 5 gives
                    // ComposeKey(42, 5), and a returned id of 42 gives ComposeKey(5, 42).
                    if (Convert.ToInt32(parameters[0].Value) == marketoResult.id)
                        return (IDataRecordReader)this.Await<string>(CompositeKeyReader.ComposeKey(Convert.ToInt32(parameters[1].Value), marketoResult.id));
                    else
                        return (IDataRecordReader)this.Await<string>(CompositeKeyReader.ComposeKey(Convert.ToInt32(parameters[0].Value), marketoResult.id));
                }
                return (IDataRecordReader)this.Await<int>(marketoResult.id);
            }

            protected override MarketoCommandBase CreateResult(SqlInsert queryExpression, IParameterCollection parameters)
            {
                MarketoObject designTimeEntity = (MarketoObject)this.TargetTable;
                string tableName = queryExpression.Table.Name;
                string lowerInvariant = tableName;
                if (lowerInvariant != null && lowerInvariant == "Snippets")
                    return (MarketoCommandBase)new InsertUpdateBuilder(designTimeEntity, queryExpression, parameters);
                else
                    return MarketoQueryFactory2.CreateInsertQuery(designTimeEntity.Multiplicity, designTimeEntity, queryExpression, parameters);
            }
        }
    }
}

#if MARKETO_COPIES // second copy of Devart.Data.Expressions.SqlUpdate (080_Devart/src/Devart/Data/Expressions is built)
namespace Devart.Data.Expressions
{
    using System.Collections.Generic;
    using Devart.Data.Expressions;

    internal sealed class SqlUpdate : SqlUpdateStatementBase
    {
        internal bool Preview;
        internal SqlNode Where;

        internal SqlUpdate()
          : base(SqlNodeType.Update)
        {
        }

        /// <summary>
        /// Copies Preview and deep-clones Table, the WHERE tree and Returning when each is set; the
        /// base helper copies columns and values.
        /// </summary>
        public override object Clone()
        {
            SqlUpdate sqlUpdate = new SqlUpdate();
            sqlUpdate.Preview = this.Preview;
            if (this.Table != null)
                sqlUpdate.Table = (SqlTable)this.Table.Clone();
            if (this.Where != null)
                sqlUpdate.Where = (SqlNode)this.Where.Clone();
            if (this.Returning != null)
                sqlUpdate.Returning = (SqlSelect)this.Returning.Clone();
            this.CloneColumnsAndValues((SqlUpdateStatementBase)sqlUpdate);
            return (object)sqlUpdate;
        }

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitUpdate(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitUpdate(this);
        }
    }
}
#endif
