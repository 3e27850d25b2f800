/*
 * Bulk-loads rows into a PostgreSQL table through COPY. Values set per column with SetParamValue
 * are encoded by WriteRow, in text format (tab-separated, backslash-escaped, newline-ended) or
 * binary format (big-endian field count, then a 32-bit length and the bytes for each field), and
 * gathered in Buffer. PutBuffer sends the buffer when little room is left below cka. Under
 * protocol 3.0 each send is framed as a CopyData message ('d') whose length is patched in just
 * before sending. Finish adds the end-of-data marker, then a CopyDone ('c'). ExecuteCopy finishes
 * once, rolling back and raising the error event on failure, and Dispose calls it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Data;
using System.Resources;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

using Devart.Common;

namespace Devart.Data.PostgreSql
{
  [LocalizedDescription("DbLoader_Description")]
  [DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlLoaderSerializer, Devart.Data.PostgreSql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.PostgreSql.Design.PgSqlLoaderDesigner, Devart.Data.PostgreSql.Design")]
  internal sealed class PgSqlLoader : DbLoaderBase
  {
    internal const string DateFormat = "yyyy-MM-dd";
    internal const string TimeFormat = "HH:mm:ss";
    internal const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    internal const string CompactDateTimeFormat = "yyyyMMddHHmmss";

    private MemoryStream Buffer;
    private object[] m_Values;
    private PgSqlCommand Stmt;
    private PgSqlDataReader Reader;
    private bool FTextMode;
    private string ParamType;
    private Encoding TEncoding;

    public PgSqlLoader():this(String.Empty)
    {
    }

    public PgSqlLoader(string TableName):this(TableName, null)
    {
    }

    public PgSqlLoader(string TableName, PgSqlConnection Connection)
    {
      this.TargetTable = TableName;
      this.ActiveConnection = Connection;
    }

    /// <summary>
    /// Disposing completes any pending copy, and copy errors are swallowed so Dispose does not
    /// throw from them.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
          ExecuteCopy();
      }
      catch {}

      base.Dispose(disposing);
    }

    public PgSqlConnection ActiveConnection
    {
      get {return (PgSqlConnection)this.m();}
      set {base.a((System.Data.Common.DbConnection)value);}
    }

    public string TargetTable
    {
      get {return base.o();}
      set {base.c(value);}
    }

    private PgSqlLoaderMode FMode = PgSqlLoaderMode.Text;
    public PgSqlLoaderMode LoaderMode
    {
      get {return FMode;}
      set {FMode = value;}
    }

    private bool FAllowNullColumns;
    public bool AllowNullColumns
    {
      get {return FAllowNullColumns;}
      set {FAllowNullColumns = value;}
    }

    private bool IsCreated()
    {
      return ((Columns != null) && Columns.Count > 0);
    }

    private void Drop()
    {
      if (Columns != null)
        Columns.Clear();
    }

    public PgSqlColumnCollection Columns
    {
      get {return (PgSqlColumnCollection)this.p();}
    }

    public override void ExecuteCopy()
    {
      // One-shot flag, cleared before any work, so a later call (for example from Dispose after an
      // explicit ExecuteCopy) returns at once.
      if (!cjz)
        return;
      cjz = false;

      if ((Reader != null) && (!Reader.IsClosed))
      {
        try  
        {
          Finish();

          if (!Reader.GetResultSet().s())
            ActiveConnection.l().s().f8(true, true);
          else
            ActiveConnection.l().s().c(false);
        } 
        catch (Exception e) 
        {
          // The buffer and command are discarded before deciding whether to rethrow.
          Rollback();
          // When the connection's a(e) returns true, the error is rethrown at once and the event
          // is not raised.
          if (ActiveConnection.l().a(e)) throw;
          
          // Exception is null in the args when the failure is not a PgSqlException.
          LoaderErrorEventArgs a = new LoaderErrorEventArgs(e as PgSqlException);
          PgSqlLoaderErrorHandler handler = (PgSqlLoaderErrorHandler)Events[DbLoaderBase.cjx];

          if (handler != null)
            handler(this, a);                
          // Handled starts false, so the error is rethrown unless a handler sets it.
          if (!a.Handled) throw;
        } 
        finally 
        {
          // The reader is closed on every path, including rethrows.
          Reader.Close();
        }
      }
    }

    /// <summary>
    /// Abandons the copy: frees the buffer, values and command, and clears FDataSent, so no
    /// CopyData header stays pending.
    /// </summary>
    private void Rollback()
    {
      cjz = false;
      
      Buffer.Close();
      Buffer = null;
      m_Values = null;
      
      Stmt.Dispose();
      Stmt = null;

      FDataSent = false;
    }

    protected override DbColumnCollection CreateColumnCollection()
    {
      return new PgSqlColumnCollection();
    }

    protected override string QuoteName(string name)
    {
      return PgSqlUtils.QuoteIfNeed(name);
    }

    protected override string UnquoteName(string name)
    {
      return PgSqlUtils.UnQuoteName(name);
    }

    protected override DbColumn CreateColumn(string Name, Type dataType)
    {
      return new PgSqlNameHelper(QuoteName(Name), PgSqlUtils.TypeToPgSqlType(dataType));
    }

    /// <summary>
    /// Replaces any existing columns with the table's schema, reading metadata only (SchemaOnly
    /// with KeyInfo) through a TableDirect command.
    /// </summary>
    public override void LoadColumnSchema()
    {
      this.s();
      this.r();
      Columns.Clear();

      using (PgSqlCommand command = new PgSqlCommand())
      {
        command.CommandText = TableName2CommandText(TargetTable);
        command.CommandType = CommandType.TableDirect;
        command.a(ActiveConnection);

        PgSqlDataReader reader = command.a(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
        try
        {
        
        DataTable schema = reader.BuildSchemaTable(false);
        
        for (int i = 0; i < schema.Rows.Count; i++)
        {
          PgSqlType orakind = PgSqlTypeMap.c((int)schema.Rows[i]["ProviderType"], ActiveConnection);

          // Int and BigInt columns are skipped when schema column h starts with nextval( or
          // boolean schema column j is true, so rows carry no value for them.
          if ((orakind == PgSqlType.Int || orakind == PgSqlType.BigInt) && 
            ((schema.Rows[i][SchemaColumnNamesExtended.h] != DBNull.Value && schema.Rows[i][SchemaColumnNamesExtended.h].ToString().StartsWith("nextval(")) ||
             (schema.Rows[i][SchemaColumnNamesExtended.j] != DBNull.Value && (bool)schema.Rows[i][SchemaColumnNamesExtended.j])
            ))
            continue;

          PgSqlNameHelper column = new PgSqlNameHelper();
          
          // DataType is set before Size because PgSqlNameHelper keeps Size only for Char and
          // VarChar.
          column.DataType = orakind;
          column.Name = QuoteName((string)schema.Rows[i]["ColumnName"]);
          column.Size = (int)schema.Rows[i]["ColumnSize"];
          // Precision and scale are unboxed as short before widening to int.
          column.Precision = (short)schema.Rows[i]["NumericPrecision"];
          column.Scale = (short)schema.Rows[i]["NumericScale"];

          Columns.Add(column);
        }
        
        }
        finally
        {
          reader.Close();
        }
      }
    }

    /// <summary>
    /// Only the upper bound is checked; a negative index fails in the array access. Values stay in
    /// m_Values after WriteRow, so a column not set again is written with its previous value.
    /// </summary>
    public override void SetParamValue(int index, object Value)
    {
      this.q();

      if (index >= Columns.Count)
        throw new IndexOutOfRangeException(
          string.Concat((string)"Column with index ", 
          index, 
          (string)" does not exist."));

      m_Values[index] = Value;
    }

    public override void WriteRow()
    {
      this.q();
      // Reserves the message header first, so under protocol 3.0 the type byte and length precede
      // the row data.
      SendCopyMessageIfNotSend();

      MemoryStream FIStream = new MemoryStream();
      {
        if (FTextMode)
        {
          for (int i = 0; i < Columns.Count; i++)
          {
            string s;
            try
            {
              // A null result stands for a missing value and is written as the text NULL.
              s = PgSqlUtils.ParamValueToStr(TEncoding, Columns[i].DataType, m_Values[i], false, false);
            }
            catch (Exception)
            {
              // A value that cannot be converted abandons the whole copy, not just this row.
              Rollback();
              if ((Reader != null) && (!Reader.IsClosed))
                Reader.Close();
              throw;
            }

            if (s == null)
              s = "NULL";
            else
            {
              // Each tab, CR, LF or backslash is preceded by a backslash, and the character itself
              // is kept. For example, a value holding one tab is written as a backslash followed
              // by that tab.
              StringBuilder res = new StringBuilder();
              
              for (int L = s.Length, I = 0; I < L; I++)
              {
                switch (s[I])
                {
                  case '\r':
                    res.Append('\\');
                    res.Append('\r');
                    break;
                  
                  case '\n':
                    res.Append('\\');
                    res.Append('\n');
                    break;
                  
                  case '\t':
                    res.Append('\\');
                    res.Append('\t');
                    break;

                  case '\\':
                    res.Append('\\');
                    res.Append('\\');
                    break;
                  default:
                    
                    res.Append(s[I]);
                    break;
                }
              }
              s = res.ToString();
            }

            byte[] buf;
            if(ActiveConnection.ac())
              buf = Encoding.UTF8.GetBytes(s);
            else
              buf = EncodingHelper.DefaultEncoding.GetBytes(s);
              
            FIStream.Write(buf, 0, buf.Length);

            // Tabs go between fields, not after the last one; the newline at 867 ends the row.
            if (i != Columns.Count-1)
              FIStream.WriteByte((byte)9);
          }

          FIStream.WriteByte((byte)10);
        }
        else
        {
          // ReverseBytes turns BitConverter's bytes into big-endian order on little-endian hosts:
          // 3 columns give 03 00, sent as 00 03.
          FIStream.Write(ReverseBytes(BitConverter.GetBytes((Int16)Columns.Count)), 0, 2);
          for (int i = 0; i < Columns.Count; i++)
          {
            if (Columns[i] != null)
            {
              byte[] s;
              try
              {
                s = PgSqlUtils.ParamValueToBytes(ParamType, TEncoding, Columns[i].DataType, m_Values[i], 0, ActiveConnection.l().x());
              }
              catch (Exception)
              {
                Rollback();
                if ((Reader != null) && (!Reader.IsClosed))
                  Reader.Close();
                throw;
              }

              // A length of -1 marks a null field. A 5-byte value is written as 00 00 00 05
              // followed by its 5 bytes.
              if (s == null)
                FIStream.Write(ReverseBytes(BitConverter.GetBytes(-1)), 0, 4);
              else
              {
                FIStream.Write(ReverseBytes(BitConverter.GetBytes(s.Length)), 0, 4);
                FIStream.Write(s, 0, s.Length);
              }
            }
            else
              FIStream.Write(ReverseBytes(BitConverter.GetBytes(-1)), 0, 4);
          }
        }

        // GetBuffer returns the whole backing array, which can be longer than the data, so only
        // Length bytes are copied.
        Buffer.Write(FIStream.GetBuffer(), 0, (int)FIStream.Length);
        // Checked after the row is already in Buffer. With cka 1000, a 100-byte row and Position
        // 950, only 50 bytes of room remain, which is less than 100, so the buffer is sent.
        if(FIStream.Length > cka - Buffer.Position)
          PutBuffer();
      }
    }

    /// <summary>
    /// True while a CopyData header (or, before 3.0, a started block) sits in Buffer unsent.
    /// </summary>
    bool FDataSent = false;

    private void SendCopyMessageIfNotSend()
    {
      if(!FDataSent)
      {
        if(ActiveConnection.ae() == ProtocolVersion.Ver30)
        {
          Buffer.WriteByte((byte)100); // MessageType
          // Four bytes are left as a placeholder for the length, which PutBuffer fills in.
          Buffer.Position += 4; // MessageSize
        }

        FDataSent = true;
      }
    }

    private void PutBuffer()
    {
      if(!FDataSent)
        return;

      if(ActiveConnection.ae() == ProtocolVersion.Ver30)
      {
        // The length counts itself and the data but not the type byte: with 1 + 4 + 20 bytes
        // buffered it is 24, written big-endian at offset 1.
        byte[] len = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)Buffer.Length - 1));
        long pos = Buffer.Position;

        Buffer.Position = 1;
        Buffer.Write(len, 0, 4);
        Buffer.Position = pos;
      }
      Stmt.o().l().v().b(Buffer.ToArray());
      Stmt.o().l().v().h();

      // Emptying Buffer and clearing FDataSent makes the next row start a fresh message.
      Buffer.Position = 0;
      Buffer.SetLength(0);

      FDataSent = false;
    }

    private void Finish()
    {
      // Ensures a header even if nothing was written since the last send.
      SendCopyMessageIfNotSend();

      // Text format ends with a backslash, a period and a newline; binary format ends with a field
      // count of -1.
      if (FTextMode)
      {
        Buffer.WriteByte(92);
        Buffer.WriteByte(46);
        Buffer.WriteByte(10);
      }
      else
      {
        Buffer.Write(ReverseBytes(BitConverter.GetBytes((Int16)(-1))), 0, 2);
      }
      PutBuffer();

      // CopyDone is the type byte plus a length of 4, which covers only the length field. It is
      // sent after the data, and only under protocol 3.0.
      if(ActiveConnection.ae() == ProtocolVersion.Ver30)
      {
        Buffer.WriteByte((byte)99);
        byte[] len = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(4));
        Buffer.Write(len, 0, 4);
      }

      Stmt.o().l().v().b(Buffer.ToArray());
      Stmt.o().l().v().h();

      Buffer.Position = 0;
      Buffer.SetLength(0);
    }

    /// <summary>
    /// Reverses the array in place and returns that same array: {1,2,3,4} becomes {4,3,2,1}.
    /// </summary>
    private byte[] ReverseBytes(byte[] buf)
    {
      for(int i = buf.Length, j = 0; j < i / 2; j++)
      {
        byte tmp = buf[j];
        buf[j] = buf[i - j - 1];
        buf[i - j - 1] = tmp;
      }
      return buf;
    }

    /// <summary>
    /// Quotes the schema and the table separately; only the first two dot-separated parts are used,
    /// so "a.b.c" gives a and b.
    /// </summary>
    private string TableName2CommandText(string aTableName)
    {
      string[] s = aTableName.Split('.');
      if (s.Length > 1)
        return PgSqlUtils.QuoteIfNeed(s[0]) + "." + PgSqlUtils.QuoteIfNeed(s[1]);
      else 
        return PgSqlUtils.QuoteIfNeed(aTableName);
    }

    public void AddErrorHandler(PgSqlLoaderErrorHandler value)
    {
      Events.AddHandler(DbLoaderBase.cjx, value);
    }

    public void RemoveErrorHandler(PgSqlLoaderErrorHandler value)
    {
      Events.RemoveHandler(DbLoaderBase.cjx, value);
    }
  }

  /// <summary>
  /// Error details for the loader's error event; Handled starts false, and ExecuteCopy rethrows
  /// unless a handler sets it.
  /// </summary>
  internal class LoaderErrorEventArgs : EventArgs
  {
    private bool FRaiseException;
    private PgSqlException FError;

    internal LoaderErrorEventArgs(PgSqlException error)
    {
      FError = error;
    }

    public PgSqlException Exception
    {
      get {return FError;}
    }

    public bool Handled
    {
      get {return FRaiseException;}
      set {FRaiseException = value;}
    }
  }

  /// <summary>
  /// Lets design-time serialization describe a PgSqlNameHelper as a constructor call taking name,
  /// type and size, with 0 for the last two arguments, so precision and scale are not carried. When
  /// no matching constructor is found, the base conversion is used.
  /// </summary>
  internal class PgSqlColumnConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
        return true;

      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
      // A null destination type throws ArgumentException instead of reaching the base converter.
      if (destinationType == null)
        throw new ArgumentException("Invalid destination type");

      if ((destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) && (value is PgSqlNameHelper))
      {
        PgSqlNameHelper x = (PgSqlNameHelper)value;

        ConstructorInfo StringIntConstructor = typeof(PgSqlNameHelper).GetConstructor(new Type[] {
          typeof(string), typeof(PgSqlType), typeof(int), typeof(byte), typeof(byte)});

        if (StringIntConstructor != null)
          return new System.ComponentModel.Design.Serialization.InstanceDescriptor(
            StringIntConstructor, new object[] {x.Name, x.DataType, x.Size, (byte)0, (byte)0});
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
