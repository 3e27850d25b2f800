namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL status variables' descriptions (Devart.SytaTor.MySql.MySqlStatusVariablesSR.resources), looked up by
  /// variable name by the MySQL profiler's status view. The table was not shipped: 000_Core/resources holds it empty,
  /// so each variable has no description.
  /// </summary>
  internal static class MySqlStatusVariablesSR
  {
    private static global::System.Resources.ResourceManager resourceMan;

    public static global::System.Resources.ResourceManager ResourceManager
    {
      get { return resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Devart.SytaTor.MySql.MySqlStatusVariablesSR", typeof(MySqlStatusVariablesSR).Assembly)); }
    }

    public static global::System.Globalization.CultureInfo Culture { get; set; }
  }
}
