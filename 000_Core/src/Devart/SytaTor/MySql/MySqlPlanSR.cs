namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL profiler's plan texts: the plan rows' descriptions by select and join type
  /// (Devart.SytaTor.MySql.MySqlPlanSR.resources, read through ResourceManager) and the diagram's captions. The table
  /// was not shipped: 000_Core/resources holds it empty (a plan row takes the common description) and each caption
  /// answers its own name.
  /// </summary>
  internal static class MySqlPlanSR
  {
    private static global::System.Resources.ResourceManager resourceMan;

    public static global::System.Resources.ResourceManager ResourceManager
    {
      get { return resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Devart.SytaTor.MySql.MySqlPlanSR", typeof(MySqlPlanSR).Assembly)); }
    }

    internal static string SimpleSelect { get { return "SimpleSelect"; } }
    internal static string ExactTotalCostUnknown { get { return "ExactTotalCostUnknown {0}"; } }
  }
}
