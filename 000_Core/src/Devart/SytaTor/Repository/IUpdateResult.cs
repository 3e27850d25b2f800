using System.Collections.Generic;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// What a repository update found: objects updated, created and deleted.
  /// </summary>
  public interface IUpdateResult
  {
    List<IDbObjectModel> Updated { get; }

    List<IDbObjectModel> Created { get; }

    List<IDbObjectModel> Deleted { get; }
  }
}
