/*
 * Reads the rows of a MySQL text or binary result from the session's packet stream in one of three
 * ways. BufferRows stores every row packet in a list up front, and MoveNext then parses them one
 * by one. Without that list, MoveNext pulls one row packet per call. In read-only mode a row is
 * instead streamed through a ByteCharBuffer of BufferSize bytes, and columns are decoded on
 * demand. ParseRow fills the inherited offsets and lengths arrays for the base accessors. The
 * streaming accessors share currentColumn, columnLength, columnOffset, packetRemaining and
 * hasMorePackets, so columns, and bytes within a column, must be read in ascending order.
 */
using System;
using System.Collections;
using System.Data;
using Devart.Common;

namespace Devart.Data.MySql
{
  internal class BufferedDataReader : ResultSetBaseType
  {
    /// <summary>
    /// Number of columns per row; ParseRow walks exactly this many entries of offsets and lengths.
    /// </summary>
    int fieldCount;
    readonly bool isBinaryRow;
    ArrayList rows;
    int currentRow;
    /// <summary>
    /// Incremented by ReadNextRow for each data packet it returns; RowCount reports it when no row
    /// list exists.
    /// </summary>
    int fetchedRowCount;// used for saving rows count in directU..
    PacketStream packetStream;
    /// <summary>
    /// Created on the first streamed row in ReadNextRow, using the session's encoding for
    /// GetChars2.
    /// </summary>
    private ByteCharBuffer readBuffer;
    /// <summary>
    /// Bytes of the current wire packet not yet consumed from packetStream; it reaches 0 at each
    /// packet boundary.
    /// </summary>
    private int packetRemaining;
    private int currentColumn = 0;
    private const int BufferSize = 8192;
    /// <summary>
    /// When this many or fewer unread bytes remain, FillBuffer is called before decoding a length
    /// prefix, which occupies one to nine bytes.
    /// </summary>
    private const int MinBufferedBytes = 8;
    /// <summary>
    /// -2 means the current column's length prefix has not been read yet, and -1 means NULL. Any
    /// other value is the count of the column's bytes not yet consumed, which GetBytes and
    /// GetChars2 decrease.
    /// </summary>
    private long columnLength = -2;
    /// <summary>
    /// Position already consumed within the current column; it rejects backward reads and sizes the
    /// forward skip.
    /// </summary>
    private long columnOffset = 0;
    /// <summary>
    /// True while the packet being read had the maximum length 0xFFFFFF, meaning the row continues
    /// in a further packet.
    /// </summary>
    private bool hasMorePackets;
    private bool isReadOnly;
    /// <summary>
    /// Reset per column; makes the 4-byte geometry prefix be dropped only once per value.
    /// </summary>
    private bool geometryHeaderSkipped;
    private const int InitialCapacity = 32;

    /// <summary>
    /// The binary flag selects the binary-protocol layout in ParseRow; offsets and lengths hold one
    /// entry per column.
    /// </summary>
    public BufferedDataReader(ProtocolSession protocolSession, ColumnMetadata[] fields, int count, bool binary)
      : base(fields, protocolSession)
    {
      fieldCount = count;
      isBinaryRow = binary;
      packetStream = protocolSession.PacketStream;

      offsets = new int[count];
      lengths = new int[count];
    }

    /// <summary>
    /// Leaves isBinaryRow false, so rows are parsed with the text layout.
    /// </summary>
    public BufferedDataReader(ProtocolSession protocolSession, int count)
      : base(count, protocolSession)
    {
      fieldCount = count;
      packetStream = protocolSession.PacketStream;

      offsets = new int[count];
      lengths = new int[count];
    }

    /// <summary>
    /// With a stored row list only the list is released. Otherwise, if the result was not read to
    /// its end, the unread tail of a streamed row is discarded before session.ReadResponse consumes
    /// what follows.
    /// </summary>
    public override void Dispose()
    {
      if (rows != null)
        rows.Clear();
      else if (session != null && !isLoaded)
      {
        if (IsReadOnly())
          SkipRemainingPackets();
        session.ReadResponse(null, false);
      }
      rows = null;
      session = null;
    }

