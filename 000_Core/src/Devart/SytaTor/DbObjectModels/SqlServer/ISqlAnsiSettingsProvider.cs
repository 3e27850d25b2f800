namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A model that keeps the ANSI_NULLS setting it was created under.</summary>
  public interface ISqlAnsiSettingsProvider
  {
    bool AnsiNulls { get; set; }
  }
}
