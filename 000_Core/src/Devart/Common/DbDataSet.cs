using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Common
{
  /// <summary>
  /// A provider's data set component (SQLiteDataSet derives from it): it makes its tables as the
  /// provider's self-filling tables (CreateTable) and hands them its connection.
  /// </summary>
  internal abstract class DbDataSet : DataSet
  {
    private DbConnection connection;

    protected DbDataSet()
    {
    }

    protected DbDataSet(SerializationInfo info, StreamingContext context, bool constructSchema)
      : base(info, context, constructSchema)
    {
    }

    /// <summary>A new table of the provider's kind.</summary>
    public abstract DbDataTable CreateTable();

    /// <summary>
    /// Follows a binding path of list accessors from position index on: with no table the accessor
    /// names a table of this set, after that each accessor names a child relation of the table
    /// reached so far. Answers the last provider table reached (null when the first accessor leads
    /// to none) and, in lastIndex, the position of the accessor that reached it.
    /// </summary>
    internal DbDataTable a(DbDataTable table, PropertyDescriptor[] listAccessors, int index, out int lastIndex)
    {
      lastIndex = -1;
      if (listAccessors == null || index >= listAccessors.Length || listAccessors[index] == null)
        return null;
      string name = listAccessors[index].Name;
      DbDataTable next;
      if (table == null)
        next = Tables.Contains(name) ? Tables[name] as DbDataTable : null;
      else
      {
        DataRelation relation = table.ChildRelations.Contains(name) ? table.ChildRelations[name] : null;
        next = relation != null ? relation.ChildTable as DbDataTable : null;
      }
      if (next == null)
        return null;
      lastIndex = index;
      int deeper;
      DbDataTable child = a(next, listAccessors, index + 1, out deeper);
      if (child == null)
        return next;
      lastIndex = deeper;
      return child;
    }

    /// <summary>The connection the tables of this set use when they have none of their own.</summary>
    protected DbConnection BaseConnection
    {
      get { return connection; }
      set
      {
        connection = value;
        foreach (DataTable table in Tables)
        {
          DbDataTable dbTable = table as DbDataTable;
          if (dbTable != null && dbTable.GetConnection() == null)
            dbTable.SetConnection(value);
        }
      }
    }
  }
}
