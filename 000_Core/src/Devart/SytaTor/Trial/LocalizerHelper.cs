// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
namespace Devart.SytaTor.Trial
{
  /// <summary>The licence client's texts: each answers its own key.</summary>
  public static class LocalizerHelper
  {
    public static string GetString(string key) { return key; }
    public static string EvaluationText(bool licensed) { return GetString(licensed ? "ProductActivationLicensed" : "ProductActivationEvaluation"); }
  }
}
