using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Devart.Shell.Common.OptionGroup;

namespace Devart.Shell
{
  /// <summary>
  /// Loads and saves the public properties and fields of an object that are marked [Persistent], one storage value
  /// a member under the member's name, as invariant text.
  /// </summary>
  public static class ObjectSerializer
  {
    private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.Instance;

    /// <summary>Sets each persistent member that the storage holds a value for; a value that does not convert leaves the member as it is.</summary>
    public static void LoadObject(IObjectStorage storage, object instance)
    {
      foreach (MemberInfo member in GetPersistentMembers(instance))
      {
        object stored = storage[member.Name];
        if (stored == null)
          continue;
        PropertyInfo property = member as PropertyInfo;
        Type type = property != null ? property.PropertyType : ((FieldInfo) member).FieldType;
        object value;
        try
        {
          value = ConvertValue(stored, Nullable.GetUnderlyingType(type) ?? type);
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is NotSupportedException || e is InvalidCastException || e is OverflowException)
        {
          continue;
        }
        if (property != null)
          property.SetValue(instance, value, null);
        else
          ((FieldInfo) member).SetValue(instance, value);
      }
    }

    /// <summary>Writes each persistent member's value (a null value removes it).</summary>
    public static void SaveObject(IObjectStorage storage, object instance)
    {
      foreach (MemberInfo member in GetPersistentMembers(instance))
      {
        PropertyInfo property = member as PropertyInfo;
        object value = property != null ? property.GetValue(instance, null) : ((FieldInfo) member).GetValue(instance);
        storage[member.Name] = value == null || value is byte[] || value is string[]
          ? value
          : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
      }
    }

    private static MemberInfo[] GetPersistentMembers(object instance)
    {
      return Array.FindAll(instance.GetType().GetMembers(MemberFlags), member =>
        (member is FieldInfo && !((FieldInfo) member).IsInitOnly
          || member is PropertyInfo && ((PropertyInfo) member).CanRead && ((PropertyInfo) member).CanWrite && ((PropertyInfo) member).GetIndexParameters().Length == 0)
        && member.IsDefined(typeof(PersistentAttribute), true));
    }

    private static object ConvertValue(object stored, Type type)
    {
      if (type.IsInstanceOfType(stored))
        return stored;
      if (stored is string)
        return TypeDescriptor.GetConverter(type).ConvertFromInvariantString((string) stored);
      if (type.IsEnum)
        return Enum.ToObject(type, stored);
      return Convert.ChangeType(stored, type, CultureInfo.InvariantCulture);
    }
  }
}
