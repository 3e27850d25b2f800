namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// A model whose members are to be loaded up (described) on demand.
  /// </summary>
  public class ModelLoadUpInfo
  {
    public ModelLoadUpInfo(IDbObjectModel model)
    {
      Model = model;
    }

    public IDbObjectModel Model { get; private set; }
  }
}
