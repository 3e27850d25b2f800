// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
namespace Devart.SytaTor.Trial
{
  /// <summary>What a licence key tells; no key is accepted, so it tells nothing.</summary>
  public class LicenseKeyInfo
  {
    public static LicenseKeyInfo FromKey(string key) { return null; }
  }
}
