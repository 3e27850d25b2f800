/*
 * Database, schema and table names of an object, all settable.
 */
namespace Devart.SytaTor.SqlServer.Profiler.Models
{
  public interface IObjectType
  {
    string Database { get; set; }
    string Schema { get; set; }
    string Table { get; set; }
  }
}
