/*
 * Converts a value to a Font through FontConverter and never returns null. Any exception is
 * swallowed, and an 8-point Tahoma font is returned in its place.
 */
using System.ComponentModel;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core
{
    class FontStyleConverter : FontConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            object result = null;
            try
            {
                result = base.ConvertFrom(context, culture, value);
            }
            catch
            { }
            finally
            {
                // Also covers a base conversion that returns null without throwing.
                if (result == null)
                {
                    result = new Font("Tahoma", 8);
                }
            }

            return result;
        }
    }
}