    /// <summary>
    /// Функция вызывается после выполнения запроса, и если идет применение буфферизации.
    /// Функция заполняет массив rows.
    /// </summary>
    public void BufferRows()
    {
      // Packets are kept unparsed; ParseRow runs on each one only when MoveNext reaches it.
      rows = new ArrayList(InitialCapacity);
      currentRow = 0;

      byte[] result = null;
      try
      {
        result = packetStream.ReadPacket();
        // Only a packet of at most 8 bytes starting with 0xFE ends the result. A row whose first
        // byte is 0xFE is an 8-byte length prefix and is therefore longer, so it is still stored
        // as data.
        while (result.Length > 8 || result[0] != 0xfe)
        {
          rows.Add(result);
          result = packetStream.ReadPacket();
        }

        ((ProtocolSession)session).ProcessOkPacket(result, result.Length);
      }
      catch (MySqlError ex)
      {
        // A missing or broken session is reported as error 2013. Other non-connection errors
        // return the session to Ready before the original error is rethrown.
        if (session == null || session.GetStatus() == RowStatus.Broken)
          throw new MySqlError(2013);
        if (!MySqlErrorInfo.IsConnectionError(ex))
          session.SetStatus(RowStatus.Ready);
        throw;
      }
      // An empty result is marked loaded at once, so the first MoveNext returns true.
      isLoaded = rows.Count == 0;
    }

    /// <summary>
    /// Reads row data into the row buffer.
    /// </summary>
    /// <returns>Return true if all data fetched, false if the buffer contains next row data</returns>
    public override bool MoveNext()
    {
      // The return value is inverted: true means no row is available and buffer is null.
      if (isLoaded)
      {
        buffer = null;
        return true;
      }

      // Without a row list each call reads one packet. In read-only mode ParseRow is skipped
      // because the streaming accessors decode columns themselves.
      if (rows == null)
      {
        if ((buffer = ReadNextRow()) != null)
        {
          if (!IsReadOnly())
            ParseRow(buffer);
          return false;
        }
        else
          return true;
      }

      buffer = (byte[])rows[currentRow];
      ParseRow(buffer);
      currentRow++;

      // With 2 stored rows, the first call gives row 0, and the second gives row 1 and sets
      // isLoaded. The third call then takes the branch at the top and returns true.
      isLoaded = currentRow >= rows.Count;

      return currentRow - 1 >= rows.Count;
    }

    /// <summary>
    /// Works only on a stored row list and sets the row the next MoveNext returns.
    /// </summary>
    public override void SeekRow(int rowIndex)
    {
      if (rows != null)
      {
        if (rowIndex >= rows.Count)
          throw new System.ArgumentException("offset too big.");

        currentRow = rowIndex;
        // Clearing isLoaded lets a rewind after the last row yield rows again.
        isLoaded = false;
      }
      else
        throw new System.NotSupportedException("No rows.");
    }

    /// <summary>
    /// Returns the byte length of the given column in the streamed row, or -1 for NULL. Earlier
    /// columns are skipped on the way, and reading a column before currentColumn throws.
    /// </summary>
    public long ReadColumnLength(int column)
    {
      if (column < currentColumn)
        throw new InvalidOperationException(ErrorMessages.Format("NonSequentialColumnAccess", column, currentColumn));

      if (column > currentColumn)
      {
        // Each skipped column has its prefix decoded if still pending, then its bytes passed over.
        // They are passed over inside readBuffer when they fit; otherwise the buffered part is
        // dropped and the rest is skipped directly on packetStream.
        while (column > currentColumn)
        {
          if (readBuffer.Available() <= MinBufferedBytes)
            FillBuffer();

          if (columnLength == -2)
          {
            int ah = readBuffer.Position();
            columnLength = ReadEncodedLength(readBuffer.GetData(), ref ah);
            readBuffer.SetRange(ah, readBuffer.End());
          }

          // NULL (-1) and empty columns have no data bytes to pass over.
          if (columnLength > 0)
          {
            if (columnLength <= readBuffer.End() - readBuffer.Position())
              readBuffer.SetRange(readBuffer.Position() + (int)columnLength, readBuffer.End());//set next column pos
            else
            {
              // Example: columnLength 20000 with 5000 bytes buffered leaves 15000 to skip from the
              // stream, and packetRemaining drops by 15000.
              columnLength -= readBuffer.Available();
              readBuffer.SetRange(readBuffer.End(), readBuffer.End());
              packetStream.Skip((int)columnLength);
              packetRemaining -= (int)columnLength;
            }
          }

          currentColumn++;
          // Resetting columnLength to -2 makes the next iteration decode the next column's prefix.
          ResetColumnState();
        }
      }

      // The target column's prefix is decoded once; later calls return the cached remaining
      // length.
      if (columnLength == -2)
      {
        if (readBuffer.Available() <= MinBufferedBytes)
          FillBuffer();

        int ah = readBuffer.Position();
        columnLength = ReadEncodedLength(readBuffer.GetData(), ref ah);
        readBuffer.SetRange(ah, readBuffer.End());
      }

      return columnLength;
    }

