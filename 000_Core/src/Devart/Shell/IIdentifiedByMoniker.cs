namespace Devart.Shell
{
  /// <summary>Something (an editor's source, a document) that the studio knows by a moniker.</summary>
  public interface IIdentifiedByMoniker
  {
    string Moniker { get; set; }
  }
}
