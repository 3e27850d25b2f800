/*
 * Base connection that gives provider code access to the open native adapter and configures new
 * commands from the connection's settings.
 */
extern alias SH;

using Devart.Common;
using System;
using System.Data;
using System.Data.Common;
using SH::Devart.Common.Devart.Data.SqlShim1285591;

namespace Devart.Data
{
	internal abstract class IConnection : DbConnectionBase, IDbConnection, IDisposable
	{
		internal const int ShortTimeout = 60;
		internal const int LongTimeout = 3600;

		internal IConnection(ProviderServicesBase services)
			: base(services)
		{
		}

		internal IConnection(ProviderServicesBase services, string connectionString)
			: base(services)
		{
			ConnectionString = connectionString;
		}

		internal IConnection(IConnection connection)
			: base(connection)
		{
		}

		internal ProviderConnectionAdapter NativeConnection
		{
			get
			{
				// Locks on the connection while reading the inner connection. When that is not a
				// ProviderConnectionAdapter, as before Open, it throws with the ConnMustOpen
				// message.
				lock (this)
				{
					ProviderConnectionAdapter adapter = InnerConnection as ProviderConnectionAdapter;
					if (adapter == null)
						throw new InvalidOperationException(ResourceStrings.GetString("ConnMustOpen"));
					return adapter;
				}
			}
		}

		/// <summary>
		/// New commands take their timeout from ConnectionInfo, and CommandBase2 commands also take
		/// their row fetch size from it. Other data source info leaves the defaults.
		/// </summary>
		protected override DbCommand CreateDbCommand()
		{
			DbCommandBase command = (DbCommandBase)base.CreateDbCommand();
			ConnectionInfo info = DataSourceInfo as ConnectionInfo;
			if (info != null)
			{
				command.CommandTimeout = info.GetCommandTimeout();
				CommandBase2 commandBase = command as CommandBase2;
				if (commandBase != null)
					commandBase.SetRowFetchSize(info.GetRowFetchSize());
			}
			return command;
		}

		/// <summary>
		/// Resets through the native adapter, so it throws while the connection is not open.
		/// </summary>
		public void Reset()
		{
			NativeConnection.Reset();
		}
	}
}
