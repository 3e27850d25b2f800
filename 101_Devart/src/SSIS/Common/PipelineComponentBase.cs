/*
 * Supplies the shared behaviour of SSIS pipeline components that work against a database through
 * one runtime connection. ProvideComponentProperties defines that connection slot and the
 * DesignObject, Retry Count and Retry Interval properties; AcquireConnections then checks the
 * connection manager type and opens the IDbConnection kept in the shared connection field, and
 * ReleaseConnections hands it back. Derived components read metadata through AcquireSchemaTable,
 * which caches the schema table, and wrap database work in FailoverCall, which closes, waits and
 * retries on errors the helper accepts. Inputs and outputs cannot be added or removed by users.
 */
using System;
using System.Data;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

using System.Threading;
using Devart.Common;

namespace Devart.SSIS.Common
{
	public abstract class PipelineComponentBase : PipelineComponent
	{
		private const int InvalidOperationHResult = -1071611889;

		/// <summary>
		/// Receives the cancel flag from FireError in AcquireConnections; its value is not read in
		/// this class.
		/// </summary>
		protected bool cancel;
		// Internal vars
		protected bool isConnected;
		protected IDbConnection connection;
		protected DataTable schema;

		internal abstract ComponentHelper Helper { get; }

		private int RetryCount
		{
			get
			{
				// The cast needs the property value to be a boxed int; negative settings are
				// treated as 0.
				int result = (int)ComponentMetaData.CustomPropertyCollection["Retry Count"].Value;
				return result >= 0 ? result : 0;
			}
		}

		private int RetryInterval
		{
			get
			{
				int result = (int)ComponentMetaData.CustomPropertyCollection["Retry Interval"].Value;
				return result >= 0 ? result : 0;
			}
		}

		// Component interface methods

		public override void ProvideComponentProperties()
		{
			// Starts from empty collections so the component ends up with exactly one runtime
			// connection and the three properties below.
			RemoveAllInputsOutputsAndCustomProperties();
			ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

			IDTSRuntimeConnection100 conn = ComponentMetaData.RuntimeConnectionCollection.New();
			conn.Name = Helper.e9();
			conn.Description = Helper.fb();

			// DesignObject
			IDTSCustomProperty100 prop = ComponentMetaData.CustomPropertyCollection.New();
			prop.Name = "DesignObject";
			// Holds the component instance itself; NOTBROWSABLE keeps it out of the property grid.
			prop.Value = this;
			prop.TypeConverter = "NOTBROWSABLE";

			// Retry count
			IDTSCustomProperty100 propRetryCount = ComponentMetaData.CustomPropertyCollection.New();
			propRetryCount.Name = "Retry Count";
			propRetryCount.Description = "Number of retries to call operation.";
			propRetryCount.Value = Helper.a();

			// Retry Interval
			IDTSCustomProperty100 propRetryInterval = ComponentMetaData.CustomPropertyCollection.New();
			propRetryInterval.Name = "Retry Interval";
			propRetryInterval.Description = "Waiting second before next retry.";
			propRetryInterval.Value = Helper.b();
		}

		public override void Initialize()
		{
			base.Initialize();
	   
			// Any failure while setting the property is ignored so initialization still completes.
			try
			{
				// Set design object
				ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
			}
			catch
			{ }
		}

