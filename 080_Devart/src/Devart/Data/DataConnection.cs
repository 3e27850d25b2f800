/*
 * Gives new commands the default command timeout from the connection options and clears any active
 * transaction on the internal connection each time it opens. Its constructors pass the factory or
 * source connection to a shared connection-request base. OpenConnection exposes that internal
 * connection once it is open.
 */
using Devart.Common;
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data
{
    internal abstract class DataConnection : Devart.Common.Devart.Data.SqlShim1294312.ConnectionRequest, IDbConnection, IDisposable
    {
        internal const int DefaultTimeout = 60;
        internal const int MaxTimeout = 3600;

        internal DataConnection(ProviderFactoryBase factory)
            : base((Devart.Common.Devart.Data.SqlShim1294312.ConnectionFactory)factory)
        {
        }

        internal DataConnection(ProviderFactoryBase factory, string connectionString)
            : base((Devart.Common.Devart.Data.SqlShim1294312.ConnectionFactory)factory)
        {
            ConnectionString = connectionString;
        }

        internal DataConnection(DataConnection Source)
            : base(Source)
        {
        }

        /// <summary>
        /// Casts the internal connection to WrappedConnection while holding a lock on this object.
        /// If it is missing or of another type, it throws InvalidOperationException with the
        /// ConnMustOpen resource message, so callers may use it only after a successful Open.
        /// </summary>
        internal WrappedConnection OpenConnection()
        {
            lock (this)
            {
                WrappedConnection MCConnection = InternalConnection as WrappedConnection;
                if (MCConnection == null)
                    throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("ConnMustOpen"));
                return MCConnection;
            }
        }

        protected override System.Data.Common.DbCommand CreateDbCommand()
        {
            DbCommand command = base.CreateDbCommand();
            ConnectionOptions connection = GetOptions() as ConnectionOptions;
            // When GetOptions does not return ConnectionOptions, the command keeps whatever
            // timeout the base implementation gave it.
            if (connection != null)
            {
                command.CommandTimeout = connection.DefaultCommandTimeout;
                if (command is CommandBase)
                    ((CommandBase)command).SetFetchSize(connection.FailoverRetries);
            }
            return command;
        }

        public override void Open()
        {
            base.Open();
            // Runs after base.Open so that OpenConnection finds an open internal connection;
            // called before it, OpenConnection would throw.
            OpenConnection().CloseActiveTransaction();
        }
    }
}
