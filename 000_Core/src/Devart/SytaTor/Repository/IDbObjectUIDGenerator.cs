namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// Makes the unique id of a model (from its kind, name and parents); a given name replaces the
  /// model's own.
  /// </summary>
  public interface IDbObjectUIDGenerator
  {
    string Generate(IDbObjectModel model, string name = null);

    string Generate(IDbObjectReference reference);
  }
}
