using Devart.SytaTor.Repository;

namespace Devart.SytaTor.DbObjectModels.Describe
{
  /// <summary>
  /// A provider's server describe: the server model of a location and the readers of a context.
  /// </summary>
  public interface IServerReaderProvider
  {
    IDbObjectModel GetServerModel(ILocation location);

    void PrepareReaders(IDataConnectionSupport connectionSupport, IServerReaderContext context);

    void FillReaders(IServerReaderContext context);
  }
}
