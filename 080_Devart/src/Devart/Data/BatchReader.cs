/*
 * Runs a command once per row of parameter values and exposes the output of those runs as one
 * record reader. Each NextResult call asks the shared parameter collection to load its next row.
 * It then executes the core reader with those values in buffered mode and makes the resulting
 * reader current. Every typed getter forwards to that current reader, so getters only have a
 * reader to read once NextResult has returned true. Dispose releases both the core reader and the
 * last current reader.
 */
using System;

namespace Devart.Data
{
  internal class BatchReader : RecordReaderBase
  {
    private IDataCommand command;
    private ISchemaProvider schemaProvider;
    private IDataReaderCore coreReader;
    private IReadOnlyParameterCollection parameters;
    /// <summary>
    /// Reader produced by the most recent execution; NextResult disposes it before replacing it.
    /// </summary>
    private IDataRecordReader currentReader;
    /// <summary>
    /// Set once the parameter rows run out; nothing in this class clears it again.
    /// </summary>
    private bool finished;

    internal BatchReader(IDataCommand command, ISchemaProvider schemaProvider, ColumnInfoCollection columns, IDataReaderCore coreReader, IReadOnlyParameterCollection parameters, int fieldCount = 0)
      : base(columns, fieldCount)
    {
      this.command = command;
      this.schemaProvider = schemaProvider;
      this.parameters = parameters;
      this.coreReader = coreReader;
    }

    protected override void DisposeCore(bool disposing)
    {
      if (disposing)
      {
        this.command = (IDataCommand) null;
        if (this.coreReader != null)
          this.coreReader.Dispose();
        if (this.currentReader != null)
          this.currentReader.Dispose();
        this.coreReader = (IDataReaderCore) null;
        this.currentReader = (IDataRecordReader) null;
      }
      base.DisposeCore(disposing);
    }

    public override bool HasRows
    {
      get
      {
        return this.finished;
      }
    }

    public override bool IsClosed
    {
      get
      {
        return !this.finished;
      }
    }

    /// <summary>
    /// Loops so that executions whose reader reports no result are skipped. With three parameter
    /// rows where the second yields nothing, the first call returns true for row one. The second
    /// call disposes that reader, runs row two, finds no result and runs row three straight away.
    /// Returns false once IsReadOnly reports no further row.
    /// </summary>
    public override bool NextResult()
    {
      do
      {
        if (this.currentReader != null)
          this.currentReader.Dispose();
        // IsReadOnly on the parameter collection advances to the next source row and copies its
        // values in, so this call both tests for the next parameter set and loads it.
        if (!this.parameters.IsReadOnly())
        {
          this.finished = true;
          return false;
        }
        this.currentReader = this.coreReader.Read(this.parameters, FetchMode.Buffered);
      }
      while (!this.currentReader.NextResult());
      return true;
    }

    /// <summary>
    /// Each getter reads the same column index from the current execution's reader, with no
    /// remapping.
    /// </summary>
    public override bool GetBoolean(int i)
    {
      return this.currentReader.GetBoolean(i);
    }

    public override DateTime GetDateTime(int i)
    {
      return this.currentReader.GetDateTime(i);
    }

    public override byte GetByte(int i)
    {
      return this.currentReader.GetByte(i);
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      return this.currentReader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
    }

    public override char GetChar(int i)
    {
      return this.currentReader.GetChar(i);
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      return this.currentReader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
    }

    public override Decimal GetDecimal(int i)
    {
      return this.currentReader.GetDecimal(i);
    }

    public override double GetDouble(int i)
    {
      return this.currentReader.GetDouble(i);
    }

    public override float GetFloat(int i)
    {
      return this.currentReader.GetFloat(i);
    }

    public override Guid GetGuid(int i)
    {
      return this.currentReader.GetGuid(i);
    }

    public override Int16 GetInt16(int i)
    {
      return this.currentReader.GetInt16(i);
    }

    public override int GetInt32(int i)
    {
      return this.currentReader.GetInt32(i);
    }

    public override long GetInt64(int i)
    {
      return this.currentReader.GetInt64(i);
    }

    public override string GetString(int i)
    {
      return this.currentReader.GetString(i);
    }

    public override object GetValue(int i)
    {
      return this.currentReader.GetValue(i);
    }

    public override bool IsDBNull(int i)
    {
      return this.currentReader.IsDBNull(i);
    }
  }
}
