/*
 * Moves rows of column values between the packet stream and one shared byte buffer, in both
 * directions. Each ColumnInfo2 gives base offsets into that buffer for a value slot (m), a
 * two-byte indicator slot (o) and a two-byte length slot (p), with strides q, r and s applied per
 * row or per array element; values kept as objects, such as decoded strings and byte arrays, go
 * into a Hashtable keyed by the value slot's offset. Read decodes the row at currentRow by
 * dispatching on each column's type code c, and when columns are addressed directly it copies any
 * column left unmarked in the null bitmap from lastRow instead of reading it. Write encodes the
 * row at currentRow, sending long data inline or, when its size n exceeds dqm.s(), in a second
 * pass after all other columns. Both methods advance currentRow by one, so repeated calls walk
 * consecutive rows of the same buffer.
 */
namespace Devart.Data.Oracle
{
    using Devart.Common;
    using System;
    using System.Collections;
    using System.Text;

    /// <summary>
    /// Holds the position within the buffer (currentRow, lastRow) and the flags that change how
    /// much surrounding data each value carries; the slot layout itself comes from the ColumnInfo2
    /// array and the buffers passed to the constructor.
    /// </summary>
    internal class OracleRowReader : RowReaderBase
    {
        /// <summary>
        /// Fixed 256-byte work area: numbers and floats are read into it before conversion, encoded
        /// numbers are built in it for writing, and during long reads it holds bytes that
        /// overflowed the current chunk until the next chunk is fetched. Reads into it never ask
        /// for more than 0x100 bytes.
        /// </summary>
        private byte[] scratch = new byte[256];
        /// <summary>
        /// When set together with skipTrailer, each indicator read is followed by a second short
        /// that is read and dropped; on its own it selects the description path for types 0x66 and
        /// 0x74 and the alternate string decoding in ReadScalarValue.
        /// </summary>
        private bool extendedFormat;
        /// <summary>
        /// Column descriptors, indexed directly by read position unless columnIndexes remaps them.
        /// </summary>
        private ColumnInfo2[] columns;
        /// <summary>
        /// Optional map from read position to index in columns; when present it sets how many
        /// columns Read visits (unless rowMask is set) and turns off the null bitmap.
        /// </summary>
        private int[] columnIndexes;
        /// <summary>
        /// Shared row buffer that every value, indicator and length slot points into; Read writes
        /// into it and Write reads from it.
        /// </summary>
        private byte[] data;
        /// <summary>
        /// Object values keyed by the boxed integer value offset, so each row and element has its
        /// own entry; a repeated column copies the entry found at the previous row's offset.
        /// </summary>
        private Hashtable objectValues;
        /// <summary>
        /// Row that the next Read or Write fills or sends; each call increments it.
        /// </summary>
        private int currentRow;
        /// <summary>
        /// Optional per-column flags: bit 0x10 selects a column for Read and bit 0x20 for Write;
        /// when set, its length replaces the column count.
        /// </summary>
        private uint[] rowMask;
        /// <summary>
        /// With extendedFormat it makes every indicator read consume one more short, and in the
        /// default branch it skips the value entirely for columns whose d is not positive. When
        /// unset, type 0x18 long reads at dqm.t() &lt;= 7 consume one extra value before each chunk
        /// for columns after the first.
        /// </summary>
        private bool skipTrailer;
        /// <summary>
        /// Forces Read to take an element count from the stream for every column, not only for
        /// array columns with ab &gt; 0.
        /// </summary>
        private bool readElementCount;
        /// <summary>
        /// Passed to OracleLobLocator.BuildLocator and ParameterDescribeMessage; a positive value
        /// at dqm.t() &gt;= 11 makes Read build a locator object for types 0x70 to 0x72.
        /// </summary>
        private int descriptorFlags;
        /// <summary>
        /// One bit per column, least significant bit first within each byte; a clear bit means the
        /// column is copied from lastRow instead of being read.
        /// </summary>
        private byte[] nullBitmap;
        /// <summary>
        /// Row that repeated columns copy from; -1 means none yet, and then the previous-row
        /// offsets are not computed.
        /// </summary>
        private int lastRow = -1;

        /// <summary>
        /// Stores the layout and buffers as given, with A_8 as the first row to process.
        /// extendedFormat and nullBitmap start unset and lastRow starts at -1; set them through the
        /// properties before Read when the stream needs them.
        /// </summary>
        public OracleRowReader(ConnectionContext A_0, ColumnInfo2[] A_1, int[] A_2, byte[] A_3, Hashtable A_4, bool A_5, bool A_6, uint[] A_7, int A_8, int A_9) : base(A_0)
        {
            this.dql = 7;
            this.columns = A_1;
            this.columnIndexes = A_2;
            this.data = A_3;
            this.objectValues = A_4;
            this.rowMask = A_7;
            this.currentRow = A_8;
            this.skipTrailer = A_5;
            this.readElementCount = A_6;
            this.descriptorFlags = A_9;
        }

        /// <summary>
        /// Collects every chunk that column.y yields for one row and sends them as a segmented
        /// value: a marker byte 0xfe, then segments of at most 0x40 bytes each preceded by its
        /// length, then a zero byte. The trailing zero byte is written even when nothing was
        /// collected. Returns the collected bytes, or null if the callback produced none.
        /// </summary>
        private byte[] WriteLongData(ColumnInfo2 column, int index, int row, int element)
        {
            int counter = 0;
            byte[] collected = null;
            LobChunk chunk;
            // Data is gathered only when the callback returns -24200 with a chunk whose h() is 0
            // and whose c() is true; any other outcome leaves collected null.
            if ((column.y != null) && (column.y(column.w, (IntPtr)index, row, out chunk) == -24200) && (chunk != null) && (chunk.h() == 0) && chunk.c())
            {
                do
                {
                    byte[] part = chunk.g();
                    if (part.Length != 0)
                    {
                        // Each non-empty part grows the buffer by copying the old bytes and
                        // appending the part, so after parts of 10 and 20 bytes counter is 30 and
                        // collected holds both in order.
                        byte[] combined = new byte[counter + part.Length];
                        if (collected != null)
                        {
                            Buffer.BlockCopy(collected, 0, combined, 0, counter);
                        }
                        Buffer.BlockCopy(chunk.g(), 0, combined, counter, part.Length);
                        counter += part.Length;
                        collected = combined;
                    }
                }
                while (chunk.d());
            }
            if ((collected != null) && (collected.Length != 0))
            {
                Encoding from;
                // Type 8 data is taken as UTF-16 when dqm.q() is true, otherwise as the system
                // default encoding, and is converted to the encoding from dqm.p(); counter is
                // reset because the conversion can change the byte count.
                if (column.c == 8)
                {
                    from = base.dqm.q() ? Encoding.Unicode : Encoding.Default;
                    Encoding target = base.dqm.p();
                    if (from != target)
                    {
                        collected = Encoding.Convert(from, target, collected);
                        counter = collected.Length;
                    }
                }
                // For 150 bytes this writes 0xfe, then 64 and 64 bytes, 64 and 64 bytes, and 22
                // and the last 22 bytes.
                base.PacketWriter.a((byte)0xfe);
                int srcOffset = 0;
                do
                {
                    // Segment size is capped at 0x40; the last segment takes whatever remains.
                    byte b = 0x40;
                    if (counter < b)
                    {
                        b = (byte)counter;
                    }
                    base.PacketWriter.a(b);
                    // Segment bytes go through dqm.h(), while the marker and length bytes go
                    // through PacketWriter.
                    base.dqm.h().a(collected, srcOffset, (int)b);
                    srcOffset += b;
                    counter -= b;
                }
                while (counter != 0);
            }
            // A zero length byte closes the segmented value.
            base.PacketWriter.a((sbyte)0);
            return collected;
        }

