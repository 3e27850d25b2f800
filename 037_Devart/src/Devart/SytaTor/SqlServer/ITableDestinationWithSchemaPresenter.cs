/*
 * Table, database and destination presenter contracts combined, plus a read-write schema name.
 */
using Devart.SytaTor.UI.Interfaces;

namespace Devart.SytaTor.SqlServer
{
  public interface ITableDestinationWithSchemaPresenter : ITableDestinationPresenter, IDatabaseDestinationPresenter, IDestinationPresenter
  {
    string Schema { get; set; }
  }
}
