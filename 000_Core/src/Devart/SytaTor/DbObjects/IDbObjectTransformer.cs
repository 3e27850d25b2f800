using Devart.Shell;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// Makes the studio's object (the one documents and the object explorer show) of a repository's model, on a server
  /// of the given information; the provider's container hands it out.
  /// </summary>
  public interface IDbObjectTransformer
  {
    IDbObject ToDbObjectFromModel(IIocContainer container, IDbObjectModel model, IServerInformation serverInformation);
  }
}
