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

    /// <summary>Reads the objects (again when <paramref name="force"/> is set) and adds them to <paramref name="list"/> where one is given.</summary>
    void CreateChildren(IList list, Devart.SytaTor.Data.IDbCommandExtension command, bool force, SchemaType schemaType, Devart.Shell.IAsyncOperation asyncOperation);

    /// <summary>Forgets the objects read, so that they are read again.</summary>
    void ClearChildren();
  }
}
