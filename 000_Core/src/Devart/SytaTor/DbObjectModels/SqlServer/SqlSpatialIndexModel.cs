namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A spatial index.</summary>
  public class SqlSpatialIndexModel : SqlIndexModel
  {
    public SqlSpatialIndexModel(ObjectModelName name, ILocation location)
      : base(name, null, location)
    {
    }

    public int CellsPerObject { get; set; }

    public System.Collections.Generic.Dictionary<string, string> TesselationGrid { get; set; }

    public string TesselationScheme { get; set; }

    public double XMax { get; set; }

    public double XMin { get; set; }

    public double YMax { get; set; }

    public double YMin { get; set; }
  }
}
