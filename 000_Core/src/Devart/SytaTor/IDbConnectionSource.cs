using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
  /// <summary>
  /// A document that lends its own connection to a job run on it (the query profiler, the query builder's execute):
  /// acquired for the run and released after it; while acquired the document's connection is busy.
  /// </summary>
  public interface IDbConnectionSource
  {
    bool IsConnectionAcquired { get; }

    IDbConnectionExtension AcquireConnection();

    void ReleaseConnection();
  }
}
