using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A column of a table in the object model (a provider's column derives from it).
  /// </summary>
  public abstract class DbColumn : DbObject, IDbColumn
  {
    public abstract IDbColumnType DataType { get; }

    public int Length { get; set; }

    public int Precision { get; set; }

    public int Scale { get; set; }
  }
}
