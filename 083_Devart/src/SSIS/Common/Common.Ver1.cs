/*
 * Provides an abstract base for data-flow pipeline components that reach a database through a
 * single runtime connection. ProvideComponentProperties creates the connection slot and the retry
 * properties. AcquireConnections checks the assigned connection manager against the Helper's
 * creation name and opens the connection, which AcquireSchemaTable and FailoverCall then use, and
 * ReleaseConnections hands it back. The open connection and the cached schema table are state
 * shared by these calls, so AcquireConnections has to succeed before metadata requests or retried
 * calls run. Provider-specific names, defaults and the test for connection errors all come from
 * the abstract Helper.
 */
using System;
using System.Data;
using System.Reflection;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

using Microsoft.VisualBasic;


namespace Devart.SSIS.Common
{
    public abstract class PipelineComponentBase : PipelineComponent
    {

        /// <summary>
        /// Receives the cancel flag from the FireError calls in AcquireConnections.
        /// </summary>
        protected bool cancel = false;

        /// <summary>
        /// Set only after the connection has been acquired and opened, and cleared by
        /// ReleaseConnections.
        /// </summary>
        protected bool isConnected = false;

        protected System.Data.IDbConnection connection = null;

        /// <summary>
        /// Cached result of AcquireSchemaTable, reused on later calls unless useCache is false.
        /// </summary>
        protected System.Data.DataTable schema;
        
        /// <summary>
        /// Reads the "Retry Count" custom property created in ProvideComponentProperties and clamps
        /// negative values to 0. The cast throws if the stored value is not an int.
        /// </summary>
        private int RetryCount
        {
            get
            {
                int retryCount = (int)this.ComponentMetaData.CustomPropertyCollection["Retry Count"].Value;
                if (retryCount < 0)
                    return 0;
                return (int)retryCount;
            }
        }

        private int RetryInterval
        {
            get
            {
                int retryInterval = (int)this.ComponentMetaData.CustomPropertyCollection["Retry Interval"].Value;
                if (retryInterval < 0)
                    return 0;
                return (int)retryInterval;
            }
        }

        /// <summary>
        /// Supplies the provider-specific connection names, default retry settings and the check
        /// that decides which exceptions FailoverCall retries.
        /// </summary>
        internal abstract ComponentHelper Helper { get; }

        public override void ProvideComponentProperties()
        {
            // Everything is cleared first, so calling this again leaves exactly one runtime
            // connection and three custom properties.
            this.RemoveAllInputsOutputsAndCustomProperties();
            this.ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

            IDTSRuntimeConnection100 oConn = this.ComponentMetaData.RuntimeConnectionCollection.New();
            oConn.Name = this.Helper.GetConnectionName();
            oConn.Description = this.Helper.GetConnectionDescription();

            IDTSCustomProperty100 prop;
            prop = this.ComponentMetaData.CustomPropertyCollection.New();
            prop.Name = "DesignObject";
            // Stores the component instance itself, hidden from the property grid by the
            // NOTBROWSABLE converter.
            prop.Value = this;
            prop.TypeConverter = "NOTBROWSABLE";

            prop = this.ComponentMetaData.CustomPropertyCollection.New();
            prop.Name = "Retry Count";
            prop.Description = "Number of retries to call operation.";
            prop.Value = this.Helper.GetDefaultRetryCount();

            prop = this.ComponentMetaData.CustomPropertyCollection.New();
            prop.Name = "Retry Interval";
            prop.Description = "Waiting second before next retry.";
            prop.Value = this.Helper.GetDefaultRetryInterval();
        }

        public override void Initialize()
        {
            base.Initialize();

            try
            {
                // Restores the instance reference after loading. Any exception here is swallowed
                // so initialization still completes.
                this.ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
            }
            catch { }
        }

        public override void AcquireConnections(object transaction)
        {
            // Only the first runtime connection is used, matching the single one created in
            // ProvideComponentProperties.
            if (base.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null)
            {
                ComponentMetaData.FireError(0, ComponentMetaData.Name, "A connection manager has not been assigned to the " + string.Format("{0}Connection", this.Helper.GetShortName()) + ".",
                string.Empty, 0, out this.cancel);
                throw new Exception("A connection manager has not been assigned to the " + string.Format("{0}Connection", this.Helper.GetShortName()) + ".");
            }

            IDTSConnectionManager100 ce = this.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            ConnectionManager con = DtsConvert.GetWrapper(ce);
            // Connection managers of any other type are rejected before a connection is requested.
            if (con.CreationName != this.Helper.GetCreationName())
            {
                ComponentMetaData.FireError(0, ComponentMetaData.Name, string.Format("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.",
                    con.CreationName, this.Helper.GetCreationName()), string.Empty, 0, out this.cancel);
                throw new Exception(string.Format("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", con.CreationName, this.Helper.GetCreationName()));
            }

            // Any failure in acquiring or opening is reported through FireError and rethrown as a
            // plain Exception that keeps only the original message.
            try
            {
                this.connection = ce.AcquireConnection(transaction)as System.Data.IDbConnection;
                this.connection.Open();
            }
            catch (Exception ex)
            {
                ComponentMetaData.FireError(0, ComponentMetaData.Name, string.Format("An error occurred with the following error message: \"{0}\"", ex.Message),
                    string.Empty, 0, out this.cancel);
                throw new Exception(string.Format("An error occurred with the following error message: \"{0}\"", ex.Message));
            }

            isConnected = true;
        }

