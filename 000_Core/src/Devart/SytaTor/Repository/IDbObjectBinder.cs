using System.Collections.Generic;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// Binds the models of a repository to their parents and references; what cannot be bound yet is
  /// retried when the group finishes.
  /// </summary>
  public interface IDbObjectBinder
  {
    bool IsRoot(DbObjectType type);

    void StartGroup();

    void FinishGroup();

    void Bind(IEnumerable<IDbObjectModel> models, IProgress progressTarget);
  }
}
