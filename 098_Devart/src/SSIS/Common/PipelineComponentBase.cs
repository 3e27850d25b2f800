/*
 * Base class for SSIS pipeline components that reach a database through the provider helper that
 * each subclass supplies. ProvideComponentProperties creates one runtime connection and three
 * custom properties: a hidden self-reference, Retry Count and Retry Interval. AcquireConnections
 * opens an IDbConnection from the assigned connection manager and stores it in the shared
 * connection field, which AcquireSchemaTable and FailoverCall then use; ReleaseConnections hands
 * it back and clears it. FailoverCall retries a delegate on failures that Helper calls transient,
 * with limits read from the custom properties. Most failures are fired to SSIS as errors before an
 * exception is thrown, and adding or removing inputs and outputs is refused.
 */
using System;
using System.Reflection;
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Runtime;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Design;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
    /// <summary>
    /// Subclasses supply Helper, which provides the product names, the expected connection manager
    /// creation name, default retry settings and the test for transient exceptions.
    /// </summary>
    public abstract class PipelineComponentBase : PipelineComponent
    {
#region Helpers
        #region IDTSComponentEvents Helpers Methods
        /// <summary>
        /// Called when [error].
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <param name="args">The args.</param>
        protected void OnError(string msg, params object[] args)
        {
            // Fail the component.
            if (args.Length > 0)
                msg = string.Format(msg, args);
            // FireError only reports through the component's events, and nothing is thrown here,
            // so callers that must stop throw on their own, as AcquireSchemaTable does.
            bool cancel;
            ComponentMetaData.FireError(0, ComponentMetaData.Name,
                msg, string.Empty, 0, out cancel);
        }
        protected void OnWarning(string msg, params object[] args)
        {
            // As in OnError, formatting runs only when args are passed, so a message containing
            // braces but no args is fired unchanged instead of making string.Format throw.
            if (args.Length > 0)
                msg = string.Format(msg, args);
            ComponentMetaData.FireWarning(0, ComponentMetaData.Name, msg, string.Empty, 0);
        }
        #endregion
        /// <summary>
        /// Acquires the schema table.
        /// </summary>
        protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
        {
            // With useCache true, a schema that is already loaded is reused and no command runs;
            // pass false to force a new query that replaces the cached table.
            if (useCache && schema != null)
                return;
            if (connection == null)
            {
                // The error is fired to SSIS so it appears in the designer or log, and the
                // exception that follows stops the caller.
                OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
                throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
            }
            IDbCommand command = connection.CreateCommand();
            command.CommandText = CommandText;
            IDataReader reader = null;
            try
            {
                // SchemaOnly returns column metadata without fetching rows, and the result is
                // cached in the shared schema field.
                reader = command.ExecuteReader(CommandBehavior.SchemaOnly);
                schema = reader.GetSchemaTable();
            }
            catch (Exception ex)
            {
                // When the query fails, schema keeps its previous value (null on a first call),
                // and the provider's message is both fired and rethrown.
                OnError("Failed to get the schema from data source. Detailed error messages are: {0}",
                    ex.Message);
                throw new InvalidOperationException(ProviderHelperBase.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message));
            }
            finally
            {
                // The reader is closed and the command disposed whether or not the query failed.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
                command.Dispose();
            }
        }
        /// <summary>
        /// Failovers the call.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="call">The call.</param>
        protected T FailoverCall<T>(Func<T> call)
        {
            // Runs call and returns its result, opening the connection first if it is not open. A
            // transient failure closes the connection, waits and loops, and any other exception
            // goes straight to the caller.
            bool failover = false;
            // Counts transient failures so far, and it also scales the wait before each retry.
            int retry = 0; // 0 = first call
            while (true)
            {
                if (failover)
                {
                    // This branch runs only after a transient failure. Errors from Close are
                    // ignored so a broken connection cannot stop the retry. The wait grows
                    // linearly: with Retry Interval 5, the pauses before the second, third and
                    // fourth calls are 5, 10 and 15 seconds.
                    failover = false;
                    // close connection
                    try { connection.Close(); }
                    catch { }
                    // make retry-logic
                    System.Threading.Thread.Sleep(RetryInterval * 1000 * retry);
                }
                // now open connection and call worker method
                try
                {
                    // open connection
                    if (connection.State != ConnectionState.Open)
                        connection.Open();
                    // call worker method
                    return call();
                }
                catch (Exception ex)
                {
                    // detect whether transient error occurred that could be successfully passed with retry or failover
                    if (Helper.IsTransientFailure(ex))
                    {
                        // The flag makes the next pass through the loop close the connection and
                        // wait before calling again.
                        failover = true;
                        retry++;
                        // RetryCount counts extra attempts. A count of 3 gives at most 4 calls in
                        // all, and a count of 0 gives a single call with no retry.
                        if (retry > RetryCount)
                            throw;
                    }
                    else
                        throw;
                }
            }
        }
        #endregion
