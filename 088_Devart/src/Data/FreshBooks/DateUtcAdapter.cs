/*
 * Formats values as SQL literals with a default date format of "yyyy-MM-dd HH:mm:ss". A DateTime
 * column named "Updated" is first moved to Eastern time. Values reach FormatValue in one of two
 * ways. SetDateValue adjusts and adds a value at once. AddDateColumn registers a handler that
 * reads the command parameter only at format time, runs it through ValueAdjuster.AdjustValue, and
 * calls back into the owning adapter's FormatValue. The isNullValue flag is protected so that
 * BooleanAdapter can set it.
 */
using System;
using System.Data;

namespace Devart.Data.FreshBooks
{
    class DateUtcAdapter : SqlLiteralWriter
    {
        public DateUtcAdapter()
        {
            this.SetDateFormat("yyyy-MM-dd HH:mm:ss");
        }

        protected bool isNullValue;

        bool isTimestamp;

        string formatString;

        public bool IsNullValue
        {
            get { return isNullValue; }
        }

        public bool IsTimestamp
        {
            get { return isTimestamp; }
            set { isTimestamp = value; }
        }

        public string FormatString
        {
            get { return formatString; }
            set { formatString = value; }
        }

        protected override string FormatValue(object value, DbType dbType, ColumnMetadata column)
        {
            // Null, DBNull and values without column metadata skip the conversion and go straight
            // to the base formatter.
            if (value != null && value != DBNull.Value && column != null)
            {
                if (column.DbType == DbType.DateTime)
                {
                    // Only a column named exactly "Updated" is converted; other DateTime columns
                    // pass through unchanged.
                    if (column.Name == ("Updated"))
                    {
                        if (value is string)
                        {
                            // Parsed with the current culture; a string that does not parse makes
                            // DateTime.Parse throw FormatException.
                            value = DateTime.Parse((string)value);
                        }
                        // A value that is neither a string nor a DateTime makes this cast throw.
                        // Values with Unspecified kind are left as they are, and
                        // ConvertTimeFromUtc then treats them as UTC.
                        if (((DateTime)value).Kind == DateTimeKind.Local)
                            value = ((DateTime)value).ToUniversalTime();

                        // Uses the Windows time zone id, which is missing on systems without it
                        // and then throws TimeZoneNotFoundException. A value whose Kind is Local is
                        // first taken to UTC.
                        value = TimeZoneInfo.ConvertTimeFromUtc((DateTime)value, TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time"));
                        // Years before 1900 are clamped: a converted 0001-01-01 becomes 1900-01-01
                        // 00:00, with Kind set to Utc.
                        if (((DateTime)value).Year < 1900)
                            value = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    }
                }
            }
            return base.FormatValue(value, dbType, column);
        }

        #region Conditions

        #region Int32

        public void AddDateColumn(int parameterIndex, Devart.Data.ColumnDefinition column, bool adjust)
        {
            // The handler keeps a reference to this adapter, so deferred formatting goes through
            // this instance's FormatValue override, including the "Updated" conversion.
            DateColumnHandler handler = new DateUtcAdapter.DateColumnHandler(this, parameterIndex, column, adjust);
            this.Register(handler);
        }

        internal class DateColumnHandler : SqlLiteralWriter.ConditionNode
        {
            DateUtcAdapter owner;

            bool adjust;

            public DateColumnHandler(DateUtcAdapter owner, int parameterIndex, Devart.Data.ColumnDefinition column, bool adjust) : base(parameterIndex, column, null)
            {
                this.owner = owner;
                this.adjust = adjust;
            }

            public override string FormatCondition(IParameterCollection command)
            {
                // The parameter is read by the handler's stored position, and the column's DbType
                // drives the adjustment.
                object value = ValueAdjuster.AdjustValue(command[GetPosition()].Value, GetMetadata().DbType, adjust);
                return owner.FormatValue(value, GetMetadata().DbType, GetMetadata());
            }
        }

        #endregion Int32

        #region String

        public void SetDateValue(object value, Devart.Data.ColumnDefinition column, bool adjust)
        {
            // The adjustment runs before AddValue, so the stored value is the adjusted one.
            value = ValueAdjuster.AdjustValue(value, column.DbType, adjust);
            this.AddValue(value, column.DbType, column);
        }

        #endregion String

        #endregion Conditions
    }
}