        /// <summary>
        /// Decodes one row from the stream into data and objectValues at currentRow. For each
        /// selected column it reads an element count, then for each element computes slot offsets,
        /// decodes the value by type code, and finally stores the indicator and length slots.
        /// Afterwards currentRow becomes lastRow and currentRow moves on, so the next call can copy
        /// repeated columns from this one.
        /// </summary>
        public override void Read()
        {
            int count;
            // The base class read runs before any column data is consumed.
            base.Read();
            // Previous-row offsets are declared outside the column loop and are assigned only for
            // repeated non-array columns when lastRow is valid.
            int prevValueOffset = 0;
            int prevIndicatorOffset = 0;
            int prevLengthOffset = 0;
            // Column count precedence: rowMask length, then columnIndexes length, then all
            // columns.
            if (this.rowMask != null)
            {
                count = this.rowMask.Length;
            }
            else if (this.columnIndexes != null)
            {
                count = this.columnIndexes.Length;
            }
            else
            {
                count = this.columns.Length;
            }
            for (int i = 0; i < count; i++)
            {
                // Without rowMask every column is read; with it, only those whose flag has bit
                // 0x10.
                if ((this.rowMask == null) || ((this.rowMask[i] & 0x10) != 0))
                {
                    bool repeat = false;
                    ColumnInfo2 column;
                    if (this.columnIndexes != null)
                    {
                        // With columnIndexes the read position selects the column indirectly;
                        // columnIndexes {2, 0} reads column 2 first and then column 0.
                        column = this.columns[this.columnIndexes[i]];
                    }
                    else
                    {
                        column = this.columns[i];
                        // The null bitmap applies only when columns are addressed directly.
                        // Example: for i = 10 the byte is nullBitmap[1] and the mask is 1 << 2 =
                        // 4; if that bit is clear, or the whole byte is zero, the column repeats
                        // the previous row.
                        if (this.nullBitmap != null)
                        {
                            byte b = this.nullBitmap[i >> 3];
                            if ((b == 0) || ((b & (1 << (i & 7))) == 0))
                            {
                                repeat = true;
                            }
                        }
                    }
                    int elementCount;
                    // Array columns (ab > 0), or every column when readElementCount is set, carry
                    // a 32-bit element count in the stream; if ac is nonzero the count is also
                    // saved into data at offset ac. Otherwise exactly one element is read.
                    if (this.readElementCount || (column.ab > 0))
                    {
                        elementCount = base.PacketReader.f();
                        if (column.ac != 0)
                        {
                            Buffer.BlockCopy(EndianBitConverter.GetBytes(elementCount), 0, this.data, column.ac, 4);
                        }
                    }
                    else
                    {
                        elementCount = 1;
                    }
                    ushort element = 0;
                    while (element < elementCount)
                    {
                        int valueOffset;
                        int indicatorOffset;
                        int lengthOffset;
                        // Non-array columns index their slots by row; array columns index them by
                        // element, so all elements share the column's region. Example: m = 100, q
                        // = 8 and currentRow = 3 give valueOffset 124.
                        if (column.ab == 0)
                        {
                            valueOffset = column.m + (this.currentRow * column.q);
                            indicatorOffset = column.o + (this.currentRow * column.r);
                            lengthOffset = column.p + (this.currentRow * column.s);
                            // Previous-row offsets use the same bases and strides with lastRow in
                            // place of currentRow.
                            if (repeat && (this.lastRow >= 0))
                            {
                                prevValueOffset = column.m + (this.lastRow * column.q);
                                prevIndicatorOffset = column.o + (this.lastRow * column.r);
                                prevLengthOffset = column.p + (this.lastRow * column.s);
                            }
                        }
                        else
                        {
                            valueOffset = column.m + (element * column.q);
                            indicatorOffset = column.o + (element * column.r);
                            lengthOffset = column.p + (element * column.s);
                        }
                        // A repeated column takes its indicator from the previous row's indicator
                        // slot, rebuilt little-endian from two bytes, and its length from the
                        // previous length slot if the column has one; a fresh column starts with
                        // indicator 0 and length 0.
                        short indicator = repeat ? ((short)(this.data[prevIndicatorOffset] + (this.data[prevIndicatorOffset + 1] << 8))) : ((short)0);
                        int length = (repeat && (prevLengthOffset != 0)) ? (this.data[prevLengthOffset] + (this.data[prevLengthOffset + 1] << 8)) : 0;
                        // The value is processed when read fresh, or when repeated with a zero
                        // indicator; a repeated nonzero indicator is stored again as it was, and
                        // no value is copied.
                        if (!repeat || (indicator == 0))
                        {
                            switch (column.c)
                            {
                                case 8:
                                case 0x18:
                                    {
                                        // Long data is streamed into chunks handed out by column.z
                                        // rather than into data, and length ends as the total
                                        // number of bytes placed in chunks. Without a callback the
                                        // value is marked null and nothing is read from the stream
                                        // for it.
                                        length = 0;
                                        if (column.z == null)
                                        {
                                            indicator = -1;
                                            break;
                                        }
                                        // state becomes -1 when the reader reaches the end of the
                                        // value; pending and pendingOffset track bytes left in
                                        // scratch that did not fit the previous chunk, and the
                                        // loop goes on while the value is unfinished or such bytes
                                        // remain.
                                        int state = 0;
                                        int state2 = 0;
                                        int pending = 0;
                                        int pendingOffset = 0;
                                        LobChunk chunk = null;
                                        do
                                        {
                                            // Each iteration asks the callback for the next chunk
                                            // for this column position and row; any return other
                                            // than -24200, or no chunk, ends the loop.
                                            if ((column.z(column.x, (IntPtr)i, this.currentRow, out chunk) != -24200) || (chunk == null))
                                            {
                                                break;
                                            }
                                            int filled;
                                            int available;
                                            // Leftover bytes from the previous iteration go at the
                                            // front of the new chunk, and the following read fills
                                            // only the remaining room.
                                            if (pending > 0)
                                            {
                                                Buffer.BlockCopy(this.scratch, pendingOffset, chunk.g(), 0, pending);
                                                filled = pending;
                                                available = chunk.g().Length - pending;
                                                pending = 0;
                                            }
                                            else
                                            {
                                                filled = 0;
                                                available = chunk.g().Length;
                                            }
                                            if (state != -1)
                                            {
                                                // Without skipTrailer, type 0x18 columns other than
                                                // the first consume one extra value from the stream
                                                // before each chunk read when dqm.t() is 7 or lower.
                                                if (!this.skipTrailer && (column.c == 0x18) && (base.dqm.t() <= 7) && (i != 0))
                                                {
                                                    base.PacketReader.a();
                                                }
                                                // Reads as much of the value as fits into the chunk,
                                                // starting at filled and carrying the state pair
                                                // between calls.
                                                filled += base.PacketReader.a(chunk.g(), filled, available, ref state, ref state2);
                                                if (filled > 0)
                                                {
                                                    chunk.b(0);
                                                }
                                                if (state != -1)
                                                {
                                                    // If the value has not ended but the chunk still has
                                                    // room, up to 256 more bytes are read into scratch;
                                                    // the part that fits completes the chunk and the
                                                    // rest stays pending. Example: a chunk of 100 with
                                                    // 70 read, then 120 bytes into scratch: 30 fill the
                                                    // chunk, pending is 90 starting at scratch offset
                                                    // 30, and the next chunk begins with those 90.
                                                    if ((chunk.g().Length - filled) > 0)
                                                    {
                                                        pending = base.PacketReader.a(this.scratch, 0, 0x100, ref state, ref state2);
                                                        pendingOffset = chunk.g().Length - filled;
                                                        Buffer.BlockCopy(this.scratch, 0, chunk.g(), filled, pendingOffset);
                                                        pending -= pendingOffset;
                                                        filled += pendingOffset;
                                                    }
                                                    else
                                                    {
                                                        pending = 0;
                                                    }
                                                }
                                                else
                                                {
                                                    pending = 0;
                                                    // At the end of the value the chunk receives its
                                                    // final byte count through c(filled).
                                                    chunk.c(filled);
                                                }
                                            }
                                            length += filled;
                                        }
                                        while ((state != -1) || (pending > 0));
                                        // When dqm.o() is a transient code, a type 8 chunk is
                                        // re-encoded from UTF-8, to UTF-16 when dqm.q() is true or
                                        // to the dqm.p() encoding otherwise. Only the chunk held
                                        // after the loop, the last one obtained, is converted.
                                        if (NetProtocol.IsTransientCode((int)base.dqm.o()) && (column.c == 8) && (chunk != null))
                                        {
                                            byte[] raw = chunk.f();
                                            int charCount;
                                            byte[] converted;
                                            if (base.dqm.q())
                                            {
                                                // The UTF-16 buffer is sized from the character
                                                // count: two bytes per character.
                                                string s = Encoding.UTF8.GetString(raw, 0, raw.Length);
                                                charCount = s.Length;
                                                converted = new byte[charCount * 2];
                                                Encoding.Unicode.GetBytes(s, 0, charCount, converted, 0);
                                                chunk.b(converted);
                                            }
                                            else
                                            {
                                                string str2 = Encoding.UTF8.GetString(raw, 0, raw.Length);
                                                charCount = str2.Length;
                                                // For the dqm.p() encoding the buffer is sized by
                                                // GetByteCount on the decoded string.
                                                converted = new byte[base.dqm.p().GetByteCount(str2)];
                                                base.dqm.p().GetBytes(str2, 0, charCount, converted, 0);
                                                chunk.b(converted);
                                            }
                                        }
                                        // The indicator follows the value in the stream and is
                                        // also passed to the last chunk.
                                        indicator = base.PacketReader.d();
                                        if (this.extendedFormat && this.skipTrailer)
                                        {
                                            base.PacketReader.d();
                                        }
                                        if (chunk != null)
                                        {
                                            chunk.b((int)indicator);
                                        }
                                        break;
                                    }

                                // A repeated value copies the previous slot: n bytes when the
                                // column has no length slot, otherwise the previous length.
                                case 0x66:
                                case 0x74:
                                    if (repeat)
                                    {
                                        if (prevLengthOffset == 0)
                                        {
                                            Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, column.n);
                                        }
                                        else
                                        {
                                            Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, length);
                                        }
                                        break;
                                    }
                                    // The value slot holds a two-byte number taken from the
                                    // stream; zero marks the value null (-1).
                                    indicator = 0;
                                    // In extended format a full description precedes the 16-bit
                                    // number; length is 1 when its high byte is zero, else 2.
                                    if (this.ExtendedFormat)
                                    {
                                        this.ReadCursorDescription(this.data, valueOffset);
                                        // The number is stored little-endian in the value slot.
                                        short cursorId = base.PacketReader.d();
                                        this.data[valueOffset] = (byte)cursorId;
                                        this.data[valueOffset + 1] = (byte)(cursorId >> 8);
                                        if (cursorId == 0)
                                        {
                                            indicator = -1;
                                        }
                                        length = 1;
                                        if (this.data[valueOffset + 1] != 0)
                                        {
                                            length++;
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise the number arrives as a counted byte string:
                                        // first byte 1 means one low byte follows, 2 means high
                                        // then low byte. Example: 2, 0x01, 0x05 stores 0x05, 0x01,
                                        // the number 0x0105. Write produces the same forms.
                                        length = base.PacketReader.a(this.scratch, 0, 0x100);
                                        if (this.scratch[0] == 1)
                                        {
                                            this.data[valueOffset] = this.scratch[1];
                                            this.data[valueOffset + 1] = 0;
                                        }
                                        else if (this.scratch[0] == 2)
                                        {
                                            this.data[valueOffset] = this.scratch[2];
                                            this.data[valueOffset + 1] = this.scratch[1];
                                        }
                                        else
                                        {
                                            // Any other form is accepted only as an all-zero value
                                            // of one or two bytes, which stores zero and marks
                                            // null; everything else raises ORA-01000.
                                            if (((length != 2) || ((this.scratch[0] != 0) || (this.scratch[1] != 0))) && ((length != 1) || (this.scratch[0] != 0)))
                                            {
                                                throw new OracleException(1000, "ORA-01000: maximum open cursors exceeded");
                                            }
                                            this.data[valueOffset] = 0;
                                            this.data[valueOffset + 1] = 0;
                                            indicator = -1;
                                        }
                                    }
                                    // An indicator is always consumed, but it replaces indicator
                                    // only if the value did not already mark null, so a zero
                                    // number stays null whatever the stream says.
                                    if (indicator == 0)
                                    {
                                        indicator = base.PacketReader.d();
                                    }
                                    else
                                    {
                                        base.PacketReader.d();
                                    }
                                    if (this.extendedFormat && this.skipTrailer)
                                    {
                                        base.PacketReader.d();
                                    }
                                    break;

                                // These values are stored in data as a two-byte type code, a
                                // two-byte length and then the bytes from offset 4; a repeated
                                // value copies n bytes or length + 4 bytes and shares the previous
                                // object entry.
                                case 0x70:
                                case 0x71:
                                case 0x72:
                                    if (repeat)
                                    {
                                        if (prevLengthOffset == 0)
                                        {
                                            Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, column.n);
                                        }
                                        else
                                        {
                                            Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, length + 4);
                                        }
                                        this.objectValues[valueOffset] = this.objectValues[prevValueOffset];
                                    }
                                    else if ((base.dqm.t() >= 6) && (base.PacketReader.e() == 0))
                                    {
                                        // From dqm.t() >= 6 a leading zero size means no value
                                        // bytes: the indicator is read and stored here, and
                                        // continue skips the shared indicator and length stores
                                        // below, leaving the length slot as it was.
                                        indicator = base.PacketReader.d();
                                        if (this.extendedFormat && this.skipTrailer)
                                        {
                                            base.PacketReader.d();
                                        }
                                        if (column.o >= 0)
                                        {
                                            Buffer.BlockCopy(EndianBitConverter.GetBytes(indicator), 0, this.data, indicatorOffset, 2);
                                        }
                                        element = (ushort)(element + 1);
                                        continue;
                                    }
                                    else
                                    {
                                        // At dqm.t() >= 11 with positive descriptorFlags, a
                                        // locator object is built from the stream before the value
                                        // bytes and saved in objectValues.
                                        if ((base.dqm.t() >= 11) && (this.descriptorFlags > 0))
                                        {
                                            this.objectValues[valueOffset] = OracleLobLocator.BuildLocator(base.PacketReader, this.descriptorFlags, column.c);
                                        }
                                        // Value bytes, at most 0x100, go after the 4-byte header;
                                        // the header is then filled with the type code and the
                                        // byte count.
                                        length = base.PacketReader.a(this.data, valueOffset + 4, 0x100);
                                        Buffer.BlockCopy(EndianBitConverter.GetBytes(column.c), 0, this.data, valueOffset, 2);
                                        Buffer.BlockCopy(EndianBitConverter.GetBytes(length), 0, this.data, valueOffset + 2, 2);
                                        indicator = base.PacketReader.d();
                                        if (this.extendedFormat && this.skipTrailer)
                                        {
                                            base.PacketReader.d();
                                        }
                                    }
                                    break;

                                // Fields are read in the order Write sends them: three j() fields,
                                // a c() field, the 32-bit size, another c() field, then the
                                // content. The indicator that follows is consumed but ignored, so
                                // this value is never marked null.
                                case 0x6c:
                                    {
                                        if (repeat)
                                        {
                                            this.objectValues[valueOffset] = this.objectValues[prevValueOffset];
                                            break;
                                        }
                                        base.PacketReader.j();
                                        base.PacketReader.j();
                                        base.PacketReader.j();
                                        base.PacketReader.c();
                                        uint size = base.PacketReader.e();
                                        base.PacketReader.c();
                                        // Content is read only for a positive size; otherwise the
                                        // entry is set to null.
                                        byte[] content = (size > 0) ? base.PacketReader.i() : null;
                                        this.objectValues[valueOffset] = content;
                                        length = 0;
                                        base.PacketReader.d();
                                        if (this.extendedFormat && this.skipTrailer)
                                        {
                                            base.PacketReader.d();
                                        }
                                        indicator = 0;
                                        break;
                                    }
                                // The value is read as one byte array into objectValues; the
                                // following indicator is consumed and indicator is forced to 0, so
                                // it is never null.
                                case 110:
                                    {
                                        if (repeat)
                                        {
                                            this.objectValues[valueOffset] = this.objectValues[prevValueOffset];
                                            break;
                                        }
                                        byte[] content = base.PacketReader.i();
                                        this.objectValues[valueOffset] = content;
                                        length = 0;
                                        base.PacketReader.d();
                                        if (this.extendedFormat && this.skipTrailer)
                                        {
                                            base.PacketReader.d();
                                        }
                                        indicator = 0;
                                        break;
                                    }
                                // Remaining types go through ReadScalarValue, except in extended
                                // format with skipTrailer set when the column's d is not positive:
                                // then no value is read and length is 0.
                                default:
                                    {
                                        if (!this.extendedFormat || (!this.skipTrailer || (column.d > 0)))
                                        {
                                            this.ReadScalarValue(column, repeat, valueOffset, prevValueOffset, prevLengthOffset, ref length);
                                        }
                                        else
                                        {
                                            length = 0;
                                        }
                                        // Fresh values read their indicator after the value; a
                                        // zero-length value is marked null (-1) unless that
                                        // indicator equals 0xc21, in which case it is kept as 0.
                                        if (!repeat)
                                        {
                                            indicator = base.PacketReader.d();
                                            if (this.extendedFormat && this.skipTrailer)
                                            {
                                                base.PacketReader.d();
                                            }
                                            if (length == 0)
                                            {
                                                if (indicator == 0xc21)
                                                {
                                                    indicator = 0;
                                                }
                                                else
                                                {
                                                    indicator = -1;
                                                }
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                        // Indicator and length are stored little-endian, two bytes each, only when
                        // the column has those slots (o >= 0, p > 0); length is truncated to 16
                        // bits. Example: length 300 stores 0x2C, 0x01.
                        if (column.o >= 0)
                        {
                            this.data[indicatorOffset] = (byte)indicator;
                            this.data[indicatorOffset + 1] = (byte)(indicator >> 8);
                        }
                        if (column.p > 0)
                        {
                            this.data[lengthOffset] = (byte)length;
                            this.data[lengthOffset + 1] = (byte)(length >> 8);
                        }
                        element = (ushort)(element + 1);
                    }
                }
            }
            // This row becomes the source for repeated columns in the next Read.
            this.lastRow = this.currentRow;
            this.currentRow++;
        }

        /// <summary>
        /// Copies a repeated value slot from the previous row: n bytes when the column has no
        /// length slot (prevLengthOffset 0), otherwise length bytes, which the caller has already
        /// taken from the previous row's length slot.
        /// </summary>
        private void CopyPrevious(ColumnInfo2 column, int valueOffset, int prevValueOffset, int prevLengthOffset, int length)
        {
            if (prevLengthOffset == 0)
            {
                Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, column.n);
            }
            else
            {
                Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, length);
            }
        }

