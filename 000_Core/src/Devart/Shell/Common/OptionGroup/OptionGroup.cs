using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;

namespace Devart.Shell.Common.OptionGroup
{
  /// <summary>
  /// Base of option groups. The options are the public properties and fields marked
  /// [Persistent]; their defaults come from [DefaultValue]. Values are read and set by member
  /// name, and stored as invariant strings: one registry value, or one child element of the
  /// group's element, per option.
  /// </summary>
  public class OptionGroup : IOptionGroup, ICloneable
  {
    private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy; // a group's static options too (the completion group's, also in a subclass such as SQL Server's)

    public OptionGroup()
    {
    }

    #region options

    /// <summary>The members marked [Persistent], by name.</summary>
    protected IList<MemberInfo> GetPersistentMembers()
    {
      List<MemberInfo> result = new List<MemberInfo>();
      foreach (MemberInfo member in GetType().GetMembers(MemberFlags))
      {
        if (!(member is PropertyInfo || member is FieldInfo))
          continue;
        if (!member.IsDefined(typeof(PersistentAttribute), true))
          continue;
        PropertyInfo property = member as PropertyInfo;
        if (property != null && (property.GetIndexParameters().Length > 0 || !property.CanRead))
          continue;
        result.Add(member);
      }
      return result;
    }

    private MemberInfo FindMember(string optionName)
    {
      if (string.IsNullOrEmpty(optionName))
        return null;
      PropertyInfo property = GetType().GetProperty(optionName, MemberFlags);
      if (property != null && property.GetIndexParameters().Length == 0)
        return property;
      return GetType().GetField(optionName, MemberFlags);
    }

    private static Type GetMemberType(MemberInfo member)
    {
      PropertyInfo property = member as PropertyInfo;
      return property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
    }

    private object GetMemberValue(MemberInfo member)
    {
      PropertyInfo property = member as PropertyInfo;
      return property != null ? property.GetValue(this, null) : ((FieldInfo)member).GetValue(this);
    }

    private void SetMemberValue(MemberInfo member, object value)
    {
      Type type = GetMemberType(member);
      if (value != null && !type.IsInstanceOfType(value))
        value = ConvertValue(value, type);
      PropertyInfo property = member as PropertyInfo;
      if (property != null)
      {
        if (property.CanWrite)
          property.SetValue(this, value, null);
      }
      else if (!((FieldInfo)member).IsInitOnly)
        ((FieldInfo)member).SetValue(this, value);
    }

    private static object ConvertValue(object value, Type type)
    {
      Type underlying = Nullable.GetUnderlyingType(type) ?? type;
      if (underlying.IsEnum)
      {
        if (value is string)
          return Enum.Parse(underlying, (string)value, true);
        return Enum.ToObject(underlying, value);
      }
      if (value is string)
        return TypeDescriptor.GetConverter(underlying).ConvertFromInvariantString((string)value);
      if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
        return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
      return TypeDescriptor.GetConverter(underlying).ConvertFrom(null, CultureInfo.InvariantCulture, value);
    }

    /// <summary>The converter that the member's [TypeConverter] names (how the option is stored), or null.</summary>
    private static TypeConverter GetMemberConverter(MemberInfo member)
    {
      TypeConverterAttribute attribute = (TypeConverterAttribute)Attribute.GetCustomAttribute(member, typeof(TypeConverterAttribute), true);
      Type converterType = attribute != null ? Type.GetType(attribute.ConverterTypeName, false) : null;
      if (converterType == null || !typeof(TypeConverter).IsAssignableFrom(converterType))
        return null;
      return (TypeConverter)Activator.CreateInstance(converterType);
    }

    /// <summary>The member's value as it is stored: through the member's own converter, else as an invariant string.</summary>
    private string ToStoredString(MemberInfo member)
    {
      object value = GetMemberValue(member);
      TypeConverter converter = GetMemberConverter(member);
      if (converter == null || value == null)
        return ToInvariantString(value);
      return converter.ConvertToInvariantString(value);
    }

