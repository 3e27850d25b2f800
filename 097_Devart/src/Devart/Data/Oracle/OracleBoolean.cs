/*
 * Wraps a nullable bool as a three-valued SQL-style boolean whose logical and comparison operators
 * yield null whenever either operand is null, while Equals and CompareValue treat null as an
 * ordinary value. Constructors and the From* factories map numbers to true when nonzero, Parse
 * accepts either integer or bool text, and IXmlSerializable writes the ToString form that Parse
 * later reads back. Comparisons go through GetByte, so false ranks below true.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Devart.Data.Oracle
{
	[Obsolete("This class is designed for compatibility with OracleClient only.")]
	internal struct OracleBoolean : IComparable, INullable, IXmlSerializable
	{
		public static readonly OracleBoolean FalseValue = new OracleBoolean(false);

		/// <summary>
		/// default(OracleBoolean) also has a null boolValue, so an uninitialized struct equals
		/// NullValue.
		/// </summary>
		public static readonly OracleBoolean NullValue = new OracleBoolean(default(bool?));

		public static readonly OracleBoolean TrueValue = new OracleBoolean(true);

		/// <summary>
		/// Holds the same value as TrueValue and compares equal to it through Equals.
		/// </summary>
		public static readonly OracleBoolean TrueInstance = new OracleBoolean(true);

		public static readonly OracleBoolean FalseInstance = new OracleBoolean(false);

		/// <summary>
		/// Null means the SQL null state; every operation checks HasValue before reading Value.
		/// </summary>
		private bool? boolValue;

		public OracleBoolean(bool value)
			: this((bool?)value)
		{
		}

		/// <summary>
		/// Any nonzero integer, such as 5 or -1, becomes true; only 0 becomes false.
		/// </summary>
		public OracleBoolean(int value)
			: this(value != 0)
		{
		}

		internal OracleBoolean(bool? value)
		{
			OracleIdentifierUtils.CheckType(typeof(OracleBoolean));
			boolValue = value;
		}

		public int CompareTo(object obj)
		{
			if (obj == null || !(obj.GetType() == typeof(OracleBoolean)))
			{
				throw new ArgumentException("obj");
			}
			OracleBoolean other = (OracleBoolean)obj;
			return CompareValue(other);
		}

		/// <summary>
		/// Orders null before any value and two nulls as equal; otherwise bool ordering puts false
		/// before true, so CompareValue(false, true) returns a negative number.
		/// </summary>
		public int CompareValue(OracleBoolean other)
		{
			if (!boolValue.HasValue)
			{
				if (other.boolValue.HasValue)
				{
					return -1;
				}
				return 0;
			}
			if (!other.boolValue.HasValue)
			{
				return 1;
			}
			return boolValue.Value.CompareTo(other.GetBool());
		}

		public override bool Equals(object obj)
		{
			if (!(obj is OracleBoolean))
			{
				return false;
			}
			OracleBoolean other = (OracleBoolean)obj;
			// Unlike OpEquals, which returns NullValue for a null operand, Equals reports two
			// nulls as equal and a null and a non-null as unequal.
			if (other.IsNull || this.IsNull)
			{
				if (other.IsNull)
				{
					return this.IsNull;
				}
				return false;
			}
			return OpEquals(this, other).GetBool();
		}

		public override int GetHashCode()
		{
			// Nullable GetHashCode gives 0 for null, matching Equals treating all nulls as equal.
			return boolValue.GetHashCode();
		}

		public static OracleBoolean Parse(string s)
		{
			try
			{
				// Integer text is tried first, so "0" gives false and "7" gives true.
				return new OracleBoolean(int.Parse(s, CultureInfo.InvariantCulture));
			}
			catch (Exception ex)
			{
				Type exceptionType = ex.GetType();
				// Only these exact exception types trigger the bool fallback; "True" fails
				// int.Parse with FormatException and then bool.Parse returns true. A null string
				// fails both parses with ArgumentNullException.
				if (exceptionType != typeof(ArgumentNullException) && exceptionType != typeof(FormatException) && exceptionType != typeof(OverflowException))
				{
					throw;
				}
				return new OracleBoolean(bool.Parse(s));
			}
		}

		public override string ToString()
		{
			if (IsNull)
			{
				return "Null";
			}
			// bool.ToString yields "True" or "False", which the bool branch of Parse accepts, so
			// WriteXml output reads back through ReadXml.
			return boolValue.Value.ToString(CultureInfo.CurrentCulture);
		}

		public static OracleBoolean And(OracleBoolean left, OracleBoolean right)
		{
			return BitwiseAnd(left, right);
		}

		public static OracleBoolean Equal(OracleBoolean left, OracleBoolean right)
		{
			return OpEquals(left, right);
		}

		public static OracleBoolean NotEqual(OracleBoolean left, OracleBoolean right)
		{
			return OpNotEquals(left, right);
		}

		public static OracleBoolean Negate(OracleBoolean value)
		{
			return Complement(value);
		}

		public static OracleBoolean Or(OracleBoolean left, OracleBoolean right)
		{
			return BitwiseOr(left, right);
		}

		public static OracleBoolean Xor(OracleBoolean left, OracleBoolean right)
		{
			return BitwiseXor(left, right);
		}

		public static OracleBoolean Not(OracleBoolean value)
		{
			return Complement(value);
		}

		/// <summary>
		/// Null stays null; Not and Negate both route here, so neither does arithmetic negation.
		/// </summary>
		public static OracleBoolean Complement(OracleBoolean value)
		{
			if (value.IsNull)
			{
				return value;
			}
			return new OracleBoolean(!value.GetBool());
		}

		public static OracleBoolean BitwiseAnd(OracleBoolean left, OracleBoolean right)
		{
			if (left.IsNull || right.IsNull)
			{
				return NullValue;
			}
			return new OracleBoolean(left.GetBool() && right.GetBool());
		}

		public static OracleBoolean BitwiseOr(OracleBoolean left, OracleBoolean right)
		{
			if (left.IsNull || right.IsNull)
			{
				return NullValue;
			}
			return new OracleBoolean(left.GetBool() || right.GetBool());
		}

		public static OracleBoolean BitwiseXor(OracleBoolean left, OracleBoolean right)
		{
			if (left.IsNull || right.IsNull)
			{
				return NullValue;
			}
			return new OracleBoolean(left.GetBool() ^ right.GetBool());
		}

		public static OracleBoolean OpEquals(OracleBoolean left, OracleBoolean right)
		{
			if (left.IsNull || right.IsNull)
			{
				return NullValue;
			}
			return new OracleBoolean(left.GetBool() == right.GetBool());
		}

		public static OracleBoolean OpNotEquals(OracleBoolean left, OracleBoolean right)
		{
			if (left.IsNull || right.IsNull)
			{
				return NullValue;
			}
			return new OracleBoolean(!(left.GetBool() == right.GetBool()));
		}

		public static OracleBoolean OpGreaterThan(OracleBoolean left, OracleBoolean right)
		{
			if (left.IsNull || right.IsNull)
			{
				return NullValue;
			}
			// GetByte maps false to 0 and true to 1, so OpGreaterThan(true, false) gives true and
			// OpGreaterThan(false, false) gives false.
			return new OracleBoolean(left.GetByte() > right.GetByte());
		}

		public static OracleBoolean OpGreaterThanOrEqual(OracleBoolean left, OracleBoolean right)
		{
			if (left.IsNull || right.IsNull)
			{
				return NullValue;
			}
			return new OracleBoolean(left.GetByte() >= right.GetByte());
		}

		public static OracleBoolean OpLessThan(OracleBoolean left, OracleBoolean right)
		{
			if (left.IsNull || right.IsNull)
			{
				return NullValue;
			}
			return new OracleBoolean(left.GetByte() < right.GetByte());
		}

		public static OracleBoolean OpLessThanOrEqual(OracleBoolean left, OracleBoolean right)
		{
			if (left.IsNull || right.IsNull)
			{
				return NullValue;
			}
			return new OracleBoolean(left.GetByte() <= right.GetByte());
		}

		/// <summary>
		/// A null value is neither true nor false, so OpTrue and OpFalse both return false for it.
		/// </summary>
		public static bool OpTrue(OracleBoolean value)
		{
			return value.IsTrueValue();
		}

		public static bool OpFalse(OracleBoolean value)
		{
			return value.IsFalseValue();
		}

		public static OracleBoolean FromBool(bool value)
		{
			return new OracleBoolean(value);
		}

		public static OracleBoolean FromString(string value)
		{
			return Parse(value);
		}

		public static OracleBoolean FromOracleNumber(OracleNumber value)
		{
			return new OracleBoolean(OracleNumber.NotEquals(value, OracleNumber.FromInt32(0)));
		}

		public static OracleBoolean FromByte(byte value)
		{
			return new OracleBoolean(value != 0);
		}

		public static OracleBoolean FromInt16(short value)
		{
			return new OracleBoolean(value != 0);
		}

		public static OracleBoolean FromInt32(int value)
		{
			return new OracleBoolean(value != 0);
		}

		public static OracleBoolean FromInt64(long value)
		{
			return new OracleBoolean(value != 0);
		}

		public static OracleBoolean FromSingle(float value)
		{
			// Only 0 and -0 compare equal to 0f; NaN compares unequal and therefore becomes true.
			return new OracleBoolean(!(value == 0f));
		}

		public static OracleBoolean FromDouble(double value)
		{
			return new OracleBoolean(!(value == 0.0));
		}

		public static OracleBoolean FromDecimal(decimal value)
		{
			return new OracleBoolean(value != 0m);
		}

		public static bool ToBoolean(OracleBoolean value)
		{
			// Throws InvalidOperationException through GetBool when the value is null.
			return value.GetBool();
		}

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			// When the helper returns true, the assignment is skipped and boolValue keeps whatever
			// it held before the read.
			if (!Devart.Data.SQLite.SQLiteUtils.ReadNullValueFromXml(reader))
			{
				OracleBoolean parsed = Parse(reader.ReadElementString());
				boolValue = parsed.boolValue;
			}
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			if (IsNull)
			{
				Devart.Data.SQLite.SQLiteUtils.WriteNullValueToXml(writer);
			}
			else
			{
				writer.WriteString(ToString());
			}
		}

		public bool IsFalseValue()
		{
			if (boolValue.HasValue)
			{
				return !boolValue.Value;
			}
			return false;
		}

		public bool IsNull
		{
			get
			{
				return !boolValue.HasValue;
			}
		}

		public bool IsTrueValue()
		{
			if (boolValue.HasValue)
			{
				return boolValue.Value;
			}
			return false;
		}

		public bool GetBool()
		{
			if (!boolValue.HasValue)
			{
				throw new InvalidOperationException();
			}
			return boolValue.Value;
		}

		public byte GetByte()
		{
			if (!boolValue.HasValue)
			{
				throw new InvalidOperationException();
			}
			if (!boolValue.Value)
			{
				return 0;
			}
			return 1;
		}
	}
}
