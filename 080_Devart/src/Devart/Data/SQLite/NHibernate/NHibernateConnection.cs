/*
 * Supplies a SQLiteConnection subclass that sets ConfigProvider when constructed and routes
 * DbConnection.CreateCommand calls to an NHibernateCommand.
 */
namespace Devart.Data.SQLite.NHibernate
{
    using Devart.Data.SQLite;
    using System.Data.Common;

    internal class NHibernateConnection : SQLiteConnection
    {
        public NHibernateConnection()
        {
            base.ConfigProvider = true;
        }

        protected override DbCommand CreateDbCommand()
        {
            return this.CreateNHibernateCommand();
        }

        public NHibernateCommand CreateNHibernateCommand()
        {
            NHibernateCommand command = new NHibernateCommand();
            // Binds the command to this connection before returning it, so callers need not set
            // its connection themselves.
            command.SetActiveConnection(this);
            return command;
        }
    }
}
