/*
 * Lays out a data reader's result set as fixed-width text columns. FormatHeader reads the schema,
 * sizes each column from its data type and name, stores each column's start offset in cols, and
 * returns the names over a dashed underline. FormatRecord then pads the current row's values to
 * those offsets. FormatHeader must run before FormatRecord, because cols is filled only there, and
 * both reuse one builder, so each clears it first.
 */
namespace Devart.SytaTor
{
	/// <summary>
	/// Formats data in a text mode.
	/// </summary>
	public class DataFormatter
	{
		private System.Text.StringBuilder sb = new System.Text.StringBuilder();
		/// <summary>
		/// Start offset of each column within a line; cols[0] stays 0.
		/// </summary>
		private int[] cols;
		private System.Data.Common.DbDataReader reader;

		/// <summary>
		/// Creates an instance of DataFormatter.
		/// </summary>
		/// <param name="dataReader">A data reader </param>
		public DataFormatter(System.Data.IDataReader dataReader)
		{
			// A reader that is not a DbDataReader fails this cast with InvalidCastException.
			reader = (System.Data.Common.DbDataReader)dataReader;
		}

		/// <summary>
		/// Formats the column headers.
		/// </summary>
		public string FormatHeader()
		{
			System.Data.DataTable schema = reader.GetSchemaTable();
			cols = new int[schema.Rows.Count];
			sb.Remove(0, sb.Length);
			System.Text.StringBuilder sbMin = new System.Text.StringBuilder();
			for (int i = 0; i < schema.Rows.Count; i++)
			{
				string columnName = schema.Rows[i]["ColumnName"].ToString();
				int columnLen = GetColLength(schema.Rows[i]);

				// Each next offset is the previous one plus the width and one separator space;
				// widths 11 and 5 give offsets 0, 12 and 18.
				if (i < schema.Rows.Count-1)
					cols[i + 1] = cols[i] + columnLen+1;

				sb.Append(columnName.PadRight(columnLen)).Append(' ');
				sbMin.Append("".PadRight(columnLen, '-')).Append(' ');
			}
			
			sb.AppendLine();
			sb.Append(sbMin.ToString());

			return sb.ToString();
		}

		/// <summary>
		/// Formats the current result set record
		/// </summary>
		public string FormatRecord()
		{
			sb.Remove(0, sb.Length);
			for (int i = 0; i < reader.VisibleFieldCount; i++)
			{
				string s = GetColValue(reader, i);
				// When the previous value ran past this column's start, no padding is added and
				// the value follows at once, shifting the rest of the line right.
				if (cols[i]> sb.Length)
					sb.Append("".PadRight(cols[i] - sb.Length));
				sb.Append(s);
			}

			return sb.ToString();
		}

		private static int GetColLength(System.Data.DataRow dataRow)
		{
			System.Type t = (System.Type) dataRow["DataType"];

			int columnSize;
			// Long columns wider than 4000 are shown as a placeholder, so the width is the
			// placeholder's length.
			if ((bool)dataRow["IsLong"] && (int)dataRow["ColumnSize"] > 4000)
				columnSize = DbStringsRes.LongObject.Length;
			else if (t == typeof(int))
				columnSize = 11;
			else if (t == typeof(long))
				columnSize = 21;
			else if (t == typeof(string))
				columnSize = (int)dataRow["ColumnSize"];
			else if (t == typeof(double))
				columnSize = 23;
			else if (t == typeof(decimal))
				columnSize = 23;
			else if (t == typeof(float))
				columnSize = 23;
			else if (t == typeof(System.DateTime))
			{
				// The width is the length of the largest value's text in the current culture's
				// format.
				System.DateTime d = System.DateTime.MaxValue;
				columnSize = d.ToString().Length;
			}
			else if (t == typeof(System.TimeSpan))
			{
				System.TimeSpan ts = System.TimeSpan.MaxValue;
				columnSize = ts.ToString().Length;
			}
			else if (t == typeof(bool))
				columnSize = 5;
			else if (t == typeof(byte[]))
				columnSize = DbStringsRes.Bytes.Length;
			else
				columnSize = DbStringsRes.Object.Length;

			// A column is never narrower than its name.
			if (columnSize < dataRow["ColumnName"].ToString().Length)
				columnSize = dataRow["ColumnName"].ToString().Length;
			return columnSize;
		}

		/// <summary>
		/// Returns a column value.
		/// </summary>
		protected virtual string GetColValue(System.Data.IDataReader reader,int field)
		{
			// The schema is fetched again for every field on every record.
			System.Data.DataTable schema = reader.GetSchemaTable();

			if ((bool)schema.Rows[field]["IsLong"] && (int)schema.Rows[field]["ColumnSize"] > 4000)
				return DbStringsRes.LongObject;

			System.Type t = (System.Type)schema.Rows[field]["DataType"];

			if (t == typeof(byte[]))
				return DbStringsRes.Bytes;

			string val;
			if (t == typeof(short) || t == typeof(int) || t == typeof(long) || t == typeof(double) || 
				t == typeof(float) || t == typeof(byte) || t == typeof(char) || t == typeof(decimal) ||
				t == typeof(string) || t == typeof(System.DateTime) || t == typeof(System.TimeSpan))
				try
				{
					// If this throws ArgumentOutOfRangeException, the value is read with GetString
					// instead; types not listed here get the Object placeholder.
					val = reader.GetValue(field).ToString();
				}
				catch(System.ArgumentOutOfRangeException)
				{
					val = reader.GetString(field);
				}
			else
				return DbStringsRes.Object;

			return val;
		}
	}
}
