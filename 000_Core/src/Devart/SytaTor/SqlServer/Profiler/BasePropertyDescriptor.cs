using System;
using System.ComponentModel;
using System.Text;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// The base of the profiler's read-only property descriptors (a plan element's values in the property browser and hints), written from 037's PlanPropertyDescriptor and the callers of its display names.
    /// </summary>
    internal abstract class BasePropertyDescriptor : PropertyDescriptor
    {
        protected BasePropertyDescriptor(string name, Attribute[] attributes)
            : base(name, attributes)
        {
        }

        public override string DisplayName => GetDisplayName(Name, false);

        public override bool IsReadOnly => true;

        public override bool CanResetValue(object component) { return false; }

        public override void ResetValue(object component) { throw new NotSupportedException(); }

        public override void SetValue(object component, object value) { throw new NotSupportedException(); }

        public override bool ShouldSerializeValue(object component) { return false; }

        /// <summary>
        /// A name as words: "ClusteredIndexSeek" gives "Clustered Index Seek", "RIDLookup" "RID Lookup"; a name of capitals alone ("SELECT") and one with spaces stay as they are. With lowerWords, the words after the first are in lower case.
        /// </summary>
        public static string GetDisplayName(string name, bool lowerWords)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOf(' ') >= 0 || name.ToUpperInvariant() == name)
                return name;
            var builder = new StringBuilder(name.Length + 8);
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool wordStart = i > 0 && char.IsUpper(c)
                    && (char.IsLower(name[i - 1]) || char.IsDigit(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1])));
                if (c == '_')
                {
                    builder.Append(' ');
                    continue;
                }
                if (wordStart)
                    builder.Append(' ');
                builder.Append(wordStart && lowerWords && (i + 1 >= name.Length || !char.IsUpper(name[i + 1])) ? char.ToLowerInvariant(c) : c);
            }
            return builder.ToString();
        }

        /// <summary>A value worth showing: not null, DBNull or an empty text.</summary>
        public static bool HasValue(object value)
        {
            return value != null && value != DBNull.Value && !(value is string text && text.Length == 0);
        }

        /// <summary>An enumeration's value as its display name; other values as they are.</summary>
        protected static object LocalizePropertyValue(object value)
        {
            if (value != null && value.GetType().IsEnum)
                return GetDisplayName(value.ToString(), false);
            return value;
        }
    }
}
