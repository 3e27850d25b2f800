using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>A foreign key constraint of a table.</summary>
  public abstract class DbForeignKey : DbObject
  {
  }
}
