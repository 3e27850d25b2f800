using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// An object storage in memory: the values of a node are the entries of a hash table, a child node is a hash table
  /// held under its name.
  /// </summary>
  public class HashTableStorage : IObjectStorage
  {
    private readonly Stack<Hashtable> parents = new Stack<Hashtable>();
    private Hashtable table;

    public HashTableStorage(Hashtable table)
    {
      if (table == null)
        throw new ArgumentNullException("table");
      this.table = table;
    }

    public object this[string name]
    {
      get { return table[name]; }
      set { table[name] = value; }
    }

    public void OpenSubNode(string name, bool createNew)
    {
      Hashtable child = table[name] as Hashtable;
      if (child == null || createNew)
      {
        child = new Hashtable();
        table[name] = child;
      }
      parents.Push(table);
      table = child;
    }

    public void OpenSubNode(string name)
    {
      Hashtable child = table[name] as Hashtable;
      if (child == null)
        throw new KeyNotFoundException(name);
      parents.Push(table);
      table = child;
    }

    public void CloseSubNode()
    {
      if (parents.Count == 0)
        throw new InvalidOperationException("No sub node is open.");
      table = parents.Pop();
    }

    public string[] GetChildrenNames()
    {
      List<string> names = new List<string>();
      foreach (object key in table.Keys)
        names.Add(key.ToString());
      return names.ToArray();
    }
  }
}
