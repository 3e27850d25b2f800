namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// An object whose name the server made up (a constraint or statistics created without a name).
  /// </summary>
  public interface IDbSystemNamedObject
  {
    bool IsSystemNamed { get; set; }
  }
}
