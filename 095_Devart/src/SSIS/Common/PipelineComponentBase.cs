/*
 * An abstract SSIS pipeline component that leaves product names, defaults and the choice of
 * retryable errors to the derived class's Helper. ProvideComponentProperties sets up one runtime
 * connection and the DesignObject, Retry Count and Retry Interval properties. AcquireConnections
 * checks the connection manager type and opens the shared connection field. AcquireSchemaTable and
 * FailoverCall then use that field, so they need AcquireConnections to run first.
 * ReleaseConnections clears the field, and the schema field caches the last schema table read.
 */
using System;
using System.Threading;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Data;
using Microsoft.SqlServer.Dts.Pipeline;
using System.Reflection;

namespace Devart.SSIS.Common
{
    public abstract class PipelineComponentBase : PipelineComponent
    {
        /// <summary>
        /// Set through FireError's out parameter when AcquireConnections reports a failure.
        /// </summary>
        protected bool cancel = false;
        /// <summary>
        /// Becomes true only after AcquireConnections opens the connection, and ReleaseConnections
        /// resets it.
        /// </summary>
        protected bool isConnected = false;
        protected IDbConnection connection;
        /// <summary>
        /// While this is non-null, AcquireSchemaTable calls with useCache true return at once
        /// without querying.
        /// </summary>
        protected DataTable schema;

        internal abstract ComponentHelperBase Helper { get; }

        /// <summary>
        /// Reads the property created in ProvideComponentProperties and treats a negative value as
        /// 0. For example, -3 gives 0, so FailoverCall makes a single attempt.
        /// </summary>
        int RetryCount
        {
            get
            {
                int count = (int)ComponentMetaData.CustomPropertyCollection["Retry Count"].Value;
                return count >= 0 ? count : 0;
            }
        }

        /// <summary>
        /// A value in seconds, with negatives read as 0, which makes retries follow one another
        /// with no wait.
        /// </summary>
        int RetryInterval
        {
            get
            {
                int interval = (int)ComponentMetaData.CustomPropertyCollection["Retry Interval"].Value;
                return interval >= 0 ? interval : 0;
            }
        }

        #region Design

        /// <summary>
        /// Everything is cleared first, so a repeat call rebuilds from scratch. It creates exactly
        /// one runtime connection, which AcquireConnections and ReleaseConnections reach as index
        /// 0.
        /// </summary>
        public override void ProvideComponentProperties()
        {
            base.RemoveAllInputsOutputsAndCustomProperties();
            ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

            IDTSRuntimeConnection100 RuntimeConnection = ComponentMetaData.RuntimeConnectionCollection.New();
            RuntimeConnection.Name = Helper.GetConnectionName();
            RuntimeConnection.Description = Helper.GetConnectionCaption();

            IDTSCustomProperty100 objProperty = ComponentMetaData.CustomPropertyCollection.New();
            objProperty.Name = @"DesignObject";
            // The value is the component object itself, and the NOTBROWSABLE converter keeps it
            // out of the property editor.
            objProperty.Value = this;
            objProperty.TypeConverter = @"NOTBROWSABLE";

            IDTSCustomProperty100 retryCountProp = ComponentMetaData.CustomPropertyCollection.New();
            retryCountProp.Name = @"Retry Count";
            retryCountProp.Description = @"Number of retries to call operation.";
            retryCountProp.Value = Helper.DefaultRetryCount;

            IDTSCustomProperty100 retryIntervalProp = ComponentMetaData.CustomPropertyCollection.New();
            retryIntervalProp.Name = @"Retry Interval";
            retryIntervalProp.Description = @"Waiting second before next retry.";
            retryIntervalProp.Value = Helper.DefaultRetryInterval;
        }

        #endregion

