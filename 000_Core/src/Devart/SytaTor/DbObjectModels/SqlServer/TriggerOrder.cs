namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>Where a trigger fires among the triggers of one event (sp_settriggerorder).</summary>
  public enum TriggerOrder
  {
    NotSet,
    First,
    Last,
    None
  }
}
