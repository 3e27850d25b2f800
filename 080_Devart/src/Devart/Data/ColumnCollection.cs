/*
 * Holds loader columns and exposes each item as a TypedColumn. AddColumn builds one from a name,
 * DbType, size, precision and scale.
 */
using System.Data;

using Devart.Common;


namespace Devart.Data
{
  [System.ComponentModel.ListBindable(false)]
  internal class ColumnCollection : ColumnCollectionBase
  {
    #region Properies

    /// <summary>
    /// Both getters cast the item, so an item that is not a TypedColumn raises
    /// InvalidCastException.
    /// </summary>
    new public TypedColumn this[int index]
    {
      get { return (TypedColumn)GetItem(index); }
      set { base[index] = value; }
    }

    new public TypedColumn this[string name]
    {
      get { return (TypedColumn)GetItem(name); }
      set { base[name] = value; }
    }

    #endregion Properies

    public int AddColumn(string name, DbType dbType, int size, int precision, int scale)
    {
      TypedColumn column = new TypedColumn(name, dbType, size, precision, scale);
      return Add(column);
    }
  }
}
