namespace Devart.SytaTor
{
  /// <summary>A dependency between database objects, listed among the objects that a wizard works on.</summary>
  public interface IDbDependency : IDbObject
  {
  }
}
