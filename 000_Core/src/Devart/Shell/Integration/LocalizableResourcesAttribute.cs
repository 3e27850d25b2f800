using System;
using System.Globalization;
using System.Reflection;

namespace Devart.Shell.Integration
{
  /// <summary>
  /// Names the resource classes of an assembly whose strings follow the program's UI language:
  /// Localize sets the static Culture property of each (as generated resource classes have it),
  /// so that their strings are read from the satellite resources of that culture.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
  public sealed class LocalizableResourcesAttribute : Attribute
  {
    private const BindingFlags StaticMembers = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public LocalizableResourcesAttribute(params Type[] resources)
    {
      this.Resources = resources ?? new Type[0];
    }

    public Type[] Resources { get; private set; }

    public void Localize(CultureInfo culture)
    {
      foreach (Type resource in this.Resources)
      {
        if (resource == null)
          continue;
        PropertyInfo property = resource.GetProperty("Culture", StaticMembers);
        if (property != null && property.CanWrite && property.PropertyType == typeof(CultureInfo))
          property.SetValue(null, culture, null);
      }
    }
  }
}
