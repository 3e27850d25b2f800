/*
 * Converts raw connection-string values into typed settings, and lets a property grid reach
 * builder keywords through a custom property descriptor. ValueConverter turns an object into a
 * bool, int or string and wraps any conversion failure in an InvalidOperationException that
 * carries the original exception. ConnectionStringPropertyDescriptor reads, writes, resets and
 * serializes a value by passing its display name as the keyword to a ConnectionStringBuilderBase.
 * Any other component type yields null, false or no effect. After a write or a reset it calls the
 * NotifyOwner hook only when its refresh flag is on.
 */
using System;
using Devart.Common;

namespace Devart.Common.Devart.Data.SqlShim1560838
{
  #region ValueConverter

  internal sealed class ValueConverter
  {
    private ValueConverter()
    {
    }

    /// <summary>
    /// Strings never reach Convert. Each string is passed with the words true, yes, false and no to
    /// ArgumentGuard.a, first as given and then trimmed. When none of these checks returns true,
    /// bool.Parse on the original string decides.
    /// </summary>
    internal static bool ToBoolean2(object value)
    {
      global::Devart.Common.ArgumentGuard.a(value, "value");
      string s = value as string;
      if (s != null)
      {
        if (global::Devart.Common.ArgumentGuard.a(s, "true") || global::Devart.Common.ArgumentGuard.a(s, "yes"))
          return true;
        if (global::Devart.Common.ArgumentGuard.a(s, "false") || global::Devart.Common.ArgumentGuard.a(s, "no"))
          return false;
        string trimmed = s.Trim();
        if (global::Devart.Common.ArgumentGuard.a(trimmed, "true") || global::Devart.Common.ArgumentGuard.a(trimmed, "yes"))
          return true;
        if (global::Devart.Common.ArgumentGuard.a(trimmed, "false") || global::Devart.Common.ArgumentGuard.a(trimmed, "no"))
          return false;
        return bool.Parse(s);
      }
      try
      {
        // Non-string values go through Convert.ToBoolean, so 0 becomes false and 7 becomes true; a
        // type with no conversion ends in the wrapped exception.
        return Convert.ToBoolean(value);
      }
      catch (Exception e)
      {
        throw new InvalidOperationException(
          ResourceMessages.a("ConvertFailed", value.GetType(), typeof (bool)), e);
      }
    }

    internal static int ToInt322(object value)
    {
      global::Devart.Common.ArgumentGuard.a(value, "value");
      try
      {
        // Convert.ToInt32 rounds fractions to the nearest even integer, so 2.5 gives 2 and 3.5
        // gives 4, and it parses a string such as "30" to 30.
        return Convert.ToInt32(value);
      }
      catch (Exception e)
      {
        throw new InvalidOperationException(
          ResourceMessages.a("ConvertFailed", value.GetType(), typeof (int)), e);
      }
    }

    internal static string ToText(object value)
    {
      global::Devart.Common.ArgumentGuard.a(value, "value");
      try
      {
        // A value that does not implement IConvertible fails the cast with InvalidCastException,
        // which is rethrown wrapped like any other failure.
        return ((IConvertible) value).ToString(null);
      }
      catch (Exception e)
      {
        throw new InvalidOperationException(
          ResourceMessages.a("ConvertFailed", value.GetType(), typeof (string)), e);
      }
    }
  }

  #endregion

  #region ConnectionStringPropertyDescriptor

  internal class ConnectionStringPropertyDescriptor : System.ComponentModel.PropertyDescriptor
  {
    private Type componentType;
    private Type propertyType;
    private bool isReadOnly;
    private bool isIntegratedAndDisabled = false;
    private string displayName;

    public ConnectionStringPropertyDescriptor(string name, Type componentType,
      Type propertyType, bool isReadOnly, System.Attribute[] attributes)
      : base(name, attributes)
    {
      this.componentType = componentType;
      this.propertyType = propertyType;
      this.isReadOnly = isReadOnly;
      // The display name starts as the base one and is replaced by the first DisplayNameAttribute
      // found, after which the return ends the constructor. Every builder call below uses this
      // name as the keyword, so if the builder does not know it, GetValue returns null.
      displayName = base.DisplayName;
      for(int i = 0; i < attributes.Length; i++)
      {
        System.Attribute attr = attributes[i];
        if (attr is System.ComponentModel.DisplayNameAttribute)
        {
          displayName = ((System.ComponentModel.DisplayNameAttribute) attr).DisplayName;
          return;
        }
      }
    }

    public override bool CanResetValue(object component)
    {
      ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
      if (builder != null)
        return builder.ShouldSerialize(DisplayName);
      return false;
    }

    public override object GetValue(object component)
    {
      ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
      object value;
      if (builder != null && builder.TryGetValue(DisplayName, out value))
      {
        return value;
      }
      else
        return null;
    }

    public override void ResetValue(object component)
    {
      ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
      if (builder != null)
      {
        builder.Remove(DisplayName);
        if (GetRefreshOnChange())
          NotifyOwner(builder);
      }
    }

    public override void SetValue(object component, object value)
    {
      ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
      if (builder == null)
        return;
      // An empty string for a string property is stored as null, which the
      // SqlShimConnectionStringBuilder indexer turns into removing the keyword.
      if (PropertyType == typeof (string) && String.Empty.Equals(value))
        value = null;
      builder[DisplayName] = value;
      if (GetRefreshOnChange())
        NotifyOwner(builder);
    }

    protected virtual void NotifyOwner(ConnectionStringBuilderBase builder)
    {
    }

    public override bool ShouldSerializeValue(object component)
    {
      ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
      if (builder != null)
        return builder.ShouldSerialize(DisplayName);
      return false;
    }

    public override Type ComponentType
    {
      get { return componentType; }
    }

    public override bool IsReadOnly
    {
      get { return isReadOnly; }
    }

    public override Type PropertyType
    {
      get { return propertyType; }
    }

    /// <summary>
    /// SqlShimConnectionStringBuilder.GetProperties sets this flag, and it decides whether SetValue
    /// and ResetValue call NotifyOwner.
    /// </summary>
    internal bool GetRefreshOnChange()
    {
      return isIntegratedAndDisabled;
    }

    internal void SetRefreshOnChange(bool value)
    {
      isIntegratedAndDisabled = value;
    }

    public override string DisplayName
    {
      get { return displayName; }
    }
  }

  #endregion
}
