/*
 * Holds a PostgreSQL array as a flat row-major object array plus per-dimension lengths and lower
 * bounds, and converts it to and from the brace-delimited text form. Parse counts leading braces
 * to get the rank. ParseLevel then recurses once per dimension, filling one shared value list and
 * the dimensions array, and the public constructor converts each element through
 * PgSqlUtils.ObjectToPgSqlValue. GetValue, SetValue and the enumerator turn one-based indices into
 * a flat offset, and FormatArray emits braces by dividing positions by dimension sizes. A null
 * Values array means a database null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Devart.Common;
namespace Devart.Data.PostgreSql
{
  [Serializable]
  internal struct PgSqlArray : INullable, IEnumerable, IXmlSerializable
  {
    /// <summary>
    /// Number of dimensions; every constructor and ReadXml keep it equal to dimensions.Length.
    /// </summary>
    private int rank;
    private PgSqlType elementType;
    /// <summary>
    /// Length of each dimension, outermost first; for arrays built by the public constructor their
    /// product is the size of Values.
    /// </summary>
    private int[] dimensions;
    /// <summary>
    /// Reported by GetLowerBound and included in equality and hashing, but element access always
    /// uses indices starting at 1 whatever these bounds are.
    /// </summary>
    private int[] lowerBounds;
    /// <summary>
    /// Elements in row-major order, so the last index varies fastest. A null reference here is what
    /// IsNull reports, which makes default(PgSqlArray) a null array.
    /// </summary>
    internal object[] Values;
    /// <summary>
    /// Never assigned here, so it keeps the default value whose Values is null; Parse returns it
    /// for a null or empty string.
    /// </summary>
    public static PgSqlArray Empty;
    /// <summary>
    /// Stores the arrays as given, with no check that values.Length equals the product of
    /// dimensions and no element conversion; sub-arrays and empty arrays are built through it.
    /// </summary>
    internal PgSqlArray(object[] values, int[] dimensions, int[] leftBounds, PgSqlType elementType)
    {
      if (values == null)
        throw new ArgumentNullException("values");
      if (dimensions == null)
        throw new ArgumentNullException("dimensions");
      if (leftBounds == null)
        throw new ArgumentNullException("leftBounds");
      this.dimensions = dimensions;
      this.lowerBounds = leftBounds;
      this.Values = values;
      this.elementType = elementType;
      this.rank = dimensions.Length;
    }
    /// <summary>
    /// Gives a non-null array whose slots are all null, because Initialize allocates Values even
    /// when no values are passed.
    /// </summary>
    public PgSqlArray(PgSqlType elementType, int rank, params int[] dimensions)
      : this((object[]) null, elementType, rank, dimensions)
    {
    }
    /// <summary>
    /// Rejects a negative rank, a dimension count different from rank, an array element type and
    /// any dimension below 1. Initialize sizes Values as the product of the dimensions: dimensions
    /// (2, 3) give 6 slots, extra values are dropped and missing ones stay null.
    /// </summary>
    public PgSqlArray(object[] values, PgSqlType elementType, int rank, params int[] dimensions)
    {
      if (rank < 0)
        throw new ArgumentOutOfRangeException("rank", "Index was outside the bounds of the array.");
      if (dimensions.Length != rank)
        throw new ArgumentException("dimentions", "Index was outside the bounds of the array.");
      if (elementType == PgSqlType.Array)
        throw new ArgumentException("elementType", "Type of elements can not be PgSqlType.Array.");
      for (int i = 0; i < dimensions.Length; i++)
      {
        if (dimensions[i] < 1)
          throw new ArgumentOutOfRangeException("dimensions", "Index was outside the bounds of the array.");
      }
      this.rank = rank;
      this.elementType = elementType;
      this.dimensions = dimensions;
      this.lowerBounds = null;
      this.Values = null;
      this.Initialize(elementType, rank, dimensions, (int[]) null, values);
    }
    /// <summary>
    /// Rank 0 with no dimensions and no elements, the only shape IsEmpty accepts.
    /// </summary>
    public static PgSqlArray CreateEmpty(PgSqlType elementType)
    {
      return new PgSqlArray(new object[0], new int[0], new int[0], elementType);
    }
    /// <summary>
    /// With one index per dimension the element itself comes back; with fewer, a sub-array over the
    /// remaining dimensions. For dimensions (2, 3), GetValue(2) returns a one-dimensional array of
    /// the last three elements.
    /// </summary>
    public object GetValue(params int[] indices)
    {
      if (this.IsNull)
        throw new InvalidOperationException("Data is Null. This method or property cannot be called on Null values.");
      if (indices.Length > this.GetRank())
        throw new ArgumentOutOfRangeException("Index was outside the bounds of the array.");
      for (int i = 0; i < indices.Length; i++)
      {
        if (indices[i] > this.dimensions[i] || indices[i] < 1)
          throw new ArgumentOutOfRangeException("Index was outside the bounds of the array.");
      }
      if (indices.Length == this.GetRank())
        return this.GetElement(indices);
      return (object) this.GetSubArray(indices);
    }
    /// <summary>
    /// Unlike GetValue, needs exactly one index per dimension, and the value is converted to the
    /// element type before it is stored.
    /// </summary>
    public void SetValue(object value, params int[] indices)
    {
      if (this.IsNull)
        throw new InvalidOperationException("Data is Null. This method or property cannot be called on Null values.");
      for (int i = 0; i < indices.Length; i++)
      {
        if (indices[i] > this.dimensions[i] || indices[i] < 1)
          throw new ArgumentOutOfRangeException("Index was outside the bounds of the array.");
      }
      if (indices.Length != this.GetRank())
        throw new ArgumentOutOfRangeException("Index was outside the bounds of the array.");
      this.SetElement(value, indices);
    }
    public int GetLength(int dimension)
    {
      if (dimension < 1 || dimension > this.rank)
        throw new ArgumentOutOfRangeException("Index was outside the bounds of the array.");
      return this.dimensions[dimension - 1];
    }
    /// <summary>
    /// The dimension number starts at 1, as in GetLength.
    /// </summary>
    public int GetLowerBound(int dimension)
    {
      if (dimension < 1 || dimension > this.rank)
        throw new ArgumentOutOfRangeException("Index was outside the bounds of the array.");
      return this.lowerBounds[dimension - 1];
    }
    /// <summary>
    /// Returns the same value as GetLength.
    /// </summary>
    public int GetDimensionLength(int dimension)
    {
      if (dimension < 1 || dimension > this.rank)
        throw new ArgumentOutOfRangeException("Index was outside the bounds of the array.");
      return this.dimensions[dimension - 1];
    }
    public object GetItem(params int[] indices)
    {
      return this.GetValue(indices);
    }
    public int GetRank()
    {
      return this.rank;
    }
    /// <summary>
    /// Counts elements across all dimensions, e.g. 6 for a 2 by 3 array.
    /// </summary>
    public int GetCount()
    {
      return this.Values.Length;
    }
    public PgSqlType GetElementType()
    {
      return this.elementType;
    }
    public bool IsNull
    {
      get
      {
        return this.Values == null;
      }
    }
    /// <summary>
    /// True only for a non-null rank-0 array with no elements and no dimensions, as made by
    /// CreateEmpty or by parsing "{}".
    /// </summary>
    public bool IsEmpty()
    {
      if (!this.IsNull && this.Values.Length == 0 && this.rank == 0)
        return this.dimensions.Length == 0;
      return false;
    }
    /// <summary>
    /// Two null arrays are equal and a null array never equals a non-null one; otherwise
    /// ValuesEqual compares shape and elements.
    /// </summary>
    public static bool EqualTo(PgSqlArray left, PgSqlArray right)
    {
      if (left.IsNull)
        return right.IsNull;
      if (right.IsNull)
        return false;
      return left.ValuesEqual(right);
    }
    public static bool NotEqualTo(PgSqlArray left, PgSqlArray right)
    {
      if (left.IsNull)
        return !right.IsNull;
      if (right.IsNull)
        return true;
      return !left.ValuesEqual(right);
    }
    public static PgSqlArray Parse(string value, PgSqlType elementType)
    {
      // A null or empty string yields the null array, not an empty one.
      if (ConnectionStringHelper.IsNullOrEmpty(value))
        return Empty;
      // Spaces are removed only for this check, so "{ }" also gives the empty rank-0 array.
      if (value.Replace(" ", "") == "{}")
        return new PgSqlArray(new object[0], new int[0], new int[0], elementType);
      if (value[0] != '{')
        throw new InvalidCastException("Incorrect string value");
      // Rank is the number of leading opening braces, e.g. 2 for "{{1,2},{3,4}}".
      int rank = 0;
      for (int i = 0; i < value.Length; i++)
      {
        if (value[i] != '{')
          break;
        rank++;
      }
      // Entries start at 0 so ParseLevel can tell the first group at a level, which sets the
      // length, from later groups that must match it.
      int[] dimensions = new int[rank];
      ArrayList values = new ArrayList();
      ParseLevel(value, dimensions, 1, values, elementType);
      // The public constructor converts each parsed element again and sets every lower bound to 1.
      return new PgSqlArray(values.ToArray(), elementType, rank, dimensions);
    }
    public override string ToString()
    {
      if (this.IsNull)
        return string.Empty;
      return this.FormatArray();
    }
    /// <summary>
    /// XOR of rank, element type, each dimension and lower bound, and each non-null element; null
    /// elements add nothing and a null array hashes to 0.
    /// </summary>
    public override int GetHashCode()
    {
      if (this.IsNull)
        return 0;
      int hash = this.GetRank() ^ this.GetElementType().GetHashCode();
      for (int i = 0; i < this.GetRank(); i++)
        hash ^= this.dimensions[i] ^ this.lowerBounds[i];
      for (int i = 0; i < this.Values.Length; i++)
      {
        if (this.Values[i] != null)
          hash ^= this.Values[i].GetHashCode();
      }
      return hash;
    }
    public override bool Equals(object obj)
    {
      if (obj is PgSqlArray)
        return EqualTo((PgSqlArray) obj, this);
      // A DBNull value counts as equal only when this array is null.
      if (DBNull.Value.Equals(obj))
        return this.IsNull;
      return false;
    }
    /// <summary>
    /// Walks the first dimension only, so a multi-dimensional array yields its sub-arrays rather
    /// than single elements.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      return (IEnumerator) new PgSqlArray.ArrayEnumerator(this);
    }
    /// <summary>
    /// Splits one brace group at a given level (starting at 1). Above the innermost level the body
    /// is cut at a separator of depth closing braces, the delimiter and depth opening braces: for
    /// "{{a,b},{c,d}}" the body "{a,b},{c,d}" splits at "},{" into "{a,b}" and "{c,d}". At the
    /// innermost level items are split, unquoted, converted and appended to values, so values fill
    /// in row-major order.
    /// </summary>
    private static void ParseLevel(string text, int[] dimensions, int level, ArrayList values, PgSqlType elementType)
    {
      if (text.Length < 2 || text[0] != '{' || text[text.Length - 1] != '}')
        throw new InvalidCastException("Incorrect string value.");
      // Box arrays are delimited by a semicolon and all other types by a comma; FormatArray makes
      // the same choice.
      char delimiter = elementType == PgSqlType.Box ? ';' : ',';
      string body = text.Substring(1, text.Length - 2);
      int depth = dimensions.Length - level;
      int count = 0;
      StringBuilder separator = new StringBuilder();
      for (int i = 0; i < depth; i++)
        separator.Append("}");
      separator.Append(delimiter);
      for (int i = 0; i < depth; i++)
        separator.Append("{");
      if (depth < 1)
      {
        string[] items = PgSqlUtils.IsGeometricTypes(elementType) ? SplitGeometric(body, elementType) : SplitElements(body, elementType, delimiter);
        count = items.Length;
        for (int i = 0; i < items.Length; i++)
          values.Add(PgSqlUtils.ObjectToPgSqlValue(UnquoteElement(items[i], elementType), elementType));
      }
      else
      {
        int found = 0;
        int start = 0;
        while (found > -1)
        {
          count++;
          found = body.IndexOf(separator.ToString(), start);
          // Ending at found + depth keeps this group's closing braces, and start = end + 1 skips
          // the delimiter so the next piece begins at its opening braces.
          int end = found == -1 ? body.Length : found + depth;
          ParseLevel(body.Substring(start, end - start), dimensions, level + 1, values, elementType);
          start = end + 1;
        }
      }
      // Every group at the same level must have as many items as the first one; a ragged array
      // throws.
      if (dimensions[level - 1] != 0 && dimensions[level - 1] != count)
        throw new InvalidCastException("Incorrect string value");
      dimensions[level - 1] = count;
    }
    /// <summary>
    /// Removes spaces and cuts between parenthesised values: "),(" for points and circles, ")),(("
    /// for the other geometric types. For "(1,2),(3,4)" the separator is found at 4, giving "(1,2)"
    /// and then, from 6, "(3,4)". Empty text gives one empty item.
    /// </summary>
    private static string[] SplitGeometric(string text, PgSqlType elementType)
    {
      if (string.IsNullOrEmpty(text))
        return new string[1]{ string.Empty };
      bool single = elementType == PgSqlType.Point || elementType == PgSqlType.Circle;
      text = text.Replace(" ", "");
      string separator = single ? "),(" : ")),((";
      int start = 0;
      int found = 0;
      List<string> items = new List<string>();
      while (found > -1)
      {
        found = text.IndexOf(separator, start);
        if (found != -1)
        {
          items.Add(text.Substring(start, single ? found + 1 - start : found + 2 - start));
          start = single ? found + 2 : found + 3;
        }
      }
      // Adds the text after the last separator, or the whole text when no separator was found.
      if (start < text.Length - 1)
        items.Add(text.Substring(start, text.Length - start));
      return items.ToArray();
    }
    /// <summary>
    /// For quoted types, splits on commas outside double quotes, where a quote preceded by a
    /// backslash does not open or close; quotes stay in the items for UnquoteElement to remove.
    /// Other types are split on the delimiter. Empty text yields a single empty item.
    /// </summary>
    private static string[] SplitElements(string text, PgSqlType elementType, char delimiter)
    {
      List<string> items = new List<string>();
      if (text != string.Empty)
      {
        if (IsQuotedType(elementType))
        {
          int i = 0;
          bool inQuotes = false;
          int start = 0;
          bool quoted = false;
          for (; i < text.Length; i++)
          {
            if (text[i] == '"' && (i == 0 || text[i - 1] != '\\'))
            {
              inQuotes = !inQuotes;
              // A second quoted section inside one item means a delimiter or closing quote is
              // absent.
              if (inQuotes && quoted)
                throw new FormatException(string.Format("The string representation of the array has invalid format: missing delimiter or closing double quotes.\r\n {0}", (object) text));
              quoted = true;
            }
            if (text[i] == ',' && !inQuotes)
            {
              items.Add(text.Substring(start, i - start));
              start = i + 1;
              quoted = false;
            }
          }
          if (start < i)
            items.Add(text.Substring(start, i - start));
        }
        else
          items.AddRange((IEnumerable<string>) text.Split(new char[1]{ delimiter }));
      }
      else
        items.Add(string.Empty);
      return items.ToArray();
    }
    /// <summary>
    /// Types whose array elements are unescaped in UnquoteElement and split with quote awareness in
    /// SplitElements: timestamps, rows, text types and range types.
    /// </summary>
    private static bool IsQuotedType(PgSqlType elementType)
    {
      switch (elementType)
      {
        case PgSqlType.TimeStamp:
        case PgSqlType.TimeStampTZ:
        case PgSqlType.Row:
          return true;
        default:
          return PgSqlUtils.IsTextTypes(elementType) || PgSqlUtils.IsRangeTypes(elementType);
      }
    }
    private void Initialize(PgSqlType elementType, int rank, int[] dimensions, int[] lowerBounds, object[] values)
    {
      this.rank = rank;
      this.elementType = elementType;
      this.dimensions = dimensions;
      // Size is the product of all dimensions, or 0 when there are none.
      int size = 1;
      if (dimensions.Length != 0)
      {
        for (int i = 0; i < dimensions.Length; i++)
          size *= this.dimensions[i];
      }
      else
        size = 0;
      this.Values = new object[size];
      this.lowerBounds = new int[rank];
      // Given bounds are copied and any dimension they do not cover gets 1; with no bounds every
      // dimension gets 1.
      if (lowerBounds != null)
      {
        for (int i = 0; i < rank; i++)
          this.lowerBounds[i] = i < lowerBounds.Length ? lowerBounds[i] : 1;
      }
      else
      {
        for (int i = 0; i < rank; i++)
          this.lowerBounds[i] = 1;
      }
      if (values != null)
      {
        int count = values.Length > size ? size : values.Length;
        for (int i = 0; i < count; i++)
          this.Values[i] = PgSqlUtils.ObjectToPgSqlValue(values[i], elementType);
      }
    }
    /// <summary>
    /// Divides the flat size by each outer dimension to get the block that one step of that index
    /// spans. For dimensions (2, 3) and indices (2, 3): block 6/2 = 3, offset (2-1)*3 = 3, plus the
    /// last index 3 gives 6, so Values[5].
    /// </summary>
    private object GetElement(int[] indices)
    {
      int offset = 0;
      int blockSize = this.Values.Length;
      for (int i = 0; i < indices.Length - 1; i++)
      {
        blockSize /= this.dimensions[i];
        offset += (indices[i] - 1) * blockSize;
      }
      offset += indices[this.GetRank() - 1];
      return this.Values[offset - 1];
    }
    /// <summary>
    /// Finds the start of the block the given indices select and copies that block together with
    /// the trailing dimensions and lower bounds. For dimensions (2, 3) and index 2: block 3, offset
    /// 3, so Values[3..5] with dimensions (3).
    /// </summary>
    private PgSqlArray GetSubArray(int[] indices)
    {
      int offset = 0;
      int blockSize = this.Values.Length;
      int remaining = this.dimensions.Length;
      for (int i = 0; i < indices.Length; i++)
      {
        blockSize /= this.dimensions[i];
        offset += (indices[i] - 1) * blockSize;
        remaining--;
      }
      object[] values = new object[blockSize];
      Array.Copy((Array) this.Values, offset, (Array) values, 0, blockSize);
      int[] dimensions = new int[remaining];
      Array.Copy((Array) this.dimensions, this.dimensions.Length - remaining, (Array) dimensions, 0, remaining);
      int[] lowerBounds = new int[remaining];
      Array.Copy((Array) this.lowerBounds, this.lowerBounds.Length - remaining, (Array) lowerBounds, 0, remaining);
      return new PgSqlArray(values, dimensions, lowerBounds, this.elementType);
    }
    /// <summary>
    /// Uses the same offset calculation as GetElement.
    /// </summary>
    private void SetElement(object value, int[] indices)
    {
      int offset = 0;
      int blockSize = this.Values.Length;
      for (int i = 0; i < this.GetRank() - 1; i++)
      {
        blockSize /= this.dimensions[i];
        offset += (indices[i] - 1) * blockSize;
      }
      offset += indices[this.GetRank() - 1];
      this.Values[offset - 1] = PgSqlUtils.ObjectToPgSqlValue(value, this.GetElementType());
    }
    private string FormatArray()
    {
      StringBuilder builder = new StringBuilder();
      char delimiter = this.GetElementType() == PgSqlType.Box ? ';' : ',';
      // A rank-0 array is written as "{}" whatever it holds.
      if (this.rank == 0)
        return "{}";
      for (int i = 0; i < this.rank; i++)
        builder.Append("{");
      for (int index = 0; index < this.Values.Length; index++)
      {
        object item = this.Values[index];
        // A null element is written as unquoted NULL.
        if (item == null)
          builder.Append("NULL");
        else if ((this.elementType == PgSqlType.Bit || this.elementType == PgSqlType.VarBit) && item is BitArray)
        {
          // Bit values are written as a run of 0 and 1 digits, one per bit.
          foreach (bool bit in (BitArray) item)
            builder.Append(bit ? 1 : 0);
        }
        else
        {
          string text = PgSqlUtils.ParamValueToStr(EncodingHelper.DefaultEncoding, this.GetElementType(), item, false, false);
          // A value PgSqlUtils renders as null is also written as NULL.
          if (text == null)
            builder.Append("NULL");
          else
          {
            text = QuoteElement(text, this.GetElementType());
            if (this.GetElementType() != PgSqlType.Json && this.GetElementType() != PgSqlType.JsonB)
              text = text.Replace("{", "\\{").Replace("}", "\\}");
            builder.Append(text);
          }
        }
        // After each element, counts from the innermost dimension how many blocks end at this
        // position: each one closes a brace; at the first that does not, a delimiter and reopening
        // braces follow. For dimensions (2, 2) and four elements this gives "{{a,b},{c,d}}".
        int blockSize = 1;
        for (int dim = this.dimensions.Length - 1; dim > -1; dim--)
        {
          if ((index + 1) % (blockSize * this.dimensions[dim]) == 0)
          {
            builder.Append("}");
            blockSize *= this.dimensions[dim];
          }
          else
          {
            builder.Append(delimiter);
            for (int k = dim; k < this.dimensions.Length - 1; k++)
              builder.Append("{");
            break;
          }
        }
      }
      return builder.ToString();
    }
    /// <summary>
    /// Compares rank, each dimension and lower bound, then elements with object.Equals; the element
    /// type is not compared.
    /// </summary>
    private bool ValuesEqual(PgSqlArray other)
    {
      if (this.GetRank() != other.GetRank())
        return false;
      for (int i = 0; i < this.GetRank(); i++)
      {
        if (this.dimensions[i] != other.dimensions[i] || this.lowerBounds[i] != other.lowerBounds[i])
          return false;
      }
      for (int i = 0; i < this.Values.Length; i++)
      {
        if (!object.Equals(this.Values[i], other.Values[i]))
          return false;
      }
      return true;
    }
    /// <summary>
    /// Geometric values are always quoted; timestamps and rows are escaped and quoted only if they
    /// contain a comma; text is escaped and quoted if empty or containing a brace, comma or space;
    /// range values are escaped and always quoted.
    /// </summary>
    private static string QuoteElement(string value, PgSqlType elementType)
    {
      if (value != null)
      {
        if (PgSqlUtils.IsGeometricTypes(elementType))
          value = string.Format("\"{0}\"", (object) value);
        else if (elementType == PgSqlType.TimeStamp || elementType == PgSqlType.TimeStampTZ || elementType == PgSqlType.Row)
        {
          value = EscapeElement(value, elementType);
          if (value.IndexOf(',') != -1)
            value = string.Format("\"{0}\"", (object) value);
        }
        else if (PgSqlUtils.IsTextTypes(elementType))
        {
          value = EscapeElement(value, elementType);
          if (value == string.Empty || value.IndexOfAny(new char[4]{ '{', '}', ',', ' ' }) != -1)
            value = string.Format("\"{0}\"", (object) value);
        }
        else if (PgSqlUtils.IsRangeTypes(elementType))
        {
          value = EscapeElement(value, elementType);
          value = string.Format("\"{0}\"", (object) value);
        }
      }
      return value;
    }
    /// <summary>
    /// Trims whitespace, then removes one pair of surrounding quotes, either plain or
    /// backslash-escaped, and unescapes only quoted types.
    /// </summary>
    private static string UnquoteElement(string value, PgSqlType elementType)
    {
      if (value != null)
      {
        value = value.Trim();
        if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
          value = value.Substring(1, value.Length - 2);
        else if (value.Length > 3 && value[0] == '\\' && value[1] == '"' && value[value.Length - 2] == '\\' && value[value.Length - 1] == '"')
          value = value.Substring(2, value.Length - 4);
        if (IsQuotedType(elementType))
          value = UnescapeElement(value);
      }
      return value;
    }
    /// <summary>
    /// Drops each backslash and keeps the following character literally, so a\"b becomes a"b; a
    /// lone trailing backslash is kept.
    /// </summary>
    private static string UnescapeElement(string value)
    {
      StringBuilder builder = new StringBuilder(value.Length);
      for (int i = 0; i < value.Length; i++)
      {
        if (value[i] == '\\' && i + 1 < value.Length)
          i++;
        builder.Append(value[i]);
      }
      return builder.ToString();
    }
    private static string EscapeElement(string value, PgSqlType elementType)
    {
      if (value != null)
      {
        // Backslashes are doubled before quotes are escaped; in the opposite order the backslashes
        // added for quotes would be doubled too.
        value = value.Replace("\\", "\\\\");
        value = value.Replace("\"", "\\\"");
      }
      return value;
    }
    XmlSchema IXmlSerializable.GetSchema()
    {
      return (XmlSchema) null;
    }
    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      // A null marker leaves the array null and stops before any other field is read.
      if (PgSqlUtils.ReadNullValueFromXml(reader))
      {
        this.Values = null;
        return;
      }
      // The attribute is matched to PgSqlType ignoring case, and any parse failure falls back to
      // VarChar; without the attribute the current element type is kept.
      string typeName = reader.GetAttribute("pgsqltype");
      if (typeName != null)
      {
        try
        {
          this.elementType = (PgSqlType) Enum.Parse(typeof (PgSqlType), typeName, true);
        }
        catch
        {
          this.elementType = PgSqlType.VarChar;
        }
      }
      PgSqlArray array = Parse(reader.ReadElementString(), this.elementType);
      this.dimensions = array.dimensions;
      this.lowerBounds = array.lowerBounds;
      this.Values = array.Values;
      // Rank is rebuilt from the parsed dimensions because the parsed array's fields are copied
      // one by one.
      this.rank = this.dimensions.Length;
    }
    /// <summary>
    /// Writes the element type as an attribute and the same text ToString gives, which ReadXml
    /// parses back.
    /// </summary>
    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (this.IsNull)
      {
        PgSqlUtils.WriteNullValueToXml(writer);
        return;
      }
      writer.WriteAttributeString("pgsqltype", this.elementType.ToString());
      writer.WriteString(this.ToString());
    }
    /// <summary>
    /// Holds a copy of the struct that shares its Values array, so element changes made through
    /// SetValue are visible. Position is 0 before the first MoveNext and runs 1 to GetLength(1); a
    /// rank-0 array never advances.
    /// </summary>
    private sealed class ArrayEnumerator : IEnumerator
    {
      private int position;
      private readonly PgSqlArray array;
      internal ArrayEnumerator(PgSqlArray array)
      {
        this.array = array;
        this.position = 0;
      }
      bool IEnumerator.MoveNext()
      {
        if (this.array.GetRank() > 0 && this.position < this.array.GetLength(1))
        {
          this.position++;
          return true;
        }
        return false;
      }
      void IEnumerator.Reset()
      {
        this.position = 0;
      }
      object IEnumerator.Current
      {
        get
        {
          return this.array.GetItem(new int[1]{ this.position });
        }
      }
    }
  }
}
