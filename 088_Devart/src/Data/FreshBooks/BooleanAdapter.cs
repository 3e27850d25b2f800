/*
 * Extends the date adapter with handling for boolean values. Each value is cut to one part by
 * ValueAdjuster.SplitPart, and a part equal to "0" sets the inherited isNullValue flag.
 * SetBooleanValue adds the part at once. AddBooleanColumn instead registers a handler that reads
 * the command parameter only when the condition is formatted, and reports the result back through
 * a callback.
 */
using System;
using System.Data;
using Devart.Data.FreshBooks;

namespace Devart.Data.FreshBooks
{
    class BooleanAdapter : DateUtcAdapter
    {
        #region Conditions

        void SetNullValue(bool value)
        {
            isNullValue = value;
        }

        #region Int32

        public void AddBooleanColumn(int parameterIndex, bool firstPart)
        {
            // SetNullValue is passed as the callback, so the handler updates this adapter's flag
            // and not a copy.
            BooleanColumnHandler handler = new BooleanAdapter.BooleanColumnHandler(parameterIndex, firstPart, SetNullValue);
            this.Register(handler);
        }

        internal class BooleanColumnHandler : SqlLiteralWriter.ConditionNode
        {
            bool firstPart;

            BooleanChangedHandler changed;

            public BooleanColumnHandler(int parameterIndex, bool firstPart, BooleanChangedHandler changed) : base(parameterIndex)
            {
                this.firstPart = firstPart;
                this.changed = changed;
            }

            public override string FormatCondition(IParameterCollection command)
            {
                string value = ValueAdjuster.SplitPart(command[GetPosition()].Value, firstPart);
                // The callback runs on every FormatCondition call, so the flag reflects the most
                // recently formatted value. For a part of "0" it becomes true; for any other text,
                // including "1", it becomes false.
                changed(value == "0");
                return value;
            }
        }

        internal delegate void BooleanChangedHandler(bool value);

        #endregion Int32

        #region String

        public void SetBooleanValue(object value, bool firstPart)
        {
            var text = ValueAdjuster.SplitPart(value, firstPart);
            // The flag is overwritten on each call, so only the last value added decides it.
            isNullValue = (text == "0");
            this.AddValue(text, DbType.String, null);
        }

        #endregion String

        #endregion Conditions
    }
}