    /// <summary>
    /// In read-only mode this returns a whole column value and moves past it, so each column can be
    /// fetched this way only once per row.
    /// </summary>
    public override byte[] GetBuffer(int column, out int offset, out int length)
    {
      if (!IsReadOnly())
        return base.GetBuffer(column, out offset, out length);

      offset = 0;
      length = 0;

      long len = ReadColumnLength(column);
      if (len > int.MaxValue)
        throw new InvalidOperationException("The value is too big to get it whole.");
      length = (int)len;

      // NULL yields a null array with offset -1 and still advances to the next column.
      if (length == -1)
      {
        offset = -1;
        currentColumn++;
        ResetColumnState();
        return null;
      }

      // FillBuffer may compact the buffer, so the position is read only after it.
      if (readBuffer.Available() <= MinBufferedBytes)
        FillBuffer();

      byte[] result;
      // A value larger than what is buffered is copied into a new array of exactly its length:
      // first the buffered bytes, then the rest straight from the packets.
      if (length > readBuffer.End() - readBuffer.Position())
      {
        result = new byte[length];

        Buffer.BlockCopy(readBuffer.GetData(), readBuffer.Position(), result, 0, readBuffer.Available());
        int right = length - readBuffer.Available();
        offset = readBuffer.Available();
        readBuffer.SetRange(readBuffer.End(), readBuffer.End());

        int toread = 0;
        while (right > 0)
        {
          // At a packet boundary the next header is read; a length of 0xFFFFFF means yet another
          // packet follows.
          if (packetRemaining == 0 && hasMorePackets)
          {
            packetRemaining = packetStream.ReadPacketLength();
            hasMorePackets = packetRemaining == 0xffffff;
          }
          toread = System.Math.Min(packetRemaining, right);
          packetStream.Read(result, offset, toread);
          packetRemaining -= toread;
          right -= toread;
          offset += toread;
        }

        // The new array holds the value from index 0.
        offset = 0;
      }
      else
      {
        // A value that fits is returned as readBuffer's own array with offset pointing into it, so
        // its contents can be overwritten by later reads.
        offset = readBuffer.Position();
        readBuffer.SetRange(offset + length, readBuffer.End());//set next colunm pos
        result = readBuffer.GetData();
      }

      ResetColumnState();

      currentColumn++;
      return result;
    }

