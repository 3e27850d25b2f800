using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>An object defined by its source text (a procedure, function, view, trigger...); its DDL is that text.</summary>
  public abstract class DbSourceObject : DbObject
  {
    public static bool IsSourceObject(IDbObject dbObject)
    {
      return dbObject is DbSourceObject;
    }
  }
}
