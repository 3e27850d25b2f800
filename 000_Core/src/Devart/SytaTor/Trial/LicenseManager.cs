// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
namespace Devart.SytaTor.Trial
{
  /// <summary>The licence client's state, as ProductLicense reads it: no owner, no key, evaluation expired.</summary>
  public static class LicenseManager
  {
    public static bool Licensed { get { return false; } }
    public static string HardwareID { get { return string.Empty; } }
    public static Devart.Shell.ILicenseOwner GetOwner() { return null; }
    public static int GetEvaluationCurrent() { return 0; }
    public static int GetEvaluationDays() { return 0; }
    public static bool GetEvaluationEnabled() { return true; }
    public static bool IsEvaluationExpired() { return true; }
    public static string ExpressKey() { return null; }
    public static void SetupAvatarRetrieverService(object retriever) { }
  }
}
