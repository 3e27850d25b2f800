/*
 * Connection subclass that enables provider-specific mode and makes CreateDbCommand return a
 * PgCommand bound to this connection.
 */
namespace Devart.Data.PostgreSql.NHibernate
{
	internal class PgConnection : PgSqlConnection
	{
		public PgConnection() : base()
		{
			SetProviderSpecificClass(true);
		}

    protected override System.Data.Common.DbCommand CreateDbCommand()
    {
      return CreatePgCommand();
    }

    public PgCommand CreatePgCommand()
		{
			PgCommand ret = new PgCommand();

			ret.SetConnection(this);
			return ret;
		}
	}
}
