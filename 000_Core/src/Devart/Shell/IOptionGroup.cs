using System;
using System.Xml;
using Microsoft.Win32;

namespace Devart.Shell
{
  /// <summary>
  /// A group of named options that can be read and set by name, reset to their defaults, copied
  /// to another group of the same kind, and stored in the registry or in XML. A group is cloned
  /// to be edited apart from the live one (the options dialog).
  /// </summary>
  public interface IOptionGroup : ICloneable
  {
    object GetValue(string optionName);

    T GetValue<T>(string optionName);

    void SetValue(string optionName, object value);

    bool IsOptionSupported(string optionName);

    object GetDefaultValue(string optionName);

    T GetDefaultValue<T>(string optionName);

    void SetDefaults();

    void CopyTo(IOptionGroup optionGroup);

    void Load(RegistryKey key);

    void Save(RegistryKey key);

    void Load(XmlReader xmlIn);

    void Save(XmlWriter xmlOut);
  }
}
