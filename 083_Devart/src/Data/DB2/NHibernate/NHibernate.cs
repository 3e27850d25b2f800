/*
 * The connection enables UpdateClientInfo on construction, and CreateDbCommand routes through
 * CreateCommand, which returns an NHibernateDB2Command already bound to this connection through
 * SetDb2Connection.
 */
namespace Devart.Data.DB2.NHibernate
{
  internal class NHibernateDB2Connection : DbConnectionBase
  {
    public NHibernateDB2Connection()
    {
      UpdateClientInfo = true;
    }

    protected override System.Data.Common.DbCommand CreateDbCommand()
    {
      return CreateCommand();
    }

    public NHibernateDB2Command CreateCommand()
    {
      NHibernateDB2Command cmd = new NHibernateDB2Command();
      cmd.SetDb2Connection(this);
      return cmd;
    }
  }

  internal class NHibernateDB2Command : Db2Command
  {
    public NHibernateDB2Command()
      : base()
    {
    }
  }
}
