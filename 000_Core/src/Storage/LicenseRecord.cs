using System;
using System.Collections.Generic;

namespace Storage
{
	/// <summary>
	/// The record that Storage.LicenseReader reads, under the member names its other callers use.
	/// </summary>
	internal sealed class LicenseRecord : ValueSerialization.DataRecord
	{
		internal LicenseRecord(Dictionary<int, object> fields) : base(fields)
		{
		}

		internal bool YUlrVoksYC()
		{
			return jfG176goa8();
		}

		internal Guid CCurNiDifF()
		{
			return AR21WVegch();
		}

		internal int CcBrk3osUG()
		{
			return B4c10BcteW();
		}

		internal bool UCKrCFu5R9(int key)
		{
			return HDa1TgMoCw(key);
		}

		internal T B8lrZ0oq8F<T>(int key)
		{
			return E591FNsXo2<T>(key);
		}
	}
}
