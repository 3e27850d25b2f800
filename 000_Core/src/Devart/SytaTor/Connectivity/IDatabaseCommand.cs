using System;

namespace Devart.SytaTor.Connectivity
{
  /// <summary>A command of a database connection (DatabaseCommand wraps a provider's command).</summary>
  public interface IDatabaseCommand : IDisposable
  {
    string CommandText { get; set; }

    int CommandTimeout { get; set; }

    int ExecuteNonQuery();

    object ExecuteScalar();
  }
}
