namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The unit of the sample of statistics.</summary>
  public enum SampleMeasurementUnit
  {
    Percent,
    Rows
  }
}
