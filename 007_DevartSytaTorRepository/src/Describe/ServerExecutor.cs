/*
 * Runs the queries of queued ServerReaderContext items over one locked connection and returns one
 * IDataReader for each server reader. Callers add contexts and call BeginFetch. They then loop
 * NextBatch to move from context to context and NextResult to step through the current context's
 * readers until it returns null, and finish with EndFetch, which Dispose also runs. In batch mode
 * a context's queries are joined and executed once, and each later reader takes the next result
 * set; otherwise each reader runs its own query. A caller-owned set of failed reader names makes
 * readers that depend on a failed one be skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.Repository.Describe
{
    /// <summary>
    /// Executes the queries of server readers, one context after another, and provides their results.
    /// </summary>
    public class ServerExecutor : IDisposable
    {
        private readonly IDataConnectionSupport connectionSupport;
        private readonly IErrorHandler errorTarget;
        /// <summary>
        /// When true, all readers of a context run as one script and read consecutive result sets;
        /// when false, each reader's query runs as its own command.
        /// </summary>
        private readonly bool combineInBatches;

        protected IDbConnection connection;
        private IDbCommand command;
        private IDataReader dataReader;
        /// <summary>
        /// Collects the results of PrepareConnectionForItem; once it is true, EndFetch also closes
        /// the connection and removes it from the connection support.
        /// </summary>
        private bool connectionChanged;

        private List<ExecutionItem> executionList = new List<ExecutionItem>();
        private int currentItemIndex = -1;

        public ServerExecutor(IDataConnectionSupport connectionSupport, IErrorHandler errorTarget, bool combineInBatches)
        {
            this.connectionSupport = connectionSupport;
            this.combineInBatches = combineInBatches;
            this.errorTarget = errorTarget;
        }

        public ServerExecutor(IDataConnectionSupport connectionSupport)
            : this(connectionSupport, null, false)
        {
        }

        public void Dispose()
        {
            EndFetch();
        }

        /// <summary>
        /// Sums the readers of every queued context, e.g. contexts with 3 and 5 readers give 8, so
        /// it is only complete after the last AddContext.
        /// </summary>
        public int ReadersTotalCount
        {
            get
            {
                int nReaderTotalCount = 0;
                foreach (ExecutionItem item in this.executionList)
                    nReaderTotalCount += item.Context.Readers.Count;
                return nReaderTotalCount;
            }
        }

        private ExecutionItem CurrentExecutionItem
        {
            get
            {
                if (this.currentItemIndex < 0 || this.currentItemIndex >= this.executionList.Count)
                    return null;
                return this.executionList[this.currentItemIndex];
            }
        }

        public ServerReaderContext CurrentContext
        {
            get
            {
                ExecutionItem item = this.CurrentExecutionItem;
                if (item == null)
                    return null;
                return item.Context;
            }
        }

        /// <summary>
        /// Null while the item's cursor is still -1 or has passed its last reader, which is how
        /// NextResult detects that a context has no readers left.
        /// </summary>
        public IServerReader CurrentReader
        {
            get
            {
                ExecutionItem item = this.CurrentExecutionItem;
                IServerReader result = null;
                if (item != null)
                {
                    IList<IServerReader> readerList = item.Context.Readers;
                    if (item.ReaderIndex >= 0 && item.ReaderIndex < readerList.Count)
                        result = readerList[item.ReaderIndex];
                }
                return result;
            }
        }

        /// <summary>
        /// Adds query context.
        /// </summary>
        /// <param name="context">Query context.</param>
        public void AddContext(ServerReaderContext context)
        {
            this.executionList.Add(new ExecutionItem(context));
        }

        /// <summary>
        /// Prepares executor to fetch data.
        /// </summary>
        public void BeginFetch()
        {
            // A second BeginFetch without EndFetch would leave the first locked connection behind,
            // so it throws instead.
            if (this.connection != null)
                throw new InvalidOperationException();

            this.connection = this.connectionSupport.LockIDbConnection(null);
            // One command is created and reused; ExecuteItemInternal and ExecuteQuery overwrite
            // CommandText before each execution.
            this.command = this.connectionSupport.CreateCommand(string.Empty);
            this.command.Connection = this.connection;
        }

        /// <summary>
        /// Releases executor after completion data fetching.
        /// </summary>
        public void EndFetch()
        {
            this.CloseDataReader();

            if (this.command != null)
            {
                this.command.Dispose();
                this.command = null;
            }

            if (this.connection != null)
            {
                this.connectionSupport.UnlockIDbConnection(this.connection, false);
                if (this.connectionChanged)
                {
                    this.connection.Close();
                    this.connectionSupport.RemoveIDbConnection(this.connection);
                }
                // Clearing the fields lets a later Dispose call EndFetch again with no effect and
                // lets BeginFetch run again.
                this.connection = null;
            }
        }

        /// <summary>
        /// Moves to the next context and closes the previous reader first. With an empty list the
        /// index stays at -1, and the method returns false.
        /// </summary>
        public bool NextBatch()
        {
            if (this.executionList.Count > 0)
            {
                this.CloseDataReader();
                this.currentItemIndex++;
            }
            return this.currentItemIndex >= 0 && this.currentItemIndex < this.executionList.Count;
        }

        /// <summary>
        /// Each call advances the current item's reader cursor at least once. A reader whose
        /// DependsOn names a failed query is skipped and its own name is added, so skipping spreads
        /// down a chain: with "A" failed, a reader "B" that depends on "A" is skipped, and then a
        /// reader depending on "B" is skipped too. The method throws InvalidOperationException when
        /// no context is current.
        /// </summary>
        public IDataReader NextResult(HashSet<string> failedQueries, out IServerReader serverReader)
        {
            ExecutionItem item = this.CurrentExecutionItem;
            if (item == null)
                throw new InvalidOperationException();

            serverReader = null;
            IDataReader result = null;
            bool repeat = true;
            while (repeat)
            {
                // Cleared around PrepareConnectionForItem so the DbException handler can tell a
                // failure while preparing the connection from a failure in a query.
                bool connectionWasPreviouslySet = true;
                try
                {
                    serverReader = this.NextReader();
                    if (serverReader != null && this.IsDependent(serverReader, failedQueries))
                    {
                        failedQueries.Add(serverReader.Name);
                        // In batch mode the skipped reader's query is still part of the script, so
                        // the batch is executed (first reader) or advanced by one result set to
                        // keep later readers aligned; without batching no query runs for it.
                        // Either way the loop moves on to the next reader.
                        if (this.combineInBatches)
                        {
                            if (item.ReaderIndex == 0)
                            {
                                connectionWasPreviouslySet = false;
                                this.connectionChanged |= this.PrepareConnectionForItem(item);
                                connectionWasPreviouslySet = true;
                                result = this.ExecuteItemInternal(item);
                                this.CloseDataReader();
                                this.dataReader = result;
                            }
                            else
                                result = this.NextQueryInBatch();
                        }
                        else
                            this.CloseDataReader();
                    }
                    else
                    {
                        // A null serverReader, after the readers run out, also lands here:
                        // ExecuteQuery returns null for it, and NextQueryInBatch returns null when
                        // no result set is left, which ends the loop with null.
                        if (item.ReaderIndex == 0)
                        {
                            connectionWasPreviouslySet = false;
                            this.connectionChanged |= this.PrepareConnectionForItem(item);
                            connectionWasPreviouslySet = true;
                            // For the first reader, batch mode runs the whole script, while the
                            // unbatched path runs only this reader's query.
                            result = this.combineInBatches ? this.ExecuteItemInternal(item) : this.ExecuteQuery(serverReader, item.Database);
                        }
                        else
                        {
                            if (this.combineInBatches)
                                result = this.NextQueryInBatch();
                            else
                            {
                                this.CloseDataReader();
                                result = this.ExecuteQuery(serverReader, item.Database);
                            }
                        }

                        if (result != null)
                        {
                            // NextQueryInBatch returns the reader already held, which must stay
                            // open; a newly executed reader closes the old one and replaces it.
                            if (result != this.dataReader)
                                CloseDataReader();
                            this.dataReader = result;
                        }

                        repeat = false;
                    }
                }
                catch (DbException sqlx)
                {
                    Devart.Shell.ServiceManager.Output.OutputString("General", sqlx.Message, true);
                    Tracer.WriteException(sqlx);

                    // ProcessException is true when no error handler is set or the handler accepts
                    // the error; a closed connection, or a failure while preparing it, still
                    // cancels the whole fetch.
                    if (this.ProcessException(sqlx))
                    {
                        // exception raised while connection was not opened, unable to instantiate
                        if (this.connection.State == ConnectionState.Closed || !connectionWasPreviouslySet)
                            throw new OperationCanceledException("Unable to continue execution", sqlx);
                    }
                    else
                        throw;
                    // In batch mode the single command failed, so null ends this context.
                    // Unbatched, the failed reader's name is recorded so its dependents are
                    // skipped, and the loop tries the next reader.
                    if (this.combineInBatches)
                        return null;
                    if (serverReader != null)
                        failedQueries.Add(serverReader.Name);
                }
                catch (Exception ex)
                {
                    // A handled non-database exception leaves repeat true, so the loop moves to
                    // the next reader without marking this one as failed.
                    Tracer.WriteException(ex);
                    if (!this.ProcessException(ex))
                        throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Hook that runs before a context's first query; returning true marks the connection as
        /// changed for EndFetch. The base class changes nothing.
        /// </summary>
        protected virtual bool PrepareConnectionForItem(ExecutionItem item)
        {
            return false;
        }

        /// <summary>
        /// Appends each reader's query in reader order with no separator added, so the script's
        /// result sets follow the order of Readers.
        /// </summary>
        protected string GetScript(ExecutionItem item)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IServerReader reader in item.Context.Readers)
                sb.Append(reader.GetQuery(item.Database));
            return sb.ToString();
        }

        protected virtual IDataReader ExecuteItemInternal(ExecutionItem item)
        {
            // Rebinds the command because a derived class can replace the protected connection in
            // PrepareConnectionForItem.
            this.command.Connection = this.connection;
            this.command.CommandText = GetScript(item);
            return this.command.ExecuteReader();
        }

        protected virtual IDataReader NextQueryInBatch()
        {
            if (this.dataReader == null || !this.dataReader.NextResult())
                return null;
            return this.dataReader;
        }

        private IDataReader ExecuteQuery(IServerReader currentReader, string database)
        {
            if (currentReader == null)
                return null;

            this.command.CommandText = currentReader.GetQuery(database);
            return this.command.ExecuteReader();
        }

        /// <summary>
        /// Moves the cursor from -1 to 0 on the first call and by one after that, then returns the
        /// reader there, or null past the end.
        /// </summary>
        private IServerReader NextReader()
        {
            ExecutionItem item = this.CurrentExecutionItem;
            if (item != null)
                item.ReaderIndex = (item.ReaderIndex < 0) ? 0 : item.ReaderIndex + 1;
            return this.CurrentReader;
        }

        /// <summary>
        /// True as soon as any DependsOn name is in names; a reader with no dependencies is never
        /// dependent.
        /// </summary>
        private bool IsDependent(IServerReader reader, HashSet<string> names)
        {
            bool result = false;
            foreach (string name in reader.DependsOn)
            {
                result = names.Contains(name);
                if (result)
                    break;
            }

            return result;
        }

        /// <summary>
        /// With no error handler, every exception counts as handled.
        /// </summary>
        private bool ProcessException(Exception ex)
        {
            return this.errorTarget == null || this.errorTarget.ProcessException(ex, ErrorCategory.Error);
        }

        /// <summary>
        /// The reference is kept after closing; the IsClosed check makes repeated calls harmless.
        /// </summary>
        private void CloseDataReader()
        {
            if (this.dataReader != null && !this.dataReader.IsClosed)
                this.dataReader.Close();
        }

        /// <summary>
        /// Reader cursor for one context: ReaderIndex starts at -1, and Database is computed once,
        /// at construction, from the context's Database root model or its default database.
        /// </summary>
        protected class ExecutionItem
        {
            public ExecutionItem(ServerReaderContext context)
            {
                this.Context = context;
                this.ReaderIndex = -1;
                this.Database = context.GetDatabaseName();
            }

            public ServerReaderContext Context { get; private set; }
            public string Database { get; private set; }
            public int ReaderIndex { get; set; }
        }

    }
}
