/*
 * Base class for SSIS pipeline components that read metadata through an ADO.NET connection taken
 * from a connection manager. ProvideComponentProperties resets the metadata and creates a
 * DesignObject property pointing at the component, plus one runtime connection. AcquireConnections
 * later takes the manager on that connection, checks its type against ConnectionType and stores
 * the IDbConnection in the connection field; ReleaseConnections hands it back and clears the
 * field. GetTables and AcquireSchemaTable work only on that stored connection, and errors are
 * fired to SSIS through OnError and then thrown. Subclasses supply the connection name, type and
 * description and the Helper that formats identifiers.
 */
namespace Devart.SSIS.SqlShim
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Data;
    using Microsoft.SqlServer.Dts.Pipeline;
    using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
    using Microsoft.SqlServer.Dts.Runtime.Wrapper;
    using Microsoft.SqlServer.Dts.Runtime;
    using System.Windows.Forms;


    using Microsoft.SqlServer.Dts.Pipeline.Design;
    using Microsoft.SqlServer.Dts.Design;
    using System.Linq;
    using System.Data.Common;
    using Devart.SSIS.Common;
    using Devart.Common.Devart.Data.SqlShim1334925;

    ///<summary>
    ///	A base SSIS component with implementation abstractions specific to 10.0.
    ///</summary>
    public abstract class BaseComponent : PipelineComponent
    {
        /// <summary>
        /// Database connection
        /// </summary>
        protected IDbConnection connection = null;

        /// <summary>
        /// Schema of resultset
        /// </summary>
        protected DataTable schema;

        /// <summary>
        /// Name of component connection
        /// </summary>
        protected abstract string ConnectionName { get; }

        /// <summary>
        /// Type of component connection
        /// </summary>
        protected abstract string ConnectionType { get; }

        /// <summary>
        /// Description of component connection
        /// </summary>
        protected abstract string ConnectionDescription { get; }

        /// <summary>
        /// Provide access to component helper
        /// </summary>
        internal abstract SsisComponentBase Helper { get; }

        #region Initialize
        /// <summary>
        /// Initialize . Set the DesignObject property.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Any exception while storing the DesignObject reference is swallowed, so a component
            // whose metadata lacks that property still initializes.
            try
            {
                this.ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
            }
            catch { }
        }
        #endregion

        #region ProvideComponentProperties
        /// <summary>
        /// Create initial component metadata.
        /// </summary>
        public override void ProvideComponentProperties()
        {
            // Everything is removed before being recreated, so repeated calls leave exactly one
            // DesignObject property and one runtime connection.
            base.RemoveAllInputsOutputsAndCustomProperties();
            this.ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

            // Add the DesignObject custom property to ensure we can get access to 
            // the design-time object during metadata calls.
            IDTSCustomProperty100 customProperty = this.ComponentMetaData.CustomPropertyCollection.New();
            customProperty.Name = "DesignObject";
            customProperty.Value = this;
            customProperty.TypeConverter = "NOTBROWSABLE";

            // Initialize the RuntimeConnectionCollection
            this.ComponentMetaData.RuntimeConnectionCollection.RemoveAll();
            // This single connection is the one that AcquireConnections and ReleaseConnections
            // later read as index 0.
            IDTSRuntimeConnection100 conn = this.ComponentMetaData.RuntimeConnectionCollection.New();
            conn.Name = ConnectionName;
            conn.Description = ConnectionDescription;
        }
        #endregion

        #region AcquireConnections
        /// <summary>
        /// Acquire connection from connection manager
        /// </summary>
        /// <param name="transaction"></param>
        public override void AcquireConnections(object transaction)
        {
            // Index 0 is the connection created in ProvideComponentProperties; with no manager
            // assigned, the error is fired and then thrown.
            IDTSConnectionManager100 cm = this.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            if (cm == null)
            {
                this.OnError("No ConnectionManager specified.");
                throw new Exception("No ConnectionManager specified.");
            }

            // Get the connection object from connection manager
            ConnectionManager ccm = DtsConvert.GetWrapper(cm) as ConnectionManager;
            // The manager's creation name must equal the subclass ConnectionType exactly;
            // otherwise the same formatted message is fired and thrown.
            if (ccm.CreationName != ConnectionType)
            {
                this.OnError("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", ccm.CreationName, ConnectionType);
                throw new Exception("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.".f(ccm.CreationName, ConnectionType));
            }
            // The result is cast with as, so an object that is not an IDbConnection leaves
            // connection null, which AcquireSchemaTable then reports as no connection.
            connection = cm.AcquireConnection(null) as IDbConnection;
        }
        #endregion

        #region ReleaseConnections
        /// <summary>
        /// Release management connection
        /// </summary>
        public override void ReleaseConnections()
        {
            // The manager gets the connection back only if one is assigned, but the field is
            // cleared either way.
            IDTSConnectionManager100 cm = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            if (cm != null)
                cm.ReleaseConnection(connection);
            connection = null;
        }
        #endregion

        #region PerformUpgrade
        public override void PerformUpgrade(int pipelineVersion)
        {
            // The version comes from the DtsPipelineComponentAttribute declared directly on the
            // concrete type (inherit is false) and is written to the component metadata.
            DtsPipelineComponentAttribute dtsPipelineComponentAttribute = (DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DtsPipelineComponentAttribute), false);
            int version = dtsPipelineComponentAttribute.CurrentVersion;
            ComponentMetaData.Version = version;
        }
        #endregion

        #region Unsupported methods
        /// <summary>
        /// Inputs and outputs are fixed: this method and the three below reject any insert or
        /// delete with an HResult exception.
        /// </summary>
        public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
        {
            throw new PipelineComponentHResultException(-1071611889);
        }

        public override IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
        {
            throw new PipelineComponentHResultException(-1071611889);
        }

        public override void DeleteInput(int inputID)
        {
            throw new PipelineComponentHResultException(-1071611889);
        }

        public override void DeleteOutput(int outputID)
        {
            throw new PipelineComponentHResultException(-1071611889);
        }
        #endregion
        #region Utility methods
        /// <summary>
        /// Get list of table names from the database
        /// </summary>
        /// <returns></returns>
        internal virtual string[] GetTables()
        {
            // Returns an empty array when connection is not a DbConnection, including when it is
            // null.
            List<string> list = new List<string>();
            DbConnection conn = connection as DbConnection;
            if (conn != null)
            {
                using (DataTable table = conn.GetSchema("Tables"))
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // Each name is formatted by Helper and prefixed with its formatted schema
                        // when a Schema column exists and holds a string; schema dbo and table
                        // Orders give the formatted dbo, a dot, then the formatted Orders, while a
                        // DBNull schema leaves the name unqualified.
                        string item = Helper.FormatIdentifier((string)row["Name"]);
                        string schema = null;
                        if (table.Columns.Contains("Schema"))
                        {
                            schema = row["Schema"] as string;
                            if (schema != null)
                                item = Helper.FormatIdentifier(schema) + "." + item;
                        }
                        list.Add(item);
                    }
                }
            }
            return list.ToArray();
        }
        #endregion
        #region Schema methods
        /// <summary>
        /// Get resultset schema from reader
        /// </summary>
        /// <param name="CommandText"></param>
        /// <param name="useCache"></param>
        protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
        {
            // reuse schema (required for sources)
            if (useCache && schema != null)
                return;

            // This check runs only when no cached schema was returned above, so a cached schema is
            // served even without a connection.
            if (connection == null)
            {
                this.OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
                throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
            }

            // get the schema
            IDbCommand cmd = connection.CreateCommand();
            cmd.CommandText = CommandText;
            IDataReader reader = null;
            try
            {
                // SchemaOnly requests column metadata without rows; on failure, schema keeps its
                // earlier value and the error is fired and rethrown as InvalidOperationException.
                reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
                schema = reader.GetSchemaTable();
            }
            catch (Exception exc)
            {
                this.OnError("Failed to get the schema from data source. Detailed error messages are: {0}", exc.Message);
                throw new InvalidOperationException("Failed to get the schema from data source. Detailed error messages are: {0}".f(exc.Message));
            }
            finally
            {
                // Runs after both success and failure: an open reader is closed and the command is
                // disposed.
                if (reader != null && reader.IsClosed == false)
                    reader.Close();
                cmd.Dispose();
            }
        }
        #endregion
        #region Error handling

        /// <summary>
        /// Fire error with specified message and parameters
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        protected void OnError(string msg, params object[] args)
        {
            // Formatting happens only when arguments are given, so a message with literal braces
            // can be passed without args.
            if (args.Length > 0)
                msg = String.Format(msg, args);
            bool throwException;
            // The out flag from FireError is ignored; callers such as AcquireConnections throw on
            // their own after calling this.
            this.ComponentMetaData.FireError(0, this.ComponentMetaData.Name, msg, String.Empty, 0, out throwException);
        }


        // for simplicity just fire a warning event
        protected void OnWarning(string msg, params object[] args)
        {
            if (args.Length > 0)
                msg = String.Format(msg, args);
            // Uses the same formatting rule as OnError but raises a warning, which has no out
            // flag.
            this.ComponentMetaData.FireWarning(0, this.ComponentMetaData.Name, msg, String.Empty, 0);
        }
        #endregion
    }
}
