namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A server of the object model: its default collation, version number (major * 1000000 +
  /// minor * 100000 + build) and the folder where it puts new data files.
  /// </summary>
  public class ServerModel : DbObjectModel
  {
    public ServerModel(string name, ILocation location = null)
      : base(DbObjectType.Server, name, null, location)
    {
    }

    public string CollationName { get; set; }

    public int ServerVersion { get; set; }

    public string DefaultDataLocation { get; set; }
  }
}
