/// <summary>
/// Reads the record of a licence file (Storage.LicenseReader does the work).
/// </summary>
internal static class RecordFile
{
	internal static ValueSerialization.DataRecord uLe1Amg1fb(string path)
	{
		return Storage.LicenseReader.LoadFile(path);
	}
}
