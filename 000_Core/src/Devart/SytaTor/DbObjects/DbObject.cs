using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The base of the object model's database objects.
  /// </summary>
  public abstract class DbObject : IDbObject
  {
  }
}
