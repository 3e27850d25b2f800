using System.IO;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The loader's start, which no file held (WriteRow asks a started load, Load ends it): the columns read from the
  /// table when none are given, the table emptied when Truncate is set, then COPY ... FROM STDIN opened in the
  /// loader's mode: text with the literal NULL that WriteRow writes for a null, or binary after the format's header.
  /// </summary>
  internal sealed partial class PgSqlLoader
  {
    static readonly byte[] BinaryHeader = { 80, 71, 67, 79, 80, 89, 10, 255, 13, 10, 0, 0, 0, 0, 0, 0, 0, 0, 0 };

    public void Open()
    {
      CheckConnection();
      CheckTableName();
      if (!HasColumns())
        FillColumnsFromSchema();
      string table = QuoteTableName(TableName());
      if (truncate)
        using (PgSqlCommand empty = new PgSqlCommand("TRUNCATE TABLE " + table, Connection()))
          empty.ExecuteNonQuery();
      string[] names = new string[Columns().Count];
      for (int i = 0; i < names.Length; i++)
        names[i] = Columns().Item(i).ParameterName;
      textMode = mode == PgSqlLoaderMode.Text;
      encoding = Connection().GetInternalConnection().Session.GetEncoding();
      dateStyle = Connection().InternalConnection.NormalizedVersion;
      command = new PgSqlCommand("COPY " + table + " (" + string.Join(", ", names) + ") FROM STDIN" + (textMode ? " NULL 'NULL'" : " BINARY"), Connection());
      reader = command.ExecuteDataReader();
      buffer = new MemoryStream();
      values = new object[names.Length];
      loading = true;
      if (!textMode)
      {
        BeginCopyData();
        buffer.Write(BinaryHeader, 0, BinaryHeader.Length);
      }
    }
  }
}
