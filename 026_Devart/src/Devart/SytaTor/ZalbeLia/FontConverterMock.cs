using System;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Converts the data from Serializable Form into might not be a different version
    /// </summary>
    internal class FontConverterMock : FontConverter
    {
        /// <summary>
        /// Falls back to Tahoma 8pt when the stored value cannot be converted or converts to null,
        /// so loading settings never fails on a font.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object a = null;
            try
            {
                a = base.ConvertFrom(context, culture, value);
            }
            catch
            {
                //obsolete font 
            }
            finally
            {
                if (a == null)
                    a = new Font("Tahoma", 8F);
            }
            return a;
        }
    }
}
