/*
 * Provides the shared base for SSIS pipeline components that read through one runtime connection.
 * ProvideComponentProperties sets up a hidden DesignObject property that points back to the
 * component, plus one runtime connection slot. AcquireConnections accepts a connection manager
 * only when its creation name equals ConnectionType and keeps the IDbConnection it returns.
 * ReleaseConnections hands that connection back and clears it. The helpers list tables and cache
 * one schema table read through the stored connection, and they report problems through the
 * component's error and warning events. Adding or removing inputs and outputs is refused.
 */
using System;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace Devart.SSIS.SqlShim
{
    public abstract class BaseComponent : PipelineComponent
    {
        protected IDbConnection connection = null;
        protected DataTable schema = null;

        protected abstract string ConnectionName { get; }
        protected abstract string ConnectionType { get; }
        protected abstract string ConnectionDescription { get; }

        internal abstract Devart.SSIS.Common.SsisHelper Helper { get; }

        public override void Initialize()
        {
            base.Initialize();
            try
            {
                // This refreshes the back-reference to the live object. The empty catch lets
                // initialization go on when the property cannot be set.
                ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
            }
            catch
            {
            }
         }

        public override void ProvideComponentProperties()
        {
            // All inputs, outputs, custom properties and runtime connections are cleared first, so
            // a repeated call does not leave duplicates.
            base.RemoveAllInputsOutputsAndCustomProperties();
            ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

            IDTSCustomProperty100 c = ComponentMetaData.CustomPropertyCollection.New();
            c.Name = "DesignObject";
            c.Value = this;
            // This type converter keeps the property out of the designer's property grid.
            c.TypeConverter = "NOTBROWSABLE";

            ComponentMetaData.RuntimeConnectionCollection.RemoveAll();
            IDTSRuntimeConnection100 Conn = ComponentMetaData.RuntimeConnectionCollection.New();
            Conn.Name = ConnectionName;
            Conn.Description = ConnectionDescription;
        }

        /// <summary>
        /// Acquire a connection manager 
        /// </summary>
        public override void AcquireConnections(object transaction)
        {
            // Only the first runtime connection slot is used, which is the one created in
            // ProvideComponentProperties.
            IDTSConnectionManager100 connManager = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;

            if(connManager == null)
            {
                this.OnError("No ConnectionManager specified.");
                throw new Exception("No ConnectionManager specified.");
            }

            ConnectionManager connectionManager;

            connectionManager = DtsConvert.GetWrapper(connManager);
            // The check is made against the manager's creation name before any connection is
            // acquired, and the error is both fired as an event and thrown.
            if (connectionManager.CreationName != this.ConnectionType)
            {
                this.OnError("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", connectionManager.CreationName, this.ConnectionType);
                throw new Exception(String.Format("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", connectionManager.CreationName, this.ConnectionType));
            }

            this.connection = (IDbConnection)connManager.AcquireConnection(null);
        }

        public override void ReleaseConnections()
        {
            IDTSConnectionManager100 connManager = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            if (connManager != null)
                connManager.ReleaseConnection(this.connection);
            // The field is cleared even when no manager is attached, so later metadata calls see
            // that there is no connection.
            this.connection = null;
        }

        public override void PerformUpgrade(int pipelineVersion)
        {
            // The metadata version is set to the CurrentVersion given in the component's
            // DtsPipelineComponent attribute, and the pipeline version argument is not used.
            int v = ((DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(DtsPipelineComponentAttribute), false)).CurrentVersion;
            ComponentMetaData.Version = v;
        }
        #region Unsupported operations

        public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
        {
            // All four of these overrides throw the same HRESULT, so the component keeps the
            // inputs and outputs it was given.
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

        #region Helper Methods
        /// <summary>
        /// Returns quoted table names, prefixed with the quoted schema when the Schema column
        /// exists and is not null. For schema s and table t, the result is the quoted s, a dot,
        /// then the quoted t. Without a DbConnection the array is empty.
        /// </summary>
        internal virtual string[] GetTables()
        {
            List<string> result = new List<string>();
            DbConnection c = this.connection as DbConnection;
            if (c != null)
            {
                using (DataTable dtTables = c.GetSchema("Tables", null))
                {
                    foreach (DataRow Row in dtTables.Rows)
                    {
                        string t = Helper.QuoteIdentifier((string)Row["Name"]);
                        string objOwner = null;
                        if (dtTables.Columns.Contains("Schema"))
                        {
                            objOwner = Row["Schema"] as string;
                            if (objOwner != null)
                                t = Helper.QuoteIdentifier(objOwner) + "." + t;
                        }
                        result.Add(t);
                    }
                }
            }
            return result.ToArray();
        }

        protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
        {
            // With caching on, the first schema read is kept and later command texts are ignored
            // until schema is cleared or useCache is false.
            if (useCache && this.schema != null)
                return;
            if (this.connection == null)
            {
                this.OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
                throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
            }
            IDbCommand command = this.connection.CreateCommand();
            command.CommandText = CommandText;

            IDataReader reader = null;
            try
            {
                // SchemaOnly asks only for column metadata, so no rows are read.
                reader = command.ExecuteReader(CommandBehavior.SchemaOnly);
                this.schema = reader.GetSchemaTable();
            }
            catch (Exception exc)
            {
                this.OnError("Failed to get the schema from data source. Detailed error messages are: {0}", exc.Message);
                // Only the message text of the inner exception is passed on, and its type and
                // stack trace are dropped.
                throw new InvalidOperationException(String.Format("Failed to get the schema from data source. Detailed error messages are: {0}", exc.Message));
            }
            finally
            {
                // The reader is closed and the command disposed on both success and failure.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
                command.Dispose();
            }
        }

        protected void OnError(string msg, params object[] args)
        {
            // The message is formatted only when arguments are given, so a message that contains
            // braces but has no arguments is passed on unchanged.
            if (args.Length > 0)
                msg = string.Format(msg, args);
            bool pbCancel;
            // The cancel flag returned by FireError is not read.
            ComponentMetaData.FireError(0, ComponentMetaData.Name, msg, string.Empty, 0, out pbCancel);
        }

        protected void OnWarning(string msg, params object[] args)
        {
            if (args.Length > 0)
                msg = string.Format(msg, args);
            ComponentMetaData.FireWarning(0, ComponentMetaData.Name, msg, string.Empty, 0);
        }
        #endregion
    }
}
