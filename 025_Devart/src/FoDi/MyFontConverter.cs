/*
 * Font converter that never fails: any exception or null result from the base conversion is
 * replaced by an 8-point Tahoma font.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace FoDi
{
	internal class MyFontConverter : FontConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object retValue = null;
			try
			{
				retValue = base.ConvertFrom(context, culture, value);
			}
			catch
			{
			}
			finally
			{
				if (retValue == null)
					retValue = new System.Drawing.Font("Tahoma", 8);
			}
			return retValue;
		}
	}
}
