/*
 * Pairs a fetch status with a progress number so both travel as one value. Comparison orders first
 * by status, then by progress, and ranks null or any other type below this value. Every
 * IConvertible conversion forwards to the progress integer, except ToString, which formats the
 * status.
 */
using System;

namespace Devart.SytaTor.SchemaTools.CopyDatabase
{
  internal struct HexFetchModel : IComparable, IConvertible
  {
    private FetchStatus _status;
    private int _progress;

    public HexFetchModel(FetchStatus status, int progress)
    {
      Status = status;
      Progress = progress;
    }

    public FetchStatus Status
    {
      get => _status;
      set => _status = value;
    }

    /// <summary>
    /// The validator attribute is metadata only: the setter stores any integer, and the view model
    /// starts from 0.
    /// </summary>
    [System.Configuration.IntegerValidator(MinValue = 1, MaxValue = 100)]
    public int Progress
    {
      get => _progress;
      set => _progress = value;
    }

    public int CompareTo(object obj)
    {
      // A boxed HexFetchModel unboxes into the nullable, and anything else gives null. Example:
      // (Start, 40) against (Start, 75) has equal status, so the result is 40.CompareTo(75), which
      // is negative.
      var comparable = obj as HexFetchModel?;
      if (comparable == null)
      {
        return 1;
      }

      var statusCompareResult = Status.CompareTo(comparable.Value.Status);
      if (statusCompareResult != 0)
      {
        return statusCompareResult;
      }

      return Progress.CompareTo(comparable.Value.Progress);
    }

    /// <summary>
    /// Reports Int32, matching the integer that the conversions below work on.
    /// </summary>
    public TypeCode GetTypeCode()
    {
      return Progress.GetTypeCode();
    }

    public bool ToBoolean(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToBoolean(provider);
    }

    public byte ToByte(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToByte(provider);
    }

    public char ToChar(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToChar(provider);
    }

    public DateTime ToDateTime(IFormatProvider provider)
    {
      // As for any Int32, this conversion throws InvalidCastException.
      return ((IConvertible)Progress).ToDateTime(provider);
    }

    public decimal ToDecimal(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToDecimal(provider);
    }

    public double ToDouble(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToDouble(provider);
    }

    public short ToInt16(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToInt16(provider);
    }

    public int ToInt32(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToInt32(provider);
    }

    public long ToInt64(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToInt64(provider);
    }

    public sbyte ToSByte(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToSByte(provider);
    }

    public float ToSingle(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToSingle(provider);
    }

    public string ToString(IFormatProvider provider)
    {
      // The provider is passed to the enum, whose formatting does not depend on it.
      return Status.ToString(provider);
    }

    public object ToType(Type conversionType, IFormatProvider provider)
    {
      // ToType(typeof(string)) gives the progress digits, unlike ToString above, which gives the
      // status.
      return ((IConvertible)Progress).ToType(conversionType, provider);
    }

    public ushort ToUInt16(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToUInt16(provider);
    }

    public uint ToUInt32(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToUInt32(provider);
    }

    public ulong ToUInt64(IFormatProvider provider)
    {
      return ((IConvertible)Progress).ToUInt64(provider);
    }
  }
}
