namespace Devart.Data.Oracle
{
  /// <summary>
  /// The call that fetches more rows of an open cursor (OracleStatement.ExecuteBatch sends it with
  /// option 5, the fetch function, and reads the rows through its execute call), which no file held:
  /// a function call with the cursor and the number of rows.
  /// </summary>
  internal class DocumentHost : b1
  {
    private readonly short cursor;
    private readonly int rows;

    public DocumentHost(short cursor, int rows, ConnectionContext context) : base(context)
    {
      this.cursor = cursor;
      this.rows = rows;
    }

    public void SetOption(int function)
    {
      a(function);
    }

    public override void Write()
    {
      base.Write();
      PacketWriter.b((int)cursor);
      PacketWriter.b(rows);
    }
  }
}
