using System;

namespace Devart.SytaTor.SourceControl.SqlServer
{
  /// <summary>
  /// The SQL Server provider's system object remover (020's ISystemObjectRemover, which nothing held): the source
  /// control's lists leave out the objects that the server marks as system objects.
  /// </summary>
  public class SystemObjectRemover : ISystemObjectRemover
  {
    public Predicate<IDbObject> CreateSystemObjectRemover()
    {
      return dbObject => dbObject.IsSystem;
    }
  }
}