        /// <summary>
        /// Decodes one fresh value of a scalar type into its slot, or copies it from the previous
        /// row when repeat is set, and reports its size through length. Fixed-width numbers are
        /// written into data little-endian and strings go into objectValues. Indicators are left to
        /// Read, which consumes them after this returns.
        /// </summary>
        private void ReadScalarValue(ColumnInfo2 column, bool repeat, int valueOffset, int prevValueOffset, int prevLengthOffset, ref int length)
        {
            switch (column.c)
            {
                // For these string types length counts characters after decoding, not bytes, and
                // is capped at column.d. Example: 12 decoded characters with d = 10 keep the first
                // 10 and report 10. An empty or absent value stores nothing and leaves length 0.
                case 1:
                case 5:
                case 0x60:
                case 0x61:
                    {
                        if (repeat)
                        {
                            this.objectValues[valueOffset] = this.objectValues[prevValueOffset];
                            break;
                        }
                        byte[] raw = base.PacketReader.i();
                        length = (raw != null) ? raw.Length : 0;
                        if (length > 0)
                        {
                            Encoding encoding;
                            // h == 2 selects the encoding from dqm.l(); otherwise UTF-8 when
                            // dqm.q() is true, else the system default.
                            if (column.h == 2)
                            {
                                encoding = base.dqm.l();
                            }
                            else if (base.dqm.q())
                            {
                                encoding = Encoding.UTF8;
                            }
                            else
                            {
                                encoding = Encoding.Default;
                            }
                            // length is replaced by the character count of the decoded string.
                            string s = encoding.GetString(raw, 0, raw.Length);
                            length = s.Length;
                            if (length > column.d)
                            {
                                length = column.d;
                                s = s.Substring(0, length);
                            }
                            this.objectValues[valueOffset] = s;
                        }
                        break;
                    }
                // In extended format, types 0x68 and 0xd0 decode a p() byte array, and type 11
                // reads o() only when a() reports a positive value; otherwise i() bytes are
                // decoded with DefaultEncodingProvider. The entry is stored even when it is null.
                case 11:
                case 0x68:
                case 0xd0:
                    {
                        if (repeat)
                        {
                            this.objectValues[valueOffset] = this.objectValues[prevValueOffset];
                            break;
                        }
                        string text = null;
                        if (this.extendedFormat)
                        {
                            if ((column.c == 0x68) || (column.c == 0xd0))
                            {
                                byte[] raw = base.PacketReader.p();
                                if ((raw != null) && (raw.Length != 0))
                                {
                                    text = RawStringDecoder.a(raw, raw.Length);
                                }
                            }
                            else if (base.PacketReader.a() > 0)
                            {
                                text = RawStringDecoder.a(base.PacketReader.o());
                            }
                        }
                        else
                        {
                            byte[] raw = base.PacketReader.i();
                            if (raw != null)
                            {
                                text = DefaultEncodingProvider.a().GetString(raw, 0, raw.Length);
                            }
                        }
                        length = (text != null) ? text.Length : 0;
                        this.objectValues[valueOffset] = text;
                        break;
                    }
                // Signed integer sized by n: 8 or more bytes as Int64, 4 to 7 as Int32, 2 or 3 as
                // Int16, otherwise one byte. The stream gives an unsigned magnitude and a sign,
                // and the sign is applied after the range check.
                case 3:
                    {
                        if (repeat)
                        {
                            this.CopyPrevious(column, valueOffset, prevValueOffset, prevLengthOffset, length);
                            break;
                        }
                        // A zero or negative byte count leaves the slot untouched.
                        length = base.PacketReader.a(this.scratch, 0, 0x100);
                        if (length <= 0)
                        {
                            break;
                        }
                        int sign;
                        if (column.n >= 8)
                        {
                            // Widths of 8 or more take a 64-bit magnitude from NumberFormatter.a;
                            // narrower widths use the 32-bit NumberFormatter.b.
                            ulong magnitude = NumberFormatter.a(this.scratch, 0, length, out sign);
                            if (magnitude > 0x7fffffffffffffffUL)
                            {
                                throw new OverflowException("Value was either too large or too small for an Int64.");
                            }
                            // Stored little-endian, byte 0 lowest. Example: magnitude 300 with a
                            // negative sign gives -300, 0xFFFFFFFFFFFFFED4, so bytes 0 and 1 are
                            // 0xD4 and 0xFE and the rest are 0xFF.
                            long value = (sign < 0) ? -((long)magnitude) : ((long)magnitude);
                            this.data[valueOffset + 7] = (byte)(value >> 0x38);
                            this.data[valueOffset + 6] = (byte)(value >> 0x30);
                            this.data[valueOffset + 5] = (byte)(value >> 40);
                            this.data[valueOffset + 4] = (byte)(value >> 0x20);
                            this.data[valueOffset + 3] = (byte)(value >> 0x18);
                            this.data[valueOffset + 2] = (byte)(value >> 0x10);
                            this.data[valueOffset + 1] = (byte)(value >> 8);
                            this.data[valueOffset] = (byte)value;
                            break;
                        }
                        if (column.n >= 4)
                        {
                            uint magnitude = NumberFormatter.b(this.scratch, 0, length, out sign);
                            if (magnitude > 0x7fffffff)
                            {
                                throw new OverflowException("Value was either too large or too small for an Int32.");
                            }
                            // Same layout in four bytes; 0x7fffffff is the largest accepted
                            // magnitude for either sign.
                            int value = (sign < 0) ? -((int)magnitude) : ((int)magnitude);
                            this.data[valueOffset + 3] = (byte)(value >> 0x18);
                            this.data[valueOffset + 2] = (byte)(value >> 0x10);
                            this.data[valueOffset + 1] = (byte)(value >> 8);
                            this.data[valueOffset] = (byte)value;
                            break;
                        }
                        if (column.n >= 2)
                        {
                            // The full magnitude is range-checked, so a magnitude of 65537 raises
                            // an error.
                            uint magnitude = NumberFormatter.b(this.scratch, 0, length, out sign);
                            if (magnitude > 0x7fff)
                            {
                                throw new OverflowException("Value was either too large or too small for an Int16.");
                            }
                            int value = (sign < 0) ? -((int)magnitude) : ((int)magnitude);
                            this.data[valueOffset + 1] = (byte)(value >> 8);
                            this.data[valueOffset] = (byte)value;
                            break;
                        }
                        {
                            // A width below 2 keeps a single byte, with magnitudes up to 0x7f.
                            uint magnitude = NumberFormatter.b(this.scratch, 0, length, out sign);
                            if (magnitude > 0x7f)
                            {
                                throw new OverflowException("Value was either too large or too small for an Int8.");
                            }
                            int value = (sign < 0) ? -((int)magnitude) : ((int)magnitude);
                            this.data[valueOffset] = (byte)value;
                            break;
                        }
                    }
                // Unsigned counterpart of type 3, with the same width steps and little-endian
                // layout.
                case 0x44:
                    {
                        if (repeat)
                        {
                            this.CopyPrevious(column, valueOffset, prevValueOffset, prevLengthOffset, length);
                            break;
                        }
                        // Unsigned types only reject a negative sign; widths below 4 are cut to 16 bits,
                        // unchecked.
                        length = base.PacketReader.a(this.scratch, 0, 0x100);
                        if (length > 0)
                        {
                            int sign;
                            if (column.n >= 8)
                            {
                                ulong value = NumberFormatter.a(this.scratch, 0, length, out sign);
                                if (sign < 0)
                                {
                                    throw new OverflowException("Value can't be negative for UInt64.");
                                }
                                this.data[valueOffset + 7] = (byte)(value >> 0x38);
                                this.data[valueOffset + 6] = (byte)(value >> 0x30);
                                this.data[valueOffset + 5] = (byte)(value >> 40);
                                this.data[valueOffset + 4] = (byte)(value >> 0x20);
                                this.data[valueOffset + 3] = (byte)(value >> 0x18);
                                this.data[valueOffset + 2] = (byte)(value >> 0x10);
                                this.data[valueOffset + 1] = (byte)(value >> 8);
                                this.data[valueOffset] = (byte)value;
                            }
                            else if (column.n >= 4)
                            {
                                uint value = NumberFormatter.b(this.scratch, 0, length, out sign);
                                if (sign < 0)
                                {
                                    throw new OverflowException("Value can't be negative for UInt32.");
                                }
                                this.data[valueOffset + 3] = (byte)(value >> 0x18);
                                this.data[valueOffset + 2] = (byte)(value >> 0x10);
                                this.data[valueOffset + 1] = (byte)(value >> 8);
                                this.data[valueOffset] = (byte)value;
                            }
                            else if (column.n >= 2)
                            {
                                uint value = (ushort)NumberFormatter.b(this.scratch, 0, length, out sign);
                                if (sign < 0)
                                {
                                    throw new OverflowException("Value can't be negative for UInt16.");
                                }
                                this.data[valueOffset + 1] = (byte)(value >> 8);
                                this.data[valueOffset] = (byte)value;
                            }
                            else
                            {
                                uint value = (ushort)NumberFormatter.b(this.scratch, 0, length, out sign);
                                if (sign < 0)
                                {
                                    throw new OverflowException("Value can't be negative for UInt8.");
                                }
                                this.data[valueOffset] = (byte)value;
                            }
                        }
                        break;
                    }
                // The decimal bytes are converted by NumberFormatter to a double and stored as 8
                // bytes; a repeated value copies 8 bytes.
                case 4:
                    if (repeat)
                    {
                        Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, 8);
                        break;
                    }
                    length = base.PacketReader.a(this.scratch, 0, 0x100);
                    if (length > 0)
                    {
                        Buffer.BlockCopy(EndianBitConverter.GetBytes(NumberFormatter.a(this.scratch, 0, length)), 0, this.data, valueOffset, 8);
                    }
                    break;

                // These types keep a length byte at the value offset followed by the raw bytes; a
                // repeated value reads that byte and copies it together with the bytes. Example: a
                // length byte of 7 copies 8 bytes.
                case 2:
                case 6:
                case 0xbb:
                case 0xbc:
                case 0xe8:
                    if (repeat)
                    {
                        length = this.data[prevValueOffset];
                        Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, length + 1);
                        break;
                    }
                    // Reads up to 0x100 bytes after the length byte and then records the count in
                    // it; a non-positive count leaves the slot as it was.
                    length = base.PacketReader.a(this.data, valueOffset + 1, 0x100);
                    if (length <= 0)
                    {
                        break;
                    }
                    this.data[valueOffset] = (byte)length;
                    break;

