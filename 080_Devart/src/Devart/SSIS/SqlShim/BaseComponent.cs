/*
 * Base for SSIS pipeline components that read metadata over a single runtime connection.
 * ProvideComponentProperties resets the component to a hidden DesignObject property plus one
 * runtime connection slot. AcquireConnections then fills the shared connection field from that
 * slot's manager after checking the manager type, and ReleaseConnections hands the connection back
 * and clears the field. GetTables and AcquireSchemaTable read that field, so they depend on
 * AcquireConnections having run first. Users cannot add or remove inputs or outputs, and every
 * error is both fired to the pipeline and thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using rdt     = Microsoft.SqlServer.Dts.Runtime.Wrapper;
using fw      = Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.SqlShim
{
    public abstract class BaseComponent : Microsoft.SqlServer.Dts.Pipeline.PipelineComponent
    {
        /// <summary>
        /// Set by AcquireConnections and null after ReleaseConnections. AcquireSchemaTable throws
        /// while it is null, and GetTables returns an empty array when it is not a DbConnection.
        /// </summary>
        protected IDbConnection connection;
        /// <summary>
        /// Schema table from the last AcquireSchemaTable query, reused by later cached calls until
        /// it is replaced.
        /// </summary>
        protected DataTable schema;

        protected abstract string ConnectionName { get; }
        protected abstract string ConnectionType { get; }
        protected abstract string ConnectionDescription { get; }

        internal abstract Common.ComponentBase Helper { get; }

        public override void Initialize()
        {
            base.Initialize();
            try
            {
                // The empty catch ignores any failure, so initialization goes on even when the
                // property cannot be set.
                ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
            }
            catch
            {}
        }

        public override void ProvideComponentProperties()
        {
            RemoveAllInputsOutputsAndCustomProperties();
            ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

            IDTSCustomProperty100 property = ComponentMetaData.CustomPropertyCollection.New();
            property.Name = "DesignObject";
            property.Value = this;
            property.TypeConverter = "NOTBROWSABLE";

            ComponentMetaData.RuntimeConnectionCollection.RemoveAll();
            // The one connection created here is slot 0, which AcquireConnections and
            // ReleaseConnections read.
            Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSRuntimeConnection100 conn = ComponentMetaData.RuntimeConnectionCollection.New();
            conn.Name = ConnectionName;
            conn.Description = ConnectionDescription;
        }

        public override void AcquireConnections(object transaction)
        {
            // The transaction argument is not used; AcquireConnection below receives null.
            rdt.IDTSConnectionManager100 mgr = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            if (null == mgr)
            {
                OnError("No ConnectionManager specified.");
                throw new Exception("No ConnectionManager specified.");
            }

            fw.ConnectionManager cmgr = fw.DtsConvert.GetWrapper(mgr);
            // If the manager's CreationName differs from ConnectionType, both names appear in the
            // fired error and in the thrown exception.
            if (cmgr.CreationName != ConnectionType)
            {
                OnError("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", cmgr.CreationName, ConnectionType);
                throw new Exception(Messages.Format("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", cmgr.CreationName, ConnectionType));
            }

            // Throws InvalidCastException if the manager returns an object that is not an
            // IDbConnection.
            connection = (IDbConnection)mgr.AcquireConnection(null);
        }

        public override void ReleaseConnections()
        {
            rdt.IDTSConnectionManager100 mgr = this.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            if (null != mgr)
                mgr.ReleaseConnection(connection);

            // The field is cleared even when no manager is attached.
            connection = null;
        }

        public override void PerformUpgrade(int pipelineVersion)
        {
            // Stamps the metadata with CurrentVersion from the concrete class's own
            // DtsPipelineComponentAttribute, whatever pipelineVersion is passed in.
            var attr = (DtsPipelineComponentAttribute)System.Attribute.GetCustomAttribute(this.GetType(), typeof(DtsPipelineComponentAttribute), false);
            ComponentMetaData.Version = attr.CurrentVersion;
        }

        /// <summary>
        /// This and the three overrides below throw the same HRESULT exception, which keeps the
        /// input and output layout fixed.
        /// </summary>
        public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
        {
            throw new Microsoft.SqlServer.Dts.Pipeline.PipelineComponentHResultException(-1071611889);
        }

        public override IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
        {
            throw new Microsoft.SqlServer.Dts.Pipeline.PipelineComponentHResultException(-1071611889);
        }

        public override void DeleteInput(int inputID)
        {
            throw new Microsoft.SqlServer.Dts.Pipeline.PipelineComponentHResultException(-1071611889);
        }

        public override void DeleteOutput(int outputID)
        {
            throw new Microsoft.SqlServer.Dts.Pipeline.PipelineComponentHResultException(-1071611889);
        }

        /// <summary>
        /// Builds names from the Tables schema collection, passing each through
        /// Helper.NormalizeIdentifier. When a Schema column exists and holds a string, the name
        /// becomes the normalized schema, a dot, then the normalized table, for example dbo and
        /// Orders give NormalizeIdentifier(dbo) + "." + NormalizeIdentifier(Orders).
        /// </summary>
        internal virtual string[] GetTables()
        {
            List<string> tables = new List<string>();
            DbConnection conn = connection as DbConnection;
            if (null != conn)
            {
                using (DataTable sc = conn.GetSchema("Tables", null))
                {
                    foreach (DataRow row in sc.Rows)
                    {
                        string name = Helper.NormalizeIdentifier((string)row["Name"]);
                        string schemaName = null;
                        if (sc.Columns.Contains("Schema"))
                        {
                            schemaName = row["Schema"] as string;
                            if (null != schemaName)
                                name = Helper.NormalizeIdentifier(schemaName) + "." + name;
                        }
                        tables.Add(name);
                    }
                }
            }
            return tables.ToArray();
        }

        /// <summary>
        /// Runs CommandText with SchemaOnly so only column metadata is read, then stores the result
        /// in schema. With useCache true and a schema already held, it returns without querying, so
        /// pass false after the command text changes.
        /// </summary>
        protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
        {
            if ((useCache) && (null != this.schema))
                return;

            if (null == connection)
            {
                OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n" +
                    " If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
                throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n" +
                    " If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
            }

            IDbCommand cmd = connection.CreateCommand();
            cmd.CommandText = CommandText;

            IDataReader reader = null;

            try
            {
                reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
                this.schema = reader.GetSchemaTable();
            }
            catch (Exception e)
            {
                // Any failure is fired as an error and rethrown as InvalidOperationException that
                // carries only the original message.
                OnError("Failed to get the schema from data source. Detailed error messages are: {0}", e.Message);
                throw new InvalidOperationException(Messages.Format("Failed to get the schema from data source. Detailed error messages are: {0}", e.Message));
            }
            finally
            {
                // The reader is closed and the command disposed on both the success and failure
                // paths.
                if ((null != reader) && !reader.IsClosed)
                    reader.Close();
                cmd.Dispose();
            }
        }

        protected void OnError(string msg, params object[] args)
        {
            // Formats msg only when args are given, so a message containing braces but no args
            // passes through unchanged.
            if (0 != args.Length)
                msg = String.Format(msg, args);

            bool pbCancel;
            // The cancel flag that FireError returns is ignored.
            ComponentMetaData.FireError(0, ComponentMetaData.Name, msg, string.Empty, 0, out pbCancel);
        }

        protected void OnWarning(string msg, params object[] args)
        {
            if (0 != args.Length)
                msg = String.Format(msg, args);

            ComponentMetaData.FireWarning(0, ComponentMetaData.Name, msg, string.Empty, 0);
        }
    }
}
