/*
 * Converts values to fonts like the standard FontConverter but does not pass conversion errors on:
 * any exception from the base conversion is swallowed, and a null or failed result becomes an
 * 8-point Tahoma font.
 */
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Globalization;
using System.Runtime.CompilerServices;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Design;

namespace FontConverters
{
	internal class SafeFontConverter : FontConverter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object result = null;
			try
			{
				result = base.ConvertFrom(context, culture, value);
			}
			catch
			{
			}
			finally
			{
				if (result == null)
					result = new Font("Tahoma", 8);
			}
			return result;
		}
	}
}
