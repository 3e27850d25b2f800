using System;
using System.Collections.Generic;

namespace ValueSerialization
{
	/// <summary>
	/// A record read from a licence file: its fields by number (0 the kind, 1 the name, 2 the version,
	/// 3 the product, 4 and 5 the dates of a time-limited record).
	/// </summary>
	internal class DataRecord
	{
		private readonly Dictionary<int, object> fields;

		internal DataRecord(Dictionary<int, object> fields)
		{
			this.fields = fields;
		}

		/// <summary>
		/// The field numbers.
		/// </summary>
		internal ICollection<int> kf01L8S097()
		{
			return fields.Keys;
		}

		/// <summary>
		/// A field's value as T; a missing field throws.
		/// </summary>
		internal T E591FNsXo2<T>(int key)
		{
			object value = fields[key];
			return typeof(T) == typeof(object) || value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
		}

		/// <summary>
		/// Whether the record is limited in time.
		/// </summary>
		internal bool jfG176goa8()
		{
			object kind;
			return fields.TryGetValue(0, out kind) && kind is byte && (Storage.ResultKind)(byte)kind == Storage.ResultKind.TimeLimited;
		}

		/// <summary>
		/// The product the record is for.
		/// </summary>
		internal Guid AR21WVegch()
		{
			return E591FNsXo2<Guid>(3);
		}

		/// <summary>
		/// The product version the record is for.
		/// </summary>
		internal int B4c10BcteW()
		{
			return E591FNsXo2<int>(2);
		}

		internal bool HDa1TgMoCw(int key)
		{
			return fields.ContainsKey(key);
		}
	}
}
