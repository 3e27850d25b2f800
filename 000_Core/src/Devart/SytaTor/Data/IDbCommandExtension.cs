using System;
using System.Data;

namespace Devart.SytaTor.Data
{
  /// <summary>
  /// A provider's command as the studio runs it: an IDbCommand that also checks and derives its parameters
  /// and reads one page of a result.
  /// </summary>
  public interface IDbCommandExtension : IDbCommand
  {
    bool ParameterCheck { get; set; }

    /// <summary>True once the command was prepared on the server.</summary>
    bool IsPrepared { get; }

    /// <summary>True while the command runs on the server.</summary>
    bool IsExecuting { get; }

    void CreateParameters();

    IDataReader ExecutePageReader(CommandBehavior behavior, int startRecord, int maxRecords);

    /// <summary>Runs <paramref name="commandText"/> as this command's text; answers the rows affected.</summary>
    int ExecuteNonQuery(string commandText);

    /// <summary>Runs the query <paramref name="commandText"/>, reading values as the server of <paramref name="serverInformation"/> gives them.</summary>
    IDataReader ExecuteReader(string commandText, IServerInformation serverInformation);
  }
}
