/*
 * Serves rows through IDataRecord on top of a ColumnInfoCollection, and builds a lowercase
 * name-to-ordinal map from it once at construction. Name lookups all lowercase their input, so
 * they match columns regardless of case. Dispose clears the schema and map through DisposeCore and
 * raises Closed a single time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Devart.Data
{
	abstract partial class RecordReaderBase : IDataRecordReader, IDataRecord, IDisposable
	{
		private bool _disposed;
		private ColumnInfoCollection _fields;
		private Dictionary<string, int> _nameMap;
		private int _recordsAffected;

		public RecordReaderBase()
			: this(ColumnInfoCollection.Empty, 0)
		{

		}
		public RecordReaderBase(int recordsAffected)
			: this(ColumnInfoCollection.Empty, recordsAffected)
		{

		}
		public RecordReaderBase(ColumnInfoCollection fields, int recordsAffected)
		{
			if (fields == null)
				throw new ArgumentNullException("fields");

			_recordsAffected = recordsAffected;

			InitializeFields(fields);
		}

		protected virtual void InitializeFields(ColumnInfoCollection fields)
		{
			_fields = fields;

			// Each key is the alias when one is set, otherwise the column name, lowercased. For
			// duplicates the first ordinal wins: columns "Id" then "ID" both give "id", which maps
			// to 0.
			_nameMap = new Dictionary<string, int>();
			for (int i = 0; i < fields.Count; i++)
			{
				string key = (fields[i].Alias ?? fields[i].Name).ToLower();
				if (!_nameMap.ContainsKey(key))
					_nameMap.Add(key, i);
			}
		}

		/// <summary>
		/// Returns -1 for a null, empty or unknown name, where GetOrdinal throws instead.
		/// </summary>
		protected int FindOrdinal(string name)
		{
			int result;
			if (!string.IsNullOrEmpty(name))
			{
				if (_nameMap.TryGetValue(name.ToLower(), out result))
					return result;
			}
			return -1;
		}
		protected void SetRowOffset(int recordsAffected)
		{
			_recordsAffected = recordsAffected;
		}

		public void Dispose()
		{
			// DisposeCore runs on every call, but the _disposed check lets Closed fire only on the
			// first.
			DisposeCore(true);

			if (!_disposed)
			{
				_disposed = true;

				var closed = Closed;
				if (closed != null)
					closed(this, EventArgs.Empty);
			}
		}

		protected virtual void DisposeCore(bool disposing)
		{
			_nameMap = null;
			_fields = null;
		}

		#region Overrides

		public int FieldCount2 { get { return _recordsAffected; } }
		public ColumnInfoCollection Schema { get { return _fields; } }

		public virtual bool HasRows
		{
			get { return true; }
		}

		public virtual bool IsClosed
		{
			get { return false; }
		}

		public virtual bool NextResult()
		{
			return false;
		}

		public event EventHandler Closed;

		public int FieldCount
		{
			get { return Schema.Count; }
		}
		public string GetName(int i)
		{
			return Schema[i].Alias ?? Schema[i].Name;
		}

		public string GetDataTypeName(int i)
		{
			return DbTypeMapper.ToString(Schema[i].DbType);
		}

		public virtual Type GetFieldType(int i)
		{
			return DbTypeMapper.ToSystemType(Schema[i].DbType);
		}

		public object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public object this[int i]
		{
			get { return GetValue(i); }
		}

		public int GetOrdinal(string name)
		{
			// An unknown name throws KeyNotFoundException from the dictionary rather than
			// returning -1.
			return _nameMap[name.ToLower()];
		}
		public bool TryGetOrdinal(string name, out int ordinal)
		{
			return _nameMap.TryGetValue(name.ToLower(), out ordinal);
		}

		public int GetValues(object[] values)
		{
			// Fills only as many slots as both sides have: a 3-element array with 5 fields fills 3
			// and returns 3. DBNull columns are stored as null.
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
			{
				values[i] = !IsDBNull(i) ? GetValue(i) : null;
			}
			return count;
		}

		protected string ResolveEnumName(ColumnMetadata field, string value)
		{
			// Trims whitespace, then surrounding double quotes, so ' "Red" ' becomes Red. It then
			// returns the Name of the enum entry whose Value matches, ignoring case, or the
			// trimmed text when none matches. A null value passes through as null.
			string targetValue = value == null ? value : value.ToString().Trim().TrimStart('\"').TrimEnd('\"');
			if (field.EnumValues != null)
			{
				var enumValue = field.EnumValues.FirstOrDefault(r => System.String.Equals(r.Value, targetValue, StringComparison.CurrentCultureIgnoreCase));
				if (enumValue != null)
					return enumValue.Name;
			}
			return targetValue;
		}
		#endregion
	}

}
