/*
 * Holds the field values of one composite (row) type, keyed by column, and converts between those
 * values and the server's formats. Text input goes through FromText, which first rewrites it token
 * by token; ParseRecord then splits it on commas outside quotes. Raw bytes go through FromBytes,
 * which skips the rewrite. For output, BuildText writes the parenthesized text form, and ToBinary
 * writes the binary form unless the type asks for text. Any write through an indexer marks the
 * cached text stale, so GetText rebuilds it on the next call.
 */
using System;
namespace Devart.Data.PostgreSql
{
	using System.Collections;
	using System.Data;
	using System.Net;
	using System.Text;
	
	using Devart.Common;

	internal class PgSqlRecord
	{
		/// <summary>
		/// Holds -1 as four bytes in network byte order, written as the length of a NULL field in
		/// the binary form.
		/// </summary>
		private static byte[] NullBytes;
		static PgSqlRecord()
		{
			NullBytes = new byte[4];
			Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(-1)), 0, NullBytes, 0, 4);
		}
		
		private PgSqlTypeInfo RowType;
		private PgSqlConnection Connection;

		/// <summary>
		/// _text caches the output of BuildText, and _need_recreate_text marks it stale. The flag
		/// starts true, so the first GetText builds the text.
		/// </summary>
		string _text;

		bool _need_recreate_text = true;

		/// <summary>
		/// Maps each RecordColumn to its stored value. A column is absent until it is read or
		/// written.
		/// </summary>
		private Hashtable table = new Hashtable();

		/// <summary>
		/// PgSqlTypeInfo.Resolve returns null for an unknown type name, and the chained constructor
		/// turns that null into an ArgumentException.
		/// </summary>
		public PgSqlRecord(string value, PgSqlConnection connection)
			: this(PgSqlTypeInfo.Resolve(value, connection)) 
	    {
		}

		
		public PgSqlRecord(PgSqlTypeInfo row_info) : this(row_info, true)
		{}

		
		internal PgSqlRecord(PgSqlTypeInfo row_info, bool dum)
		{
			// Rejects null type info, as happens when a name fails to resolve.
			if (row_info == null)
				throw new ArgumentException();
			
			RowType = row_info; 
			Connection = row_info.GetConnection();
		}

		/// <summary>
		/// Records match only when they share the same PgSqlTypeInfo instance and their values are
		/// equal position by position, for as many positions as this record has stored entries.
		/// </summary>
		public override bool Equals(object obj) 
		{
			if (!(obj is PgSqlRecord))
				return false;
			PgSqlRecord psr = (PgSqlRecord)obj;
			
			if ((object)psr.GetTypeInfo() != (object)GetTypeInfo())
				return false;
      
			for (int i = 0; i < table.Count; i++)
				if (!this[i].Equals(psr[i]))
					return false;
			return true;
		}
    
		/// <summary>
		/// Hashes only the row type, so records that are equal under Equals, which requires the
		/// same type instance, hash alike.
		/// </summary>
		public override int GetHashCode() 
		{
			return RowType.GetHashCode();
		}

		#region Index [
		/// <summary>
		/// Name lookup goes through RecordColumnCollection.GetField, which throws
		/// InvalidOperationException for an unknown name.
		/// </summary>
		public object this[string fieldName]	{
			get{
				return this[RowType.GetColumns().GetField(fieldName)];
			}
			set{
				this[RowType.GetColumns().GetField(fieldName)] = value;
			}
		}

		/// <summary>
		/// Positional lookup, where the index follows the attribute order in which the type's
		/// columns were loaded.
		/// </summary>
		public object this[int fieldNum]{
			get{
				return this[RowType.GetColumns().GetField(fieldNum)]; 
			}
			set { 
				this[RowType.GetColumns().GetField(fieldNum)] = value;
			}
		}
		
		public object this[RecordColumn fieldInfo]{
			get{
				// The Hashtable returns null for a missing key. Reading therefore registers the
				// column with a null value before PgSqlUtils.PgSqlValueToValue converts the stored
				// value.
				object value = table[fieldInfo];
				if (!table.Contains(fieldInfo))
					table.Add(fieldInfo, null);
				return PgSqlUtils.PgSqlValueToValue(value); 
			}
			set { 
				// Any write marks the cached text stale, even if the value is unchanged.
				_need_recreate_text = true;
				if(!table.Contains(fieldInfo))
					table.Add(fieldInfo, value);
				else
					table[fieldInfo] = value;
			}
		}
		#endregion

		public PgSqlTypeInfo GetTypeInfo()
		{
			return RowType;
		}

		#region Gett[
		public object GetDbValue(string fieldName)
		{
			return GetDbValue(RowType.GetColumns().GetField(fieldName));
		}

		public object GetDbValue(int fieldNum)
		{
			return GetDbValue(RowType.GetColumns().GetField(fieldNum));
		}

		public object GetDbValue(RecordColumn fieldInfo)
		{
			// Returns the stored value unconverted and maps both a missing and a null entry to
			// DBNull.Value. Like the indexer, it registers a missing column.
			object value = table[fieldInfo];
			if (!table.Contains(fieldInfo))
				table.Add(fieldInfo, null);
			if (value == null) return DBNull.Value;
			return value;
		}
		#endregion

		public void ClearValues() 
		{ 
			// Drops every value, so all columns read as null, and forces the text to be rebuilt.
			table.Clear(); 
			_need_recreate_text = true;
		}


		public static PgSqlRecord FromText
			(PgSqlTypeInfo rowType, string text)
		{
			// Encodes the text with the shared EncodingHelper encoding and parses it as text with
			// format version 0.
			Encoding encoding = EncodingHelper.GetEncoding();
			byte [] text_bytes = encoding.GetBytes(text);
			return ParseRecord(rowType, 
				text_bytes, 0, text_bytes.Length, 
				encoding, 0, true);
		}
		
		internal static PgSqlRecord FromBytes(PgSqlTypeInfo rowType, 
			byte [] b, int pos, int length, 
			Encoding encoding, int pg_row_format_version)
		{
			// Raw bytes are parsed directly, without the text rewrite step.
			return ParseRecord(rowType, 
				b, pos, length, 
				encoding, pg_row_format_version , false);
		}
		
		
		/// <summary>
		/// Rewrites record text token by token into result so that ParseRecord's comma splitter
		/// sees unambiguous fields. String tokens holding a comma are wrapped in single quotes.
		/// Identifier tokens holding the lexer's string delimiter are rewritten recursively, with
		/// level double quotes on each side, and empty slots get an explicit NULL. ParseRecord
		/// starts level at 1 and each nesting adds one, so a token one level deeper is wrapped in
		/// two quote characters on each side.
		/// </summary>
		private static void parsePGrow_internal(StringBuilder result, string text, int level)
		{

			ConnectionStringInfo lexer = new ConnectionStringInfo(text, LexerOptions.Default | LexerOptions.MergeStrings);
			lexer.set_string_delimiter("'");
			lexer.add_string_delimiter("\"");
			lexer.add_identifier_delimiter("\"");
			lexer.add_escaped_delimiter("\"");

			bool prevLexemIsDelimiter = false;
			LexerToken lex = lexer.get();
			while (lex.LexType != TokenKind.End)
			{
				TokenKind lexType = lex.LexType;
				string lexText = lex.ToString();
				
				//если лексема строка и в ней есть запятая, то записываем ее в кавычках.
				bool isNeedWriteQuotes = false;
				if (lexType == TokenKind.String)
				{
					for (int i = 0; i < lexText.Length; i++)
						if (lexText[i] == ',')
						{
							isNeedWriteQuotes = true;
							break;
						}
				}
					
				//если у нас лексема типа 1"22""33", то нужно учесть считать уровень конструкции.
				bool isWriteText = true;
				if (lexType == TokenKind.Id)
				{
					if (lexText.IndexOf(lexer.get_string_delimiter()) != -1)
					{
						int i;
						for (i = 0; i < level; i++)
							result.Append(@"""");

						parsePGrow_internal(result, lexText, level + 1);

						int cnt = i;
						for (i = 0; i < cnt; i++)
							result.Append(@"""");

						isWriteText = false;//кавычки добавили в процедуре выше
					}
					else if (lexText.IndexOf(",") != -1)
						isNeedWriteQuotes = true;
				}

				// Reads the next token ahead. It serves as the look-ahead for the NULL check and
				// is also the token handled by the next iteration.
				lex = lexer.get_token();

				//пусто происходит, когда в строке находится нул
				bool isNull = false;
				// An empty next token skips the check. A next token starting with ',' or ')' means
				// the current slot ends here.
				if (lex.ToString() != string.Empty)
				{
					if (lex.ToString()[0] == ',' || lex.ToString()[0] ==')') 
						isNull = true;
				}

				if (lexText != string.Empty)
				{
					if (isNeedWriteQuotes) result.Append("'");

					if (isWriteText)
						result.Append(lexText);
					// A comma, "}" or ")" followed by such a token leaves an empty slot, so NULL
					// is written after it. For 1,,3 the first comma is followed by a comma, and
					// the output becomes 1,NULL,3.
					if (isNull && (lexText.ToString()[0] == ',' || lexText.ToString() == "}" || lexText.ToString() == ")"))
						result.Append("NULL");
					else if ((lexType == TokenKind.Operator && prevLexemIsDelimiter) && isNull) result.Append("NULL");
					
					if (isNeedWriteQuotes) result.Append("'");

					// The flag records whether the last token opened a slot (a comma or "("). It
					// is left unchanged while one operator token is directly followed by another.
					if (lexType != TokenKind.Operator || lex.LexType != TokenKind.Operator)
						prevLexemIsDelimiter = (lexText[0] == ',' || lexText == "(" );
				}
			}
		}


		static internal PgSqlRecord ParseRecord(PgSqlTypeInfo rowType,
			byte[] b, int pos, int length,
			Encoding encoding, int pg_row_format_version,
			bool isText)
		{
			
			// Empty input yields no record at all, rather than a record with null fields.
			if (length <= 0) { return null; }


			// Text input is rewritten and re-encoded, so the positions below index the rewritten
			// bytes, starting at 0.
			if (isText)
			{
				string strText = encoding.GetString(b, pos, length);
				StringBuilder res = new StringBuilder();
						
				parsePGrow_internal(res, strText, 1);

				strText = res.ToString();				

				b = encoding.GetBytes(strText);
				pos = 0;
				length = b.Length;
			}

			pg_row_format_version++;

			// Strips one pair of enclosing parentheses when both ends have them. For "(1,abc)" the
			// span becomes "1,abc".
			if (b[pos] == (byte)'(' && b[pos + length - 1] == (byte)')')
			{
				pos++;
				length -= 2;
			}

			PgSqlRecord row = new PgSqlRecord(rowType);

			// One slot per byte plus one is enough for every comma. Slots never filled stay 0, so
			// a column with no value has equal start and end and becomes null.
			int[] param_starts = new int[length + 1];
			int[] param_ends = new int[length + 1];

			int p = pos;
			int cnt = 0;
			param_starts[0] = p;

			int end = pos + length;
			// inStr, delimiter, balance and increment track quoting. The first quote opens a
			// string and fixes which quote character counts, and each same quote in the opening
			// run adds 1 to balance. Once a non-quote byte follows that run (the check after the
			// switch), increment becomes -1, so closing quotes count down. The string closes when
			// balance returns to 0. For ""x"" the balance goes 1, 2, then 1, 0.
			bool inStr = false;// inString
			int balance = 0;

			//кавычки внутри кавычек стоят обязательно двойные.
			int increment = 1;
			char delimiter = (char)0;
			RecordColumn field = rowType.GetColumns().GetField(cnt);
			field.GetPgType();
			bool s = false;// was_quote
			for (; p < end; p++)
			{
				char ch = (char)b[p];
				switch (ch)
				{
					case '"':
					case '\'':
						if(!inStr)
						{
							inStr = true;
							delimiter = ch;
							s = true;
						} else if (delimiter != ch)
							break;


						balance += increment;
						if (balance == 0)
						{
							increment = 1;
							inStr = false;
						}
						break;

					case ',':
						// A comma outside a string ends the current field, and the next field
						// starts one byte after it.
						if (!inStr)
						{
							param_ends[cnt] = p;
							cnt++;
							if (cnt < param_starts.Length)
								param_starts[cnt] = p + 1;
							else
								cnt--;
						}
						break;
				}

				//проверка на true нужна, тк если попали в строку, то пропускаем эту конструкцию, т.к. после выхода из строки будет опять данная конструкция
				if (s == true && ch != delimiter)
				{
					increment = -1;
					s = false;
				}
			}

			// The last field runs to the end of the span, since no comma follows it.
			param_ends[cnt] = p;

			#region "Перепарсивание"
			p = 0;
			// Fields are matched to columns by position, and fields beyond the column count are
			// ignored.
			for (; p < rowType.GetColumns().Count; p++)
			{
				field = rowType.GetColumns().GetField(p);
				if (param_starts[p] != param_ends[p])
				{
					int endForValues = param_ends[p];
					int startForValues = param_starts[p];
					int chars;
					//trim
					chars = CountEqualsCharsFromBeginEnd(b, startForValues, endForValues, (byte)' ', false);
					startForValues += chars;
					if (startForValues != endForValues)
					{
						chars = CountEqualsCharsFromBeginEnd(b, startForValues, endForValues, (byte)' ', true);
						endForValues -= chars;

						chars = CountEqualsCharsFromBeginEnd(b, startForValues, endForValues, (byte)'"');
						chars = Math.Min(chars, (endForValues - startForValues) / 2);
						startForValues += chars;
						endForValues -= chars;

						chars = CountEqualsCharsFromBeginEnd(b, startForValues, endForValues, (byte)'\'');
						chars = Math.Min(chars, (endForValues - startForValues) / 2);
						startForValues += chars;
						endForValues -= chars;
					}
					length = endForValues - startForValues;

					// The literal NULL, as the rewrite writes it for empty slots, becomes a null
					// value. A quoted "NULL" also matches once its quotes are stripped.
					if (encoding.GetString(b, startForValues, length) == "NULL")
						row[field] = null;
					else
					{
						bool isSimpleStr = false;
						bool isBackSlashesEnabled = false;
						bool isEscapeString = false;
						bool isUnknown = false;
						// The quoting and backslash flags come from the connection parameters only
						// when the underlying connection is a Connection2. Otherwise all four stay
						// false.
						if (rowType.GetConnection() != null)
						if (rowType.GetConnection().GetConnection() != null && rowType.GetConnection().GetConnection() is Connection2)
						{
							isSimpleStr = rowType.GetConnection().GetConnectionParameters().BackslashesEnabled;
							isBackSlashesEnabled = rowType.GetConnection().GetConnectionParameters().IsBackslashesEnabled;
							isUnknown = rowType.GetConnection().GetConnectionParameters().UnknownViaTypeInfo();
							isEscapeString = rowType.GetConnection().GetConnectionParameters().GetServerVersion().Is8xBackslashes();
						}
						// The column's oid selects the value parser, which turns the trimmed bytes
						// into the stored value.
						PgSqlValue val = PgSqlValue.Create(rowType.GetConnection(),
							PgSqlTypeMap.GetTypeInfoByPgType(field.GetOid(), rowType.GetConnection()),
							field.GetOid(), true, encoding, isSimpleStr, isBackSlashesEnabled, isEscapeString, isUnknown);
						row[field] = val.GetStringValue(b, startForValues, length);
					}
				}
				else
					row[field] = null;
			}

			return row;
			#endregion
		}

		private static int CountEqualsCharsFromBeginEnd(byte [] data, int index, int count, byte value)
		{
			int end = index + count - 1;
			int res = 0;

			for (int i = index; i <= end; i++)
			{
				if (data[i] != value || data[end - i] != value)
					break;
				res++;
			}
			return res;
		}

		private static int CountEqualsCharsFromBeginEnd
		(byte [] data, int index, int count, byte value, bool fromEnd)
		{
			int end = index + count - 1;
			int res = 0;

			for (int i = index; i <= end; i++)
			{
				if(fromEnd)
				{
					if (data[end - i] != value)
						break;
					res++;
				}
				else
				{
					if (data[i] != value)
						break;
					res++;
				}
			}
			return res;
		}


		/// <summary>
		/// Types flagged for text format are sent as the encoded BuildText output, which bypasses
		/// the GetText cache. Otherwise the layout is a 4-byte column count, then for each column a
		/// 4-byte type oid, a 4-byte value length (-1 for null) and the value bytes, with all
		/// integers in network order.
		/// </summary>
		internal byte[] ToBinary(Encoding encoding)
		{
			int nums = RowType.GetColumns().Count;

			if(RowType.GetUseTextFormat())
			{
                string text;

                text = BuildText(encoding);
				return encoding.GetBytes(text);
			}
		
			byte [][] params_values = new byte [nums] [];
			int [] params_data_types = new int [nums];
			// Starts at 4 for the count, and the 8 header bytes per column are added at
			// allocation. Two columns holding a 4-byte value and a null give 4 + 4 + 2 * 8 = 24
			// bytes.
			int length = 4;
			for (int i = 0; i < nums; i++)
			{
				RecordColumn prop = RowType.GetColumns().GetField(i);

				params_data_types[i] = prop.GetOid();
				object value = this[prop];

				// String values are unquoted before conversion.
				if(value is string)
					value = PgSqlUtils.UnQuoteName(value.ToString());
				params_values[i] = PgSqlUtils.ParamValueToBytes(Connection.GetConnection().GetProtocol(), encoding,
					prop.GetPgType(), value, prop.GetOid(), Connection.GetConnectionParameters().BackslashesEnabled);

				if (params_values[i] != null)
					length += params_values[i].Length;
			}

			byte [] d = new byte[length + nums * 8];
			Buffer.BlockCopy(BitConverter.GetBytes(
				IPAddress.HostToNetworkOrder(nums)), 0, d, 0, 4);

			int d_pos = 4;
			for (int i = 0; i < nums; i++)
			{
				Buffer.BlockCopy(BitConverter.GetBytes(
					IPAddress.HostToNetworkOrder(params_data_types[i])),
					0, d, d_pos, 4);
				d_pos += 4;
				if (params_values[i] != null)
					Buffer.BlockCopy(BitConverter.GetBytes(
						IPAddress.HostToNetworkOrder(params_values[i].Length)),
						0, d, d_pos, 4);
				else
					Buffer.BlockCopy(NullBytes, 0, d, d_pos, 4);

				d_pos += 4;
				if (params_values[i] != null)
				{
					Buffer.BlockCopy(params_values[i], 0, d, d_pos, params_values[i].Length);
					d_pos += params_values[i].Length;
				}
			}
		
			return d;
		}

        public override string ToString()
        {
            // Uses the shared encoding and the cached text.
            return GetText(EncodingHelper.GetEncoding());
        }

		internal string GetText(Encoding encoding)
		{
			// Returns the cached text until a write or ClearValues marks it stale.
			if (!_need_recreate_text)	return _text;

			_text = BuildText(encoding);

			_need_recreate_text = false;

			return _text;
		}
		/// <summary>
		/// Writes "(v1,v2,...)" with nothing between commas for a null or missing column. This
		/// keeps null distinct from an empty string, which is written as "".
		/// </summary>
		string BuildText(Encoding encoding)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("(");
			
			for (int i = 0; i < RowType.GetColumns().Count; i++)
			{
				if (i > 0)	sb.Append(",");
				RecordColumn fi = RowType.GetColumns().GetField(i);
				object prop_val = GetDbValue(fi);
				if (prop_val != null && prop_val != DBNull.Value)
				{					
					string sres = PgSqlUtils.ParamValueToStr(encoding,
						fi.GetPgType(), prop_val,
						Connection.GetProtocolVersion() == ProtocolVersion.Ver20,
						false);
					
					// Drops an E prefix and one pair of enclosing single quotes from the SQL
					// literal, leaving the bare value: 'abc' becomes abc.
					if(sres.Length > 2 && sres.StartsWith("E'"))
						sres = sres.Substring(1);
					if(sres.Length > 1 && sres.StartsWith("'") && sres.EndsWith("'"))
						sres = sres.Substring(1, sres.Length - 2);
					// Nested rows and geometric values are always wrapped in double quotes, with
					// inner double quotes doubled.
					if(fi.GetPgType() == PgSqlType.Row || PgSqlUtils.IsGeometricTypes(fi.GetPgType()))
					{
						
						sres = sres.Replace("\"", "\"\"");
						sb.Append("\"");
						sb.Append(sres);
						sb.Append("\"");					
					}
					else if (PgSqlUtils.IsTextTypes(fi.GetPgType()))
					{
						// Text is quoted only when it is empty or contains a brace, comma, quote,
						// space or parenthesis. The value a b becomes "a b", and say "hi" becomes
						// "say ""hi""".
						if (sres == string.Empty || sres.IndexOfAny(new char[] {'{','}',',','"',' ', '(',')'}) != -1)
						{
							sres = sres.Replace("\"", "\"\"");
							sres = string.Format("\"{0}\"", sres);
						}
						sb.Append(sres);
					}
					else
						sb.Append(sres);
				}
			}
			
			sb.Append(")");
			return sb.ToString();
		}

	}

}//Devart.Data.PostgreSql namespace
