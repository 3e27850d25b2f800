/*
 * Lets design-time code serializers turn a ProtocolLog into an InstanceDescriptor that rebuilds it
 * through its (string, int, string, string) constructor, fed from GetHost, GetPort, GetUser and
 * GetPassword. Every other conversion is left to ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;

namespace Devart.Common
{
  internal class InstanceDescriptorConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
        return true;

      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
      object value, Type destinationType)
    {
      if (destinationType == null)
        throw new ArgumentException("Invalid destination type");
      if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
      {
        if (value is ProtocolLog)
        {
          ProtocolLog password = (ProtocolLog)value;
          System.Reflection.ConstructorInfo ci = typeof(ProtocolLog).GetConstructor(new Type[] { typeof(string), typeof(int), typeof(string), typeof(string)});
          // If no such constructor exists, ci is null and the call falls through to the base
          // ConvertTo.
          if (ci != null)
            return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, new object[] { password.GetHost(), password.GetPort(), password.GetUser(), password.GetPassword() });
        }
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

}
