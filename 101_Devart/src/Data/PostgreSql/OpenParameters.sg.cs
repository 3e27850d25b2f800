/*
 * Generic base for range values with a lower and an upper bound, each inclusive or exclusive, plus
 * separate null and empty states. Subclasses supply the infinity markers for the bound type, value
 * parsing and the factory methods, and the base class builds equality, hashing, text formatting
 * and parsing on top of them. Parse turns text such as "[1,5)" into a new instance through
 * CreateRange, CreateNull or CreateEmpty, and ToString produces the matching form. ReadXml and
 * WriteXml therefore round-trip a range as element text, with null handled by PgSqlUtils.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Data.SqlTypes;
using System.Data.Common;

namespace Devart.Data.PostgreSql
{
  [Serializable]
  internal abstract class RangeBase<T>: INullable, IXmlSerializable
  {
    /// <summary>
    /// Used by both ToString and Parse for an empty range; Parse matches it case-insensitively.
    /// </summary>
    protected const string EmptyText = "empty";

    private T begin;
    private T end;

    /// <summary>
    /// When true, the bound fields carry no meaning, and IsLowerInfinite, IsUpperInfinite and
    /// IsEmpty all report false.
    /// </summary>
    private bool null_value;
    private bool begInclusive;
    private bool endInclusive;

    protected abstract T GetLowerInfinityValue();
    protected abstract T GetUpperInfinityValue();
    public abstract bool Contains(T item);
    protected abstract RangeBase<T> CreateNull();
    protected abstract RangeBase<T> CreateEmpty();
    protected abstract T ParseValue(string str);
    protected abstract RangeBase<T> CreateRange(T begin, bool begInclusive, T end, bool endInclusive);

    public RangeBase(T begin, T end)
      : this(begin, true, end, true)
    {
    }

    public RangeBase(T begin, bool begInclusive, T end, bool endInclusive)
    {
      this.begin = begin;
      this.begInclusive = begInclusive;

      this.end = end;
      this.endInclusive = endInclusive;

      this.null_value = false;
    }

    /// <summary>
    /// Builds a null range whatever the argument; begin and end keep the default value of T.
    /// </summary>
    internal RangeBase(bool isNull)
    {
      this.null_value = true;
    }

    public T GetLower()
    {
      return begin;
    }

    public T GetUpper()
    {
      return end;
    }

    public bool IsLowerInclusive()
    {
      // An infinite bound is never reported as inclusive, whatever begInclusive holds, so ToString
      // prints "(" for it.
      return IsLowerInfinite() ? false : begInclusive;
    }

    public void SetLowerInclusive(bool value)
    {
      begInclusive = value;
    }

    public bool IsUpperInclusive()
    {
      return IsUpperInfinite() ? false : endInclusive;
    }

    public void SetUpperInclusive(bool value)
    {
      endInclusive = value;
    }

    public bool IsLowerInfinite()
    {
      // A bound counts as infinite when object.Equals matches it to the subclass's infinity value;
      // a null range has no infinite bounds.
      return IsNull ? false : object.Equals(GetLower(), GetLowerInfinityValue());
    }

    public bool IsUpperInfinite()
    {
      return IsNull ? false : object.Equals(GetUpper(), GetUpperInfinityValue());
    }

    public bool IsNull
    {
      get { return null_value; }
    }

    public bool IsEmpty()
    {
      // Any range whose two bounds are equal counts as empty regardless of inclusivity, so both
      // [5,5] and (5,5) report empty.
      return null_value ? false : object.Equals(GetLower(), GetUpper());
    }

    public static bool operator ==(RangeBase<T> pr1, RangeBase<T> pr2)
    {
      // object.Equals avoids recursing into this operator, and the non-null side's Equals decides,
      // so a null range compares equal to a null reference.
      if (!object.Equals(pr1, null))
        return pr1.Equals(pr2);

      if (!object.Equals(pr2, null))
        return pr2.Equals(pr1);

      return true;
    }

    public static bool operator !=(RangeBase<T> pr1, RangeBase<T> pr2)
    {
      if (!object.Equals(pr1, null))
        return !pr1.Equals(pr2);

      if (!object.Equals(pr2, null))
        return !pr2.Equals(pr1);

      return false;
    }

    public override bool Equals(object value)
    {
      // A null reference and DBNull match only a null range.
      if ((value == null) || (value is DBNull))
        return IsNull;

      RangeBase<T> other = value as RangeBase<T>;

      if (object.Equals(other, null))
        return false;

      if (IsNull != other.IsNull)
        return false;

      if (IsNull && other.IsNull)
        return true;

      // All empty ranges are equal to each other, whatever bounds they store.
      if (IsEmpty() != other.IsEmpty())
        return false;

      if (IsEmpty() && other.IsEmpty())
        return true;

      return (
        object.Equals(GetLower(), other.GetLower()) &&
        object.Equals(GetUpper(), other.GetUpper()) &&
        IsLowerInclusive() == other.IsLowerInclusive() &&
        IsUpperInclusive() == other.IsUpperInclusive());
    }

    public override int GetHashCode()
    {
      if (IsNull)
        return 0;

      // Every empty range gets the same hash, which agrees with Equals treating all empty ranges
      // as equal; null ranges hash to 0.
      if (IsEmpty())
        return EmptyText.GetHashCode();

      int hash = 0;

      // Null bounds are skipped rather than dereferenced.
      if (GetLower() != null)
        hash = hash + GetLower().GetHashCode() + IsLowerInclusive().GetHashCode();

      if (GetUpper() != null)
        hash = hash + GetUpper().GetHashCode() + IsUpperInclusive().GetHashCode();

      return hash;
    }

    public override string ToString()
    {
      if (IsNull)
        return string.Empty;

      if (IsEmpty())
        return EmptyText;

      // Lower 1 inclusive and upper 5 exclusive give "[1, 5)"; an infinite lower bound prints as
      // empty text and exclusive, as in "(, 5)".
      return string.Format(
        (IsLowerInclusive() ? "[" : "(")
        + "{0}, {1}"
        + (IsUpperInclusive() ? "]" : ")"),
        IsLowerInfinite() ? "" : FormatValue(GetLower()), IsUpperInfinite() ? "" : FormatValue(GetUpper()));
    }

    /// <summary>
    /// Subclasses may override this to change how a bound is written; a null bound becomes empty
    /// text.
    /// </summary>
    protected virtual string FormatValue(T item)
    {
      if (item == null)
        return "";

      return item.ToString();
    }

    internal RangeBase<T> Parse(string str)
    {
      // Null text, empty text or the word NULL in any case yields CreateNull; Trim runs only after
      // the first null check.
      if (string.IsNullOrEmpty(str))
        return CreateNull();

      str = str.Trim();

      if (string.Equals(str, "NULL", StringComparison.OrdinalIgnoreCase))
        return CreateNull();

      if (string.Equals(str, EmptyText, StringComparison.OrdinalIgnoreCase))
        return CreateEmpty();

      // "[" is searched for first, anywhere in the text, and "(" is used only when it is absent,
      // which marks an exclusive lower bound; with neither present, a FormatException naming the
      // concrete type is thrown.
      int begIndex = str.IndexOf('[');
      bool begInclusive = true;
      if (begIndex < 0)
      {
        begIndex = str.IndexOf('(');
        if (begIndex < 0)
          throw new FormatException(GetType().Name);
        begInclusive = false;
      }

      // Everything up to and including the opening bracket is dropped, so any text before the
      // bracket is ignored.
      str = str.Substring(begIndex + 1);

      int endIndex = str.IndexOf(']');
      bool endInclusive = true;
      if (endIndex < 0)
      {
        endIndex = str.IndexOf(')');
        if (endIndex < 0)
          throw new FormatException(GetType().Name);
        endInclusive = false;
      }

      // Drops the closing bracket and everything after it. For "[1,5)": the text is "1,5)" after
      // the opening cut, ")" is found at index 3 and makes the upper bound exclusive, and "1,5" is
      // left.
      str = str.Remove(endIndex, str.Length - endIndex);

      // Fewer than two comma-separated parts throws a FormatException.
      string[] strings = str.Split(',');
      if (strings.Length < 2)
        throw new FormatException(GetType().Name);

      string strBeg = strings[0].Trim();
      // A bound wrapped in backslash-quote pairs has both two-character wrappers removed.
      if (strBeg.StartsWith("\\\"") && strBeg.EndsWith("\\\""))
        strBeg = strBeg.Substring(2, strBeg.Length - 4);

      string strEnd = strings[1].Trim();
      if (strEnd.StartsWith("\\\"") && strEnd.EndsWith("\\\""))
        strEnd = strEnd.Substring(2, strEnd.Length - 4);

      // An empty or NULL bound becomes the subclass's infinity value, so "(,5]" has an infinite
      // lower bound.
      T objBeg = string.IsNullOrEmpty(strBeg) || string.Equals(strBeg, "NULL", StringComparison.OrdinalIgnoreCase) ? GetLowerInfinityValue() : ParseValue(strBeg);
      T objEnd = string.IsNullOrEmpty(strEnd) || string.Equals(strEnd, "NULL", StringComparison.OrdinalIgnoreCase) ? GetUpperInfinityValue() : ParseValue(strEnd);

      return CreateRange(objBeg, begInclusive, objEnd, endInclusive);
    }

    System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema() { return null; }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      // A null marker in the XML makes this instance null and skips reading the text.
      if (PgSqlUtils.ReadNullValueFromXml(reader))
      {
        null_value = true;
        return;
      }

      // Parse builds a separate instance, and its bounds, inclusivity and null flag are copied
      // into this one, because ReadXml has to fill the existing object.
      RangeBase<T> period = Parse(reader.ReadElementString());

      this.begin = period.begin;
      this.SetLowerInclusive(period.IsLowerInclusive());

      this.end = period.end;
      this.SetUpperInclusive(period.IsUpperInclusive());

      this.null_value = period.null_value;
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (IsNull)
      {
        PgSqlUtils.WriteNullValueToXml(writer);
        return;
      }

      // Written as the same text that Parse reads back.
      writer.WriteString(ToString());
    }
  }
}
