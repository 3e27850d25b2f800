/*
 * Holds the persisted ADO.NET provider choice for SQL Server, plus a converter that snaps any
 * value to one of the three listed provider names and falls back to the first.
 */
using System;
using Devart.Shell;
using System.ComponentModel;
using Devart.Shell.Utils;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.SqlServer.Vs
{
	class SqlServerOptionGroup: OptionGroup
	{
        /// <summary>
        /// ConvertFrom checks values against this array, so a name added here becomes acceptable to
        /// the converter.
        /// </summary>
        public static string[] AdoNetProviders = new string[] { "obleZa for SQL Server", "Microsoft SQL Client", "OLE DB Data Provider" };

		/// <summary>
		/// The attribute default, the field initializer and the converter fallback use the same
		/// literal; they must stay equal for the default to round-trip.
		/// </summary>
		[DefaultValue("obleZa for SQL Server"),
		 Persistent,
		 TypeConverter(typeof(ProviderNameConverter))]
		public string CurrentProvider = "obleZa for SQL Server";
	}

    public class ProviderNameConverter : TypeConverter
    {
        #region TypeConverter Members

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType.Equals(typeof(string));
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType.Equals(typeof(string));
        }

        /// <summary>
        /// Ignores destinationType and normalizes the value exactly as ConvertFrom does, so an
        /// unlisted stored name is shown as the default provider.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            return ConvertFrom(context, culture, value);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            foreach (string name in SqlServerOptionGroup.AdoNetProviders)
            {
                // The match is exact and case-sensitive. Null or any unlisted name maps to the
                // default, so "SqlClient" becomes "obleZa for SQL Server".
                if ((string)value == name)
                    return name;
            }
            return "obleZa for SQL Server";
        }

        #endregion
    }
}
