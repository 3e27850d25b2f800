using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>The DDL made for one object (or a script piece such as a delimiter or a comment), with the object's names.</summary>
  public interface IObjectInfo
  {
    string Owner { get; }

    string ObjectType { get; }

    string Schema { get; }

    string Name { get; }

    string Ddl { get; set; }
  }
}
