/*
 * Font converter that never returns null. Any exception or null result from the base conversion
 * falls back to an 8-point Tahoma font.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
	internal class DefaultFontConverter : FontConverter
	{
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
				// Also runs after the swallowed exception, so failed conversions get the fallback
				// too.
				if (result == null)
				{
					result = new Font("Tahoma", 8f);
				}
			}
			return result;
		}
	}
}
