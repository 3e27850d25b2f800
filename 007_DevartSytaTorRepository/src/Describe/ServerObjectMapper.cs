/*
 * Describes database objects by running server reader queries on a live connection. Load starts
 * from the server model that ReaderProvider supplies, and LoadUp starts from each given
 * ModelLoadUpInfo. Both build ServerReaderContext objects, pass them to FetchContextData and
 * return the models collected in the contexts. FetchContextData opens the connection if needed,
 * has ReaderProvider prepare and fill each context's readers, and queues the contexts in a
 * ServerExecutor. RunExecutor and RunQueriesInBatch then stream each result set's rows into its
 * reader. The options field is set only by Load and LoadUp and is read during the fetch; Save is
 * not supported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Describe;
using Devart.SytaTor.Resources;

namespace Devart.SytaTor.Repository.Describe
{
    public class ServerObjectMapper : IObjectMapper, IServerObjectMapper
    {
        protected IIocContainer container;
        private ServerObjectSourceConnection connection;
        private RepositoryOptions options;

        /// <summary>
        /// The connection must be a ServerObjectSourceConnection; any other implementation fails
        /// the cast.
        /// </summary>
        public ServerObjectMapper(IIocContainer container, IDbObjectSourceConnection connection)
        {
            Guard.ArgumentNotNull(connection, "connection");
            this.connection = (ServerObjectSourceConnection)connection;
            this.container = container;
        }

        #region Private Methods

        /// <summary>
        /// Reads options, which only Load and LoadUp assign, so it must not run before them.
        /// </summary>
        private ServerExecutor CreateExecutor(IDataConnectionSupport connectionSupport)
        {
            return this.container.Resolve<ServerExecutor>(connectionSupport, options.ErrorHandler);
        }

        private bool CheckCancelRequest(IProgress progress)
        {
            return progress != null && progress.CancellationToken.IsCancellationRequested;
        }

        /// <summary>
        /// Create context by model.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="cache"></param>
        /// <returns></returns>
        private ServerReaderContext CreateContext(IDbObjectModel root, IPropertiesCache cache)
        {
            ServerReaderContext result = new ServerReaderContext(this.container)
            {
                Info = new ModelLoadUpInfo(root),
                ServerInfo = this.connection.ConnectionSupport.ServerInformation,
                DefaultDatabase = this.connection.DatabaseName,
                PropertiesCache = cache
            };
            result.SetRootModel(root);
            return result;
        }
        
        private ServerReaderContext CreateContext(IServerInformation serverInformation, string databaseName,
            IPropertiesCache cache, ModelLoadUpInfo parent)
        {
            ServerReaderContext context = new ServerReaderContext(this.container);
            context.Info = parent;
            context.ServerInfo = serverInformation;
            context.DefaultDatabase = databaseName;
            context.PropertiesCache = cache;

            // Walks from the load-up model through its parents, starting with the model itself,
            // and registers each one as the root of its type; it stops at the first type already
            // registered. For example, a model under a table, a schema and a database registers
            // all four, so GetDatabaseName later returns that database's name. If none of them is
            // a Database, DefaultDatabase is used.
            for (IDbObjectModel model = parent.Model; model != null && context.GetRootModel(model.Type) == null;
                model = model.Parent == null ? null : model.Parent.Object)
                context.SetRootModel(model);
            return context;
        }

        private void TraceInfo(string messageFormat, params object[] args)
        {
            Tracer.WriteInfoLine("Repository >> " + String.Format(messageFormat, args));
        }

        private void StartTrace(ServerReaderContext context, IProgress progress)
        {
            var info = context.Info;
            var model = info.Model;
            string strType = DbObjectType.ToString(model.Type, true);
            TraceInfo("Start describe object. Name='{0}' Type='{1}'", model.Name, strType);
            if (progress != null)
                progress.StartProgress(String.Format(RepositorySR.DescribeModelProgressMessage, model.Name, strType));
        }

        private void FinishTrace(ServerReaderContext context, TimeSpan elapsed)
        {
            var info = context.Info;
            var model = info.Model;
            string strType = DbObjectType.ToString(model.Type, true);
            TraceInfo("Finish describe object. Name='{0}' Type='{1}' Time='{2}'", model.Name, strType, elapsed);
        }
              
        private void FetchContextData(IDataConnectionSupport connectionSupport, IList<ServerReaderContext> contextList, IProgress progress)
        {
            bool isOnce = true;
            try
            {
                // If opening fails and the error handler accepts the error, nothing is fetched;
                // Load then returns only the server model.
                if (this.OpenConnection(connectionSupport, progress, out isOnce))
                {
                    // Disposing the executor runs EndFetch a second time after RunExecutor's call,
                    // and by then nothing is left to release.
                    using (ServerExecutor executor = this.CreateExecutor(connectionSupport))
                    {
                        foreach (var context in contextList)
                        {
                            // Cancellation is checked before each context, so the remaining
                            // contexts are never queued or run.
                            if (this.CheckCancelRequest(progress))
                                break;
                            // Readers are set up before the context is queued, because the
                            // executor counts and runs them through context.Readers.
                            this.ReaderProvider.PrepareReaders(connectionSupport, context);
                            this.ReaderProvider.FillReaders(context);
                            executor.AddContext(context);
                        }

                        if (this.CheckCancelRequest(progress))
                            return;
                        RunExecutor(executor, progress);
                    }
                }
            }
            finally
            {
                // Only a connection this method opened is closed again, and only if the support
                // has no DataConnection; a connection the caller left open stays open.
                if (isOnce)
                {
                    if (connectionSupport.DataConnection == null && connectionSupport.IsOpen)
                        connectionSupport.Close();
                }
            }
        }

        private void RunExecutor(ServerExecutor executor, IProgress progress)
        {
            executor.BeginFetch();
            try
            {
                // MaxValue counts every reader, but readers skipped as dependent never return a
                // result and do not advance CurrentValue.
                if (progress != null)
                    progress.MaxValue = executor.ReadersTotalCount;

                while (executor.NextBatch())
                {
                    if (this.CheckCancelRequest(progress))
                        break;

                    ServerReaderContext context = executor.CurrentContext;
                    StartTrace(context, progress);
                    Stopwatch sw = Stopwatch.StartNew();
                    try
                    {
                        RunQueriesInBatch(executor, progress);
                    }
                    finally
                    {
                        sw.Stop();
                        FinishTrace(context, sw.Elapsed);
                    }
                }
            }
            finally
            {
                executor.EndFetch();
            }
        }

        /// <summary>
        /// Reads the current context's result sets until NextResult returns null; failedQueries is
        /// new for each context, so only failures within the same context cause skipping.
        /// </summary>
        private void RunQueriesInBatch(ServerExecutor executor, IProgress progress)
        {
            IDataReader reader = null;
            IServerReader serverReader = null;
            HashSet<string> failedQueries = new HashSet<string>();
            while ((reader = executor.NextResult(failedQueries, out serverReader)) != null)
            {
                // If no rows are read, the finally block marks the reader as failed, so readers
                // that depend on it are skipped even when an empty result is valid.
                int fetched = 0;
                try
                {
                    if (progress != null)
                        progress.SetMessage(string.Format(RepositorySR.DescribeProgressMessage, serverReader.Name));
                    serverReader.BeforeFetch();
                    while (reader.Read())
                    {
                        // Counted before the cancellation check, so a cancel on the first row
                        // still leaves fetched at 1.
                        fetched++;
                        if (this.CheckCancelRequest(progress))
                            break;
                        serverReader.Read(reader);
                    }
                }
                catch (BindServerModelsException exc)
                {
                    // The data reader still sits on the row that failed to bind, so that row's
                    // values, joined with ';', go into the message.
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    var repException = new BindServerModelsException(string.Format(
                        "Bind models failed! Reader: {0}. Data: {1}", serverReader.Name, string.Join(";", values)),
                        exc);
                    Tracer.WriteException(repException);
                    throw repException;                    
                }
                catch (Exception exc)
                {
                    Tracer.WriteErrorLine(string.Format("Discribe models failed! Reader: {0}.", serverReader.Name));
                    Tracer.WriteException(exc);
                    throw;
                }
                finally
                {
                    if (fetched == 0)
                        failedQueries.Add(serverReader.Name);
                    // Progress advances once for each returned reader whether it succeeded or
                    // threw, and AfterFetch runs even if BeforeFetch or Read threw.
                    if (progress != null)
                        progress.CurrentValue++;
                    serverReader.AfterFetch();
                }
                if (this.CheckCancelRequest(progress))
                    break;
            }
        }

        /// <summary>
        /// Returns false only when Open threw and the error handler accepted the error;
        /// initiallyClosed is assigned first so the caller's finally block can use it.
        /// </summary>
        private bool OpenConnection(IDataConnectionSupport connectionSupport, IProgress progress, out bool initiallyClosed)
        {
            bool result = true; // whether we are good to go(or there's error).
            initiallyClosed = !connectionSupport.IsOpen;
            try
            {
                if (initiallyClosed)
                    connectionSupport.Open();
            }
            catch (Exception exc)
            {
                result = false;
                if (progress != null)
                    progress.SetMessage(exc);
                // Unlike ServerExecutor, this method rethrows when no error handler is set.
                if (this.options.ErrorHandler == null || !this.options.ErrorHandler.ProcessException(exc, ErrorCategory.Error))
                    throw;
            }
            return result;
        }

        #endregion Private Methods

        #region IPropertyMapper Members

        public IList<IDbObjectModel> Load(IPropertiesCache cache, RepositoryOptions options, IProgress progress = null)
        {
            Guard.ArgumentNotNull(options, "options");
            Guard.ArgumentNotNull(this.ReaderProvider, "ReaderProvider");
            this.options = options;

            // The server model is also stored as the connection's InitialServer and added to
            // Models before the fetch, so the returned list starts with it.
            IDbObjectModel root = this.ReaderProvider.GetServerModel(this.connection.Location);
            this.connection.InitialServer = root;
            ServerReaderContext context = CreateContext(root, cache);

            // add root server model to context
            context.Models.Add(root);

            this.FetchContextData(this.connection.ConnectionSupport, new [] {context}, progress);

            // Returns the context's own list, not a copy.
            return context.Models;
        }

        public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> loadUpList, IPropertiesCache cache,
            RepositoryOptions options, IProgress progress = null)
        {
            Guard.ArgumentNotNull(loadUpList, "loadUpList");
            Guard.ArgumentNotNull(options, "options");
            Guard.ArgumentNotNull(this.ReaderProvider, "ReaderProvider");
            this.options = options;

            IDataConnectionSupport connectionSupport = this.connection.ConnectionSupport;
            List<ServerReaderContext> contextList = new List<ServerReaderContext>();
            // Builds one context per entry, all sharing the same server information, database name
            // and cache.
            foreach (var upInfo in loadUpList)
            {
                ServerReaderContext context = CreateContext(
                    connectionSupport.ServerInformation,
                    this.connection.DatabaseName, cache, upInfo);
                contextList.Add(context);
            }

            this.FetchContextData(connectionSupport, contextList, progress);

            // Models are concatenated in loadUpList order.
            var result = new List<IDbObjectModel>();
            foreach (var context in contextList)
                result.AddRange(context.Models);
            return result;
        }

        public IServerReaderProvider ReaderProvider { get; set; }
        
        // Save operations are not supported

        public void Save(IList<IDbObjectModel> originalObjects, IList<IDbObjectModel> modifiedObjects = null)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
