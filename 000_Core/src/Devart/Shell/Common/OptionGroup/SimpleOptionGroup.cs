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
  /// An option group whose options are added by name with their default value (AddOption),
  /// mostly in the constructor of a derived group, instead of being declared as [Persistent]
  /// members. An option's type is that of its default value: values given as strings (from the
  /// registry, XML or a caller) are converted to it. [Persistent] members of a derived group are
  /// still options too, as in OptionGroup. Values that cannot be written as a string (styles,
  /// lists) are kept in memory only.
  /// </summary>
  public class SimpleOptionGroup : OptionGroup
  {
    private List<string> names = new List<string>();
    private Dictionary<string, object> values = new Dictionary<string, object>();
    private Dictionary<string, object> defaults = new Dictionary<string, object>();

    public SimpleOptionGroup()
    {
    }

    public SimpleOptionGroup(IEnumerable<KeyValuePair<string, object>> options)
    {
      if (options == null)
        return;
      foreach (KeyValuePair<string, object> option in options)
        AddOption(option.Key, option.Value);
    }

    /// <summary>The names of the options added by AddOption, in the order they were added.</summary>
    public IList<string> OptionNames
    {
      get { return names.AsReadOnly(); }
    }

    /// <summary>
    /// Adds an option with its default value, which is also its value. Adding a name again
    /// replaces its default and value.
    /// </summary>
    public void AddOption(string optionName, object defaultValue)
    {
      if (string.IsNullOrEmpty(optionName))
        throw new ArgumentNullException("optionName");
      if (!values.ContainsKey(optionName))
        names.Add(optionName);
      defaults[optionName] = defaultValue;
      values[optionName] = CopyValue(defaultValue);
    }

    public void RemoveOption(string optionName)
    {
      if (optionName == null || !values.ContainsKey(optionName))
        return;
      names.Remove(optionName);
      values.Remove(optionName);
      defaults.Remove(optionName);
    }

    #region IOptionGroup

    public override object GetValue(string optionName)
    {
      object value;
      if (optionName != null && values.TryGetValue(optionName, out value))
        return value;
      return base.GetValue(optionName);
    }

    public override void SetValue(string optionName, object value)
    {
      if (optionName != null && values.ContainsKey(optionName))
        values[optionName] = ConvertToOptionType(optionName, value);
      else
        base.SetValue(optionName, value);
    }

    public override bool IsOptionSupported(string optionName)
    {
      return (optionName != null && values.ContainsKey(optionName)) || base.IsOptionSupported(optionName);
    }

    public override object GetDefaultValue(string optionName)
    {
      object value;
      if (optionName != null && defaults.TryGetValue(optionName, out value))
        return value;
      return base.GetDefaultValue(optionName);
    }

    public override void SetDefaults()
    {
      base.SetDefaults();
      foreach (string name in names)
        values[name] = CopyValue(defaults[name]);
    }

    /// <summary>
    /// Copies the [Persistent] members (to a group of this type) and every added option that the
    /// other group supports.
    /// </summary>
    public override void CopyTo(IOptionGroup optionGroup)
    {
      if (optionGroup == null)
        return;
      base.CopyTo(optionGroup);
      foreach (string name in names)
      {
        if (optionGroup.IsOptionSupported(name))
          optionGroup.SetValue(name, CopyValue(values[name]));
      }
    }

    public override object Clone()
    {
      SimpleOptionGroup clone = (SimpleOptionGroup)MemberwiseClone();
      clone.names = new List<string>(names);
      clone.values = new Dictionary<string, object>(values);
      clone.defaults = new Dictionary<string, object>(defaults);
      CopyTo(clone);
      return clone;
    }

    public override void Load(RegistryKey key)
    {
      if (key == null)
        return;
      base.Load(key);
      foreach (string name in names)
      {
        object stored = key.GetValue(name);
        if (stored != null)
          TrySetStored(name, stored);
      }
    }

    public override void Save(RegistryKey key)
    {
      if (key == null)
        return;
      base.Save(key);
      foreach (string name in names)
      {
        string text;
        if (TryGetStoredText(name, out text))
        {
          if (text == null)
            key.DeleteValue(name, false);
          else
            key.SetValue(name, text);
        }
      }
    }

    /// <summary>
    /// Reads the group's element (named after the group's type), one child element per option,
    /// at the reader's position, and moves past it.
    /// </summary>
    public override void Load(XmlReader xmlIn)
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
      xmlIn.ReadStartElement();
      xmlIn.MoveToContent();
      while (xmlIn.NodeType == XmlNodeType.Element)
      {
        string name = XmlConvert.DecodeName(xmlIn.LocalName);
        string text = xmlIn.ReadElementContentAsString();
        if (values.ContainsKey(name))
          TrySetStored(name, text);
        else if (IsPersistentMember(name))
        {
          try
          {
            base.SetValue(name, text);
          }
          catch (Exception e) when (IsConversionError(e))
          {
            // A value that no longer fits the option keeps the option's current value.
          }
        }
        xmlIn.MoveToContent();
      }
      xmlIn.ReadEndElement();
    }

    /// <summary>Writes the group as one element named after its type, with a child element per option.</summary>
    public override void Save(XmlWriter xmlOut)
    {
      if (xmlOut == null)
        return;
      xmlOut.WriteStartElement(ElementName);
      foreach (MemberInfo member in GetPersistentMembers())
      {
        object value = base.GetValue(member.Name);
        string text;
        if (TryToText(value, value != null ? value.GetType() : null, out text) && text != null)
          xmlOut.WriteElementString(XmlConvert.EncodeLocalName(member.Name), text);
      }
      foreach (string name in names)
      {
        string text;
        if (TryGetStoredText(name, out text) && text != null)
          xmlOut.WriteElementString(XmlConvert.EncodeLocalName(name), text);
      }
      xmlOut.WriteEndElement();
    }

    #endregion

    #region values

    private string ElementName
    {
      get { return XmlConvert.EncodeLocalName(GetType().Name); }
    }

    private bool IsPersistentMember(string name)
    {
      foreach (MemberInfo member in GetPersistentMembers())
      {
        if (member.Name == name)
          return true;
      }
      return false;
    }

    /// <summary>The type of an option: that of its default value, else of its value; null when both are null.</summary>
    private Type GetOptionType(string name)
    {
      object value = defaults[name] ?? values[name];
      return value != null ? value.GetType() : null;
    }

    private object ConvertToOptionType(string name, object value)
    {
      Type type = GetOptionType(name);
      if (value == null || type == null || type.IsInstanceOfType(value))
        return value;
      if (type.IsEnum)
      {
        if (value is string)
          return Enum.Parse(type, (string)value, true);
        return Enum.ToObject(type, value);
      }
      if (value is string)
        return TypeDescriptor.GetConverter(type).ConvertFromInvariantString((string)value);
      if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
      return TypeDescriptor.GetConverter(type).ConvertFrom(null, CultureInfo.InvariantCulture, value);
    }

    private void TrySetStored(string name, object stored)
    {
      try
      {
        values[name] = ConvertToOptionType(name, stored is string || stored == null ? stored : Convert.ToString(stored, CultureInfo.InvariantCulture));
      }
      catch (Exception e) when (IsConversionError(e))
      {
        // A value that no longer fits the option keeps the option's current value.
      }
    }

    /// <summary>The option's value as an invariant string; false when its type cannot be written as one.</summary>
    private bool TryGetStoredText(string name, out string text)
    {
      return TryToText(values[name], GetOptionType(name), out text);
    }

    private static bool TryToText(object value, Type type, out string text)
    {
      text = null;
      if (type == null)
        return value == null;
      if (type == typeof(string))
      {
        text = (string)value;
        return true;
      }
      if (type.IsEnum)
      {
        text = value != null ? value.ToString() : null;
        return true;
      }
      TypeConverter converter = TypeDescriptor.GetConverter(type);
      if (!type.IsPrimitive && !(converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string))))
        return false;
      text = value != null ? converter.ConvertToInvariantString(value) : null;
      return true;
    }

    private static object CopyValue(object value)
    {
      ICloneable cloneable = value as ICloneable;
      if (cloneable != null && !(value is string))
        return cloneable.Clone();
      return value;
    }

    private static bool IsConversionError(Exception e)
    {
      return e is FormatException || e is ArgumentException || e is NotSupportedException || e is InvalidCastException || e is OverflowException
        || (e.InnerException != null && e.InnerException is FormatException);
    }

    #endregion
  }
}
