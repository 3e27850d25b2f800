using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// One property of an import block (PropertyEntry implements it): name, value, type, default value, enabled flag and description.
  /// </summary>
  internal interface IPropertyEntry
  {
    string Name();

    void Name(string value);

    string Value();

    void Value(string value);

    string Type();

    void Type(string value);

    string DefaultValue();

    void DefaultValue(string value);

    bool Enabled();

    void Enabled(bool value);

    string Description();

    void Description(string value);
  }
}
