using System.Collections.Generic;
using System.Data;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// One metadata query of a server describe: its query text for a database, and the models it makes
  /// from each row read. It is skipped when a query it depends on failed or returned nothing.
  /// </summary>
  public interface IServerReader
  {
    string Name { get; }

    IServerReaderContext Context { get; set; }

    ICollection<string> DependsOn { get; }

    string GetQuery(string database);

    void BeforeFetch();

    void Read(IDataReader reader);

    void AfterFetch();
  }
}