    /// <summary>Sets the member from its stored string: through the member's own converter, else as SetMemberValue converts it.</summary>
    private void SetStoredValue(MemberInfo member, string text)
    {
      TypeConverter converter = GetMemberConverter(member);
      SetMemberValue(member, converter != null ? converter.ConvertFromInvariantString(text) : text);
    }

    private static bool TryGetDefault(MemberInfo member, out object value)
    {
      DefaultValueAttribute attribute = (DefaultValueAttribute)Attribute.GetCustomAttribute(member, typeof(DefaultValueAttribute), true);
      value = attribute != null ? attribute.Value : null;
      return attribute != null;
    }

    private static bool CanStoreAsString(Type type)
    {
      Type underlying = Nullable.GetUnderlyingType(type) ?? type;
      if (underlying == typeof(string) || underlying.IsEnum || underlying.IsPrimitive)
        return true;
      TypeConverter converter = TypeDescriptor.GetConverter(underlying);
      return converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string));
    }

    private static string ToInvariantString(object value)
    {
      if (value == null)
        return null;
      if (value is string)
        return (string)value;
      if (value is Enum)
        return value.ToString();
      return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
    }

    #endregion

    #region IOptionGroup

    /// <summary>The option's value; null for an option the group doesn't have (callers test for it).</summary>
    public virtual object GetValue(string optionName)
    {
      MemberInfo member = FindMember(optionName);
      if (member == null)
        return null;
      return GetMemberValue(member);
    }

    public T GetValue<T>(string optionName)
    {
      object value = GetValue(optionName);
      if (value == null)
        return default(T);
      if (value is T)
        return (T)value;
      return (T)ConvertValue(value, typeof(T));
    }

    public virtual void SetValue(string optionName, object value)
    {
      MemberInfo member = FindMember(optionName);
      if (member == null)
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Option '{0}' is not supported by {1}.", optionName, GetType().Name), "optionName");
      SetMemberValue(member, value);
    }

    public virtual bool IsOptionSupported(string optionName)
    {
      return FindMember(optionName) != null;
    }

    public virtual object GetDefaultValue(string optionName)
    {
      MemberInfo member = FindMember(optionName);
      if (member == null)
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Option '{0}' is not supported by {1}.", optionName, GetType().Name), "optionName");
      object value;
      if (TryGetDefault(member, out value))
        return value;
      Type type = GetMemberType(member);
      return type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    public T GetDefaultValue<T>(string optionName)
    {
      object value = GetDefaultValue(optionName);
      if (value == null)
        return default(T);
      if (value is T)
        return (T)value;
      return (T)ConvertValue(value, typeof(T));
    }

    /// <summary>Sets each [Persistent] member that has a [DefaultValue] to that value.</summary>
    public virtual void SetDefaults()
    {
      foreach (MemberInfo member in GetPersistentMembers())
      {
        object value;
        if (TryGetDefault(member, out value))
          SetMemberValue(member, value);
      }
    }

    /// <summary>Copies the [Persistent] members to a group of this group's type (or a type derived from it).</summary>
    public virtual void CopyTo(IOptionGroup optionGroup)
    {
      if (optionGroup == null || !GetType().IsInstanceOfType(optionGroup))
        return;
      OptionGroup target = (OptionGroup)optionGroup;
      foreach (MemberInfo member in GetPersistentMembers())
      {
        object value = GetMemberValue(member);
        ICloneable cloneable = value as ICloneable;
        if (cloneable != null && !(value is string))
          value = cloneable.Clone();
        target.SetMemberValue(member, value);
      }
    }

    public virtual object Clone()
    {
      OptionGroup clone = (OptionGroup)MemberwiseClone();
      CopyTo(clone);
      return clone;
    }

    public virtual void Load(RegistryKey key)
    {
      if (key == null)
        return;
      foreach (MemberInfo member in GetPersistentMembers())
      {
        object stored = key.GetValue(member.Name);
        if (stored == null)
          continue;
        try
        {
          SetStoredValue(member, stored is string ? (string)stored : ToInvariantString(stored));
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is NotSupportedException || e is InvalidCastException || e is OverflowException)
        {
          // A value that no longer fits the option keeps the option's current value.
        }
      }
    }

    /// <summary>Reads the options stored under their names in the storage's current node.</summary>
    public virtual void Load(IObjectStorage storage)
    {
      if (storage == null)
        return;
      foreach (MemberInfo member in GetPersistentMembers())
      {
        object stored = storage[member.Name];
        if (stored == null)
          continue;
        try
        {
          SetStoredValue(member, stored is string ? (string)stored : ToInvariantString(stored));
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is NotSupportedException || e is InvalidCastException || e is OverflowException)
        {
          // A value that no longer fits the option keeps the option's current value.
        }
      }
    }

    /// <summary>Writes the options under their names in the storage's current node, as Load(IObjectStorage) reads them; unless forceSave is true, an option at its default value is not written.</summary>
    public virtual void Save(IObjectStorage storage, bool forceSave)
    {
      if (storage == null)
        return;
      foreach (MemberInfo member in GetPersistentMembers())
      {
        if (!CanStoreAsString(GetMemberType(member)))
          continue;
        string text = ToStoredString(member);
        object defaultValue = GetDefaultValue(member.Name);
        if (text != null && (forceSave || defaultValue == null || text != ToInvariantString(defaultValue)))
          storage[member.Name] = text;
      }
    }

    public virtual void Save(RegistryKey key)
    {
      if (key == null)
        return;
      foreach (MemberInfo member in GetPersistentMembers())
      {
        if (!CanStoreAsString(GetMemberType(member)))
          continue;
        string text = ToStoredString(member);
        if (text == null)
          key.DeleteValue(member.Name, false);
        else
          key.SetValue(member.Name, text);
      }
    }

    /// <summary>Reads the group's element (named after the group's type) at the reader's position, and moves past it.</summary>
    public virtual void Load(XmlReader xmlIn)
    {
      if (xmlIn == null)
        return;
      xmlIn.MoveToContent();
      if (xmlIn.NodeType != XmlNodeType.Element || xmlIn.LocalName != ElementName)
        return;
      if (xmlIn.IsEmptyElement)
      {
        xmlIn.Read();
        return;
      }
      Dictionary<string, MemberInfo> members = new Dictionary<string, MemberInfo>();
      foreach (MemberInfo member in GetPersistentMembers())
        members[member.Name] = member;
      xmlIn.ReadStartElement();
      xmlIn.MoveToContent();
      while (xmlIn.NodeType == XmlNodeType.Element)
      {
        string name = xmlIn.LocalName;
        string text = xmlIn.ReadElementContentAsString();
        MemberInfo member;
        if (members.TryGetValue(name, out member))
        {
          try
          {
            SetStoredValue(member, text);
          }
          catch (Exception e) when (e is FormatException || e is ArgumentException || e is NotSupportedException || e is InvalidCastException || e is OverflowException)
          {
            // A value that no longer fits the option keeps the option's current value.
          }
        }
        xmlIn.MoveToContent();
      }
      xmlIn.ReadEndElement();
    }

    /// <summary>Writes the group as one element named after its type, with a child element per option.</summary>
    public virtual void Save(XmlWriter xmlOut)
    {
      if (xmlOut == null)
        return;
      xmlOut.WriteStartElement(ElementName);
      foreach (MemberInfo member in GetPersistentMembers())
      {
        if (!CanStoreAsString(GetMemberType(member)))
          continue;
        string text = ToStoredString(member);
        if (text != null)
          xmlOut.WriteElementString(member.Name, text);
      }
      xmlOut.WriteEndElement();
    }

    private string ElementName
    {
      get { return XmlConvert.EncodeLocalName(GetType().Name); }
    }

    #endregion
  }
}
