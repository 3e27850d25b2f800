/*
 * Command subclass whose constructor switches on the extended protocol.
 */
namespace Devart.Data.PostgreSql.NHibernate
{
	internal class PgCommand : PgSqlCommand
	{
		public PgCommand() : base()
		{
      SetUseExtendedProtocol(true);
		}
	}
}
