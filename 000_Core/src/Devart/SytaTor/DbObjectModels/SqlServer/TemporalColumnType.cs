namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The period column a system-versioned table generates.</summary>
  public enum TemporalColumnType
  {
    None,
    RowStart,
    RowEnd
  }
}
