using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The base of the objects that hold source code (procedures, functions, triggers, packages):
  /// their DDL is one statement that needs its own delimiter.
  /// </summary>
  public abstract class DbSourceObject : DbObject
  {
    public static bool IsSourceObject(IDbObject dbObject)
    {
      return dbObject is DbSourceObject;
    }
  }
}
