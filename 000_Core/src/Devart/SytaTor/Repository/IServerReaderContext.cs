namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// The context of one describe: the model described, its readers and the models they make.
  /// </summary>
  public interface IServerReaderContext
  {
    IDbObjectModel Parent { get; }

    void AddReader(IServerReader reader);

    void AddModel(IDbObjectModel model);
  }
}
