/*
 * Holds a list of string segments and a separator and formats them as one string with the
 * separator between segments. The "html" format wraps the first segment in bold tags. Tag carries
 * caller data and plays no part in formatting. The list is kept by reference, so changes made by
 * the caller or through Strings show up in later output.
 */
namespace TextFormatting {
    using Devart.SytaTor.Interfaces;
    using Devart.Diagram;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    
    internal class SegmentedText : IFormattable {
        private List<string> strings;
        private string separator;
        private object tag;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SegmentedText(List<string> strings, string separator) {
            this.strings = strings;
            this.separator = separator;
        }

        public List<string> Strings {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return strings;
            }
        }

        public object Tag {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return tag;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                tag = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString() {
            // A null format and the current culture give the plain joined text with no html
            // wrapping.
            return ToString(null, CultureInfo.CurrentCulture);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ToString(string format, IFormatProvider provider) {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // An empty list yields an empty string, and a null list throws NullReferenceException
            // here.
            for (int i = 0; i < strings.Count; i++) {
                string t = strings[i];
                // The separator goes before every segment but the first, so {"a","b"} with ", "
                // gives "a, b" and {"","b"} gives ", b".
                if (i > 0)
                    result.Append(separator);
                // The format check is an exact, case-sensitive match, so "HTML" gives plain text;
                // the provider matters only in this branch. For example, {"Col","int"} with " "
                // and "html" gives "<b>Col</b> int".
                if (i == 0 && format == "html")
                    result.AppendFormat(provider, "<b>{0}</b>", t);
                else
                    result.Append(t);
            }
            return result.ToString();
        }
    }
}
