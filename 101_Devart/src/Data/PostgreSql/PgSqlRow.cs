/*
 * Holds one value of a PostgreSQL composite type as a table of column values keyed by the
 * descriptor's columns, and converts it to and from the composite text literal and the binary wire
 * layout. Parse and ParseBytes both feed ParseBytesWithQuoting; Parse first rewrites the text
 * through QuoteNested, and then fields are split on commas outside quotes and converted by column
 * type. Writes through the indexers or ClearValues set isModified, which GetCachedText checks
 * before rebuilding the text from BuildText. ToBinary emits the binary record unless the
 * descriptor is loaded, in which case it returns the encoded text instead.
 */
namespace Devart.Data.PostgreSql
{
    using System;
    using System.Data;
    using System.Net;
    using System.Text;
    using System.Collections;
    using Devart.Common;

    internal class PgSqlRow
    {
        /// <summary>
        /// Four bytes holding -1 in network byte order, which ToBinary writes as the length of a
        /// null column, the way the binary composite format marks nulls.
        /// </summary>
        private static byte[] nullLength;
        /// <summary>
        /// Stored values keyed by PgSqlColumn; a key can exist with a null value, and readers treat
        /// a missing key and a stored null alike.
        /// </summary>
        private Hashtable values = new Hashtable();
        private PgSqlCompositeType descriptor;
        private PgSqlConnection connection;
        /// <summary>
        /// Starts true so the first GetCachedText call builds the text; every write and ClearValues
        /// set it again to invalidate cachedText.
        /// </summary>
        private bool isModified = true;
        private string cachedText;

        public PgSqlRow(string typeName, PgSqlConnection connection)
            : this(PgSqlCompositeType.Get(typeName, connection))
        {
        }

        public PgSqlRow(PgSqlCompositeType descriptor)
            : this(descriptor, true)
        {
        }

        static PgSqlRow()
        {
            nullLength = new byte[4];
            // HostToNetworkOrder makes the bytes big-endian on any machine, so -1 becomes FF FF FF
            // FF.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(-1)), 0, nullLength, 0, 4);
        }

        internal PgSqlRow(PgSqlCompositeType descriptor, bool loaded)
        {
            // Every indexer and both parsers look columns up through the descriptor, so a row
            // cannot exist without one.
            if (descriptor == null) throw new System.ArgumentException();
            this.descriptor = descriptor;
            // ToBinary and BuildText read server settings and the protocol through this
            // connection.
            this.connection = descriptor.Connection;
        }

        public override bool Equals(object obj)
        {
            if (false == obj is Devart.Data.PostgreSql.PgSqlRow) return false;
            Devart.Data.PostgreSql.PgSqlRow other = (Devart.Data.PostgreSql.PgSqlRow)obj;
            // Rows of different descriptors are never equal.
            if (other.Descriptor != this.Descriptor) return false;
            // Every column of the descriptor is compared, reading the stored values without
            // registering missing ones.
            for (int i = 0; i < this.descriptor.Columns.Count; i++) if (false == object.Equals(PgSqlUtils.PgSqlValueToValue(this.values[this.descriptor.Columns[i]]), PgSqlUtils.PgSqlValueToValue(other.values[this.descriptor.Columns[i]]))) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Hash comes from the descriptor, which rows that compare equal always share.
            return this.descriptor.GetHashCode();
        }

        /// <summary>
        /// Both the name and index indexers delegate to the column indexer, so they register
        /// missing columns on read and mark the row modified on write.
        /// </summary>
        public object this[string name]
        {
            get
            {
                return this[this.descriptor.Columns[name]];
            }
            set
            {
                this[this.descriptor.Columns[name]] = value;
            }
        }

        public object this[int index]
        {
            get
            {
                return this[this.descriptor.Columns[index]];
            }
            set
            {
                this[this.descriptor.Columns[index]] = value;
            }
        }

        public object this[PgSqlColumn column]
        {
            get
            {
                // Reading a missing column registers it with a null value.
                object value = this.values[column];
                if (false == this.values.Contains(column)) this.values.Add(column, null);
                // The stored value goes through PgSqlValueToValue, the same conversion Equals
                // applies before comparing.
                return PgSqlUtils.PgSqlValueToValue(value);
            }
            set
            {
                // Any write, even of an unchanged value, invalidates the cached text.
                this.isModified = true;
                if (false == this.values.Contains(column))
                {
                    this.values.Add(column, value);
                    return;
                }
                this.values[column] = value;
            }
        }

