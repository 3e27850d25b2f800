/*
 * Holds a PostgreSQL line value as the coefficients A, B and C of Ax + By + C = 0, with all three
 * zero standing for null. Parse reads either the braced coefficient form that ToString writes or a
 * two-point form, and the XML serialization members go through those two methods.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace Devart.Data.PostgreSql
{
	[Serializable]
	internal struct PgSqlLine : INullable, IXmlSerializable
	{
		public PgSqlLine(double a, double b, double c)
		{
			this.coefficientA = a;
			this.coefficientB = b;
			this.coefficientC = c;
		}

		public double CoefficientA
		{
			get
			{
				return this.coefficientA;
			}
		}

		public double CoefficientB
		{
			get
			{
				return this.coefficientB;
			}
		}

		public double CoefficientC
		{
			get
			{
				return this.coefficientC;
			}
		}

		public bool IsNull
		{
			get
			{
				// A line whose coefficients are all zero cannot be told apart from NullValue.
				return this.coefficientA == 0.0 && this.coefficientB == 0.0 && this.coefficientC == 0.0;
			}
		}

		public static bool operator ==(PgSqlLine left, PgSqlLine right)
		{
			bool result;
			// Coefficients are compared exactly, so the same line at another scale, such as
			// {2,-1,0} and {4,-2,0}, counts as different.
			if (left.coefficientA == right.coefficientA && left.coefficientB == right.coefficientB && left.coefficientC == right.coefficientC)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public static bool operator !=(PgSqlLine left, PgSqlLine right)
		{
			bool result;
			if (left.coefficientA != right.coefficientA || left.coefficientB != right.coefficientB || left.coefficientC != right.coefficientC)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public static PgSqlLine Parse(string value)
		{
			if (Devart.Common.ConnectionStringHelper.g(value))
			{
				return PgSqlLine.NullValue;
			}
			// Spaces are removed first, and any text that then contains "null" in any case gives
			// NullValue.
			value = value.Replace(" ", "");
			if (Devart.Common.ConnectionStringHelper.g(value) || value.ToLower().IndexOf("null") > -1)
			{
				return PgSqlLine.NullValue;
			}
			// More than three comma-separated parts marks the two-point form: "[(0,0),(1,2)]"
			// splits into four parts, while "{1,2,3}" splits into three.
			if (value.Split(new char[]{','}).Length > 3)
			{
				value = value.TrimStart(new char[]{'('}).TrimEnd(new char[]{')'}).TrimStart(new char[]{'['}).TrimEnd(new char[]{']'});
				int num = 0;
				PgSqlPoint first = PgSqlPoint.a(value, ref num);
				num = value.IndexOf(",", num) + 1;
				PgSqlPoint second = PgSqlPoint.a(value, ref num);
				// The two-point form is scaled so that B is -1, or A is -1 for a vertical line. For example, (0,0),(1,2) gives
				// A=2, B=-1, C=0, because 2x - y = 0 holds at both points.
				double num2 = first.b() - second.b();
				double num3 = second.a() - first.a();
				double num4 = (first.a() - second.a()) * first.b() + (second.b() - first.b()) * first.a();
				if (num3 == 0.0)
				{
					return new PgSqlLine(-1.0, 0.0, first.a());
				}
				return new PgSqlLine(-1.0 * (num2 / num3), -1.0 * (num3 / num3), -1.0 * (num4 / num3));
			}
			// Coefficient form: braces are trimmed and the first three parts are parsed with the
			// invariant number format, so "{1,-1,0.5}" gives A=1, B=-1, C=0.5.
			value = value.TrimStart(new char[]{'{'}).TrimEnd(new char[]{'}'});
			if (Devart.Common.ConnectionStringHelper.g(value) || value.ToLower().IndexOf("null") > -1)
			{
				return PgSqlLine.NullValue;
			}
			string[] array = value.Split(new char[]{','});
			return new PgSqlLine(double.Parse(array[0], NumberFormatInfo.InvariantInfo), double.Parse(array[1], NumberFormatInfo.InvariantInfo), double.Parse(array[2], NumberFormatInfo.InvariantInfo));
		}

		public override string ToString()
		{
			string result;
			if (this.IsNull)
			{
				result = string.Empty;
			}
			else
			{
				// A cloned current-culture format with "." as decimal separator keeps the output
				// readable by Parse, which uses the invariant format; 1.5 is written as 1.5 even
				// where the culture uses a comma.
				NumberFormatInfo numberFormatInfo = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
				numberFormatInfo.NumberDecimalSeparator = ".";
				result = "{" + string.Format(numberFormatInfo, "{0},{1},{2}", this.coefficientA, this.coefficientB, this.coefficientC) + "}";
			}
			return result;
		}

		public override int GetHashCode()
		{
			return this.coefficientA.GetHashCode() | this.coefficientA.GetHashCode() | this.coefficientC.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			bool result;
			// Besides another PgSqlLine, DBNull.Value counts as equal when this line is null.
			if (obj is PgSqlLine)
			{
				result = (PgSqlLine)obj == this;
			}
			else if (obj != null && obj.Equals(DBNull.Value))
			{
				result = this.IsNull;
			}
			else
			{
				result = false;
			}
			return result;
		}

		XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
		{
			return null;
		}

		void System.Xml.Serialization.IXmlSerializable.ReadXml(XmlReader reader)
		{
			// A null marker in the XML sets all coefficients to zero, the null line; otherwise the
			// element text goes through Parse.
			if (PgSqlUtils.ReadNullValueFromXml(reader))
			{
				this.coefficientA = 0.0;
				this.coefficientB = 0.0;
				this.coefficientC = 0.0;
			}
			else
			{
				PgSqlLine line = PgSqlLine.Parse(reader.ReadElementString());
				this.coefficientA = line.coefficientA;
				this.coefficientB = line.coefficientB;
				this.coefficientC = line.coefficientC;
			}
		}

		void System.Xml.Serialization.IXmlSerializable.WriteXml(XmlWriter writer)
		{
			// Null lines are written as the XML null marker rather than the empty string that
			// ToString would give.
			if (this.IsNull)
			{
				PgSqlUtils.WriteNullValueToXml(writer);
			}
			else
			{
				writer.WriteString(this.ToString());
			}
		}

		private double coefficientA;

		private double coefficientB;

		private double coefficientC;

		/// <summary>
		/// All-zero instance that Parse returns for text containing null and that IsNull tests for.
		/// </summary>
		public static PgSqlLine NullValue = new PgSqlLine(0.0, 0.0, 0.0);
	}
}