    /// <summary>
    /// In read-only mode this copies up to count bytes starting at dataOffset of the current
    /// column. Offsets may only move forward.
    /// </summary>
    public override long GetBytes(
      int column,
      long dataOffset,
      byte[] target,
      int targetOffset,
      int count)
    {
      if (!IsReadOnly())
        return base.GetBytes(column, dataOffset, target, targetOffset, count);

      ReadColumnLength(column);

      // Geometry values lose their 4 leading bytes once per column; for example, a 25-byte value
      // reports 21. A value of 4 bytes or fewer is passed over and then treated as NULL.
      if (Columns[column].FieldType == MySqlFieldType.Geometry && !geometryHeaderSkipped)
      {
        geometryHeaderSkipped = true;
        if (columnLength > 4)
        {
          columnLength -= 4;
          readBuffer.SetRange(readBuffer.Position() + 4, readBuffer.End());
        }
        else if (columnLength > -1)
        {
          readBuffer.SetRange(readBuffer.Position() + (int)columnLength, readBuffer.End());
          columnLength = -1;
        }
      }

      // A null target asks only for the remaining length.
      if (target == null)
        return columnLength;

      // NULL or fully consumed columns yield 0 bytes.
      if (columnLength < 1)
        return 0;

      if (dataOffset < columnOffset)
        throw new InvalidOperationException(
          ErrorMessages.Format("NonSeqByteAccess", dataOffset, columnOffset));

      // Example: columnOffset 100 and dataOffset 150 skip 50 bytes, first from readBuffer, then
      // from the stream.
      long skiploaded = dataOffset - columnOffset;

      if (skiploaded > columnLength)
        return 0;

      int packetsize = 0;
      if (skiploaded > 0)
      {
        columnOffset += skiploaded;
        columnLength -= skiploaded;

        if (readBuffer.Available() > 0)
        {
          packetsize = (int)System.Math.Min(skiploaded, readBuffer.Available());
          readBuffer.SetRange(readBuffer.Position() + packetsize, readBuffer.End());
          skiploaded -= packetsize;
        }

        while (skiploaded > 0)
        {
          if (packetRemaining == 0 && hasMorePackets)
          {
            packetRemaining = packetStream.ReadPacketLength();
            hasMorePackets = packetRemaining == 0xffffff;
          }

          packetsize = (int)System.Math.Min(packetRemaining, skiploaded);
          packetStream.Skip(packetsize);
          skiploaded -= packetsize;
          packetRemaining -= packetsize;
        }
      }

      // Example: 30 bytes left and count 100 copies 30 bytes.
      int right = (int)System.Math.Min(columnLength, count);
      int toread = right;

      if (readBuffer.Available() > 0)
      {
        toread = System.Math.Min(right, readBuffer.Available());
        Buffer.BlockCopy(readBuffer.GetData(), readBuffer.Position(), target, targetOffset, toread);
        targetOffset += toread;
        readBuffer.SetRange(readBuffer.Position() + toread, readBuffer.End());
        toread = right - toread;
      }

      while (toread > 0)
      {
        if (packetRemaining == 0 && hasMorePackets)
        {
          packetRemaining = packetStream.ReadPacketLength();
          hasMorePackets = packetRemaining == 0xffffff;
        }

        packetsize = System.Math.Min(packetRemaining, toread);
        packetStream.Read(target, targetOffset, packetsize);
        packetRemaining -= packetsize;
        toread -= packetsize;
        targetOffset += packetsize;
      }

      // Keeping both counters current lets the next call continue from where this one stopped.
      columnLength -= right;
      columnOffset += right;

      return right;
    }

    /// <summary>
    /// Same forward-only scheme as GetBytes, but through readBuffer's decoder. columnLength counts
    /// undecoded bytes, while columnOffset and the skip count chars.
    /// </summary>
    public override long GetChars2(
      int column,
      long dataOffset,
      char[] target,
      int targetOffset,
      int count)
    {
      if (!IsReadOnly())
        return base.GetChars2(column, dataOffset, target, targetOffset, count);
      ReadColumnLength(column);

      if (Columns[column].FieldType == MySqlFieldType.Geometry && !geometryHeaderSkipped)
      {
        geometryHeaderSkipped = true;
        if (columnLength > 4)
        {
          columnLength -= 4;
          readBuffer.SetRange(readBuffer.Position() + 4, readBuffer.End());
        }
        else if (columnLength > -1)
        {
          readBuffer.SetRange(readBuffer.Position() + (int)columnLength, readBuffer.End());
          columnLength = -1;
        }
      }

      if (target == null)
        return columnLength;

      if (columnLength < 0)
        return 0;

      // The column is exhausted when no bytes remain undecoded and no decoded chars are waiting.
      if (columnLength == 0 && readBuffer.CharsAvailable() == 0)
        return 0;

      if (dataOffset < columnOffset)
        throw new InvalidOperationException(
          ErrorMessages.Format("NonSeqByteAccess", dataOffset, columnOffset));

      bool flag = true;

      long skiploaded = dataOffset - columnOffset;

      if (skiploaded > columnLength)
        return 0;

      if (skiploaded > 0)
      {
        while (flag)
        {
          // When no decoded chars remain, more bytes are decoded; columnLength drops by the byte
          // count DecodeBytes returns.
          if (readBuffer.CharsAvailable() == 0)
          {
            if (readBuffer.Available() <= MinBufferedBytes)
              FillBuffer();
            columnLength -= readBuffer.DecodeBytes((int)System.Math.Min(columnLength, int.MaxValue));
          }

          // Decoding produced nothing, so the skip stops even if chars were still to be skipped.
          if (readBuffer.CharsAvailable() == 0)
            flag = false;
          else if (readBuffer.CharsAvailable() < skiploaded)
          {
            int decoded = readBuffer.SkipChars(readBuffer.CharsAvailable());
            skiploaded -= decoded;
            this.columnOffset += decoded;
          }
          else
          {
            readBuffer.SkipChars((int)skiploaded);
            this.columnOffset += skiploaded;
            skiploaded = 0;
            flag = false;
          }
        }
      }

      int result = 0;
      flag = true;

      // Copies decoded chars chunk by chunk until count chars are delivered or the column yields
      // no more.
      while (flag)
      {
        if (readBuffer.CharsAvailable() == 0)
        {
          if (readBuffer.Available() <= MinBufferedBytes)
            FillBuffer();
          columnLength -= readBuffer.DecodeBytes((int)System.Math.Min(columnLength, int.MaxValue));
        }

        if (readBuffer.CharsAvailable() == 0)
          flag = false;
        else if (readBuffer.CharsAvailable() < count)
        {
          int i = readBuffer.ReadChars(target, targetOffset, readBuffer.CharsAvailable());
          result += i;
          count -= i;
          targetOffset += i;
        }
        else
        {
          readBuffer.ReadChars(target, targetOffset, count);
          result += count;
          flag = false;
        }
      }

      columnOffset += result;

      return result;
    }

