/*
 * Writes XML fragments for ExactTarget SOAP requests, filling parameter placeholders either with
 * typed elements or with Property blocks, depending on whether the field's parent is custom.
 * RenderPlaceholder renders each placeholder from the current parameter values. It recurses into
 * nested writers only when HasNoPendingValues says they have something to emit. Action, set by
 * callers, enables Update-only output such as blank elements for fields whose ProviderFlags is 3.
 * FormatValue shifts date and time values back by the connection's SessionLifetime before base
 * formatting, clamping at 1900-01-01.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Devart.Data;

namespace Devart.Data.ExactTarget
{
    internal sealed class XmlPropertyFormatter : TagXmlWriter
    {
        /// <summary>
        /// Lower bound for shifting: any DateTime below 1900-01-01 plus SessionLifetime would land
        /// before 1900-01-01 once SessionLifetime is subtracted, so such values are clamped
        /// instead.
        /// </summary>
        private static System.DateTime utcMinDateTime =
            new System.DateTime(1900, 1, 1).Add(ExactTargetConnection.SessionLifetime);

        /// <summary>
        /// Compared against "Update" in HasNoPendingValues and RenderPlaceholder; any other value
        /// disables the update-only output.
        /// </summary>
        private string action;
        private RowBuffer classification;
        private int? ordinal;

        internal XmlPropertyFormatter()
        {
        }

        public string Action 
        {
            get { return action; }
            set
            {
                this.action = value;
            }
        }

        public RowBuffer Classification
        {
            get { return classification; }
            set { classification = value; }
        }

        public int? Ordinal
        {
            get { return ordinal; }
            set { ordinal = value; }
        }

        /// <summary>
        /// Returns true only when no placeholder in this writer or in a nested writer would produce
        /// content for the given parameter values.
        /// </summary>
        public bool HasNoPendingValues(IParameterCollection option)
        {
            foreach (KeyValuePair<int, List<ParameterPlaceholder>> valuePair in this.placeholdersByOffset)
            {
                foreach (ParameterPlaceholder item in valuePair.Value)
                {
                    // A nested writer with pending values makes this writer pending too. If it has
                    // none, the node is still checked below as an ordinary placeholder, including
                    // its own parameter position.
                    if (item is EmbeddedWriterNode && !((XmlPropertyFormatter)((EmbeddedWriterNode)item).GetWriter()).HasNoPendingValues(option))
                        return false;
                    if (item != null)
                    {
                        object value = option[item.GetPosition()].Value;
                        ColumnMetadata field = item.GetMetadata();
                        // Parsed as (ProviderFlags is 3 and Action is Update) or a value is set.
                        // Under Update, a flag-3 field counts as pending because RenderPlaceholder
                        // can emit a blank element for it.
                        if (field.ProviderFlags == 3 && this.Action == "Update" || (value != null && !(value is DBNull)))
                            return false;
                    }
                }
            }
            return true;
        }

        protected override string FormatValue(object value, DbType type, ColumnMetadata field)
        {
            if (value != null)
            {
                switch (type) 
                {
                    case DbType.DateTime:
                    case DbType.DateTime2:
                    case DbType.Time:
                        // Time values are always shifted; DateTime and DateTime2 values below
                        // utcMinDateTime become 1900-01-01. Example, if SessionLifetime were 5
                        // hours: 1900-01-01 03:00 is below the bound and becomes 1900-01-01 00:00,
                        // while 2020-06-01 12:00 becomes 2020-06-01 07:00. In every branch the
                        // value must be a DateTime, or the cast throws.
                        if (type != DbType.Time && (System.DateTime)value < utcMinDateTime)
                            value = new System.DateTime(1900, 1, 1);
                        else
                            value = ((System.DateTime)value).Subtract(ExactTargetConnection.SessionLifetime);
                        break;
                }
            }
            return base.FormatValue(value, type, field);
        }

        protected override string RenderPlaceholder(ParameterPlaceholder filterItem, IParameterCollection option)
        {
            // Values are read from option at the placeholder's position. The output depends on
            // whether the value is set, whether the parent object is custom, and on Action.
            if (filterItem is ElementValue)
            {
                ElementValue item = (ElementValue)filterItem;
                ColumnMetadata field = item.GetMetadata();
                object value = option[item.GetPosition()].Value;
                if (value != null && !(value is DBNull))
                {
                    // Fields of custom objects are sent as a Property with Name and Value
                    // children, not as an element named after the field.
                    if (field.Parent.Custom)
                    {
                        StringBuilder propertyStrBuilder = new StringBuilder();
                        propertyStrBuilder.AppendLine("      <Property>");
                        propertyStrBuilder.AppendLine(string.Format("        <Name>{0}</Name>", field.Name));
                        propertyStrBuilder.AppendLine(string.Format("        <Value>{0}</Value>", FormatValue(value, item.GetMetadata().DbType, item.GetMetadata())));
                        propertyStrBuilder.Append("      </Property>");
                        return propertyStrBuilder.ToString();
                    }

                    // Standard fields become an element named by GetElementName, typed through
                    // xsi:type from GetXsdType, with the formatted value as content.
                    return string.Format("<{0} xsi:type=\"{1}\">{2}</{0}>", item.GetElementName(), base.GetXsdType(item.GetMetadata()), FormatValue(value, item.GetMetadata().DbType, item.GetMetadata()));
                }

                // For a custom field with no value, an Update sends a Property with an empty Value
                // element; other actions fall through.
                if (field.Parent.Custom && this.Action == "Update")
                {
                    StringBuilder propertyStrBuilder = new StringBuilder();
                    propertyStrBuilder.AppendLine("      <Property>");
                    propertyStrBuilder.AppendLine(string.Format("        <Name>{0}</Name>", field.Name));
                    propertyStrBuilder.AppendLine("        <Value></Value>");
                    propertyStrBuilder.Append("      </Property>");
                    return propertyStrBuilder.ToString();
                }

                // Under Update, flag-3 fields with no value are written as a string element
                // holding one space, except PartnerKey of SendClassification.
                if (field.ProviderFlags == 3 && this.Action == "Update")
                    if (field.Name != "PartnerKey" || field.Parent.Name != "SendClassification")
                        return string.Format("<{0} xsi:type=\"string\"> </{0}>", item.GetElementName());

                // Any other field with no value renders as an empty string, which leaves it out of
                // the request.
                return "";
            }
            else if (filterItem is EmbeddedWriterNode)
            {
                EmbeddedWriterNode item = (EmbeddedWriterNode)filterItem;
                XmlPropertyFormatter converter = (XmlPropertyFormatter)item.GetWriter();

                // A nested writer with nothing pending contributes an empty string; otherwise its
                // full output from GetValue is inlined.
                if (converter.HasNoPendingValues(option))
                    return "";
                else return converter.GetValue(option).ToString();
            }

            return base.RenderPlaceholder(filterItem, option);
        }

        /// <summary>
        /// Dates and date-times share one pattern with no zone offset; only the time pattern ends
        /// in Z.
        /// </summary>
        public override string GetDateFormat()
        {
            return "yyyy-MM-ddTHH:mm:ss";
        }
        public override string GetDateTimeFormat()
        {
            return "yyyy-MM-ddTHH:mm:ss";
        }
        public override string GetTimeFormat()
        {
            return "HH:mm:ssZ";
        }
    }
}
