/*
 * Two expandable-object type converters let design-time serialization rebuild option objects as
 * constructor calls. When asked for an InstanceDescriptor, each converter reads the current values
 * of the object through its getter methods. It then looks up the public constructor whose
 * parameter types match those values and wraps the constructor and the values in the descriptor.
 * Any other target type, or a constructor that cannot be found, falls back to
 * ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.ComponentModel.Design.Serialization;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Handles ClientCertificateOptions values by passing the ten values returned by the Ssh-prefixed
  /// getters to a matching constructor.
  /// </summary>
  internal class SshConnectionConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      // Reports InstanceDescriptor as reachable for any value; ConvertTo then decides by the
      // value's type and defers to the base class for anything else.
      if (destinationType == typeof(InstanceDescriptor))
        return true;

      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      // A null target type is rejected here rather than passed on to the base class.
      if (destinationType == null)
        throw new ArgumentException("Invalid destination type");

      if (destinationType == typeof(InstanceDescriptor) && value is ClientCertificateOptions)
      {
        ClientCertificateOptions obj = (ClientCertificateOptions)value;
        // The order of these types must match the argument order in param below, one to one; a
        // mismatch breaks the constructor call that the descriptor records.
        Type[] temp = new Type[] { typeof(string), typeof(int), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(SshAuthenticationType), typeof(string), typeof(bool) };
        ConstructorInfo constr = typeof(ClientCertificateOptions).GetConstructor(temp);
        // When no public constructor has exactly this signature, the result is null and conversion
        // falls through to the base class.
        if (constr != null)
        {
          object[] param = new object[] { obj.GetSshHost(), obj.GetSshPort(), obj.GetSshUser(), obj.GetSshPassword(), obj.GetSshCipherList(), obj.GetSshPrivateKey(), obj.GetSshPassphrase()
                                         , obj.GetSshAuthenticationType(), obj.GetSshHostKey(), obj.GetStrictHostKeyChecking() };

          return new InstanceDescriptor(constr, param);
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

  /// <summary>
  /// Follows the same pattern for ClientInfo, with six arguments built from its Ssl-prefixed
  /// getters.
  /// </summary>
  internal class SslOptionsConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor))
        return true;

      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == null)
        throw new ArgumentException("Invalid destination type");

      if (destinationType == typeof(InstanceDescriptor) && value is ClientInfo)
      {
        ClientInfo ssl = (ClientInfo)value;

        // Four strings, then an SslMode, then a string, in the same order as the param array.
        Type[] temp = new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(SslMode), typeof(string) };
        ConstructorInfo constr = typeof(ClientInfo).GetConstructor(temp);
        if (constr != null)
        {
          object[] param = new object[] { ssl.GetSslCipherList(), ssl.GetSslCaCert(), ssl.GetSslCert(), ssl.GetSslKey(), ssl.GetSslMode(), ssl.GetSslTlsProtocol() };

          return new InstanceDescriptor(constr, param);
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
