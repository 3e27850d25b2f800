/*
 * Base for per-DbType converters that turn a raw column value into a CLR value. Every typed To
 * method throws InvalidOperationException naming the converter's DbType and the requested type, so
 * a subclass supports a conversion only by overriding it; ToText is the one default that succeeds,
 * through Convert.ToString. ConvertValue maps null to null and hands anything else to the
 * subclass's ParseValue.
 */
using System;
using System.Data;

namespace Devart.Data
{
  internal abstract class ValueConverter
  {
    #region Constants

    private const string STR_INVALID_CONVERSION = "Cannot convert object of type '{0}' to object of type '{1}'.";

    #endregion

    #region Fields

    /// <summary>
    /// Fills the error messages here and stays readable by subclasses.
    /// </summary>
    protected DbType DbType;

    #endregion

    #region Constructors & Destructors

    internal ValueConverter(DbType dbtype)
    {
      DbType = dbtype;
    }

    #endregion

    #region Methods

    /// <summary>
    /// ConvertValue calls this only after filtering out null, and its result is what a reader's
    /// GetValue returns.
    /// </summary>
    protected abstract object ParseValue(object value);

    internal virtual bool ToBoolean(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Boolean)));
    }

    internal virtual byte ToByte(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Byte)));
    }

    internal virtual char ToChar(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Char)));
    }

    internal virtual DateTime ToDateTime(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(DateTime)));
    }

    internal virtual decimal ToDecimal(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Decimal)));
    }

    internal virtual double ToDouble(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Double)));
    }

    internal virtual float ToSingle(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Single)));
    }

    internal virtual Guid ToGuid(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Guid)));
    }

    internal virtual short ToInt16(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Int16)));
    }

    internal virtual int ToInt32(object value)
    {
       throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Int32)));
    }

    internal virtual long ToInt64(object value)
    {
      throw new InvalidOperationException(string.Format(STR_INVALID_CONVERSION, DbType, typeof(Int64)));
    }

    internal virtual string ToText(object value)
    {
      return Convert.ToString(value);
    }

    /// <summary>
    /// Not virtual, so the null-to-null rule holds for every converter; a null raw value for a
    /// Binary column, for example, returns null instead of reaching Base64 decoding.
    /// </summary>
    internal object ConvertValue(object value)
    {
      if (value == null)
        return null;
      else
        return ParseValue(value);
    }

    #endregion
  }
}
