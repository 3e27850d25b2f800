/*
 * Font converter whose ConvertFrom falls back to 8-point Tahoma whenever the base conversion
 * throws or returns null, so callers never get null back.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace Devart.SytaTor.ZalbeLia
{
  internal class FontConverterMock : FontConverter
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
        if (result == null)
        {
          result = new Font("Tahoma", 8);
        }
      }
      return result;
    }
  }
}
