namespace ValueSerialization
{
	/// <summary>
	/// The kind of a value in a record's binary form (one byte before its size).
	/// </summary>
	internal enum ValueKind : byte
	{
		Boolean,
		Byte,
		Int16,
		Int32,
		Int64,
		String,
		DateTime,
		ByteArray,
		Guid
	}
}