    /// <summary>
    /// Returns the next row packet, or null after the end marker. In read-only mode only the first
    /// bytes of the row are loaded into readBuffer; the rest stays in the stream for the column
    /// accessors.
    /// </summary>
    byte[] ReadNextRow()
    {
      PacketStream stream = ((ProtocolSession)(session)).PacketStream;

      byte[] data = null;
      int length = 0;
      try
      {
        if (!IsReadOnly())//not direct
        {
          stream.LoadPacket();
          data = stream.GetPacketBuffer();
          length = stream.GetPacketLength();
        }
        else
        {
          // The previous row may have been read only partly; its remaining packets must be
          // consumed before the next header can be read.
          SkipRemainingPackets();
          if (readBuffer == null)
            readBuffer = new ByteCharBuffer(BufferedDataReader.BufferSize, session.GetEncoding());
          readBuffer.Reset();
          currentColumn = 0;
          ResetColumnState();
          // packetRemaining is 0 here, so this makes FillBuffer start by reading the new row's
          // packet header.
          hasMorePackets = true;
          FillBuffer();
          data = readBuffer.GetData();
          length = readBuffer.End();
          // A first byte of 0xFF marks a server error packet instead of a row.
          if (length > 0 && data[0] == 255)
            ThrowIfError(data, length);
        }
      }
      catch (MySqlError ex)
      {
        if (session == null || session.GetStatus() == RowStatus.Broken)
          throw new MySqlError(2013);
        if (!MySqlErrorInfo.IsConnectionError(ex))
          session.SetStatus(RowStatus.Ready);
        throw;
      }

      // Same end test as in BufferRows: only a short packet starting with 0xFE ends the rows.
      if (length > 8 || data[0] != 0xfe)
      {
        fetchedRowCount++;
        return data;
      }

      ((ProtocolSession)(session)).ProcessOkPacket(data, length);

      // After the end marker the session expects PendingResults if the server announced further
      // result sets, otherwise Ready.
      session.SetStatus(session.HasMoreResults() ? RowStatus.PendingResults : RowStatus.Ready);
      isLoaded = true;
      return null;
    }

    /// <summary>
    /// Error layout: 0xFF, a 2-byte code, then the message. With SQL state enabled the message
    /// starts with '#' and a 5-char state; for example, "#42000text" gives state "42000" and
    /// message "text".
    /// </summary>
    void ThrowIfError(byte[] packet, int length)
    {
      if (packet[0] == 0xff)
      {
        int code = ByteReader.ReadUInt16(packet, 1);
        string message = session.GetEncoding().GetString(packet, 3, length - 3);
        if (packetStream.UsesSqlState() && message.Length > 0 && message[0] == '#')
        {
          string state = message.Substring(1, 5);
          message = message.Substring(6, message.Length - 6);
          throw new MySqlError(code, message, state);
        }
        else
          throw new MySqlError(code, message);
      }
    }

