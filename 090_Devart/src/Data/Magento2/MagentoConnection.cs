/*
 * Connects the provider to the Magento 2 REST API. It turns the configured domain into a base URL,
 * obtains a bearer token by posting the user and password, and sends later requests with that
 * token through a RestClient. Execute maps each parsed statement to the builder or command object
 * for its kind, and ExecuteRequest with its wrappers sends a built request. Send and
 * SendRequestNoResult run inside the base class's ExecuteWithRetry. ResetConnection or
 * ValidateOptions must run before any request, since both set client and authenticator; Disconnect
 * clears them again.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using Devart.Data.Rest;
using Devart.Data.Magento;
using Devart.Data.Expressions;

namespace Devart.Data.Magento2
{
    internal class MagentoConnection: ConnectionBase, StoreContext, IDataCommand, IDisposable
    {
        private string baseUrl;
        private RestClient client;
        private IRestRequestFilter authenticator;
        private string domain;

        public MagentoConnection(MagentoConnectionSettings options) :
            base (options, "magento")
        {
            // An empty or missing domain throws before any URL is built.
            if (string.IsNullOrEmpty(this.Options.Domain))
                throw new RestResponseException("Domain cannot be empty.");

            this.Domain = options.Domain;
            if (!this.Domain.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase) && !this.Domain.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
                this.Domain = "http://" + this.Domain;

            this.baseUrl = this.Domain + "/rest/all/V1/";
        }

        public string Domain
        {
            get { return this.domain; }
            private set { this.domain = value; }
        }

        internal MagentoConnectionSettings Options
        {
            get { return (MagentoConnectionSettings) base.Options; }
        }

        #region IDataCommand Members

        /// <summary>
        /// Union and Select both produce a SelectQueryBuilder. Delete, Insert, Update and
        /// stored-procedure nodes each get their own command object, and any other node type goes
        /// to the base implementation.
        /// </summary>
        public override IDataReaderCore Execute(SqlNode query, bool detailsNeeded = false)
        {
            switch (query.Type)
            {
                case SqlNodeType.Union:
                    return new SelectQueryBuilder(this, (SqlUnion)query, detailsNeeded);
                case SqlNodeType.Select:
                    return new SelectQueryBuilder(this, (SqlSelect)query, detailsNeeded);
                case SqlNodeType.Delete:
                    return new DeleteCommandBuilder(this, (SqlDelete)query);
                case SqlNodeType.Insert:
                    return new MagentoInsertCommand(this, (SqlInsert)query);
                case SqlNodeType.Update:
                    return new ProductUpdateCommand(this, (SqlUpdate)query);
                case SqlNodeType.StoredProcedure:
                    return new FakeDeletedProcedure(this, (SqlStoredProcedure)query);
                default:
                    return base.Execute(query, detailsNeeded);
            }
        }

        #endregion

        #region IRestConnection Members

        /// <summary>
        /// The HTTP method comes from GetResourceName, and a body is built from GetValue only for
        /// POST or PUT. A null or empty body sends the request with no content stream. The URL is
        /// the base URL plus the filters' value for these parameters.
        /// </summary>
        public JToken ExecuteRequest(MagentoRequestBuilder request, IParameterCollection parameters)
        {
            string s = null;
            if (request.GetResourceName() == "POST" || request.GetResourceName() == "PUT")
                s = (string)request.GetValue(parameters);

            if (!string.IsNullOrEmpty(s))
            {
                // Send, including any retries, finishes inside this using block, so the body
                // stream is disposed only after the last attempt.
                using (Stream data = this.ToMemoryStream(s))
                {
                    return this.Send(baseUrl + request.GetFilters().GetValue(parameters), request.GetResourceName(), data);
                }
            }
            else
                return this.Send(baseUrl + request.GetFilters().GetValue(parameters), request.GetResourceName(), null);
        }

        /// <summary>
        /// ExecuteGet and ExecutePut make the same call; the verb still comes from the request
        /// builder, not from which wrapper is used.
        /// </summary>
        public JToken ExecuteGet(MagentoRequestBuilder statement, IParameterCollection parameters)
        {
            return this.ExecuteRequest(statement, parameters);
        }

        public JToken ExecutePut(MagentoRequestBuilder statement, IParameterCollection parameters)
        {
            return this.ExecuteRequest(statement, parameters);
        }

        /// <summary>
        /// Sends with no body, content type or timeout argument and does not read the response. The
        /// delegate returns true only to fit ExecuteWithRetry's generic result.
        /// </summary>
        public void SendRequestNoResult(MagentoRequestBuilder statement, IParameterCollection parameters)
        {
            this.ExecuteWithRetry<bool>(delegate
            {
                this.client.SendRequest(baseUrl + statement.GetFilters().GetValue(parameters), statement.GetResourceName(), null, null, null, this.authenticator, null, null, null, null);
                return true;
            });
        }

        /// <summary>
        /// Each attempt sends with the connection's CommandTimeout and reads the whole response as
        /// text. Text that parses to JSON is returned as a token. If parsing gives null for
        /// non-empty text, the raw text is returned as a string token. If parsing throws, the text
        /// becomes the message of a MagentoException and the parse exception is dropped.
        /// </summary>
        private JToken Send(string url, string method, Stream data)
        {
            return this.ExecuteWithRetry<JToken>(delegate
            {
                HttpWebResponse webResponse = this.client.SendRequest(url, method, data, null, null, this.authenticator, new int?(this.CommandTimeout), null, null, null);
                string text3 = this.client.ReadResponseText(webResponse);
                JToken jtoken;
                try
                {
                    jtoken = this.client.ParseJsonToken(text3, false);
                    if (jtoken == null && !string.IsNullOrEmpty(text3))
                        jtoken = text3;
                }
                catch
                {
                    throw new MagentoException(text3, null);
                }
                return jtoken;
            });
        }

        #endregion

        #region ConnectionBase Members

        /// <summary>
        /// Checks the settings, creates a fresh RestClient and logs in by posting a JSON body with
        /// username and password to integration/admin/token. This request uses ConnectionTimeout
        /// rather than CommandTimeout.
        /// </summary>
        protected override void ResetConnection()
        {
            if (string.IsNullOrEmpty(this.baseUrl))
                throw new RestResponseException("Url cannot be empty.");

            if (string.IsNullOrEmpty(this.Options.User))
                throw new RestResponseException("User cannot be empty.");

            if (string.IsNullOrEmpty(this.Options.Password))
                throw new RestResponseException("Password cannot be empty.");

            this.client = new RestClient(this.Options.CreateProxy(), false, false);

            string token = string.Empty;
            JObject data = new JObject();
            data.Add("username", this.Options.User);
            data.Add("password", this.Options.Password);

            using (Stream stream = this.ToMemoryStream(data.ToString()))
            {
                HttpWebResponse webResponse = this.client.SendRequest(baseUrl + "integration/admin/token", "POST", 
                    stream, "application/json", null, null, new int?(this.Options.ConnectionTimeout), null, null, null);
                string text3 = this.client.ReadResponseText(webResponse);
                // The response body is a JSON string, so the surrounding double quotes are trimmed
                // to leave the bare token.
                token = text3.TrimStart(new char[] { '\"' }).TrimEnd(new char[] { '\"' });
                
                // A body longer than 100 characters or containing an HTML tag is treated as an
                // error page instead of a token.
                if (token.Length > 100 || token.Contains("<html"))
                    throw new RestResponseException("Error accessing web service.");
            }
            this.authenticator = new BearerTokenAuthenticator(token);
        }

        protected override void Disconnect()
        {
            this.authenticator = null;
            this.client = null;
        }        

        /// <summary>
        /// Exposes the current token under the key "token". It needs a prior ResetConnection or
        /// ValidateOptions, because the property access fails when authenticator is null.
        /// </summary>
        protected override Dictionary<string, string> GetHeaders()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            result["token"] = ((BearerTokenAuthenticator) this.authenticator).AccessToken;
            return result;
        }

        /// <summary>
        /// Restores a session from headers produced by GetHeaders. With a "token" entry it builds a
        /// new client and authenticator without calling the login endpoint and returns true;
        /// without one it changes nothing and returns false.
        /// </summary>
        protected override bool ValidateOptions(Dictionary<string, string> info)
        {
            string verToken;
            if (info.TryGetValue("token", out verToken))
            {
                this.client = new RestClient(this.Options.CreateProxy(), false, false);
                this.authenticator = new BearerTokenAuthenticator(verToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the schema and loads the ProductAttributes and CategoryAttributes entities up
        /// front, so their definitions are read while the session is created.
        /// </summary>
        protected override IColumnCollection CreateSession(INameMapper options)
        {
            MagentoSchema dbCatalog = new MagentoSchema(this, options, this.Options);

            EntityDefinition table = (EntityDefinition) dbCatalog.GetColumn("ProductAttributes");
            table.EnsureLoaded();

            table = (EntityDefinition) dbCatalog.GetColumn("CategoryAttributes");
            table.EnsureLoaded();

            return dbCatalog;
        }

        /// <summary>
        /// A DbException passes through unchanged; any other exception is wrapped with its message
        /// and kept as the inner exception.
        /// </summary>
        protected override DbException WrapException(Exception exception)
        {
            return exception as DbException ?? new MagentoException(exception.Message, exception);
        }

        /// <summary>
        /// No exception is reported as a lost session.
        /// </summary>
        protected override bool IsSessionLost(Exception exception)
        {
            return false;
        }

        /// <summary>
        /// Combines the hash codes of Domain, User and Password with XOR. All three must be
        /// non-null, or GetHashCode throws NullReferenceException. The value can differ between
        /// processes when string hashing is randomized.
        /// </summary>
        protected override int GetRetryLimit(ConnectionOptions options)
        {
            MagentoConnectionSettings credentials = (MagentoConnectionSettings) options;
            int result = credentials.Domain.GetHashCode();
            result ^= credentials.User.GetHashCode();
            result ^= credentials.Password.GetHashCode();

            return result;
        }

        #endregion
    }
}
