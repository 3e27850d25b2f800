/*
 * Pairs a check-box state with an integer spin value and an optional changed flag in one value
 * type. Through IConvertible, a boolean target gets the check state and numeric targets get the
 * spin value.
 */
using System;

namespace Devart.Shell.Controls
{
  public struct CheckableSpinEditValue : IConvertible
  {
    public CheckableSpinEditValue(bool checkState, int editValue, bool valueChanged = false)
    {
      this.CheckState = checkState;
      this.EditValue = editValue;
      this.ValueChanged = valueChanged;
    }

    public bool CheckState { readonly get; set; }

    public int EditValue { readonly get; set; }

    public bool ValueChanged { readonly get; set; }

    public TypeCode GetTypeCode() => TypeCode.Object;

    /// <summary>
    /// Goes through the explicit bool operator, so the result is CheckState, not whether EditValue
    /// is nonzero.
    /// </summary>
    public bool ToBoolean(IFormatProvider provider) => (bool) this;

    /// <summary>
    /// Numeric conversions cast EditValue directly, and C# casts are unchecked by default, so
    /// out-of-range values wrap: an EditValue of 300 gives a byte of 44, and -1 gives a uint of
    /// 4294967295.
    /// </summary>
    public byte ToByte(IFormatProvider provider) => (byte) this.EditValue;

    public char ToChar(IFormatProvider provider) => throw new NotImplementedException();

    public DateTime ToDateTime(IFormatProvider provider) => throw new NotImplementedException();

    public Decimal ToDecimal(IFormatProvider provider) => (Decimal) this.EditValue;

    public double ToDouble(IFormatProvider provider) => (double) this.EditValue;

    public short ToInt16(IFormatProvider provider) => (short) this.EditValue;

    public int ToInt32(IFormatProvider provider) => (int) this;

    public long ToInt64(IFormatProvider provider) => (long) this.EditValue;

    public sbyte ToSByte(IFormatProvider provider) => (sbyte) this.EditValue;

    public float ToSingle(IFormatProvider provider) => (float) this.EditValue;

    public string ToString(IFormatProvider provider) => throw new NotImplementedException();

    public object ToType(Type conversionType, IFormatProvider provider) => throw new NotImplementedException();

    public ushort ToUInt16(IFormatProvider provider) => (ushort) this.EditValue;

    public uint ToUInt32(IFormatProvider provider) => (uint) this.EditValue;

    public ulong ToUInt64(IFormatProvider provider) => (ulong) this.EditValue;

    public static explicit operator bool(CheckableSpinEditValue value) => value.CheckState;

    public static explicit operator int(CheckableSpinEditValue value) => value.EditValue;
  }
}
