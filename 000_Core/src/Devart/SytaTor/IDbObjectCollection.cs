using System;
using System.Collections;

namespace Devart.SytaTor
{
  /// <summary>A collection of database objects (a table's columns, a procedure's parameters...).</summary>
  public interface IDbObjectCollection : ICollection
  {
    /// <summary>The object type of the collection's objects ("Table", "Column"...); a tree names the collection's node by it.</summary>
    string ItemType { get; }

    /// <summary>The object that holds the collection; null for a collection at the top.</summary>
    IDbObject OwnerObject { get; }

    /// <summary>The object at that index.</summary>
    IDbObject this[int index] { get; }

    /// <summary>Adds an object at the end.</summary>
    void Add(IDbObject item);

    /// <summary>Removes every object.</summary>
    void Clear();
  }
}
