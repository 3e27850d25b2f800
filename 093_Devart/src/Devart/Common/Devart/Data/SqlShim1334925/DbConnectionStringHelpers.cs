/*
 * Converts loosely typed connection-string values to bool, int or string, and describes one
 * keyword as a PropertyDescriptor whose get, set and reset go through a connection-string builder
 * by the keyword's display name. ValueConverter is a static helper with a private constructor. Its
 * methods send non-string values through IConvertible and wrap cast or conversion errors in
 * InvalidOperationException. KeywordPropertyDescriptor stores the component type, property type
 * and read-only flag it is given. It also keeps a refresh flag that makes SetValue and ResetValue
 * call the RefreshComponent hook after they change the builder.
 */
using System;
using System.ComponentModel;

namespace Devart.Common.Devart.Data.SqlShim1334925
{
    sealed class ValueConverter
    {
        private ValueConverter()
        {
        }

        /// <summary>
        /// Strings are matched against true/yes and false/no before and after trimming, so " Yes "
        /// yields true on the second pass. Any other string goes to bool.Parse, whose
        /// FormatException is not wrapped. Non-strings use IConvertible with a null format
        /// provider, so the integer 0 yields false.
        /// </summary>
        internal static bool ConvertToBoolean(object value)
        {
            KeywordTable.CheckNull(value, "value");

            string valueString = value as string;
            if (valueString != null)
            {
                if (KeywordTable.CaseInsensitiveEquals(valueString, "true") ||
                    KeywordTable.CaseInsensitiveEquals(valueString, "yes"))
                    return true;
                if (KeywordTable.CaseInsensitiveEquals(valueString, "false") ||
                    KeywordTable.CaseInsensitiveEquals(valueString, "no"))
                    return false;
                valueString = valueString.Trim();
                if (KeywordTable.CaseInsensitiveEquals(valueString, "true") ||
                    KeywordTable.CaseInsensitiveEquals(valueString, "yes"))
                    return true;
                if (KeywordTable.CaseInsensitiveEquals(valueString, "false") ||
                    KeywordTable.CaseInsensitiveEquals(valueString, "no"))
                    return false;

                return bool.Parse(valueString);
            }
            try
            {
                return ((IConvertible)value).ToBoolean(null);
            }
            catch (Exception ex)
            {
                // A value that is not IConvertible fails the cast. That failure, and any
                // conversion error, surfaces as InvalidOperationException naming the source and
                // target types, with the original as inner exception.
                throw new InvalidOperationException(Errors.GetString("ConvertFailed", value.GetType(), typeof(bool)), ex);
            }
        }

        internal static int ConvertToInt32(object value)
        {
            KeywordTable.CheckNull(value, "value");

            try
            {
                // Strings also go through IConvertible here, so "50" becomes 50, while "abc" or a
                // number beyond Int32 range ends in the wrapped exception below.
                return ((IConvertible)value).ToInt32(null);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(Errors.GetString("ConvertFailed", value.GetType(), typeof(int)), ex);
            }
        }

        internal static string ConvertToString(object value)
        {
            KeywordTable.CheckNull(value, "value");

            try
            {
                return ((IConvertible)value).ToString(null);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(Errors.GetString("ConvertFailed", value.GetType(), typeof(string)), ex);
            }
        }
    }

    /// <summary>
    /// Describes one connection-string keyword to designers. Every lookup on the builder uses
    /// DisplayName, not Name, as the keyword.
    /// </summary>
    class KeywordPropertyDescriptor : PropertyDescriptor
    {
        public KeywordPropertyDescriptor(string name, Type componentType, Type propertyType, bool isReadOnly, Attribute[] attrs)
          : base(name, attrs)
        {
            this.componentType = componentType;
            this.propertyType = propertyType;
            this.propertyIsReadOnly = isReadOnly;

            this.displayName = base.DisplayName;
            // Only the first DisplayNameAttribute in attrs is used; without one, the base display
            // name is kept.
            foreach (Attribute attr in attrs)
            {
                if (attr is DisplayNameAttribute)
                {
                    this.displayName = ((DisplayNameAttribute)attr).DisplayName;
                    return;
                }
            }
        }

        public override bool CanResetValue(object component)
        {
            ConnectionSettings builder = (component as ConnectionSettings);
            return ((null != builder) && builder.ShouldSerialize(this.DisplayName));
        }

        public override Type ComponentType
        {
            get { return this.componentType; }
        }

        public override object GetValue(object component)
        {
            object value;

            ConnectionSettings builder = component as ConnectionSettings;
            if ((null != builder) && builder.TryGetValue(this.DisplayName, out value))
                return value;

            return null; // not found
        }

        public override bool IsReadOnly
        {
            get { return this.propertyIsReadOnly; }
        }

        public override Type PropertyType
        {
            get { return this.propertyType; }
        }

        public override void ResetValue(object component)
        {
            ConnectionStringBuilderBase builder = (component as ConnectionStringBuilderBase);
            if (null != builder)
            {
                builder.Remove(this.DisplayName);
                if (GetNeedsRefresh())
                    RefreshComponent(builder);
            }
        }

        public override void SetValue(object component, object value)
        {
            ConnectionStringBuilderBase builder = (component as ConnectionStringBuilderBase);

            if (builder == null)
                return;

            // For a string-typed property, an empty string is passed to the builder's indexer as
            // null rather than as an empty value.
            if (this.PropertyType == typeof(string) && string.Empty.Equals(value))
                value = null;

            builder[this.DisplayName] = value;

            if (GetNeedsRefresh())
                RefreshComponent(builder);
        }

        /// <summary>
        /// Hook called after SetValue or ResetValue when the refresh flag is set; it does nothing
        /// here.
        /// </summary>
        protected virtual void RefreshComponent(ConnectionStringBuilderBase builder)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            ConnectionStringBuilderBase builder = (component as ConnectionStringBuilderBase);
            return ((null != builder) && builder.ShouldSerialize(this.DisplayName));
        }

        private readonly Type componentType;
        private readonly Type propertyType;
        private readonly bool propertyIsReadOnly;

        /// <summary>
        /// Changed only through SetNeedsRefresh and false by default, so no refresh happens unless
        /// a caller turns it on.
        /// </summary>
        private bool needsRefresh;

        internal bool GetNeedsRefresh()
        {
            return needsRefresh;
        }

        internal void SetNeedsRefresh(bool value)
        {
            needsRefresh = value;
        }

        private readonly string displayName;

        public override string DisplayName
        {
            get { return this.displayName; }
        }
    }
}
