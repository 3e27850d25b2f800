using System.IO;
using System.Text;
using Devart.Data.MySql.Devart.Data.MySql98838;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The step that starts a load, which no file of MySqlLoader holds: it reads the table's columns when none are
  /// given, locks the table or begins the transaction, and writes the INSERT statement's head, to which WriteRow adds
  /// the rows' value lists until the buffer reaches MaxPacketSize.
  /// </summary>
  internal sealed partial class MySqlLoader
  {
    private int maxPacketSize = 65536;

    /// <summary>The size in bytes from which the buffered rows are sent as one statement.</summary>
    public int MaxPacketSize
    {
      get { return maxPacketSize; }
      set
      {
        CheckIfOpen("MaxPacketSize");
        maxPacketSize = value;
      }
    }

    public override void Open()
    {
      EnsureClosed();
      if (!IsTableInfoInitialized())
        throw new System.InvalidOperationException(ErrorMessages.GetString("DbLoader_ConnectionNotSet"));
      if (!ColumnsExist())
        DiscoverColumns();

      encodingObj = Connection.GetEncoding();
      values = new object[Columns.Count];
      commitedOrRolledBack = false;
      string schema, name;
      CollationHelper.parse_table_name(TableName, out schema, out name);
      string table = SqlStringHelper.IsNullOrEmpty(schema) ? QuoteName(name) : QuoteName(schema) + "." + QuoteName(name);
      if (PerformLockTables)
        new MySqlCommand("lock tables " + table + " write", Connection).ExecuteNonQuery();
      if (useTransaction)
        new MySqlCommand("start transaction", Connection).ExecuteNonQuery();

      StringBuilder head = new StringBuilder(delayed ? "INSERT DELAYED INTO " : "INSERT INTO ");
      head.Append(table).Append(" (");
      for (int i = 0; i < Columns.Count; i++)
        head.Append(i > 0 ? "," : "").Append(QuoteName(Columns[i].Name));
      head.Append(") VALUES ");
      data = new MemoryStream();
      byte[] headBytes = encodingObj.GetBytes(head.ToString());
      data.Write(headBytes, 0, headBytes.Length);
      valuesBeginPosition = (int)data.Position;
      packetRowsCount = 0;
      SubscribeToConnectionEvents();
      IsOpen = true;
    }
  }
}
