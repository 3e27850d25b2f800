/*
 * Keeps an ordered list of DbColumn objects and finds them by position or by name. Name lookup
 * makes two passes with ConnectionStringUtils.c, first with the flag false and then with true. A
 * first-pass hit wins at once. In the second pass, more than one hit gives -2, which IndexOfName
 * turns into an ArgumentException. A column inserted with a name for which ConnectionStringUtils.g
 * returns true is renamed to the first free "ColumnN".
 */
namespace Devart.Common
{
  using System;
  using System.Reflection;
  using System.ComponentModel;
  using System.Collections;
  using System.Collections.Generic;
  using System.Data.Common;

  [ListBindable(false)]
  [DefaultMember("Item")]
  public class DbColumnCollection : CollectionBase, System.Collections.IList
  {
    public DbColumn this[int index]
    {
      get {return (DbColumn)List[index];}
      set {List[index] = value;}
    }

    public DbColumn this[string name]
    {
      get
      {
        int i = IndexOfName(name);
        // A name with no match gives null rather than an exception.
        if (i < 0) return null;
        return (DbColumn)List[i];
      }

      set
      {
        // Assigning to a name with no match does nothing; it never adds a column.
        int i = IndexOfName(name);
        if (i >= 0)
          List[i] = value;
      }
    }

    public int Add(DbColumn column)
    {
      return List.Add(column);
    }

    public void Insert(int index, DbColumn column)
    {
      List.Insert(index, column);
    }

    public int IndexOf(DbColumn column)
    {
      return List.IndexOf(column);
    }

    public int IndexOfName(string name)
    {
      int Result = IndexOf(name);
      // -2 comes from the private IndexOf when the second pass matched two or more columns.
      if (Result == -2)
        throw new ArgumentException(string.Format(global::Devart.Common.Devart.Data484874.ResourceStrings.a("DbLoader_TwoColunmsExist"), name));
      return Result;
    }

    public bool Contains(DbColumn value)
    {
      return List.Contains(value);
    }

    /// <summary>
    /// Compares case-insensitively with String.Compare, not with the two-pass rule of IndexOfName,
    /// so the two can disagree.
    /// </summary>
    public bool ContainsName(string name)
    {
      for (int i = 0; i < List.Count; i++)
      {
        if (String.Compare(((DbColumn)List[i]).Name, name, true) == 0)
          return true;
      }
      return false;
    }

    public void Remove(DbColumn value)
    {
      List.Remove(value);
    }

    public void CopyTo(DbColumn[] array, int index)
    {
      List.CopyTo(array, index);
    }

    /// <summary>
    /// CollectionBase calls this before both Add and Insert, but not when the indexer replaces an
    /// item, so replaced columns are not renamed.
    /// </summary>
    protected override void OnInsert(int index, object value)
    {
      DbColumn column = (DbColumn)value;

      // This renames the caller's own column object, not a copy.
      if (ConnectionStringUtils.g(column.Name))
        column.Name = "Column" + GetIndexFreeOfColName().ToString();
    }

    private int IndexOf(string name)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      int Result = -1;
      for (int i = 0; i < List.Count; i++)
      {
        if (ConnectionStringUtils.c(name, this[i].Name, false))
        {
          Result = i;
          break;
        }
      }

      // A first-pass hit returns here, so the ambiguity check in the second pass never runs for
      // it.
      if (Result > -1) return Result;

      for (int i = 0; i < List.Count; i++)
      {
        if (ConnectionStringUtils.c(name, this[i].Name, true))
        {
          if (Result == -1)
            Result = i;
          else
          {
            Result = -2;
            break;
          }
        }
      }
    
      return Result;
    }

    /// <summary>
    /// Rescans the whole list after each bump, so name order does not matter. For example, with
    /// Column2 and Column1, i becomes 2 and then 3, and the method returns 3. The comparison is
    /// case-sensitive ==.
    /// </summary>
    private int GetIndexFreeOfColName()
    {
      int i = 1;
      bool Found;
      
      do
      {
        Found = false;
        for (int j = 0; j < List.Count; j++)
        {
          if (((DbColumn)List[j]).Name == ("Column" + i.ToString()))
          {
            Found = true;
            i++;
            break;
          }
        }
      }
      while (Found);
      
      return i;
    }
  }
}
