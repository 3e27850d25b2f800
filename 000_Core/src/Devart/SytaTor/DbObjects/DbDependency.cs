namespace Devart.SytaTor.DbObjects
{
  /// <summary>A dependency of a database object on another: a tree finds it through the object it refers to.</summary>
  public abstract class DbDependency : DbObject, IDbDependency
  {
    /// <summary>The object the dependency refers to.</summary>
    public abstract DbObject ReferencedObject { get; }
  }
}
