namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A setting a SET statement gives the session (its kind and value).</summary>
  public class SessionModel : DbObjectModel
  {
    public SessionModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Session, name, null, location)
    {
    }

    public SessionModelType SessionType { get; set; }

    public object Value { get; set; }
  }
}
