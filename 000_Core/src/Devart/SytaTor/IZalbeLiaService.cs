namespace Devart.SytaTor
{
  /// <summary>
  /// The code completion service (ZalbeLia): whether it is on, and the editor windows (hosts) it serves, each
  /// added with the environment it works in and removed when its editor closes.
  /// </summary>
  public interface IZalbeLiaService
  {
    bool Enabled { get; }

    void AddZalbeLiaHost(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment);

    void RemoveZalbeLiaHost(IZalbeLiaWindowHost host);
  }
}
