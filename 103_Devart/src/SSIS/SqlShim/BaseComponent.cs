/*
 * Base for SSIS pipeline components that work through one runtime connection and read metadata
 * from it. ProvideComponentProperties creates a hidden DesignObject property and the single
 * runtime connection slot, which AcquireConnections later reads at index 0. That method checks the
 * manager's creation name against ConnectionType and keeps the acquired IDbConnection in the
 * connection field; ReleaseConnections hands it back. GetTables and AcquireSchemaTable use that
 * field to list tables and to cache a schema table, so they need an acquired connection. Adding or
 * removing inputs and outputs is refused.
 */
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.SSIS.SqlShim
{
	public abstract class BaseComponent : PipelineComponent
	{
		/// <summary>
		/// HRESULT thrown by the four insert and delete overrides below.
		/// </summary>
		private const int MethodNotSupportedHResult = -1071611889;

		protected IDbConnection connection = null;
		/// <summary>
		/// Cached schema table filled by AcquireSchemaTable and reused while useCache is true.
		/// </summary>
		protected DataTable schema = null;

		protected abstract string ConnectionName { get; }
		protected abstract string ConnectionType { get; }
		protected abstract string ConnectionDescription { get; }
		internal abstract Devart.SSIS.Common.ConnectionManagerBase3 Helper { get; }

		public override void Initialize()
		{
			base.Initialize();

			try
			{
				// Re-points the hidden property at the current instance; any exception from the
				// lookup or assignment is ignored so initialization goes on.
				this.ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
			}
			catch { }
		}

		#region Override
		public override void ProvideComponentProperties()
		{
			// Clears earlier inputs, outputs, custom properties and connections, so calling this
			// again leaves exactly one DesignObject property and one runtime connection.
			base.RemoveAllInputsOutputsAndCustomProperties();
			this.ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

			IDTSCustomProperty100 integrated = ComponentMetaData.CustomPropertyCollection.New();
			integrated.Name = "DesignObject";
			integrated.Value = this;
			// The SSIS "NOTBROWSABLE" converter keeps this property out of the property editor.
			integrated.TypeConverter = "NOTBROWSABLE";

			this.ComponentMetaData.RuntimeConnectionCollection.RemoveAll();
			IDTSRuntimeConnection100 conn = ComponentMetaData.RuntimeConnectionCollection.New();
			conn.Name = this.ConnectionName;
			conn.Description = this.ConnectionDescription;
		}

		public override void AcquireConnections(object transaction)
		{
			string msg;
			Microsoft.SqlServer.Dts.Runtime.ConnectionManager cm;

			// Get the connection manager
			IDTSConnectionManager100 connMgr = this.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
			if (connMgr == null)
			{
				msg = "No ConnectionManager specified.";
				this.OnError(msg);
				throw new Exception(msg);
			}

			cm = Microsoft.SqlServer.Dts.Runtime.DtsConvert.GetWrapper(connMgr);
			// Exact, case-sensitive string match against the manager's creation name; other
			// manager types fail with both an error event and an exception.
			if (cm.CreationName != this.ConnectionType)
			{
				this.OnError("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", cm.CreationName, this.ConnectionType);
				throw new Exception(ComponentStrings.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", cm.CreationName, this.ConnectionType));
			}

			// A null transaction is passed, so the connection is acquired without the caller's
			// transaction.
			this.connection = (IDbConnection)connMgr.AcquireConnection(null);
		}
		public override void ReleaseConnections()
		{
			IDTSConnectionManager100 connMgr = this.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
			if (connMgr != null)
				connMgr.ReleaseConnection(this.connection);
			// The field is cleared even when no manager is assigned.
			this.connection = null;
		}

		public override void PerformUpgrade(int pipelineVersion)
		{
			// The metadata version is taken from the class's DtsPipelineComponentAttribute; the
			// pipelineVersion argument is not read.
			int currentVersion = ((DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(DtsPipelineComponentAttribute), false)).CurrentVersion;
			this.ComponentMetaData.Version = currentVersion;
		}

		public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
		{
			throw new PipelineComponentHResultException(MethodNotSupportedHResult);
		}

		public override IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
		{
			throw new PipelineComponentHResultException(MethodNotSupportedHResult);
		}

		public override void DeleteInput(int inputID)
		{
			throw new PipelineComponentHResultException(MethodNotSupportedHResult);
		}

		public override void DeleteOutput(int outputID)
		{
			throw new PipelineComponentHResultException(MethodNotSupportedHResult);
		}
		#endregion

		#region Methods
		internal virtual string[] GetTables()
		{
			List<string> tables = new List<string>();
			DbConnection dbConnection = connection as DbConnection;

			if (dbConnection != null)
			{
				// Only DbConnection exposes GetSchema; any other connection type yields an empty
				// array.
				using (DataTable table = dbConnection.GetSchema("Tables", null))
				{
					foreach (DataRow row in table.Rows)
					{
						string name = Helper.QuoteName((string)row["Name"]);
						string schema = null;

						if (table.Columns.Contains("Schema"))
						{
							// A DBNull schema becomes null through "as", leaving the name
							// unqualified; otherwise "dbo" and "Orders" yield QuoteName("dbo") +
							// "." + QuoteName("Orders").
							schema = row["Schema"] as string;

							if (schema != null)
								name = Helper.QuoteName(schema) + "." + name;
						}

						tables.Add(name);
					}
				}
			}

			return tables.ToArray();
		}

		protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
		{
			// Pass useCache false to re-read after the command text changes; with a cached table
			// the command text is ignored.
			if (useCache && schema != null)
				return;

			if (connection == null)
			{
				OnError("An error occurred due to no connection. A connection is required when requesting metadata." + "\r\n" + " If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
				throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata." + "\r\n" + " If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
			}

			IDbCommand command = connection.CreateCommand();
			command.CommandText = CommandText;
			IDataReader reader = null;
			
			try
			{
				// SchemaOnly asks for column metadata without rows.
				reader = command.ExecuteReader(CommandBehavior.SchemaOnly);
				schema = reader.GetSchemaTable();
			}
			catch (Exception e)
			{
				OnError("Failed to get the schema from data source. Detailed error messages are: {0}", e.Message);
				// The original exception is reduced to its message before being wrapped.
				throw new InvalidOperationException(ComponentStrings.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", e.Message));
			}
			finally
			{
				// Runs on success and failure, so the reader is closed and the command disposed in
				// both cases.
				if (reader != null && reader.IsClosed == false)
					reader.Close();
				command.Dispose();
			}
		}
		#endregion

		#region Helpers
		protected void OnError(string msg, params object[] args)
		{
			// Formats only when arguments are given, so a message with literal braces and no
			// arguments is passed unchanged.
			if (args.Length > 0)
				msg = String.Format(msg, args);

			bool cancel;
			ComponentMetaData.FireError(0, ComponentMetaData.Name, msg, String.Empty, 0, out cancel);
		}

		protected void OnWarning(string msg, params object[] args)
		{
			if (args.Length > 0)
				msg = String.Format(msg, args);

			ComponentMetaData.FireWarning(0, ComponentMetaData.Name, msg, String.Empty, 0);
		}
		#endregion

	}

}