#region PipelineComponent Implementation
        /// <summary>
        /// HRESULT that the four insert and delete overrides return to SSIS to refuse the
        /// operation.
        /// </summary>
        private const int UnsupportedOperationHResult = -1071611889;
        /// <summary>
        /// Receives the cancel output of the FireError calls in AcquireConnections.
        /// </summary>
        protected bool cancel;
        /// <summary>
        /// Set true only after AcquireConnections has opened the connection, and set false by
        /// ReleaseConnections.
        /// </summary>
        protected bool isConnected;
        /// <summary>
        /// Set by AcquireConnections and cleared by ReleaseConnections, so FailoverCall and
        /// AcquireSchemaTable depend on AcquireConnections having run; AcquireSchemaTable reports
        /// an error when the field is null.
        /// </summary>
        protected IDbConnection connection;
        /// <summary>
        /// Schema table cached by AcquireSchemaTable, kept across calls until a call without the
        /// cache replaces it.
        /// </summary>
        protected DataTable schema;
        internal abstract ProviderHelperBase Helper
        {
            get;
        }
        private int RetryCount
        {
            get
            {
                // Reads the property created in ProvideComponentProperties, which must hold an
                // int. A negative count is treated as 0, so only one call is made.
                int retryCount = (int)ComponentMetaData.CustomPropertyCollection[
                    "Retry Count"].Value;
                if (retryCount < 0)
                    return 0;
                return retryCount;
            }
        }
        private int RetryInterval
        {
            get
            {
                // Seconds used as the base wait between retries. A negative setting is read as 0,
                // so retries then follow with no pause.
                int retryInterval = (int)ComponentMetaData.CustomPropertyCollection[
                    "Retry Interval"].Value;
                if (retryInterval < 0)
                    return 0;
                return retryInterval;
            }
        }
        /// <summary>
        /// Provides the component properties.
        /// </summary>
        public override void ProvideComponentProperties()
        {
            // Reset the component.
            RemoveAllInputsOutputsAndCustomProperties();

            // Remove and add custom properties
            ComponentMetaData.RuntimeConnectionCollection.RemoveAll();
            // Only one runtime connection is created, and AcquireConnections and
            // ReleaseConnections always use index 0.
            IDTSRuntimeConnection100 runtimeConnection = ComponentMetaData.RuntimeConnectionCollection.New();
            runtimeConnection.Name = Helper.GetProductName();
            runtimeConnection.Description = Helper.GetConnectionManagerDescription();
            IDTSCustomProperty100 customProp = ComponentMetaData.CustomPropertyCollection.New();
            customProp.Name = "DesignObject";
            // The component stores a reference to itself in a property marked NOTBROWSABLE, and
            // Initialize sets it again when the component is loaded.
            customProp.Value = this;
            customProp.TypeConverter = "NOTBROWSABLE";
            IDTSCustomProperty100 prop = ComponentMetaData.CustomPropertyCollection.New();
            prop.Name = "Retry Count";
            prop.Description = "Number of retries to call operation.";
            // Defaults come from Helper, and RetryCount and RetryInterval read these values back
            // by casting them to int.
            prop.Value = Helper.GetDefaultRetryCount();
            IDTSCustomProperty100 prop2 = ComponentMetaData.CustomPropertyCollection.New();
            prop2.Name = "Retry Interval";
            prop2.Description = "Waiting second before next retry.";
            prop2.Value = Helper.GetDefaultRetryInterval();
        }
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            try
            {
                // Points DesignObject at the current instance. Any exception, such as the property
                // not being present, is ignored.
                ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
            }
            catch { }
        }
        /// <summary>
        /// Acquires the connections.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        public override void AcquireConnections(object transaction)
        {
            // There are three outcomes: with no manager assigned, an error is fired and an
            // exception thrown; with a manager whose creation name differs from Helper's, the same
            // happens; otherwise its connection is acquired and opened.
            if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager != null)
            {
                IDTSConnectionManager100 connection = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
                // The wrapper gives access to CreationName for the type check below.
                Microsoft.SqlServer.Dts.Runtime.ConnectionManager wConnection = DtsConvert.GetWrapper(connection);
                // Check the connection type to see if it's supported
                if (wConnection.CreationName != Helper.GetCreationName())
                {
                    ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                        ProviderHelperBase.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", 
                            wConnection.CreationName, Helper.GetCreationName()),
                          "", 0, out cancel);
                    throw new Exception(ProviderHelperBase.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.",
                            wConnection.CreationName, Helper.GetCreationName()));
                }
                try
                {
                    // The as cast yields null when the acquired object is not an IDbConnection,
                    // and Open then fails inside this try, so that case is reported like any other
                    // failure.
                    this.connection = (connection.AcquireConnection(transaction) as IDbConnection);
                    this.connection.Open();
                }
                catch (Exception ex)
                {
                    ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                        ProviderHelperBase.FormatMessage("An error occurred with the following error message: \"{0}\"",
                            ex.Message), "", 0, out cancel);
                    throw new Exception(ProviderHelperBase.FormatMessage("An error occurred with the following error message: \"{0}\"",
                            ex.Message));
                }

                // Reached only after Open has succeeded.
                this.isConnected = true;
                return;
            }
            ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                ProviderHelperBase.FormatMessage("A connection manager has not been assigned to the {0}.", string.Format("{0}Connection", Helper.GetComponentTypeName())),
                  "", 0, out cancel);
            throw new Exception(ProviderHelperBase.FormatMessage("A connection manager has not been assigned to the {0}.", string.Format("{0}Connection", Helper.GetComponentTypeName())));
        }
        /// <summary>
        /// Releases the connections.
        /// </summary>
        public override void ReleaseConnections()
        {
            //Release AcquireConnection, if it has not already been released.
            IDTSConnectionManager100 connMgr = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            if (connMgr != null)
            {
                // ReleaseConnection runs only when a manager is assigned, but the field and flag
                // are cleared either way.
                connMgr.ReleaseConnection(connection);
            }
            connection = null;
            this.isConnected = false;
        }
        /// <summary>
        /// Performs the upgrade.
        /// </summary>
        /// <param name="pipelineVersion">The pipeline version.</param>
        public override void PerformUpgrade(int pipelineVersion)
        {
            // Sets the metadata version to CurrentVersion from this class's
            // DtsPipelineComponentAttribute, whatever pipelineVersion was passed in.
            int lcID = ((DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DtsPipelineComponentAttribute), false)).CurrentVersion;
            ComponentMetaData.Version = lcID;
        }
        /// <summary>
        /// This override and the three below all refuse, so the inputs and outputs stay as the
        /// component creates them.
        /// </summary>
        public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
        {
            throw new PipelineComponentHResultException(UnsupportedOperationHResult);
        }
        public override IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
        {
            throw new PipelineComponentHResultException(UnsupportedOperationHResult);
        }
        public override void DeleteInput(int inputID)
        {
            throw new PipelineComponentHResultException(UnsupportedOperationHResult);
        }
        public override void DeleteOutput(int outputID)
        {
            throw new PipelineComponentHResultException(UnsupportedOperationHResult);
        }
#endregion
    }
}
