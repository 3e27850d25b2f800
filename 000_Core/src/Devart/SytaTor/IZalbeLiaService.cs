namespace Devart.SytaTor
{
  /// <summary>
  /// The code completion service (ZalbeLia): whether it is on, and the editor windows (hosts) it serves, each
  /// added with the environment it works in and removed when its editor closes. The service manager keys
  /// it by this Guid (under Mono an interface without one has an empty GUID, which it refuses).
  /// </summary>
  [System.Runtime.InteropServices.Guid("02765EE2-7254-4C46-B70D-5ED2159744F1")]
  public interface IZalbeLiaService
  {
    bool Enabled { get; }

    void AddZalbeLiaHost(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment);

    void RemoveZalbeLiaHost(IZalbeLiaWindowHost host);
  }
}