        public PgSqlCompositeType Descriptor
        {
            get
            {
                return this.descriptor;
            }
        }

        public object GetValueByName(string name)
        {
            return this.GetValueOrNull(this.descriptor.Columns[name]);
        }

        public object GetValueByIndex(int index)
        {
            return this.GetValueOrNull(this.descriptor.Columns[index]);
        }

        /// <summary>
        /// Unlike the column indexer, returns the stored value without conversion and maps both a
        /// missing column and a stored null to DBNull.Value, while still registering a missing
        /// column; BuildText relies on this to spot nulls.
        /// </summary>
        public object GetValueOrNull(PgSqlColumn column)
        {
            object value = this.values[column];
            if (false == this.values.Contains(column)) this.values.Add(column, null);
            if (value == null) return System.DBNull.Value;
            return value;
        }

        /// <summary>
        /// With every entry removed, each column reads as null, or as DBNull through
        /// GetValueOrNull.
        /// </summary>
        public void ClearValues()
        {
            this.isModified = true;
            this.values.Clear();
        }

        /// <summary>
        /// Text entry point: the string is encoded with the default encoding and rewritten through
        /// QuoteNested at level 1 before fields are split.
        /// </summary>
        public static Devart.Data.PostgreSql.PgSqlRow Parse(PgSqlCompositeType descriptor, string text)
        {
            System.Text.Encoding encoding = Devart.Data.PostgreSql.EncodingHelper.DefaultEncoding;
            byte[] bytes = encoding.GetBytes(text);
            return Devart.Data.PostgreSql.PgSqlRow.ParseBytesWithQuoting(descriptor, bytes, 0, bytes.Length, encoding, 0, true);
        }

        /// <summary>
        /// Entry point for data already in bytes; it skips the QuoteNested rewrite and passes level
        /// through unchanged.
        /// </summary>
        internal static Devart.Data.PostgreSql.PgSqlRow ParseBytes(PgSqlCompositeType descriptor, byte[] data, int offset, int length, System.Text.Encoding encoding, int level)
        {
            return Devart.Data.PostgreSql.PgSqlRow.ParseBytesWithQuoting(descriptor, data, offset, length, encoding, level, false);
        }

        /// <summary>
        /// Rewrites composite text token by token into builder, with single quotes as the quote
        /// character and double quotes for strings and identifiers. Numeric tokens and quoted
        /// tokens containing a comma are wrapped in single quotes so the later comma split keeps
        /// them whole. A quoted token that itself contains a double quote is scanned again one
        /// level deeper and surrounded by nestedLevel double quotes on each side.
        /// </summary>
        static void QuoteNested(StringBuilder builder, string currentString, int nestedLevel)
        {
            Tokenizer splitter = new Tokenizer(currentString, ParseOptions.QuotedStrings | ParseOptions.KeepSymbols);

            splitter.SetQuoteChars("'");
            splitter.SetStringQuote("\"");
            splitter.SetIdentifierQuote("\"");
            splitter.SetAltQuote("\"");
            // Remembers whether the last written token was a comma or an opening parenthesis; it
            // is updated only when that token and the next are not both symbols.
            bool insertNullValue = false;
            Token pair = splitter.CurrentToken();
            while (pair.Kind != SqlTokenKind.EndOfText)
            {
                SqlTokenKind type = pair.Kind;
                string value = pair.ToString();
                bool needQuotes = false;
                if (type == SqlTokenKind.Number)
                {
                    for (int k = 0; k < value.Length; k++)
                    {
                        if (value[k] == ',')
                        {
                            needQuotes = true;
                            break;
                        }
                    }
                }
                bool addValue = true;
                if (type == SqlTokenKind.Quoted)
                {
                    if (value.IndexOf(splitter.GetStringQuote()) != -1)
                    {
                        for (int i = 0; i < nestedLevel; i++)
                            builder.Append("\"");

                        // The recursive call writes the token's content itself, so addValue is
                        // cleared to keep the raw token from being appended a second time.
                        QuoteNested(builder, value, nestedLevel + 1);
                        for (int i = 0; i < nestedLevel; i++)
                            builder.Append("\"");
                        addValue = false;
                    }
                    else if (value.IndexOf(",") != -1)
                        needQuotes = true;
                }
                // The tokenizer advances before the current token is written, so calcNull can look
                // ahead: it is true when the next token starts with a comma or a closing
                // parenthesis, meaning the current token ends a field.
                pair = splitter.NextToken();
                bool calcNull = false;
                if (pair.ToString() != string.Empty)
                    calcNull = (pair.ToString()[0] == ',' || pair.ToString()[0] == ')');
                if (value != string.Empty)
                {
                    if (needQuotes)
                        builder.Append("'");
                    if (addValue)
                        builder.Append(value);
                    // When a comma token is followed by another comma token, the comma and then
                    // NULL are written, so an empty field such as the middle of (1,,2) becomes
                    // (1,NULL,2).
                    if (calcNull && (value.ToString()[0] == ',' || value.ToString() == "}" || value.ToString() == ")"))
                    {
                        builder.Append("NULL");
                    } else if (type == SqlTokenKind.Symbol && insertNullValue && calcNull)
                        builder.Append("NULL");

                    if (needQuotes)
                        builder.Append("'");

                    if (type != SqlTokenKind.Symbol || pair.Kind != SqlTokenKind.Symbol)
                        insertNullValue = (value[0] == ',' || value == "(");
                }
            }
        }

