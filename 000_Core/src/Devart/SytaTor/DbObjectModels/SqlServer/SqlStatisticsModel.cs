namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// Statistics on columns of a table; the server makes them (system-named) for each index.
  /// </summary>
  public class SqlStatisticsModel : DbObjectModel, IDbSystemNamedObject
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlStatisticsModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlStatisticsModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.Statistic, name, parent, location)
    {
    }

    public bool IsSystemNamed { get; set; }

    public string FilterPredicate { get; set; }

    public bool Fullscan { get; set; }

    public bool IsIncremental { get; set; }

    public System.DateTime? LastUpdated { get; set; }

    public bool IsNorecompute { get; set; }

    public long SampleValue { get; set; }

    public SampleMeasurementUnit SampleValueType { get; set; }

    public string StatsStream { get; set; }
  }
}
