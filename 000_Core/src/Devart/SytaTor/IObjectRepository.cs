using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The catalogue of the models of a source: finds a model by its unique id and resolves references.
  /// </summary>
  public interface IObjectRepository : IDisposable
  {
    IObjectMapper Mapper { get; set; }

    IDbObjectModel GetObject(string uid);

    IDbObjectModel Resolve(IDbObjectReference reference);

    System.Threading.Tasks.Task FillAsync(Repository.IProgress progress = null);

    /// <summary>Reads the objects into the repository and waits for it to end.</summary>
    void Fill(Repository.IProgress progress = null);

    /// <summary>The repository's objects of the kind that have no parent (the databases).</summary>
    System.Collections.Generic.IList<IDbObjectModel> GetRootObjects(DbObjectType type);

    System.Threading.Tasks.Task<System.Collections.Generic.IList<IDbObjectModel>> GetMembersAsync(IDbObjectReference reference, DbObjectType type);

    System.Threading.Tasks.Task LoadUpAsync(System.Collections.Generic.IList<Repository.ModelLoadUpInfo> info, Repository.IProgress progress = null);

    System.Threading.Tasks.Task<Repository.IUpdateResult> UpdateAsync(IDbObjectModel model);
  }
}
