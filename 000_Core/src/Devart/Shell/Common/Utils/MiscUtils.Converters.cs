using System;
using System.ComponentModel;

namespace Devart.Shell.Common.Utils
{
  public static partial class MiscUtils
  {
    /// <summary>The type converter of type that converts from sourceType (the cell editors read typed text with it); null when it has none.</summary>
    public static TypeConverter GetConverter(Type type, Type sourceType)
    {
      TypeConverter converter = TypeDescriptor.GetConverter(type);
      return converter != null && converter.CanConvertFrom(sourceType) ? converter : null;
    }
  }
}
