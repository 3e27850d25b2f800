// The SQL Server data provider's row refresh modes (Devart.Data.SqlServer.RefreshRowMode), which no part of the tree
// holds: when a SqlDataTable reads a written row back from the server.
namespace Devart.Data.SqlServer
{
  public enum RefreshRowMode
  {
    None,
    WithoutKeyOnInsert
  }
}
