/*
 * Holds the text parts of one list row, the separator used to join them, and a free tag object.
 * The "html" format wraps the first part in <b> tags, which other formats don't. GetParts returns
 * the stored list itself, which the list box uses to lay out columns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace QueryBuilderSupport
{
    internal class CustomListBoxItem : IFormattable
    {
        private List<string> parts;
        private string separator;
        private object tag;

        public CustomListBoxItem(List<string> parts, string separator)
        {
            this.parts = parts;
            this.separator = separator;
        }

        public List<string> GetParts() => parts;

        public object GetTag() => tag;

        public void SetTag(object value) => tag = value;

        /// <summary>
        /// The plain ToString passes a null format, so it never adds bold tags.
        /// </summary>
        public override string ToString() => ((IFormattable)this).ToString((string)null, (IFormatProvider)CultureInfo.CurrentCulture);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            StringBuilder builder = new StringBuilder();
            // Example: parts ["id", "int"] with separator " : " and format "html" give "<b>id</b>
            // : int"; an empty list gives an empty string.
            for (int index = 0; index < parts.Count; ++index)
            {
                string part = parts[index];
                if (index > 0)
                    builder.Append(separator);
                if (index == 0 && format == "html")
                    builder.AppendFormat(formatProvider, "<b>{0}</b>", (object)part);
                else
                    builder.Append(part);
            }
            return builder.ToString();
        }
    }
}
