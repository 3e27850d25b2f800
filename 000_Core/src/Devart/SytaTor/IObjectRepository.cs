using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The catalogue of the models of a source: finds a model by its unique id and resolves references.
  /// </summary>
  public interface IObjectRepository
  {
    IObjectMapper Mapper { get; set; }

    IDbObjectModel GetObject(string uid);

    IDbObjectModel Resolve(IDbObjectReference reference);

    System.Threading.Tasks.Task FillAsync(Repository.IProgress progress = null);
  }
}
