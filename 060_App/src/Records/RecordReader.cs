/*
 * Presents an int-keyed dictionary as a record: keys 0 to 3 hold kind, name, version and
 * identifier, and any key converts through the helpers.
 */
using System;
using System.Collections.Generic;
using G2CIe2TYvKNhr9PpDMm;

namespace Records
{
	internal sealed class RecordReader
	{
		Dictionary<int, object> data;

		internal RecordReader(Dictionary<int, object> data)
		{
			this.data = data;
		}

		internal ValueKind Type
		{
			get
			{
				// Converting to byte first lets a stored int in 0–255 work; larger values throw
				// OverflowException.
				return (ValueKind)GetValue<byte>(0);
			}
		}

		internal string Name
		{
			get
			{
				return (string)data[1];
			}
		}

		internal int Version
		{
			get
			{
				return (int)data[2];
			}
		}

		internal Guid Identifier
		{
			get
			{
				return (Guid)data[3];
			}
		}

		internal bool IsEmpty
		{
			get
			{
				return this.Type == ValueKind.MainApp;
			}
		}

		internal ICollection<int> Keys
		{
			get
			{
				return data.Keys;
			}
		}

		internal T GetValue<T>(int key)
		{
			// Skips ChangeType for object, which would throw for non-IConvertible values.
			if (typeof(T) == typeof(object))
				return (T)data[key];
			return (T)Convert.ChangeType(data[key], typeof(T));
		}

		internal bool HasField(int key)
		{
			return data.ContainsKey(key);
		}

		internal bool TryGetValue<T>(int key, out T value)
		{
			value = default(T);
			object o;
			if (data.TryGetValue(key, out o))
			{
				// A present but unconvertible value throws instead of returning false.
				value = (T)Convert.ChangeType(o, typeof(T));
				return true;
			}
			return false;
		}
	}
}