        internal static Devart.Data.PostgreSql.PgSqlRow ParseBytesWithQuoting(PgSqlCompositeType descriptor, byte[] data, int offset, int length, System.Text.Encoding encoding, int level, bool requote)
        {
            // Empty input yields no row at all: null, not a row of nulls.
            if (length <= 0) return null;
            if (requote)
            {
                string text = encoding.GetString(data, offset, length);
                StringBuilder builder = new StringBuilder();
                QuoteNested(builder, text, 1);
                text = builder.ToString();
                data = encoding.GetBytes(text);
                offset = 0;
                length = data.Length;
            }
            // The outer parentheses are dropped only when both are present, so (1,2) becomes 1,2,
            // with offset moved past the first byte and length reduced by two.
            if (data[offset] == '(' && data[offset + length - 1] == ')')
            {
                offset++;
                length = length - 2;
            }
            Devart.Data.PostgreSql.PgSqlRow row = new Devart.Data.PostgreSql.PgSqlRow(descriptor);
            // A range of length bytes holds at most length commas, so length+1 slots cover every
            // field; slots never reached keep 0 and 0, which the second pass treats as an empty,
            // null field.
            int[] starts = new int[length + 1];
            int[] ends = new int[length + 1];
            int position = offset;
            int field = 0;
            starts[0] = position;
            int end = offset + length;
            bool inQuotes = false;
            // quoteDepth rises by quoteStep while the run of opening quotes lasts, then falls once
            // quoteStep turns to -1 at the first other character; back at zero the quote closes.
            // For ""a"" the depth goes 1, 2, then 1, 0.
            int quoteDepth = 0;
            int quoteStep = 1;
            char quoteChar = '\0';
            Devart.Data.PostgreSql.PgSqlColumn column = descriptor.Columns[field];
            bool quoteOpened = false;
            for (; position < end; position++)
            {
                char current = (char)data[position];
                switch (current)
                {
                    case '\"':
                    case '\'':
                        if (false == inQuotes)
                        {
                            inQuotes = true;
                            quoteChar = current;
                            quoteOpened = true;
                        }
                        else if (quoteChar != current)
                        {
                            // A quote of the other kind inside an open quote is plain content and
                            // leaves the depth unchanged.
                            break;
                        }
                        quoteDepth = quoteDepth + quoteStep;
                        if (quoteDepth == 0)
                        {
                            quoteStep = 1;
                            inQuotes = false;
                        }

                        break;
                    case ',':
                        if (false == inQuotes)
                        {
                            // A comma outside quotes ends the current field and starts the next
                            // one just after it.
                            ends[field] = position;
                            field++;
                            if (field < starts.Length)
                                starts[field] = position + 1;
                            else
                                field--;
                        }
                        break;
                }

                if (quoteOpened && current != quoteChar)
                {
                    quoteStep = -1;
                    quoteOpened = false;
                }
            }

            // No comma follows the last field, so it ends where the scan stopped.
            ends[field] = position;
            position = 0;
            // This pass walks the descriptor's columns rather than the found fields: columns past
            // the text's fields, or with an empty field, become null, and fields beyond the column
            // count are ignored.
            for (; position < descriptor.Columns.Count; position++)
            {
                column = descriptor.Columns[position];
                if (position < starts.Length && starts[position] != ends[position])
                {
                    int fieldEnd = ends[position];
                    int fieldStart = starts[position];
                    int skipped = CountRepeated(data, fieldStart, fieldEnd, (byte)32, false);
                    fieldStart = fieldStart + skipped;
                    // The start is recorded before quote characters are stripped, so the NULL
                    // check below can tell a bare NULL from a quoted one.
                    int trimmedStart = fieldStart;
                    if (fieldStart != fieldEnd)
                    {
                        skipped = CountRepeated(data, fieldStart, fieldEnd, (byte)32, true);
                        fieldEnd = fieldEnd - skipped;
                        skipped = CountEnclosing(data, fieldStart, fieldEnd, (byte)34);
                        fieldStart = fieldStart + skipped;
                        fieldEnd = fieldEnd - skipped;
                        skipped = CountEnclosing(data, fieldStart, fieldEnd, (byte)39);
                        fieldStart = fieldStart + skipped;
                        fieldEnd = fieldEnd - skipped;
                    }
                    end = fieldEnd - fieldStart;
                    // An unquoted literal NULL becomes a database null; a quoted one stays text.
                    if (fieldStart == trimmedStart && encoding.GetString(data, fieldStart, end) == "NULL") row[column] = null;
                    else
                    {
                        // These server-dependent flags stay false unless the descriptor's
                        // connection has a PostgreSqlConnection inside; together with the column
                        // Oid they select the PgSqlField converter.
                        bool integerDatetimes = false;
                        bool byteaHexOutput = false;
                        bool compatibilityMode = false;
                        bool isRedshift = false;
                        if (descriptor.Connection != null && descriptor.Connection.InternalConnection != null && descriptor.Connection.InternalConnection is PostgreSqlConnection)
                        {
                            integerDatetimes = descriptor.Connection.GetInternalConnection().IntegerDatetimes;
                            byteaHexOutput = descriptor.Connection.GetInternalConnection().ByteaHexOutput;
                            isRedshift = descriptor.Connection.GetInternalConnection().IsRedshift;
                            compatibilityMode = descriptor.Connection.GetInternalConnection().Options.AllowDateTimeOffset();
                        }
                        PgSqlField converter = PgSqlField.CreateCached(descriptor.Connection, DataTypeMap.GetPgSqlType(column.Oid, descriptor.Connection), column.Oid, true, encoding, integerDatetimes, byteaHexOutput, compatibilityMode, isRedshift);
                        // Storing through the column indexer also marks the new row as modified.
                        row[column] = converter.ConvertValue(data, fieldStart, end);
                    }
                }
                else row[column] = null;
            }

            return row;
        }

