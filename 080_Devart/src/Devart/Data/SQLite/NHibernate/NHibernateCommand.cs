/*
 * Declares a SQLiteCommand subclass with no added behavior; NHibernateConnection creates it.
 */
namespace Devart.Data.SQLite.NHibernate
{
    using Devart.Data.SQLite;

    internal class NHibernateCommand : SQLiteCommand
    {
        public NHibernateCommand()
        {
        }
    }
}