        public override void Initialize()
        {
            base.Initialize();

            // Any exception from looking up or setting the property is swallowed, so Initialize
            // still completes.
            try
            {
                // get ptr back to this since we are missing an important service
                ComponentMetaData.CustomPropertyCollection[@"DesignObject"].Value = this;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each failure path first fires an SSIS error event and then throws an Exception with the
        /// same text.
        /// </summary>
        public override void AcquireConnections(object transaction)
        {
            if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager != null)
            {
                IDTSConnectionManager100 connMan = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
                ConnectionManager connManWrapper = DtsConvert.GetWrapper(connMan);

                // The manager's creation name must equal the helper's. A manager of any other type
                // is rejected before a connection is acquired.
                if (connManWrapper.CreationName != Helper.GetCreationName())
                {
                    ComponentMetaData.FireError(0, ComponentMetaData.Name,
                        ComponentHelperBase.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", connManWrapper.CreationName, Helper.GetCreationName()),
                        @"", 0, out cancel);
                    throw new Exception(ComponentHelperBase.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", connManWrapper.CreationName, Helper.GetCreationName()));
                }
                try
                {
                    // The acquired object is used as an IDbConnection and opened here. Any failure
                    // is reported and rethrown as a plain Exception that carries only the message.
                    connection = connMan.AcquireConnection(transaction) as IDbConnection;
                    connection.Open();
                }
                catch(Exception e)
                {
                    ComponentMetaData.FireError(0, ComponentMetaData.Name,
                        ComponentHelperBase.FormatMessage("An error occurred with the following error message: \"{0}\"", e.Message),
                        @"", 0, out cancel);
                    throw new Exception(ComponentHelperBase.FormatMessage("An error occurred with the following error message: \"{0}\"", e.Message));
                }
                // This is reached only when acquiring and opening both succeeded.
                isConnected = true;
            }
            else
            { // no connection manager assigned to component
                ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                    ComponentHelperBase.FormatMessage("A connection manager has not been assigned to the {0}.", string.Format(@"{0}Connection", Helper.GetProductName())),
                    @"", 0, out cancel);
                throw new Exception(ComponentHelperBase.FormatMessage("A connection manager has not been assigned to the {0}.", 
                    string.Format(@"{0}Connection", Helper.GetProductName())));                
            }
        }

        /// <summary>
        /// The connection is handed back only while a manager is still assigned, but the field and
        /// flag are reset in both cases.
        /// </summary>
        public override void ReleaseConnections()
        {
            IDTSConnectionManager100 connMan = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            if (connMan != null)
            {
                connMan.ReleaseConnection(connection);
            }
            connection = null;
            isConnected = false;
        }

        /// <summary>
        /// Reads CurrentVersion from the DtsPipelineComponentAttribute on the runtime type and
        /// writes it to the metadata. Nothing else in the metadata changes.
        /// </summary>
        public override void PerformUpgrade(int pipelineVersion)
        {
            DtsPipelineComponentAttribute newComponentAttributes =
                (DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(GetType(),
                                                typeof(DtsPipelineComponentAttribute), false);
            int newestVersion = newComponentAttributes.CurrentVersion;
            ComponentMetaData.Version = newestVersion;          
        }

        #region Component Maintenance
        /// <summary>
        /// These four overrides each throw the same HRESULT exception, so any attempt to add or
        /// remove an input or output fails.
        /// </summary>
        public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
        {
            throw new PipelineComponentHResultException(unchecked((int)0xC020800F));
        }
        public override IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
        {
            throw new PipelineComponentHResultException(unchecked((int)0xC020800F));
        }
        public override void DeleteInput(int inputID)
        {
            throw new PipelineComponentHResultException(unchecked((int)0xC020800F));
        }
        public override void DeleteOutput(int outputID)
        {
            throw new PipelineComponentHResultException(unchecked((int)0xC020800F));
        }

        #endregion

        #region Service Helpers

        /// <summary>
        /// The message is formatted only when arguments are given. For example, OnError("{x}") is
        /// sent unchanged, while OnError("{0} failed", "Open") becomes "Open failed".
        /// </summary>
        protected void OnError(string msg, params object[] args)
        {
            if (args.Length != 0)
            {
                msg = string.Format(msg, args);
            }
            // A local variable, so this path leaves the cancel field unchanged.
            bool cancel;
            ComponentMetaData.FireError(0, ComponentMetaData.Name, msg, string.Empty, 0, out cancel);
        }

        protected void OnWarning(string msg, params object[] args)
        {
            if (args.Length != 0)
            {
                msg = string.Format(msg, args);
            }
            ComponentMetaData.FireWarning(0, ComponentMetaData.Name, msg, string.Empty, 0);
        }

        /// <summary>
        /// Runs the command with SchemaOnly, so no rows are read. With useCache false it always
        /// queries again and replaces the cached table.
        /// </summary>
        protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
        {
            // make sure we have a connection
            if (useCache && schema != null)
            {
                return;
            }
            // This check comes after the cache check, so a cached schema is still returned when
            // there is no connection.
            if (connection == null)
            {
                OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
                throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
            }

            IDbCommand cmd = connection.CreateCommand();
            cmd.CommandText = CommandText;
            IDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
                schema = reader.GetSchemaTable();
            }
            catch (Exception e)
            {
                // The failure is reported as an SSIS error and rethrown as an
                // InvalidOperationException with the original message.
                OnError("Failed to get the schema from data source. Detailed error messages are: {0}", e.Message);
                throw new InvalidOperationException(ComponentHelperBase.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", e.Message));
            }
            finally
            {
                // The reader is closed and the command disposed whether or not reading the schema
                // succeeded.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Runs the call on the shared connection. When Helper marks an exception as retryable, the
        /// connection is closed, the loop waits and the call is tried again; any other exception is
        /// rethrown at once.
        /// </summary>
        protected T FailoverCall<T>(Func<T> call)
        {
            bool needRetry = false;
            int retryCount = 0;

            while (true)
            {
                if(needRetry)
                {
                    needRetry = false;

                    try
                    {
                        // Errors from closing are ignored so that a broken connection does not
                        // stop the retry.
                        connection.Close();
                    }
                    catch { }

                    // The wait grows by RetryInterval seconds each time. With an interval of 5,
                    // the waits are 5 s, then 10 s, and so on.
                    Thread.Sleep(RetryInterval * 1000 * retryCount);
                }

                try
                {
                    // The connection is reopened whenever it is not Open, including on the first
                    // attempt.
                    if(connection.State != ConnectionState.Open)
                    {
                        connection.Open();                        
                    }

                    // The first successful attempt returns its result and ends the loop.
                    return call();
                }
                catch (Exception e)
                {
                    if (Helper.IsRetryableException(e))
                    {
                        needRetry = true;
                        // This counts retryable failures. With Retry Count 2, the third failure
                        // raises the counter to 3, which is above 2, so that exception is
                        // rethrown.
                        ++retryCount;

                        // The call runs at most RetryCount + 1 times, or once if the count is 0.
                        // After that the last exception is thrown again with its stack kept.
                        if (retryCount > RetryCount)
                        {
                            throw;
                        }                        
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        #endregion

    }
}
