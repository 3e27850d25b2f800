using System.Data;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// A named job that is a query: the executor runs its text on its connection and hands it each row.
  /// </summary>
  public interface INamedStatement : INamedJob
  {
    IDataConnectionSupport ConnectionSupport { get; }

    string GetQuery(IServerInformation serverInformation);

    void ReadRow(IDataReader reader, IServerInformation serverInformation);
  }
}