    /// <summary>
    /// Fills offsets and lengths with each column's start and size inside the row packet, with -1
    /// offset marking NULL.
    /// </summary>
    void ParseRow(byte[] row)
    {
      if (isBinaryRow)
      {
        int[] rowOffsets = offsets;
        int[] rowLengths = lengths;
        // Binary rows start with a header byte and a NULL bitmap of (fieldCount + 9) / 8 bytes;
        // for example, 3 columns need 1 bitmap byte, so values start at index 2.
        int pos = (fieldCount + 9) / 8 + 1;
        // The bitmap's first two bits are not used for columns, so column 0 is tested with mask 4
        // in byte 1.
        int bit = 4;
        int octet = 1;
        ColumnMetadata[] fields = columns;
        for (int i = 0; i < fieldCount; i++)
        {
          MySqlFieldType fieldtype = fields[i].FieldType;
          columns[i].FieldType = fieldtype;
          if ((row[octet] & bit) != 0)
            rowOffsets[i] = -1;
          else
          {
            int current;
            // Fixed-size types have known widths; every other type carries a length prefix before
            // its bytes.
            switch (fieldtype)
            {
              case MySqlFieldType.Tiny:
              case MySqlFieldType.UTiny:
                current = 1;
                break;
              case MySqlFieldType.UShort:
              case MySqlFieldType.Short:
              case MySqlFieldType.Year:
                current = 2;
                break;
              case MySqlFieldType.ULong:
              case MySqlFieldType.UInt24:
              case MySqlFieldType.Int24:
              case MySqlFieldType.Long:
                current = 4;
                break;
              case MySqlFieldType.ULongLong:
              case MySqlFieldType.LongLong:
                current = 8;
                break;
              case MySqlFieldType.Float:
                current = 4;
                break;
              case MySqlFieldType.Double:
                current = 8;
                break;
              default:
                current = row[pos++];
                switch (current)
                {
                  case 251:
                    rowOffsets[i] = -1;
                    current = 0;
                    break;
                  case 252:
                    current = ByteReader.ReadUInt16(row, pos);
                    pos += 2;
                    break;
                  case 253:
                    current = (ByteReader.ReadInt32(row, pos) & 0x00ffffff);
                    pos += 3;
                    break;
                  case 254:
                    current = ByteReader.ReadInt32(row, pos);
                    pos += 8;
                    break;
                  case 255:
                    throw new System.ArgumentException("Invalid length.");
                }
                break;
            }
            rowLengths[i] = current;
            rowOffsets[i] = pos;
            pos += current;
          }
          // After mask 128 the test moves to mask 1 of the next byte; for example, column 5 uses
          // mask 128 of byte 1 and column 6 mask 1 of byte 2.
          if (((bit <<= 1) & 255) == 0)
          {
            bit = 1;
            octet++;
          }
        }
      }
      else
      {
        // Text rows are a sequence of length-prefixed values. A first byte below 251 is the length
        // itself; 251 is NULL, and 252, 253 and 254 introduce 2-, 3- and 8-byte lengths.
        if (columns == null)
          throw new MySqlError(2028);
        
        int pos = 0;
        for (int i = 0; i < fieldCount; i++)
        {
          // Example: prefix byte 5 followed by five bytes gives length 5 and an offset just past
          // the prefix.
          int curlen = row[pos++];
          switch (curlen)
          {
            case 251:
              lengths[i] = 0;
              offsets[i] = -1;
              continue;
            case 252:
              curlen = ByteReader.ReadUInt16(row, pos);
              pos += 2;
              break;
            case 253:
              curlen = (ByteReader.ReadInt32(row, pos) & 0x00ffffff);
              pos += 3;
              break;
            case 254:
              curlen = ByteReader.ReadInt32(row, pos);
              pos += 8;
              break;
            case 255:
              throw new System.ArgumentException("Invalid length.");
          }

          lengths[i] = curlen;
          offsets[i] = pos;
          pos += curlen;
        }
      }
    }

