namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A SQL Server check constraint.</summary>
  public class SqlCheckConstraintModel : CheckConstraintModel
  {
    public SqlCheckConstraintModel(ObjectModelName name, ILocation location)
      : base(name, null, location)
    {
    }

    public bool Enabled { get; set; } = true;

    public bool IsNotForReplication { get; set; }

    public bool IsNotTrusted { get; set; }
  }
}
