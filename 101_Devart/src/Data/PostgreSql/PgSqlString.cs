/*
 * Wraps character data in the byte storage of PgSqlBlob, encoding and decoding with the default
 * encoding. AsString decodes the whole buffer and trims trailing NUL characters; equality and
 * ordering compare that decoded text after handling nulls. XML serialization reads and writes the
 * same text and uses the shared null-marker helpers for null values.
 */
namespace Devart.Data.PostgreSql
{
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;
    using System.Xml.Schema;


    internal class PgSqlString : PgSqlBlob, System.IComparable, System.Xml.Serialization.IXmlSerializable
    {
        /// <summary>
        /// A shared instance in the null state, built through the internal bool constructor.
        /// </summary>
        public static readonly Devart.Data.PostgreSql.PgSqlString NullValue = new Devart.Data.PostgreSql.PgSqlString(true);
        public PgSqlString()
            : base()
        {
        }

        /// <summary>
        /// The value is encoded with the default encoding, the same one AsString decodes with.
        /// </summary>
        public PgSqlString(string value)
            : base(Devart.Data.PostgreSql.EncodingHelper.DefaultEncoding.GetBytes(value))
        {
        }

        internal PgSqlString(int size)
            : base(size)
        {
        }

        internal PgSqlString(bool isNullValue)
            : base(isNullValue)
        {
        }

        public string AsString
        {
            get
            {
                // A null string or one without storage reads as empty text, not null.
                if (NullFlag || Data == null) return "";
                // GetBuffer returns the stream's whole internal array, which can run past the
                // written data with zero bytes; trimming trailing NULs removes these, and also any
                // NULs that end the text itself.
                byte[] buffer = Data.GetBuffer();
                return Devart.Data.PostgreSql.EncodingHelper.DefaultEncoding.GetString(buffer, 0, buffer.Length).TrimEnd(new char[] { '\0' });
            }
        }

        public override string ToString()
        {
            return base.ToString().TrimEnd(new char[] { '\0' });
        }

        public override bool Equals(object obj)
        {
            // Objects of other types fall back to the base comparison.
            if (false == obj is PgSqlString) return base.Equals(obj);
            Devart.Data.PostgreSql.PgSqlString other = (Devart.Data.PostgreSql.PgSqlString)obj;
            // Two null strings are equal and a null is never equal to a non-null; otherwise the
            // decoded texts are compared with ==.
            if (IsNull || other.IsNull)
            {
                if (IsNull && other.IsNull) return true;
                return false;
            }
            return this.AsString == other.AsString;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// A null sorts before any non-null value and compares as 0 with another null or a null
        /// reference; a non-null string is greater than a null reference; otherwise
        /// string.CompareTo decides, so "a" sorts before "b".
        /// </summary>
        public int CompareValues(PgSqlString value)
        {
            if (IsNull)
            {
                if (value != null && !value.IsNull) return -1;
                return 0;
            }
            if (value == null) return 1;
            return this.AsString.CompareTo(value.AsString);
        }

        public int CompareTo(object value)
        {
            // Only PgSqlString arguments are accepted; anything else throws ArgumentException
            // naming both types.
            if (false == value is PgSqlString) throw new System.ArgumentException(string.Format("Expecting argument of type {0}, but received type {1}", typeof(PgSqlString).ToString(), value.GetType().ToString()));
            Devart.Data.PostgreSql.PgSqlString other = (Devart.Data.PostgreSql.PgSqlString)value;
            return this.CompareValues(other);
        }

        System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
        {
            return null;
        }

        void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            // A null marker only sets NullFlag and leaves Data as it is; otherwise the element
            // text replaces Data with a new stream in the default encoding.
            if (true == PgSqlUtils.ReadNullValueFromXml(reader))
            {
                this.NullFlag = true;
                return;
            }
            this.Data = new System.IO.MemoryStream(Devart.Data.PostgreSql.EncodingHelper.DefaultEncoding.GetBytes(reader.ReadElementString()));
            this.NullFlag = false;
        }

        void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            if (this.IsNull)
            {
                PgSqlUtils.WriteNullValueToXml(writer);
                return;
            }
            writer.WriteString(this.AsString);
        }

    }
}
