using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Security
{
  /// <summary>
  /// The security objects of a connection (logins, users, roles), made by a provider's connection support.
  /// </summary>
  public abstract class DbSecurity
  {
    private readonly Dictionary<string, IDbObject> objects = new Dictionary<string, IDbObject>(StringComparer.OrdinalIgnoreCase);

    /// <summary>The security object of that kind and name: made through the kind's constructor with <paramref name="args"/> the first time, then kept.</summary>
    public IDbObject GetObject(string fullName, Type type, params object[] args)
    {
      string key = type.FullName + "|" + fullName;
      lock (objects)
      {
        IDbObject dbObject;
        if (!objects.TryGetValue(key, out dbObject))
        {
          dbObject = (IDbObject)Activator.CreateInstance(type, args);
          objects[key] = dbObject;
        }
        return dbObject;
      }
    }
  }
}
