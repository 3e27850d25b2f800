namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A database's delayed durability setting.</summary>
  public enum DatabaseTransactionDurability
  {
    Disabled,
    Allowed,
    Forced
  }
}
