using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Devart.Data
{
	/// <summary>
	/// Provides methods to read a forward-only stream of data rows 
	/// from a Magento data source.
	/// </summary>
	abstract internal class DataRecord : IDataRecordReader, System.Data.IDataRecord, IDisposable
	{
		/// <summary>
		/// Set once by Dispose, so the Disposed event fires at most once even though Release runs
		/// on every call.
		/// </summary>
		private bool disposed;
		private ColumnList fields;
		private Dictionary<string, int> fieldDictionary;
		private int recordsAffected;
		private EventHandler ReaderEvents;

		public DataRecord()
			: this(ColumnList.Empty, 0)
		{
		}

		public DataRecord(int recordsAffected)
			: this(ColumnList.Empty, recordsAffected)
		{
		}

		public DataRecord(ColumnList fields, int recordsAffected)
		{
			if (fields == null)
				throw new ArgumentNullException("fields");

			this.recordsAffected = recordsAffected;
			this.BuildOrdinals(fields);
		}

		/// <summary>
		/// Builds the case-insensitive name-to-ordinal map. The alias wins over the name, and on a
		/// clash the first column keeps the key. With columns "ID" and "id", "id" maps to 0 and
		/// column 1 is reachable only by ordinal.
		/// </summary>
		protected virtual void BuildOrdinals(ColumnList fields)
		{
			this.fields = fields;
			fieldDictionary = new Dictionary<string, int>();
			for (int i = 0; i < fields.Count; i++)
			{
				string key = (fields[i].Alias ?? fields[i].Name).ToLower();
				if (!fieldDictionary.ContainsKey(key))
					fieldDictionary.Add(key, i);
			}
		}

		/// <summary>
		/// Returns -1 instead of throwing when the name is null, empty or unknown. GetOrdinal
		/// throws on an unknown name.
		/// </summary>
		protected int FindOrdinal(string name)
		{
			int ordinal;

			if (!String.IsNullOrEmpty(name) && fieldDictionary.TryGetValue(name.ToLower(), out ordinal))
				return ordinal;
			return -1;
		}

		/// <summary>
		/// Overwrites the value that GetPosition returns; the constructor's recordsAffected
		/// argument is only the starting value.
		/// </summary>
		protected void SetIndex(int recordsAffected)
		{
			this.recordsAffected = recordsAffected;
		}

		private void DoReaderEvents()
		{
			if (ReaderEvents != null)
				ReaderEvents(this, EventArgs.Empty);
		}

		/// <summary>
		/// Release runs before the disposed check, so every call clears the fields again. Only the
		/// first call raises the Disposed handlers.
		/// </summary>
		public void Dispose()
		{
			Release(true);

			if (!disposed)
			{
				disposed = true;
				DoReaderEvents();
			}
		}

		/// <summary>
		/// Derived readers override this to free their own state. After it runs, FieldCount,
		/// GetName and the ordinal lookups fail on the nulled collections.
		/// </summary>
		protected virtual void Release(bool disposing)
		{
			this.fieldDictionary = null;
			fields = null;
		}

		public int GetPosition()
		{
			return recordsAffected;
		}

		public ColumnList GetFields()
		{
			return fields;
		}

		public virtual bool IsReadable()
		{
			return true;
		}

		public virtual bool IsUpdatable()
		{
			return false;
		}

		public virtual bool IsEditable()
		{
			return false;
		}

		/// <summary>
		/// Lock-free add. The loop retries CompareExchange until no other thread has changed the
		/// delegate between the read and the swap, so concurrent subscriptions are never lost.
		/// </summary>
		public void AddDisposed(EventHandler handler)
		{
			EventHandler current = ReaderEvents;
			EventHandler original;
			do
			{
				original = current;
				EventHandler combined = (EventHandler)Delegate.Combine(original, handler);
				current = Interlocked.CompareExchange(ref ReaderEvents, combined, original);
			}
			while (current != original);
		}

		/// <summary>
		/// Lock-free removal with the same retry loop as AddDisposed. Removing a handler that was
		/// never added leaves the list unchanged.
		/// </summary>
		public void RemoveDisposed(EventHandler handler)
		{
			EventHandler current = ReaderEvents;
			EventHandler original;
			do
			{
				original = current;
				EventHandler remaining = (EventHandler)Delegate.Remove(original, handler);
				current = Interlocked.CompareExchange(ref ReaderEvents, remaining, original);
			}
			while (current != original);
		}

		#region IDataRecord Members

		/// <summary>
		/// Return the count of the number of columns in the data record structure found in the data store.
		/// </summary>
		/// <returns>Count of the number of columns.</returns>
		/// <include file='doc/Common/DataRecord.xml' path='doc/DataRecord[@item="FieldCount"]/*' />
		public int FieldCount
		{
			get { return GetFields().Count; }
		}

		/// <summary>
		/// Given a column ordinal, the name of the column is returned.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Column name.</returns>
		/// <include file='doc/Common/DataRecord.xml' path='doc/DataRecord[@item="GetName"]/*' />
		public string GetName(int i)
		{
			return fields[i].Alias ?? fields[i].Name;
		}

		/// <summary>
		/// Given a column ordinal, the name of the Magento.NET type of the column is returned.
		/// </summary>
		/// <param name="i">Column ordinal.</param>
		/// <returns>Type name of the column.</returns>
		/// <include file='doc/Common/DataRecord.xml' path='doc/DataRecord[@item="GetDataTypeName"]/*' />
		public string GetDataTypeName(int i)
		{
			return TypeMap.ConvertToDbProviderType(fields[i].DbType);
		}

		/// <summary>
		/// Gets the type of the column with given ordinal number.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Type of the column.</returns>
		public virtual System.Type GetFieldType(int i)
		{
			return TypeMap.ConvertToReference(fields[i].DbType);
		}

		/// <summary>
		/// Gets value of the column with given name.
		/// </summary>
		/// <param name="name">Column name.</param>
		/// <returns>Value of the column.</returns>
		/// <include file='doc/Common/DataRecord.xml' path='doc/DataRecord[@item="get_Item"]/*' />
		public object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		/// <summary>
		/// Gets value of the column with given ordinal number.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		/// <include file='doc/Common/DataRecord.xml' path='doc/DataRecord[@item="get_Item"]/*' />
		public object this[int i]
		{
			get { return GetValue(i); }
		}

		/// <summary>
		/// Return the index of the named field.
		/// </summary>
		/// <param name="name">Name of the field to find.</param>
		/// <returns>Column ordinal number.</returns>
		/// <include file='doc/Common/DataRecord.xml' path='doc/DataRecord[@item="GetOrdinal"]/*' />
		public int GetOrdinal(string name)
		{
			// Throws KeyNotFoundException for an unknown name and NullReferenceException for null.
			// Use TryGetOrdinal or FindOrdinal to probe.
			return fieldDictionary[name.ToLower()];
		}

		public bool TryGetOrdinal(string name, out int result)
		{
			return fieldDictionary.TryGetValue(name.ToLower(), out result);
		}

		/// <summary>
		/// Populates an array of objects with the column values of the current row.
		/// </summary>
		/// <param name="values">Array to copy the column values to.</param>
		/// <returns>Number of column values copied into array.</returns>
		public int GetValues(object[] values)
		{
			// Fills at most FieldCount slots starting at column 0.
			// Database nulls become null rather than DBNull.Value.
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
				values[i] = IsDBNull(i) ? null : GetValue(i);
			return count;
		}

		/// <summary>
		/// Gets the value of the specified column as a Boolean.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual bool GetBoolean(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a byte.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual byte GetByte(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a byte array.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <param name="fieldOffset">Read start position.</param>
		/// <param name="buffer">Buffer to copy bytes to.</param>
		/// <param name="bufferoffset">Write start position.</param>
		/// <param name="length">Number of bytes to copy.</param>
		/// <returns>Actual count of copied bytes.</returns>
		public virtual long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a character.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual char GetChar(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a character array.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <param name="fieldoffset">Read start position.</param>
		/// <param name="buffer">Buffer to copy chars to.</param>
		/// <param name="bufferoffset">Write start position.</param>
		/// <param name="length">Number of chars to copy.</param>
		/// <returns>Actual count of copied chars.</returns>
		public virtual long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns a DbDataReader object for the requested column ordinal.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>DataReader object with columns describing selected data.</returns>
		/// <include file='doc/Common/DataRecord.xml' path='doc/DataRecord[@item="GetData"]/*' />
		public System.Data.IDataReader GetData(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a DateTime object.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual DateTime GetDateTime(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a Decimal object.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual decimal GetDecimal(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a double-precision floating point number.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual double GetDouble(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a single-precision floating point number.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual float GetFloat(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a globally-unique identifier (GUID).
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual Guid GetGuid(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a 16-bit signed integer.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual Int16 GetInt16(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a 32-bit signed integer.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual Int32 GetInt32(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a 64-bit signed integer.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual Int64 GetInt64(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as a string.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual string GetString(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the value of the specified column as an Object
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>Value of the column.</returns>
		public virtual object GetValue(int i)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets a value that indicates whether the column contains nonexistent or missing values.
		/// </summary>
		/// <param name="i">Column ordinal number.</param>
		/// <returns>True if the specified column is equivalent to DBNull, otherwise False.</returns>
		public virtual bool IsDBNull(int i)
		{
			throw new NotSupportedException();
		}

		#endregion

		// Methods
		protected string ResolveEnumName(ColumnInfo field, string valueString)
		{
			// Whitespace is trimmed first and then surrounding double quotes, so quotes inside
			// spaces are removed but spaces inside quotes are kept.
			string matchText = (valueString == null) ? null : valueString.Trim().TrimStart('"').TrimEnd('"');

			if (field.EnumValues != null)
			{
				MagentoCommandWebFieldEnumValue enumValue =
					field.EnumValues
						.FirstOrDefault(e => String.Equals(e.Value, matchText, StringComparison.CurrentCultureIgnoreCase));

				if (enumValue != null)
					return enumValue.Name;
			}

			return matchText;
		}
	}
}