                // 4-byte float decoded by OracleBinaryConverter from the wire bytes in scratch and
                // stored through EndianBitConverter.
                case 0x15:
                    if (repeat)
                    {
                        Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, 4);
                        break;
                    }
                    length = base.PacketReader.a(this.scratch, 0, 0x100);
                    if (length > 0)
                    {
                        Buffer.BlockCopy(EndianBitConverter.GetBytes(OracleBinaryConverter.ReadBinaryFloat(this.scratch, 0)), 0, this.data, valueOffset, 4);
                    }
                    break;

                case 0x16:
                    if (repeat)
                    {
                        Buffer.BlockCopy(this.data, prevValueOffset, this.data, valueOffset, 8);
                        break;
                    }
                    length = base.PacketReader.a(this.scratch, 0, 0x100);
                    if (length > 0)
                    {
                        // Same as type 0x15 with 8 bytes and ReadBinaryDouble.
                        Buffer.BlockCopy(EndianBitConverter.GetBytes(OracleBinaryConverter.ReadBinaryDouble(this.scratch, 0)), 0, this.data, valueOffset, 8);
                    }
                    break;

                // Raw bytes are read straight into the value slot with no header.
                case 0xbd:
                case 0xbe:
                    if (repeat)
                    {
                        this.CopyPrevious(column, valueOffset, prevValueOffset, prevLengthOffset, length);
                        break;
                    }
                    length = base.PacketReader.a(this.data, valueOffset, 0x100);
                    break;