		public override void AcquireConnections(object transaction)
		{
			// Only the first runtime connection is used; with no manager bound the code falls to
			// the error at the end.
			if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager != null)
			{
				// If the user has control selected that is bound, use that
				IDTSConnectionManager100 connectionManager = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
				ConnectionManager cm = DtsConvert.GetWrapper(connectionManager);
				// The manager's creation name must match the one the helper expects, otherwise an
				// error is fired and thrown.
				if (cm.CreationName != Helper.fa())
				{
					ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentHelper.a("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.",
						cm.CreationName, Helper.fa()), String.Empty, 0, out cancel);
					throw new Exception(ComponentHelper.a("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.",
						cm.CreationName, Helper.fa()));
				}
				try
				{
					// A connection that is not an IDbConnection becomes null here, so Open throws
					// and the failure is reported through the catch below.
					connection = connectionManager.AcquireConnection(transaction) as IDbConnection;
					connection.Open();
				}
				catch (Exception ex)
				{
					ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentHelper.a("An error occurred with the following error message: \"{0}\"", ex.Message), String.Empty, 0, out cancel);
					throw new Exception(ComponentHelper.a("An error occurred with the following error message: \"{0}\"", ex.Message));
				}
				isConnected = true;
				return;
			}

			// The user has selected a custom connection, which isn't bound, generate error
			ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentHelper.a("A connection manager has not been assigned to the {0}.", string.Format("{0}Connection", Helper.e8())), String.Empty, 0, out cancel);
			throw new Exception(ComponentHelper.a("A connection manager has not been assigned to the {0}.", string.Format("{0}Connection", Helper.e8())));
		}

		public override void ReleaseConnections()
		{
			// The connection is released only if a manager is still bound, but the fields are
			// reset in either case.
			IDTSConnectionManager100 connectionManager = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
			if (connectionManager != null)
				connectionManager.ReleaseConnection(connection);

			connection = null;
			isConnected = false;
		}

		public override void PerformUpgrade(int pipelineVersion)
		{
			// With inherit set to false the attribute must be declared on the concrete component
			// class itself.
			DtsPipelineComponentAttribute attribute = (DtsPipelineComponentAttribute)(Attribute.GetCustomAttribute(this.GetType(), typeof(DtsPipelineComponentAttribute), false));
			ComponentMetaData.Version = attribute.CurrentVersion; 
		}
		// END Component Interface methods

		// Inserting or deleting inputs and outputs is not supported
		public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
		{
			// Each insert and delete of an input or output is refused with the same HRESULT.
			throw new PipelineComponentHResultException(InvalidOperationHResult);
		}

		public override IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
		{
			throw new PipelineComponentHResultException(InvalidOperationHResult);
		}

		public override void DeleteInput(int inputID)
		{
			throw new PipelineComponentHResultException(InvalidOperationHResult);
		}

		public override void DeleteOutput(int outputID)
		{
			throw new PipelineComponentHResultException(InvalidOperationHResult);
		}

		protected void OnError(string msg, params object[] args)
		{
			if (args.Length != 0)
				msg = string.Format(msg, args);
			bool cancel;
			ComponentMetaData.FireError(0, ComponentMetaData.Name, msg, String.Empty,
					0, out cancel);
		}

		protected void OnWarning(string msg, params object[] args)
		{
			if (args.Length != 0)
				msg = string.Format(msg, args);
			ComponentMetaData.FireWarning(0, ComponentMetaData.Name, msg, String.Empty, 0);
		}

		protected virtual void AcquireSchemaTable(
			string CommandText,
			bool useCache = true)        // Some components use cache to speedup schema acquiring, but for some reason have to refresh cache
		{
			// A cached schema is returned unless useCache is false, even if CommandText differs
			// from the query that filled it.
			if (useCache && schema != null)
				return;

			if (connection == null)
			{
				OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n" +
						 " If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection."
					);
				throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n" +
						 " If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
			}

			IDbCommand cmd = connection.CreateCommand();
			cmd.CommandText = CommandText;

			IDataReader reader = null;
			try
			{
				// SchemaOnly returns column metadata without running the query for rows.
				reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
				schema = reader.GetSchemaTable();
			}
			catch (Exception ex)
			{
				OnError("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message);
				throw new InvalidOperationException(ComponentHelper.a("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message));
			}
			finally
			{
				// The reader is closed and the command disposed whether or not reading the schema
				// failed.
				if (reader != null && !reader.IsClosed)
					reader.Close();
				cmd.Dispose();
			}
		}

		/// <summary>
		/// Runs call and returns its result, reopening the connection when it is not open. An
		/// exception the helper accepts leads to a reconnect and another try, up to RetryCount
		/// retries; any other exception, or one past the last retry, is rethrown with its original
		/// stack.
		/// </summary>
		protected T FailoverCall<T>(Func<T> call)
		{
			bool needReconnect = false;
			int i = 0;
			T result;
			while (true)
			{
				if (needReconnect)
				{
					needReconnect = false;
					try
					{
						// Errors from closing a broken connection are ignored so the retry can
						// still proceed.
						connection.Close();
					}
					catch { }
					// The wait grows linearly, for example interval 5 gives waits of 5 s, then 10
					// s, and so on.
					Thread.Sleep(RetryInterval * 1000 * i);
				}

				try
				{
					// This also reopens the connection closed by the reconnect step above.
					if (connection.State != ConnectionState.Open)
						connection.Open();

					result = call();
				}
				catch (Exception ex)
				{
					if (Helper.fj(ex))
					{
						needReconnect = true;
						i++;
						// RetryCount is the number of retries. With a count of 3 the call runs at
						// most 4 times, and a count of 0 means no retry.
						if (i <= RetryCount)
							continue;
						else
							throw;
					}
					else
						throw;
				}
				// Leaves the loop only after call has returned.
				break;
			}
			return result;
		}
	}
}
