using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>The designer toolbox item that puts a MySqlDataSet on a form (as 080's SQLiteDataSetProvider does for SQLite).</summary>
  [Serializable]
  [ToolboxItemFilter("Devart.Data.MySql.MySqlDataSet", ToolboxItemFilterType.Allow)]
  internal class MySqlDataSetToolboxItem : DbDataSetToolboxItem
  {
    public MySqlDataSetToolboxItem()
      : base(typeof(MySqlDataSet))
    {
    }

    private MySqlDataSetToolboxItem(SerializationInfo info, StreamingContext context)
    {
      Deserialize(info, context);
    }

    protected override string BaseToolboxItemName { get { return "MySQL"; } }
    protected override string BaseToolboxItemWebName { get { return "obleZa for MySQL"; } }
    protected override string BaseToolboxItemBaseKey { get { return @"Software\Devart\obleZa\MySQL"; } }

    protected override System.Data.DataSet GetInstance()
    {
      return new MySqlDataSet();
    }
  }
}
