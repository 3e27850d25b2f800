using System;

namespace Devart.SytaTor
{
  public static class DbObjectUtils
  {
    /// <summary>
    /// The name of the database an object lives in: the object itself or the nearest of its owners
    /// whose type is "Database"; null when it has none (an object of the server).
    /// </summary>
    public static string GetDatabaseName(IDbObject dbObject)
    {
      for (IDbObject current = dbObject; current != null; current = current.OwnerObject)
      {
        if (string.Equals(current.ObjectType, "Database", StringComparison.OrdinalIgnoreCase))
          return current.Name;
      }
      return null;
    }
  }
}
