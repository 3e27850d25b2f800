using System;
using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A statement's execute call (OracleStatement's round trip), which no file held; written from its
  /// callers in 097 (OracleStatement, and ProcedureRequest, the one-call form 94, which writes its own
  /// header). Write sends the call, its header (WriteHeader: the cursor dpx, the SQL text dpz when
  /// mode bit 1 asks to parse, the iterations dqd and the counts of defines and binds), the defines'
  /// and binds' descriptions (ParameterDescribeMessage) and a row (7) of bind values for each
  /// iteration, each value from the bind's slot in the values table (a null indicator or no value
  /// sends none). Read takes the reply up to its status (4, ExecuteResponse: the row count, the
  /// error, the warning, the row address) or the end of the call (9): the return parameters (8: the
  /// cursor id), the select list's description (16, as BindRequest reads one), the bind directions
  /// (11), row headers (6), the columns a row repeats (21) and the rows (7), whose values go to the
  /// defines' slots (or the output binds' when no define is given) as bytes, with their indicator
  /// (-1 for null) and length. x counts the rows read, y is the batch position.
  /// </summary>
  internal class ExecuteRequestBase : b1
  {
    private const uint ParseMode = 0x1;
    private const uint BindMode = 0x8;
    private const uint DefineMode = 0x10;
    private const uint NotPlSqlMode = 0x8000;
    private const int NoData = 1403;
    private const int CompileWarning = 24344;

    protected short dpx;
    protected byte[] dpz;
    protected LexemKind dqa;
    protected uint dqd;
    protected ColumnInfo2[] dqi;
    protected int x;
    protected int y;

    private readonly bool isReturning;
    private uint mode;
    private ColumnInfo2[] binds;
    private int[] sqlParams;
    private byte[] bindIndicators;
    private Hashtable bindValues;
    private byte[] defineIndicators;
    private Hashtable defineValues;
    private bool defaultBuffers;
    private bool directPathLend;
    private int queryBufferSize;
    private int partCount;
    private int rowCount;
    private short status;
    private int warning;
    private ushort function;
    private RawStringDecoder.ColumnType rowAddress;
    private byte[] rowAddressBytes;
    private byte[] repeated;
    private bool atEnd;

    public ExecuteRequestBase(short cursor, LexemKind kind, bool isReturning, uint mode, byte[] sql, ColumnInfo2[] binds, int[] sqlParams,
      byte[] bindIndicators, Hashtable bindValues, ColumnInfo2[] defines, byte[] defineIndicators, Hashtable defineValues,
      bool defaultBuffers, int queryBufferSize, ConnectionContext context)
      : base(context)
    {
      a(NetProtocol.TnsOpCode71);
      dpx = cursor;
      dqa = kind;
      this.isReturning = isReturning;
      this.mode = mode;
      dpz = sql;
      this.binds = binds;
      this.sqlParams = sqlParams;
      this.bindIndicators = bindIndicators;
      this.bindValues = bindValues;
      dqi = defines;
      this.defineIndicators = defineIndicators;
      this.defineValues = defineValues;
      this.defaultBuffers = defaultBuffers;
      this.queryBufferSize = queryBufferSize;
      dqd = 1;
    }

    /// <summary>The binds that are sent: those sqlParams names, else all.</summary>
    private ColumnInfo2[] SentBinds()
    {
      if (binds == null || sqlParams == null)
        return binds;
      ColumnInfo2[] sent = new ColumnInfo2[sqlParams.Length];
      for (int i = 0; i < sent.Length; i++)
        sent[i] = binds[sqlParams[i]];
      return sent;
    }

    private bool IsPlSql
    {
      get { return dqa == LexemKind.Begin || dqa == LexemKind.Block; }
    }

    public override void Write()
    {
      ColumnInfo2[] sent = SentBinds();
      ushort bindCount = (ushort)(sent == null ? 0 : sent.Length);
      ushort defineCount = (ushort)(dqi == null || defaultBuffers || defineValues == null ? 0 : dqi.Length);
      uint options = mode;
      if (bindCount > 0)
        options |= BindMode;
      if (defineCount > 0)
        options |= DefineMode;
      if (!IsPlSql)
        options |= NotPlSqlMode;
      if (dpz == null || dpz.Length == 0)
        options &= ~ParseMode;
      base.Write();
      WriteHeader(options, defineCount, bindCount);
      for (int i = 0; i < defineCount; i++)
        new ParameterDescribeMessage(dqm, dqi[i], false, 0).Write();
      for (int i = 0; i < bindCount; i++)
        new ParameterDescribeMessage(dqm, sent[i], true, 0).Write();
      if (bindCount == 0)
        return;
      for (int row = 0; row < Math.Max(1, (int)dqd); row++)
      {
        PacketWriter.a((byte)7);
        for (int i = 0; i < bindCount; i++)
          WriteValue(sent[i], row + y);
      }
    }

    /// <summary>One bind's value of a row, as a byte string (none when null).</summary>
    private void WriteValue(ColumnInfo2 bind, int row)
    {
      int slot = bind.IndicatorOffset + row * bind.IndSize;
      bool isNull = bindIndicators != null && slot >= 0 && slot + 1 < bindIndicators.Length && BitConverter.ToInt16(bindIndicators, slot) == -1;
      object value = isNull || bindValues == null ? null : bindValues[slot];
      byte[] data = value as byte[];
      if (data == null && value is string)
        data = dqm.GetEncoding().GetBytes((string)value);
      else if (data == null && value != null && !(value is DBNull))
        data = OracleBinaryConverter.SerializeValue(value, bind.DataType, bind.CharsetForm == 2, null);
      if (data == null || data.Length == 0)
        PacketWriter.a((byte)0);
      else
        PacketWriter.WriteSegment(data, 0, data.Length);
    }

    /// <summary>The call's header before the descriptions; the one-call form writes its own.</summary>
    protected virtual void WriteHeader(uint A_0, ushort A_1, ushort A_2)
    {
      PacketWriter.a(A_0);
      PacketWriter.b((int)dpx);
      if (dpz == null || dpz.Length == 0)
      {
        PacketWriter.b();
        PacketWriter.b(0);
      }
      else
      {
        PacketWriter.a();
        PacketWriter.b(dpz.Length);
      }
      PacketWriter.a();
      PacketWriter.a(13u);
      PacketWriter.b();
      PacketWriter.b();
      PacketWriter.a(0u);
      PacketWriter.a(0u);
      PacketWriter.a(32760u);
      if (A_2 > 0)
        PacketWriter.a();
      else
        PacketWriter.b();
      PacketWriter.b((int)A_2);
      PacketWriter.c(5);
      if (A_1 > 0)
        PacketWriter.a();
      else
        PacketWriter.b();
      PacketWriter.b((int)A_1);
      PacketWriter.b(dpz);
      PacketWriter.b((A_0 & ParseMode) == 0 ? 0 : 1);
      PacketWriter.b((int)dqd);
      PacketWriter.c(5);
      PacketWriter.a(0u);
      PacketWriter.a(0u);
      PacketWriter.a(0u);
      PacketWriter.a(0u);
      PacketWriter.a(0u);
      PacketWriter.a(0u);
    }

    public override void Read()
    {
      int rowsBefore = x;
      atEnd = false;
      repeated = null;
      while (true)
      {
        switch (PacketReader.m())
        {
          case 4:
            ReadStatus(rowsBefore);
            return;
          case 8:
            PacketReader.a();
            ReadReturnParameters();
            break;
          case 16:
            {
              PacketReader.a();
              PacketReader.e();
              BindRequest describer = new BindRequest(dpx, null, dqm);
              describer.ReadParameters(true);
              dqi = describer.Parameters();
              break;
            }
          case 11:
            PacketReader.a();
            ReadDirections();
            break;
          case 6:
            PacketReader.a();
            ReadRowHeader();
            break;
          case 21:
            {
              PacketReader.a();
              PacketReader.c();
              int columns = dqi == null ? 0 : dqi.Length;
              repeated = PacketReader.ReadBytes((columns + 7) / 8);
              break;
            }
          case 7:
            PacketReader.a();
            ReadRow();
            break;
          case 15:
            new InfoMessage(dqm).Read();
            break;
          case 9:
            PacketReader.a();
            return;
          default:
            NetProtocol.ThrowUnknownError(1);
            break;
        }
      }
    }

    private void ReadStatus(int rowsBefore)
    {
      ExecuteResponse response = new ExecuteResponse(dqm, false);
      try
      {
        response.Read();
      }
      finally
      {
        status = (short)response.ErrorCode();
        warning = response.ErrorCode() == CompileWarning ? CompileWarning : 0;
        atEnd = response.ErrorCode() == NoData;
        function = response.Flags();
        rowAddress = response.ColumnType();
        rowAddressBytes = response.Cursor();
        rowCount = dqa == LexemKind.Select && dqi != null ? x - rowsBefore : response.RowCount();
      }
    }

    /// <summary>The return parameters: their third is the cursor the server opened.</summary>
    private void ReadReturnParameters()
    {
      int count = PacketReader.c();
      for (int i = 0; i < count; i++)
      {
        uint value = PacketReader.e();
        if (i == 2 && value != 0)
          dpx = (short)value;
      }
      int length = PacketReader.c();
      if (length > 0)
        PacketReader.Skip(length);
      if (dqm.t() >= 7)
      {
        int pairs = PacketReader.c();
        for (int i = 0; i < pairs; i++)
        {
          PacketReader.ReadCountedBytes();
          PacketReader.ReadCountedBytes();
          PacketReader.c();
        }
        length = PacketReader.c();
        if (length > 0)
          PacketReader.Skip(length);
      }
    }

    private void ReadRowHeader()
    {
      PacketReader.a();
      PacketReader.c();
      PacketReader.e();
      PacketReader.e();
      PacketReader.c();
      if (PacketReader.e() > 0)
      {
        PacketReader.a();
        repeated = PacketReader.ReadLengthBytes();
      }
      if (PacketReader.e() > 0)
        PacketReader.ReadLengthBytes();
    }

    /// <summary>The direction of each bind (32 in, 16 out, 48 both), which says which of them come back in a row.</summary>
    private void ReadDirections()
    {
      ReadRowHeader();
      ColumnInfo2[] sent = SentBinds();
      for (int i = 0; sent != null && i < sent.Length; i++)
      {
        byte direction = PacketReader.a();
        int index = sqlParams == null ? i : sqlParams[i];
        binds[index].Direction = direction;
      }
    }

    private void ReadRow()
    {
      if (dqi != null && defineValues != null)
      {
        for (int i = 0; i < dqi.Length; i++)
        {
          bool again = repeated != null && i / 8 < repeated.Length && (repeated[i / 8] & (1 << (i % 8))) == 0;
          int slot = dqi[i].IndicatorOffset + x * dqi[i].IndSize;
          object value = again && x > 0 ? defineValues[slot - dqi[i].IndSize] : PacketReader.ReadLengthBytes();
          Store(dqi[i], x, value, defineIndicators, defineValues);
        }
        x++;
        repeated = null;
        return;
      }
      ColumnInfo2[] sent = SentBinds();
      for (int i = 0; sent != null && i < sent.Length; i++)
      {
        if (sent[i].Direction == 32)
          continue;
        Store(sent[i], y, PacketReader.ReadLengthBytes(), bindIndicators, bindValues);
      }
      x++;
    }

    private static void Store(ColumnInfo2 column, int row, object value, byte[] indicators, Hashtable values)
    {
      int slot = column.IndicatorOffset + row * column.IndSize;
      byte[] data = value as byte[];
      values[slot] = data;
      if (indicators == null)
        return;
      if (slot >= 0 && slot + 1 < indicators.Length)
        Array.Copy(BitConverter.GetBytes((short)(data == null ? -1 : 0)), 0, indicators, slot, 2);
      int lengthSlot = column.LengthOffset + row * column.LengthSize;
      if (column.LengthOffset >= 0 && lengthSlot + 1 < indicators.Length)
        Array.Copy(BitConverter.GetBytes((ushort)(data == null ? 0 : data.Length)), 0, indicators, lengthSlot, 2);
    }

    public virtual void Reset()
    {
      x = 0;
      y = 0;
      atEnd = false;
      repeated = null;
      dqm.Data().Reset();
    }

    public virtual bool IsProcedure()
    {
      return false;
    }

    public ColumnInfo2[] Params() { return dqi; }

    public void SetSQL(byte[] sql) { dpz = sql; }

    public void SetParams(ColumnInfo2[] value) { binds = value; }

    public void SetParamsType(byte[] value) { bindIndicators = value; }

    public void SetParamsObj(Hashtable value) { bindValues = value; }

    public void SetOutParamsType(byte[] value) { defineIndicators = value; }

    public void SetOutParamsObj(Hashtable value) { defineValues = value; }

    public void SetOutDescriptors(ColumnInfo2[] value) { dqi = value; }

    public void SetMode(uint value) { mode = value; }

    public void SetIters(uint value) { dqd = value; }

    public void SetPosition(int value) { x = value; }

    public void SetBatchPosition(int value) { y = value; }

    public void SetDefaultBuff(bool value) { defaultBuffers = value; }

    public void SetDPLend(bool value) { directPathLend = value; }

    public void SetPartCount(int value) { partCount = value; }

    public RawStringDecoder.ColumnType GetFuncKeys() { return rowAddress; }

    public byte[] GetHandleKeys() { return rowAddressBytes; }

    public int GetRowCount() { return rowCount; }

    public short GetStatus() { return status; }

    public int GetWarning() { return warning; }

    public bool IsAtEOF() { return atEnd; }

    public short GetCursorID() { return dpx; }

    public ushort GetFun() { return function; }

    public int GetPosition() { return x; }

    public int GetBatchPosition() { return y; }
  }
}
