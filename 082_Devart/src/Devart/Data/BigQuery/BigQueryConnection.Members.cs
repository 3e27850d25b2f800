using System;
using System.Data;

using Devart.Common;

namespace Devart.Data.BigQuery
{
    partial class BigQueryConnection
    {
        /// <summary>
        /// Initializes a new instance of the <b>BigQueryConnection</b> class.
        /// </summary>
        public BigQueryConnection()
            : base(BigQueryProvider.Instance)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <b>BigQueryConnection</b> class with the specified connection string.
        /// </summary>
        /// <param name="connectionString">The connection used to open the database.</param>
        public BigQueryConnection(string connectionString)
            : this()
        {
            // Goes through the overriding setter, which closes the connection when the string
            // changes.
            this.ConnectionString = connectionString;
        }

        internal BigQueryConnection(BigQueryConnection connection)
			: base(connection)
		{
		}

        /// <summary>
        /// Creates a copy of this connection.
        /// </summary>
        public BigQueryConnection Clone()
        {
            return new BigQueryConnection(this);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Creates a new DbCommand and returns it.
        /// </summary>
        /// <returns>An DbCommand object.</returns>
        public new BigQueryCommand CreateCommand()
        {
            return (BigQueryCommand)CreateDbCommand();
        }

        /// <summary>
        /// The connection timeout is reused as the command timeout when the options are of type
        /// ConnectionOptions.
        /// </summary>
        protected override System.Data.Common.DbCommand CreateDbCommand()
        {
            BigQueryCommand command = (BigQueryCommand)base.CreateDbCommand();

            ConnectionOptions options = GetOptions() as ConnectionOptions;
            if (options != null)
                command.CommandTimeout = options.ConnectionTimeout;

            return command;
        }

        /// <summary>
        /// Gets or sets the string used to connect to a Database object.
        /// </summary>
        override public string ConnectionString
        {
            get { return base.ConnectionString; }
            // Assigning the same string does nothing. A different string closes any open
            // connection before the new one is stored.
            set
            {
                if (ConnectionString != value)
                {
                    this.Close();

                    base.ConnectionString = value;
                }
            }
        }
        /// <summary>
        /// Calling Open on a connection that is already open does nothing instead of reopening it.
        /// </summary>
        public override void Open()
        {
            if (State != ConnectionState.Open)
                base.Open();
        }

        protected override System.Data.Common.DbProviderFactory DbProviderFactory
        {
            get { return BigQueryProviderFactory.Instance; }
        }

        /// <summary>
        /// Needs an open connection because the check runs on the internal connection. Throws
        /// InvalidOperationException otherwise.
        /// </summary>
        public void CheckLicense()
        {
            if (this.State != ConnectionState.Open)
                throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("ConnMustOpen"));

            ((CommandExecutor)this.OpenConnection().GetInnerConnection()).CheckLicense();
        }
    }
}
