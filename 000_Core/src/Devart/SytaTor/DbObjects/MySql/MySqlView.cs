using System.Collections.Generic;
using System.Data;
using Devart.Shell;

namespace Devart.SytaTor.DbObjects.MySql
{
  /// <summary>A view of a MySQL database and its columns (information_schema.COLUMNS), as the query builder's FROM items read them.</summary>
  public class MySqlView : MySqlDbObject, IDbColumnsContainer
  {
    public MySqlView(string name, string database, IDataConnectionSupport connectionSupport)
      : this("View", name, database, connectionSupport)
    {
    }

    protected MySqlView(string objectType, string name, string database, IDataConnectionSupport connectionSupport)
      : base(objectType, name, database, connectionSupport)
    {
      Columns = new List<IDbColumn>();
    }

    public IList<IDbColumn> Columns { get; private set; }

    /// <summary>Reads the columns in their order, once until forced.</summary>
    public override bool Describe(bool force, IOptionGroup options = null)
    {
      if (ObjectState == DbObjectState.Unchanged && !force)
        return true;
      Columns.Clear();
      QueryHelper.ExecuteReader(ConnectionSupport,
        "SELECT COLUMN_NAME, DATA_TYPE, COLUMN_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @p0 AND TABLE_NAME = @p1 ORDER BY ORDINAL_POSITION",
        new object[] { Owner, Name }, ReadColumns, null);
      ObjectState = DbObjectState.Unchanged;
      return true;
    }

    private void ReadColumns(IDataReader reader)
    {
      while (reader.Read())
        Columns.Add(new MySqlColumn(reader.GetString(0), new MySqlColumnType(reader.GetString(1), reader.GetString(2)), this));
    }
  }
}
