/*
 * Gives COM clients one row, with field access by ordinal and a name-to-ordinal lookup, typed
 * getters per value kind, and chunked byte and char reads.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.AdoNetWrapper
{
	[Guid("225B057A-E326-4161-B483-22BDA459FA5C")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDataRecordWrapper
	{
    int GetFieldCount();

		string GetName(int i);

		int GetOrdinal(string name);

		bool GetIsDBNull(int i);

		bool GetBoolean(int i);

		byte GetByte(int i);

		short GetInt16(int i);

		int GetInt32(int i);

		long GetInt64(int i);

		float GetFloat(int i);

		double GetDouble(int i);

		/// <summary>
		/// Decimal values cross this interface as strings, and so do GUIDs and XML.
		/// </summary>
		string GetDecimal(int i);

		DateTime GetDateTime(int i);

		string GetString(int i);

		string GetGuid(int i);

    string GetXML(int i);

		byte[] GetBytes(int i);

		byte[] GetBytes(int i, long fieldOffset, int maxLength, out long resLength);

		char[] GetChars(int i, long fieldOffset, int maxLength, out long resLength);

    ushort GetDBType(int i);
	}
}