        /// <summary>
        /// Counts the bytes equal to symbol at mirrored positions i and last - i, stopping at the
        /// first pair that differs; the parser removes that many bytes from each end of a field.
        /// </summary>
        private static int CountEnclosing(byte[] data, int start, int length, byte symbol)
        {
            int last = start + length - 1;
            int count = 0;
            for (int i = start; i < last - i; i++)
            {
                if (data[i] != symbol || data[last - i] != symbol)
                {
                    break;
                }

                count++;
            }

            return count;
        }

        /// <summary>
        /// Counts consecutive bytes equal to symbol, read forward from start or, with fromEnd, at
        /// index last - i, and stops at the first other byte.
        /// </summary>
        private static int CountRepeated(byte[] data, int start, int length, byte symbol, bool fromEnd)
        {
            int last = start + length - 1;
            int count = 0;
            for (int i = start; i <= last; i++)
            {
                if (fromEnd)
                {
                    if (data[last - i] != symbol)
                    {
                        break;
                    }

                    count++;
                }
                else
                {
                    if (data[i] != symbol)
                    {
                        break;
                    }

                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// For a loaded descriptor, returns the row's composite text as encoded bytes. Otherwise it
        /// builds the binary record: a 4-byte column count, then for each column a 4-byte type Oid,
        /// a 4-byte big-endian length (-1 for null) and the value bytes.
        /// </summary>
        internal byte[] ToBinary(System.Text.Encoding encoding)
        {
            int count = this.descriptor.Columns.Count;
            string text;
            if (this.descriptor.IsLoaded)
            {
                text = this.BuildText(encoding);
                return encoding.GetBytes(text);
            }

            byte[][] buffers = new byte[count][];
            int[] oids = new int[count];
            // size starts at 4 for the column count; the 8 bytes of Oid and length for each column
            // are added at allocation. For two columns, one with 4 value bytes and one null, size
            // is 8 and the result is 8 + 16 = 24 bytes.
            int size = 4;
            int i;
            PgSqlColumn column;
            object value;
            for (i = 0; i < count; i++)
            {
                column = this.descriptor.Columns[i];
                oids[i] = column.Oid;
                // Reading through the column indexer registers a missing column as null and
                // returns the value after PgSqlValueToValue.
                value = this[column];
                if (value is string)
                {
                    // Strings are passed to the conversion as they are, quotes included.
                    value = value.ToString();
                }

                buffers[i] = PgSqlUtils.ParamValueToBytes(this.connection.InternalConnection.NormalizedVersion, encoding, column.PgType, value, column.Oid, this.connection.GetInternalConnection().IntegerDatetimes);
                // A null buffer adds nothing to size; its slot gets nullLength and no data bytes.
                if (buffers[i] != null) size = size + buffers[i].Length;
            }

            byte[] result = new byte[size + (count * 8)];
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(count)), 0,
                result, 0, 4);
            int position = 4;
            for (int k = 0; k < count; k++)
            {
                System.Buffer.BlockCopy(System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(oids[k])),
                    0, result, position, 4);
                position = position + 4;
                if (buffers[k] != null) System.Buffer.BlockCopy(System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(buffers[k].Length)), 0, result, position, 4);
                else System.Buffer.BlockCopy(nullLength, 0, result, position, 4);
                position = position + 4;
                if (buffers[k] != null)
                {
                    System.Buffer.BlockCopy(buffers[k], 0, result, position, buffers[k].Length);
                    position = position + buffers[k].Length;
                }
            }

