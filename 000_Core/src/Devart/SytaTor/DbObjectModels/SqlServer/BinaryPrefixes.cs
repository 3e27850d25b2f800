namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The unit of a size in a database file's clauses (KB, MB, GB, TB, or % for a growth).</summary>
  public enum BinaryPrefixes
  {
    None,
    Kb,
    Mb,
    Gb,
    Tb,
    Pers,
    KibiByte = Kb,
    Percentage = Pers
  }
}
