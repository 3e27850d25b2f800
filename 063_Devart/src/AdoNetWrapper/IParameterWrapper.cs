/*
 * One command parameter for COM clients. Name, DbType, direction, precision, scale and size are
 * read and written through getter/setter pairs. The value is read and written through typed pairs,
 * one per CLR kind, including unsigned and signed integers of each width. Clear and GetIsDBNull
 * sit beside these typed pairs.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;

namespace Devart.AdoNetWrapper
{
  [Guid("3756FE2A-A5D8-472A-BACB-8FB034DB5945")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IParameterWrapper
  {
    bool GetIsNullable();

    string GetParameterName();

    void SetParameterName(string value);

    DbType GetDbType();

    void SetDbType(DbType value);

    ParameterDirection GetDirection();

    void SetDirection(ParameterDirection value);

    short GetPrecision();

    void SetPrecision(short value);

    short GetScale();

    void SetScale(short value);

    int GetSize();

    void SetSize(int value);

    void Clear();

    bool GetIsDBNull();

    bool GetBoolean();

    void SetBoolean(bool value);

    byte GetByte();

    void SetByte(byte value);

    UInt16 GetUInt16();

    void SetUInt16(UInt16 value);

    UInt32 GetUInt32();

    void SetUInt32(UInt32 value);

    UInt64 GetUInt64();

    void SetUInt64(UInt64 value);

    sbyte GetSByte();

    void SetSByte(sbyte value);

    Int16 GetInt16();

    void SetInt16(Int16 value);

    Int32 GetInt32();

    void SetInt32(Int32 value);

    Int64 GetInt64();

    void SetInt64(Int64 value);

    float GetFloat();

    void SetFloat(float value);

    double GetDouble();

    void SetDouble(double value);

    /// <summary>
    /// Decimal and currency values travel as strings, so callers pass and receive their text form
    /// rather than a numeric type.
    /// </summary>
    string GetDecimal();

    void SetDecimal(string value);

    string GetCurrency();

    void SetCurrency(string value);

    DateTime GetDateTime();

    void SetDateTime(DateTime value);

    string GetAnsiString();

    void SetAnsiString(string value);

    string GetString();

    void SetString(string value);

    string GetGuid();

    void SetGuid(string value);

    string GetXML();

    void SetXML(string value);

    byte[] GetBytes();

    void SetBytes(byte[] value);

    /// <summary>
    /// The offset overloads move binary or character data in pieces starting at paramOffset. Reads
    /// are capped by maxLength and hand back resLength as an out value. Writes take a buffer
    /// together with totalLength.
    /// </summary>
    byte[] GetBytes(long paramOffset, Int32 maxLength, out long resLength);

    void SetBytes(long paramOffset, byte[] buffer, Int32 totalLength);

    char[] GetChars(long paramOffset, Int32 maxLength, out long resLength);

    void SetChars(long paramOffset, char[] buffer, Int32 totalLength);
  }
}