    /// <summary>
    /// Decodes one length prefix at pos and advances pos past it; 251 yields -1 for NULL.
    /// </summary>
    private static long ReadEncodedLength(byte[] data, ref int pos)
    {
      byte num1 = data[pos++];
      long result = (long)num1;
      // Subtracting 251 as an unsigned value makes bytes below 251 wrap to large numbers that
      // match no case, so they keep their own value; for example, 10 stays 10 and 252 selects case
      // 1.
      switch ((ulong)((ulong)num1 - 251))
      {
        case 0:
          result = -1L;
          break;
        case 1:
          result = (long)ByteReader.ReadUInt16(data, pos);
          pos += 2;
          break;
        case 2:
          result = (long)(ByteReader.ReadInt32(data, pos) & 16777215);
          pos += 3;
          break;
        case 3:
          result = (long)ByteReader.ReadInt64(data, pos);
          pos += 8;
          break;
        case 4:
          throw new System.ArgumentException("Invalid length.");
      }
      return result;
    }

    /// <summary>
    /// True while bytes remain in the current packet or a continuation packet follows, that is,
    /// until the row is fully consumed.
    /// </summary>
    private bool HasPendingData
    {
      get
      {
        if (packetRemaining <= 0)
          return hasMorePackets;
        return true;
      }
    }

    /// <summary>
    /// Prepares state for the next column: prefix not yet read, nothing consumed, geometry prefix
    /// not yet dropped.
    /// </summary>
    private void ResetColumnState()
    {
      columnOffset = 0;
      columnLength = -2;
      geometryHeaderSkipped = false;
    }

    /// <summary>
    /// Keeps the unread bytes, then reads as many more as fit into readBuffer, crossing packet
    /// boundaries. It stops when the buffer is full or the row's packets are exhausted.
    /// </summary>
    private void FillBuffer()
    {
      readBuffer.Compact(MinBufferedBytes);
      int bytes_count = readBuffer.Capacity() - readBuffer.End();
      while (HasPendingData && bytes_count > 0)
      {
        if (packetRemaining == 0 && hasMorePackets)
        {
          packetRemaining = packetStream.ReadPacketLength();
          hasMorePackets = packetRemaining == 0xffffff;
        }
        bytes_count = System.Math.Min(packetRemaining, bytes_count);
        if (bytes_count > 0)
        {
          packetStream.Read(readBuffer.GetData(), readBuffer.End(), bytes_count);
          readBuffer.SetRange(0, readBuffer.End() + bytes_count);
          packetRemaining -= bytes_count;
          bytes_count = readBuffer.Capacity() - readBuffer.End();
        }
      }
    }

    /// <summary>
    /// Discards everything left of the current row, including continuation packets, leaving the
    /// stream at the next packet header.
    /// </summary>
    private void SkipRemainingPackets()
    {
      while (HasPendingData)
      {
        if (packetRemaining > 0)
        {
          packetStream.Skip(packetRemaining);
          packetRemaining = 0;
        }
        if (hasMorePackets)
        {
          packetRemaining = packetStream.ReadPacketLength();
          hasMorePackets = packetRemaining == 0xffffff;
        }
      }
    }

    /// <summary>
    /// Reports isLoaded, which becomes true once the result has been read to its end.
    /// </summary>
    public override bool IsOpen()
    {
      return isLoaded;
    }

    public override int FieldCount()
    {
      return fieldCount;
    }

    /// <summary>
    /// A stored list gives its full size; otherwise the count covers only the rows fetched so far.
    /// </summary>
    public override int RowCount()
    {
      return rows != null ? rows.Count : fetchedRowCount;
    }

    /// <summary>
    /// In read-only mode this reads the column's length prefix, so earlier columns can no longer be
    /// read afterwards.
    /// </summary>
    public override bool IsNull(int column)
    {
      if (IsReadOnly())
        return ReadColumnLength(column) == -1;

      return base.IsNull(column);
    }

    public override bool IsReadOnly()
    {
      return isReadOnly;
    }

    /// <summary>
    /// The flag switches MoveNext, GetBuffer, GetBytes, GetChars2, IsNull and Dispose between
    /// parsed rows and streamed reading.
    /// </summary>
    public override void SetReadOnly(bool value)
    {
      isReadOnly = value;
    }
  }
}
