/*
 * Serves column values from a list of LobChunk items instead of from the row buffer: every decoder
 * turns the buffer offset into a list index and reads the chunk stored there. The typed getters
 * parse the chunk's string, which is decoded with the reader's Encoding. The raw getters return
 * the chunk's bytes. GetValue and GetOracleValue choose between the string path and the byte path
 * by native type.
 */
using System;
using Devart.Common;

namespace Devart.Data.Oracle
{
    internal sealed class ArrayListValueReader : DataReaderBase
    {
        /// <summary>
        /// Native type code compared with NativeType in GetValue and GetOracleValue to choose the
        /// string path; every other code takes the byte path.
        /// </summary>
        private const int SqltLng = 8;

        /// <summary>
        /// Holds one entry per row; entries are cast to LobChunk when read, so an item of any other
        /// type throws InvalidCastException.
        /// </summary>
        private readonly System.Collections.ArrayList dataList;
        /// <summary>
        /// Bytes per row in the buffer; the start offset is divided by it to get the list index.
        /// </summary>
        private readonly int row_mult;

        /// <summary>
        /// Passes a null accessor type to the base reader; this class never reads the buffer
        /// contents, only the start offset.
        /// </summary>
        public ArrayListValueReader(ConnectionContext2 _context, System.Collections.ArrayList _dataList, int size, int _row_mult) :
            base(_context, size, (Type)null)
        {
            this.dataList = _dataList;
            this.row_mult = _row_mult;
        }

        #region DECODERS

        /// <summary>
        /// Each typed getter below parses the chunk text with the matching .NET or provider parser,
        /// so malformed or out-of-range text throws that parser's exception.
        /// </summary>
        public override bool GetBoolean(byte[] ba, int start, int len)
        {
            return Boolean.Parse(this.GetString(ba, start, len));
        }

        public override byte GetByte(byte[] ba, int start, int len)
        {
            return Byte.Parse(this.GetString(ba, start, len));
        }

        /// <summary>
        /// Returns the first character; an empty chunk string throws IndexOutOfRangeException.
        /// </summary>
        public override char GetChar(byte[] ba, int start, int len)
        {
            return this.GetString(ba, start, len)[0];
        }

        public override DateTime GetDateTime(byte[] ba, int start, int len)
        {
            return DateTime.Parse(this.GetString(ba, start, len));
        }

        public override TimeSpan GetTimeSpan(byte[] ba, int start, int len)
        {
            return TimeSpan.Parse(this.GetString(ba, start, len));
        }

        public override decimal GetDecimal(byte[] ba, int start, int len)
        {
            return Decimal.Parse(this.GetString(ba, start, len));
        }

        public override double GetDouble(byte[] ba, int start, int len)
        {
            return Double.Parse(this.GetString(ba, start, len));
        }

        public override float GetFloat(byte[] ba, int start, int len)
        {
            return float.Parse(this.GetString(ba, start, len));
        }

        public override short GetInt16(byte[] ba, int start, int len)
        {
            return Int16.Parse(this.GetString(ba, start, len));
        }

        public override int GetInt32(byte[] ba, int start, int len)
        {
            return IntParser.Parse(this.GetString(ba, start, len));
        }

        public override long GetInt64(byte[] ba, int start, int len)
        {
            return Int64.Parse(this.GetString(ba, start, len));
        }

        public override OracleNumber GetOracleNumber(byte[] ba, int start, int len)
        {
            return OracleNumber.Parse(this.GetString(ba, start, len));
        }

        public override string GetString(byte[] ba, int start, int len)
        {
            // Integer division maps an offset to its row: start 48 with row_mult 16 gives index 3.
            // ba and len are ignored.
            int ndx = start / row_mult;
            return ((LobChunk)dataList[ndx]).GetString(Encoding);
        }

        public override Guid GetGuid(byte[] ba, int start, int len)
        {
            return new Guid(this.GetString(ba, start, len));
        }

        public override byte[] GetBytes(byte[] ba, int start, int len)
        {
            int ndx = start / row_mult;
            return ((LobChunk)dataList[ndx]).GetBytes();
        }

        public override object GetValue(byte[] ba, int start, int len)
        {
            if (this.NativeType == SqltLng)
                return this.GetString(ba, start, len);
            else
                return GetBytes(ba, start, len);
        }

        /// <summary>
        /// Only delegates, so LOB values still come from the base reader.
        /// </summary>
        public override ConvertedValue GetOracleLob(byte[] ba, int start, bool nochain, bool hasValue)
        {
            return base.GetOracleLob(ba, start, nochain, hasValue);
        }

        public override OracleIntervalText GetIntervalText(byte[] ba, int start, int len)
        {
            return new OracleIntervalText(this.GetString(ba, start, len));
        }

        public override OracleBinaryValue GetOracleBinary(byte[] ba, int start, int len)
        {
            return OracleBinaryValue.FromBytes(GetBytes(ba, start, len));
        }

        /// <summary>
        /// LONG values become interval text built from the chunk string; all other types become a
        /// binary value built from the chunk bytes.
        /// </summary>
        public override object GetOracleValue(byte[] ba, int start, int len)
        {
            if (this.NativeType == SqltLng)
                return this.GetIntervalText(ba, start, len);
            else
                return this.GetOracleBinary(ba, start, len);
        }
        #endregion DECODERS
    }
}
