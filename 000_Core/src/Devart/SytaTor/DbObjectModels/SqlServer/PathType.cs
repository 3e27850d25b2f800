namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The language of a promoted node path of a selective XML index.</summary>
  public enum PathType
  {
    SQL,
    XQUERY
  }
}
