namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The code completion options' UI strings, whose resources were not shipped: each property
  /// answers its own key, the same each time.
  /// </summary>
  internal static class ZalbeLiaRes
  {
    /// <summary>The alias map's entry that names no alias.</summary>
    internal static string AliasOptionsPage_noAlias
    {
      get { return "AliasOptionsPage_noAlias"; }
    }
  }
}
