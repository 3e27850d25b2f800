using System.Data;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
  public static class DataConnectionSupportExtensions
  {
    /// <summary>Takes a connection of the pool for the caller alone, in the context's database.</summary>
    public static IDbConnectionExtension LockConnection(this IDataConnectionSupport connectionSupport, LockConnectionContext context)
    {
      return connectionSupport.LockIDbConnection(context != null && !string.IsNullOrEmpty(context.Database) ? context.Database : null);
    }

    /// <summary>Gives back a connection taken by LockConnection.</summary>
    public static void UnlockConnection(this IDataConnectionSupport connectionSupport, IDbConnection connection)
    {
      connectionSupport.UnlockIDbConnection(connection);
    }

    /// <summary>The form of CreateObjectByType without throwError: null when no object of the types has the name.</summary>
    public static IDbObject CreateObjectByType(this IDataConnectionSupport connectionSupport, string fullName, bool cacheObject, bool describe, string parentType, params string[] types)
    {
      return connectionSupport.CreateObjectByType(fullName, cacheObject, describe, false, parentType, types);
    }
  }
}