                // Seven-byte value: the first two bytes arrive each offset by 100 and are combined
                // into one 16-bit little-endian number, bytes 4 to 6 arrive one higher and are
                // decremented, and bytes 2 and 3 stay as read. Example: 112 and 103 give (12 *
                // 100) + 3 = 1203, stored as 0xB3, 0x04. Write reverses each step.
                case 0x9c:
                    if (repeat)
                    {
                        this.CopyPrevious(column, valueOffset, prevValueOffset, prevLengthOffset, length);
                        break;
                    }
                    length = base.PacketReader.a(this.data, valueOffset, 0x100);
                    if (length > 0)
                    {
                        int year = ((this.data[valueOffset] - 100) * 100) + this.data[valueOffset + 1] - 100;
                        this.data[valueOffset] = (byte)year;
                        this.data[valueOffset + 1] = (byte)(year >> 8);
                        this.data[valueOffset + 4] = (byte)(this.data[valueOffset + 4] - 1);
                        this.data[valueOffset + 5] = (byte)(this.data[valueOffset + 5] - 1);
                        this.data[valueOffset + 6] = (byte)(this.data[valueOffset + 6] - 1);
                    }
                    break;

                // Other types copy the raw bytes into the slot, capped at n bytes.
                default:
                    {
                        if (repeat)
                        {
                            this.CopyPrevious(column, valueOffset, prevValueOffset, prevLengthOffset, length);
                            break;
                        }
                        byte[] raw = base.PacketReader.i();
                        length = (raw != null) ? raw.Length : 0;
                        // Example: a 20-byte value in a column with n = 16 copies 16 bytes and
                        // reports 16.
                        if (length >= column.n)
                        {
                            length = column.n;
                        }
                        if (raw != null)
                        {
                            Buffer.BlockCopy(raw, 0, this.data, valueOffset, length);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Consumes the description that precedes the 16-bit value for types 0x66 and 0x74 in
        /// extended format: a header, a column count, one ParameterDescribeMessage plus fixed
        /// fields per column, and closing fields. Nothing read is kept; the method only advances
        /// the reader, so the sequence of reads and the dqm.t() thresholds must match the stream
        /// exactly or every following value is misread.
        /// </summary>
        private void ReadCursorDescription(byte[] A_0, int A_1)
        {
            base.PacketReader.b();
            base.PacketReader.c();
            // A count of zero or less skips the per-column loop and the b() read before it.
            short columnCount = base.PacketReader.d();
            if (columnCount > 0)
            {
                base.PacketReader.b();
                for (short i = 0; i < columnCount; i = (short)(i + 1))
                {
                    // Each column entry is parsed by a throwaway ParameterDescribeMessage sharing
                    // this reader's dqm and descriptorFlags.
                    new ParameterDescribeMessage(base.dqm, default(ColumnInfo2), true, this.descriptorFlags).Read();
                    base.PacketReader.a();
                    base.PacketReader.a();
                    base.PacketReader.j();
                    base.PacketReader.j();
                    base.PacketReader.j();
                    // Per-column extras: one c() field from dqm.t() 9 and one e() field from 12.
                    if (base.dqm.t() >= 9)
                    {
                        base.PacketReader.c();
                        if (base.dqm.t() >= 12)
                        {
                            base.PacketReader.e();
                        }
                    }
                }
            }
            // Closing fields grow with dqm.t(): one j() always, two f() from 9, two more from 10,
            // and a j() from 11.
            base.PacketReader.j();
            if (base.dqm.t() >= 9)
            {
                base.PacketReader.f();
                base.PacketReader.f();
                if (base.dqm.t() >= 10)
                {
                    base.PacketReader.f();
                    base.PacketReader.f();
                    if (base.dqm.t() >= 11)
                    {
                        base.PacketReader.j();
                    }
                }
            }
        }

        /// <summary>
        /// Switches the stream layout described on the extendedFormat field; the constructor does
        /// not set it.
        /// </summary>
        public bool ExtendedFormat
        {
            get
            {
                return this.extendedFormat;
            }
            set
            {
                this.extendedFormat = value;
            }
        }

        /// <summary>
        /// Encodes the row at currentRow into the packet stream, led by a 7 byte. Each column
        /// selected by rowMask bit 0x20 is written in order; long types 8 and 0x18 with n above
        /// dqm.s() are held back and written by the second loop after all other columns. Unlike
        /// Read, Write uses neither columnIndexes nor nullBitmap and leaves lastRow alone.
        /// </summary>
        public override void Write()
        {
            int count;
            base.PacketWriter.a((byte)7);
            // The column count comes from rowMask when set, otherwise from columns.
            if (this.rowMask != null)
            {
                count = this.rowMask.Length;
            }
            else
            {
                count = this.columns.Length;
            }
            for (int index = 0; index < count; index++)
            {
                if ((this.rowMask == null) || ((this.rowMask[index] & 0x20) != 0))
                {
                    int elementCount;
                    ColumnInfo2 column = this.columns[index];
                    // A positive aa makes the column an array: ab is written first and aa elements
                    // follow. Type 0 without an array writes nothing; every other column writes
                    // one element.
                    if (column.aa > 0)
                    {
                        base.PacketWriter.b(column.ab);
                        elementCount = column.aa;
                    }
                    else if (column.c == 0)
                    {
                        elementCount = 0;
                    }
                    else
                    {
                        elementCount = 1;
                    }
                    for (ushort element = 0; element < elementCount; element = (ushort)(element + 1))
                    {
                        int valueOffset;
                        int indicatorOffset;
                        // Offsets follow the same per-row or per-element rule as in Read.
                        if (column.ab == 0)
                        {
                            valueOffset = column.m + (this.currentRow * column.q);
                            indicatorOffset = column.o + (this.currentRow * column.r);
                        }
                        else
                        {
                            valueOffset = column.m + (element * column.q);
                            indicatorOffset = column.o + (element * column.r);
                        }
                        int offset = 0;
                        int length = 0;
                        byte[] buffer = null;
                        switch (column.c)
                        {
                            // Written as a counted byte string whatever the indicator: {0} for
                            // zero, {1, low} when the high byte is zero, else {2, high, low}.
                            // Example: 0x0105 is sent as 2, 0x01, 0x05.
                            case 0x66:
                            case 0x74:
                                if ((this.data[valueOffset] == 0) && (this.data[valueOffset + 1] == 0))
                                {
                                    buffer = new byte[] { 0 };
                                }
                                else if (this.data[valueOffset + 1] == 0)
                                {
                                    buffer = new byte[] { 1, this.data[valueOffset] };
                                }
                                else
                                {
                                    buffer = new byte[] { 2, this.data[valueOffset + 1], this.data[valueOffset] };
                                }
                                length = buffer.Length;
                                base.PacketWriter.a(buffer, offset, length);
                                continue;

                            // Long data whose n is at or below dqm.s() is written here in
                            // segmented form; larger ones wait for the loop after the columns.
                            case 8:
                            case 0x18:
                                if (column.n <= base.dqm.s())
                                {
                                    this.WriteLongData(column, index, this.currentRow, element);
                                }
                                continue;

                            // Sent as three empty e() fields, a zero ushort, the 32-bit size, a
                            // ushort 1 and then the bytes, in the field order Read expects; a null
                            // entry sends size 0 with no content.
                            case 0x6c:
                                {
                                    byte[] content = (byte[])this.objectValues[valueOffset];
                                    int size = (content == null) ? 0 : content.Length;
                                    base.PacketWriter.e(null);
                                    base.PacketWriter.e(null);
                                    base.PacketWriter.e(null);
                                    base.PacketWriter.a((ushort)0);
                                    base.PacketWriter.a((uint)size);
                                    base.PacketWriter.a((ushort)1);
                                    if (size > 0)
                                    {
                                        base.PacketWriter.a(content, 0, size);
                                    }
                                    continue;
                                }
                        }
                        // Other types are encoded only when the column has no indicator slot or
                        // its indicator is zero; a nonzero indicator sends a null buffer.
                        if ((column.o < 0) || ((this.data[indicatorOffset] == 0) && (this.data[indicatorOffset + 1] == 0)))
                        {
                            switch (column.c)
                            {
                                case 1:
                                case 5:
                                case 11:
                                case 0x60:
                                case 0x61:
                                case 0x68:
                                    {
                                        if (column.p != 0)
                                        {
                                            int lengthOffset;
                                            if (column.ab == 0)
                                            {
                                                lengthOffset = column.p + (this.currentRow * column.s);
                                            }
                                            else
                                            {
                                                lengthOffset = column.p + (element * column.s);
                                            }
                                            EndianBitConverter.ToInt16(this.data, lengthOffset);
                                        }
                                        // h == 2 uses the dqm.l() encoding and all others dqm.p();
                                        // a missing string is sent as an empty one.
                                        Encoding encoding = (column.h == 2) ? base.dqm.l() : base.dqm.p();
                                        string s = (string)this.objectValues[valueOffset];
                                        if (s == null)
                                        {
                                            s = "";
                                        }
                                        buffer = encoding.GetBytes(s);
                                        length = buffer.Length;
                                        break;
                                    }
                                // Signed integers are read from data at the width n gives (below
                                // 2, 2 to 3, 4 to 7, 8 or more) and encoded by NumberFormatter as
                                // a magnitude and a sign flag.
                                case 3:
                                    // The encoded number is built in scratch and sent from there
                                    // by the buffer write at the end of the element.
                                    buffer = this.scratch;
                                    if (column.n < 2)
                                    {
                                        sbyte value = (sbyte)this.data[valueOffset];
                                        if (value >= 0)
                                        {
                                            length = NumberFormatter.a((uint)value, buffer, 0, true);
                                        }
                                        else
                                        {
                                            length = NumberFormatter.a((uint)(-value), buffer, 0, false);
                                        }
                                    }
                                    else if (column.n < 4)
                                    {
                                        // Values at or above zero use the positive flag; negative
                                        // ones are negated first. Example: -300 is encoded as
                                        // magnitude 300 with the flag false.
                                        short value = EndianBitConverter.ToInt16(this.data, valueOffset);
                                        if (value >= 0)
                                        {
                                            length = NumberFormatter.a((uint)value, buffer, 0, true);
                                        }
                                        else
                                        {
                                            length = NumberFormatter.a((uint)(-value), buffer, 0, false);
                                        }
                                    }
                                    else if (column.n < 8)
                                    {
                                        int value = EndianBitConverter.ToInt32(this.data, valueOffset);
                                        if (value > 0)
                                        {
                                            length = NumberFormatter.a((uint)value, buffer, 0, true);
                                        }
                                        else if (value == int.MinValue)
                                        {
                                            // Negating int.MinValue would overflow, so the
                                            // magnitude 0x7fffffff is encoded and the output byte
                                            // at index 5 is then overwritten; the Int64 branch
                                            // does the same at index 10.
                                            length = NumberFormatter.a(0x7fffffffU, buffer, 0, false);
                                            buffer[5] = 0x35;
                                        }
                                        else
                                        {
                                            length = NumberFormatter.a((uint)(-value), buffer, 0, false);
                                        }
                                    }
                                    else
                                    {
                                        long value = EndianBitConverter.ToInt64(this.data, valueOffset);
                                        if (value > 0L)
                                        {
                                            length = NumberFormatter.a((ulong)value, buffer, 0, true);
                                        }
                                        else if (value == long.MinValue)
                                        {
                                            length = NumberFormatter.a(0x7fffffffffffffffUL, buffer, 0, false);
                                            buffer[10] = 0x5d;
                                        }
                                        else
                                        {
                                            length = NumberFormatter.a((ulong)(-value), buffer, 0, false);
                                        }
                                    }
                                    break;

                                // Unsigned values are encoded with the positive flag in every
                                // width.
                                case 0x44:
                                    buffer = this.scratch;
                                    if (column.n < 2)
                                    {
                                        length = NumberFormatter.a((uint)this.data[valueOffset], buffer, 0, true);
                                    }
                                    else if (column.n < 4)
                                    {
                                        length = NumberFormatter.a((uint)EndianBitConverter.ToUInt16(this.data, valueOffset), buffer, 0, true);
                                    }
                                    else if (column.n < 8)
                                    {
                                        length = NumberFormatter.a(EndianBitConverter.ToUInt32(this.data, valueOffset), buffer, 0, true);
                                    }
                                    else
                                    {
                                        length = NumberFormatter.a(EndianBitConverter.ToUInt64(this.data, valueOffset), buffer, 0, true);
                                    }
                                    break;

                                // The stored double is converted back to the decimal form by
                                // NumberFormatter.
                                case 4:
                                    buffer = this.scratch;
                                    length = NumberFormatter.a(EndianBitConverter.ToDouble(this.data, valueOffset), buffer, 0);
                                    break;

                                // Type 6 sends the bytes after the stored length byte, with that
                                // byte as the count.
                                case 6:
                                    length = this.data[valueOffset];
                                    buffer = this.data;
                                    offset = valueOffset + 1;
                                    break;

                                case 0x15:
                                    // Float and double are converted into scratch in the binary
                                    // wire form, 4 and 8 bytes long.
                                    OracleBinaryConverter.WriteBinaryFloat(this.scratch, 0, EndianBitConverter.ToSingle(this.data, valueOffset));
                                    buffer = this.scratch;
                                    length = 4;
                                    break;

                                case 0x16:
                                    OracleBinaryConverter.WriteBinaryDouble(this.scratch, 0, EndianBitConverter.ToDouble(this.data, valueOffset));
                                    buffer = this.scratch;
                                    length = 8;
                                    break;

                                // A zero stored length sends null. Otherwise the bytes after the
                                // 4-byte header are sent; from dqm.t() >= 6 a 32-bit length is
                                // written first, taken from the first two value bytes read
                                // big-endian plus 2. Example: first bytes 0x00, 0x28 give 42.
                                case 0x70:
                                case 0x71:
                                case 0x72:
                                    length = EndianBitConverter.ToInt16(this.data, valueOffset + 2);
                                    if (length == 0)
                                    {
                                        buffer = null;
                                        break;
                                    }
                                    buffer = this.data;
                                    offset = valueOffset + 4;
                                    if (base.dqm.t() < 6)
                                    {
                                        break;
                                    }
                                    length = (this.data[offset] * 256) + this.data[offset + 1] + 2;
                                    base.PacketWriter.a((uint)length);
                                    break;

                                // Type 0x6e sends the byte array from objectValues at its full
                                // length.
                                case 0x6e:
                                    buffer = (byte[])this.objectValues[valueOffset];
                                    length = buffer.Length;
                                    break;

                                // A column with n of 0 sends null; otherwise the stored length
                                // byte gives the count, capped at 11 except for type 0xbc, and the
                                // bytes after it are sent.
                                case 0xbb:
                                case 0xbc:
                                case 0xe8:
                                    length = column.n;
                                    if (length == 0)
                                    {
                                        buffer = null;
                                        break;
                                    }
                                    length = this.data[valueOffset];
                                    if ((column.c != 0xbc) && (length > 11))
                                    {
                                        length = 11;
                                    }
                                    buffer = this.data;
                                    offset = valueOffset + 1;
                                    break;

                                // Sent as n raw bytes from the slot, or null when n is 0.
                                case 0xbd:
                                case 0xbe:
                                    length = column.n;
                                    if (length == 0)
                                    {
                                        buffer = null;
                                        break;
                                    }
                                    buffer = this.data;
                                    offset = valueOffset;
                                    break;

                                // Reverses the Read conversion: a zero 16-bit number sends null;
                                // otherwise it is split into hundreds and remainder, each plus
                                // 100, bytes 2 and 3 are copied and bytes 4 to 6 get 1 added.
                                // Example: 1203 gives 112 and 103.
                                case 0x9c:
                                    {
                                        if ((this.data[valueOffset] == 0) && (this.data[valueOffset + 1] == 0))
                                        {
                                            buffer = null;
                                            break;
                                        }
                                        buffer = this.scratch;
                                        // The 16-bit number is rebuilt from the little-endian pair
                                        // that Read stored.
                                        short year = (short)((this.data[valueOffset + 1] << 8) + this.data[valueOffset]);
                                        buffer[0] = (byte)((year / 100) + 100);
                                        buffer[1] = (byte)((year % 100) + 100);
                                        buffer[2] = this.data[valueOffset + 2];
                                        buffer[3] = this.data[valueOffset + 3];
                                        buffer[4] = (byte)(this.data[valueOffset + 4] + 1);
                                        buffer[5] = (byte)(this.data[valueOffset + 5] + 1);
                                        buffer[6] = (byte)(this.data[valueOffset + 6] + 1);
                                        length = 7;
                                        break;
                                    }
                                // Other types send the slot's bytes, counted by the length slot
                                // when the column has one, else by n.
                                default:
                                    if (column.p != 0)
                                    {
                                        int lengthOffset;
                                        if (column.ab == 0)
                                        {
                                            lengthOffset = column.p + (this.currentRow * column.s);
                                        }
                                        else
                                        {
                                            lengthOffset = column.p + (element * column.s);
                                        }
                                        // The length slot is read as a signed 16-bit value.
                                        length = EndianBitConverter.ToInt16(this.data, lengthOffset);
                                    }
                                    else
                                    {
                                        length = column.n;
                                    }
                                    buffer = this.data;
                                    offset = valueOffset;
                                    break;
                            }
                        }
                        else
                        {
                            buffer = null;
                        }
                        // Every path that reaches here, nulls included, ends with one buffer write
                        // for the element.
                        base.PacketWriter.a(buffer, offset, length);
                    }
                }
            }
            // Second pass: long columns above the dqm.s() size limit are sent after all other
            // columns of the row, always as element 0.
            for (int index = 0; index < count; index++)
            {
                ColumnInfo2 column = this.columns[index];
                if (((this.rowMask == null) || ((this.rowMask[index] & 0x20) != 0)) && ((column.c == 8) || (column.c == 0x18)))
                {
                    if (column.n > base.dqm.s())
                    {
                        this.WriteLongData(column, index, this.currentRow, 0);
                    }
                }
            }
            // Only currentRow advances here; lastRow is left to Read.
            this.currentRow++;
        }

        /// <summary>
        /// Lets the caller reposition the reader; Read and Write both work at this row and then
        /// increment it.
        /// </summary>
        public int CurrentRow
        {
            get
            {
                return this.currentRow;
            }
            set
            {
                this.currentRow = value;
            }
        }

        /// <summary>
        /// Sets the skipTrailer field; see it for what it changes in Read.
        /// </summary>
        public bool SkipTrailer
        {
            set
            {
                this.skipTrailer = value;
            }
        }

        /// <summary>
        /// Replaces the per-column flags; its length becomes the column count for both Read and
        /// Write.
        /// </summary>
        public uint[] RowMask
        {
            set
            {
                this.rowMask = value;
            }
        }

        /// <summary>
        /// Set before Read to copy unmarked columns from LastRow; it has no effect while
        /// columnIndexes is in use.
        /// </summary>
        public byte[] NullBitmap
        {
            set
            {
                this.nullBitmap = value;
            }
        }

        /// <summary>
        /// Sets the source row for repeated columns; -1 stops Read from computing previous-row
        /// offsets.
        /// </summary>
        public int LastRow
        {
            set
            {
                this.lastRow = value;
            }
        }
    }
}
