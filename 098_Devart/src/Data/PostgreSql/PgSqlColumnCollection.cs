/*
 * Narrows the shared column collection to PostgreSQL columns: the indexers cast to
 * PgSqlNameHelper, and AddColumn builds a column from its parts and appends it. Lookup, renaming
 * and the ambiguity rule come from DbColumnCollection.
 */
namespace Devart.Data.PostgreSql
{
  using System;
  using System.Resources;
  using System.Reflection;
  using System.ComponentModel;

  [ListBindable(false)]
  internal class PgSqlColumnCollection : Devart.Common.DbColumnCollection
  {
    public new PgSqlNameHelper this[int index]
    {
      // The cast throws if a plain DbColumn was stored through the base Add; a name with no match
      // still gives null.
      get {return (PgSqlNameHelper)base[index];}
      set {base[index] = (Devart.Common.DbColumn)value;}
    }

    public new PgSqlNameHelper this[string name]
    {
      get {return (PgSqlNameHelper)base[name];}
      set {base[name] = (Devart.Common.DbColumn)value;}
    }

    public int AddColumn(string Name, PgSqlType Type, int Size, int Precision, int Scale)
    {
      PgSqlNameHelper column = new PgSqlNameHelper(Name, Type, Size, Precision, Scale);
      return this.Add(column);
    }
  }
}
