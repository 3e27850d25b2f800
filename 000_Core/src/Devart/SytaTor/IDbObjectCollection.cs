using System;
using System.Collections;

namespace Devart.SytaTor
{
  /// <summary>A collection of database objects (a table's columns, a procedure's parameters...).</summary>
  public interface IDbObjectCollection : ICollection
  {
  }
}
