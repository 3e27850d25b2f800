using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Devart.Shell
{
  /// <summary>
  /// Names a localized string: a resource class (an SR class with a static property per string,
  /// or a static ResourceManager) and the name of the string in it.
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
  public class StringResourceAttribute : Attribute
  {
    private const BindingFlags StaticMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;

    public StringResourceAttribute(Type resource, string name)
    {
      Resource = resource;
      Name = name;
    }

    public Type Resource { get; private set; }

    public string Name { get; private set; }

    /// <summary>The string this attribute names.</summary>
    public string GetValue()
    {
      return GetValue(Resource, Name);
    }

    /// <summary>
    /// The string called name in the resource class of the given assembly-qualified name (export
    /// metadata keeps a resource class so), as GetValue(Type, string) finds it; the name itself
    /// when the class can't be loaded.
    /// </summary>
    public static string GetValue(string resourceTypeName, string name)
    {
      Type resource = string.IsNullOrEmpty(resourceTypeName) ? null : Type.GetType(resourceTypeName, false);
      return GetValue(resource, name);
    }

    /// <summary>
    /// The string called name in the resource class: its static string property or field of that
    /// name, else what its ResourceManager holds under the name; the name itself when neither has it.
    /// </summary>
    public static string GetValue(Type resource, string name)
    {
      if (resource == null || string.IsNullOrEmpty(name))
        return name;

      PropertyInfo property = resource.GetProperty(name, StaticMembers);
      if (property != null && property.PropertyType == typeof(string) && property.GetIndexParameters().Length == 0)
        return (string)property.GetValue(null, null);

      FieldInfo field = resource.GetField(name, StaticMembers);
      if (field != null && field.FieldType == typeof(string))
        return (string)field.GetValue(null);

      PropertyInfo managerProperty = resource.GetProperty("ResourceManager", StaticMembers);
      ResourceManager manager = managerProperty != null ? managerProperty.GetValue(null, null) as ResourceManager : null;
      if (manager != null)
      {
        string value = manager.GetString(name, CultureInfo.CurrentUICulture);
        if (value != null)
          return value;
      }
      return name;
    }
  }
}
