// Stand-in for the vendor's SQL Server data provider (Devart.Data.SqlServer), which no registry serves: SqlInfoMessageEventHandler.
namespace Devart.Data.SqlServer
{
  public delegate void SqlInfoMessageEventHandler(object sender, SqlInfoMessageEventArgs e);
}
