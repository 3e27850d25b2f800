using System.Xml;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Writes a repository's settings as XML and reads them back.
  /// </summary>
  public interface IRepositoryInfoSerializer
  {
    void Serialize(XmlWriter writer, IRepositoryInfo repositoryInfo);

    IRepositoryInfo Deserialize(XmlReader reader);
  }
}
