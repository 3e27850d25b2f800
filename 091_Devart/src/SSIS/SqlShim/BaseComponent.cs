/*
 * Base for SSIS pipeline components that read through a single runtime connection of one
 * connection manager type named by the subclass. ProvideComponentProperties sets up a hidden
 * DesignObject property pointing back at the component, plus one runtime connection.
 * AcquireConnections later reads that connection at index 0, checks the manager's creation name,
 * and stores the resulting IDbConnection, which GetTables and AcquireSchemaTable use and
 * ReleaseConnections hands back. The input and output layout is fixed, and OnError and OnWarning
 * format messages and raise them through ComponentMetaData.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline;
using DtsRuntime = Microsoft.SqlServer.Dts.Runtime;
using WrapperRuntime = Microsoft.SqlServer.Dts.Runtime.Wrapper;
using WrapperPipeline = Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.SSIS.Common;
using System.Data.Common;

namespace Devart.SSIS.SqlShim
{
	public abstract class BaseComponent : PipelineComponent
	{
		private const int CannotManipulateInputsOutputs = -1071611889;

		protected IDbConnection connection;
		/// <summary>
		/// Holds the result of the last AcquireSchemaTable query and serves as a cache until a
		/// caller passes useCache as false.
		/// </summary>
		protected DataTable schema;

		public override void Initialize()
		{
			base.Initialize();
			try
			{
				// Any exception from reaching or setting the DesignObject property is ignored, so
				// initialization goes on without it.
				ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
			}
			catch
			{ }
		}

		protected abstract string ConnectionName { get; }
		protected abstract string ConnectionType { get; }
		protected abstract string ConnectionDescription { get; }

		internal abstract ConnectionManagerBase2 Helper { get; }

		public override void ProvideComponentProperties()
		{
			RemoveAllInputsOutputsAndCustomProperties();
			ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

			WrapperPipeline.IDTSCustomProperty100 customProperty = ComponentMetaData.CustomPropertyCollection.New();
			customProperty.Name = "DesignObject";
			customProperty.Value = this;
			customProperty.TypeConverter = "NOTBROWSABLE";

			ComponentMetaData.RuntimeConnectionCollection.RemoveAll();
			// AcquireConnections and ReleaseConnections read index 0, so this connection must stay
			// first in the collection.
			WrapperPipeline.IDTSRuntimeConnection100 rc1 = ComponentMetaData.RuntimeConnectionCollection.New();
			rc1.Name = this.ConnectionName;
			rc1.Description = this.ConnectionDescription;
		}

		public override void AcquireConnections(object transaction)
		{
			WrapperRuntime.IDTSConnectionManager100 connectionManager100 = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
			if (connectionManager100 == null)
			{
				OnError("No ConnectionManager specified.");
				throw new Exception("No ConnectionManager specified.");
			}

			DtsRuntime.ConnectionManager connectionManager = DtsRuntime.DtsConvert.GetWrapper(connectionManager100);
			// The manager's CreationName must equal ConnectionType exactly; on a mismatch the
			// error is both reported through FireError and thrown.
			if (connectionManager.CreationName != this.ConnectionType)
			{
				OnError("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", connectionManager.CreationName, this.ConnectionType);
				throw new Exception("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.".CreateFormat(connectionManager.CreationName, this.ConnectionType));
			}

			// The cast requires the manager to return an IDbConnection and throws
			// InvalidCastException otherwise.
			this.connection = (IDbConnection)connectionManager100.AcquireConnection(null);
		}

		public override void ReleaseConnections()
		{
			WrapperRuntime.IDTSConnectionManager100 connectionManager100 = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
			if (connectionManager100 != null)
				connectionManager100.ReleaseConnection(this.connection);
			this.connection = null;
		}

		public override void PerformUpgrade(int pipelineVersion)
		{
			// The concrete component type must carry DtsPipelineComponentAttribute; the stored
			// metadata version is set to its CurrentVersion, with no other migration step.
			DtsPipelineComponentAttribute dtsPipelineComponent = (DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(DtsPipelineComponentAttribute), false);
			int latestVersion = dtsPipelineComponent.CurrentVersion;
			ComponentMetaData.Version = latestVersion;
		}

		public override WrapperPipeline.IDTSInput100 InsertInput(WrapperPipeline.DTSInsertPlacement insertPlacement, int inputID)
		{
			// Throws with the CannotManipulateInputsOutputs HRESULT so every layout change fails;
			// the three methods below do the same.
			throw new PipelineComponentHResultException(CannotManipulateInputsOutputs);
		}

		public override WrapperPipeline.IDTSOutput100 InsertOutput(WrapperPipeline.DTSInsertPlacement insertPlacement, int outputID)
		{
			throw new PipelineComponentHResultException(CannotManipulateInputsOutputs);
		}

		public override void DeleteInput(int inputID)
		{
			throw new PipelineComponentHResultException(CannotManipulateInputsOutputs);
		}

		public override void DeleteOutput(int outputID)
		{
			throw new PipelineComponentHResultException(CannotManipulateInputsOutputs);
		}

		internal virtual string[] GetTables()
		{
			var result = new List<string>();

			// Only a DbConnection offers GetSchema, so any other connection type, or a null one,
			// yields an empty array.
			var con = this.connection as DbConnection;
			if (con != null)
			{
				using (DataTable schema = con.GetSchema("Tables", null))
				{
					foreach (DataRow row in schema.Rows)
					{
						string extendedName = Helper.QuoteIdentifier((string)row["Name"]);
						string schemaName = null;
						// The schema prefix is added only when the collection has a Schema column
						// and the row's value is a string. For Name "Orders" and Schema "dbo", the
						// result is QuoteIdentifier("dbo") + "." + QuoteIdentifier("Orders").
						if (schema.Columns.Contains("Schema"))
						{
							schemaName = row["Schema"] as string;
							if (schemaName != null)
								extendedName = Helper.QuoteIdentifier(schemaName) + "." + extendedName;
						}
						result.Add(extendedName);
					}
				}
			}
			
			return result.ToArray();
		}

		protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
		{
			// With useCache set, any earlier schema is returned, even if CommandText differs from
			// the query that produced it.
			if (useCache && this.schema != null)
				return;

			if (this.connection == null)
			{
				OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n" +
					" If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
				throw new System.InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n" +
					" If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
			}

			IDbCommand command = this.connection.CreateCommand();
			command.CommandText = CommandText;
			IDataReader reader = null;
			try
			{
				// SchemaOnly asks only for column metadata, which GetSchemaTable turns into one
				// row per column.
				reader = command.ExecuteReader(CommandBehavior.SchemaOnly);
				this.schema = reader.GetSchemaTable();
			}
			catch (Exception e)
			{
				OnError("Failed to get the schema from data source. Detailed error messages are: {0}", e.Message);
				throw new InvalidOperationException("Failed to get the schema from data source. Detailed error messages are: {0}".CreateFormat(e.Message));
			}
			finally
			{
				// Runs on both success and failure. If the query fails, the field keeps whatever
				// schema an earlier call stored.
				if (reader != null && !reader.IsClosed)
					reader.Close();
				command.Dispose();
			}
		}
		
		protected void OnError(string msg, params object[] args)
		{
			// string.Format is applied only when arguments are passed, so a message with literal
			// braces and no arguments is sent as is.
			if (args.Length > 0)
				msg = string.Format(msg, args);
			bool cancel;
			this.ComponentMetaData.FireError(0, this.ComponentMetaData.Name, msg, string.Empty, 0, out cancel);
		}

		protected void OnWarning(string msg, params object[] args)
		{
			if (args.Length > 0)
				msg = string.Format(msg, args);
			this.ComponentMetaData.FireWarning(0, this.ComponentMetaData.Name, msg, string.Empty, 0);
		}
	}
}
