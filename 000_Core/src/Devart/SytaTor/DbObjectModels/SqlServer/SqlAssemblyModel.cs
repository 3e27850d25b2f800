namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A CLR assembly of a database.</summary>
  public class SqlAssemblyModel : DbObjectModel
  {
    public SqlAssemblyModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Assembly, name, null, location)
    {
    }

    public bool IsVisible { get; set; }

    public AssemblyPermission Permission { get; set; }

    public AssemblyFile Source { get; set; }

    public bool UncheckData { get; set; }

    public System.Collections.Generic.List<AssemblyFile> Files { get; } = new System.Collections.Generic.List<AssemblyFile>();
  }
}
