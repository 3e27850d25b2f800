/*
 * Converts between ADO.NET DbType values and SalesforceType values, and passes identifier quoting
 * through to DataUtils. Several DbTypes collapse into one SalesforceType, so a round trip can
 * change the type. For example, Int64 becomes Int and comes back as Int32. Unmapped values throw
 * in both directions, but with different exception types.
 */
using System;
using System.Data;
using System.Reflection;

namespace Devart.Data.Salesforce
{
    internal static class SalesforceTypeConverter
    {
        public static string EncodeName(string value)
        {
            return DataUtils.QuoteIdentifier(value);
        }

        /// <summary>
        /// Returns whatever DataUtils.NeedsQuoting reports for the name.
        /// </summary>
        public static bool IsValidName(string value)
        {
            return DataUtils.NeedsQuoting(value);
        }

        public static string DecodeName(string value)
        {
            return DataUtils.Unquote(value);
        }

        internal static SalesforceType ToSalesforceType(DbType dbType)
        {
            switch (dbType)
            {
                // Fixed-length and variable-length strings both map to String, so the length kind
                // is lost.
                case DbType.String:
                case DbType.StringFixedLength:
                    return SalesforceType.String;
                // All three integer widths map to Int.
                case DbType.Int16:
                case DbType.Int32:
                case DbType.Int64:
                    return SalesforceType.Int;
                case DbType.DateTime:
                    return SalesforceType.DateTime;
                case DbType.Date:
                    return SalesforceType.Date;
                case DbType.Time:
                    return SalesforceType.Time;
                case DbType.Double:
                    return SalesforceType.Double;
                case DbType.Boolean:
                    return SalesforceType.Boolean;
                case DbType.Binary:
                    return SalesforceType.Binary;
                case DbType.Byte:
                    return SalesforceType.Byte;
                // Any other DbType, such as Decimal or Guid, throws NotSupportedException.
                default:
                    throw new NotSupportedException(String.Format("Unexpected DbType '{0}'.", dbType));
            }
        }

        internal static DbType ToDbType(SalesforceType salesforceType)
        {
            switch (salesforceType)
            {
                case SalesforceType.String:
                    return DbType.String;
                case SalesforceType.Binary:
                    return DbType.Binary;
                case SalesforceType.Boolean:
                    return DbType.Boolean;
                case SalesforceType.Byte:
                    return DbType.Byte;
                case SalesforceType.Date:
                    return DbType.Date;
                case SalesforceType.DateTime:
                    return DbType.DateTime;
                case SalesforceType.Double:
                    return DbType.Double;
                case SalesforceType.Int:
                    // Int always maps back to Int32, whatever width it came from.
                    return DbType.Int32;
                case SalesforceType.Time:
                    return DbType.Time;
                default:
                    // Unlisted values throw NotImplementedException here, unlike
                    // NotSupportedException in ToSalesforceType.
                    throw new NotImplementedException(string.Format("Unexpected SalesforceType '{0}'.", salesforceType));
            }
        }

        /// <summary>
        /// Finds a public property by name through reflection and sets it only when it exists; a
        /// missing property is ignored. A null obj throws at GetType, and a value of the wrong type
        /// makes SetValue throw.
        /// </summary>
        internal static void SetPropertyIfExists(object obj, string property, object value)
        {
            PropertyInfo prop = obj.GetType().GetProperty(property);
            if (prop != null)
                prop.SetValue(obj, value, null);
        }
    }
}
