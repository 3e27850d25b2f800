/*
 * Wraps an Oracle LOB locator and carries out LOB operations on it over the session's wire stream.
 * Some operations use direct requests with numeric opcodes: create or free a temporary LOB, query
 * the length, read and write. The others run anonymous PL/SQL blocks against dbms_lob with the
 * locator bound as a parameter, then copy back the locator the server returns. A locator comes
 * from server-supplied bytes, from a newly created temporary LOB, or, for types 0x72 and 0x73,
 * from BFILENAME in LoadLocator. Prefetched data built by BuildLocator may sit in cachedData; the
 * first read answers from it and then drops it, and each write drops it before sending.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{
    internal class OracleLobLocator : ConvertedValue
    {
        /// <summary>
        /// Raw locator bytes sent with every request and bound to every PL/SQL call; null until
        /// supplied or built, and HasValue reports only whether this is non-null.
        /// </summary>
        private byte[] locator;
        /// <summary>
        /// Type code: 112 (0x70) is the type whose reads and writes go through text encodings, 113
        /// (0x71) is passed through as raw bytes, and 0x72 and 0x73 are the only types the file
        /// methods accept.
        /// </summary>
        private short lobType;
        /// <summary>
        /// Same value as the 0x7f00 cap that WriteBytes puts on a single write chunk.
        /// </summary>
        private const int MaxChunkSize = 32512;
        /// <summary>
        /// 1000 (0x3e8) means two client bytes per character: ReadBytes and WriteBytes halve byte
        /// counts into character counts and double them back, and ConvertToClientBytes emits raw
        /// UTF-16 code units; 0 leaves the width to the wire stream's charset.
        /// </summary>
        private ushort charsetId;
        /// <summary>
        /// 1 unless form 2 or create mode c is given; steers GetCharEncoding and the charset query
        /// in CreateTemporaryLob, and is handed to every converter built for a PL/SQL bind.
        /// </summary>
        private int charsetForm;
        /// <summary>
        /// The session's wire stream. It supplies the encodings p(), l() and n(), and it is the
        /// lock object that keeps each request's write and response read from interleaving with
        /// other requests locked on it.
        /// </summary>
        private ConnectionContext connectionContext;
        /// <summary>
        /// Prefetched block in the BuildLocator layout: total length at 0, LOB length at 4, chunk
        /// size at 8, charset at 12, form byte at 14, content from 15.
        /// </summary>
        private byte[] cachedData;
        /// <summary>
        /// Used only for types 0x72 and 0x73: LoadLocator passes directory and fileName to
        /// BFILENAME when locator is null, and GetFilePath returns them in that case.
        /// </summary>
        private string directory;
        private string fileName;


        /// <summary>
        /// Starts with no locator and no prefetched data, in form 1; charsetId still follows the
        /// rule of the constructor it chains to.
        /// </summary>
        public OracleLobLocator(OracleSession session, short type) : this(session, type, null, null, 1)
        {
        }

        /// <summary>
        /// charsetId becomes 1000 only for type 112 when the provider reports Unicode support or
        /// form is 2; for example, type 112 in form 1 without Unicode support gets 0, and type 113
        /// always gets 0.
        /// </summary>
        internal OracleLobLocator(ConnectionContext2 context, short type, byte[] locatorBytes, byte[] data, int form) : base(context)
        {
            // The context must be an OracleSession, or the cast throws InvalidCastException.
            connectionContext = ((OracleSession)context).WireStream;
            directory = String.Empty;
            fileName = String.Empty;
            lobType = type;
            locator = locatorBytes;
            charsetForm = form;
            if ((context.GetProvider().IsUnicodeSupported() || form == 2) && (type == 112))
            {
                charsetId = 1000;
            }
            else
            {
                charsetId = 0;
            }
            cachedData = data;
        }

        /// <summary>
        /// Mode mapping: a gives type 113, form 1, charsetId 0; b gives type 112, form 1, charsetId
        /// 1000 only with Unicode support; c gives type 112, form 2, charsetId 1000. A temporary
        /// LOB is then created on the server at once, so construction costs a round trip.
        /// </summary>
        public OracleLobLocator(ConnectionContext2 context, LobCreateMode mode, bool reserved) : base(context)
        {
            connectionContext = ((OracleSession)context).WireStream;
            directory = String.Empty;
            fileName = String.Empty;
            charsetId = 0;
            charsetForm = 1;
            if (mode == LobCreateMode.c)
            {
                charsetForm = 2;
                charsetId = 1000;
            }
            if ((context.GetProvider().IsUnicodeSupported()) && (mode != LobCreateMode.a))
            {
                charsetId = 1000;
            }
            if ((mode == LobCreateMode.b) || (mode == LobCreateMode.c))
            {
                lobType = 112;
            }
            else
            {
                lobType = 113;
            }
            CreateTemporaryLob(ref locator, charsetId, charsetForm);
        }

        /// <summary>
        /// Allocates an 86-byte locator and sends opcode 0x110 with it as the request buffer. The
        /// charset argument is replaced before use: 0 for type 113, otherwise the wire stream's k()
        /// for form 2 or o() for other forms. A nonzero charset sends the form as size hint, offset
        /// 112 and the charset as batch count; zero sends offset 113 and batch count 1. The return
        /// value is always 86.
        /// </summary>
        private int CreateTemporaryLob(ref byte[] lobLocator, int charset, int form)
        {
            lobLocator = new byte[86];
            lobLocator[1] = 84;
            lock (connectionContext)
            {
                // Takes its buffer from lobLocator, which the ref parameter has just pointed at
                // the new 86-byte array, so the caller's field and the request share one array.
                ExecuteRequest request = new ExecuteRequest(0x110, lobLocator, 0, lobLocator.Length, ((OracleSession)h()).WireStream);
                if (lobType == 113)
                {
                    charset = 0;
                }
                else
                {
                    if (charsetForm == 2)
                    {
                        charset = ((OracleSession)h()).WireStream.k();
                    }
                    else
                    {
                        charset = ((OracleSession)h()).WireStream.o();
                    }
                }
                if (charset != 0)
                {
                    request.SetPayloadLength(10);
                    request.SetSizeHint((long)form);
                    request.SetOffset(112);
                    request.SetUseLongData(true);
                    request.SetChecksum(10L);
                    request.SetUseBinds(true);
                    request.SetBatchCount((short)charset);
                }
                else
                {
                    request.SetOffset(113);
                    request.SetUseLongData(true);
                    request.SetChecksum(10L);
                    request.SetUseBinds(true);
                    request.SetBatchCount((short)1);
                }
                request.WriteRequest();
                request.ReadResponse();
            }
            return 86;
        }
        /// <summary>
        /// Sends opcode 0x111 with the current locator, then nulls it so HasValue turns false and
        /// ReleaseResources will not send a second free.
        /// </summary>
        private void FreeTemporaryLob()
        {
            lock (connectionContext)
            {
                ExecuteRequest request = new ExecuteRequest(0x111, locator, 0, locator.Length, ((OracleSession)h()).WireStream);
                request.WriteRequest();
                request.ReadResponse();
                locator = null;
            }
        }

        /// <summary>
        /// Does nothing without a locator. Otherwise it drops any prefetch and asks the server
        /// through IsTemporary, which is a PL/SQL round trip on every call; only temporary LOBs are
        /// then freed.
        /// </summary>
        public override void ReleaseResources()
        {
            if (!HasValue())
            {
                return;
            }
            ClearCachedLocator();
            if (IsTemporary())
            {
                FreeTemporaryLob();
            }
        }

        /// <summary>
        /// Inline data sits in the locator itself: it needs at least 102 bytes and byte 0x65 equal
        /// to 1. The length is big-endian in bytes 0x5e and 0x5f, so 0x01 and 0x2C give 300. Any
        /// other locator gives 0, and callers then ask the server.
        /// </summary>
        private int GetInlineLength()
        {
            if (LoadLocator().Length < 102)
            {
                return 0;
            }
            if (LoadLocator()[0x65] != 1)
            {
                return 0;
            }
            return (LoadLocator()[0x5e] << 8) + LoadLocator()[0x5f];
        }

        /// <summary>
        /// With a prefetch, the LOB length comes from offset 4 of cachedData and no request is
        /// made. Otherwise opcode 1 is sent with the checksum field zeroed, and the server's length
        /// comes back in that same field.
        /// </summary>
        private long QueryLength()
        {
            if (cachedData != null)
            {
                return EndianBitConverter.ToUInt32(cachedData, 4);
            }
            lock (connectionContext)
            {
                ExecuteRequest request = new ExecuteRequest(1, LoadLocator(), 0, LoadLocator().Length, ((OracleSession)h()).WireStream);
                request.SetUseLongData(true);
                request.SetChecksum(0L);
                request.WriteRequest();
                request.ReadResponse();
                return request.GetChecksum();
            }
        }

        /// <summary>
        /// Picks the decoder by server version prefix and direction. Bit 0x80 of locator byte 6
        /// selects UTF-16: little-endian for versions 08.01.06 and 08.01.07, big-endian otherwise.
        /// In form 2, writes to 08.01 use p() and everything else uses l(). Otherwise n() serves
        /// writes to 09. and reads from 08.01, and p() covers the rest.
        /// </summary>
        private Encoding GetCharEncoding(bool reading)
        {
            // A non-null locator is required, since byte 6 of it is read right after.
            string version = h().j();
            if ((locator[6] & 0x80) == 0x80)
            {
                if (version.StartsWith("08.01.07") || version.StartsWith("08.01.06"))
                {
                    return Encoding.Unicode;
                }
                else
                {
                    return Encoding.BigEndianUnicode;
                }
            }
            else if (charsetForm == 2)
            {
                if (!reading && version.StartsWith("08.01"))
                {
                    return connectionContext.p();
                }
                else
                {
                    return connectionContext.l();
                }
            }
            else if ((!reading && version.StartsWith("09.")) || (reading && version.StartsWith("08.01")))
            {
                return connectionContext.n();
            }
            else
            {
                return connectionContext.p();
            }
        }

        /// <summary>
        /// Offsets and counts are in bytes. When charsetId is 1000 they are halved into characters
        /// for the server and the result doubled back: count 100 at offset 40 reads 50 characters
        /// at character offset 20. The result is then 100 if all 50 arrive.
        /// </summary>
        public override int ReadBytes(int offset, byte[] buffer, int bufferOffset, int count)
        {
            if (count == 0)
            {
                return 0;
            }
            int inlineLength = GetInlineLength();
            if (inlineLength == 0)
            {
                if (CharsetForm() == 1000)
                {
                    count /= 2;
                    offset /= 2;
                }
                count = ReadFromServer(offset, buffer, bufferOffset, count);
                if (CharsetForm() == 1000)
                {
                    count *= 2;
                }
                return count;
            }
            // Inline path: offset equal to the inline length yields 0 bytes, and a larger one
            // throws. With inline length 300, offset 250 and count 100, count is clipped to 50 and
            // copied from locator index 0x66 + 250.
            if (offset > inlineLength)
            {
                throw new ArgumentException();
            }
            if (count > (inlineLength - offset))
            {
                count = inlineLength - offset;
            }
            Array.Copy(LoadLocator(), 0x66 + offset, buffer, bufferOffset, count);
            return count;
        }

        /// <summary>
        /// Decodes the server bytes with the given encoding. For charsetId 0x3e8 (1000) it returns
        /// the in-memory UTF-16 code units, two bytes per character. Otherwise it re-encodes with
        /// the wire stream's p() encoding.
        /// </summary>
        private byte[] ConvertToClientBytes(Encoding encoding, byte[] data, int offset, int count)
        {
            char[] chars = encoding.GetChars(data, offset, count);
            byte[] result;
            if (charsetId == 0x3e8)
            {
                result = new byte[chars.Length * 2];
                Buffer.BlockCopy(chars, 0, result, 0, chars.Length * 2);
                return result;
            }
            return connectionContext.p().GetBytes(chars);
        }

        /// <summary>
        /// Reads count units starting at the zero-based offset, from cachedData if usable or else
        /// with opcode 2. The data is converted to client bytes for type 112 and copied into
        /// buffer. The return is bytes copied divided by bytesPerChar, so 50 UTF-16 characters
        /// arriving as 100 bytes return 50.
        /// </summary>
        public int ReadFromServer(int offset, byte[] buffer, int bufferOffset, int count)
        {
            lock (connectionContext)
            {
                Encoding encoding = null;
                int bytesPerChar = 1;
                int charWidth = 1;
                if (lobType == 112)
                {
                    encoding = GetCharEncoding(true);
                    if (charsetId == 1000)
                    {
                        bytesPerChar = 2;
                        charWidth = 2;
                    }
                    else if (charsetId != 0)
                    {
                        bytesPerChar = NetProtocol.GetDefaultByteCount(charsetId);
                        charWidth = NetProtocol.GetCharByteCount(charsetId);
                    }
                    else
                    {
                        bytesPerChar = NetProtocol.GetDefaultByteCount(((OracleSession)h()).WireStream.m());
                        charWidth = NetProtocol.GetCharByteCount(((OracleSession)h()).WireStream.m());
                    }
                }
                else
                {
                    bytesPerChar = charWidth = 1;
                }
                // For any positive count the server is asked for exactly count units.
                int amount = count > 0 ? count : (count / charWidth);
                int readCount = 0;
                byte[] data = null;
                // The prefetch is usable when it holds content (longer than the 15-byte header) or
                // records a LOB length of 0; a header-only block for a non-empty LOB falls through
                // to the server.
                if ((cachedData != null) && ((cachedData.Length > 15) || (EndianBitConverter.ToUInt32(cachedData, 4) == 0)))
                {
                    readCount = EndianBitConverter.ToInt32(cachedData, 4);
                    if (lobType == 112)
                    {
                        ushort charset = EndianBitConverter.ToUInt16(cachedData, 12);
                        byte form = cachedData[14];
                        // Charset and form come from the prefetch header, not from this object's
                        // fields, because the prefetched bytes were encoded by the server as
                        // described there.
                        if ((charset == 1000) || (form == 2))
                        {
                            encoding = Encoding.BigEndianUnicode;
                        }
                        else if (NetProtocol.IsTransientCode(charset))
                        {
                            encoding = Encoding.UTF8;
                        }
                        else
                        {
                            encoding = connectionContext.p();
                        }
                        // Only type 112 content is re-encoded; other types copy the bytes after
                        // the 15-byte header unchanged.
                        data = ConvertToClientBytes(encoding, cachedData, 15, cachedData.Length - 15);
                    }
                    else
                    {
                        data = new byte[cachedData.Length - 15];
                        Buffer.BlockCopy(cachedData, 15, data, 0, cachedData.Length - 15);
                    }
                }
                else
                {
                    // The value from x() is saved and d(0) applied for the duration of the
                    // request, and finally restores it even if the request throws.
                    int savedState = connectionContext.x();
                    connectionContext.d(0);
                    try
                    {
                        ExecuteRequest request = new ExecuteRequest(2, LoadLocator(), 0, LoadLocator().Length, ((OracleSession)h()).WireStream);
                        request.SetUseLongData(true);
                        request.SetChecksum((long)amount);
                        // The zero-based offset goes out plus one, so offset 0 is sent as 1.
                        request.SetSizeHint((long)(offset + 1));
                        request.SetPiece(null, 0, 0);
                        request.WriteRequest();
                        request.ReadResponse();
                        // The server reports the amount read in the checksum field and the bytes
                        // in the piece buffer.
                        readCount = (int)request.GetChecksum();
                        data = request.GetPieceBuffer();
                    }
                    finally
                    {
                        connectionContext.d(savedState);
                    }
                    if (((data != null) && (readCount > 0)) && (lobType == 112))
                    {
                        data = ConvertToClientBytes(encoding, data, 0, data.Length);
                    }
                }
                // The prefetch is single-use: after any read, even one served from it, later reads
                // go to the server.
                ClearCachedLocator();
                if (data == null)
                {
                    readCount = 0;
                }
                else if (data.Length <= buffer.Length)
                {
                    Buffer.BlockCopy(data, 0, buffer, bufferOffset, data.Length);
                    readCount = data.Length / bytesPerChar;
                }
                else
                {
                    Buffer.BlockCopy(data, 0, buffer, bufferOffset, count);
                    readCount = buffer.Length / bytesPerChar;
                }
                return readCount;
            }
        }

        /// <summary>
        /// Returns the whole LOB as a string. A usable prefetch is decoded directly with the
        /// encoding named by its header (p() for types other than 112). Otherwise one opcode 2
        /// request asks for LobLength() units from position 1 and decodes with
        /// GetCharEncoding(true). No data gives an empty string, and the prefetch is dropped either
        /// way.
        /// </summary>
        public override string ReadString()
        {
            byte[] data;
            Encoding encoding;
            if ((cachedData != null) && ((cachedData.Length > 15) || (EndianBitConverter.ToUInt32(cachedData, 4) == 0)))
            {
                if (lobType == 112)
                {
                    ushort charset = EndianBitConverter.ToUInt16(cachedData, 12);
                    byte form = cachedData[14];
                    if ((charset == 1000) || (form == 2))
                    {
                        encoding = Encoding.BigEndianUnicode;
                    }
                    else if (NetProtocol.IsTransientCode(charset))
                    {
                        encoding = Encoding.UTF8;
                    }
                    else
                    {
                        encoding = connectionContext.p();
                    }
                }
                else
                {
                    encoding = connectionContext.p();
                }
                data = new byte[cachedData.Length - 15];
                Buffer.BlockCopy(cachedData, 15, data, 0, cachedData.Length - 15);
            }
            else
            {
                int savedState;
                lock (connectionContext)
                {
                    savedState = connectionContext.x();
                    connectionContext.d(0);
                    try
                    {
                        ExecuteRequest request = new ExecuteRequest(2, LoadLocator(), 0, LoadLocator().Length, ((OracleSession)h()).WireStream);
                        request.SetUseLongData(true);
                        // LobLength runs inside this lock; it may lock connectionContext again in
                        // QueryLength, which Monitor allows on the same thread.
                        request.SetChecksum((long)LobLength());
                        request.SetSizeHint(1L);
                        request.WriteRequest();
                        request.ReadResponse();
                        data = request.GetPieceBuffer();
                    }
                    finally
                    {
                        connectionContext.d(savedState);
                    }
                    encoding = GetCharEncoding(true);
                }
            }
            ClearCachedLocator();
            string text;
            if (data == null)
            {
                text = String.Empty;
            }
            else
            {
                text = encoding.GetString(data, 0, data.Length);
            }
            return text;
        }

        /// <summary>
        /// Writes in chunks of at most 0x7f00 units, advancing offset through WriteChunk. For
        /// charsetId 1000, count bytes 70000 become 35000 characters: a first chunk of 32512
        /// characters covers 65024 bytes and a second of 2488 covers the rest. The return is always
        /// the count passed in, even when the loop stops early.
        /// </summary>
        public override int WriteBytes(int offset, byte[] buffer, int bufferOffset, int count)
        {
            int remaining;
            if (CharsetForm() == 1000)
            {
                remaining = count / 2;
                offset /= 2;
            }
            else
            {
                remaining = count;
            }
            int written = 0;
            // written is in bytes and remaining in server units, so the two advance at different
            // rates when charsetId is 1000.
            while (written < count)
            {
                int chunk = remaining;
                if (chunk > 0x7f00)
                {
                    chunk = 0x7f00;
                }
                chunk = WriteChunk(ref offset, buffer, bufferOffset + written, chunk);
                if (chunk == 0)
                {
                    break;
                }
                if (CharsetForm() == 1000)
                {
                    written += chunk * 2;
                }
                else
                {
                    written += chunk;
                }
                remaining -= chunk;
            }
            return count;
        }

        /// <summary>
        /// Drops any prefetch, encodes one chunk, and sends it with opcode 0x40 at the zero-based
        /// offset plus one. It then advances offset by the amount written and returns how many
        /// client units that amount covers. Type 112 data is re-encoded when the target encoding is
        /// multibyte or charsetId is 1000; otherwise the caller's buffer is sent as is.
        /// </summary>
        private int WriteChunk(ref int offset, byte[] buffer, int bufferOffset, int count)
        {
            ClearCachedLocator();
            lock (connectionContext)
            {
                string text = null;
                Encoding encoding;
                byte[] data;
                int charCount;
                int dataLength;
                int dataOffset;
                if (lobType == 112)
                {
                    encoding = GetCharEncoding(false);
                    if ((NetProtocol.GetMaxCharBytes(encoding) > 1) || (CharsetForm() == 1000))
                    {
                        if (CharsetForm() == 1000)
                        {
                            // With charsetId 1000 the buffer holds little-endian UTF-16, so count
                            // characters span count * 2 bytes.
                            data = Encoding.Convert(Encoding.Unicode, encoding, buffer, bufferOffset, count * 2);
                            charCount = count;
                        }
                        else
                        {
                            // Client bytes are decoded with p() first so a partial write can later
                            // be mapped back to client bytes through text.
                            text = connectionContext.p().GetString(buffer, bufferOffset, count);
                            data = encoding.GetBytes(text);
                            charCount = text.Length;
                        }
                        dataLength = data.Length;
                        dataOffset = 0;
                    }
                    else
                    {
                        dataLength = count;
                        data = buffer;
                        dataOffset = bufferOffset;
                        charCount = count;
                    }
                }
                else
                {
                    dataLength = count;
                    data = buffer;
                    dataOffset = bufferOffset;
                    charCount = count;
                }
                int savedState = connectionContext.x();
                connectionContext.d(0);
                try
                {
                    ExecuteRequest request = new ExecuteRequest(0x40, LoadLocator(), 0, LoadLocator().Length, ((OracleSession)h()).WireStream);
                    ushort charset;
                    if (lobType == 113)
                    {
                        charset = 0;
                    }
                    else
                    {
                        // The charset is sent only for type 112; type 113 sends 0.
                        charset = ((OracleSession)h()).WireStream.o();
                    }
                    request.SetPiece(data, dataOffset, dataLength);
                    request.SetUseLongData(true);
                    request.SetChecksum(0L);
                    request.SetSizeHint((long)(offset + 1));
                    request.SetBatchCount((short)charset);
                    request.WriteRequest();
                    request.WritePiece();
                    request.ReadResponse();
                    int writtenCount;
                    // For type 0x71 (113) the whole piece is taken as written; for other types the
                    // server's checksum field gives the count.
                    if (lobType != 0x71)
                    {
                        writtenCount = (int)request.GetChecksum();
                    }
                    else
                    {
                        writtenCount = dataLength;
                    }
                    offset += writtenCount;
                    // When only part of the text was written, the written character prefix is
                    // re-measured in p() bytes; for example, 8 of 10 characters whose first 8 take
                    // 12 bytes return 12. A full write returns count.
                    if (text != null)
                    {
                        if (writtenCount != charCount)
                        {
                            writtenCount = connectionContext.p().GetByteCount(text.Substring(0, writtenCount));
                        }
                        else
                        {
                            writtenCount = count;
                        }
                    }
                    return writtenCount;
                }
                finally
                {
                    connectionContext.d(savedState);
                }
            }
        }

        /// <summary>
        /// Appending, copying, saving and resetting all throw NotSupportedException.
        /// </summary>
        public override void AppendLob(ConvertedValue source)
        {
            throw new NotSupportedException();
        }

        public override long CopyFromLob(ConvertedValue source, int length, int destinationOffset, int sourceOffset)
        {
            throw new NotSupportedException();
        }

        public override long CopyFromLobRange(ConvertedValue source, int length, int destinationOffset, int sourceOffset)
        {
            throw new NotSupportedException();
        }

        public override void SaveTo(LobWriter writer)
        {
            throw new NotSupportedException();
        }

        public override void Reset()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs dbms_lob.erase with this locator, the amount and the offset bound into one 350-byte
        /// buffer. The locator is written by the converter at offset 2, amount at 0x134 and offset
        /// at 0x13a, each with an indicator slot two bytes before. The offset is bound exactly as
        /// passed.
        /// </summary>
        public override int EraseRange(int offset, int amount)
        {
            ColumnInfo2[] binds = new ColumnInfo2[3];
            byte[] data = new byte[350];
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin dbms_lob.erase(:1,:2,:3); end;");
                binds[0].dqk = "1";
                binds[0].c = lobType;
                binds[0].m = 2;
                binds[0].n = 4;
                binds[0].o = 0;
                h().CreateConverter(lobType, charsetForm, binds[0].ad).@if(data, binds[0].m, this);
                binds[1].dqk = "2";
                binds[1].c = 3;
                binds[1].o = 0x132;
                binds[1].m = 0x134;
                binds[1].n = 4;
                Buffer.BlockCopy(EndianBitConverter.GetBytes(amount), 0, data, binds[1].m, 4);
                binds[2].dqk = "3";
                binds[2].c = 3;
                binds[2].o = 0x138;
                binds[2].m = 0x13a;
                binds[2].n = 4;
                Buffer.BlockCopy(EndianBitConverter.GetBytes(offset), 0, data, binds[2].m, 4);
                statement.BindParameters(binds, data, null);
                statement.Execute(1, BindTarget.a);
            }
            finally
            {
                statement.ReleaseState();
            }
            // The locator is bound in and out, so the server's possibly changed locator is copied
            // back: type at m, length at m + 2, bytes from m + 4.
            lobType = EndianBitConverter.ToInt16(data, binds[0].m);
            int length = EndianBitConverter.ToInt16(data, binds[0].m + 2);
            locator = new byte[length];
            Buffer.BlockCopy(data, binds[0].m + 4, locator, 0, length);
            // dbms_lob.erase returns the amount actually erased through the same parameter, and
            // that value is returned.
            amount = EndianBitConverter.ToInt32(data, binds[1].m);
            return amount;
        }

        /// <summary>
        /// Does nothing for an empty LOB, which still costs a length lookup. Otherwise
        /// dbms_lob.trim cuts the LOB to newLength, and the returned locator replaces the current
        /// one.
        /// </summary>
        public override void TruncateTo(int newLength)
        {
            if (LobLength() == 0)
            {
                return;
            }
            ColumnInfo2[] binds = new ColumnInfo2[2];
            byte[] data = new byte[350];
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin dbms_lob.trim(:1,:2); end;");
                binds[0].dqk = "1";
                binds[0].c = lobType;
                binds[0].m = 2;
                binds[0].n = 4;
                binds[0].o = 0;
                h().CreateConverter(binds[0].c, charsetForm, binds[0].ad).@if(data, binds[0].m, this);
                binds[1].dqk = "2";
                binds[1].c = 3;
                binds[1].o = 0x132;
                binds[1].m = 0x134;
                binds[1].n = 4;
                Buffer.BlockCopy(EndianBitConverter.GetBytes(newLength), 0, data, binds[1].m, 4);
                statement.BindParameters(binds, data, null);
                statement.Execute(1, BindTarget.a);
                int position = binds[0].m;
                int length = EndianBitConverter.ToInt16(data, position + 2);
                locator = new byte[length];
                Buffer.BlockCopy(data, position + 4, locator, 0, length);
            }
            finally
            {
                statement.ReleaseState();
            }
            // The locator returned by the call is read back again after the statement state is
            // released, using the same layout.
            lobType = EndianBitConverter.ToInt16(data, binds[0].m);
            int finalLength = EndianBitConverter.ToInt16(data, binds[0].m + 2);
            locator = new byte[finalLength];
            Buffer.BlockCopy(data, binds[0].m + 4, locator, 0, finalLength);
        }

        /// <summary>
        /// Runs dbms_lob.compare over this LOB and other with the maximum amount, and reports
        /// equality when the server returns 0. The integer result is at offset 2, this locator at 8
        /// and other at 0x12e.
        /// </summary>
        public override bool CompareContent(ConvertedValue other)
        {
            ColumnInfo2[] binds = new ColumnInfo2[3];
            byte[] data = new byte[600];
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin :res :=dbms_lob.compare(:1,:2, 4294967295); end;");
                binds[0].dqk = "res";
                binds[0].c = 3;
                binds[0].o = 0;
                binds[0].m = 2;
                binds[0].n = 4;
                binds[1].dqk = "1";
                binds[1].c = lobType;
                binds[1].m = 8;
                binds[1].n = 4;
                binds[1].o = 6;
                h().CreateConverter(binds[1].c, charsetForm, binds[1].ad).@if(data, binds[1].m, this);
                binds[2].dqk = "2";
                // other must be an OracleLobLocator, or the cast throws InvalidCastException; its
                // own type code is used, but this object's charsetForm builds both converters.
                binds[2].c = ((OracleLobLocator)other).GetOracleType();
                binds[2].m = 0x12e;
                binds[2].n = 4;
                binds[2].o = 300;
                h().CreateConverter(binds[2].c, charsetForm, binds[2].ad).@if(data, binds[2].m, other);
                statement.BindParameters(binds, data, null);
                statement.Execute(1, BindTarget.a);
            }
            finally
            {
                statement.ReleaseState();
            }
            return (EndianBitConverter.ToInt32(data, binds[0].m) == 0);
        }

        /// <summary>
        /// Only types 0x72 and 0x73 are accepted. It runs dbms_lob.fileopen and then replaces the
        /// locator with the one the server returns.
        /// </summary>
        public override void OpenFile()
        {
            if ((lobType != 0x72) && (lobType != 0x73))
            {
                throw new InvalidOperationException();
            }
            ColumnInfo2[] binds = new ColumnInfo2[1];
            byte[] data = new byte[0x130];
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin dbms_lob.fileopen(:1); end;");
                binds[0].dqk = "1";
                binds[0].c = lobType;
                binds[0].o = 0;
                binds[0].m = 2;
                binds[0].n = 4;
                h().CreateConverter(binds[0].c, charsetForm, binds[0].ad).@if(data, binds[0].m, this);
                statement.BindParameters(binds, data, null);
                statement.Execute(1, BindTarget.a);
                int position = binds[0].m;
                int length = EndianBitConverter.ToInt16(data, position + 2);
                locator = new byte[length];
                Buffer.BlockCopy(data, position + 4, locator, 0, length);
                return;
            }
            finally
            {
                statement.ReleaseState();
            }
        }

        /// <summary>
        /// Nulling the locator makes HasValue false and makes the next LoadLocator rebuild it from
        /// these names through BFILENAME.
        /// </summary>
        public override void SetFilePath(string directoryName, string name)
        {
            if ((lobType != 0x72) && (lobType != 0x73))
            {
                throw new InvalidOperationException();
            }
            locator = null;
            directory = directoryName;
            fileName = name;
        }

        /// <summary>
        /// With a locator, the names come from the server through dbms_lob.filegetname into two
        /// 1000-byte string slots at 0x12e and 0x518. Without one, the names last given to
        /// SetFilePath (empty by default) are returned.
        /// </summary>
        public override void GetFilePath(out string directoryName, out string name)
        {
            if ((lobType != 0x72) && (lobType != 0x73))
            {
                throw new InvalidOperationException();
            }
            if (locator != null)
            {
                ColumnInfo2[] binds = new ColumnInfo2[3];
                byte[] data = new byte[0x900];
                Hashtable values = new Hashtable();
                OracleStatement statement = new OracleStatement(h());
                try
                {
                    statement.Prepare("begin dbms_lob.filegetname(:1, :2, :3); end;");
                    binds[0].dqk = "1";
                    binds[0].c = lobType;
                    binds[0].o = 0;
                    binds[0].m = 2;
                    binds[0].n = 4;
                    h().CreateConverter(binds[0].c, charsetForm, binds[0].ad).@if(data, binds[0].m, this);
                    binds[1].dqk = "2";
                    binds[1].c = 5;
                    binds[1].m = 0x12e;
                    binds[1].n = 0x3e8;
                    binds[1].d = 0x3e8;
                    binds[1].o = 300;
                    binds[2].dqk = "3";
                    binds[2].c = 5;
                    binds[2].m = 0x518;
                    binds[2].n = 0x3e8;
                    binds[2].d = 0x3e8;
                    binds[2].o = 0x516;
                    statement.BindParameters(binds, data, values);
                    statement.Execute(1, BindTarget.a);
                    // Each output string is decoded with its own converter, which receives the
                    // values table filled by the bind.
                    DataReaderBase reader = h().CreateConverter(binds[1].c, charsetForm, binds[1].ad);
                    reader.iw(values);
                    directoryName = reader.ib(data, binds[1].m, 0x3e8);
                    reader = h().CreateConverter(binds[2].c, charsetForm, binds[2].ad);
                    reader.iw(values);
                    name = reader.ib(data, binds[2].m, 0x3e8);
                    return;
                }
                finally
                {
                    statement.ReleaseState();
                }
            }
            directoryName = directory;
            name = fileName;
        }

        /// <summary>
        /// Runs dbms_lob.fileclose for types 0x72 and 0x73; the locator is not read back.
        /// </summary>
        public override void CloseFile()
        {
            if ((lobType != 0x72) && (lobType != 0x73))
            {
                throw new InvalidOperationException();
            }
            ColumnInfo2[] binds = new ColumnInfo2[1];
            byte[] data = new byte[0x130];
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin dbms_lob.fileclose(:1); end;");
                binds[0].dqk = "1";
                binds[0].c = lobType;
                binds[0].o = 0;
                binds[0].m = 2;
                binds[0].n = 4;
                h().CreateConverter(binds[0].c, charsetForm, binds[0].ad).@if(data, binds[0].m, this);
                statement.BindParameters(binds, data, null);
                statement.Execute(1, BindTarget.a);
            }
            finally
            {
                statement.ReleaseState();
            }
        }

        public override bool CanWrite()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only checks for locator bytes; a file type after SetFilePath reports false until
        /// LoadLocator rebuilds the locator.
        /// </summary>
        public override bool HasValue()
        {
            return (locator != null);
        }

        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// Asks the server through dbms_lob.istemporary, with the integer result at offset 2 and
        /// the locator at 8. Any nonzero result means temporary.
        /// </summary>
        public override bool IsTemporary()
        {
            ColumnInfo2[] binds = new ColumnInfo2[2];
            byte[] data = new byte[400];
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin :res := dbms_lob.istemporary(:1); end;");
                binds[0].dqk = "res";
                binds[0].c = 3;
                binds[0].o = 0;
                binds[0].m = 2;
                binds[0].n = 4;
                binds[1].dqk = "1";
                binds[1].c = lobType;
                binds[1].m = 8;
                binds[1].n = 4;
                binds[1].o = 6;
                h().CreateConverter(binds[1].c, charsetForm, binds[1].ad).@if(data, binds[1].m, this);
                statement.BindParameters(binds, data, null);
                statement.Execute(1, BindTarget.a);
            }
            finally
            {
                statement.ReleaseState();
            }
            return (EndianBitConverter.ToInt32(data, binds[0].m) != 0);
        }

        public override bool IsFixedSize()
        {
            return false;
        }

        /// <summary>
        /// Types 0x72 and 0x73 only; dbms_lob.fileisopen is run, and a nonzero integer result means
        /// open.
        /// </summary>
        public override bool IsOpen()
        {
            if ((lobType != 0x72) && (lobType != 0x73))
            {
                throw new InvalidOperationException();
            }
            ColumnInfo2[] binds = new ColumnInfo2[2];
            byte[] data = new byte[400];
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin :res := dbms_lob.fileisopen(:1); end;");
                binds[0].dqk = "res";
                binds[0].c = 3;
                binds[0].o = 0;
                binds[0].m = 2;
                binds[0].n = 4;
                binds[1].dqk = "1";
                binds[1].c = lobType;
                binds[1].m = 8;
                binds[1].n = 4;
                binds[1].o = 6;
                h().CreateConverter(binds[1].c, charsetForm, binds[1].ad).@if(data, binds[1].m, this);
                statement.BindParameters(binds, data, null);
                statement.Execute(1, BindTarget.a);
            }
            finally
            {
                statement.ReleaseState();
            }
            return (EndianBitConverter.ToInt32(data, binds[0].m) != 0);
        }

        /// <summary>
        /// Types 0x72 and 0x73 only; dbms_lob.fileexists is run, and a nonzero integer result means
        /// the file exists.
        /// </summary>
        public override bool FileExists()
        {
            if ((lobType != 0x72) && (lobType != 0x73))
            {
                throw new InvalidOperationException();
            }
            ColumnInfo2[] binds = new ColumnInfo2[2];
            byte[] data = new byte[400];
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin :res := dbms_lob.fileexists(:1); end;");
                binds[0].dqk = "res";
                binds[0].c = 3;
                binds[0].o = 0;
                binds[0].m = 2;
                binds[0].n = 4;
                binds[1].dqk = "1";
                binds[1].c = lobType;
                binds[1].m = 8;
                binds[1].n = 4;
                binds[1].o = 6;
                h().CreateConverter(binds[1].c, charsetForm, binds[1].ad).@if(data, binds[1].m, this);
                statement.BindParameters(binds, data, null);
                statement.Execute(1, BindTarget.a);
            }
            finally
            {
                statement.ReleaseState();
            }
            return (EndianBitConverter.ToInt32(data, binds[0].m) != 0);
        }

        /// <summary>
        /// A prefetch answers from offset 8 without a round trip; otherwise dbms_lob.getchunksize
        /// is called.
        /// </summary>
        public override int ChunkSize()
        {
            if (cachedData != null)
            {
                return EndianBitConverter.ToInt32(cachedData, 8);
            }
            ColumnInfo2[] binds = new ColumnInfo2[2];
            byte[] data = new byte[400];
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin :res := dbms_lob.getchunksize(:1); end;");
                binds[0].dqk = "res";
                binds[0].c = 3;
                binds[0].o = 0;
                binds[0].m = 2;
                binds[0].n = 4;
                binds[1].dqk = "1";
                binds[1].c = lobType;
                binds[1].m = 8;
                binds[1].n = 4;
                binds[1].o = 6;
                h().CreateConverter(binds[1].c, charsetForm, binds[1].ad).@if(data, binds[1].m, this);
                statement.BindParameters(binds, data, null);
                statement.Execute(1, BindTarget.a);
            }
            finally
            {
                statement.ReleaseState();
            }
            return EndianBitConverter.ToInt32(data, binds[0].m);
        }

        /// <summary>
        /// Returns charsetId, not charsetForm, so callers get 1000 for two-byte data; ReadBytes and
        /// WriteBytes test this value.
        /// </summary>
        public override short CharsetForm()
        {
            return (short)charsetId;
        }

        /// <summary>
        /// Returns charsetForm narrowed to a byte.
        /// </summary>
        public override byte Mode()
        {
            return (byte)charsetForm;
        }

        /// <summary>
        /// Inline length when the locator carries data, else the server length, narrowed to int.
        /// </summary>
        public override int LobLength()
        {
            long length = GetInlineLength();
            if (length == 0L)
            {
                return (int)QueryLength();
            }
            return (int)length;
        }

        /// <summary>
        /// Returns the existing locator or, for types other than 0x72 and 0x73, null. For those two
        /// types without a locator, it runs BFILENAME on directory and fileName and keeps the
        /// result in locator. Most operations call this instead of reading the field.
        /// </summary>
        public byte[] LoadLocator()
        {
            if (locator != null)
            {
                return locator;
            }
            if ((lobType != 0x72) && (lobType != 0x73))
            {
                return locator;
            }
            ColumnInfo2[] binds = new ColumnInfo2[3];
            byte[] data = new byte[0x960];
            Hashtable values = new Hashtable();
            OracleStatement statement = new OracleStatement(h());
            try
            {
                statement.Prepare("begin :1 := BFILENAME (:2, :3); end;");
                binds[0].dqk = "1";
                binds[0].c = lobType;
                binds[0].m = 2;
                binds[0].n = 4;
                binds[0].o = 0;
                data[binds[0].o] = 0xff;
                data[binds[0].o + 1] = 0xff;
                binds[1].dqk = "2";
                binds[1].c = 5;
                binds[1].m = 0x130;
                binds[1].n = 0x3e8;
                binds[1].d = 0x3e8;
                binds[1].o = 0x12e;
                DataReaderBase reader = h().CreateConverter(binds[1].c, charsetForm, binds[1].ad);
                reader.iw(values);
                // The directory string is written at 0x130 and the file name at 0x51a, each in a
                // 1000-byte slot.
                reader.@if(data, binds[1].m, directory);
                binds[2].dqk = "3";
                binds[2].c = 5;
                binds[2].m = 0x51a;
                binds[2].n = 0x3e8;
                binds[2].d = 0x3e8;
                binds[2].o = 0x518;
                reader = h().CreateConverter(binds[2].c, charsetForm, binds[2].ad);
                reader.iw(values);
                reader.@if(data, binds[2].m, fileName);
                statement.BindParameters(binds, data, values);
                statement.Execute(1, BindTarget.a);
                // The new locator is read from the output slot: length at m + 2, bytes from m + 4.
                int position = binds[0].m;
                int length = EndianBitConverter.ToInt16(data, position + 2);
                locator = new byte[length];
                Buffer.BlockCopy(data, position + 4, locator, 0, length);
            }
            finally
            {
                statement.ReleaseState();
            }
            return locator;
        }

        /// <summary>
        /// Packs a server-sent LOB description into the cachedData layout. Only type 0x70 (112)
        /// reads a charset, when a flag byte is 1, and a form byte. Content is dropped when
        /// dataLength exceeds maxLength, leaving a 15-byte header. Twenty content bytes make a
        /// 35-byte block whose first field is 35.
        /// </summary>
        public static byte[] BuildLocator(PacketReader reader, int maxLength, short type)
        {
            uint dataLength = reader.e();
            uint chunkSize = reader.e();
            ushort charset;
            byte form;
            if (type == 0x70)
            {
                if (reader.a() == 1)
                {
                    charset = reader.c();
                }
                else
                {
                    charset = 0;
                }
                form = reader.a();
            }
            else
            {
                charset = 0;
                form = 0;
            }
            int totalLength = 15;
            byte[] content = reader.i();
            if ((uint)maxLength < dataLength)
            {
                content = null;
            }
            else if (content != null)
            {
                totalLength += content.Length;
            }
            byte[] result = new byte[totalLength];
            // Multi-byte fields go through EndianBitConverter, which is also what reads them back
            // at these offsets.
            Buffer.BlockCopy(EndianBitConverter.GetBytes(totalLength), 0, result, 0, 4);
            Buffer.BlockCopy(EndianBitConverter.GetBytes(dataLength), 0, result, 4, 4);
            Buffer.BlockCopy(EndianBitConverter.GetBytes(chunkSize), 0, result, 8, 4);
            Buffer.BlockCopy(EndianBitConverter.GetBytes(charset), 0, result, 12, 2);
            result[14] = form;
            if (content != null)
            {
                Buffer.BlockCopy(content, 0, result, 15, content.Length);
            }
            return result;
        }

        /// <summary>
        /// Called before every write and after every read so the prefetch never answers for data
        /// the server may have changed.
        /// </summary>
        public void ClearCachedLocator()
        {
            cachedData = null;
        }

        public short GetOracleType()
        {
            return lobType;
        }
    }
}
