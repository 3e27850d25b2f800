// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
namespace Devart.SytaTor.Trial
{
  /// <summary>The licence files on this machine; the stand-in holds none.</summary>
  public class LicensedFiles
  {
    public void RemoveExpress(string key) { }
  }
}
