/*
 * Supplies connection-side parts of a shim data layer: a schema reader whose ReadSchema returns
 * null, a connection wrapper, and a pool-settings object compared by value. ShimConnection asks
 * its ConnectionFactory for a DataConnection built from a clone of the options returned by al(),
 * then calls i() on it inside the constructor, so an instance exists only once that call returns.
 * Transactions it begins pass commit or rollback to the inherited a and b helpers, along with the
 * connection from w(). Disposing with disposing true calls j() on the held connection and then
 * clears the field.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Resources;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
namespace Devart.Common.Devart.Data.SqlShim1276343
{
    /// <summary>
    /// Neither the constructor nor ReadSchema uses its arguments; ReadSchema is virtual, so a table
    /// can come only from a subclass.
    /// </summary>
    internal class SchemaProvider
    {
        public SchemaProvider(Stream stream, string resourceName, string providerName)
        {
        }

        public virtual DataTable ReadSchema(DbConnection connection, ShimConnectionBase shimConnection, string collectionName, string[] restrictions) => (DataTable) null;
    }
}

namespace Devart.Data
{
    internal sealed class ShimConnection : ShimConnectionBase
    {
        private DataConnection connection;
        private readonly ConnectionFactory factory;

        internal ShimConnection(ConnectionFactory factory, ConnectionContext context)
        {
            this.edd = context;
            this.factory = factory;
            this.OpenConnection();
        }

        /// <summary>
        /// Returns Open whatever happens to the wrapped connection, including after Dispose has
        /// cleared it.
        /// </summary>
        [SpecialName]
        public override ConnectionState State() => ConnectionState.Open;

        [SpecialName]
        public override string DriverVersion() => "1.0.0.0";

        /// <summary>
        /// Both versions come from DriverVersion, so they always report the same text.
        /// </summary>
        [SpecialName]
        public override string ServerVersion() => this.DriverVersion();

        [SpecialName]
        public DataConnection Handle() => this.connection;

        /// <summary>
        /// The isolation level is ignored, and the transaction is bound to w(), not to this
        /// wrapper.
        /// </summary>
        public override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => (DbTransaction) new ShimConnection.ShimTransaction((DbConnection) this.w());

        public void Release()
        {
            // Does nothing when no connection is held (for example after Dispose) or when a()
            // returns null.
            if (this.connection == null || this.connection.a() == null)
                return;
            this.connection.a().boo();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // On the finalizer path (disposing false) nothing is closed; any exception from
                // closing is caught here as well.
                if (!disposing)
                    return;
                this.CloseConnection();
            }
            catch
            {
            }
        }

        protected override void HandleObject(object value)
        {
        }

        private void OpenConnection()
        {
            // The factory receives a clone, so the DataConnection does not share the options
            // object returned by al().
            this.connection = this.factory.hh((ConnectionOptions) ((ICloneable) this.al()).Clone());
            this.connection.i();
        }

        private void CloseConnection()
        {
            // Exceptions thrown by j() are caught and dropped.
            try
            {
                if (this.connection == null)
                    return;
                this.connection.j();
            }
            catch
            {
            }
            finally
            {
                // The field is cleared even when j() throws, so Release and a second Dispose find
                // null and skip.
                this.connection = (DataConnection) null;
            }
        }

        private sealed class ShimTransaction : TransactionBase
        {
            private DbConnection connection;

            internal ShimTransaction(DbConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Commit passes TransactionAction.b to a and then to b; Rollback follows the same
            /// order with c.
            /// </summary>
            public override void Commit()
            {
                this.a(TransactionAction.b, this.connection);
                this.b(TransactionAction.b, this.connection);
            }

            protected override DbConnection DbConnection => this.connection;

            public override void Rollback()
            {
                this.a(TransactionAction.c, this.connection);
                this.b(TransactionAction.c, this.connection);
            }
        }
    }
}

namespace Devart.Common.Devart.Data.SqlShim1276343
{
    /// <summary>
    /// Holds pool settings fixed at construction, apart from the mark flag.
    /// </summary>
    internal sealed class PoolOptions
    {
        private readonly int maxRetries;
        private readonly bool enlist;
        private readonly TimeSpan lifetime;
        private readonly int maxPoolSize;
        private readonly int minPoolSize;
        private readonly bool pooling;
        private readonly bool reset;
        private readonly bool hasLifetime;
        private bool isMarked;

        public PoolOptions(bool pooling, int minPoolSize, int maxPoolSize, int maxRetries, int lifetimeSeconds, bool enlist, bool reset)
        {
            this.pooling = pooling;
            this.minPoolSize = minPoolSize;
            this.maxPoolSize = maxPoolSize;
            this.maxRetries = maxRetries;
            // A value of 0 leaves lifetime at TimeSpan.Zero and hasLifetime false; 30 gives
            // 00:00:30 and hasLifetime true, and a negative value gives a negative span with
            // hasLifetime true.
            if (lifetimeSeconds != 0)
            {
                this.lifetime = new TimeSpan(0, 0, lifetimeSeconds);
                this.hasLifetime = true;
            }
            this.enlist = enlist;
            this.reset = reset;
        }

        public override bool Equals(object obj)
        {
            PoolOptions other = obj as PoolOptions;
            if (other == null)
                return false;
            // isMarked is the one mutable field compared, so two instances that are equal can stop
            // being equal after SetIsMarked changes one of them.
            return this.maxRetries == other.maxRetries && this.enlist == other.enlist && this.lifetime == other.lifetime && this.maxPoolSize == other.maxPoolSize && this.minPoolSize == other.minPoolSize && this.pooling == other.pooling && this.reset == other.reset && this.hasLifetime == other.hasLifetime && this.isMarked == other.isMarked;
        }

        // The mark flag stays out of the hash, so equal option sets hash alike.
        public override int GetHashCode() => unchecked((((this.maxRetries * 31 + this.minPoolSize) * 31 + this.maxPoolSize) * 31 + this.lifetime.GetHashCode()) * 31
            + (this.pooling ? 1 : 0) + (this.enlist ? 2 : 0) + (this.reset ? 4 : 0) + (this.hasLifetime ? 8 : 0));

        [SpecialName]
        public int MaxRetries() => this.maxRetries;

        [SpecialName]
        public bool Enlist() => this.enlist;

        [SpecialName]
        public TimeSpan Lifetime() => this.lifetime;

        [SpecialName]
        public int MaxPoolSize() => this.maxPoolSize;

        [SpecialName]
        public int MinPoolSize() => this.minPoolSize;

        [SpecialName]
        public bool Pooling2() => this.pooling;

        [SpecialName]
        public bool Reset2() => this.reset;

        [SpecialName]
        public bool HasLifetime2() => this.hasLifetime;

        [SpecialName]
        public bool IsMarked2() => this.isMarked;

        /// <summary>
        /// The only setter; every other field is readonly.
        /// </summary>
        [SpecialName]
        public void SetIsMarked(bool value) => this.isMarked = value;
    }
}