        public override void ReleaseConnections()
        {
            IDTSConnectionManager100 con = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            // The fields are cleared even when no connection manager is assigned.
            if (con != null)
                con.ReleaseConnection(connection);

            this.connection = null;
            this.isConnected = false;
        }

        public override void PerformUpgrade(int pipelineVersion)
        {
            // Sets the stored metadata version to the CurrentVersion declared on the concrete
            // component's DtsPipelineComponentAttribute.
            int newVersion = ((DtsPipelineComponentAttribute)System.Attribute.GetCustomAttribute(this.GetType(), typeof(DtsPipelineComponentAttribute), false)).CurrentVersion;
            this.ComponentMetaData.Version = newVersion;
        }

        public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
        {
            // The component's inputs and outputs cannot be changed by the user. This method and
            // the three that follow refuse by throwing this HRESULT.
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
        protected void OnError(string msg, params object[] args)
        {
            // Formatting happens only when arguments are passed, so a message that contains braces
            // but has no arguments is emitted unchanged.
            if (args.Length > 0) msg = string.Format(msg, args);
            // The local hides the field, so this call does not change the component's cancel
            // field.
            bool cancel = false;
            this.ComponentMetaData.FireError(0, this.ComponentMetaData.Name, msg, string.Empty, 0, out cancel);
        }

        protected void OnWarning(string msg, params object[] args)
        {
            if (args.Length > 0) msg = string.Format(msg, args);
            this.ComponentMetaData.FireWarning(0, this.ComponentMetaData.Name, msg, string.Empty, 0);
        }

        protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
        {
            // With useCache true, the first schema fetched is returned for every later command
            // text.
            if (useCache && schema != null)
                return;

            if (connection == null)
            {
                this.OnError("An error occurred due to no connection. A connection is required when requesting metadata." +
                        "\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection."
                        );

                throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata." +
                        "\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
            }

            System.Data.IDbCommand command = connection.CreateCommand();
            command.CommandText = CommandText;
            IDataReader reader = null;

            try
            {
                // SchemaOnly reads column metadata without fetching rows.
                reader = command.ExecuteReader(CommandBehavior.SchemaOnly);
                schema = reader.GetSchemaTable();
            }
            catch (Exception ex)
            {
                this.OnError("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message);
                throw new InvalidOperationException("Failed to get the schema from data source. Detailed error messages are: " + ex.Message);
            }
            finally
            {
                // The finally block closes the reader and disposes the command on both success and
                // failure.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
                command.Dispose();
            }
        }

        /// <summary>
        /// Runs call with the connection opened as needed and retries only exceptions that
        /// Helper.IsConnectionException accepts. Any other exception is rethrown at once.
        /// RetryCount caps the total number of attempts, with a minimum of one.
        /// </summary>
        protected T FailoverCall<T>(Func<T> call)
        {
            bool needRetry = false;
            int retriesCount = 0;
            T result;

            while (true)
            {
                if (needRetry)
                {
                    needRetry = false;

                    try
                    {
                        this.connection.Close();
                    }
                    catch { }

                    // The delay grows linearly with the attempt count. With Retry Interval 2 and
                    // Retry Count 3, the waits are 2 s and then 4 s, and the third connection
                    // failure is rethrown.
                    System.Threading.Thread.Sleep((this.RetryInterval * 1000) * retriesCount);
                }

                try
                {
                    // A connection closed by the retry step above, or closed elsewhere, is
                    // reopened before each attempt.
                    if (this.connection.State != ConnectionState.Open)
                        this.connection.Open();
                    result = call();
                }
                catch (Exception ex)
                {
                    if (this.Helper.IsConnectionException(ex))
                    {
                        needRetry = true;
                        retriesCount++;

                        // With Retry Count 0 or 1, the first connection failure is rethrown
                        // without a retry.
                        if (retriesCount >= this.RetryCount)
                            throw;
                        continue;
                    }
                    else
                        throw;
                }
                break;
            }

            return result;
        }
    }

    /// <summary>
    /// Holds the mapping data for one column. The input and output indexes start at -1, which is
    /// not a valid collection index, while the buffer index starts at 0.
    /// </summary>
    public class ColumnInfo
    {
         public int BufferColumnIndex = 0;
         public string ColumnName;
         public string ParameterName;
         public System.Type RecordType;
         public DataType DtsDataType;
         public bool PrimaryKey;
         public int Ordinal;
         public int OutputColumnIndex = -1;
         public int InputColumnIndex = -1;
         public int Flags = 0;
    }
}
