/*
 * A font converter that returns a fixed 8-point fallback font instead of throwing when conversion
 * fails for any reason.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
namespace G6
{
	internal class SafeFontConverter : FontConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object result;
			try
			{
				result = base.ConvertFrom(context, culture, value);
			}
			catch
			{
				result = new Font("Tahoma", 8f);
			}
			return result;
		}
	}
}