            return result;
        }

        public override string ToString()
        {
            return this.GetCachedText(Devart.Data.PostgreSql.EncodingHelper.DefaultEncoding);
        }

        /// <summary>
        /// While no write has happened since the last build, the cached text is returned whatever
        /// encoding is passed.
        /// </summary>
        internal string GetCachedText(System.Text.Encoding encoding)
        {
            if (this.isModified == false) return this.cachedText;
            this.cachedText = this.BuildText(encoding);
            this.isModified = false;
            return this.cachedText;
        }

        /// <summary>
        /// Builds the literal as (v1,v2,...): null and DBNull columns leave an empty slot between
        /// commas, which PostgreSQL reads as null, and other values are rendered by ParamValueToStr
        /// for the column type.
        /// </summary>
        private string BuildText(System.Text.Encoding encoding)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("(");
            for (int i = 0; i < this.descriptor.Columns.Count; i++)
            {
                if (i > 0) builder.Append(",");
                Devart.Data.PostgreSql.PgSqlColumn column = this.descriptor.Columns[i];
                object value = this.GetValueOrNull(column);
                if (value != null && value != System.DBNull.Value)
                {
                    string text = PgSqlUtils.ParamValueToStr(encoding, column.PgType, value, this.connection.Protocol == ProtocolVersion.Ver20,
                        false);
                    // The E prefix and then the enclosing single quotes of the SQL literal are
                    // removed so the value stands bare inside the composite, for example E'a'
                    // becomes 'a' and then a.
                    if (text.Length > 2 && text.StartsWith("E'")) text = text.Substring(1);
                    if (text.Length > 1 && text.StartsWith("'") && text.EndsWith("'")) text = text.Substring(1, text.Length - 2);
                    // Nested rows and geometric values are always wrapped in double quotes, with
                    // inner double quotes doubled, since their text can hold commas and
                    // parentheses.
                    if (column.PgType == PgSqlType.Row || PgSqlUtils.IsGeometricTypes(column.PgType))
                    {
                        text = text.Replace("\"", "\"\"");
                        builder.Append("\"");
                        builder.Append(text);
                        builder.Append("\"");
                    }
                    else if (PgSqlUtils.IsTextTypes(column.PgType))
                    {
                        // Text is quoted when empty or the word NULL, so it is not read as null, or
                        // when it holds a character that has meaning in composite or array syntax.
                        if (text == string.Empty || text == "NULL" ||
                            text.IndexOfAny(new char[] { '{', '}', ',', '\"', ' ', '(', ')' }) != -1)
                        {
                            // Inner double quotes are doubled before wrapping, so a"b is written
                            // as "a""b".
                            text = text.Replace("\"", "\"\"");
                            text = string.Format("\"{0}\"", text);
                        }

                        builder.Append(text);
                    }
                    else
                        builder.Append(text);
                }
            }

            builder.Append(")");
            return builder.ToString();
        }

    }
}
