/*
 * Parses text into DateTime values taken as UTC. It returns DateTime.MinValue instead of throwing
 * when the text cannot be parsed.
 */
using System;
using System.Data;
using System.Globalization;

namespace Devart.Data
{
    internal sealed class DateTimeConverter2 : ValueConverter
    {
        private readonly DateTimeStyles styles;
        
        internal DateTimeConverter2(
            DbType dbType) : base(dbType)
        {
            // Text without a zone is taken as UTC, and text with a zone is converted to UTC.
            this.styles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
        }

        internal override DateTime ToDateTime(object value)
        {
            try
            {
                // For Date type, truncate ".000Z" at the end (because Date doesn't have any time, it fails with FormatException)
                string convertibleObject = value.ToString();
                // For Date, only the first 10 characters are kept, so the "yyyy-MM-dd" part of
                // "yyyy-MM-ddTHH:mm:ss.fffZ" text is parsed.
                if (this.DbType == DbType.Date && convertibleObject.Length > 10)
                    convertibleObject = convertibleObject.Remove(10);
                
                var dt = DateTime.Parse(convertibleObject, CultureInfo.InvariantCulture, this.styles);
                return dt;
            }
            catch (FormatException)
            {
                // Only FormatException is caught, so other failures still propagate.
                return DateTime.MinValue;
            }
        }

        protected override object ParseValue(object value)
        {
            return ToDateTime(value);
        }
    }
}
